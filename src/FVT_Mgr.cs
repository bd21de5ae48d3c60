/*
 * Parses cut-in definitions from a text table, loads their face sprites and voice clips from asset
 * bundles, and builds one FVT per entry by cloning an inactive template. Create must run first: it
 * stores the game manager, makes the template and fills mFVTData through OpenFVT. LoadFVT then
 * fills FaceSprite and VoiceList and calls AddFVT, which looks up assets by face and voice number.
 * StartFVT, StopFVT and IsStop drive single cut-ins and the message window, and UpdateFVT must run
 * every frame to animate the active ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FVTData
{
	public int FVTNo;
	public int FaceNo;
	public Rect r;
	public int Effect;
	public int VoiceNo;
	public string Str;
}

public class FVTSprite
{
	public Sprite SP;
	public int FaceNo;

	~FVTSprite()
	{
		if(SP!=null)
		{
			GameObject.DestroyImmediate(SP);
			SP = null;
		}
	}
}

public class FVTVoice
{
	public AudioClip Vo;
	public int VoiceNo;
}

public class FVT_Mgr : ClassBase
{
	public MsgWnd mMsgWnd;
	public FVT mFVT;

	public enum _eFVT
	{
		Norm,
		Shake,
		Btm,
		Btm_Left,
	}

	/// <summary>
	/// Bits for FVT.m_FTV_Flg. A cut-in can carry several at once, e.g. START together with
	/// END_WAIT while it fades out.
	/// </summary>
	public const ulong FTV_FLG_NONE = (0 << 0);
	public const ulong FTV_FLG_START = (1 << 0);
	public const ulong FTV_FLG_END = (1 << 1);
	public const ulong FTV_FLG_END_WAIT = (1 << 2);
	public const ulong FTV_FLG_INHERIT_WAIT = (1 << 3);
	public const ulong FTV_FLG_INHERIT = (1 << 4);
	public const ulong FTV_FLG_SHAKE = (1 << 5);

	[Button("DebugLoadStart", "読込開始")] public int loadstart;
	public List<FVT> FVTList = new List<FVT>();

	public	FVT OldFVT;

	private void DebugLoadStart()
	{
		StartCoroutine(_DebugLoadStart());
	}

	private IEnumerator _DebugLoadStart()
	{
		yield return StartCoroutine(LoadFVT(debug_fvt_list));
		Debug.Log("FVTLoadOK!!");
	}

	public int debug_fvt_no;
	public List<int> debug_fvt_list = new List<int>();

	[Button("DebugStart", "カットイン")] public int debugstart;
	private void DebugStart()
	{
		// Index 0 gives depth 30. AddFVT does nothing if a cut-in with this number already exists.
		AddFVT(0, debug_fvt_no);

		StartFVT(debug_fvt_no, 0.5f, OldFVT);
	}
	[Button("DebugEnd", "消去")] public int debugend;
	private void DebugEnd()
	{
		for(int i=0; i<FVTList.Count; i++)
		{
			if(FVTList[i].gameObject.activeSelf)
			{
				FVTList[i].EndFVT(false, 0.5f);
			}
		}

		Mgr.mMsgWnd.Hide();
	}

	public FVTData[] mFVTData;
	/// <summary>
	/// Gets one entry per loaded row, including rows with no face, whose SP stays null.
	/// </summary>
	public List<FVTSprite> FaceSprite = new List<FVTSprite>();
	/// <summary>
	/// Only rows with a voice number of 0 or more, loaded while a voice bundle is found, get an
	/// entry.
	/// </summary>
	public List<FVTVoice> VoiceList = new List<FVTVoice>();

	private FVTData SearchFVTData(int fvt_no)
	{
		for(int i=0; i<mFVTData.Length; i++)
		{
			if(mFVTData[i].FVTNo == fvt_no)
			{
				return mFVTData[i];
			}
		}

		return null;
	}

	private Sprite SearchFaceSprite(int face_no)
	{
		for(int i=0; i<FaceSprite.Count; i++)
		{
			if(FaceSprite[i].FaceNo == face_no)
			{
				return FaceSprite[i].SP;
			}
		}
		return null;
	}

	private void ClearFace()
	{
		for(int i=0; i<FaceSprite.Count; i++)
		{
			if(FaceSprite[i]!=null)
			{
				UnityEngine.GameObject.DestroyImmediate(FaceSprite[i].SP);
				FaceSprite[i] = null;
			}
		}

		FaceSprite.Clear();
	}

	private AudioClip SearchVoice(int voice_no)
	{
		for(int i=0; i<VoiceList.Count; i++)
		{
			if(VoiceList[i].VoiceNo == voice_no)
			{
				return VoiceList[i].Vo;
			}
		}
		return null;
	}

	private void ClearVoice()
	{
		for(int i=0; i<VoiceList.Count; i++)
		{
			if(VoiceList[i]!=null && VoiceList[i].Vo != null)
			{
				VoiceList[i] = null;
			}
		}
		VoiceList.Clear();
	}

	private void OnDestroy()
	{
		ClearFace();
		ClearVoice();

		Mgr.Loader.UnloadAssetBundle("face");
		Mgr.Loader.UnloadAssetBundle("vo");
	}

	/// <summary>
	/// Needs mFVTData from OpenFVT. Loads assets for the given cut-in numbers in order, yielding a
	/// frame whenever more than 16 ms of real time have passed, so a long list is spread over
	/// several frames.
	/// </summary>
	public IEnumerator LoadFVT(List<int> fvt_list)
	{
		float real_time = Time.realtimeSinceStartup;

		// Old face sprites are destroyed before loading. VoiceList keeps its earlier entries, and
		// SearchVoice returns the first match.
		ClearFace();

		AssetBundle face_asset		= Mgr.Loader.GetAssetBundle("face");
		AssetBundle	vo_asset		= Mgr.Loader.GetAssetBundle("vo");

		for(int i=0; i<fvt_list.Count; i++)
		{
			FVTData fvt_data = SearchFVTData(fvt_list[i]);

			if(fvt_data == null)
			{
				Debug.LogError("fvt_data null!! " + fvt_list[i]);
			}
			else
			{
				FVTSprite sp = new FVTSprite();
				sp.FaceNo = fvt_data.FaceNo;
				// A negative FaceNo means no face. Without a face bundle, the sprite is loaded by
				// name directly instead.
				if(fvt_data.FaceNo>=0)
				{
					if(face_asset!=null)
					{
						sp.SP = Mgr.Loader.LoadSprite(face_asset, "face" + fvt_data.FaceNo.ToString("D3"), FilterMode.Bilinear);
					}
					else
					{
						sp.SP = Mgr.Loader.LoadSprite_Direct("face", "face" + fvt_data.FaceNo.ToString("D3"), FilterMode.Bilinear);
					}
				}
				FaceSprite.Add(sp);

				if(Time.realtimeSinceStartup - real_time > 0.016f)
				{
					yield return null;
					real_time = Time.realtimeSinceStartup;
				}

				FVTVoice vo = new FVTVoice();
				vo.VoiceNo = fvt_data.VoiceNo;
				if(vo.VoiceNo>=0 && vo_asset!=null)
				{
					vo.Vo = Mgr.Loader.LoadAudioClip(vo_asset, "vo" + fvt_data.VoiceNo.ToString("D3"));
					VoiceList.Add(vo);
				}

				if(Time.realtimeSinceStartup - real_time > 0.016f)
				{
					yield return null;
					real_time = Time.realtimeSinceStartup;
				}
			}
		}
		// Unload(false) drops the bundles but keeps the sprites and clips already loaded from
		// them.
		if(face_asset!=null)
		{
			face_asset.Unload(false);
		}
		if(vo_asset!=null)
		{
			vo_asset.Unload(false);
		}

		// FVT objects are built only after all assets are in place, because AddFVT looks up
		// sprites and voices by number; i sets the draw depth.
		for(int i=0; i<fvt_list.Count; i++)
		{
			AddFVT(i, fvt_list[i]);

			if(Time.realtimeSinceStartup - real_time > 0.016f)
			{
				yield return null;
				real_time = Time.realtimeSinceStartup;
			}
		}
	}

	public void AddFVT(int index, int fvt_no)
	{
		if(SearchFVT(fvt_no) != null)
		{
			return;
		}
		FVTData fvt_data = SearchFVTData(fvt_no);
		if(fvt_data == null)
		{
			Debug.LogError("fvt_data null!! " + fvt_no);
			return;
		}
		FVT fvt = CreateFVT();
		fvt.Create(fvt_data,
				   SearchFaceSprite(fvt_data.FaceNo),
				   SearchVoice(fvt_data.VoiceNo));

		// Later entries in a load list get a higher UI depth, e.g. index 2 gives depth 32.
		fvt.FaceTex.depth = 30+index;

		FVTList.Add(fvt);

	}

	public FVT SearchFVT(int fvt_no)
	{
		// A negative number means none, so StartFVT(fvt_no, -1) starts without a previous cut-in.
		if(fvt_no<0)
		{
			return null;
		}
		for(int i=0; i<FVTList.Count; i++)
		{
			if(FVTList[i].FvtNo == fvt_no)
			{
				return FVTList[i];
			}
		}

		return null;
	}

	public void StartFVT(int fvt_no, int prev_no)
	{
		FVT prev_fvt = SearchFVT(prev_no);
		StartFVT(fvt_no, 0.5f, prev_fvt);
	}

	public void StopFVT(int fvt_no, bool flg)
	{
		// A negative number ends every started, unfinished cut-in at once, parking each one when
		// flg is true. A single cut-in is instead ended over 0.5.
		if(fvt_no<0)
		{
			for(int i=0; i<FVTList.Count; i++)
			{
				if(FVTList[i].ChkFlg(FTV_FLG_START) &&
				  !FVTList[i].ChkFlg(FTV_FLG_END) )
				{
					FVTList[i].EndFVT(flg,0);
				}
			}

			return;
		}
		FVT fvt = SearchFVT(fvt_no);
		if(fvt == null)
		{
			Debug.LogError("StopFVT!!");
			return;
		}
		fvt.EndFVT(flg, 0.5f);
	}

	/// <summary>
	/// Meant to be polled. It returns false while the voice plays, then true if there is no
	/// message. With a message, the first call opens the window and returns false, and later calls
	/// return the window's IsEnd.
	/// </summary>
	public bool IsStop(int fvt_no)
	{
		FVT fvt = SearchFVT(fvt_no);

		if(!fvt.ChkFlg(FTV_FLG_START))
		{
			Debug.LogError(fvt.FvtNo+" NoStart");
			return false;
		}

		if(fvt.IsPlayVoice())
		{
			return false;
		}

		if(fvt.Msg==null || fvt.Msg.Length<=0)
		{
			return true;
		}
		else
		{
			if(!mMsgWnd.ShowFlg)
			{
				mMsgWnd.Show();
				return false;
			}
			return mMsgWnd.IsEnd();
		}
	}

	private void StartFVT(int fvt_no, float cutin_speed, FVT prev)
	{
		FVT fvt = SearchFVT(fvt_no);
		if(fvt == null)
		{
			Debug.LogError("FVT Null!!"+fvt_no);
			return;
		}

		fvt.StartFVT(cutin_speed, prev);

		// IsStop later shows the window if its ShowFlg is still false.
		if(fvt.Msg!=null && fvt.Msg.Length>0)
		{
			mMsgWnd.SetMsg(fvt.Msg);
		}
	}

	public void Create(cGameMgr mgr)
	{
		Mgr = mgr;

		mMsgWnd = Mgr.mMsgWnd;

		// The template is kept inactive, so clones made by CreateFVT also start inactive until
		// StartFVT activates them.
		if(mFVT==null)
		{
			mFVT = Mgr.CreateObject("Prefab/FVT").GetComponent<FVT>();

			mFVT.transform.parent = transform;
			mFVT.transform.localPosition = Vector3.zero;
			mFVT.transform.localScale = Vector3.one;

			mFVT.gameObject.SetActive(false);
		}

		OpenFVT();
	}

	private FVT CreateFVT()
	{
		FVT fvt = Instantiate(mFVT);

		fvt.Mgr = this;

		fvt.transform.parent = transform;

		fvt.transform.localPosition = Vector3.zero;
		fvt.transform.localScale = Vector3.one;

		return fvt;
	}

	public void UpdateFVT(float t)
	{
		for(int i=0; i<FVTList.Count; i++)
		{
			if(FVTList[i] != null && FVTList[i].gameObject.activeSelf)
			{
				FVTList[i].UpdateFVT(t);
			}
		}
	}

	public void OpenFVT()
	{
		string tbl_str = Mgr.Loader.LoadString("fvt", "fvt_data");

		string[] line = Mgr.ReadTblLine(tbl_str);

		// Rows follow the line containing "fvt_cnt:", whose second field is the row count. Each
		// row holds FVTNo, FaceNo, x, y, width and height, then Effect, an optional VoiceNo
		// (default -1) and optional text in which <BR> becomes a line break.
		int cnt_pos = -1;
		for(int i=0; i<line.Length; i++)
		{
			if(line[i].Contains("fvt_cnt:"))
			{
				cnt_pos = i;
				break;
			}
		}

		string[] tbl	       = Mgr.ReadTbl(line[cnt_pos]);
		int cnt = int.Parse(tbl[1]);

		// Compares the count with all lines but one, so it assumes the count line is the only line
		// that is not a row; a mismatch is only logged.
		if(cnt != line.Length-1)
		{
			Debug.LogError("fvt_cnt:"+cnt+"line:"+(line.Length-1));
		}

		mFVTData = new FVTData[cnt];

		for(int i=0; i<cnt; i++)
		{
			int n=0;

			mFVTData[i] = new FVTData();

			tbl	       = Mgr.ReadTbl(line[cnt_pos+1+i]);
			mFVTData[i].FVTNo		= int.Parse	(tbl[n++]);
			mFVTData[i].FaceNo		= int.Parse	(tbl[n++]);
			// x and y become the FVT's CenterPos. A negative width or height makes the FVT use the
			// texture size.
			mFVTData[i].r.x			= float.Parse(tbl[n++]);
			mFVTData[i].r.y			= float.Parse(tbl[n++]);
			mFVTData[i].r.width		= float.Parse(tbl[n++]);
			mFVTData[i].r.height	= float.Parse(tbl[n++]);
			mFVTData[i].Effect		= int.Parse	(tbl[n++]);
			if(tbl.Length>n)
			{
				mFVTData[i].VoiceNo		= int.Parse	(tbl[n++]);
			}
			else
			{
				mFVTData[i].VoiceNo		= -1;
			}
			if(tbl.Length>n)
			{
				mFVTData[i].Str			= tbl[n++];
				mFVTData[i].Str			= mFVTData[i].Str.Replace("<BR>", "\n");
			}
		}
	}
}
