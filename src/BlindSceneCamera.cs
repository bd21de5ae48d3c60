/*
 * Makes BSCam draw into given color and depth textures; while the manager's fog is on, fog density
 * is BlindFogDensity only during this camera's render and is reset to Mgr.FogDensity after it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlindSceneCamera : ClassBase {
	public Camera BSCam=null;
	public RenderTexture m_MainCamColorTex;
	RenderTexture m_MainCamDepthTex;
	public Material BlindMaterial=null;
	public float BlindFogDensity=0.08f;
	void Awake(){
		if (Mgr == null) {
			SetGameMgr(cGameMgr.Instance);
		}
	}
	public void Create(RenderTexture main_cam_color, RenderTexture main_cam_depth){
		m_MainCamColorTex=main_cam_color;
		m_MainCamDepthTex=main_cam_depth;
		BSCam.SetTargetBuffers(m_MainCamColorTex.colorBuffer, m_MainCamDepthTex.depthBuffer);
	}
	void OnPreCull(){
		if(Mgr.IsFog){
			RenderSettings.fogDensity=BlindFogDensity;
		}
	}
	void OnPostRender(){
		if(Mgr.IsFog){
			RenderSettings.fogDensity=Mgr.FogDensity;
		}
	}
}
