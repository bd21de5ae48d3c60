// Stand-in for UnityEngine.Graphics and GL (Unity engine): state only. Blits and clears draw
// nothing; they leave the render target that Unity would leave active (RenderTexture.active).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }

        public static void Blit(Texture source, RenderTexture dest) { RenderTexture.active = dest; }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { RenderTexture.active = dest; }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { RenderTexture.active = dest; }
        /// <summary>Draws into the active render target.</summary>
        public static void Blit(Texture source, Material mat, int pass) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
