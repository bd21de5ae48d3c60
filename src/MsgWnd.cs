/*
 * Reveals a message one character at a time in a UILabel, driven by Sync, which is called each
 * frame with the elapsed time. SetMsg resets state and calls CopyStr. CopyStr asks Tag.ChkStr to
 * append the next segment of MsgAll to mMsg and to report, through TagCmd, the command that ends
 * that segment. Sync advances MsgPos by one character every ShowWait seconds and keeps inline
 * markup whole. Once a segment is fully shown, Sync runs its ending command (a timed wait, a voice
 * wait, a page break that scrolls through FontDrawY, and others), most of which fetch the next
 * segment with CopyStr. SetMenuMode and SetBtlMode place the window and then hide it.
 */
using UnityEngine;

/// <summary>
/// Result slot that Tag.ChkStr fills for each segment: Put selects the ending command, and Param
/// and FParam carry its arguments.
/// </summary>
public class TagCmd
{
	public string DstStr;
	public int  Put;
	public int  Param;
	public float FParam;
	public void Init()
	{
		DstStr	= string.Empty;
		Put		= 0;
		Param	= 0;
		FParam	= 0;
	}
}

public class MsgWnd : ClassBase
{
	/// <summary>
	/// Seconds between revealed characters. Init resets it to 0.017, so any other value must be set
	/// after SetMsg.
	/// </summary>
	public float ShowWait = 0.017f;

	/// <summary>
	/// Animated vertical offset of the text. While it is moving, Sync only applies the offset and
	/// reveals nothing.
	/// </summary>
	cInter FontDrawY = new cInter();
	
	/// <summary>
	/// Pixels per line for AddPosY; a page break scrolls PageShowFont lines, which is 3 × 46 = 138
	/// by default.
	/// </summary>
	public int BR_Size =46;
	public int PageShowFont = 3;
	public string MsgAll = string.Empty;
	public string mMsg = string.Empty;
	
	
	Tag mTag = new Tag();
	TagCmd mTagCmd = new TagCmd();

	public	UI2DSprite    BG;
	public	GameObject	MsgOffset;	
	public	UILabel 	MsgText;
	public 	GameObject	FVTTree;
	
	
	public	bool EndFlg;	
	public	bool ShowFlg;	
		
	/// <summary>
	/// Read position in MsgAll returned by Tag.ChkStr, so each CopyStr resumes where the previous
	/// segment ended.
	/// </summary>
	public	int			CopyPos;
	public	bool 		EndPut;
	/// <summary>
	/// Ending command of the current segment, copied from TagCmd.Put; Sync handles 1, 2, 4, 5, 6, 7
	/// and 8.
	/// </summary>
	public	int	   		EndCmd;	
	public	int	   		EndParam;
	public	float  		End_F_Param;
	/// <summary>
	/// Number of characters of mMsg currently shown.
	/// </summary>
	public int 	   MsgPos;
	
	public	float  MsgWait;

	
	public	bool PlayWaitFlg;
	FVT	VoiceWaitFVT;
	float VoiceTime;
	
	
	int		ShakeFTV_No;
	bool	ShakeFlg;

	bool SyncEnd = false;
	
	public void SetMenuMode()
	{
		MsgOffset.transform.localPosition = Vector3.zero;
		MsgText.pivot = UIWidget.Pivot.Center;
		MsgText.transform.localPosition = Vector3.zero;
				
		MsgOffset.transform.localPosition = Vector3.zero;
		
		//スケールもそろえて
		this.transform.localPosition = new Vector3(Define.MsgWnd_MenuPos_X,Define.MsgWnd_MenuPos_Y,0);
		this.transform.localScale = Vector3.one;

		//Hideで表示を消しておく
		this.gameObject.SetActive(false);
	}
	public void SetBtlMode()
	{
		MsgOffset.transform.localPosition = new Vector3(Define.MSGWnd_BtlOffset_X,Define.MSGWnd_BtlOffset_Y,0);
		MsgText.pivot = UIWidget.Pivot.TopLeft;		
		MsgText.transform.localPosition = Vector3.zero;

		this.transform.localPosition = new Vector3(Define.MsgWnd_BtlPos_X,Define.MsgWnd_BtlPos_Y,0);
		
		this.gameObject.SetActive(false);
	}

	
	Vector3 msg_pos = Vector3.zero;
	/// <summary>
	/// Returns true only once the segment is fully shown, no wait or scroll is running, and its
	/// ending command is none of those handled below; every handled command returns false.
	/// </summary>
	public bool Sync(float t)
	{
		if(!ShowFlg)
		{
			return false;
		}

		// While a scroll is running, only the label's y offset is updated this frame.
		if(!FontDrawY.IsStop())
		{
			FontDrawY.UpDate(t);
			msg_pos.y = FontDrawY.Get();
			MsgText.transform.localPosition = msg_pos;
			
			return false;
		}

		// Once every character of mMsg is visible, MsgPos is clamped, MsgWait is cleared and the
		// segment is marked as ended.
		if(MsgPos>=mMsg.Length)
		{
			SyncEnd = true;
			//今の文が全て流れたら
			MsgPos = mMsg.Length;
			MsgWait = 0;
			if(!EndFlg)
			{
				EndFlg = true;		
			}
			
		}
		
		MsgText.text = mMsg.Substring(0,MsgPos);		
		// When a '[' is revealed, up to 16 more characters (no more than the text has) are revealed
		// together so that an inline markup tag never shows half-typed.
		if(MsgText.text.Length>0 && MsgText.text[MsgText.text.Length-1]=='[')
		{
			for(int i=0;i<16 && MsgPos<mMsg.Length;i++)
			{
				MsgPos++;
				MsgText.text = mMsg.Substring(0,MsgPos);
				if(MsgText.text[MsgText.text.Length-1]==']')
				{
					break;
				}
			}
		}
		
		
		if(EndFlg)
		{
			
			// PutEndCmd runs once per segment; for command 1 it loads EndParam into MsgWait.
			if(!EndPut)
			{
				PutEndCmd();
			}
			
			//terminate
			if(EndCmd==1)
			{
				EndFlg = false;

				if(MsgWait>0)
				{
					MsgWait-=t;
					return false;
				}
				

				// CopyStr appends the next segment and resets EndPut, so the reveal continues into
				// the new text.
				CopyStr();
				return false;
				
			}
			else if(EndCmd==5)
			{
				EndFlg = false;
				// Command 5 holds the message until the voice armed in CopyStr has played for
				// VoiceTime seconds, timed from the FVT's mVoTime against realtimeSinceStartup.
				// For example, if the voice started at 10.0 with VoiceTime 2.5, the message
				// proceeds once the clock passes 12.5.
				if(IsPlayWait())
				{
					if(VoiceWaitFVT==null)
					{
						Debug.LogError("VoiceWaitFVT Err!!");
						return false;
					}
					else if((Time.realtimeSinceStartup - VoiceWaitFVT.mVoTime)<VoiceTime)
					{
						return false;
					}
					
					SetWaitFlg(false);
					
				}
				
				if(PlayWaitFlg)
				{
					return false;
				}
				
				CopyStr();
				return false;
				
			}
			else if(EndCmd==2)	//改ページ
			{
				EndFlg = false;
				// Page break: scrolls up PageShowFont lines and continues with the next segment.
				// CopyStr already padded mMsg with newlines when it read this segment.
				AddPosY(PageShowFont);
				CopyStr();
				return false;
			}
			//反応待ち
			else if(EndCmd==4)
			{
				EndFlg = false;
				CopyStr();
				return false;
			}
			//要注目
			else if(EndCmd==8)
			{
				// Command 8 only clears EndFlg, so the code below keeps advancing MsgPos without
				// loading another segment.
				EndFlg = false;
			}	
			else if(EndCmd==6)	//クリアだけして文字だけ進める
			{
				EndFlg = false;
				CopyStr();
				return false;
			}	
			else if(EndCmd==7)
			{
				EndFlg = false;
				CopyStr();
				return false;
			}		
		}

		if(MsgWait>0)
		{
			MsgWait-=t;
			return false;
		}

		//スクロール中?
		if(!FontDrawY.IsStop())
		{
			return false;		
		}
		
		//終わってたら何もしない
		if(!EndFlg)
		{
			// Advances one character and restarts the ShowWait timer. MsgPos may pass mMsg.Length
			// here; it is clamped on the next call.
			MsgPos++;
			MsgWait = ShowWait;
		}

		return EndFlg;
	}

	/// <summary>
	/// Init must run first because it clears CopyPos and mMsg. MsgPos starts at 1, so the first
	/// character shows at once.
	/// </summary>
	public void SetMsg(string msg)
	{
		Init();
		SetShowFlg(true);
		
		MsgPos = 1;
		MsgAll = msg;

		CopyStr();
	}


	/// <summary>
	/// Pulls the next segment from MsgAll into mMsg, which is passed by ref so ChkStr can extend
	/// it, and caches the ending command. Command 5 arms the voice wait and command 4 starts
	/// shaking the FVT numbered by EndParam; both are set up here, before the segment is revealed.
	/// </summary>
	void CopyStr()
	{		
			//あらかじめ文を解析しておく
		CopyPos = mTag.ChkStr(MsgAll,ref mMsg,CopyPos,mTagCmd);
		
		EndPut = false;
		EndCmd = mTagCmd.Put;
		EndParam = mTagCmd.Param;
		End_F_Param = mTagCmd.FParam;
		
		if(EndCmd==5)
		{
			SetWaitParam(EndParam,End_F_Param);
			SetWaitFlg(true);
		}
		else if(EndCmd==4)
		{
			SetShakeParam(EndParam);
			SetShakeFlg(true);
		}
		else if(EndCmd==2)
		{
			// Counts the lines used on the current page and pads up to the next page. For example,
			// height 120, font size 30 and spacing 0 give 4 lines; 4 % 3 = 1, so 3 - 1 + 1 = 3
			// newlines are added.
			int pos = MsgText.height / (MsgText.fontSize+MsgText.spacingY) % PageShowFont;	//何行読んだか
			int show_move = PageShowFont - pos;
			for(int i=0;i<show_move+1;i++)
			{
				mMsg += "\n";				
			}
		}
		
		// A text that starts with a tag has no character to show yet.
		MsgText.text = mMsg.Substring(0,(int)Mathf.Min(MsgPos,mMsg.Length));	
		
		// SyncEnd is cleared only when the new text still has characters left to show.
		if(MsgPos<mMsg.Length)
		{
			SyncEnd = false;
		}
	}	
	
	/// <summary>
	/// Stops any voice wait and shake left from the previous message and snaps the scroll back to
	/// its start before clearing all text.
	/// </summary>
	public void Init()
	{
		SyncEnd = false;
		EndFlg = false;		
		MsgPos = 0;		
		MsgWait = 0;
		ShowWait = 0.017f;
		
		PlayWaitFlg = false;
		
		FontDrawY.Set();
		msg_pos.y = FontDrawY.Get();
		MsgText.transform.localPosition = msg_pos;

		SetWaitFlg(false);

		
		SetShakeFlg(false);
		
		CopyPos = 0;
		mMsg = string.Empty;		
		MsgText.text = string.Empty;
		MsgAll =	string.Empty;
	}
	
	//ここまでのメッセージを強制的に進める
	public void SetEnd()
	{
		// Shows the whole current segment at once. The next Sync call then finds MsgPos at the end
		// and runs the ending command.
		MsgPos = mMsg.Length;
		MsgText.text = mMsg;
	}
	
	//今表示しているカットはおわってるのか?
	public bool IsEnd()
	{
		
		// True only after the segment has ended, its ending command has been started by PutEndCmd,
		// and any wait has run out.
		if(MsgWait>0)
		{
			return false;
		}
		
		if(!EndFlg)
		{
			return false;
		}
		
		return EndPut;
	}
	
	public void AddPosY(int cnt)
	{
		// Asks FontDrawY for a scroll of cnt × BR_Size pixels with 0.3 as its time argument, e.g.
		// 3 lines give 138.
		FontDrawY.AddEnd(cInter.eInter.eAddSub,cnt*BR_Size,0.3f);
	}
	
	public void Show()
	{
		SetShowFlg(true);
	}
	public void Hide()
	{
		SetShowFlg(false);
	}
	/// <summary>
	/// Showing also activates the GameObject, so Unity runs this component's update methods only
	/// while the window is shown.
	/// </summary>
	void SetShowFlg(bool f)
	{
		ShowFlg = f;
		this.gameObject.SetActive(f);
	}
	
	public bool IsPlayWait()
	{
		return PlayWaitFlg;

	}
	
	public float GetVoiceTime()
	{
		return VoiceTime;
	}
	void SetWaitParam(int fvt_no,float t)
	{
		VoiceWaitFVT = Mgr.FVTMgr.SearchFVT(fvt_no);
		VoiceTime = t;
	}
	
	/// <summary>
	/// Clearing the flag also forgets the voice target and sets VoiceTime to -1.
	/// </summary>
	void SetWaitFlg(bool f)
	{
		PlayWaitFlg = f;
		if(!PlayWaitFlg)
		{
			VoiceWaitFVT = null;
			VoiceTime = -1;
		}
	}
	
	/// <summary>
	/// Toggles shaking on the FVT numbered ShakeFTV_No if it exists. Turning shaking off also
	/// forgets that number, so SetShakeParam must come before each SetShakeFlg(true).
	/// </summary>
	void SetShakeFlg(bool f)
	{
		ShakeFlg = f;
		FVT fvt;
		fvt = Mgr.FVTMgr.SearchFVT(ShakeFTV_No);
		if(fvt != null)
		{
			fvt.Shake(ShakeFlg);	
		}
		if(!ShakeFlg)
		{
			ShakeFTV_No = -1;
		}
	}
	
	void SetShakeParam(int fvt_no)
	{
		ShakeFTV_No = fvt_no;
	}
	
	public int GetShakeFTVNo()
	{
		return ShakeFTV_No;
	}
	
	public bool	IsShake()
	{
		return ShakeFlg;
	}
	
	
	/// <summary>
	/// Marks the ending command as started; only command 1 needs setup here, which loads its wait
	/// time.
	/// </summary>
	void PutEndCmd()
	{
		EndPut = true;
		if(EndCmd==1)
		{
			MsgWait = EndParam;		
		}
	}
	
	
}
