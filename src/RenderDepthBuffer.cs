using UnityEngine;

// The first camera of a pair (see RenderAfter): renders its colour and its depth into two textures,
// so that a second camera can draw over the same depth.
public class RenderDepthBuffer : MonoBehaviour
{
	public RenderTexture m_colorTex;
	public RenderTexture m_depthTex;

	void Awake()
	{
		m_colorTex = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
		m_colorTex.Create();
		m_depthTex = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Depth);
		m_depthTex.Create();
		GetComponent<Camera>().SetTargetBuffers(m_colorTex.colorBuffer, m_depthTex.depthBuffer);
	}
}
