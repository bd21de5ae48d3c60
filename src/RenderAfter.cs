/*
 * Renders a second camera into its own color buffer while sharing the depth buffer of a first
 * camera, then draws the result to the screen through a cut-off material and clears the shared
 * buffers. Create must run after first_cam has made its textures and before this camera renders.
 */
using UnityEngine;

public class RenderAfter : MonoBehaviour
{
    public RenderDepthBuffer first_cam;
    public RenderTexture m_firstColorTex;
    public RenderTexture m_firstDepthTex;
    private RenderTexture m_renderBuffer;
    public Material m_postRenderMat;
    public Material m_cutOffMat;


    // Use this for initialization
    public void Create()
    {
        Camera cam = GetComponent<Camera>();

        m_firstColorTex = first_cam.m_colorTex;
        m_firstDepthTex = first_cam.m_depthTex;
        m_renderBuffer = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        m_renderBuffer.Create();
        cam.SetTargetBuffers(m_renderBuffer.colorBuffer, m_firstDepthTex.depthBuffer);
    }

    void OnPostRender()
    {
        // Clears the back buffer and draws the color buffer onto it through pass 0 of m_cutOffMat;
        // the depth texture and own buffer are cleared afterwards for the next frame.
        Graphics.SetRenderTarget(null);
        GL.Clear(true, true, new Color(0.0f, 0.0f, 0.0f, 0.0f));
        Graphics.Blit(m_renderBuffer, m_cutOffMat,0 );

        Graphics.SetRenderTarget(m_firstDepthTex);
        GL.Clear(true, true, new Color(0.0f, 0.0f, 0.0f, 0.0f));
        Graphics.SetRenderTarget(m_renderBuffer);
        GL.Clear(true, true, new Color(0.0f, 0.0f, 0.0f, 0.0f));

    }
}
