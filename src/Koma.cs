/*
 * Drives a comic panel on a UITexture. Its alpha, scale and position each run as separate
 * interpolators. KomaUpdate steps each running one by the given time and writes the result to the
 * texture or transform, and jitters ShakeObject while shaking is on. Set resets the panel to
 * origin, unit scale and zero alpha before showing a new texture.
 */
using UnityEngine;

public class Koma : MonoBehaviour
{
	public int Index;
	public UITexture Tex;
	public GameObject	ShakeObject;
	public bool IsShake;
	Vector2 ShakeOffset;
	
	public bool IsTexCopy = false;
	/// <summary>
	/// Swaps the shown texture for a copy blitted from it and drawn with the manager's
	/// NoAlphaShader. The current texture is destroyed only when IsTexCopy marks it as a copy from
	/// an earlier call.
	/// </summary>
	public void TexCopy(ComicMgr p)
	{
		if(Tex.mainTexture != null)
		{
			RenderTexture r = GameObject.Instantiate((RenderTexture)Tex.mainTexture);
			Graphics.Blit(Tex.mainTexture,r);
			if(IsTexCopy)
			{
				DestroyImmediate(Tex.mainTexture);
				Tex.mainTexture=null;
			}
			Tex.mainTexture = r;
			Tex.shader = p.NoAlphaShader;
			IsTexCopy = true;
		}
	}
	

	
	public cInter Alpha = new cInter();
	public cInter Angle	= new cInter();
	public cInter Scale_x = new cInter();
	public cInter Scale_y = new cInter();

	cInter3D pos = new cInter3D();
	Vector3 scale = Vector3.one;
	
	public void Release()
	{
		DestroyImmediate(Tex.mainTexture);
		Tex.mainTexture = null;
		
		Destroy(Tex);
		Tex = null;
	}
	
	public void Set(Texture tex)
	{
		// A null texture is only logged; Set carries on and assigns it.
		if(tex == null )
		{
			Debug.LogError("KomaImage Null!!");
		}

		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		pos.Set(Vector3.zero);
		UpdatePos();
		
		Alpha.Set(0f);
		UpdateAlpha();
		Scale_x.Set(1f);
		Scale_y.Set(1f);
		UpdateScale();
		Tex.mainTexture = tex;
		Tex.MakePixelPerfect();
		gameObject.SetActive(true);
	}
	
	public void SetPos(float x,float y,float t, cInter.eInter inter)
	{
		pos.Set(inter,new Vector3(x,y,0),t);
		UpdatePos();
	}
	
	public void SetAlpha(float from_alpha,float to_alpha,float t, cInter.eInter inter)
	{
		Alpha.Set(inter,from_alpha,to_alpha,t);
		UpdateAlpha();
	}
	public void SetScale(float to_x,float to_y,float t, cInter.eInter inter)
	{
		Scale_x.Set(inter,to_x,t);
		Scale_y.Set(inter,to_y,t);
		UpdateScale();
	}

	public void SetShake(bool flg)
	{
		IsShake = flg;
		if(!IsShake)
		{
			ShakeOffset = Vector2.zero;
			ShakeObject.transform.localPosition = Vector3.zero;
		}
	}
	
	public void KomaUpdate(float t)
	{
		if(!Alpha.IsStop())
		{
			Alpha.UpDate(t);
			UpdateAlpha();
		}
		
		// Both scale axes step together whenever either is running, so they share one clock.
		if(!Scale_x.IsStop()
		|| !Scale_y.IsStop())
		{
			Scale_x.UpDate(t);
			Scale_y.UpDate(t);
			UpdateScale();
		}
		if(!pos.IsStop())
		{
			pos.UpDate(t);
			UpdatePos();
		}
		if(IsShake)
		{
			// The int overload of Random.Range excludes the maximum, so offsets are whole numbers
			// from -5 to 4.
			ShakeOffset.x = Random.Range(-5,5);
			ShakeOffset.y = Random.Range(-5,5);
			
			ShakeObject.transform.localPosition =new Vector3(ShakeOffset.x,ShakeOffset.y,0);
		}
	}
	void UpdateAlpha()
	{
		Tex.alpha = Alpha.Get();
		// At zero alpha the texture object is deactivated instead of drawn invisibly.
		Tex.gameObject.SetActive(Tex.alpha > 0);
	}
	void UpdatePos()
	{
		transform.localPosition = pos.Get();
	}
	void UpdateScale()
	{
		scale.x = Scale_x.Get();
		scale.y = Scale_y.Get();
		transform.localScale = scale;
	}
}
