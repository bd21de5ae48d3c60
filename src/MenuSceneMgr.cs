/*
 * Sets up the menu scene and routes its input. Start wires the buttons and starts _Create. _Create
 * waits for the manager to finish initialising, moves the main camera under CamTree, gives LEDCam
 * a 256×512 render target, builds the icons, registers flash objects, feeds the spectrum from BGM
 * player 0, and fades in while advancing the loading bar. Input is ignored once IsEnd is set.
 * Otherwise it goes to the innermost open panel, checked in the order train select, book select,
 * mode menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuSceneMgr : ClassBase
{

	public GameObject CamTree;
	public UIPanel mUIPanel;

	public TrainSelect mTrainSelect;

	public RenderTexture LEDTex;

	public MenuModeSelect mMenuMode;
	public BookSelect mBookSelect;
	public MenuLED mLED;
	public Camera LEDCam;

	public FlashObject[] FlashList;

	public bool IsEnd;

	public UI_Button LeftBtn;
	public UI_Button RightBtn;
	public UI_Button DragBtn;

	public SimpleSpectrum mSimpleSpectrum;

	private BGM MenuBGM;
	public string menu_bgm_name = "memories";

	void Start ()
	{
		LeftBtn.PressEvent += OnLeftBtn;
		RightBtn.PressEvent += OnRightBtn;
		DragBtn.DragEvent += OnCenterDrag;
		DragBtn.ClickEvent += OnCenterPress;

        StartCoroutine(_Create());
    }


    public void Remove()
    {
    }

	IEnumerator _Create()
	{
		if (Mgr == null)
			yield return null;

		while (Mgr.IsInit == false)
			yield return null;

		Mgr.mComicMgr.HideBG();
		Mgr.CreateKeyConfig();

		float start = Time.realtimeSinceStartup;

		Mgr.mLoadingBar.Set(0.1f, 0.1f);

		LoadStartBGM(menu_bgm_name);

		// Like the checks that follow, this yields a frame only after 16 ms of work since the last
		// yield.
		if ((Time.realtimeSinceStartup - start) >= 0.016f)
		{
			yield return null;
			start = Time.realtimeSinceStartup;
		}

		Mgr.mMenuSceneMgr = this;
		mMenuMode.SetGameMgr(Mgr);
		mTrainSelect.SetGameMgr(Mgr);
		mBookSelect.SetGameMgr(Mgr);

		//カメラ設置
		Mgr.mSceneMgr.mMainCamera.transform.parent = CamTree.transform;
		Mgr.mSceneMgr.mMainCamera.transform.localPosition = Vector3.zero;
		Mgr.mSceneMgr.mMainCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);

		Mgr.mLoadingBar.Set(0.2f, 0.1f);

		LEDTex = new RenderTexture(256, 512, 0, RenderTextureFormat.ARGB32);
		if ((Time.realtimeSinceStartup - start) >= 0.016f)
		{
			yield return null;
			start = Time.realtimeSinceStartup;
		}

		LEDTex.Create();

		if ((Time.realtimeSinceStartup - start) >= 0.016f)
		{
			yield return null;
			start = Time.realtimeSinceStartup;
		}

		LEDCam.SetTargetBuffers(LEDTex.colorBuffer, LEDTex.depthBuffer);

		//アイコン作る
		yield return StartCoroutine(mMenuMode.CreateIcon());
		mMenuMode.mMode = 0;

		Mgr.mLoadingBar.Set(0.3f, 0.1f);

		yield return StartCoroutine(mBookSelect.CreateIcon(6));
		yield return StartCoroutine(mTrainSelect.CreateTrainSelect());

		Mgr.mLoadingBar.Set(0.4f, 0.1f);

		//flash
		for (int i = 0; i < FlashList.Length; ++i)
		{
			Mgr.AddFlashObject(FlashList[i]);
			Mgr.AddFlashCanvas(FlashList[i]);
		}
        for (int i = 0; i < mTrainSelect.train_flash.Count; ++i)
        {
            Mgr.AddFlashObject(mTrainSelect.train_flash[i]);
            Mgr.AddFlashCanvas(mTrainSelect.train_flash[i]);
        }


		//オーディオソース
		mSimpleSpectrum.audioSource = Mgr.SoundMgr.BGM_Player[0].Loop_Player;


		mSimpleSpectrum.RebuildSpectrum();

		InitLEDMsg();

        Mgr.mLoadingBar.Set(1.0f, 0.1f);
        Mgr.mLoadingBar.SetSub(1.0f, 0.1f);
		yield return null;

        FadeIn(1.0f, false);

		Mgr.mLoadingBar.Hide();

        Mgr.mFade.HideLoading();
    }

	public override void LoadEndBGM(string bgm_name, BGM bgm)
	{
		// Unsubscribes itself, so it handles one load only; if the name differs, the MenuBGM
		// stored earlier is played.
		Mgr.LoadBGMComp -= LoadEndBGM;
		if (bgm_name == menu_bgm_name)
		{
			MenuBGM = bgm;
		}

		Mgr.SoundMgr.PlayBGM(0, MenuBGM);
	}

    /// <summary>
    /// Modes 0 and 5 set IsEnd, which locks the menu: 0 starts the eTQ300 battle, and 5 fades out
    /// and quits after 1.5 s. Modes 1 and 2 open book selection with an LED prompt, 3 only plays
    /// the cancel sound, 4 opens key config and returns through CloseKeyConfig, and any other value
    /// does nothing.
    /// </summary>
    public void SelectMode(int mode)
	{
		if (IsEnd) return;

		if (mode == 0)
		{
			Mgr.PlayEnterSE();
            IsEnd = true;
            cGameMgr.Instance.SetStory(Define.eStory.eTQ300);
            Mgr.ToBtl();
		}
		else if (mode == 1)
		{
			mLED.ChangeText(1, "路線を選んでください");
			mBookSelect.ShowBook();
		}
		else if (mode == 2)
		{
			mLED.ChangeText(2, "路線を選んでください");
			mBookSelect.ShowBook();
		}
		else if (mode == 3)
		{
			Mgr.PlayCanselSE();
		}
		else if (mode == 4)
		{
			Mgr.PlayEnterSE();
			cGameMgr.Instance.mKeyConfigUI.OpenWnd(CloseKeyConfig);
		}
		else if (mode == 5)
		{
			Mgr.PlayEnterSE();
			IsEnd = true;
			FadeOut(1.0f);
			Mgr.AppEnd(1.5f);
		}
	}

	public void PrevMode(int mode)
	{
		if (IsEnd) return;

		InitLEDMsg();

		mMenuMode.PrevMode();
	}

	void InitLEDMsg()
	{
		mLED.ChangeText(0, "vs東急３００系のバトルが楽しめます");
		mLED.ChangeText(1, "二人でバトルが楽しめます（未実装）");
		mLED.ChangeText(2, "走りこみができます（未実装）");
		mLED.ChangeText(3, "車輌が閲覧できます（未実装）");
		mLED.ChangeText(4, "キーコンフィグが出来ます");
	}


	#region NeedNGUI

	public void toTrainSelect(Define.eStory select_story)
	{
		mTrainSelect.Show1P(0);
		mTrainSelect.Show2P(1);

        mTrainSelect.Show();
	}


	public void toStory(Define.eStory select_story)
	{
		StartCoroutine(_toStory(select_story));
    }
	
	IEnumerator _toStory(Define.eStory select_story)
	{
		// Waits 0.5 s, starts a 1 s fade, then waits 1.02 s, just past the fade. The stage is set
		// to "tq300"/"stagedata" for every story.
		yield return new WaitForSeconds(0.5f);
        Mgr.FadeOut(1.0f);
        Mgr.mFade.ShowLoading();

        yield return new WaitForSeconds(1.02f);

        if (select_story == Define.eStory.eTQ300)
        {
            Mgr.LoadStage_AssetName = "tq300";
            Mgr.LoadStage_Name = "stagedata";
        }

        Mgr.LoadStage_AssetName = "tq300";
        Mgr.LoadStage_Name = "stagedata";
		Mgr.toStory(select_story);
	}
	#endregion

	#region event

	private void OnLeftBtn(int btn_no, bool press)
	{
		if (IsEnd)
			return;

		// Acts on release only. Left goes to book selection when it is open, otherwise to the mode
		// menu; OnRightBtn follows the same pattern.
		if (press == false)
		{
			if (mBookSelect.IsActive)
				mBookSelect.OnLeft();
			else
				mMenuMode.OnLeft();
		}
	}

	private void OnRightBtn(int btn_no, bool press)
	{
		if (IsEnd)
			return;

		if (press == false)
		{
			if (mBookSelect.IsActive)
				mBookSelect.OnRight();
			else
				mMenuMode.OnRight();
		}
	}
	

	private void OnCenterDrag(int btn_no, Vector2 delta)
	{
		if (IsEnd)
			return;

		// Horizontal drags win: beyond 80 units in x, the drag moves right or left, so (100, 120)
		// moves right. Only when x stays within ±80 does a vertical drag past 80, in either
		// direction, close the innermost panel. Smaller drags do nothing.
		if (delta.x > 80)
		{
			if (mBookSelect.IsActive)
				mBookSelect.OnRight();
			else
				mMenuMode.OnRight();
		}
		else if (delta.x < -80)
		{
			if (mBookSelect.IsActive)
				mBookSelect.OnLeft();
			else
				mMenuMode.OnLeft();

		}
		else if (delta.y > 80 || delta.y < -80)
		{
			if (mTrainSelect.IsActive)
			{
				mTrainSelect.OnReturn();
				mBookSelect.PrevMode();
			}
			else if (mBookSelect.IsActive)
			{
				mBookSelect.OnReturn();
				mMenuMode.PrevMode();
			}
			else
			{
				mMenuMode.OnReturn();
			}
		}
       
     
	}

	private void OnCenterPress(int btn_no)
	{
		if (IsEnd)
			return;

		//トレーニング選択
		if (mTrainSelect.IsActive)
		{
			// With train select open, a press starts the story chosen in book selection.
			Mgr.PlayEnterSE();
			toStory(mBookSelect.SelectStory);

		}
		//書籍選択
		else if(mBookSelect.IsActive)
		{
			mBookSelect.OnEner();
		}
		//メニュー選択
		else
		{
			mMenuMode.OnEnter();
		}
    }

	public void CloseKeyConfig()
	{
		mMenuMode.PrevMode();
	}

	#endregion

}
