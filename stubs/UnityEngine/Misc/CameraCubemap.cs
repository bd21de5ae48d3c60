// Stand-in for UnityEngine.Camera.RenderToCubemap (Unity engine, part of the partial Camera):
// state only. The faces named by the mask are "rendered": the camera's scripts get their render
// messages once, and nothing is drawn into the cubemap.
namespace UnityEngine
{
    public partial class Camera
    {
        public bool RenderToCubemap(Cubemap cubemap, int faceMask)
        {
            if (cubemap == null) return false;
            if ((faceMask & 63) != 0) Render();
            return true;
        }
    }
}
