/*
 * Renders into its own screen-sized texture, which is seeded each frame with a copy of the main
 * camera's color. It then composites that texture back onto the main color through Material_Mask,
 * which gets the texture and MaskTex as inputs. No render callback acts until Create has finished
 * and set IsInit. With fog on, density switches to the long-range value before culling and is
 * restored after rendering.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class RefLightCamera : ClassBase {

	public RenderTexture MaskTex;
	public RenderTexture m_ColorTex;
	public RenderTexture m_MainCamColorTex;
	private Shader Shader_Mask;
	public Material Material_Mask;

	public Material defaultmat;

	private bool IsInit;

	public IEnumerator Create(RenderTexture main_cam_color,RenderTexture main_cam_depth)
	{
		m_MainCamColorTex = main_cam_color;
		yield return StartCoroutine(CreateRenderTx());

		this.GetComponent<Camera>().SetTargetBuffers(m_ColorTex.colorBuffer,m_ColorTex.depthBuffer);

		Material_Mask.hideFlags = HideFlags.None;
		Material_Mask.SetTexture(Define.Shader_MainTex,m_ColorTex);
		Material_Mask.SetTexture(Define.Shader_MaskTex,MaskTex);

		IsInit = true;
	}

	public IEnumerator CreateRenderTx()
	{
		float st = Time.realtimeSinceStartup;
	
		if(m_ColorTex == null || m_ColorTex.width != Screen.width || m_ColorTex.height != Screen.height)
		{
			DestroyImmediate(m_ColorTex);

			m_ColorTex = new RenderTexture(Screen.width,Screen.height,0,RenderTextureFormat.ARGB32);
			if(Time.realtimeSinceStartup - st >= 0.016f)
			{
				yield return null;
				st = Time.realtimeSinceStartup;
			}
			m_ColorTex.Create();
		}
	}

	private void OnPreCull()
	{
		if(IsInit && Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.LongFogDensity;
		}
	}

	private void OnPreRender()
	{
		//いままでのカラーは、scenemgrにマージしてあるので心配しなくていい
		if(IsInit == false) return;
		Graphics.SetRenderTarget(m_ColorTex);
		// Seeding m_ColorTex with the main camera's color means this camera draws on top of the
		// current frame rather than onto an empty texture.
		Graphics.Blit(m_MainCamColorTex,m_ColorTex);
	}

	private void OnPostRender()
	{
		if(IsInit == false) return;
		
		if(Material_Mask != null && m_ColorTex != null && m_MainCamColorTex != null)
		{
			Graphics.Blit(m_ColorTex,m_MainCamColorTex,Material_Mask);
		}

		if(Mgr.IsFog)
		{
			RenderSettings.fogDensity = Mgr.FogDensity;
		}
	}
}
