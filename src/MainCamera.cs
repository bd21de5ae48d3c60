/*
 * Builds the shared screen-sized colour, depth and last-frame textures, then routes the sky, main,
 * blind, long, light, flash and rain cameras into them while advancing the loading bar. The
 * coroutine yields whenever more than 16 ms have passed since the last yield, spreading creation
 * over frames. Each frame it keeps SkyObject at the camera position, and before rendering it
 * clears depth and restores the normal fog density.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets;


[ExecuteInEditMode]
public class MainCamera : MonoBehaviour {
	public Camera ThisCam;
	public Camera				SkyCam;
	
	public RenderTexture 		m_colorTex;
	public RenderTexture 		m_depthTex;
	
	public LightCamera			m_LightCam;
	public BlindSceneCamera BSCam;
	public LongSceneCamera LSCam;
	public Flash2DCam mFlash2DCam;
	public RainWindowCam RainCam;
	
	public GameObject SkyObject;
	
	public RenderTexture m_LastTex;
	
	public IEnumerator Create(cGameMgr mgr)
	{
		float st = Time.realtimeSinceStartup;
		// The first SetSub argument rises from 0 to 0.9 over the steps below.
		mgr.mLoadingBar.SetSub(0f,0.1f);
		if(ThisCam == null)
		{
			ThisCam = GetComponent<Camera>();
		}
		ThisCam.depthTextureMode = DepthTextureMode.Depth;
		m_colorTex = new RenderTexture(
			Screen.width, Screen.height, 
			0, RenderTextureFormat.ARGB32
		);
		m_colorTex.Create();
		
		mgr.mLoadingBar.SetSub(0.1f,0.1f);
		if(Time.realtimeSinceStartup - st >= 0.016f)
		{
			yield return null;
			st = Time.realtimeSinceStartup;
		}
		m_LastTex = new RenderTexture(
			Screen.width, Screen.height, 
			0, RenderTextureFormat.ARGB32
		);
		m_LastTex.Create();
		
		mgr.mLoadingBar.SetSub(0.2f,0.1f);
		if(Time.realtimeSinceStartup - st >= 0.016f)
		{
			yield return null;
			st = Time.realtimeSinceStartup;
		}
		// Its depthBuffer is the one shared by the sky, main, blind, long and light cameras.
		m_depthTex = new RenderTexture(
			Screen.width, Screen.height, 
			24, RenderTextureFormat.Depth
		);
		m_depthTex.Create();
		mgr.mLoadingBar.SetSub(0.3f,0.1f);
		if(Time.realtimeSinceStartup - st >= 0.016f)
		{
			yield return null;
			st = Time.realtimeSinceStartup;
		}
		
		if(SkyCam != null)
		{
			SkyCam.SetTargetBuffers(m_colorTex.colorBuffer, m_depthTex.depthBuffer);
		}
		mgr.mLoadingBar.SetSub(0.5f,0.1f);
		if(Time.realtimeSinceStartup - st >= 0.016f)
		{
			yield return null;
			st = Time.realtimeSinceStartup;
		}
		ThisCam.SetTargetBuffers(m_colorTex.colorBuffer, m_depthTex.depthBuffer);
		
		BSCam.Create(m_colorTex,m_depthTex);
		LSCam.Create(m_colorTex,m_depthTex);
		mgr.mLoadingBar.SetSub(0.6f,0.1f);
		if(Time.realtimeSinceStartup - st >= 0.016f)
		{
			yield return null;
			st = Time.realtimeSinceStartup;
		}
		// Waits for the light camera's own texture creation to finish before the bar moves on.
		yield return StartCoroutine(m_LightCam.Create(m_colorTex,m_depthTex));

		mgr.mLoadingBar.SetSub(0.85f,0.1f);
		if(Time.realtimeSinceStartup - st >= 0.016f)
		{
			yield return null;
			st = Time.realtimeSinceStartup;
		}
		mgr.mLoadingBar.SetSub(0.9f,0.1f);
		if(Time.realtimeSinceStartup - st >= 0.016f)
		{
			yield return null;
			st = Time.realtimeSinceStartup;
		}

		// Flash2DCam and the rain camera draw into m_LastTex rather than the main colour texture;
		// Flash2DCam copies the main colour into it each frame.
		mFlash2DCam.CreateRenderTx(m_LastTex);
		if(RainCam != null)
		{
			RainCam.Create(m_LastTex,m_depthTex);
		}
		mgr.mLoadingBar.HideSub();
	}
	
	void Update()
	{
		if(SkyObject != null)
		{
		SkyObject.transform.position = transform.position;
		}
	}
	
	void OnPreRender()
	{
		// Clears depth only (clearDepth true, clearColor false), keeping the colour already in the
		// target.
		GL.Clear(true, false, Color.clear);
		if(cGameMgr.Instance.IsFog)
		{
			RenderSettings.fogDensity = cGameMgr.Instance.FogDensity;
		}
	}

}
