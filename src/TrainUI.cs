/*
 * Drives a train HUD made of a speed meter, notch and brake fill gauges, the Maskon image offset,
 * per-car icons and a fading panel. Create resets the cInter animators and prepares the sound
 * object. SetTrain then binds one TrainOrg and builds the notch table, icons and meter style from
 * it. UI_Update runs once per frame with t: it steps any running animators, eases the train's
 * speed into km, and compares the train's Notch and Break with mNotchPower and mBreakePower,
 * starting a new animation with a length of 0.3 when they differ. ShowUI and HideUI retarget the
 * panel alpha animator.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainUI : ClassBase
{

	public UIPanel						mPanel;
	public UI2DSprite					NotchImage;
	public UI2DSprite					BreakeImage;
	public UI2DSprite					NotchFrameImage;
	public UI2DSprite					MaskonImage;
	public int							mNotchPower;
	public int							mBreakePower;
	public GameObject					AnarogMeter;
	public GameObject					MeterObject;
	public GameObject					DigitalMeter;
	public UI2DSprite					DigtalMeterImage;
	public UILabel						DigitalSpeed;
	public GameObject					HurikoTree;
	public UI2DSprite					HurikoTrain;
	public GameObject					TrainIconTree;
	public Sprite[]						Res_TrainIconImg;
	public Sprite[]						Res_NotchFrame;
	public float[]						Notch_PerList;
	public float[]						Breake_PerList;
	public List<TrainIcon>				TrainIconList = new List<TrainIcon>();

	public bool							DebugCreateNotchFlg;
	public int							DebugCreateNotch = 4;
	public int							DebugToNotch;
	public int							DebugToBreake;
	public bool							DebugChangeNotch;
	


	/// <summary>
	/// Each cInter holds a value: Set gives it a target and a length, UI_Update steps it with
	/// UpDate until IsStop, and Get feeds the matching image.
	/// </summary>
	private cInter						NotchPer = new cInter();
	private cInter						BreakePer = new cInter();
	private cInter						MaskonPos = new cInter();
	public TrainOrg						mTrain;
	public float						OldSpeed;
	public float						km;
	public cLineWorkParticle			mLineWork;
	public TrainSound					mTrainSound;	
	public Transform					UpTree;
	public Transform					BtmTree;
	public TrainIcon					mTrainIconPrefab;

	/// <summary>
	/// Drives mPanel.alpha; Create sets it to 1 so the panel starts visible.
	/// </summary>
	private cInter						PosPer = new cInter();
	private Vector3						v = Vector3.zero;




	/// <summary>
	/// Must run before SetTrain, which hands mTrainSound to the train. Falls back to the cGameMgr
	/// singleton when no manager is set, and writes each animator's starting value to its image.
	/// </summary>
	public void Create()
	{
		if (Mgr == null)
		{
			Mgr = cGameMgr.Instance;
		}

		NotchPer.Set();
		BreakePer.Set();
		MaskonPos.Set();
		PosPer.Set(1.0f);
		UpdateNotchImg();
		UpdateBreakeImg();
		UpdateMaskonImg();
		UpdateUIPos();


		// The sound object is built from a prefab only when none was assigned, and is parented
		// here so it follows this object.
		if (mTrainSound == null)
		{
			GameObject s = Mgr.CreateObject("Prefab/TrainSound");
			if (s != null)
			{
				mTrainSound = s.GetComponent<TrainSound>();
				s.transform.parent = this.transform;
			}
		}
		if (mTrainSound != null)
		{
			mTrainSound.SetGameMgr(this.Mgr);
			mTrainSound.mTrainUI = this;
			mTrainSound.LoadSound();
		}
	}

	/// <summary>
	/// Binds the train once; a second call logs an error and keeps the first train.
	/// </summary>
	public void SetTrain(TrainOrg t)
	{
		if (mTrain != null)
		{
			Debug.LogError("SetTrain!!");
			return;
		}
		mTrain = t;

		if (mTrain != null)
		{
			mTrain.mTrainSound = mTrainSound;
		}
		
		// Notch_Cnt picks the notch fill table and frame sprite; counts other than 4, 5 or 12
		// leave every notch entry at 0.
		SetNotch(t.mBtlTrain.OrgInfo.Notch_Cnt);
		CreateTrainIcon();

		// The Huriko group is hidden first and shown only for the three listed Org values, each
		// with its own sprite from train_ui.
		HurikoTree.SetActive(false);
		if (mTrain.mBtlTrain.OrgInfo.Org == Define.eOrg.JR2000)
		{
			HurikoTree.SetActive(true);
			HurikoTrain.sprite2D = Mgr.Loader.LoadSprite("train_ui", "jr_2000", FilterMode.Bilinear);
		}
		else if (mTrain.mBtlTrain.OrgInfo.Org == Define.eOrg.Mu2000)
		{
			HurikoTree.SetActive(true);
			HurikoTrain.sprite2D = Mgr.Loader.LoadSprite("train_ui", "mu_2000", FilterMode.Bilinear);
		}
		else if (mTrain.mBtlTrain.OrgInfo.Org == Define.eOrg.H2300)
		{
			HurikoTree.SetActive(true);
			HurikoTrain.sprite2D = Mgr.Loader.LoadSprite("train_ui", "hq_2300", FilterMode.Bilinear);
		}

		// Only H7001 uses the digital meter; SetMeter reads which meter object is active to decide
		// what to draw.
		if (mTrain.mBtlTrain.OrgInfo.Org == Define.eOrg.H7001)
		{
			AnarogMeter.SetActive(false);
			DigitalMeter.SetActive(true);
		}
		else
		{
			AnarogMeter.SetActive(true);
			DigitalMeter.SetActive(false);
		}
	}

	public void UpdateSound(float update_speed)
	{
		if (mTrainSound != null)
		{
			mTrainSound.UpdateSound(update_speed, this.mTrain);
		}
	}
	public void UpdateSpeed()
	{
		if (mTrain == null)
		{
			SetMeter();
			return;
		}


		// Eases OldSpeed a tenth of the way to the train's speed per call: from 10 toward 20 it
		// becomes 11, then 11.9. km is that times FRAME_RATE over 1.11, floored at 0.
		OldSpeed -= (OldSpeed - mTrain.GetSpeed()) * 0.1f;
		km = (OldSpeed * Define.FRAME_RATE) / 1.11f;
		if (km < 0) km = 0;

		SetMeter();

		SetLineWork();
	}
	void SetMeter()
	{
		if (AnarogMeter.activeSelf)
		{
			// The needle turns 1.81 degrees toward negative Z per unit of km: km 100 gives -181.
			MeterObject.transform.localRotation = Quaternion.Euler(0, 0, -(km * 1.81f));
		}
		else if (DigitalMeter.activeSelf)
		{
			// The fill steps every 2 units of km: km 100 gives 0.0105 + 50 * 0.01108 = 0.5645, and
			// the label shows the truncated integer.
			DigtalMeterImage.fillAmount = 0.0105f + ((int)(km / 2) * 0.01108f);
			DigitalSpeed.text = ((int)km).ToString("D");
		}
	}
	void SetLineWork()
	{
		if (mLineWork != null)
		{
			// Per is 0 at km 80 and 1 at km 150; it goes below 0 and above 1 outside that range,
			// since no clamp is applied here.
			mLineWork.Per = (km - 80) / 70;
		}
	}

	/// <summary>
	/// Starts a notch animation only when the train's Notch differs from the shown mNotchPower, so
	/// a steady notch does no work per frame.
	/// </summary>
	void UpdateNotch()
	{
		if (mTrain == null) return;

		if (mTrain.mBtlTrain.Notch == this.mNotchPower)
		{
			return;
		}

		this.ToNotch(mTrain.mBtlTrain.Notch);
	}
	/// <summary>
	/// Same rule for Break; ToBreake reads Breake_PerList, which this class does not fill, so it
	/// must be set beforehand.
	/// </summary>
	void UpdateBreake()
	{
		if (mTrain == null) return;

		if (mTrain.mBtlTrain.Break == this.mBreakePower)
		{
			return;
		}

		this.ToBreake(mTrain.mBtlTrain.Break);
	}
	void UpdateTrainIcon()
	{
		if (mTrain == null) return;
		// Indexes TrainIconList by BodyList, so CreateTrainIcon must have made at least
		// BodyList.Length icons (it makes OrgCnt).
		for (int i=0; i<mTrain.BodyList.Length; i++)
		{
			TrainIconList[i].UpdateIcon();
		}
	}

	void UpdateUIPos()
	{
		this.mPanel.alpha = PosPer.Get();
	}

	public void ShowUI(float t)
	{
		PosPer.Set(cInter.eInter.eSub, 1, t);
		UpdateUIPos();
	}
	public void HideUI(float t)
	{
		PosPer.Set(cInter.eInter.eSub, 0, t);
		UpdateUIPos();
	}

	void CreateTrainIcon()
	{
		// The template is made once and kept inactive; only its clones are shown.
		if (mTrainIconPrefab == null)
		{
			mTrainIconPrefab = Mgr.CreateObject("Prefab/TrainIcon", this.transform).GetComponent<TrainIcon>();
			mTrainIconPrefab.gameObject.SetActive(false);
		}

		for (int i=0; i<this.mTrain.mBtlTrain.OrgInfo.OrgCnt; i++)
		{
			TrainIconList.Add(GameObject.Instantiate(mTrainIconPrefab));
		}

		for (int i = 0; i < TrainIconList.Count; i++)
		{
			TrainIconList[i].transform.parent = TrainIconTree.transform;
			TrainIconList[i].transform.localScale = Vector3.one;
			// Icons run right to left 70 apart: with 4 cars icon 0 sits at x 210 and icon 3 at 0.
			// Res_TrainIconImg and BodyList need an entry per icon.
			TrainIconList[i].transform.localPosition = new Vector3((TrainIconList.Count - 1 - i) * 70.0f, 0, 0);

			TrainIconList[i].gameObject.SetActive(true);
			TrainIconList[i].Icon.sprite2D = Res_TrainIconImg[i];
			TrainIconList[i].Mask.sprite2D = Res_TrainIconImg[i];
			TrainIconList[i].Body			= this.mTrain.BodyList[i];
		}
	}


	public void SetNotch(int notch)
	{
		// One entry per notch plus index 0 for the released position; a new float array starts at
		// 0, so unmatched counts give an all-zero table.
		Notch_PerList = new float[notch + 1];

		switch (notch)
		{
			case 4:
				NotchFrameImage.sprite2D = Res_NotchFrame[0];

				Notch_PerList[0] = 0f;
				Notch_PerList[1] = 0.224f;
				Notch_PerList[2] = 0.47f;
				Notch_PerList[3] = 0.71f;
				Notch_PerList[4] = 1f;
				break;

			case 5:
				NotchFrameImage.sprite2D = Res_NotchFrame[1];
				Notch_PerList[0] = 0.0f;
				Notch_PerList[1] = 0.174f;
				Notch_PerList[2] = 0.347f;
				Notch_PerList[3] = 0.53f;
				Notch_PerList[4] = 0.713f;
				Notch_PerList[5] = 1.0f;
				break;

			case 12:
				NotchFrameImage.sprite2D = Res_NotchFrame[2];
				Notch_PerList[0] = 0.0f;
				Notch_PerList[1] = 0.072f;
				Notch_PerList[2] = 0.15f;
				Notch_PerList[3] = 0.232f;
				Notch_PerList[4] = 0.314f;
				Notch_PerList[5] = 0.396f;
				Notch_PerList[6] = 0.477f;
				Notch_PerList[7] = 0.56f;
				Notch_PerList[8] = 0.642f;
				Notch_PerList[9] = 0.725f;
				Notch_PerList[10] = 0.825f;
				Notch_PerList[11] = 0.93f;
				Notch_PerList[12] = 1f;
				break;

			default:
				Debug.LogError("SetNotch Err!! " + notch);
				break;
		}
	}

	/// <summary>
	/// Animators step first, then speed, then notch and brake changes are detected, so a change
	/// found here is first stepped on the next call.
	/// </summary>
	public void UI_Update(float t)
	{
		if (!NotchPer.IsStop())
		{
			NotchPer.UpDate(t);
			UpdateNotchImg();
		}
		if (!BreakePer.IsStop())
		{
			BreakePer.UpDate(t);
			UpdateBreakeImg();
		}
		if (!MaskonPos.IsStop())
		{
			MaskonPos.UpDate(t);
			UpdateMaskonImg();
		}
		UpdateSpeed();
		UpdateNotch();
		UpdateBreake();
		UpdateTrainIcon();
		UIPosUpdate(t);
	}
	/// <summary>
	/// Public so the fade can be advanced without the rest of UI_Update.
	/// </summary>
	public void UIPosUpdate(float t)
	{
		if (!PosPer.IsStop())
		{
			PosPer.UpDate(t);
			UpdateUIPos();
		}
	}





	void UpdateNotchImg()
	{
		NotchImage.fillAmount = NotchPer.Get();
	}
	void UpdateBreakeImg()
	{
		BreakeImage.fillAmount = BreakePer.Get();
	}
	void UpdateMaskonImg()
	{
		MaskonImage.transform.localPosition = new Vector3(0, MaskonPos.Get(), 0);
	}

	public void ToNotch(int n)
	{
		// An out-of-range notch falls back to 0. With Notch_Cnt 4, ToNotch(2) targets a fill of
		// 0.47.
		if (n < 0 || n >= Notch_PerList.Length)
		{
			mNotchPower = 0;
		}
		else
		{
			mNotchPower = n;
		}

		NotchPer.Set(cInter.eInter.eSub, Notch_PerList[mNotchPower], 0.3f);

		ToMaskon();
	}

	public void ToBreake(int b)
	{
		if (b < 0 || b >= Breake_PerList.Length)
		{
			mBreakePower = 0;
		}
		else
		{
			mBreakePower = b;
		}

		BreakePer.Set(cInter.eInter.eSub, Breake_PerList[mBreakePower], 0.3f);

		ToMaskon();
	}

	// マスコン用の処理
	public void ToMaskon()
	{
		// Moves the image 31 on Y per step: notch 3 gives -93, brake 2 gives 62, and both together
		// give -31.
		MaskonPos.Set(cInter.eInter.eSub, mNotchPower * -31 + mBreakePower * 31, 0.3f);
	}
}
