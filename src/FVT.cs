/*
 * Shows one face cut-in: a UI texture cropped to a face region that slides in from the left while
 * it fades in, with an optional voice and a jitter effect. Create sets the size and home position
 * from table data. StartFVT begins the entry either fresh or by taking over the crop and position
 * of a previous cut-in with the same face, and EndFVT either parks it for such a takeover or
 * slides and fades it out. The manager calls UpdateFVT every frame to advance the crop, alpha and
 * position transitions, and the bits in m_FTV_Flg record the lifecycle for the manager to read.
 */
using UnityEngine;

public class FVT : MonoBehaviour
{
	public Transform ShakeTree;
	public UITexture FaceTex;
	private cInter2D sprite_offset = new cInter2D();
	private cInter2D sprite_scale = new cInter2D();
	private cInter2D DrawPos = new cInter2D();
	private cInter Alpha = new cInter();

	private Rect uv_rect = new Rect();

	public AudioClip Voise;
	public AudioSource VoPlayer;

	public FVT_Mgr Mgr;

	public int FvtNo;
	public int FaceNo;
	public Vector2 FaceSize;
	public Vector2 CenterPos;

	private Vector3 BasePos;

	private Vector2 ShakeOffset;

	public string Msg;
	/// <summary>
	/// Holds FVT_Mgr.FTV_FLG_* bits. StartFVT resets it, so a reused cut-in loses the END and wait
	/// bits from its last run.
	/// </summary>
	public ulong m_FTV_Flg;

	public FVT_Mgr._eFVT mEffet;

	/// <summary>
	/// Real time taken at StartFVT. IsPlayVoice treats the voice as playing until the clip's length
	/// has passed from this point.
	/// </summary>
	public float mVoTime;

	public Vector2 GetDrawPos()
	{
		return DrawPos.Get();
	}

	public Vector2 GetSpriteOffset()
	{
		return sprite_offset.Get();
	}

	public Vector2 GetSpriteScale()
	{
		return sprite_scale.Get();
	}

	public void Create(FVTData fvt_data, Sprite sp, AudioClip vo)
	{
		name = "FVT" + fvt_data.FVTNo.ToString("D4");
		Create(fvt_data.FVTNo, fvt_data.FaceNo, fvt_data.r.width, fvt_data.r.height, fvt_data.r.x, fvt_data.r.y, sp, vo);
		Msg = fvt_data.Str;
		// Effect code 4 in the table selects the shake; any other code leaves mEffet as it was.
		if(fvt_data.Effect==4)
		{
			mEffet = FVT_Mgr._eFVT.Shake;
		}
	}

	private void Create(int fvt_no, int face_no, float x,float y,float center_x,float center_y, Sprite sp, AudioClip vo)
	{
		FvtNo = fvt_no;
		FaceNo = face_no;
		FaceSize.x = x;
		FaceSize.y = y;
		CenterPos.x = center_x;
		CenterPos.y = center_y;
		if(sp!=null)
		{
			FaceTex.mainTexture = sp.texture;
		}
		Voise = vo;

		if(sp!=null)
		{
			// A negative width or height in the data means use the full texture size on that axis,
			// with the center at its midpoint.
			if(FaceSize.x < 0)
			{
				FaceSize.x = FaceTex.mainTexture.width;
				CenterPos.x = FaceSize.x * 0.5f;
			}
			if(FaceSize.y < 0)
			{
				FaceSize.y = FaceTex.mainTexture.height;
				CenterPos.y = FaceSize.y * 0.5f;
			}

			// Home position: the face's left edge sits 10 units past -ScreenX_Half and its bottom
			// edge 200 units past -ScreenY_Half. For example, a 256-wide face gives x =
			// -ScreenX_Half + 138.
			BasePos.x = -Define.ScreenX_Half + FaceSize.x * 0.5f + 10;
			BasePos.y = -Define.ScreenY_Half + FaceSize.y * 0.5f + 200;
		}

		InitSprite();
		UpdateSprite();

		// transform.localPosition is not touched here; UpdateFVT copies DrawPos into it only while
		// a DrawPos transition is running.
		DrawPos.Set(BasePos);

	}

	public void StartFVT(float cutin_speed, FVT prev)
	{
		m_FTV_Flg = FVT_Mgr.FTV_FLG_NONE;
		gameObject.SetActive(true);

		// Takeover path: the previous cut-in should have been parked with EndFVT(true, ...) and
		// should show the same face. A mismatch is only logged, and the takeover still goes ahead.
		if(prev != null)
		{
			if(!prev.ChkFlg(FVT_Mgr.FTV_FLG_INHERIT_WAIT))
			{
				Debug.LogError(prev.FvtNo+" FTV_FLG_INHERIT_WAIT !!");
			}

			if(prev.FaceNo != FaceNo)
			{
				Debug.LogError("FaceNo !!"+prev.FaceNo+" "+FaceNo);
			}

			prev.SetFlg(FVT_Mgr.FTV_FLG_INHERIT);
			// With t = 0 the previous cut-in ends and deactivates at once. Its crop and position
			// are still read below as the starting point for this one.
			prev.EndFVT(false,0);

			if(FaceNo>=0)
			{
				MathSprite(prev, cutin_speed);
				InitDrawPos(prev, cutin_speed);


			}
			// Full opacity at once, so the handover shows no fade.
			Alpha.Set(1);
		}
		else
		{
			// Fresh entry: slide from FaceSize.x left of the current DrawPos to BasePos, while
			// alpha rises from 0 to 1 over cutin_speed.
			if(mEffet==FVT_Mgr._eFVT.Norm || mEffet==FVT_Mgr._eFVT.Shake)
			{
				DrawPos.Set(cInter.eInter.eSub, GetDrawPos()-new Vector2(FaceSize.x, 0), BasePos,cutin_speed);
			}
			Alpha.Set(cInter.eInter.eFlat, 0,1,cutin_speed);
		}

		SetFlg(FVT_Mgr.FTV_FLG_START);

		if(Voise!=null)
		{
			VoPlayer = Mgr.Mgr.SoundMgr.PlayVoice(Voise);
		}
		mVoTime = Time.realtimeSinceStartup;

		// Pushes the alpha chosen above to the texture now, before the first UpdateFVT.
		UpdateAlpha();
	}

	public void EndFVT(bool is_inherit, float t)
	{
		// A parked cut-in stays visible and waits for a later StartFVT to take it over; nothing
		// here ends it.
		if(is_inherit)
		{
			SetFlg(FVT_Mgr.FTV_FLG_INHERIT_WAIT);
		}
		else
		{
			SetFlg(FVT_Mgr.FTV_FLG_END_WAIT);

			// t = 0 ends and hides the cut-in at once. Otherwise it slides left by FaceSize.x and
			// fades out over t, and UpdateFVT calls End when the fade stops because END_WAIT is
			// set.
			if(t==0)
			{
				End();
			}
			else
			{
				if(mEffet==FVT_Mgr._eFVT.Norm || mEffet==FVT_Mgr._eFVT.Shake)
				{
					DrawPos.Set(cInter.eInter.eSub, GetDrawPos()-new Vector2(FaceSize.x, 0), t);
					Alpha.Set(cInter.eInter.eFlat, 0, t);
				}
				else
				{
					Debug.LogError("!?");
				}
			}
		}

		if(Voise!=null)
		{
			if(VoPlayer!=null)
			{
				VoPlayer.Stop();
			}
		}
	}

	private void InitSprite()
	{
		// Crop as fractions of the texture: scale = FaceSize / texture size and offset = 1 -
		// scale, so the crop ends at the texture's top-right corner. For example, a 512x512
		// texture with a 256x384 face gives scale (0.5, 0.75) and offset (0.5, 0.25).
		Vector2 offset = FaceSize;
		if(FaceTex.mainTexture != null)
		{
			offset.x /= (float)FaceTex.mainTexture.width;
			offset.y /= (float)FaceTex.mainTexture.height;
		}
		InitScale(offset);

		offset.x = 1-offset.x;
		offset.y = 1-offset.y;

		InitOffset(offset);
	}

	private void MathSprite(FVT prev, float t)
	{
		// Gives the same target crop as InitSprite, but reached by a transition from the previous
		// cut-in's crop over t.
		Vector2 offset = FaceSize;
		if(FaceTex.mainTexture != null)
		{
			offset.x /= (float)FaceTex.mainTexture.width;
			offset.y /= (float)FaceTex.mainTexture.height;
		}
		SetScale(prev.GetSpriteScale(), offset, t);

		offset.x = 1-offset.x;
		offset.y = 1-offset.y;

		SetOffset(prev.GetSpriteOffset(), offset, t);
	}

	private void InitOffset(Vector2 offset)
	{
		sprite_offset.Set(offset);
	}

	private void InitScale(Vector2 scale)
	{
		sprite_scale.Set(scale);
	}

	private void SetOffset(Vector2 old_offset, Vector2 load_pos,float t)
	{
		sprite_offset.Set(cInter.eInter.eSub, old_offset,load_pos, t);
	}

	private void SetScale(Vector2 old_scale, Vector2 scale, float t)
	{
		sprite_scale.Set(cInter.eInter.eSub, old_scale,scale, t);
	}

	private void InitDrawPos(FVT prev, float t)
	{
		if(prev != null)
		{
			DrawPos.Set(cInter.eInter.eSub, prev.GetDrawPos(), BasePos,t);
		}
		else
		{
			DrawPos.Set(BasePos);
		}
	}

	public void UpdateFVT(float t)
	{
		// Both crop transitions advance together when either is running, and the UV rect is
		// rebuilt only then.
		if(!sprite_offset.IsStop() || !sprite_scale.IsStop())
		{
			sprite_offset.UpDate(t);
			sprite_scale.UpDate(t);
			UpdateSprite();
		}
		if(!Alpha.IsStop())
		{
			Alpha.UpDate(t);
			UpdateAlpha();

			// The end of the fade-out is what finishes a cut-in that was ended with a nonzero
			// time.
			if(Alpha.IsStop() && ChkFlg(FVT_Mgr.FTV_FLG_END_WAIT))
			{
				End();
			}
		}
		if(!DrawPos.IsStop())
		{
			DrawPos.UpDate(t);
			transform.localPosition = DrawPos.Get();
		}

		// The jitter moves ShakeTree rather than this transform, so it never fights DrawPos. The
		// int overload of Random.Range gives values from -3 to 2.
		if(mEffet==FVT_Mgr._eFVT.Shake)
		{
			ShakeOffset.x = UnityEngine.Random.Range(-3,3);
			ShakeOffset.y = UnityEngine.Random.Range(-3,3);
			ShakeTree.localPosition = ShakeOffset;
		}
	}

	private void End()
	{
		 SetFlg(FVT_Mgr.FTV_FLG_END);
		 gameObject.SetActive(false);
	}

	private void UpdateSprite()
	{
		uv_rect.x = sprite_offset.Get().x;
		uv_rect.y = sprite_offset.Get().y;
		uv_rect.width = sprite_scale.Get().x;
		uv_rect.height = sprite_scale.Get().y;

		FaceTex.uvRect = uv_rect;
		FaceTex.MakePixelPerfect();

		// The shown part of the texture at one texel a pixel: FaceSize once the face has settled.
		Vector2 tex_size = new Vector2(1, 1);
		if(FaceTex.mainTexture != null)
		{
			tex_size.x = FaceTex.mainTexture.width;
			tex_size.y = FaceTex.mainTexture.height;
		}
		FaceTex.width = Mathf.RoundToInt(tex_size.x * uv_rect.width);
		FaceTex.height = Mathf.RoundToInt(tex_size.y * uv_rect.height);
	}

	private void UpdateAlpha()
	{
		FaceTex.alpha = Alpha.Get();
	}

	public bool ChkFlg(ulong flg)
	{
		// True when any bit of flg is set, not only when all of them are.
		if((m_FTV_Flg & flg)>0) return true;
		return false;
	}


	private void SetFlg(ulong flg,bool set=true)
	{
		if(set)	m_FTV_Flg	|= flg;
		else	m_FTV_Flg	&= ~flg;
	}

	public bool IsPlayVoice()
	{
		if(VoPlayer==null)
		{
			return false;
		}
		// For the clip's length after StartFVT, the voice counts as playing even if the source
		// does not report isPlaying; after that, the source decides.
		if(Time.realtimeSinceStartup - mVoTime < Voise.length)
		{
			return true;
		}

		return VoPlayer.isPlaying;
	}

	public void Shake(bool flg)
	{
		if(flg)
		{
			mEffet=FVT_Mgr._eFVT.Shake;
		}
		else
		{
			mEffet=FVT_Mgr._eFVT.Norm;
		}
	}
}
