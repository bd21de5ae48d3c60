/*
 * Holds one flare sprite of a FlashObject. Awake finds its renderer and copies BaseColor to
 * ShowColor, and SetLightPow scales that alpha. UpdateFlash turns the sprite toward the
 * LightCamera and sends ScreenUV and ShowColor to its material, doing nothing until SetUp supplies
 * the camera.
 */
using UnityEngine;

public class FlashObjectData : MonoBehaviour {
	
	public SpriteRenderer	Image;
	public bool IsLengthRot;
	LightCamera RenderCam;
	public Transform Rot;
	
	public Renderer mRenderer;
	
	public Vector4 ScreenUV;
	public Color ShowColor;
	public Color FlashColor;
	public Color BaseColor = Color.white;
	void Awake()
	{
		if(Image == null)
		{
			Image = GetComponent<SpriteRenderer>();
		}
		if(mRenderer == null)
		{
			mRenderer = GetComponent<Renderer>();
		}
		if(mRenderer == null && Image != null)
		{
			mRenderer = Image.GetComponent<Renderer>();
		}

		ShowColor = BaseColor;
	}
	
	public void SetUp(LightCamera p)
	{
		RenderCam = p;
		if(mRenderer != null && mRenderer.material != null)
		{
			mRenderer.material.SetTexture(Define.Shader_RenderTex,RenderCam.m_LightCamColorTex);
		}
	}
	public void SetLightPow(float p)
	{
		ShowColor = BaseColor;
		// E.g. base alpha 0.8 at power 0.5 shows 0.4; the 1.1 overshoot during a fade can push
		// alpha past the base.
		ShowColor.a = BaseColor.a * p;
	}

	
	public void UpdateFlash()
	{
		if(RenderCam != null)
		{
			transform.LookAt(RenderCam.transform.position);
			if(mRenderer != null)
			{
				mRenderer.material.SetVector(Define.Shader_TexPos,ScreenUV);
				mRenderer.material.SetColor(Define.Shader_Color, ShowColor);
			}
			else
			{
				Debug.LogError(name+"mRenderer Err!!");
			}
		}
	}
}
