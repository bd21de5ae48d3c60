/*
 * Animates rain-on-window materials. Alpha, the scroll speeds of the main, bump and mask textures,
 * and the _BumpAmt distortion each come from a cInter set with a target and a time, and UpdateProc
 * advances each one while IsStop is false. Init must run first, since it allocates BaseColor. Each
 * setter reactivates the object, and UpdateProc deactivates it once alpha has stopped at zero or
 * below, skipping the other updates in that call.
 */
using UnityEngine;

public class MoveWindowRain : MonoBehaviour
{
	cInter MoveX = new cInter();
	cInter MoveY = new cInter();
	cInter MaskX = new cInter();
	cInter MaskY = new cInter();

	cInter Dist = new cInter();

	cInter Alpha = new cInter();

	Vector2 UV;
	Vector2 MaskUV;

	public Color[] BaseColor;

	public MeshRenderer[] RainWndMesh;

	public int[] MatIndex;

	public ParticleSystem[] BlueParticle;

	public void SetAlpha(float a, float t)
	{
		gameObject.SetActive(true);
		Alpha.Set(cInter.eInter.eSub, a, t);
		UpdateAlpha();
	}

	public void SetUVSpeed(float x, float y, float mask_x, float mask_y, float t)
	{
		gameObject.SetActive(true);
		MoveX.Set(cInter.eInter.eSub, x, t);
		MoveY.Set(cInter.eInter.eSub, y, t);
		MaskX.Set(cInter.eInter.eSub, mask_x, t);
		MaskY.Set(cInter.eInter.eSub, mask_y, t);

		// Passing 0 re-applies the current offsets without moving them.
		UpdateUV(0);
	}

	public void SetDistortion(float to, float t)
	{
		gameObject.SetActive(true);
		Dist.Set(cInter.eInter.eSub, to, t);
	}

	public void Init()
	{
		BaseColor = new Color[RainWndMesh.Length];

		for (int i = 0; i < RainWndMesh.Length; ++i)
		{
			//ブルーマネキン出す奴はこのカラーがいい
			RainWndMesh[i].materials[0].SetTexture("_BlueMaskTex", cGameMgr.Instance.LightCam.m_LightCamColorTex);

			// The colour is read from material 0 but written back to material MatIndex[i], so
			// MatIndex needs one entry per mesh.
			BaseColor[i] = RainWndMesh[i].materials[0].GetColor(Define.Shader_Color);
		}

		for (int i = 0; i < BlueParticle.Length; ++i)
		{
			//ブルーマネキン出す奴はこのカラーがいい
			BlueParticle[i].GetComponent<ParticleSystemRenderer>().material.SetTexture("_BlueMaskTex", cGameMgr.Instance.LightCam.m_LightCamColorTex);
		}
	}

	void UpdateAlpha()
	{
		//アルファ反映
		for (int i = 0; i < RainWndMesh.Length; ++i)
		{
			BaseColor[i].a = Alpha.Get();
			RainWndMesh[i].materials[MatIndex[i]].SetColor(Define.Shader_Color, BaseColor[i]);
		}
	}

	public void UpdateProc(float t)
	{
		if (Alpha.IsStop() == false)
		{
			Alpha.UpDate(t);

			UpdateAlpha();
		}

		if (Alpha.IsStop() == true &&
			Alpha.Get() <= 0)
		{
			gameObject.SetActive(false);
			return;
		}

		if (MoveX.IsStop() == false)
			MoveX.UpDate(t);

		if (MoveY.IsStop() == false)
			MoveY.UpDate(t);

		if (MaskX.IsStop() == false)
			MaskX.UpDate(t);

		if (MaskY.IsStop() == false)
			MaskY.UpDate(t);

		if (Dist.IsStop() == false)
		{
			Dist.UpDate(t);

			UpdateDist();
		}

		UpdateUV(t);
	}

	void UpdateDist()
	{
		for (int i = 0; i < RainWndMesh.Length; ++i)
		{
			RainWndMesh[i].materials[MatIndex[i]].SetFloat("_BumpAmt", Dist.Get());
		}
	}

	/// <summary>
	/// Offsets accumulate speed times time: a speed of 0.5 over 0.02 s adds 0.01. The main and bump
	/// maps share one offset, while the mask scrolls on its own.
	/// </summary>
	void UpdateUV(float t)
	{
		UV.x += MoveX.Get() * t;
		UV.y += MoveY.Get() * t;

		MaskUV.x += MaskX.Get() * t;
		MaskUV.y += MaskY.Get() * t;

		//UV回してる
		for (int i = 0; i < RainWndMesh.Length; ++i)
		{
			RainWndMesh[i].materials[MatIndex[i]].SetTextureOffset("_MainTex", UV);
			RainWndMesh[i].materials[MatIndex[i]].SetTextureOffset("_BumpMap", UV);
			RainWndMesh[i].materials[MatIndex[i]].SetTextureOffset("_MaskTex", MaskUV);
		}
	}
}
