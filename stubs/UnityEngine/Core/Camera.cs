// Stand-in for UnityEngine.Camera (Unity engine): state only (nothing is drawn), the screen
// ray and projection math the game uses, and the render messages (OnPreRender, OnPostRender) that
// each enabled camera sends (with OnPreCull) to its object's scripts once a frame, in depth order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public RenderTexture targetTexture;
        public bool orthographic;
        public float orthographicSize = 5f;
        public DepthTextureMode depthTextureMode;
        [NonSerialized] internal RenderBuffer m_ColorBuffer, m_DepthBuffer;

        /// <summary>
        /// Only worked out from the pixel size here, with no setter, whereas Unity also lets aspect
        /// be set.
        /// </summary>
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.FindObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Object o in EngineLoop.FindObjects(typeof(Camera), false))
                    if (((Camera)o).isActiveAndEnabled) list.Add((Camera)o);
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        /// <summary>
        /// Only stores the buffers here; nothing is ever rendered into them.
        /// </summary>
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
        {
            m_ColorBuffer = colorBuffer;
            m_DepthBuffer = depthBuffer;
        }

        /// <summary>Screen pixel to world: a ray from the camera through that pixel.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / pixelWidth * 2f - 1f, ny = pos.y / pixelHeight * 2f - 1f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 o = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize);
                return new Ray(o, t.forward);
            }
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3(nx * tan * aspect, ny * tan, 1f);
            // The ray starts at the camera's position, whereas Unity starts it on the near clip
            // plane.
            return new Ray(t.position, t.rotation * local.normalized);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            if (orthographic)
                return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * pixelWidth,
                    (local.y / orthographicSize + 1f) * 0.5f * pixelHeight, local.z);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3((local.x / (z * tan * aspect) + 1f) * 0.5f * pixelWidth,
                (local.y / (z * tan) + 1f) * 0.5f * pixelHeight, local.z);
        }

        /// <summary>Renders once: the camera's scripts get OnPreCull, OnPreRender and OnPostRender.</summary>
        public void Render()
        {
            if (m_GameObject == null) return;
            foreach (string msg in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                foreach (Component c in m_GameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.isActiveAndEnabled && !mb.m_Destroyed) Messages.Call(mb, msg, null);
        }

        internal static void RenderAll()
        {
            foreach (Camera c in allCameras)
                if (c.isActiveAndEnabled) c.Render();
        }
    }

    public struct RenderBuffer
    {
        internal RenderTexture m_Owner;
        internal bool m_Depth;
    }
}
