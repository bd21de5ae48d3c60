/*
 * Renders the light camera into its own colour texture while sharing the main depth buffer.
 * OnPostRender then runs bloom from the main colour texture into m_Dust, followed by motion blur
 * back into the main colour, or it blits m_Dust through m_postRenderMat when no motion blur is
 * set. The render hooks act only after Create finishes. UpdateLightTex projects each registered
 * FlashObject onto this camera's screen and lets it update, holding distant ones back with a wait
 * time.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;


[ExecuteInEditMode]
public class LightCamera : ClassBase {
	public Camera 					LightCam;
	public Camera					Light2DCam;
	
	public BloomOptimized			bloom;
	public DepthOfField				DoF;
	public MotionBlur				MB;
	public float					MBPower;
	
	public List<FlashObject>		FlashObjectList = new List<FlashObject>();

	public RenderTexture			m_MainCamColorTex;
	RenderTexture					m_MainCamDepthTex;
	public RenderTexture			m_LightCamColorTex;
	public RenderTexture			m_Dust;
	
	public RefLightCamera RLCam;
	
	public Material 				m_postRenderMat;
	public Material					m_postCutoffRenderMat;
	public bool 					IsDebugLightDraw;
	bool							IsInit;
	

	
	public IEnumerator Create(RenderTexture main_cam_color,RenderTexture main_cam_depth)
	{
		m_MainCamColorTex = main_cam_color;
		m_MainCamDepthTex = main_cam_depth;
		// Waits for the textures, because the target buffers set below read them.
		yield return StartCoroutine(CreateRenderTx());
		
		// Colour goes to the light texture while depth comes from the main camera's buffer, so
		// this camera depth-tests against it.
		LightCam.SetTargetBuffers(m_LightCamColorTex.colorBuffer, m_MainCamDepthTex.depthBuffer);
		RLCam.MaskTex = m_LightCamColorTex;
		yield return StartCoroutine(RLCam.Create(main_cam_color, main_cam_depth));
		IsInit = true;
	}
	
	public IEnumerator CreateRenderTx()
	{
		float st = Time.realtimeSinceStartup;
		// Rebuilt only when missing or sized differently from the screen; the old texture is
		// destroyed first.
		if(m_LightCamColorTex==null || m_LightCamColorTex.width!=Screen.width || m_LightCamColorTex.height!=Screen.height)
		{
			DestroyImmediate(m_LightCamColorTex);
			m_LightCamColorTex = new RenderTexture(
				Screen.width, Screen.height, 
				0, RenderTextureFormat.ARGB32
			);
			// Yields a frame once more than 16 ms have passed since st, spreading creation over
			// frames; st restarts after each yield.
			if(Time.realtimeSinceStartup - st >= 0.016f)
			{
				yield return null;
				st = Time.realtimeSinceStartup;
			}
			m_LightCamColorTex.Create();
		}
		if(m_Dust==null || m_Dust.width!=Screen.width || m_Dust.height!=Screen.height)
		{
			DestroyImmediate(m_Dust);
			m_Dust = new RenderTexture(
				Screen.width, Screen.height, 
				0, RenderTextureFormat.ARGB32
			);
			if(Time.realtimeSinceStartup - st >= 0.016f)
			{
				yield return null;
				st = Time.realtimeSinceStartup;
			}
			m_Dust.Create();
		}
	}
	/// <summary>
	/// Leaves both texture fields null and the camera disabled; CreateRenderTx rebuilds the
	/// textures because of the null check.
	/// </summary>
	public void ReleaseRenderTx()
	{
		m_LightCamColorTex.Release();
		m_LightCamColorTex = null;
		m_Dust.Release();
		m_Dust = null;
		LightCam.targetTexture = null;
		LightCam.enabled = false;
	}
	void OnPreCull()
	{
		// Uses the long-distance fog density while this camera renders; OnPostRender puts back the
		// normal density, so only once Create has finished.
		if(IsInit && Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.LongFogDensity;
		}
	}
	void OnPreRender()
	{
		if(!IsInit)
		{
			return;
		}
		// Clears the light texture to black before this camera draws into it.
		Graphics.SetRenderTarget(m_LightCamColorTex);
		GL.Clear(true, true, Color.black);
	}
	void OnPostRender()
	{
		if(!IsInit)
		{
			return;
		}
		if(Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.FogDensity;
		}
		// m_Dust is scratch space: bloom writes the main colour into it, then motion blur writes
		// it back into the main colour.
		Graphics.SetRenderTarget(m_Dust);
		GL.Clear(true, true, Color.black);
		if(bloom != null)
		{
			bloom.CustomOnRenderImage(m_MainCamColorTex,m_Dust);
		}
		if(MB != null)
		{
			MB.blurAmount = MBPower;
			MB.CustomOnRenderImage(m_Dust,m_MainCamColorTex);
		}
		else
		{
			Graphics.Blit(m_Dust, m_postRenderMat, 0);
		}
	}
	public void UpdateLightTex()
	{
		for(int i = 0;i < FlashObjectList.Count;i++)
		{
			if(FlashObjectList[i] == null)
			{
				continue;
			}
			UpdateLightTex(FlashObjectList[i]);
		}
	}
	float length;
	public static readonly float MAX_RENDER_LENGTH = 1650;
	void UpdateLightTex(FlashObject obj)
	{
		// Beyond 1500 units the wait is reset to length/1500 on every call, e.g. 2 at 3000 units,
		// so the object stays hidden while far away and for roughly that long after it comes
		// closer, given an update step below 1.
		length = Vector3.Distance(obj.transform.position,LightCam.transform.position);
		if(length > 1500f)
		{
			obj.WaitTime = length/1500f;
		}
		if(obj.WaitTime > 0)
		{
			obj.WaitTime -= cGameMgr.Instance.MgrUpdate;
			if(obj.WaitTime > 0)
			{
				obj.gameObject.SetActive(false);
				return;
			}
			else
			{
				obj.gameObject.SetActive(true);
			}
		}
		if(!obj.gameObject.activeInHierarchy)
		{
			return;
		}
		// The z value is depth, which FlashObject uses for behind-camera culling and flare roll.
		obj.ScreenPos = LightCam.WorldToScreenPoint(obj.transform.position);
		obj.UpdateLightTex(LightCam.transform.position);
	}
	
	public void AddFlashObject(FlashObject obj)
	{
		// Duplicates are ignored, so each object is updated once per call.
		if(FlashObjectList.IndexOf(obj) >= 0)
		{return;}
		FlashObjectList.Add(obj);
	}
	public void RemoveFlashObject(FlashObject obj)
	{
		FlashObjectList.Remove(obj);
	}
	
	/// <summary>
	/// Clears every wait and reactivates objects; entries that compare equal to null, destroyed
	/// ones included, are removed, and i steps back so the next entry is not skipped.
	/// </summary>
	public void InitFlashObjectWaitTime()
	{
		for(int i = 0;i < FlashObjectList.Count;i++)
		{
			if(FlashObjectList[i] != null)
			{
				FlashObjectList[i].WaitTime = 0;
				FlashObjectList[i].gameObject.SetActive(true);
			}
			else
			{
				FlashObjectList.RemoveAt(i);
				i--;
			}
		}
	}
}
