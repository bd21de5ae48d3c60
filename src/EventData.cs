/*
 * Holds plain data records for rail-side models, computer-controlled trains, rail events and
 * stations, plus three pieces of runtime behaviour. StationName animates a station-name cut-in. It
 * either shows a text label or a sprite, waits for any previous cut-in to leave, then slides and
 * fades the new one in and hides it again after a timeout. Tag scans message strings for inline
 * markup and reports each tag through a TagCmd. TrainOrgInfo and BGM hold per-train tuning values
 * and audio clips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class amb_list
{
	public int				rail_no;
	public float			length;
	public List<amb_data>	datalist = new List<amb_data>();
};

public class amb_data
{
	public int			mdl_no;
	public int			parentindex;
	public Vector3		offsetpos;
	public Vector3		dir;
	public Vector3		joint_dir;
	public float		per;
	public float		size_per;
};

public class cpu_data
{
	public		int		rail;
	public		int		train_no;
	public		int		run_type;
	public		int		min_len;
	public		int		max_len;
	public		int		max_speed;
	public		int		min_speed;
};

public class event_data
{
	public		int		event_no;
	public		int		event_type;
	public		int		rail_no;
	public		float	offset;
	public		float[]	param;
};

public class StationData
{
	public		int					Index;
	public		int					Rail;
	public		float				Offset;
	public		string				StationName;
	public		string				Hurigana;
};

public class Tex
{
	public Sprite						sp;
	public Texture2D					tex2d;
};

public class StationName : ClassBase
{
	public		float					ImagePosY = 520f;
	public		UI2DSprite				StationNameImage;
	public		UILabel					StationNameLabel;
	public		UILabel					HuriganaLabel;
	public		float					ShowTime;

	private		AssetBundle				StBundle;
	private		cInter					PosX = new cInter();
	private		cInter					Alpha = new cInter();
	private		cInter					HuriganaAlpha = new cInter();
	private		string					station_line;
	private		Vector3					hurigana_pos = Vector3.zero;
	private		Vector3					pos = Vector3.zero;

	private		Color					font_alpha = Color.white;
	public void Init(string str, int line)
	{
	}

	void OnDestroy()
	{
		// Unload(false) releases the bundle but leaves objects already loaded from it alive, so a
		// sprite taken from it stays usable until it is destroyed.
		if( StBundle != null ) StBundle.Unload(false);
	}

	public void CutIn( StationData p )
	{
		// Only one of the label and the image is active per cut-in; Update checks
		// activeInHierarchy, so only the visible one gets moved and faded.
		StationNameLabel.gameObject.SetActive(true);
		StationNameImage.gameObject.SetActive(false);
		StartCoroutine(LoadStation(p));		//	駅名の取得
	}

	public void CutIn( int st_no )
	{
		StationNameLabel.gameObject.SetActive(false);
		StationNameImage.gameObject.SetActive(true);
		StartCoroutine(LoadStation(st_no));	//	駅ナンバーの取得
	}


	//	駅を表示していないときに駅表示は入る
	IEnumerator wait_proc()
	{
		while( Mgr.Loader.IsLoad )
		{
			yield return null;
		}
		// This loop body runs at most once, because it sets ShowTime to 0 before testing again.
		while( ShowTime > 0)
		{
			ShowTime = 0;
			SetHide();
			yield return null;
		}
		while( !PosX.IsStop() )
		{
			yield return null;
		}
	}

	IEnumerator LoadStation( StationData p )
	{
		yield return wait_proc();

		// A null station or an empty name shows nothing and leaves ShowTime unchanged.
		if( p != null )
		{
			if(p.StationName != null && p.StationName.Length>0 )
			{
				StationNameLabel.text = "[i]" + p.StationName;
				StationNameLabel.MakePixelPerfect();
				if( p.Hurigana != null && p.Hurigana.Length>0 )
				{
					// Puts the reading at the label's lower right; for a 300 by 40 label it goes
					// to (300, -40).
					hurigana_pos.x = (float)StationNameLabel.width;
					hurigana_pos.y = (float)(-StationNameLabel.height);
					HuriganaLabel.transform.localPosition = hurigana_pos;

					HuriganaLabel.text = "[i]" + p.Hurigana;
					HuriganaLabel.MakePixelPerfect();
				}
				yield return null;

				// The second value depends on label width; a 300-wide label gives 920 - 300 = 620,
				// so wider names get a smaller value.
				PosX.Set( cInter.eInter.eSub, 970f, (920-StationNameLabel.width), 0.5f  );
				ShowProc();
			}
		}
	}

	IEnumerator LoadStation(int st_no)
	{
		yield return wait_proc();

		// The sprite name is the line string, an underscore and the number padded to three digits;
		// st_no 7 gives station_line + "_007".
		StationNameImage.sprite2D = Mgr.Loader.LoadSprite( StBundle, station_line+"_"+st_no.ToString("D3"), FilterMode.Bilinear );
		StationNameImage.MakePixelPerfect();
		yield return null;

		// If no sprite was found, no animation starts.
		if( StationNameImage.sprite2D != null )
		{
			PosX.Set( cInter.eInter.eSub, 970f, (950-StationNameImage.width), 0.5f  );
			ShowProc();
		}
	}

	/// <summary>
	/// Applies the starting position and alphas at once, so the first frame is already placed and
	/// faded before Update advances anything. ShowTime then counts down in Update until SetHide
	/// runs.
	/// </summary>
	void ShowProc()
	{
		pos.x = PosX.Get();
		pos.y = ImagePosY;
		StationNameImage.transform.localPosition = pos;

		Alpha.Set( cInter.eInter.eSub, 0f, 1f, 0.5f  );
		font_alpha.a = Alpha.Get();
		StationNameImage.color = font_alpha;

		HuriganaAlpha.Set( cInter.eInter.eSub, 0f, 2f, 1f  );
		font_alpha.a = HuriganaAlpha.Get();
		HuriganaLabel.gradientTop = font_alpha;
		HuriganaLabel.gradientBottom = font_alpha;

		ShowTime = 5.5f;
	}

	/// <summary>
	/// Each cInter advances by Mgr.MgrUpdate only while it is not stopped, and its value is copied
	/// to the visible widgets. When ShowTime crosses zero, SetHide is called once.
	/// </summary>
	void Update()
	{
		if( !PosX.IsStop() )
		{
			PosX.UpDate( Mgr.MgrUpdate );
			pos.x = PosX.Get();
			if( StationNameImage.gameObject.activeInHierarchy) StationNameImage.transform.localPosition = pos;
			if( StationNameLabel.gameObject.activeInHierarchy) StationNameLabel.transform.localPosition = pos;
		}

		if( !Alpha.IsStop() )
		{
			Alpha.UpDate( Mgr.MgrUpdate );
			font_alpha.a = Alpha.Get();
			if( StationNameImage.gameObject.activeInHierarchy) StationNameImage.color = font_alpha;
			if( StationNameLabel.gameObject.activeInHierarchy) StationNameLabel.color = font_alpha;
		}
		else if( !HuriganaAlpha.IsStop() )
		{
			HuriganaAlpha.UpDate( Mgr.MgrUpdate );
			font_alpha.a = HuriganaAlpha.Get();
			HuriganaLabel.gradientTop = font_alpha;
			// The bottom gradient gets half of the top alpha; a top of 0.8 gives a bottom of 0.4.
			font_alpha.a *= 0.5f;
			HuriganaLabel.gradientBottom = font_alpha;
		}

		if( ShowTime>0 )
		{
			ShowTime-=Mgr.MgrUpdate;
			if( ShowTime<=0 )
			{
				SetHide();
			}
		}
	}

	/// <summary>
	/// Called both on timeout from Update and from wait_proc to clear a cut-in that is still
	/// showing.
	/// </summary>
	void SetHide()
	{
		Alpha.Set( cInter.eInter.eAddSub, 0f, 1f );
		PosX.Set( cInter.eInter.eAdd, 970f, 1f );
	}
}

public class Tag
{
	/// <summary>
	/// Static scratch string shared by both methods and by every Tag instance.
	/// </summary>
	public static string sub;

	/// <summary>
	/// If a recognised tag starts at index, moves index past its closing '&gt;' and returns true;
	/// br is set only for &lt;BR&gt;. A tag with no '&gt;' moves index to the end of the string.
	/// Any other text returns false and leaves index unchanged. Example: "ab&lt;BR&gt;c" with index
	/// 2 gives index 6 and br true.
	/// </summary>
	public static bool ChkTag( string str, ref int index, ref bool br )
	{
		int	len = str.Length;
		if( index+4 > len )
		{
			return(false);
		}

		if( str[index] != '<' )
		{
			return(false);
		}

		sub = str.Substring(index,4);
		if( sub=="<BR>" )
		{
			index = index+4;
			br = true;
			return(true);
		}
		else if( sub=="<TW#" )
		{
			int	index2 = str.IndexOf( '>', index+4 );
			if( index2 !=-1 )
			{
				index = index2+1;
				return(true);
			}
			else
			{
				index = str.Length;
				return(true);
			}
		}

		if( index+5 > len )
		{
			return(false);
		}

		sub = str.Substring(index,5);
		if( sub=="<WAIT" )
		{
			int	index2 = str.IndexOf( '>', index+5 );
			if( index2 !=-1 )
			{
				index = index2+1;
				return(true);
			}
			else
			{
				index = str.Length;
				return(true);
			}
		}

		return(false);
	}

	/// <summary>
	/// Appends plain characters from copy_pos to dst until it meets a recognised tag, then returns
	/// the position just after that tag. The tag kind goes in t.Put: 1 WAIT, 2 PAGE, 3 BR, 4 SHAKE,
	/// 5 TW, 6 FC open, 7 FC close. A '&lt;' that starts no known tag is dropped from dst and
	/// scanning goes on.
	/// </summary>
	public int ChkStr( string all, ref string dst, int copy_pos, TagCmd t )
	{
		t.Init();
		int	len = all.Length;
		int	pos = copy_pos;
		for( int i = pos; i<len; i++ )
		{
			if( all[i] != '<' )
			{
				dst += all[i];
			}
			else
			{
				if( i+4<=len )
				{
					sub = all.Substring(i,4);
					if( sub=="<BR>" )
					{
						pos = i+4;
						dst += '\n';
						t.Put = 3;
						return(pos);
					}
					if( sub=="<TW#" )
					{
						int	index = all.IndexOf( '>', i+5 );
						t.Put = 5;
						if( index !=-1 )
						{
							// Fixed-width fields: "<TW#0120,1.50>" gives Param 120 and FParam 1.5;
							// the character between the two fields is skipped.
							string	pitch = all.Substring(i+4,4);
							string	time = all.Substring(i+9,4);
							t.Param = int.Parse( pitch );
							t.FParam = float.Parse( time );
							pos = index+1;
							return(pos);
						}
						else
						{
							pos = len;
							return(pos);
						}
					}
					if( sub=="<FC#" )
					{
						// The nine characters after "<FC#" go to DstStr, while dst always gets the
						// NGUI colour code [FF0000]; a later "</FC>" adds "[-]" to close it.
						int	index = all.IndexOf( '>', i+13 );
						if( index !=-1 )
						{
							t.Put = 6;
							pos = index+1;
							dst += "[FF0000]";
							t.DstStr = all.Substring(i+4,9);
							return(pos);
						}
						else
						{
							pos = len;
							return(pos);
						}
					}
				}
				if( i+5<=len )
				{
					sub = all.Substring(i,5);
					if( sub=="<WAIT" )
					{
						int	index = all.IndexOf( '>', i+5 );
						if( index != -1 )
						{
							// Reads exactly three digits after "<WAIT"; "<WAIT030>" gives Param
							// 30.
							string	time = all.Substring(i+5,3);
							t.Put = 1;
							t.Param = int.Parse( time );
							pos = index+1;
							return(pos);
						}
						else
						{
							pos = len;
							return(pos);
						}
					}
					if( sub=="</FC>" )
					{
						t.Put = 7;
						pos = i+5;
						dst += "[-]";
						return(pos);
					}
				}
				if( i+6<=len )
				{
					sub = all.Substring(i,6);
					if( sub=="<PAGE>" )
					{
						pos = i+6;
						t.Put = 2;
						return(pos);
					}
				}
				if( i+7<=len )
				{
					sub = all.Substring(i,7);
					if( sub=="<SHAKE#" )
					{
						int	index = all.IndexOf( '>', i+7 );
						if( index !=-1 )
						{
							// Reads exactly four digits; "<SHAKE#0010>" gives Param 10.
							string	param = all.Substring(i+7,4);
							t.Param = int.Parse( param );
							t.Put = 4;
							pos = index+1;
							return(pos);
						}
						else
						{
							pos = len;
							return(pos);
						}
					}
				}
			}
		}
		return(pos);
	}
};

/// <summary>
/// Per-train tuning values set on the component; GetFullSpeed needs pNotch_Info to be assigned.
/// </summary>
public class TrainOrgInfo : MonoBehaviour
{
	public	Define.eOrg	Org;
	public	int			Notch_Cnt = 12;
	public	float		TrackOutPer = 2.0f;
	public	float		TrackKntPer = 0.1f;
	public	float		ClashLength = 5;
	public	float		OffLength = 8;
	public	NotchInfo	pNotch_Info;
	public	float		None_Tlk;
	public	float		Add_Best;
	public	float		UpHill;
	public	float		DownHill;
	public	float		Weight;
	public	float		First_Breake;
	public	float		Second_Breake;
	public	float		SpBreake;
	public	float		CompPower;
	public	float		D_Speed;
	public	float		One_Speed;
	public	float		OutParam;
	public	float		D_Add;
	public	float		D_Add2;
	public	float		D_AddFrame;
	public	float		Carbe;
	public	float		Jump;
	public	float		ChangeFrame;
	public	float		OutRun_Top;
	public	float		OutRun_Other;
	public	float		OutRun_Frame;
	public	float		OutRun_Speed;
	public	float		OutRun_JumpFrame;
	public	float		OutRun_Jump_Hight;
	public	float		LightningFullNotch_Per;
	public	float		LightningFullNotch_Speed;
	public	float		BurningBreake_Frame;
	public	int			HurikoCnt;
	public	int			HurikoAngle;
	public	int			TrackCnt;
	public	int			OrgCnt;

	public	string[]	BodyList;
	public	string[]	BodyMdlList;
	public	string[]	PantaList;
	public	string[]	TrackName;
	public	string[]	TrackMdlName;
	public	string[]	LowTrackMdlName;

	public	int[]		BodyIndexList;
	public	int[]		BodyMdlIndexList;
	public	int[]		PantaIndexList;
	public	int[]		TrackIndexList;
	public	int[]		TrackMdlIndexList;

	public float GetFullSpeed()
	{
		return( pNotch_Info.GetFullSpeed() );
	}
};

public class BGM
{
	public AudioClip	intro;
	public AudioClip	loop;
	public SoundTable	sound_table;

	/// <summary>
	/// Unloads both clips' sample data and drops every reference. Calling it again does nothing
	/// more, since the fields are then null.
	/// </summary>
	public void Release()
	{
		if( intro != null )
		{
			intro.UnloadAudioData();
			intro = null;
		}
		if( loop != null )
		{
			loop.UnloadAudioData();
			loop = null;
		}
		sound_table = null;
	}
};

public class MoterSound
{
	public		AudioClip[]	moter_clip;
	public		SoundTable[]	moter_tbl;
};
