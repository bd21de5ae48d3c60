/*
 * Keeps the scene's cameras and rain effects in step. SetFar and SetNear push one clip distance to
 * all nine cameras. StartRain and StopRain record the rain state and, unless IsScriptRain is set,
 * switch emission on every rain particle system.
 */
using UnityEngine;

public class SceneMgr : ClassBase
{
	public SkyObjectCam mSkyObjectCam;
	public MainCamera mMainCamera;
	public BlindSceneCamera mBlindCamera;
	public LongSceneCamera mLongCamera;

	public RefLightCamera mRefLightCamera;
	public LightCamera mLightCamera;
	public RainWindowCam mRainWindowCam;
	public DustCamera mDustCamera;

	public Camera SkyCam;
	public Camera MainCam;
	public Camera BlindCam;
	public Camera LongCam;
	public Camera RefLightCam;
	public Camera LightCam;
	public Camera DustCam;
	public Camera m2DFlashCamera;
	public Camera RainCam;

	public Transform RainTree;
	public Transform RainRot;

	public ParticleSystem[] RainParticleList;//どれか1つ出ていれば
	public bool IsScriptRain;
	public bool IsStartRain;
	private ParticleSystem.EmissionModule em;

	public void SetFar(float f)
	{
		SkyCam.farClipPlane = f;
		MainCam.farClipPlane = f;
		BlindCam.farClipPlane = f;
		LongCam.farClipPlane = f;
		RefLightCam.farClipPlane = f;
		LightCam.farClipPlane = f;
		DustCam.farClipPlane = f;
		m2DFlashCamera.farClipPlane = f;
		RainCam.farClipPlane = f;
	}

	public void SetNear(float f)
	{
		SkyCam.nearClipPlane = f;
		MainCam.nearClipPlane = f;
		BlindCam.nearClipPlane = f;
		LongCam.nearClipPlane = f;
		RefLightCam.nearClipPlane = f;
		LightCam.nearClipPlane = f;
		DustCam.nearClipPlane = f;
		m2DFlashCamera.nearClipPlane = f;
		RainCam.nearClipPlane = f;
	}

	public void StartRain()
	{
		IsStartRain = true;
		// IsStartRain is recorded even when script-driven rain skips the particle handling.
		if(IsScriptRain) return;

		for(int ii=0; ii<RainParticleList.Length; ii++)
		{
			RainParticleList[ii].Play();
			// EmissionModule is a struct handle, so it is read into em and changed through that
			// copy; setting enabled still reaches the particle system.
			em = RainParticleList[ii].emission;
			em.enabled= true;
		}
	}

	public void StopRain()
	{
		IsStartRain = false;
		if(IsScriptRain) return;

		for(int ii=0; ii<RainParticleList.Length; ii++)
		{
			em = RainParticleList[ii].emission;
			// Stopping only disables emission and does not call Stop, so particles already emitted
			// live out their lifetime.
			em.enabled= false;
		}
	}
}
