/*
 * Points its camera at a given texture and, before each render, copies the main camera's colour
 * texture into it as a base.
 */
using UnityEngine;

public class Flash2DCam : MonoBehaviour {
	
	public MainCamera	mMainCamera;
	public Camera		mCam;
	
	RenderTexture m_LastTex;
	public void CreateRenderTx(RenderTexture last_tex)
	{
		m_LastTex = last_tex;
		mCam.SetTargetBuffers(last_tex.colorBuffer, last_tex.depthBuffer);
	}

	void OnPreRender()
	{
		if(m_LastTex == null){ return; }
		
		Graphics.Blit(mMainCamera.m_colorTex,m_LastTex);
	}
}
