/*
 * Drives a full-screen fade image and a loading indicator through timed transitions. Init starts
 * fully covered with the indicator hidden. FadeUpdate must run each frame: it writes the fade
 * alpha to the image's material, hides the image at zero, and fades and spins the loading sprites.
 */
using UnityEngine;

public class FadeEntity : ClassBase
{
	public SpriteRenderer	FadeImg;
	public Material	FadeMat;

	public GameObject LoadingObject;
	public UI2DSprite LoadingSprite;
	public UI2DSprite LoadingFontSprite;

	public cInter FadeAlpha = new cInter();
	public cInter FadeColor = new cInter();

	#region LOADING

	private cInter LoadingAlpha = new cInter();

	private Color loading_col = Color.white;

	public void ShowLoading()
	{
		LoadingAlpha.Set(cInter.eInter.eSub, 1, 1);
	}

	public void HideLoading()
	{
		LoadingAlpha.Set(cInter.eInter.eSub, 0, 1);
	}

	#endregion LOADING

	private void OnDestroy()
	{

	}



	/// <summary>
	/// True whenever any fade still covers the screen, including during a transition.
	/// </summary>
	public bool IsFade()
	{
		return FadeAlpha.Get() > 0;
	}

	public bool IsFadeStop()
	{
		return FadeAlpha.IsStop();
	}

	public void Init()
	{
		FadeAlpha.Set(cInter.eInter.eFlat, 1,1, 0);
		FadeImg.material.SetFloat(Define.Shader_Per, FadeAlpha.Get());

		FadeColor.Set(0);

		LoadingAlpha.Set(0);
		loading_col.a = LoadingAlpha.Get();
		LoadingSprite.color = loading_col;
		LoadingFontSprite.color = loading_col;
	}

	public void FadeUpdate(float t)
	{
		if(!FadeAlpha.IsStop())
		{
			FadeAlpha.UpDate(t);
			UpdateFadeAlpha();
		}

		if(!FadeColor.IsStop())
		{
			FadeColor.UpDate(t);
		}

		if(!LoadingAlpha.IsStop())
		{
			LoadingAlpha.UpDate(t);
			loading_col.a = LoadingAlpha.Get();
			LoadingSprite.color = loading_col;
			LoadingFontSprite.color = loading_col;
		}

		// The loading sprite spins 30 degrees per unit of t whenever it is at all visible.
		if(loading_col.a>0)
		{
			LoadingSprite.transform.Rotate(0,0, 30 * t);
		}
	}

	public void ChangeSprite(string sprite_name)
	{
		Sprite sp = Mgr.Loader.LoadSprite("fade_img", sprite_name, FilterMode.Bilinear);
		if(sp!=null)
		{
			FadeImg.sprite = sp;
		}
		FadeColor.Set(1);
	}

	public void UpdateFadeAlpha()
	{
		FadeImg.material.SetFloat(Define.Shader_Per, FadeAlpha.Get());
		FadeImg.gameObject.SetActive((FadeAlpha.Get() > 0.0f));
	}
}
