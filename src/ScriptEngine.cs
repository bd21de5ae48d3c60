/*
 * Runs the comic and event scripts that steer a race. Each frame UpdateScript polls the key
 * bindings and steps every started ScriptLine through its command list. It then advances
 * script-driven train speeds and the blur, background, blind and ambient-box interpolators. Put
 * feeds one line to UpDateScript, a switch on the command number, which either acts and moves on
 * through Inq or returns true to hold the line at that command until a later frame. Waiting
 * commands keep their progress in the line's WaitTime, PlaySEFlg, ChkAudioPlayer, EndWaitScript
 * and Play_FVT, which Inq clears on every advance, and UpdateCam draws through a train's own
 * camera or ScriptCam as ScCamTrain selects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class ScriptEngine : ClassBase
{
	/// <summary>
	/// Owner of the script lines: ComicList holds the lines stepped each frame, LoadComicList is
	/// searched by event type, and sound effects play and stop through it. UpdateScript does
	/// nothing while this or its ComicList is null.
	/// </summary>
	public ComicMgr ParentMgr;

	public ScriptCam mScriptCam;

	public EventCheckerMgr mEventCheckerMgr;

	public StationCheckerMgr mStationCheckerMgr;

	/// <summary>
	/// Built from the same EventCheckerMgr prefab as mEventCheckerMgr, but UpdateScript drives it
	/// through CPUChkUpdate.
	/// </summary>
	public EventCheckerMgr mCpuCheckerMgr;

	/// <summary>
	/// Also an EventCheckerMgr prefab instance, driven through RainChkUpdate.
	/// </summary>
	public EventCheckerMgr mRainCheckerMgr;

	/// <summary>
	/// Multiplier on the second position value of command 51. Awake sets it to 1, so panel
	/// positions keep the script's sign unless it is changed to -1.
	/// </summary>
	public int comic_dir = -1;

	/// <summary>
	/// Index into Mgr.mTrainOrg whose own camera UpdateCam uses; -1 hands the view to mScriptCam.
	/// Command 472 sets it, and the script-camera commands 315, 272 and 282 reset it to -1.
	/// </summary>
	public int ScCamTrain = -1;

	/// <summary>
	/// Trains whose speed a script is interpolating. Command 115 keeps at most one entry per
	/// TrainNo, and UpdateScript drops an entry once its train no longer reports IsScriptSpeed.
	/// </summary>
	public List<ScriptTrain> mScriptTrainList = new List<ScriptTrain>();

	/// <summary>
	/// Blur strength set by commands 153 and 154; UpdateBluer pushes it to the light camera and the
	/// line work.
	/// </summary>
	private cInter BluerPow = new cInter();

	/// <summary>
	/// Alpha of BG, copied to BG.alpha while it moves; command 64 waits for it to stop.
	/// </summary>
	public cInter BGAlpha = new cInter();

	/// <summary>
	/// Slots chosen by a script parameter. Command 248 copies a rail line's transform into a slot
	/// and stores that line's Parent rail in BuffPosRail at the same index. 316 and 250 then place
	/// the fixed camera relative to the slot, so the two arrays stay in step only through 248.
	/// </summary>
	public Transform[] RailBuffPos;

	public Rail[] BuffPosRail;

	/// <summary>
	/// Turns true on the frame the SpeedUp key goes down. While it holds, PushBtn reports the key's
	/// release, so a press counts only once both down and up are seen. Inq clears both, so one
	/// press advances at most one command that waits on it.
	/// </summary>
	public bool PushWait;

	public bool PushBtn;

	/// <summary>
	/// True only on the frame the StartKey is released; SkipProc resets it.
	/// </summary>
	public bool SkipBtn;

	/// <summary>
	/// Bit set of COMIC_SCRIPT_FLG values, changed through SetFlg and read through ChkFlg. The
	/// camera commands set and clear COMIC_SCRIPT_FLG_CAM_CTRL and COMIC_SCRIPT_FLG_D2_SC_CAM in
	/// it.
	/// </summary>
	public ulong ScriptEngineFlg;

	public UI2DSprite BG;

	/// <summary>
	/// Rain state saved by command 479 when a script forces rain on or off.
	/// </summary>
	public bool Bk_Scene_Rain;

	/// <summary>
	/// Alpha of the sky camera's black box. Only the alpha of AMB_BOX_Color changes, and
	/// Color.clear starts it at black, so the box stays black at any opacity.
	/// </summary>
	private cInter AMBBlackBoxAlpha = new cInter();

	private Color AMB_BOX_Color = Color.clear;

	/// <summary>
	/// Scene light level for the in-cab view, set to 1 by Awake. StartBlindAtk moves it to 0 and
	/// EndBlindAtk back to 1, and UpdateBlindAtk turns it into ambient, reflection and bloom
	/// settings.
	/// </summary>
	public cInter BlindAtkPer = new cInter();

	public AudioSource mScriptAudio;

	/// <summary>
	/// Train whose top body mScriptAudio follows each frame; -1 leaves the source where it is.
	/// Command 496 sets it and 497 clears it.
	/// </summary>
	public int AudioTrainNo = -1;

	/// <summary>
	/// Holds the top rail that command 481 reads for its four-way comparison.
	/// </summary>
	private int rail;

	/// <summary>
	/// True after OutCam; UpdateBlindAtk then uses full light instead of BlindAtkPer.
	/// </summary>
	private bool is_out_cam;

	private float blind_per;

	public bool Is2TrainCam()
	{
		return mScriptCam.CamType == ScriptCam._eCamType.eCam_2Train;
	}

	/// <summary>
	/// Sets every bit of flg when b is true and clears them otherwise. Several flags OR'd together
	/// therefore change in one call, as command 58 does.
	/// </summary>
	public void SetFlg(ulong flg, bool b = true)
	{
		if (b)
		{
			ScriptEngineFlg |= flg;
		}
		else
		{
			ScriptEngineFlg &= ~flg;
		}
	}

	/// <summary>
	/// True when any bit of flg is set, not only when all are; pass a single flag to test it alone.
	/// </summary>
	public bool ChkFlg(ulong flg)
	{
		return (ScriptEngineFlg & flg) != 0;
	}

	public void HideBG()
	{
		BG.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds the checker managers before any UpdateScript can call into them. It applies the blind
	/// level of 1 and a transparent ambient box at once, so the scene starts from known render
	/// settings rather than whatever they held before.
	/// </summary>
	private void Awake()
	{
		comic_dir = 1;
		mScriptTrainList.Clear();
		BG.gameObject.SetActive(true);
		BGAlpha.Set(1f);

		CreateEventCheckMgr();
		CreateRainCheckMgr();
		CreateStationCheckMgr();
		CreateCPUCheckMgr();

		is_out_cam = false;
		BlindAtkPer.Set(1f);
		UpdateBlindAtk();
		
		AMBBlackBoxAlpha.Set(0f);
		UpdateAMBBox();

		AudioTrainNo = -1;
	}

	/// <summary>
	/// Moves BlindAtkPer to 0 over t with eSub. The values reach the scene only as UpdateScript
	/// steps the interpolator; commands 468 and 489 pass t with no FRAME_RATE division.
	/// </summary>
	public void StartBlindAtk(float t)
	{
		BlindAtkPer.Set(cInter.eInter.eSub, 0f, t);
	}

	public void EndBlindAtk(float t)
	{
		BlindAtkPer.Set(cInter.eInter.eSub, 1f, t);
	}

	public void ChangeAMBBkBox(float to, float t)
	{
		// Applied at once so the current value shows before UpdateScript takes its first step.
		AMBBlackBoxAlpha.Set(cInter.eInter.eSub, to, t);
		UpdateAMBBox();
	}

	/// <summary>
	/// Creates the checker only while the field is still null, so a second call keeps the existing
	/// one; the instance is parented under this object.
	/// </summary>
	public void CreateEventCheckMgr()
	{
		if (mEventCheckerMgr == null)
		{
			mEventCheckerMgr = cGameMgr.Instance.CreateObject("Prefab/EventCheckerMgr",transform).GetComponent<EventCheckerMgr>();
		}
	}

	public void CreateCPUCheckMgr()
	{
		if (mCpuCheckerMgr == null)
		{
			mCpuCheckerMgr = cGameMgr.Instance.CreateObject("Prefab/EventCheckerMgr",transform).GetComponent<EventCheckerMgr>();
		}
	}

	public void CreateRainCheckMgr()
	{
		if (mRainCheckerMgr == null)
		{
			mRainCheckerMgr = cGameMgr.Instance.CreateObject("Prefab/EventCheckerMgr",transform).GetComponent<EventCheckerMgr>();
		}
	}

	public void CreateStationCheckMgr()
	{
		// Runs on every call, before the null check, while the checker itself is made only once.
		cGameMgr.Instance.CreateStationNameMgr();
		if (mStationCheckerMgr == null)
		{
			mStationCheckerMgr = cGameMgr.Instance.CreateObject("Prefab/StationChkMgr",transform).GetComponent<StationCheckerMgr>();
		}
	}

	/// <summary>
	/// Order within a frame: checkers, input, script lines, script-driven speeds, then
	/// interpolators. A command that starts an interpolation this frame therefore also gets its
	/// first step in the same call.
	/// </summary>
	public void UpdateScript(float t)
	{
		if (ParentMgr == null || ParentMgr.ComicList == null)
		{
			return;
		}

		// Checkers run only once the race has started and train 0 exists, because the station
		// check reads train 0's top position.
		if (Mgr.FlgChk(Define.MGR_FLG_RACE_START))
		{
			if (cGameMgr.Instance.GetTrainOrg(0) != null)
			{
				mEventCheckerMgr.EventChkUpdate(t);
				mStationCheckerMgr.StationChk(t, cGameMgr.Instance.GetTrainOrg(0).GetTop());
				mRainCheckerMgr.RainChkUpdate(t);
				mCpuCheckerMgr.CPUChkUpdate(t);
				
				// The bounds test keeps AudioTrainNo from indexing past mTrainOrg. The source is
				// moved to that train's top body, so the one-shot started by 496 follows it.
				if(AudioTrainNo >= 0 && AudioTrainNo < cGameMgr.Instance.mTrainOrg.Length)
				{
					mScriptAudio.transform.position = cGameMgr.Instance.GetTrainOrg(AudioTrainNo).GetTopTrainBody().BodyPos.transform.position;
				}
			}
		}

		// Only the key bindings of player 0 are read. A StartKey release takes priority, and on
		// that frame PushWait and PushBtn keep their previous values.
		if(Mgr != null
			&& Mgr.mKeyData != null && 0 < Mgr.mKeyData.Length
			&& Mgr.mKeyData[0] != null)
			{
			SkipBtn = Input.GetKeyUp(Mgr.mKeyData[0].StartKey);
			if (SkipBtn)
			{
				SkipProc(t);
			}
			else if (PushWait)
			{
				PushBtn = Input.GetKeyUp(Mgr.mKeyData[0].SpeedUp);
			}
			else
			{
				PushWait = Input.GetKeyDown(Mgr.mKeyData[0].SpeedUp);
			}
		}

		// Only lines that are loaded, started and not ended run. A line with a null sc is skipped
		// before its IsLoad is read.
		for (int i = 0; i < ParentMgr.ComicList.Count; i++)
		{
			if (ParentMgr.ComicList[i].sc == null)
			{
				continue;
			}

			if (ParentMgr.ComicList[i].sc.IsLoad && ParentMgr.ComicList[i].IsStart && !ParentMgr.ComicList[i].IsEnd)
			{
				Put(ParentMgr.ComicList[i], t);
			}
		}

		// Removing at i and stepping i back keeps the next entry from being skipped. While an
		// entry stays, SetAdd re-applies its speed every frame, even after the interpolator has
		// stopped, so the train holds the target speed.
		for (int i = 0; i < mScriptTrainList.Count; i++)
		{
			if (mScriptTrainList[i].org.mBtlTrain.IsScriptSpeed())
			{
				if (!mScriptTrainList[i].speed.IsStop())
				{
					mScriptTrainList[i].speed.UpDate(t);
				}

				mScriptTrainList[i].org.mBtlTrain.SetAdd(mScriptTrainList[i].speed.Get());
				continue;
			}

			mScriptTrainList.RemoveAt(i);
			i--;
		}

		// Each interpolator is stepped only while moving, and its consumer is refreshed in the
		// same step; a stopped one leaves its last value in place.
		if (!BluerPow.IsStop())
		{
			BluerPow.UpDate(t);
			UpdateBluer();
		}

		if (!BGAlpha.IsStop())
		{
			BGAlpha.UpDate(t);
			BG.alpha = BGAlpha.Get();
		}

		if (!BlindAtkPer.IsStop())
		{
			BlindAtkPer.UpDate(t);
			UpdateBlindAtk();
		}

		if (!AMBBlackBoxAlpha.IsStop())
		{
			AMBBlackBoxAlpha.UpDate(t);
			UpdateAMBBox();
		}
	}

	/// <summary>
	/// The line work gets ten times the blur power, so with command 154's division by 10 it ends at
	/// the raw script value: a parameter of 5 gives MBPower 0.5 and Per 5.
	/// </summary>
	private void UpdateBluer()
	{
		Mgr.LightCam.MBPower = BluerPow.Get();
		Mgr.mLineWork.Per = BluerPow.Get() * 10f;
	}

	/// <summary>
	/// Acts on every running line with IsSkip set: it jumps to the next 72 command from the current
	/// position and runs the line at once. Since 72 clears IsSkip, a skip covers the commands from
	/// the 73 that enabled it to the following 72. A line with no 72 ahead only logs an error and
	/// keeps its place.
	/// </summary>
	private void SkipProc(float t)
	{
		for (int i = 0; i < ParentMgr.ComicList.Count; i++)
		{
			if (ParentMgr.ComicList[i].sc == null)
			{
				continue;
			}

			if (ParentMgr.ComicList[i].sc.IsLoad && ParentMgr.ComicList[i].IsStart && !ParentMgr.ComicList[i].IsEnd && ParentMgr.ComicList[i].IsSkip)
			{
				int skip_no = SearchCmdNext(ParentMgr.ComicList[i], 72);
				if (skip_no >= 0)
				{
					Debug.Log(ParentMgr.ComicList[i].name + " Skip " + skip_no);
					ParentMgr.ComicList[i].PutScliptNo = skip_no;
					Put(ParentMgr.ComicList[i], t);
				}
				else
				{
                    Debug.LogError(ParentMgr.ComicList[i].name + " NoSkipPoint!!");
				}
			}
		}

		SkipBtn = false;
	}

	public void UpdateScriptCam(float t)
	{
		mScriptCam.CamUpdate(t);
	}

	/// <summary>
	/// Runs up to 100 commands in one frame. A false from UpDateScript means the position has
	/// already moved, so the loop goes on; true means wait, end or unknown command, and stops the
	/// loop. The cap bounds the work per frame while commands keep returning false. An exception is
	/// logged with the line's name and ends the line. Afterwards the line's own UpdateScript
	/// animates whatever the commands set up.
	/// </summary>
	private void Put(ScriptLine sc_line, float t)
	{
		for (int i = 0; i < 100; i++)
		{
			try
			{
				if (UpDateScript(sc_line))
				{
					break;
				}
			}
			catch ( System.Exception ex )
			{
				Debug.LogError(sc_line.name + ex.ToString());
				sc_line.End();
			}
		}

		sc_line.UpdateScript(t);
	}

	/// <summary>
	/// Clears all per-command wait state and moves to the next command. Waiting commands rely on
	/// this: WaitTime at or below 0, PlaySEFlg false, null ChkAudioPlayer and EndWaitScript, and
	/// Play_FVT -1 all mean the first pass of a command. PushWait and PushBtn are shared, so
	/// advancing any line uses up a pending press for every line.
	/// </summary>
	private void Inq(ScriptLine sc_line)
	{
		PushWait = false;
		PushBtn = false;
		sc_line.WaitTime = 0f;
		sc_line.WaitSkipFlg = false;
		sc_line.PlaySEFlg = false;
		sc_line.ChkAudioPlayer = null;
		sc_line.EndWaitScript = null;
		sc_line.Play_FVT = -1;
		sc_line.PutScliptNo++;
	}

	/// <summary>
	/// Executes the command at PutScliptNo and reports whether the line stops for this frame. False
	/// means the command finished and Inq, or a jump followed by Inq, has already set the next
	/// position, so Put runs that one now. True means wait here and retry next frame. A position
	/// out of range or a missing sc also returns true, which is how a finished list stops.
	/// </summary>
	private bool UpDateScript(ScriptLine sc_line)
	{
		if (sc_line.PutScliptNo < 0 || sc_line.sc == null || sc_line.PutScliptNo >= sc_line.sc.ScriptCmdList.Length)
		{
			return true;
		}

		ScriptCmdData scriptCmdData = sc_line.sc.ScriptCmdList[sc_line.PutScliptNo];
		switch (scriptCmdData.cmd)
		{
		// Ends the line and breaks to the final return true without advancing the position.
		case 57:
			sc_line.End();
			break;
		// Jumps to the label, then advances past it.
		case 194:
			GotoLabel(sc_line, scriptCmdData.cmd_param[0].ToString());
			Inq(sc_line);
			return false;
		// Unknown command numbers are passed over, but returning true still ends this frame's run,
		// so each one costs a frame.
		default:
			Inq(sc_line);
			return true;
		case 30:
			cGameMgr.Instance.BtlStart();
			Inq(sc_line);
			return false;
		case 31:
			cGameMgr.Instance.BtlEnd();
			Inq(sc_line);
			return false;
		// In story mode it starts the first loaded script with event type 4. With none,
		// SearchScriptType returns -1 and logs, and StartScript then finds no line and does
		// nothing further.
		case 492:
			if (cGameMgr.Instance.GameMode == MenuModeSelect._MenuMode.eStory)
			{
				StartScript(SearchScriptType(4));
			}
			Inq(sc_line);
			return false;
		case 269:
			cGameMgr.Instance.PlayStageBGM((int)scriptCmdData.cmd_param[0]);
			Inq(sc_line);
			return false;
		// Volume is in percent and time in frames, so a param0 of 50 becomes 0.5, reached over
		// param1 / FRAME_RATE seconds; param2 selects the stage BGM.
		case 80:
			Mgr.ChangeStageBGMVol((int)scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[0] / 100f, scriptCmdData.cmd_param[1] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		case 482:
			Mgr.ChangeSEVol(scriptCmdData.cmd_param[0] / 100f, scriptCmdData.cmd_param[1] / Define.FRAME_RATE ,(cInter.eInter)scriptCmdData.cmd_param[2]);
			Inq(sc_line);
			return false;
		case 299:
			cGameMgr.Instance.StopStageBGM((int)scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		// Waits param0 frames. On the first pass WaitTime is 0, as Inq leaves it, so the time is
		// loaded, and a length of zero or less moves on at once. The countdown starts in that same
		// pass and subtracts MgrUpdate divided by GameSpeed(). The timeouts of 140, 198, 481, 188
		// and 488 subtract MgrUpdate alone.
		case 67:
			if (sc_line.WaitTime <= 0f)
			{
				sc_line.WaitTime = scriptCmdData.cmd_param[0] / Define.FRAME_RATE;
				if (sc_line.WaitTime <= 0f)
				{
					Inq(sc_line);
					return false;
				}
			}

			if (0f <= sc_line.WaitTime)
			{
				sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate / cGameMgr.Instance.GameSpeed();
				if (sc_line.WaitTime <= 0f)
				{
					Inq(sc_line);
					return false;
				}
			}

			return true;
		case 89:
			cGameMgr.Instance.ChangeSpeed(scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1] / Define.FRAME_RATE, scriptCmdData.cmd_param[2]);
			Inq(sc_line);
			return false;
		case 439:
		{
			// MGR_FLG_TRAIN_IN is raised whether the UI is shown or hidden. A positive param0
			// shows the train UI and any other value hides it, both fading over param1 frames.
			Mgr.SetMgrFlg(Define.MGR_FLG_TRAIN_IN, true);
			float fade_time = scriptCmdData.cmd_param[1] / Define.FRAME_RATE;
			if (scriptCmdData.cmd_param[0] > 0f)
			{
				Mgr.TrainUI.ShowUI(fade_time);
			}
			else
			{
				Mgr.TrainUI.HideUI(fade_time);
			}

			Inq(sc_line);
			return false;
		}
		case 499:
			Mgr.SetMgrFlg(Define.MGR_FLG_CPU_DRIFT_CHK, scriptCmdData.cmd_param[0] > 0f);
			Inq(sc_line);
			return false;
		case 298:
			Mgr.Stop3D(scriptCmdData.cmd_param[0] > 0f);
			Inq(sc_line);
			return false;
		// Turns the blur off at once, with no interpolation, and applies it.
		case 153:
			BluerPow.Set(0f);
			UpdateBluer();
			Inq(sc_line);
			return false;
		// The target blur is param1 / 10, reached over param2 frames with interpolation type
		// param3; param0 is not read here.
		case 154:
			BluerPow.Set((cInter.eInter)scriptCmdData.cmd_param[3], scriptCmdData.cmd_param[1] / 10f, scriptCmdData.cmd_param[2] / Define.FRAME_RATE);
			UpdateBluer();
			Inq(sc_line);
			return false;
		case 54:
			sc_line.SetSceneTx((int)scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2]);
			Inq(sc_line);
			return false;
		case 59:
			sc_line.SetSceneTx((int)scriptCmdData.cmd_param[0]);
			Inq(sc_line);
			return false;
		case 171:
			Mgr.SetTrainFlg((int)scriptCmdData.cmd_param[0], Define.TRAIN_PARAM_SC_GO, scriptCmdData.cmd_param[1] > 0f);
			Inq(sc_line);
			return false;
		case 126:
		{
			// The flag is set through Mgr even when GetTrainOrg returns null; only the Sleep call
			// needs the train.
			Mgr.SetTrainFlg((int)scriptCmdData.cmd_param[0], Define.TRAIN_PARAM_SLEEP, scriptCmdData.cmd_param[1] > 0f);
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.Sleep(scriptCmdData.cmd_param[1] > 0f);
			}

			Inq(sc_line);
			return false;
		}
		case 125:
			// The fourth parameter is optional, and a command with only three parameters passes 0.
			Mgr.ToRail((int)scriptCmdData.cmd_param[0], (int)scriptCmdData.cmd_param[1], (int)scriptCmdData.cmd_param[2], (scriptCmdData.cmd_param.Length < 4) ? 0f : scriptCmdData.cmd_param[3]);
			Inq(sc_line);
			return false;
		// Starts or retargets a script speed for train param0, running from its current speed to
		// Mgr.DSpeed(param1) over param2 frames with interpolation type param3. An existing entry
		// with the same TrainNo is reused, so the list holds one per train. SetAdd is applied at
		// once, so the start value takes effect this frame.
		case 115:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				for (int i = 0; i < mScriptTrainList.Count; i++)
				{
					if (mScriptTrainList[i].org.TrainNo == trainOrg.TrainNo)
					{
						mScriptTrainList[i].speed.Set((cInter.eInter)scriptCmdData.cmd_param[3], trainOrg.GetSpeed(), Mgr.DSpeed(scriptCmdData.cmd_param[1]), scriptCmdData.cmd_param[2] / Define.FRAME_RATE);
						mScriptTrainList[i].org.mBtlTrain.SetAdd(mScriptTrainList[i].speed.Get());
						Inq(sc_line);
						return false;
					}
				}
				
				ScriptTrain script_train = new ScriptTrain(trainOrg);
				script_train.speed.Set((cInter.eInter)scriptCmdData.cmd_param[3], trainOrg.GetSpeed(), Mgr.DSpeed(scriptCmdData.cmd_param[1]), scriptCmdData.cmd_param[2] / Define.FRAME_RATE);
				mScriptTrainList.Add(script_train);
				script_train.org.mBtlTrain.SetAdd(script_train.speed.Get());
			}

			Inq(sc_line);
			return false;
		}
		// Removes every entry for the train, stepping j back after each removal, then clears
		// CPU_FLG_SCRIPT_SPEED on it.
		case 184:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				for (int j = 0; j < mScriptTrainList.Count; j++)
				{
					if (mScriptTrainList[j].org.TrainNo == trainOrg.TrainNo)
					{
						mScriptTrainList.RemoveAt(j);
						j--;
					}
				}

				trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_SCRIPT_SPEED, false);
			}

			Inq(sc_line);
			return false;
		}
		// Holds the line while train param1's speed converted by ToKm is at or below param2, and
		// moves on once it is higher. With no such train, a positive param3 is a timeout in
		// frames. When it runs out, the line jumps to the next 142 whose first parameter equals
		// param0 and continues after it. Without a timeout or a matching 142, it keeps waiting.
		case 140:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[1]);
			if (trainOrg != null)
			{
				if (cGameMgr.Instance.ToKm(trainOrg.GetSpeed()) <= scriptCmdData.cmd_param[2])
				{
					return true;
				}

				Inq(sc_line);
				return false;
			}
			else
			{
				if (0f < scriptCmdData.cmd_param[3])
				{
					if (sc_line.WaitTime <= 0f)
					{
						sc_line.WaitTime = scriptCmdData.cmd_param[3] / Define.FRAME_RATE;
					}

					sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate;
					if (sc_line.WaitTime < 0f)
					{
						float[] p = new float[1] { scriptCmdData.cmd_param[0] };
						int marker = SearchCmdNext(sc_line, 142, p);
						if (marker >= 0)
						{
							sc_line.PutScliptNo = marker;
							Inq(sc_line);
							return false;
						}

						Debug.LogError("END_CHK_TRAIN_SPEED_U Err");
					}
				}

				return true;
			}
		}
		// Marker only: reached in order it is passed over, and 140 jumps onto it.
		case 142:
			Inq(sc_line);
			return false;
		case 409:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.SetDir((int)scriptCmdData.cmd_param[1]);
			}

			Inq(sc_line);
			return false;
		}
		// Branches on the train's org type. With no train, the else label is taken. As 194, it
		// goes on past the label.
		case 195:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				if (trainOrg.mBtlTrain.OrgInfo.Org == (Define.eOrg)scriptCmdData.cmd_param[1])
				{
					GotoLabel(sc_line, scriptCmdData.cmd_param[2].ToString());
					Inq(sc_line);
					return false;
				}
			}

			GotoLabel(sc_line, scriptCmdData.cmd_param[3].ToString());
			Inq(sc_line);
			return false;
		}
		// The sign of param1 picks the line flags: positive sets RIGHT and clears LEFT, negative
		// does the reverse, and zero clears both.
		case 480:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				if (scriptCmdData.cmd_param[1] > 0f)
				{
					trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_LEFT_LINE, false);
					trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_RIGHT_LINE);
				}
				else if (scriptCmdData.cmd_param[1] < 0f)
				{
					trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_LEFT_LINE);
					trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_RIGHT_LINE, false);
				}
				else
				{
					trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_LEFT_LINE, false);
					trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_RIGHT_LINE, false);
				}
			}

			Inq(sc_line);
			return false;
		}
		// Advances without acting.
		case 455:
			Inq(sc_line);
			return false;
		case 474:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.ChangeForTex((int)scriptCmdData.cmd_param[1]);
			}

			Inq(sc_line);
			return false;
		}
		case 307:
		{
			if (scriptCmdData.cmd_param[0] > 0f)
			{
				Debug.Log("CPU NoOutRun!!");
			}

			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				// CPU_FLG_NO_OUTRUN follows param1 > 0 on train param0.
				trainOrg.mBtlTrain.SetCPUFlg(Define.CPU_FLG_NO_OUTRUN, scriptCmdData.cmd_param[1] > 0f);
			}

            Inq(sc_line);
            return false;
		}
		// Waits until train param0's top body is on rail param1, with no timeout while the train
		// exists. With no train, a positive param2 is a timeout in frames. After it, the line goes
		// past the next 189 whose first parameter matches param0, or, if none is found, just past
		// this command.
		case 198:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				if (trainOrg.GetTopTrainBody().GetTopRail() == (int)scriptCmdData.cmd_param[1])
				{
					Inq(sc_line);
					return false;
				}

				return true;
			}
			
			if (0f < scriptCmdData.cmd_param[2])
			{
				if (sc_line.WaitTime <= 0f)
				{
					sc_line.WaitTime = scriptCmdData.cmd_param[2] / Define.FRAME_RATE;
				}

				sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate;
				if (sc_line.WaitTime < 0f)
				{
					float[] p = new float[1] { scriptCmdData.cmd_param[0] };
					int marker = SearchCmdNext(sc_line, 189, p);
					if (marker >= 0)
					{
						sc_line.PutScliptNo = marker;
					}

					Inq(sc_line);
					return false;
				}
			}

			return true;
		}
		// Same as 198, but any of the four rail numbers in params 1 to 4 is accepted, and the
		// timeout is param5.
		case 481:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				rail = trainOrg.GetTopTrainBody().GetTopRail();
				if (rail == (int)scriptCmdData.cmd_param[1] || rail == (int)scriptCmdData.cmd_param[2] || rail == (int)scriptCmdData.cmd_param[3] || rail == (int)scriptCmdData.cmd_param[4])
				{
					Inq(sc_line);
					return false;
				}

				return true;
			}

			if (0f < scriptCmdData.cmd_param[5])
			{
				if (sc_line.WaitTime <= 0f)
				{
					sc_line.WaitTime = scriptCmdData.cmd_param[5] / Define.FRAME_RATE;
				}

				sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate;
				if (sc_line.WaitTime < 0f)
				{
					float[] p = new float[1] { scriptCmdData.cmd_param[0] };
					int marker = SearchCmdNext(sc_line, 189, p);
					if (marker >= 0)
					{
						sc_line.PutScliptNo = marker;
					}

					Inq(sc_line);
					return false;
				}
			}

			return true;
		}
		// Same as 198, but both the top rail and the BoneNo of the top rail line must match params
		// 1 and 2, and the timeout is param3.
		case 188:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				if (trainOrg.GetTopTrainBody().GetTopRail() == (int)scriptCmdData.cmd_param[1] && trainOrg.GetTopTrainBody().GetTopRailLine().BoneNo == (int)scriptCmdData.cmd_param[2])
				{
					Inq(sc_line);
					return false;
				}

				return true;
			}

			if (0f < scriptCmdData.cmd_param[3])
			{
				if (sc_line.WaitTime <= 0f)
				{
					sc_line.WaitTime = scriptCmdData.cmd_param[3] / Define.FRAME_RATE;
				}

				sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate;
				if (sc_line.WaitTime < 0f)
				{
					float[] p = new float[1] { scriptCmdData.cmd_param[0] };
					int marker = SearchCmdNext(sc_line, 189, p);
					if (marker >= 0)
					{
						sc_line.PutScliptNo = marker;
					}

					Inq(sc_line);
					return false;
				}
			}

			return true;
		}
		// Marker for the timeouts of 198, 481 and 188, passed over when reached in order.
		case 189:
			Inq(sc_line);
			return false;
		case 300:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				// Every body of the train gets the same value.
				for (int i = 0; i < trainOrg.BodyList.Length; i++)
				{
					trainOrg.BodyList[i].Set_UpDown(scriptCmdData.cmd_param[1]);
				}
			}

			Inq(sc_line);
			return false;
		}
		case 308:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				for (int i = 0; i < trainOrg.BodyList.Length; i++)
				{
					trainOrg.BodyList[i].SetWheelFire_L(scriptCmdData.cmd_param[1]);
					trainOrg.BodyList[i].SetWheelFire_R(scriptCmdData.cmd_param[1]);
				}
			}

			Inq(sc_line);
			return false;
		}
		case 438:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.SetKatarin(scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2] / Define.FRAME_RATE, (cInter.eInter)scriptCmdData.cmd_param[3]);
			}

			Inq(sc_line);
			return false;
		}
		case 123:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.ChkLeft_Rail(0, 0f, true);
			}

			Inq(sc_line);
			return false;
		}
		case 122:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.ChkRight_Rail(0, 0f, true);
			}

			Inq(sc_line);
			return false;
		}
		case 396:
			Mgr.SetStationPri(scriptCmdData.cmd_param[0] > 0f);
			Inq(sc_line);
			return false;
		case 477:
			// Train updates are on only when param0 is exactly 0; any other value turns them off.
			cGameMgr.Instance.TrainUpdate = scriptCmdData.cmd_param[0] == 0f;
			Inq(sc_line);
			return false;
		// A positive value switches to the outside camera, lowers the rain volume to 0.75 and
		// lights fully. Otherwise it clears both camera flags and returns to the in-cab view.
		case 58:
			if (scriptCmdData.cmd_param[0] > 0f)
			{
				SetFlg(Define.COMIC_SCRIPT_FLG_CAM_CTRL);
				Mgr.RainVol.Set(cInter.eInter.eFlat, 0.75f, 0.5f);
				OutCam();
			}
			else
			{
				SetFlg(Define.COMIC_SCRIPT_FLG_CAM_CTRL | Define.COMIC_SCRIPT_FLG_D2_SC_CAM, false);
				Mgr.RainVol.Set(cInter.eInter.eFlat, 1f, 0.5f);
				InCam();
			}

			Inq(sc_line);
			return false;
		// 315, 272 and 282 share a preamble. It sets the rain volume to 0.75 over 0.5, switches to
		// the outside view, and sets ScCamTrain to -1 so UpdateCam uses mScriptCam. It then clears
		// CAM_CTRL and sets D2_SC_CAM. The three differ only in how mScriptCam is set up.
		case 315:
			Mgr.RainVol.Set(cInter.eInter.eFlat, 0.75f, 0.5f);
			OutCam();
			ScCamTrain = -1;
			SetFlg(Define.COMIC_SCRIPT_FLG_CAM_CTRL, false);
			SetFlg(Define.COMIC_SCRIPT_FLG_D2_SC_CAM);
			mScriptCam.SetCam((int)scriptCmdData.cmd_param[0], (int)scriptCmdData.cmd_param[1]);
			Inq(sc_line);
			return false;
		case 272:
			Mgr.RainVol.Set(cInter.eInter.eFlat, 0.75f, 0.5f);
			OutCam();
			ScCamTrain = -1;
			SetFlg(Define.COMIC_SCRIPT_FLG_CAM_CTRL, false);
			SetFlg(Define.COMIC_SCRIPT_FLG_D2_SC_CAM);
			// Params 0 and 5 go in as integers, 1 and 6 as floats, and 2 to 4 and 7 to 9 as two
			// vectors; the last argument is a fixed 0.5.
			mScriptCam.SetCam((int)scriptCmdData.cmd_param[0], (int)scriptCmdData.cmd_param[5], scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[6], new Vector3(scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[3], scriptCmdData.cmd_param[4]), new Vector3(scriptCmdData.cmd_param[7], scriptCmdData.cmd_param[8], scriptCmdData.cmd_param[9]), 0.5f);
			Inq(sc_line);
			return false;
		case 282:
			Mgr.RainVol.Set(cInter.eInter.eFlat, 0.75f, 0.5f);
			OutCam();
			ScCamTrain = -1;
			SetFlg(Define.COMIC_SCRIPT_FLG_CAM_CTRL, false);
			SetFlg(Define.COMIC_SCRIPT_FLG_D2_SC_CAM);
			mScriptCam.SetKoteiCam();
			Inq(sc_line);
			return false;
		case 478:
			mScriptCam.SetKoteiBlend(scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1] / Define.FRAME_RATE, (cInter.eInter)scriptCmdData.cmd_param[2]);
			Inq(sc_line);
			return false;
		case 274:
			// For 274 and 275 the interpolation type is param1, the value param0 and the time
			// param2 frames.
			mScriptCam.SetCamPer((cInter.eInter)scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[2] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		case 275:
			mScriptCam.SetCamTargetPer((cInter.eInter)scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[2] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		case 483:
			mScriptCam.SetTargetTrack((int)scriptCmdData.cmd_param[0], (int)scriptCmdData.cmd_param[1], (int)scriptCmdData.cmd_param[2]);
			Inq(sc_line);
			return false;
		// Blind attack is on when param1 > 0, both on the train, if found, and for the scene
		// through BlindAtkPer; the scene part runs even with no train. param2 is passed to both as
		// the time without FRAME_RATE division.
		case 468:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.BlindAtk(scriptCmdData.cmd_param[1] > 0f, scriptCmdData.cmd_param[2]);
			}

			if (0f < scriptCmdData.cmd_param[1])
			{
				StartBlindAtk(scriptCmdData.cmd_param[2]);
			}
			else
			{
				EndBlindAtk(scriptCmdData.cmd_param[2]);
			}

			Inq(sc_line);
			return false;
		}
		case 490:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.ShowInLight(scriptCmdData.cmd_param[1]);
			}

			Inq(sc_line);
			return false;
		}
		// Shows the train light and restores the scene light over param1, the same value given to
		// ShowLight.
		case 489:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.ShowLight(scriptCmdData.cmd_param[1]);
			}

			EndBlindAtk(scriptCmdData.cmd_param[1]);
			Inq(sc_line);
			return false;
		}
		case 484:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			// Only body 0 is touched, and only when the train exists and D37_Decal is set.
			if (trainOrg != null && trainOrg.BodyList[0].mTrainBodyData.D37_Decal != null)
			{
				trainOrg.BodyList[0].mTrainBodyData.D37_Decal.SetActive(true);
			}

			Inq(sc_line);
			return false;
		}
		case 485:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null && trainOrg.BodyList[0].mTrainBodyData.D39_Decal != null)
			{
				trainOrg.BodyList[0].mTrainBodyData.D39_Decal.SetActive(true);
				// The hit particle is moved to D39_Smoke's position before playing, so the burst
				// appears there; this needs both the decal and the smoke object.
				if (trainOrg.BodyList[0].mTrainBodyData.D39_Smoke != null)
				{
					trainOrg.BodyList[0].mTrainBodyData.BodyHitParticle.transform.position = trainOrg.BodyList[0].mTrainBodyData.D39_Smoke.transform.position;
					trainOrg.BodyList[0].mTrainBodyData.BodyHitParticle.Play();
				}
			}

			Inq(sc_line);
			return false;
		}
		// A positive param1 turns body 0's fire on: the IsD39Fire flag, then the light if present,
		// then FireTree reparented under the fire particle if present, then the particles.
		// Otherwise it undoes these and plays a hit burst at the smoke position when the smoke
		// object exists.
		case 494:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				if ((int)scriptCmdData.cmd_param[1] > 0)
				{
					trainOrg.BodyList[0].mTrainBodyData.IsD39Fire = true;
					if (trainOrg.BodyList[0].mTrainBodyData.FireLight != null)
					{
						trainOrg.BodyList[0].mTrainBodyData.FireLight.enabled = true;
					}
					
					if (trainOrg.BodyList[0].mTrainBodyData.FireTree != null)
					{
						cGameMgr.Instance.ChangeParent(trainOrg.BodyList[0].mTrainBodyData.FireTree, trainOrg.BodyList[0].mTrainBodyData.BodyFireParticle.transform);
					}
					
					trainOrg.BodyList[0].mTrainBodyData.PlayFireParticle();
				}
				else
				{
					trainOrg.BodyList[0].mTrainBodyData.IsD39Fire = false;
					if (trainOrg.BodyList[0].mTrainBodyData.FireLight != null)
					{
						trainOrg.BodyList[0].mTrainBodyData.FireLight.enabled = false;
					}
					
					trainOrg.BodyList[0].mTrainBodyData.StopFireParticle();
					if (trainOrg.BodyList[0].mTrainBodyData.D39_Smoke != null)
					{
						trainOrg.BodyList[0].mTrainBodyData.BodyHitParticle.transform.position = trainOrg.BodyList[0].mTrainBodyData.D39_Smoke.transform.position;
						trainOrg.BodyList[0].mTrainBodyData.BodyHitParticle.Play();
					}
				}
			}

			Inq(sc_line);
			return false;
		}
		// Plays SE param1 from this line's script once and makes UpdateScript move the source to
		// train param0 every frame.
		case 496:
			AudioTrainNo = (int)scriptCmdData.cmd_param[0];
			mScriptAudio.PlayOneShot(sc_line.sc.SEList[(int)scriptCmdData.cmd_param[1]]);
			Inq(sc_line);
			return false;
		// Stops the source and releases it from following any train.
		case 497:
			AudioTrainNo = -1;
			mScriptAudio.Stop();
			Inq(sc_line);
			return false;
		// Plays the smoke of each decal that is active in the hierarchy; both can play at once.
		case 486:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				if (trainOrg.BodyList[0].mTrainBodyData.D39_Decal != null && trainOrg.BodyList[0].mTrainBodyData.D39_Decal.activeInHierarchy)
				{
					trainOrg.BodyList[0].mTrainBodyData.D39_Smoke.Play();
				}
				
				if (trainOrg.BodyList[0].mTrainBodyData.D37_Decal != null &&  trainOrg.BodyList[0].mTrainBodyData.D37_Decal.activeInHierarchy)
				{
					trainOrg.BodyList[0].mTrainBodyData.D37_Smoke.Play();
				}
			}

			Inq(sc_line);
			return false;
		}
		// Branches on input. With param0 negative, any leftward x on pad 0's digital pad, left
		// stick or right stick, or on the keyboard axis, takes label param2. Otherwise a positive
		// param1 and rightward input take the same label. A positive param1 is also a timeout in
		// frames, after which the line goes to label param3. With param0 negative and param1 not
		// positive, it waits for left input without end.
		case 488:
			if (scriptCmdData.cmd_param[0] < 0f)
			{
				if (Mgr.mControll.mPadAxis[0].Digital.x < 0f || Mgr.mControll.mPadAxis[0].Left.x < 0f || Mgr.mControll.mPadAxis[0].Right.x < 0f || Mgr.mControll.KeyBordX < 0)
				{
					GotoLabel(sc_line, scriptCmdData.cmd_param[2].ToString());
					Inq(sc_line);
					return false;
				}
			}
			else if (scriptCmdData.cmd_param[1] > 0f && (Mgr.mControll.mPadAxis[0].Digital.x > 0f || Mgr.mControll.mPadAxis[0].Left.x > 0f || Mgr.mControll.mPadAxis[0].Right.x > 0f || Mgr.mControll.KeyBordX > 0))
			{
				GotoLabel(sc_line, scriptCmdData.cmd_param[2].ToString());
				Inq(sc_line);
				return false;
			}

			if (0f < scriptCmdData.cmd_param[1])
			{
				if (sc_line.WaitTime <= 0f)
				{
					sc_line.WaitTime = scriptCmdData.cmd_param[1] / Define.FRAME_RATE;
				}

				sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate;
				if (sc_line.WaitTime < 0f)
				{
					GotoLabel(sc_line, scriptCmdData.cmd_param[3].ToString());
					Inq(sc_line);
					return false;
				}
			}

			return true;
		case 491:
			Mgr.ChangeBlindFogDensity(scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1]);
			Inq(sc_line);
			return false;
		case 487:
			// Calls NextSort(param1) on rail param0 when both the rail manager and that rail
			// exist; otherwise it moves on without acting.
			if (Mgr.mRailMgr != null)
			{
				Rail rail = Mgr.mRailMgr.GetRail((int)scriptCmdData.cmd_param[0]);
				if (rail != null)
				{
					rail.NextSort((int)scriptCmdData.cmd_param[1]);
				}
			}

			Inq(sc_line);
			return false;
		// Hands the view to a train's own camera. Only trains 0 and 1 get a cam mode change. An
		// index past the train list ends the script and leaves ScCamTrain as it was.
		case 472:
			Mgr.RainVol.Set(cInter.eInter.eFlat, 1f, 0.5f);
			InCam();
			SetFlg(Define.COMIC_SCRIPT_FLG_CAM_CTRL, false);
			SetFlg(Define.COMIC_SCRIPT_FLG_D2_SC_CAM);
			if (Mgr.mTrainOrg == null || Mgr.mTrainOrg.Length <= (int)scriptCmdData.cmd_param[0])
			{
				Debug.Log("TrainErr!!");
				sc_line.End();
				return true;
			}

			ScCamTrain = (int)scriptCmdData.cmd_param[0];
			if ((int)scriptCmdData.cmd_param[0] == 0)
			{
				Mgr.mTrainOrg[ScCamTrain].CamModeChange(0);
			}
			else if ((int)scriptCmdData.cmd_param[0] == 1)
			{
				Mgr.mTrainOrg[ScCamTrain].CamModeChange(3);
			}

			Inq(sc_line);
			return false;
		case 276:
			// Parameter order here is param0, interpolation type param2, param1, then param3 as
			// the time.
			mScriptCam.ChangeLength((int)scriptCmdData.cmd_param[0], (cInter.eInter)scriptCmdData.cmd_param[2], (int)scriptCmdData.cmd_param[1], (int)scriptCmdData.cmd_param[3] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		case 277:
			// For 277 and 301 the vector is params 1 to 3, the interpolation type param4, the time
			// param5 frames, and param0 the first argument.
			mScriptCam.SetOffset((int)scriptCmdData.cmd_param[0], (cInter.eInter)scriptCmdData.cmd_param[4], new Vector3(scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[3]), scriptCmdData.cmd_param[5] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		case 301:
			mScriptCam.SetTargetOffset((int)scriptCmdData.cmd_param[0], (cInter.eInter)scriptCmdData.cmd_param[4], new Vector3(scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[3]), scriptCmdData.cmd_param[5] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		case 248:
			// Copies the rail line's transform into slot param2 with InitTransform. A missing rail
			// manager or line only logs, and the slot keeps its old contents.
			if (Mgr.mRailMgr != null)
			{
				RailLine railLine = Mgr.mRailMgr.GetRailLine((int)scriptCmdData.cmd_param[0], (int)scriptCmdData.cmd_param[1]);
				if (railLine != null)
				{
					cGameMgr.Instance.InitTransform(railLine.transform, RailBuffPos[(int)scriptCmdData.cmd_param[2]]);
					BuffPosRail[(int)scriptCmdData.cmd_param[2]] = railLine.Parent;
				}
				else
				{
					Debug.LogError("RailLine None!!");
				}
			}
			else
			{
				Debug.LogError("RailMgr Null!!");
			}

			Inq(sc_line);
			return false;
		case 316:
			// Places the fixed camera at the vector in params 1 to 3, relative to slot param0,
			// over param4 frames. It then changes the block of BuffPosRail[param0], which only 248
			// fills, so a 248 for the same slot must come first.
			mScriptCam.SetKoteiCamPos((cInter.eInter)scriptCmdData.cmd_param[5], new Vector3(scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[3]), scriptCmdData.cmd_param[4] / Define.FRAME_RATE, RailBuffPos[(int)scriptCmdData.cmd_param[0]]);
			Mgr.mRailMgr.mRailBlockMgr.ChangeBlock(BuffPosRail[(int)scriptCmdData.cmd_param[0]].BlockNo, 1, 3);
			Inq(sc_line);
			return false;
		case 250:
			// Same slot rule as 316, but for the camera's target position and with no block
			// change.
			mScriptCam.SetKoteiCamTargetPos((cInter.eInter)scriptCmdData.cmd_param[5], new Vector3(scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[3]), scriptCmdData.cmd_param[4] / Define.FRAME_RATE, RailBuffPos[(int)scriptCmdData.cmd_param[0]]);
			Inq(sc_line);
			return false;
		case 476:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				if (trainOrg.mTrainSound != null)
				{
					// Volume is in percent, so 80 becomes 0.8.
					trainOrg.mTrainSound.RainSE(scriptCmdData.cmd_param[1] / 100f ,scriptCmdData.cmd_param[2] / Define.FRAME_RATE );
				}
			}

			Inq(sc_line);
			return false;
		}
		case 479:
			// A negative param0 hands rain back to the scene: IsScriptRain is cleared and rain
			// starts or stops to match IsStartRain. Zero or a positive value saves IsStartRain in
			// Bk_Scene_Rain, forces rain off or on, and marks rain as script-controlled.
			if (scriptCmdData.cmd_param[0] < 0f)
			{
				cGameMgr.Instance.mSceneMgr.IsScriptRain = false;
				if (cGameMgr.Instance.mSceneMgr.IsStartRain)
				{
					cGameMgr.Instance.mSceneMgr.StartRain();
				}
				else
				{
					cGameMgr.Instance.mSceneMgr.StopRain();
				}
			}
			else if (scriptCmdData.cmd_param[0] == 0f)
			{
				Bk_Scene_Rain = cGameMgr.Instance.mSceneMgr.IsStartRain;
				cGameMgr.Instance.mSceneMgr.StopRain();
				cGameMgr.Instance.mSceneMgr.IsScriptRain = true;
			}
			else
			{
				Bk_Scene_Rain = cGameMgr.Instance.mSceneMgr.IsStartRain;
				cGameMgr.Instance.mSceneMgr.StartRain();
				cGameMgr.Instance.mSceneMgr.IsScriptRain = true;
			}

			Inq(sc_line);
			return false;
		case 493:
			// Sets MGR_FLG_RAIN and starts or stops the particles of every ambient object active
			// in the hierarchy; inactive ones are left alone.
			cGameMgr.Instance.SetMgrFlg(Define.MGR_FLG_RAIN, scriptCmdData.cmd_param[0] > 0f);
			if (scriptCmdData.cmd_param[0] > 0f)
			{
				for (int i = 0; i < cGameMgr.Instance.mAmbMgr.AmbList.Count; i++)
				{
					if (cGameMgr.Instance.mAmbMgr.AmbList[i].gameObject.activeInHierarchy)
					{
						cGameMgr.Instance.mAmbMgr.AmbList[i].StartParticle();
					}
				}
			}
			else
			{
				for (int i = 0; i < cGameMgr.Instance.mAmbMgr.AmbList.Count; i++)
				{
					if (cGameMgr.Instance.mAmbMgr.AmbList[i].gameObject.activeInHierarchy)
					{
						cGameMgr.Instance.mAmbMgr.AmbList[i].StopParticle();
					}
				}
			}

			Inq(sc_line);
			return false;
		case 475:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				// BlockCheck runs at once when the checker is turned on.
				trainOrg.IsBlockCheker = (int)scriptCmdData.cmd_param[1] > 0;
				if (trainOrg.IsBlockCheker)
				{
					trainOrg.BlockCheck();
				}
			}

			Inq(sc_line);
			return false;
		}
		case 76:
		{
			// BGM ids are ScriptNo * 100 + bgm_no, giving each script its own hundred ids: script
			// 12 with BGM 3 becomes 1203. 77 and 78 must use the same bgm_no to reach it. A
			// negative param1 is passed as the boolean argument and param2 as given.
			int bgm_no = (int)scriptCmdData.cmd_param[0];
			Mgr.PlayBGM(sc_line.sc.ScriptNo * 100 + bgm_no, sc_line.sc.BGMList[bgm_no].BGMData, scriptCmdData.cmd_param[1] < 0f, scriptCmdData.cmd_param[2]);
			Inq(sc_line);
			return false;
		}
		case 78:
		{
			int bgm_no = (int)scriptCmdData.cmd_param[0];
			Mgr.ChangeBGMVol(sc_line.sc.ScriptNo * 100 + bgm_no, scriptCmdData.cmd_param[1] / 100f, scriptCmdData.cmd_param[2] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		}
		case 77:
		{
			int bgm_no = (int)scriptCmdData.cmd_param[0];
			Mgr.StopBGM(sc_line.sc.ScriptNo * 100 + bgm_no, scriptCmdData.cmd_param[1] / Define.FRAME_RATE);
			Inq(sc_line);
			return false;
		}
		// 473, 458 and 440 act like 76, 78 and 77, but on the BGM list of the script numbered
		// param0. A missing script is logged by SearchScript and the line moves on.
		case 473:
		{
			ScriptLine bgmLine = SearchScript((int)scriptCmdData.cmd_param[0]);
			if (bgmLine != null)
			{
				int bgm_no = (int)scriptCmdData.cmd_param[1];
				Mgr.PlayBGM(bgmLine.sc.ScriptNo * 100 + bgm_no, bgmLine.sc.BGMList[bgm_no].BGMData, scriptCmdData.cmd_param[2] < 0f, scriptCmdData.cmd_param[3]);
			}

			Inq(sc_line);
			return false;
		}
		case 458:
		{
			ScriptLine bgmLine = SearchScript((int)scriptCmdData.cmd_param[0]);
			if (bgmLine != null)
			{
				int bgm_no = (int)scriptCmdData.cmd_param[1];
				Mgr.ChangeBGMVol(bgmLine.sc.ScriptNo * 100 + bgm_no, scriptCmdData.cmd_param[2] / 100f, scriptCmdData.cmd_param[3] / Define.FRAME_RATE);
			}

			Inq(sc_line);
			return false;
		}
		case 440:
		{
			ScriptLine bgmLine = SearchScript((int)scriptCmdData.cmd_param[0]);
			if (bgmLine != null)
			{
				int bgm_no = (int)scriptCmdData.cmd_param[1];
				Mgr.StopBGM(bgmLine.sc.ScriptNo * 100 + bgm_no, scriptCmdData.cmd_param[2] / Define.FRAME_RATE);
			}

			Inq(sc_line);
			return false;
		}
		// Plays a sound effect with optional waits. The first pass plays SE param0 and moves on at
		// once when param3 is 0. On later passes with param4 at 0, a button press stops the sound
		// and advances. If the next command is a 60 it is skipped too, because Inq has just
		// cleared PushBtn and the 60 would otherwise need a second press. With param3 > 0 the line
		// waits until the sound stops, caching the player from IsSEPlay.
		case 74:
		{
			int se_no = (int)scriptCmdData.cmd_param[0];
			// An SE index outside the list logs and moves on.
			if (sc_line.sc.SEList == null || sc_line.sc.SEList.Count <= se_no)
			{
				Debug.LogError("PlayComicSE!!");
				Inq(sc_line);
				return false;
			}

			if (!sc_line.PlaySEFlg)
			{
				sc_line.PlaySEFlg = true;
				ParentMgr.PlaySE(sc_line.sc.ScriptNo, se_no, sc_line.sc.SEList[se_no]);
				if ((int)scriptCmdData.cmd_param[3] == 0)
				{
					Inq(sc_line);
					return false;
				}
			}
			else
			{
				if ((int)scriptCmdData.cmd_param[4] == 0 && PushBtn)
				{
					ParentMgr.StopSE(sc_line.sc.ScriptNo, se_no);
					Inq(sc_line);
					ScriptCmdData nextCmd = sc_line.sc.ScriptCmdList[sc_line.PutScliptNo];
					if (nextCmd.cmd == 60)
					{
						Inq(sc_line);
					}

					return false;
				}

				if ((int)scriptCmdData.cmd_param[3] > 0)
				{
					if (sc_line.ChkAudioPlayer == null)
					{
						if (!ParentMgr.IsSEPlay(sc_line.sc.ScriptNo, se_no, out sc_line.ChkAudioPlayer))
						{
							Inq(sc_line);
							return false;
						}
					}
					else if (!sc_line.ChkAudioPlayer.Player.isPlaying)
					{
						Inq(sc_line);
						return false;
					}
				}
			}

			return true;
		}
		case 75:
			ParentMgr.StopSE(sc_line.sc.ScriptNo, (int)scriptCmdData.cmd_param[0]);
			Inq(sc_line);
			return false;
		case 392:
			ParentMgr.StopAllSE();
			Inq(sc_line);
			return false;
		case 73:
			// Sets IsSkip from param0 > 0; command 72 clears it and is also where SkipProc jumps.
			sc_line.IsSkip = scriptCmdData.cmd_param[0] > 0f;
			Inq(sc_line);
			return false;
		case 72:
			sc_line.IsSkip = false;
			Inq(sc_line);
			return false;
		case 498:
			// The sprite name is fade_d followed by param0 as an integer, so 3 gives fade_d3.
			cGameMgr.Instance.ChangeFadeSprite("fade_d" + ((int)scriptCmdData.cmd_param[0]).ToString());
			Inq(sc_line);
			return false;
		case 113:
		{
			// Colour channels go straight into Color, so they range from 0 to 1, unlike 291, which
			// divides by 255. A param0 of 0 fades in and any other value fades out, over param4
			// frames.
			Color tocol = new Color(scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[3]);
			if ((int)scriptCmdData.cmd_param[0] == 0)
			{
				Mgr.FadeIn(tocol, cInter.eInter.eFlat, scriptCmdData.cmd_param[4] / Define.FRAME_RATE);
			}
			else
			{
				Mgr.FadeOut(tocol, cInter.eInter.eFlat, scriptCmdData.cmd_param[4] / Define.FRAME_RATE);
			}

			Inq(sc_line);
			return false;
		}
		case 33:
			// Starts ChangeScene as a coroutine and moves on without waiting for it.
			StartCoroutine(ChangeScene());
			Inq(sc_line);
			return false;
		case 60:
			// Waits for a SpeedUp press and release, as tracked by PushWait and PushBtn.
			if (!PushBtn)
			{
				return true;
			}

			Inq(sc_line);
			return false;
		case 61:
			sc_line.SetEyePos(new Vector3(scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1], 0f), scriptCmdData.cmd_param[2] / Define.FRAME_RATE, (cInter.eInter)scriptCmdData.cmd_param[3]);
			Inq(sc_line);
			return false;
		case 62:
			sc_line.SetZoom(scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1] / Define.FRAME_RATE, (cInter.eInter)scriptCmdData.cmd_param[2]);
			Inq(sc_line);
			return false;
		case 50:
			sc_line.SetComic((int)scriptCmdData.cmd_param[0], (int)scriptCmdData.cmd_param[1]);
			Inq(sc_line);
			return false;
		case 51:
			// The second position value is multiplied by comic_dir, so a comic_dir of -1 mirrors
			// it.
			sc_line.SetComicPos((int)scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2] * (float)comic_dir, scriptCmdData.cmd_param[3] / Define.FRAME_RATE, (cInter.eInter)scriptCmdData.cmd_param[4]);
			Inq(sc_line);
			return false;
		case 52:
			// Alpha values are 0 to 255: 255 gives 1 and 128 about 0.502.
			sc_line.SetComicAlpha((int)scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1] / 255f, scriptCmdData.cmd_param[2] / 255f, scriptCmdData.cmd_param[3] / Define.FRAME_RATE, (cInter.eInter)scriptCmdData.cmd_param[4]);
			Inq(sc_line);
			return false;
		case 190:
			sc_line.SetComicScale((int)scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1], scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[3] / Define.FRAME_RATE, (cInter.eInter)scriptCmdData.cmd_param[4]);
			Inq(sc_line);
			return false;
		case 163:
			sc_line.SetComicShake((int)scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1] > 0f);
			Inq(sc_line);
			return false;
		case 53:
			// Waits until ChkKomaAnime reports true for panel param0.
			if (!sc_line.ChkKomaAnime((int)scriptCmdData.cmd_param[0]))
			{
				return true;
			}

			Inq(sc_line);
			return false;
		case 79:
			sc_line.HideAllComic();
			Inq(sc_line);
			return false;
		case 332:
			// Story mode takes label param1 and other modes label param0; either way the line
			// continues after the chosen label.
			if (Mgr.GameMode == MenuModeSelect._MenuMode.eStory)
			{
				GotoLabel(sc_line, scriptCmdData.cmd_param[1].ToString());
			}
			else
			{
				GotoLabel(sc_line, scriptCmdData.cmd_param[0].ToString());
			}

			Inq(sc_line);
			return false;
		case 414:
			// Logs an error and always takes label param1.
			Debug.LogError("NoUse!! IS_BTL_MODE");
			GotoLabel(sc_line, scriptCmdData.cmd_param[1].ToString());
			Inq(sc_line);
			return false;
		case 415:
			// Free-run mode takes label param0 and other modes label param1.
			if (Mgr.GameMode == MenuModeSelect._MenuMode.eFreeRun)
			{
				GotoLabel(sc_line, scriptCmdData.cmd_param[0].ToString());
			}
			else
			{
				GotoLabel(sc_line, scriptCmdData.cmd_param[1].ToString());
			}

			Inq(sc_line);
			return false;
		case 105:
			// When WinTrain differs from param0, the line jumps past the next 106. When it
			// matches, the line just goes on, so the commands up to the 106 run only for that
			// winner.
			if (Mgr.WinTrain != (int)scriptCmdData.cmd_param[0])
			{
				int marker = SearchCmdNext(sc_line, 106);
				if (marker >= 0)
				{
					sc_line.PutScliptNo = marker;
					Inq(sc_line);
					return false;
				}

				return false;
			}

			Inq(sc_line);
			return false;
		// Marker for 105, passed over when reached in order.
		case 106:
			Inq(sc_line);
			return false;
		case 56:
			// Shows or hides BG by param0 > 0 and resets its alpha to 1.
			BG.gameObject.SetActive(scriptCmdData.cmd_param[0] > 0f);
			BGAlpha.Set(1f);
			BG.alpha = BGAlpha.Get();
			Inq(sc_line);
			return false;
		case 63:
			// Shows BG and fades its alpha to param0 / 255 over param1 frames with interpolation
			// type param2. UpdateScript carries the fade on, and 64 waits for it.
			BG.gameObject.SetActive(true);
			BGAlpha.Set((cInter.eInter)scriptCmdData.cmd_param[2], scriptCmdData.cmd_param[0] / 255f, scriptCmdData.cmd_param[1] / Define.FRAME_RATE);
			BG.alpha = BGAlpha.Get();
			Inq(sc_line);
			return false;
		case 64:
			if (!BGAlpha.IsStop())
			{
				return true;
			}

			Inq(sc_line);
			return false;
		case 162:
			StartScript((int)scriptCmdData.cmd_param[0]);
			Inq(sc_line);
			return false;
		case 290:
			// Waits for the script numbered param0 and moves on once that line has ended or has
			// not been started. The line is looked up once and kept in EndWaitScript. If it cannot
			// be found, the lookup and its error log repeat on each pass while the line waits.
			if (sc_line.EndWaitScript == null)
			{
				sc_line.EndWaitScript = SearchScript((int)scriptCmdData.cmd_param[0]);
			}

			if ((sc_line.EndWaitScript != null && sc_line.EndWaitScript.IsEnd) || (sc_line.EndWaitScript != null && !sc_line.EndWaitScript.IsStart))
			{
				Inq(sc_line);
				return false;
			}

			return true;
		case 187:
			EndScript((int)scriptCmdData.cmd_param[0]);
			Inq(sc_line);
			return false;
		case 109:
			// 109 records the current real time for this line, and 111 waits until param0 frames
			// have passed on that clock. GetTimeLine uses Time.realtimeSinceStartup, so game speed
			// and Time.timeScale do not slow it.
			StartTimeLine(sc_line);
			Inq(sc_line);
			return false;
		case 111:
			if (GetTimeLine(sc_line) >= scriptCmdData.cmd_param[0])
			{
				Inq(sc_line);
				return false;
			}

			return true;
		case 291:
		{
			// The three-argument Color constructor sets alpha to 1; BG's transparency stays in
			// BG.alpha.
			BG.color = new Color(scriptCmdData.cmd_param[0] / 255f, scriptCmdData.cmd_param[1] / 255f, scriptCmdData.cmd_param[2] / 255f);
			Inq(sc_line);
			return false;
		}
		// Starts the FVT on the first pass. Once it stops, the line lingers about 0.5 seconds
		// before stopping it and moving on. The linger begins while WaitTime is not positive, as
		// Inq leaves it.
		case 252:
			if (sc_line.Play_FVT < 0)
			{
				sc_line.Play_FVT = (int)scriptCmdData.cmd_param[0];
				PlayFVT(sc_line.Play_FVT, (int)scriptCmdData.cmd_param[1]);
				return true;
			}

			if (!IsStopFVT(sc_line.Play_FVT))
			{
				return true;
			}

			if (sc_line.WaitTime <= 0f)
			{
				sc_line.WaitTime = 0.5f;
				return true;
			}

			sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate / cGameMgr.Instance.GameSpeed();
			if (sc_line.WaitTime < 0f)
			{
				StopFVT(sc_line.Play_FVT, true);
				Inq(sc_line);
				return false;
			}

			return true;
		case 68:
			// Starts an FVT without waiting; 69 waits until it has stopped, and 71 and 395 stop it
			// with the flag false and true.
			PlayFVT((int)scriptCmdData.cmd_param[0]);
			Inq(sc_line);
			return false;
		case 69:
			if (!IsStopFVT((int)scriptCmdData.cmd_param[0]))
			{
				return true;
			}

			Inq(sc_line);
			return false;
		case 71:
			StopFVT((int)scriptCmdData.cmd_param[0], false);
			Inq(sc_line);
			return false;
		case 395:
			StopFVT((int)scriptCmdData.cmd_param[0], true);
			Inq(sc_line);
			return false;
		case 70:
			cGameMgr.Instance.mMsgWnd.Hide();
			Inq(sc_line);
			return false;
		case 81:
			// Logs an error and moves on without acting.
			Debug.LogError("未使用コマンド");
			Inq(sc_line);
			return false;
		case 82:
		{
			// Copies params 2 to 6 into a five-value array and applies the CPU mode in param1 to
			// each train from HumanCnt to the end of mTrainOrg. Trains before HumanCnt are left
			// unchanged.
			Define.eCPU cpu_info = (Define.eCPU)scriptCmdData.cmd_param[1];
			float[] cpu_param = new float[5];
			for (int i = 0; i < 5; i++)
			{
				cpu_param[i] = scriptCmdData.cmd_param[2 + i];
			}

			for (int train_no = Mgr.HumanCnt; train_no < Mgr.mTrainOrg.Length; train_no++)
			{
				TrainOrg trainOrg = Mgr.GetTrainOrg(train_no);
				if (trainOrg != null)
				{
					trainOrg.mBtlTrain.SetCPUMode(cpu_info, cpu_param);
				}
			}

			Inq(sc_line);
			return false;
		}
		case 495:
			if (cGameMgr.Instance.mControll != null && cGameMgr.Instance.mControll.mCPURoot != null)
			{
				cGameMgr.Instance.mControll.mCPURoot.SetSpdMax(scriptCmdData.cmd_param[0], scriptCmdData.cmd_param[1]);
			}

			Inq(sc_line);
			return false;
		case 442:
		{
			TrainOrg trainOrg = Mgr.GetTrainOrg((int)scriptCmdData.cmd_param[0]);
			if (trainOrg != null)
			{
				trainOrg.mBtlTrain.SetCpuBreake(scriptCmdData.cmd_param[1]);
			}

			Inq(sc_line);
			return false;
		}
		case 83:
			// Moves on once the CPU root's train_len drops below param0. Otherwise param2 frames
			// count down, and at zero the line jumps past the next 84 whose first parameter equals
			// param1. With no such 84, WaitTime stays at or below zero, so the next pass reloads
			// it and the countdown starts again.
			if (sc_line.WaitTime <= 0f)
			{
				sc_line.WaitTime = scriptCmdData.cmd_param[2] / Define.FRAME_RATE;
			}

			if (cGameMgr.Instance.mControll.mCPURoot != null && cGameMgr.Instance.mControll.mCPURoot.train_len < scriptCmdData.cmd_param[0])
			{
				Inq(sc_line);
				return false;
			}

			if (0f <= sc_line.WaitTime)
			{
				sc_line.WaitTime -= cGameMgr.Instance.MgrUpdate;
				if (sc_line.WaitTime <= 0f)
				{
					float[] p = new float[1] { scriptCmdData.cmd_param[1] };
					int marker = SearchCmdNext(sc_line, 84, p);
					if (marker >= 0)
					{
						sc_line.PutScliptNo = marker;
						Inq(sc_line);
						return false;
					}
				}
			}

			return true;
		// Marker for 83's timeout, passed over when reached in order.
		case 84:
			Inq(sc_line);
			return false;
		}

		// Reached only by breaking out of the switch, as 57 does, and holds the line for this
		// frame.
		return true;
	}

	/// <summary>
	/// Returns the event_no of the first LoadComicList entry with this event_type, or -1 after
	/// logging an error.
	/// </summary>
	public int SearchScriptType(int script_type)
	{
		for (int i = 0; i < ParentMgr.LoadComicList.Count; i++)
		{
			if (ParentMgr.LoadComicList[i].event_type == script_type)
			{
				return ParentMgr.LoadComicList[i].event_no;
			}
		}

		Debug.LogError("SearchScriptType!! " + script_type);
		return -1;
	}

	/// <summary>
	/// Returns the first line in ComicList with this ScriptNo, or logs and returns null.
	/// StartScript, EndScript and commands 290, 473, 458 and 440 handle that null.
	/// </summary>
	public ScriptLine SearchScript(int script_no)
	{
		for (int i = 0; i < ParentMgr.ComicList.Count; i++)
		{
			if (ParentMgr.ComicList[i].sc.ScriptNo == script_no)
			{
				return ParentMgr.ComicList[i];
			}
		}

		Debug.LogError("SearchScript!! " + script_no);
		return null;
	}

	public void StartScript(int script_no)
	{
		ScriptLine scriptLine = SearchScript(script_no);
		if (scriptLine != null)
		{
			scriptLine.StartScript();
		}
	}

	public void EndScript(int script_no)
	{
		ScriptLine scriptLine = SearchScript(script_no);
		if (scriptLine != null)
		{
			scriptLine.End();
		}
	}

	/// <summary>
	/// Searches forward only, from the current command, for a 193 label with this text. It sets the
	/// position on the label, so the caller's Inq goes on with the command after it. With no match,
	/// the position stays where it was.
	/// </summary>
	private void GotoLabel(ScriptLine sc_line, string label)
	{
		for (int i = sc_line.PutScliptNo; i < sc_line.sc.ScriptCmdList.Length; i++)
		{
			if (sc_line.sc.ScriptCmdList[i].cmd == 193 && sc_line.sc.ScriptCmdList[i].pStr[0] == label)
			{
				sc_line.PutScliptNo = i;
				break;
			}
		}
	}

	/// <summary>
	/// Scans forward from the current command, itself included, for a command with this number
	/// whose leading parameters equal p; a null p matches on the number alone. For example, with
	/// cmd 142 and p {3}, a 142 whose first parameter is 2 is passed and one whose first parameter
	/// is 3 is returned. Returns -1 when none lies ahead.
	/// </summary>
	private int SearchCmdNext(ScriptLine sc_line, int cmd, float[] p = null)
	{
		for (int i = sc_line.PutScliptNo; i < sc_line.sc.ScriptCmdList.Length; i++)
		{
			if (sc_line.sc.ScriptCmdList[i].cmd != cmd)
			{
				continue;
			}

			if (p == null)
			{
				return i;
			}

			bool match = true;
			for (int j = 0; j < p.Length; j++)
			{
				if (sc_line.sc.ScriptCmdList[i].cmd_param[j] != p[j])
				{
					match = false;
					break;
				}
			}

			if (match)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// A non-negative ScCamTrain lets that train draw through the camera; otherwise mScriptCam
	/// does.
	/// </summary>
	public void UpdateCam(Camera cam)
	{
		if (ScCamTrain >= 0)
		{
			Mgr.mTrainOrg[ScCamTrain].UpdateTrainCam(cam);
		}
		else
		{
			mScriptCam.UpdateCam(cam);
		}
	}

	private void StartTimeLine(ScriptLine sc_line)
	{
		sc_line.mTimeLine = Time.realtimeSinceStartup;
	}

	private float GetTimeLine(ScriptLine sc_line)
	{
		return (Time.realtimeSinceStartup - sc_line.mTimeLine) * Define.FRAME_RATE;
	}

	private void PlayFVT(int fvt_no, int prev = -1)
	{
		cGameMgr.Instance.FVTMgr.StartFVT(fvt_no, prev);
	}

	private void StopFVT(int fvt_no, bool flg)
	{
		cGameMgr.Instance.FVTMgr.StopFVT(fvt_no, flg);
	}

	private bool IsStopFVT(int fvt_no)
	{
		return cGameMgr.Instance.FVTMgr.IsStop(fvt_no);
	}

	/// <summary>
	/// is_out_cam is set before UpdateBlindAtk, so the light level switches with the view: outside
	/// views get full light, and the in-cab view goes back to BlindAtkPer.
	/// </summary>
	private void InCam()
	{
		is_out_cam = false;
		UpdateBlindAtk();
		Mgr.InCam();
	}

	private void OutCam()
	{
		is_out_cam = true;
		UpdateBlindAtk();
		Mgr.OutCam();
	}

	/// <summary>
	/// Maps the light level linearly onto the render settings. At 1, ambient and reflection are 1,
	/// with bloom threshold 0.40, intensity 0.75 and blur size 0.25. At 0, ambient and reflection
	/// are 0, with threshold 0.02, intensity 1.2 and blur size 1.
	/// </summary>
	private void UpdateBlindAtk()
	{
		if (!is_out_cam)
		{
			blind_per = BlindAtkPer.Get();
		}
		else
		{
			blind_per = 1f;
		}

		RenderSettings.ambientIntensity = blind_per;
		RenderSettings.reflectionIntensity = blind_per;
		cGameMgr.Instance.mSceneMgr.mLightCamera.bloom.threshold = 0.02f + blind_per * 0.38f;
		cGameMgr.Instance.mSceneMgr.mLightCamera.bloom.intensity = 1.2f - blind_per * 0.45f;
		cGameMgr.Instance.mSceneMgr.mLightCamera.bloom.blurSize = 1f - blind_per * 0.75f;
	}

	private void UpdateAMBBox()
	{
		// The colour is written to the sky black box's material through the shader property
		// Define.Shader_Color.
		AMB_BOX_Color.a = AMBBlackBoxAlpha.Get();
		cGameMgr.Instance.mSceneMgr.mSkyObjectCam.SkyBlackBox.material.SetColor(Define.Shader_Color, AMB_BOX_Color);
	}

	/// <summary>
	/// Starts a one-second fade out through Mgr and yields each frame until the fade alpha stops,
	/// then logs.
	/// </summary>
	private IEnumerator ChangeScene()
	{
		Mgr.FadeOut(1f);
		while (!Mgr.mFade.FadeAlpha.IsStop())
		{
			yield return null;
		}

		Debug.LogError("ChangeScene");
	}
}
