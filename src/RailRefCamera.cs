/*
 * Sets up a camera that draws into its own screen-sized color texture while sharing the main
 * camera's depth buffer. It then hands that texture to a RefLightCamera as its mask and waits for
 * that camera's setup. Around each render it clears the texture. When fog is on, it switches to
 * the long-range fog density and restores the normal density afterwards.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class RailRefCamera : ClassBase {

	public Camera RailRefCam;
	public RenderTexture m_MainCamColorTex;
	private RenderTexture m_MainCamDepthTex;
	public RenderTexture m_ColorTex;
	public RefLightCamera RLCam;


	public IEnumerator Create(RenderTexture main_cam_color,RenderTexture main_cam_depth)
	{
		m_MainCamColorTex = main_cam_color;
		m_MainCamDepthTex = main_cam_depth;

		yield return StartCoroutine(CreateRenderTx());	

		RailRefCam.SetTargetBuffers(m_ColorTex.colorBuffer,m_MainCamDepthTex.depthBuffer);

		RLCam.MaskTex = m_ColorTex;
		yield return StartCoroutine(RLCam.Create(main_cam_color,main_cam_depth));
	}

	public IEnumerator CreateRenderTx()
	{
		float st = Time.realtimeSinceStartup;

		if(m_ColorTex == null || m_ColorTex.width != Screen.width || m_ColorTex.height != Screen.height)
		{
			DestroyImmediate(m_ColorTex);
			
			m_ColorTex = new RenderTexture(Screen.width,Screen.height,0,RenderTextureFormat.ARGB32);
			// If allocating took longer than 0.016 s (about one frame at 60 fps), it waits a frame
			// before calling Create.
			if(Time.realtimeSinceStartup - st > 0.016f)
			{
				yield return null;
			}
			m_ColorTex.Create();
		}
	}

	private void OnPreCull()
	{
		if(Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.LongFogDensity;
		}
	}

	private void OnPreRender()
	{
		Graphics.SetRenderTarget(m_ColorTex);
		GL.Clear(true,true,Color.clear);
	}

	private void OnPostRender()
	{
		if(Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.FogDensity;
		}
	}
}
