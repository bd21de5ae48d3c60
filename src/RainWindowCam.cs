/*
 * Routes a camera's render through an intermediate texture. Before rendering it copies the
 * incoming color texture in, and after rendering it blits the result back through m_postRenderMat.
 * Both callbacks do nothing while either texture is null.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RainWindowCam : MonoBehaviour {

	public Camera RailCam;
	public RenderTexture m_colorTex;

	public RenderTexture colortex;	
	public RenderTexture depthtex;
	public Material m_postRenderMat;

	public void Create(RenderTexture last_tex,RenderTexture depth)
	{
		colortex = last_tex;
		depthtex = depth;

		m_colorTex = new RenderTexture(Screen.width,Screen.height,0,RenderTextureFormat.ARGB32);
		m_colorTex.Create();
		RailCam.SetTargetBuffers(m_colorTex.colorBuffer,depth.depthBuffer);
	}

	private void OnPreRender()
	{
		if(m_colorTex == null) return;
		if(colortex == null) return;
		
		Graphics.Blit(colortex,m_colorTex);
	}

	private void OnPostRender()
	{
		if(m_colorTex == null) return;
		if(colortex == null) return;
		
		Graphics.Blit(m_colorTex,colortex,m_postRenderMat);
	}
}
