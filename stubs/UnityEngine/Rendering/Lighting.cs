// Stand-in for UnityEngine.Light, Projector, Skybox, RenderSettings, FogMode and DynamicGI
// (Unity engine): state only. Lights and the scene's fog, sky and ambient settings keep the
// values set on them; nothing is lit or drawn. Own implementation.
namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public sealed class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public sealed class Projector : Behaviour
    {
        public Material material;
    }

    public sealed class Skybox : Behaviour
    {
        public Material material;
    }

    /// <summary>The scene's render settings (Unity's defaults until the game changes them).</summary>
    public static class RenderSettings
    {
        public static Material skybox;
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity = 0.01f;
        public static float ambientIntensity = 1f;
        public static float reflectionIntensity = 1f;

        /// <summary>Back to the defaults, for a new run.</summary>
        internal static void Reset()
        {
            skybox = null; fog = false; fogMode = FogMode.ExponentialSquared;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogDensity = 0.01f;
            ambientIntensity = 1f; reflectionIntensity = 1f;
        }
    }

    public static class DynamicGI
    {
        /// <summary>Would re-bake the ambient light from the sky; the stand-in has nothing to bake.</summary>
        public static void UpdateEnvironment() { }
    }
}
