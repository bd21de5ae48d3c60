/*
 * Draws a camera straight into the main camera's colour and depth buffers, using the long-range
 * fog density while it renders and restoring the normal density afterwards.
 */
using UnityEngine;
using UnityStandardAssets;


[ExecuteInEditMode]
public class LongSceneCamera : ClassBase {

	public Camera 					LCCam;
	
	public RenderTexture			m_MainCamColorTex;
	RenderTexture					m_MainCamDepthTex;

	public void Create(RenderTexture main_cam_color,RenderTexture main_cam_depth)
	{
		m_MainCamColorTex = main_cam_color;
		m_MainCamDepthTex = main_cam_depth;
		
		LCCam.SetTargetBuffers(m_MainCamColorTex.colorBuffer, m_MainCamDepthTex.depthBuffer);
	}

	void OnPreCull()
	{
		if(Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.LongFogDensity;
		}
	}
	void OnPostRender()
	{
		if(Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.FogDensity;
		}
	}
}
