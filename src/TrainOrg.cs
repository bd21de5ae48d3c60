/*
 * Runs one train made of TrainBody cars that share a single BtlTrain state. Init links each car to
 * the one before it, and InitPos places them on the rails from the lead car backwards. Every
 * frame, StartUpdate does the work in a fixed order: UpdateInit rebuilds the per-frame flags,
 * drift and timers and copies the org flags onto each car. Each car is then advanced by the shared
 * speed product, and LateUpdateProc runs afterwards. The throttle, brake and CPU methods change
 * speed only through mBtlTrain's SumAdd and SetAdd. ChkLeft_Rail and ChkRight_Rail pick a track
 * and pass lane changes on to neighbouring cars through SetTrainDrift.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Init must run before anything that uses Mgr, because Init is where SetGameMgr is called.
/// </summary>
public class TrainOrg : ClassBase {
	/// <summary>
	/// StartUpdate and LateUpdateProc do nothing until some other caller sets this to true; Awake
	/// clears it.
	/// </summary>
	public bool IsCreateComp = false;

	public BtlTrain		mBtlTrain;
	public TrainSound mTrainSound;

	public int TrainNo = 0;

	/// <summary>
	/// When true, InitPos also runs BlockCheck and resets the light camera's flash wait.
	/// </summary>
	public bool IsBlockCheker = false;

	/// <summary>
	/// Index 0 is treated as the lead car: it supplies the speed, camera anchors, drift checks and
	/// the SpeedAdd/Breake guard flags, and many methods read it directly instead of going through
	/// GetTopBody.
	/// </summary>
	public TrainBody[]	BodyList;

	/// <summary>
	/// Starting rail and position along it, read only by InitPos to place car 0.
	/// </summary>
	public RailLine		SetTopRail;
	public float		SetRailPos = 0;

	/// <summary>
	/// Either 1 or -1. InitPos multiplies the spacing between cars by this value, so it decides
	/// which side of the lead car the following cars are placed on.
	/// </summary>
	public int			Dir = 1;

	public TrainCamPos	mTrainCamPos;

	/// <summary>
	/// Inspector button that calls _setdir to flip the direction.
	/// </summary>
	[Button("_setdir", "反転")]
	public int _dir;



	/// <summary>
	/// Indices of the lead and last car and of the front and rear track. The top values stay 0 in
	/// this class; Awake sets the bottom values to the last index.
	/// </summary>
	int m_TopTrain = 0;
	int m_BtmTrain = 0;
	int m_TopTrack = 0;
	int m_BtmTrack = 1;

	/// <summary>
	/// Index of the last car in the unbroken run of moving cars counted from the front;
	/// ChkLastTrainNo rebuilds it every frame.
	/// </summary>
	int mLastTrain;

	/// <summary>
	/// After Init this holds the average car length, not the total.
	/// </summary>
	public float	mOneOrgLength = 20f;

	/// <summary>
	/// Four-step camera shake curve. Awake builds it and leaves it finished; Set_Sheake rebuilds it
	/// and starts it again.
	/// </summary>
	cListInter CamShake = new cListInter();

	/// <summary>
	/// Set by SpeedAdd under AT/CPU control and compared with the notch tlk table to move the notch
	/// up or down.
	/// </summary>
	public float	Tlk = 0;

	/// <summary>
	/// Both are written by SpeedAdd. NotchPer keeps its last value when the speed is at or above
	/// NotchMaxSpeed, and Speed reuses it to scale the out-run penalties.
	/// </summary>
	public float	NotchMaxSpeed = 0;
	public float 	NotchPer = 0;
	/// <summary>
	/// Speed before the out-run penalties of the current call; used to stop the penalties from
	/// pushing the speed below OutRun_Speed in one step.
	/// </summary>
	float OldAdd = 0;

	/// <summary>
	/// Dosan windows. Dosan_R and Dosan_L set them to 180, and UpdateInit counts them down. While
	/// either one is above zero, the lead car entering a DOSAN_AREA triggers Dosan_Jump.
	/// </summary>
	float m_Dosan_R_Frame = 0;
	float m_Dosan_L_Frame = 0;

	/// <summary>
	/// Two flag words copied from every car after it updates, so after the loop they hold the flags
	/// of the last active car.
	/// </summary>
	cBit32Array	m_OldTrainBtlFlg = new cBit32Array(2);

	/// <summary>
	/// When set and its BtlTrain is not flagged eNoUpdate, both drift multipliers are read from
	/// this org instead of this one.
	/// </summary>
	public TrainOrg	PlayerOrg = null;

	/// <summary>
	/// Drift build-up time. UpdateInit raises it on steep joints and lowers it otherwise; SetDrift
	/// and SetDrift2 turn it into interpolation lengths.
	/// </summary>
	float m_DriftAddFrame = 0;
	public cInter m_DriftAddPer = new cInter();

	/// <summary>
	/// Countdowns that re-arm the front and rear suspension dip every 0.3 time units; the cInter
	/// fields hold the dip offset.
	/// </summary>
	public float FrontSuspentionTime = 0;
	public float BackSuspentionTime = 0;
	public cInter FTrack_Suspention = new cInter();
	public cInter BTrack_Suspention = new cInter();

	/// <summary>
	/// Counted down in StartUpdate and not read in this class.
	/// </summary>
	public float RainHitSoundTime = 0;

	/// <summary>
	/// Divisors eased toward the distance band chosen by CPUSpeedAdd and CPUBreake; UpdateInit
	/// advances them each frame.
	/// </summary>
	cInter	CPUAddPer = new cInter();
	cInter	CPUBreakePer = new cInter();

	/// <summary>
	/// Flipped by _ChangeBlind. True means the cars are on the BlindScene layer with their lights
	/// faded out.
	/// </summary>
	public bool IsBlind = false;

#region Propery

	public int GetTopBody() {
		return m_TopTrain;
	}

	private int GetBtmTrain() {
		return m_BtmTrain;
	}

	private int GetTopTrack() {
		return m_TopTrack;
	}

	private int GetBtmTrack() {
		return m_BtmTrack;
	}

	int GetVisibleLastTrainNo() {
		return mLastTrain;
	}

#endregion

#region Get_Status

	/// <summary>
	/// Uses m_TopTrain, which stays 0 here, so this returns BodyList[0].
	/// </summary>
	public TrainBody	GetTopTrainBody() {
		return BodyList[GetTopBody()];
	}

	/// <summary>
	/// Cached speed product. It is refreshed only by UpdateNowSpeed, so methods that call GetSpeed
	/// after SumAdd without refreshing it still see the value from before the change.
	/// </summary>
	float	now_speed = 0;

	/// <summary>
	/// Average car length times the number of moving cars. For example, cars of 20, 20 and 23
	/// average 21; with mLastTrain 1 the result is 21 × 2 = 42.
	/// </summary>
	public float	GetOrgLength() {
		return mOneOrgLength * (mLastTrain + 1);
	}
#endregion

#region Huriko
	/// <summary>
	/// The lead car receives the value first; the other cars are then given the lead car's front
	/// wheel rail position so they can swing relative to it.
	/// </summary>
	public void SetHuriko(int huriko) {
		GetTopTrainBody().SetHuriko(huriko);

		SetHurikoAll(huriko);
	}

	private void SetHurikoAll(int huriko) {
		// The loop starts at 1 because it assumes the lead car is index 0.
		RailPos rp = GetTopTrainBody().pTrack(0).FrontWheel.GetRailPos(0);
		for(int i=1; i < BodyList.Length; i++) {
			BodyList[i].SetHurikoRail(huriko, rp.r, rp.p);
		}
	}
#endregion

    #region Init Funcs
	/// <summary>
	/// Any Dir that is zero or negative becomes 1; a positive Dir becomes -1.
	/// </summary>
	private void _setdir() {
		if(Dir > 0) {
			SetDir(-1);
		}
		else {
			SetDir(1);
		}
	}

	public void SetDir(int dir) {
		Dir = dir;
		for(int i=0; i < BodyList.Length ; i++) {
			BodyList[i].ChangeDir(Dir);
		}
	}

	public float GetDriftFrame() {
		return m_DriftAddFrame;
	}

	/// <summary>
	/// The call goes through PlayerOrg only while that org is still updating, and it chains further
	/// if PlayerOrg has its own PlayerOrg.
	/// </summary>
	public float DriftAddPer() {
		if (PlayerOrg != null && !PlayerOrg.mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eNoUpdate)) {
			return PlayerOrg.DriftAddPer();
		}
		return m_DriftAddPer.Get();
	}

	public cInter m_Drift2Per = new cInter();

	public float Drift2Per() {
		if(PlayerOrg != null && !PlayerOrg.mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eNoUpdate)) {
			return PlayerOrg.Drift2Per();
		}
		return m_Drift2Per.Get();
	}

	/// <summary>
	/// The interpolation length is the drift time capped at 5, then scaled by per. For example,
	/// with a drift time of 8 and per 0.5, Time = 5 × 0.5 = 2.5, and the multiplier runs from D_Add
	/// back to 1 over 2.5.
	/// </summary>
	public void SetDrift(float per) {
		float Time = GetDriftFrame();
		if(Time >= 5f) {
			Time = 5f;
		}
		Time *= per;

		m_DriftAddPer.Set(cInter.eInter.eAdd, mBtlTrain.OrgInfo.D_Add, 1f, Time);
	}

	/// <summary>
	/// Same pattern as SetDrift with a cap of 2, and the start value is also scaled. With a drift
	/// time of 1.5 and per 0.5, it starts at D_Add2 × 0.5 and returns to 1 over 0.75.
	/// </summary>
	public void SetDrift2(float per) {
		float Time = GetDriftFrame();
		if(Time >= 2f) {
			Time = 2f;
		}
		Time *= per;

		m_Drift2Per.Set(cInter.eInter.eAdd, mBtlTrain.OrgInfo.D_Add2 * per, 1f, Time);
	}

	/// <summary>
	/// Toggles each car separately: a car whose light target is below 1 fades up to 1, and any
	/// other car fades to 0, over 1 time unit.
	/// </summary>
	private void _SetLight() {
		for(int i=0; i < BodyList.Length; i++) {
			if(BodyList[i].mTrainBodyData.LightPow.GetLast() < 1f) {
				BodyList[i].mTrainBodyData.SetLight(1f, 1f);
			}
			else {
				BodyList[i].mTrainBodyData.SetLight(0f, 1f);
			}
		}
	}

	private void _SetInLight() {
		for(int i=0; i < BodyList.Length; i++) {
			if(BodyList[i].mTrainBodyData.InLightPow.GetLast() < 1f) {
				BodyList[i].mTrainBodyData.SetInLight(1f, 1f);
			}
			else {
				BodyList[i].mTrainBodyData.SetInLight(0f, 1f);
			}
		}
	}

	/// <summary>
	/// Flips IsBlind first and then applies the new state. Blinding moves the cars to BlindScene,
	/// fades both lights out over t, and starts the full rain effects. Un-blinding moves them back
	/// to TrainMdl and fades the lights in.
	/// </summary>
	private void _ChangeBlind(float t) {
		IsBlind = !IsBlind;
		int TrainLayer = LayerMask.NameToLayer("TrainMdl");
		int BlindLayer = LayerMask.NameToLayer("BlindScene");
		for(int i=0; i < BodyList.Length; i++) {
			if(!IsBlind) {
				BodyList[i].ChangeLayer(TrainLayer);
				BodyList[i].mTrainBodyData.SetInLight(1f, t);
				BodyList[i].mTrainBodyData.SetLight(1f, t);
			}
			else {
				BodyList[i].ChangeLayer(BlindLayer);
				BodyList[i].mTrainBodyData.SetInLight(0f, t);
				BodyList[i].mTrainBodyData.SetLight(0f, t);

				BodyList[i].mTrainBodyData.SetRainRate(1f);
				BodyList[i].mTrainBodyData.RateRainParticle(1f);
				BodyList[i].mTrainBodyData.StartRainSplush();
			}

			BodyList[i].mTrainBodyData.BlindAtk(IsBlind);
		}
	}

	/// <summary>
	/// IsBlind is set to the opposite of flg so that the flip inside _ChangeBlind ends with IsBlind
	/// == flg. For example, flg true sets false, then the flip gives true and the cars go blind.
	/// </summary>
	public void BlindAtk(bool flg, float t = 0.5f) {
		IsBlind = !flg;
		_ChangeBlind(t);
	}

	public void ShowLight(float t = 0.5f) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].mTrainBodyData.SetLight(1f, t);
		}
	}

	/// <summary>
	/// Also puts every car back on the TrainMdl layer but leaves IsBlind unchanged.
	/// </summary>
	public void ShowInLight(float t = 0.5f) {
		int TrainLayer = LayerMask.NameToLayer("TrainMdl");
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].ChangeLayer(TrainLayer);
			BodyList[i].mTrainBodyData.SetInLight(1f, t);
		}
	}

	public void SetWiper(bool flg) {
		GetTopTrainBody().SetWiper(flg);
	}

	public void SetRainEvent(EventChecker p) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].SetRainEvent(p);
		}
	}

	public void SetKatarin(float to, float t, cInter.eInter inter) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].SetKatarin(to, t, inter);
		}
	}

	/// <summary>
	/// Needs BodyList and mBtlTrain assigned before Awake, because both are read here. SetEnd
	/// leaves the camera shake finished until Set_Sheake restarts it.
	/// </summary>
	void Awake() {
		IsCreateComp = false;
		m_BtmTrain = (BodyList.Length-1);
		m_BtmTrack = (mBtlTrain.OrgInfo.TrackCnt-1);
		CamShake.Create(4);
		CamShake.Set(0, cInter.eInter.eAddSub, 0f, -0.5f, 2f);
		CamShake.Set(1, cInter.eInter.eAddSub, 0f, 0.3f, 2f);
		CamShake.Set(2, cInter.eInter.eAddSub, 0f, -0.3f, 2f);
		CamShake.Set(3, cInter.eInter.eAddSub, 0f, 0f, 3f);
		CamShake.SetLoop(false);
		CamShake.SetEnd();

		InitDriftParam();
	}

	void OnDestroy() {
		Remove();
	}

	void Remove() {

	}

	/// <summary>
	/// Sets both drift multipliers to 1, which is neutral in the speed product, and clears the
	/// build-up time.
	/// </summary>
	void InitDriftParam() {
		m_DriftAddPer.Set(1f);
		m_DriftAddFrame = 0;
		m_Drift2Per.Set(1f);
	}

	/// <summary>
	/// Cars are set up in index order because each one is passed the car before it. mOneOrgLength
	/// is reset, summed over the cars and divided by the count, which gives the average length.
	/// </summary>
	public void Init(cGameMgr p, int train_no, bool is_train_cam) {
		SetGameMgr(p);
		TrainNo = train_no;

		if(mTrainCamPos == null && is_train_cam) {
			// The camera anchor is created under car 0's normal camera point and placed one unit
			// behind it; it only happens when there is no anchor yet.
			mTrainCamPos = Mgr.CreateObject("Prefab/TrainCamPos", BodyList[0].NormCamPos).GetComponent<TrainCamPos>();

			mTrainCamPos.transform.localPosition = new Vector3(0, 0f, -1f);
		}

		mOneOrgLength = 0;
		for(int i=0; i < BodyList.Length; i++) {
			if(i > 0) {
				BodyList[i].InitTrainBody(this, i, BodyList[i - 1]);
			}
			else {
				BodyList[i].InitTrainBody(this, i, null);
			}

			BodyList[i].SetSound(p.SoundMgr.BtlSE_Hurange, p.SoundMgr.BtlSE_Breake);

			BodyList[i].MathLength();
			BodyList[i].MathTrackLength();
			mOneOrgLength += BodyList[i].BodyLength;

			// Org 0 puts its body colliders on layer 10 and every other org uses 28.
			if(TrainNo == 0) {
				BodyList[i].SetBodyColLayer(10);
			}
			else {
				BodyList[i].SetBodyColLayer(28);
			}
		}
		mOneOrgLength /= BodyList.Length;

		// Five camera anchors; entries 0 and 2 are the same normal position.
		mTrainCamPos.CamPos = new Transform[] {
			BodyList[0].NormCamPos,
			BodyList[0].BodyUpCam,
			BodyList[0].NormCamPos,
			BodyList[0].DriverCamPos,
			mTrainCamPos.FreeCamPos
		};
	}

	/// <summary>
	/// Collects the asset names of every car without duplicates, keeping the order in which they
	/// first appear, and registers them in a single call.
	/// </summary>
	public void LoadAssetBundle() {
		List<string> AssetName = new List<string>();

		for(int i=0; i < BodyList.Length; i++) {
			List<string> bun_list = BodyList[i].GetAssetName();
			for(int n=0; n < bun_list.Count; n++) {
				if(AssetName.IndexOf(bun_list[n]) == -1) {
					AssetName.Add(bun_list[n]);
				}
			}
		}

		cGameMgr.Instance.mMaterialMgr.AddAssetBundle(AssetName);
	}

	public void ChangeForTex(int no) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].ChangeForTex(no);
		}
	}
    #endregion

    #region Status Funcs

	/// <summary>
	/// Passing true deactivates every car, and UpdateTrainBody then skips them through
	/// isActiveAndEnabled.
	/// </summary>
	public void Sleep(bool flg) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].gameObject.SetActive(!flg);
		}
	}

	/// <summary>
	/// A negative rail index from the lead car means it has no current rail, and nothing is
	/// changed.
	/// </summary>
	public void BlockCheck() {
		if( GetTopTrainBody().GetTopRail() >= 0) {
			Mgr.mRailMgr.mRailBlockMgr.ChangeBlock(Mgr.mRailMgr.GetRail(GetTopTrainBody().GetTopRail()).BlockNo,
				1,
				3
			);
		}
	}

	public Vector3 GetTop()
	{
		return GetTopTrainBody().BodyTopPos.position;
	}

	public Vector3 GetTop(Vector3 offset)
	{
		Transform BodyTop = GetTopTrainBody().BodyTopPos;
		return BodyTop.position + offset;
	}

	public Transform GetTopT()
	{
		return GetTopTrainBody().BodyTopPos;
	}

	/// <summary>
	/// Order matters. Timers and suspension run first, then UpdateInit rebuilds the flags the cars
	/// read, then each car moves. After that, car 0's rate is pushed, the brake frame is copied for
	/// the next frame's comparison, and the levels are summed. The rear suspension only re-arms
	/// while Break is 0.
	/// </summary>
	public void StartUpdate(float update_speed) { //毎フレーム呼んで下さい
		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eNoUpdate) || IsCreateComp == false) { return; }

		if(RainHitSoundTime > 0) {
			RainHitSoundTime -= update_speed;
		}

		if(mBtlTrain.Break == 0) {
			BackSuspentionTime -= update_speed;
			if(BackSuspentionTime <= 0) {
				SetBackSuspention();
			}
		}
		if(!FTrack_Suspention.IsStop()) {
			FTrack_Suspention.UpDate(update_speed);
		}
		if(!BTrack_Suspention.IsStop()) {
			BTrack_Suspention.UpDate(update_speed);
		}

		// The old brake frame is copied after the car updates so UpdateInit can tell next frame
		// whether braking added time; an unchanged value resets m_Breake_Frame to zero.
		UpdateInit(update_speed);

		for(int i=0; i < BodyList.Length; i++) {
			UpdateTrainBody(BodyList[i], update_speed);
		}

		mBtlTrain.SetAddPer(BodyList[0].m_Add_Per, 0.1f);
		mBtlTrain.m_OldBreake_Frame = mBtlTrain.m_Breake_Frame;

		// Only the cars before mLastTrain are summed: with mLastTrain 2, the levels of cars 0 and
		// 1 are added.
		if(mBtlTrain.IsUpDateLv()) {
			mBtlTrain.InitTrainLv();
			for(int i=0; i < GetVisibleLastTrainNo(); i++) {
				mBtlTrain.AddTrainLv(BodyList[i].GetBodyLv());
			}

			mBtlTrain.MathLv(GetVisibleLastTrainNo(), IsBack());
		}

		mBtlTrain.UpDateBtlParam(update_speed);
	}

	public void LateUpdateProc(float update_speed) {
		if (mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eNoUpdate) || IsCreateComp == false) { return; }
		for(int i=0; i < BodyList.Length; i++) {
			LateUpdateTrainBody(BodyList[i], update_speed);
		}
	}

	/// <summary>
	/// The org-level out-run, bridge and dosan flags and the out-run count are cleared first,
	/// because the car loop below sets them again from the current state.
	/// </summary>
	void UpdateInit(float update_speed) {
		mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eTopOut | BtlTrain.eBtlTrainFlg.eOtherOut | BtlTrain.eBtlTrainFlg.eBridge | BtlTrain.eBtlTrainFlg.eDosanJump, false);
		mBtlTrain.m_OutRunCnt = 0;

		ChkLastTrainNo();

		CamShake.UpDate(update_speed);

		if(m_Dosan_R_Frame > 0) {
			m_Dosan_R_Frame -= update_speed;
		}
		if(m_Dosan_L_Frame > 0) {
			m_Dosan_L_Frame -= update_speed;
		}
		if(mBtlTrain.m_Breake_ReleaseFrame > 0) {
			mBtlTrain.m_Breake_ReleaseFrame -= update_speed;
		}

		CPUAddPer.UpDate(update_speed);
		CPUBreakePer.UpDate(update_speed);

		// Auto-stop applies only to human-controlled orgs (TrainNo below HumanCnt) whose lead car
		// has no private speed left, is not already stopped and is not in safety.
		if(GetTopTrainBody().GetPrivateSpeedPer() <= 0 && !GetTopTrainBody().ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_STOP) && !mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eSafety) && TrainNo < Mgr.HumanCnt) {
			mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eStop);
		}

		// m_Comp refills while CompFlg is set, until it reaches CompPower; BreakeRelease drains
		// it.
		if(mBtlTrain.CompFlg) {
			mBtlTrain.m_Comp += update_speed;
			if(mBtlTrain.m_Comp >= mBtlTrain.OrgInfo.CompPower) {
				mBtlTrain.CompFlg = false;
			}
		}

		// A steep joint (JointDir.y beyond ±1) under a drifting lead car moving faster than 1 adds
		// update_speed × (speed − 1). For example, speed 3 adds 2 per time unit, and SetDrift is
		// re-armed. With two tracks where neither joint is steep, the time is left unchanged.
		if(BodyList != null) {
			if( (BodyList[0].IsDrift() && BodyList[0].GetSpeedNoTimeScale() > 1f) ||
				(BodyList[0].IsOneWheelDrift() && BodyList[0].GetSpeedNoTimeScale() > 1f) ) {

				if(BodyList[0].pTrack(0).FrontWheel.NowRail.Parent.JointDir.y > 1f ||
					BodyList[0].pTrack(0).FrontWheel.NowRail.Parent.JointDir.y < -1f
					) {
					m_DriftAddFrame += update_speed * (BodyList[0].GetSpeedNoTimeScale() - 1f);
					SetDrift(1f);
				}
				else if(BodyList[0].m_Track.Length > 1) {
					if(BodyList[0].pTrack(1).FrontWheel.NowRail.Parent.JointDir.y > 1f ||
						BodyList[0].pTrack(1).FrontWheel.NowRail.Parent.JointDir.y < -1f
					) {
						m_DriftAddFrame += update_speed * (BodyList[0].GetSpeedNoTimeScale() - 1f);
						SetDrift(1f);
					}
				}
				else {
					if(m_DriftAddFrame > 0) {
						m_DriftAddFrame -= update_speed * (BodyList[0].GetSpeedNoTimeScale() - 1f);
					}
				}
			}
			else {
				if(m_DriftAddFrame > 0) {
					m_DriftAddFrame -= update_speed * (BodyList[0].GetSpeedNoTimeScale() - 1f);
				}
			}

			m_DriftAddPer.UpDate(update_speed);
			m_Drift2Per.UpDate(update_speed);
		}

		// Boost, fire-brake, clash and track-caution flags are cleared on every car here and then
		// set again below from the org flags.
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BOOST, TrainBody.eTrailBtlFlg.eTBF_FIRE_BREAKE, TrainBody.eTrailBtlFlg.eTBF_CLASH, false);
			BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_TRACK_CAUTION, false);

			// For each car i, this finds the nearest following car not yet marked and passes on a
			// clash stop, or a forced stop once car i is at or below half speed. At most one car
			// is changed per i each frame, and nothing happens while the lead car is stopped.
			for(int l=(i+1); l < BodyList.Length; l++) {
				if(!GetTopTrainBody().ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_STOP)) {
					if(BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_STOP) && !BodyList[l].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_STOP)) {
						BodyList[l].ClashStop();
						break;
					}
					if(BodyList[i].GetPrivateSpeedPer() <= 0.5f && !BodyList[l].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBG_FRONT_TRAIN_NO_RUN)) {
						BodyList[l].ToStop_PrivateSpeed(false);
						BodyList[l].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBG_FRONT_TRAIN_NO_RUN, true);
						break;
					}
				}
			}

			// The CPU no-out-run flag also ends any clash flight the car is in.
			if(mBtlTrain.m_CPUProc.ChkFlg(Define.CPU_FLG_NO_OUTRUN)) {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_NO_OUTRUN, true);
				if(BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY)) {
					BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY, false);
				}
			}
			else {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_NO_OUTRUN, false);
			}

			if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eBoost)) {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BOOST, true);				
			}
			if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eKuten)) {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_KUTEN, true);
			}
			if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eOneDriftFalse)) {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_ONE_DRIFT_FALSE, true);
			}
			if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eTrainStop)) {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_STOP, true);
			}
			if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eBreaking | BtlTrain.eBtlTrainFlg.eFireBreaking)) {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_FIRE_BREAKE, true);
			}
			if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eClash)) {
				BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH, true);
			}
			// eKutenStart makes every car run its own SetDrift2; the flag is cleared after the
			// loop, so it lasts one frame.
			if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eKutenStart)) {
				BodyList[i].SetDrift2(1f);
			}

			// A car that runs out of the track while drifting starts a clash flight, and cars
			// other than the lead also lose their private speed. Every car that runs out adds to
			// the count. eOtherOut is set only by a non-lead car that still has speed.
			if(BodyList[i].IsOutRun()) {
				if(!BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY) && BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)) {
					BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY, true);
					if(i > 0) {
						BodyList[i].ToStop_PrivateSpeed(false);
					}
				}

				mBtlTrain.AddOutRunCnt();
				if(i == GetTopBody()) {
					mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eTopOut);
				}
				else	if(BodyList[i].GetPrivateSpeedPer() > 0f) {
					mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eOtherOut);
				}
			}
			if(BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BRIDGE) && i == GetTopBody()) {
				mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eBridge);
			}
			if(BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_AREA)) {
				if(i == GetTopBody()) {
					if(m_Dosan_R_Frame > 0 || m_Dosan_L_Frame > 0) {
						Dosan_Jump();
					}
				}
			}
			else	if(BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_ENABLE)) {
				if(m_Dosan_R_Frame <= 0 && m_Dosan_L_Frame <= 0) {
					BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_ENABLE, false);
				}
			}
			if(BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_LV_JUMP)) {
				LvJump(i);
			}

			// A clash flight continues only while the car keeps more than 75% of its private
			// speed.
			if(BodyList[i].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY)) {
				if(BodyList[i].GetPrivateSpeedPer() > 0.75f) {
					BodyList[i].Clash_Fly();
				}
				else {
					BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY, false);
				}
			}
		}
		// eClash and eKutenStart last one frame: they are cleared here after the cars have
		// received them.
		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eClash)) {
			mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eClash, false);
		}
		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eKutenStart)) {
			mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eKutenStart, false);
		}
		if(mBtlTrain.m_Breake_Frame == mBtlTrain.m_OldBreake_Frame) {
			mBtlTrain.m_Breake_Frame = 0;
		}

		// The brake flags are dropped after the cars have read them, so Breake or BreakeSP must
		// set them again on each frame that braking continues.
		mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eBreaking | BtlTrain.eBtlTrainFlg.eFireBreaking, false);
	}

	/// <summary>
	/// Inactive cars are skipped entirely, including the refresh of the speed product. Only the car
	/// whose m_OrgNo is 0 writes its resulting rate back to mBtlTrain.
	/// </summary>
	void UpdateTrainBody(TrainBody body, float t) {
		if(!body.isActiveAndEnabled) {
			return;
		}

		UpdateNowSpeed();
        
		body.Add(mBtlTrain.GetAdd(), mBtlTrain.GetAddPer() * mBtlTrain.m_SpeedUpFrame.Get() * mBtlTrain.m_ClashDownFrame.Get() * DriftAddPer() * Drift2Per(), t);
        
        if (body.m_OrgNo == 0) {
            mBtlTrain.SetAdd(body.m_Add);
        }

		body.TrainBodyUpdate(t);

		for(int i=0; i < 2; i++) {
			m_OldTrainBtlFlg.Set(i, body.m_TrainBtlFlg.GetFlg(i));
		}

		body.OutRunProc(t);
	}

	void LateUpdateTrainBody(TrainBody body, float t) {
		body.LateUpdateProc(t);
	}

	/// <summary>
	/// The product of every speed factor. For example, add 10 × per 0.8 × 1 × 1 × drift 1.2 × 1 =
	/// 9.6.
	/// </summary>
	public void UpdateNowSpeed() {
		now_speed = mBtlTrain.GetAdd() * mBtlTrain.GetAddPer() * mBtlTrain.m_SpeedUpFrame.Get() * mBtlTrain.m_ClashDownFrame.Get() * DriftAddPer() * Drift2Per();
	}



	public float GetSpeed() {
		return now_speed;
	}

	/// <summary>
	/// Stops at the first car with no private speed. With speeds [1, 1, 0, 1] the result is 1, and
	/// if car 0 is stopped it stays 0.
	/// </summary>
	void ChkLastTrainNo() {
		mLastTrain = 0;
		for(int i=0; i < BodyList.Length; i++) {
			if(BodyList[i].GetPrivateSpeedPer() <= 0) {	break;	}

			mLastTrain = i;
		}
	}


    #endregion

    #region Action

	/// <summary>
	/// The rate is reset only when the game is not paused, and the drift multipliers are always
	/// reset.
	/// </summary>
	public void InitPos() {
		if(!cGameMgr.Instance.FlgChk(Define.MGR_FLG_PAUSE)) {
			mBtlTrain.InitAdd();
		}
		InitDriftParam();

		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].InitRailBank();
		}
		RailPos rp = new RailPos(SetTopRail, SetRailPos);
		// A position without a rail logs an error and returns before any car is placed or any tail
		// light is cleared.
		if(rp.r == null) {
			Debug.LogError("RailPos Err!!");
			return;
		}
		BodyList[0].InitRailPos(rp, 0, null);
		// Each car is placed behind the rear track of the previous car, at a distance equal to the
		// previous car's BW_BJ plus this car's FW_FJ, measured against Dir. Each car therefore
		// needs at least two tracks.
		for(int i=1; i < BodyList.Length; i++) {
			float off = (BodyList[(i-1)].BW_BJ + BodyList[ i ].FW_FJ);
			TrainTrack target = BodyList[(i-1)].m_Track[1];
			rp = target.FrontWheel.PrevWheel.GetRailPos(-off * Dir);

			BodyList[ i ].InitRailPos(rp, BodyList[i].FW_FJ, BodyList[(i-1)].pTrack(1).JointPos);
		}
		// After repositioning, clears the tail light objects and local tail light meshes of every
		// car that has body data.
		for(int i=0; i < BodyList.Length; i++) {
			if(BodyList[i].mTrainBodyData != null) {
				for(int n=0; n < BodyList[i].mTrainBodyData.TailLight.Length; n++) {
					BodyList[i].mTrainBodyData.TailLight[n].Clear();
				}
				for(int m=0; m < BodyList[i].mTrainBodyData.TailLightLocal.Length; m++) {
					BodyList[i].mTrainBodyData.TailLightLocal[m].ClearMesh();
				}
			}
		}

		if(IsBlockCheker) {
			BlockCheck();
			Mgr.LightCam.InitFlashObjectWaitTime();
		}
	}

	public bool IsBack() {
		return mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eBack);
	}

	public void SetActiveTrackSound(bool flg, bool is_top_track_only) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].SetActiveTrackSound(flg, is_top_track_only);
		}
	}

	/// <summary>
	/// Turns the track sound off on every car, then turns on only car 0's top track.
	/// </summary>
	public void SetUpTrackSound() {
		SetActiveTrackSound(false, false);
		BodyList[0].SetActiveTrackSound(true, true);
	}

	/// <summary>
	/// Coasting step. Outside MT the notch returns to 0, a small drag is subtracted while moving,
	/// and out-run penalties use the last NotchPer. GetSpeed here is the cached value and is not
	/// refreshed after these SumAdd calls.
	/// </summary>
	public void Speed(float update_speed) {
		if(mBtlTrain.m_Controll != BtlTrain.eControll.eMT) {
			mBtlTrain.Notch = 0;
		}

		if(GetSpeed() > 0) {
			mBtlTrain.SumAdd(-0.00001f * cGameMgr.Instance.MgrUpdate_FPS);
		}

		OldAdd = mBtlTrain.m_TrainOrg_Add;

		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eTopOut)) {
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.OutRun_Top * NotchPer * cGameMgr.Instance.MgrUpdate_FPS);
		}
		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eOtherOut)) {
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.OutRun_Other * mBtlTrain.m_OutRunCnt * NotchPer * cGameMgr.Instance.MgrUpdate_FPS);
		}
		// If the penalty pushed the speed from at or above OutRun_Speed to below it, the speed is
		// held at OutRun_Speed.
		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eTopOut | BtlTrain.eBtlTrainFlg.eOtherOut) && 
			OldAdd >= mBtlTrain.OrgInfo.OutRun_Speed && 
			GetSpeed() < mBtlTrain.OrgInfo.OutRun_Speed) {

			mBtlTrain.SetAdd(mBtlTrain.OrgInfo.OutRun_Speed);
		}

		if(GetSpeed() < 0) {
			mBtlTrain.SetAdd(0);
		}
	}

	/// <summary>
	/// Break is cleared before the early returns, so calling this always releases the brake level,
	/// even while stopped or airborne.
	/// </summary>
	public void SpeedAdd(float update_speed) {
		mBtlTrain.Break = 0;

		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eStop)) { return; }
		if(BodyList[0].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_ENABLE, TrainBody.eTrailBtlFlg.eTBF_DOSAN_SKY, TrainBody.eTrailBtlFlg.eTBF_DOSAN_BOUND_F) ||
			BodyList[0].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY, TrainBody.eTrailBtlFlg.eTBF_HI_JUMP, TrainBody.eTrailBtlFlg.eTBF_HI_JUMP_NOW) ) {

			return;
        }

		// Tlk falls as speed rises. For example, Weight 100 − speed 20 × None_Tlk 2 = 60. The
		// notch rises one step if the next notch's tlk is above 60 and falls one step if the
		// current notch's tlk is below it, never going below 1 through this check.
		if(mBtlTrain.m_Controll == BtlTrain.eControll.eAT || mBtlTrain.m_Controll == BtlTrain.eControll.eCONT_CPU) {
			Tlk = mBtlTrain.OrgInfo.Weight - GetSpeed() * mBtlTrain.OrgInfo.None_Tlk;

			if(mBtlTrain.Notch < mBtlTrain.OrgInfo.Notch_Cnt && mBtlTrain.OrgInfo.pNotch_Info.tlk[ (mBtlTrain.Notch+1) ] > Tlk) {
				mBtlTrain.Notch ++;
			}
			if(mBtlTrain.Notch > 1 && mBtlTrain.OrgInfo.pNotch_Info.tlk[ mBtlTrain.Notch ] < Tlk) {
				mBtlTrain.Notch --;
			}
		}
        
		NotchMaxSpeed = mBtlTrain.OrgInfo.pNotch_Info.GetFullSpeed(mBtlTrain.Notch) * mBtlTrain.m_GasTarbinPower;
		
		// NotchPer shrinks linearly toward the notch's top speed. For example, add 30 with a max
		// of 40 gives 0.25, a quarter of the full thrust. There is no thrust during a clash.
		if(mBtlTrain.m_TrainOrg_Add < NotchMaxSpeed) {
			if(!BodyList[0].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH, TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY)) {
				NotchPer = (1f - (mBtlTrain.m_TrainOrg_Add / NotchMaxSpeed));

				mBtlTrain.SumAdd(mBtlTrain.OrgInfo.Add_Best * NotchPer * 
					mBtlTrain.OrgInfo.pNotch_Info.add[ mBtlTrain.Notch ] 
					* mBtlTrain.m_GasTarbinPower 
					* cGameMgr.Instance.MgrUpdate_FPS	);
			}
		}

		OldAdd = mBtlTrain.m_TrainOrg_Add;

		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eTopOut)) {
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.OutRun_Top * NotchPer * cGameMgr.Instance.MgrUpdate_FPS);
		}
		if(mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eOtherOut)) {
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.OutRun_Other * mBtlTrain.m_OutRunCnt * NotchPer * cGameMgr.Instance.MgrUpdate_FPS);
		}
		// When every car but one, or all of them, has run out, a further penalty of twice the top
		// penalty is applied.
		if(BodyList.Length > 0 && mBtlTrain.m_OutRunCnt >= (BodyList.Length - 1)) {
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.OutRun_Top * NotchPer * 2f * cGameMgr.Instance.MgrUpdate_FPS);
		}

		if(OldAdd >= mBtlTrain.OrgInfo.OutRun_Speed && 
			mBtlTrain.m_TrainOrg_Add < mBtlTrain.OrgInfo.OutRun_Speed) {

			mBtlTrain.SetAdd(mBtlTrain.OrgInfo.OutRun_Speed);
		}
	}

	float breake_add = 0;

	/// <summary>
	/// Braking level 4 is forced only under AT/CPU; MT keeps the driver's Break. For the first 0.5
	/// time units First_Breake is used, then Second_Breake. For example, 0.02 × 4 × 0.25 × 60 FPS
	/// takes 1.2 per call. Speed is refreshed and then floored at min.
	/// </summary>
	public void Breake(float update_speed, float min = 0) { //毎フレーム呼んで下さい
		if(BodyList[0].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_ENABLE, TrainBody.eTrailBtlFlg.eTBF_DOSAN_SKY, TrainBody.eTrailBtlFlg.eTBF_DOSAN_BOUND_F) ||
			BodyList[0].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY, TrainBody.eTrailBtlFlg.eTBF_HI_JUMP, TrainBody.eTrailBtlFlg.eTBF_HI_JUMP_NOW) ) {

			return;
        }

		mBtlTrain.Notch = 0;
		if(mBtlTrain.m_Controll == BtlTrain.eControll.eAT || mBtlTrain.m_Controll == BtlTrain.eControll.eCONT_CPU) {
			mBtlTrain.Break = 4;
		}

		if(GetSpeed() != 0) {
			mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eBreaking);
		}

		mBtlTrain.m_Breake_Frame += update_speed;

		if(mBtlTrain.m_Breake_Frame < 0.5f) {
			breake_add = -mBtlTrain.OrgInfo.First_Breake * mBtlTrain.Break * 0.25f * cGameMgr.Instance.MgrUpdate_FPS;
		}
		else {
			breake_add = -mBtlTrain.OrgInfo.Second_Breake * mBtlTrain.Break * 0.25f * cGameMgr.Instance.MgrUpdate_FPS;
		}
		mBtlTrain.SumAdd(breake_add);

		UpdateNowSpeed();
		if(GetSpeed() < min) {
			mBtlTrain.SetAdd(min);
		}

		FrontSuspentionTime -= update_speed;
		if(FrontSuspentionTime <= 0) {
			SetFrontSuspention();
		}
	}

	/// <summary>
	/// Resets both suspension dips to 0 over 0.3. m_Comp is drained by 100–130, or 300–390 when
	/// is_sp is set, and clamped at 0; below 3 it sets CompFlg so that UpdateInit refills it.
	/// </summary>
	public void BreakeRelease(float update_speed, bool is_sp) {
		FTrack_Suspention.Set(cInter.eInter.eSub, 0, 0.3f);
		BTrack_Suspention.Set(cInter.eInter.eSub, 0, 0.3f);
		FrontSuspentionTime = 0;
		BackSuspentionTime = 0;
		PlayBreakeOut();

		mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eBreaking | BtlTrain.eBtlTrainFlg.eFireBreaking, false);
		mBtlTrain.Break = 0;

		if(is_sp) {
			mBtlTrain.m_Comp -= (50 + Random.Range(50f, 80f)) * 3f;
		}
		else {
			mBtlTrain.m_Comp -= 50 + Random.Range(50f, 80f);	
		}
		if(mBtlTrain.m_Comp < 0) {
			mBtlTrain.m_Comp = 0;
		}
		if(mBtlTrain.m_Comp < 3f && !mBtlTrain.CompFlg) {
			mBtlTrain.CompFlg = true;
		}
	}

	/// <summary>
	/// Stronger brake: level 5 under AT/CPU, both brake flags set, and a flat SpBreake deduction
	/// per call. The floor check uses the cached speed from before this deduction.
	/// </summary>
	public void BreakeSP(float update_speed) { //毎フレーム呼んで下さい
		if(BodyList[0].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_ENABLE, TrainBody.eTrailBtlFlg.eTBF_DOSAN_SKY, TrainBody.eTrailBtlFlg.eTBF_DOSAN_BOUND_F) ||
			BodyList[0].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY, TrainBody.eTrailBtlFlg.eTBF_HI_JUMP, TrainBody.eTrailBtlFlg.eTBF_HI_JUMP_NOW) ) {

			return;
        }

		mBtlTrain.Notch = 0;
		if(mBtlTrain.m_Controll == BtlTrain.eControll.eAT || mBtlTrain.m_Controll == BtlTrain.eControll.eCONT_CPU) {
			mBtlTrain.Break = 5;
		}

		if(GetSpeed() != 0) {
			mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eBreaking | BtlTrain.eBtlTrainFlg.eFireBreaking);
		}

		mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.SpBreake * cGameMgr.Instance.MgrUpdate_FPS);

		if(GetSpeed() < 0) {
			mBtlTrain.SetAdd(0f);
		}

		FrontSuspentionTime -= update_speed;
		if(FrontSuspentionTime <= 0) {
			SetFrontSuspention();
		}
	}

	/// <summary>
	/// Computer acceleration on top of SpeedAdd: Add_Best divided by 6, 4 or 2 by distance len
	/// (the divisor eases over 1 time unit when len changes band), so a closer target adds more
	/// gently. Speed is capped at max after conversion by DSpeed.
	/// </summary>
	public void CPUSpeedAdd(float update_speed, float max, float len) {
		max = Mgr.DSpeed(max);
		if(len < 300f) {
			CPUAddPer.ChangeEnd(cInter.eInter.eAddSub, 6f, 1f);
			mBtlTrain.SumAdd(mBtlTrain.OrgInfo.Add_Best / CPUAddPer.Get() * cGameMgr.Instance.MgrUpdate_FPS);
		}
		else if(len < 400f) {
			CPUAddPer.ChangeEnd(cInter.eInter.eAddSub, 4f, 1f);
			mBtlTrain.SumAdd(mBtlTrain.OrgInfo.Add_Best / CPUAddPer.Get() * cGameMgr.Instance.MgrUpdate_FPS);
		}
		else {
			CPUAddPer.ChangeEnd(cInter.eInter.eAddSub, 2f, 1f);
			mBtlTrain.SumAdd(mBtlTrain.OrgInfo.Add_Best / CPUAddPer.Get() * cGameMgr.Instance.MgrUpdate_FPS);
		}
		if(max < mBtlTrain.m_TrainOrg_Add) {
			mBtlTrain.SetAdd(max);
		}
	}

	/// <summary>
	/// Computer braking mirrors CPUSpeedAdd: First_Breake divided by 4, 3 or 2 by distance, with
	/// speed floored at min_spd.
	/// </summary>
	public void CPUBreake(float update_speed, float min_spd, float len) { //毎フレーム呼んで下さい
		// Unlike Breake, this sets no brake flags or Break level; it only changes the rate.
		min_spd = Mgr.DSpeed(min_spd);
		if(len < 200f) {
			CPUBreakePer.ChangeEnd(cInter.eInter.eAddSub, 4f, 1f);
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.First_Breake / CPUBreakePer.Get() * cGameMgr.Instance.MgrUpdate_FPS);
		}
		else if(len < 300f) {
			CPUBreakePer.ChangeEnd(cInter.eInter.eAddSub, 3f, 1f);
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.First_Breake / CPUBreakePer.Get() * cGameMgr.Instance.MgrUpdate_FPS);
		}
		else {
			CPUBreakePer.ChangeEnd(cInter.eInter.eAddSub, 2f, 1f);
			mBtlTrain.SumAdd(-mBtlTrain.OrgInfo.First_Breake / CPUBreakePer.Get() * cGameMgr.Instance.MgrUpdate_FPS);
		}

		if(min_spd > mBtlTrain.m_TrainOrg_Add) {
			mBtlTrain.SetAdd(min_spd);
		}
	}

	/// <summary>
	/// Step 0 starts from the current shake value, so a restart continues smoothly instead of
	/// snapping to zero.
	/// </summary>
	void Set_Sheake(float per) {
		float before = CamShake.Get();
		CamShake.Set(0, cInter.eInter.eSub2, before, -0.75f * per, 2f);
		CamShake.Set(1, cInter.eInter.eAddSub, 0.5f * per, 2f);
		CamShake.Set(2, cInter.eInter.eAddSub, -0.25f * per, 2f);
		CamShake.Set(3, cInter.eInter.eAddSub, 0f, 2f);
		CamShake.SetLoop(false);
		CamShake.ReStart();
	}

	/// <summary>
	/// Both return true and only open a 180-frame window; the jump itself happens in UpdateInit.
	/// </summary>
	bool Dosan_R() {
		m_Dosan_R_Frame = 180;
		return true;
	}

	bool Dosan_L() {
		m_Dosan_L_Frame = 180;
		return true;
	}

	void Dosan(float f) {
		m_Dosan_R_Frame = f;
		m_Dosan_L_Frame = f;
	}

	/// <summary>
	/// Marks every car DOSAN_ENABLE, which blocks SpeedAdd and Breake on the lead car until
	/// UpdateInit clears it; always returns false.
	/// </summary>
	bool Dosan_Jump() { //ジャンプ一回
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_ENABLE, true);
		}
		return false;
	}

	/// <summary>
	/// Starts with the level of car org_no and passes whatever each car's LvJump returns on to the
	/// next car behind it, stopping once it reaches 0.
	/// </summary>
	void LvJump(int org_no) {
		float power = BodyList[org_no].GetBodyLv();
		for(int o = org_no; o < BodyList.Length; o++) {
			power = BodyList[o].LvJump(power);
			if(power == 0) {
				break;
			}
		}
	}

	RailPos to_rail_pos = new RailPos();

	/// <summary>
	/// Returns false without moving when the car is nearly stopped, is already changing or jumping
	/// tracks, or when a one-wheel drift is taken instead (down input or already in one).
	/// </summary>
	public bool ChkLeft_Rail(int train_no, float pad_y, bool no_speed = false, int drift_track = -1) {
		if(IsSpeedMin(train_no)) {
			return false;
		}

		if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CNG_F_TRACK, TrainBody.eTrailBtlFlg.eTBF_CNG_B_TRACK) || 
			BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_JMP_F_TRACK, TrainBody.eTrailBtlFlg.eTBF_JMP_B_TRACK)) {

			return false;
		}

		if(BodyList[train_no].IsOneWheelDrift() || pad_y < 0) {
			OneWheelDrift_L(train_no, no_speed);
			return false;
		}
		// Picks the track to move. A drifting car in BL_MOVE uses track 1 when backing and 0
		// otherwise, and L_MOVE is the opposite. Otherwise up input selects 1, drift_track 0/1
		// overrides it, and backing swaps the result. For example, forward with pad_y 1 gives 1,
		// and backing gives 0.
		int track = 0;
		if(IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BL_MOVE)) {

			track = 1;
		}
		else	if(!IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BL_MOVE)) {

			track = 0;
		}
		else	if(IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_L_MOVE)) {

			track = 0;
		}
		else	if(!IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_L_MOVE)) {

			track = 1;
		}
		else {
			if(pad_y > 0) {
				track = 1;
			}
			if(drift_track >= 0 && drift_track <= 1) {
				track = drift_track;
			}

			if(IsBack()) {
				if(track == 1) { track = 0; }
				else { track = 1; }
			}
		}

		// Moving the front track uses the full ChangeFrame, and the lead car moves stiffly. Moving
		// the rear track under up input also moves stiffly. Otherwise the move takes 0.8 ×
		// ChangeFrame. The neighbouring car (behind when moving forward, ahead when backing) is
		// then asked to follow on its facing track.
		if(BodyList[train_no].ChkLeft_Rail(track)) {
			to_rail_pos = BodyList[train_no].ToDriftRailLine;
			bool is_stiff = false;
			float Time = mBtlTrain.OrgInfo.ChangeFrame * 0.8f;

			if(track == GetTopTrack()) {
				if(train_no == GetTopBody()) {
					is_stiff = true;
					if(BodyList[train_no].IsOneWheelDrift()) {
						BodyList[train_no].FrontMoveX(0, Time, cInter.eInter.eFlat);
					}
				}
				Time = mBtlTrain.OrgInfo.ChangeFrame;

				BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_L_MOVE, true);
				if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BL_MOVE)) {
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BL_COMP_TO_END, true);

					if(IsBack()) {
						if(train_no > 0) {
							SetTrainDrift(train_no - 1, 0, false, Time, 0, true, 1, true);
						}
					}
					else {
						if(train_no < (BodyList.Length - 1)) {
							SetTrainDrift(train_no + 1, 1, false, Time, 0, true, -1, true);
						}
					}
				}
			}
			else	if(pad_y > 0) {
				is_stiff = true;
				Time = mBtlTrain.OrgInfo.ChangeFrame;

				if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_MOVE)) {
					if(train_no == GetTopBody()) {
						SetDrift2();
					}
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_COMP_TO_END, TrainBody.eTrailBtlFlg.eTBF_BL_COMP_TO_END, true);
				}
				else {
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BL_MOVE, TrainBody.eTrailBtlFlg.eTBF_BR_COMP_TO_END, true);
				}
				if(IsBack()) {
					if(train_no > 0) { 
						SetTrainDrift(train_no - 1, 1, false, Time, 0, false, 1, true);
					}
				}
				else {
					if(train_no < (BodyList.Length - 1)) {
						SetTrainDrift(train_no + 1, 0, false, Time, 0, false, -1, true);
					}
				}
			}
			else {
				bool is_first = true;
				if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_MOVE)) {
					is_first = false;
					if(train_no == GetTopBody()) {
						SetDrift2();
					}
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_COMP_TO_END, TrainBody.eTrailBtlFlg.eTBF_BL_COMP_TO_END, true);
				}
				if(IsBack()) {
					if(train_no > 0) { 
						SetTrainDrift(train_no - 1, 1, false, Time, 0, is_first, 1, true);
					}
				}
				else {
					if(train_no < (BodyList.Length - 1)) {
						SetTrainDrift(train_no + 1, 0, false, Time, 0, is_first, -1, true);
					}
				}
			}
			// Cars other than the lead take 75% of the time. For example, with ChangeFrame 20, a
			// non-lead rear move takes 16 × 0.75 = 12.
			if(train_no != GetTopBody()) {
				Time *= 0.75f;
			}
			BodyList[train_no].ToDriftRailLine = to_rail_pos;
			BodyList[train_no].SetToRail(track, -1, is_stiff, Time, mBtlTrain.OrgInfo.Jump);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Mirror of ChkLeft_Rail with the R/BR flags, one-wheel drift to the right, and SetToRail
	/// direction 1. The follow-up requests to neighbouring cars use the opposite signs.
	/// </summary>
	public bool ChkRight_Rail(int train_no, float pad_y, bool no_speed = false, int drift_track = -1) {
		if(IsSpeedMin(train_no)) {
			return false;
		}
		if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CNG_F_TRACK, TrainBody.eTrailBtlFlg.eTBF_CNG_B_TRACK) || 
			BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_JMP_F_TRACK, TrainBody.eTrailBtlFlg.eTBF_JMP_B_TRACK)) {
			return false;
		}
		if(BodyList[train_no].IsOneWheelDrift() || pad_y < 0) {
			OneWheelDrift_R(train_no, no_speed);
			return false;
		}
        
		int track = 0;
		if(IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_MOVE)) {

			track = 1;
		}
		else	if(!IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_MOVE)) {

			track = 0;
		}
		else	if(IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_R_MOVE)) {

			track = 0;
		}
		else	if(!IsBack() && BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT)
			&& BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_R_MOVE)) {

			track = 1;
		}
		else {
			if(pad_y > 0) {
				track = 1;
			}
			if(drift_track >= 0 && drift_track <= 1) {
				track = drift_track;
			}

			if(IsBack()) {
				if(track == 1) { track = 0; }
				else { track = 1; }
			}
		}
		if(BodyList[train_no].ChkRight_Rail(track)) {
			to_rail_pos = BodyList[train_no].ToDriftRailLine;
			bool is_stiff = false;
			float Time = mBtlTrain.OrgInfo.ChangeFrame * 0.8f;
			if(track == GetTopTrack()) {
				if(train_no == GetTopBody()) {
					is_stiff = true;
					if(BodyList[train_no].IsOneWheelDrift()) {
						BodyList[train_no].FrontMoveX(0, Time, cInter.eInter.eFlat);
					}
				}
				Time = mBtlTrain.OrgInfo.ChangeFrame;
				BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_R_MOVE, true);
				if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_MOVE)) {
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_COMP_TO_END, true);
					if(IsBack()) {
						if(train_no > 0) { 
							SetTrainDrift(train_no - 1, 0, false, Time, 0, true, -1, true);
						}
					}
					else {
						if(train_no < (BodyList.Length - 1)) {
							SetTrainDrift(train_no + 1, 1, false, Time, 0, true, 1, true);
						}
					}
				}
			}
			else	if(pad_y > 0) {
				is_stiff = true;
				Time = mBtlTrain.OrgInfo.ChangeFrame;

				if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BL_MOVE)) {
					if(train_no == GetTopBody()) {
						SetDrift2();
					}
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_COMP_TO_END, TrainBody.eTrailBtlFlg.eTBF_BL_COMP_TO_END, true);
				}
				else {
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_MOVE, TrainBody.eTrailBtlFlg.eTBF_BL_COMP_TO_END, true);
				}

				if(IsBack()) {
					if(train_no > 0) { 
						SetTrainDrift(train_no - 1, 1, false, Time, 0, false, -1, true);
					}
				}
				else {
					if(train_no < (BodyList.Length - 1)) {
						SetTrainDrift(train_no + 1, 0, false, Time, 0, false, 1, true);
					}
				}
			}
			else {
				bool is_first = true;
				if(BodyList[train_no].ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BL_MOVE)) {
					is_first = false;
					if(train_no == GetTopBody()) {
						SetDrift2();
					}
					BodyList[train_no].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BR_COMP_TO_END, TrainBody.eTrailBtlFlg.eTBF_BL_COMP_TO_END, true);
				}
				if(IsBack()) {
					if(train_no > 0) { 
						SetTrainDrift(train_no - 1, 1, false, Time, 0, is_first, -1, true);
					}
				}
				else {
					if(train_no < (BodyList.Length - 1)) {
						SetTrainDrift(train_no + 1, 0, false, Time, 0, is_first, 1, true);
					}
				}
			}
			if(train_no != GetTopBody()) {
				Time *= 0.75f;
			}
			BodyList[train_no].ToDriftRailLine = to_rail_pos;
			BodyList[train_no].SetToRail(track, 1, is_stiff, Time, mBtlTrain.OrgInfo.Jump);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets eKutenStart, which the next UpdateInit passes to every car as SetDrift2 and then
	/// clears.
	/// </summary>
	private void SetDrift2() {

		SetDrift2(1f);

		mBtlTrain.SetFlg(BtlTrain.eBtlTrainFlg.eKutenStart);
		PlayBackDrift();
	}

	bool OneWheelDrift_R(int train_no, bool no_speed = false) {
		if(IsSpeedMin(train_no)) {
			return false;
		}
		return BodyList[train_no].OneWheelDrift_R();
	}
	bool OneWheelDrift_L(int train_no, bool no_speed = false) {
		if(IsSpeedMin(train_no)) {
			return false;
		}
		return BodyList[train_no].OneWheelDrift_L();
	}

	/// <summary>
	/// True when |speed| is below GameSpeed, zero included. For example, with GameSpeed 1, both 0.5
	/// and −0.5 count as minimum and 1 does not.
	/// </summary>
	bool IsSpeedMin(int train_no) {
		return ((BodyList[train_no].m_BodySpeed >= 0 && 
				BodyList[train_no].m_BodySpeed < cGameMgr.Instance.GameSpeed()) ||
				(BodyList[train_no].m_BodySpeed <= 0 && 
				BodyList[train_no].m_BodySpeed > -cGameMgr.Instance.GameSpeed()) );
	}

	/// <summary>
	/// A track copied from its parent cannot be shifted; only a front-track request with
	/// is_back_track is turned into a back drift. Otherwise the rail is checked on the side given
	/// by the sign of dir, and dir 0 never succeeds.
	/// </summary>
	public bool SetTrainDrift(int train_no, int track_no, bool jump_flg, float move_frame, float jump_h, bool is_back_track, int dir, bool is_search) {
		if(BodyList[train_no].pTrack(track_no).CopyParentTrack != null) {
			if(track_no == 0 && is_back_track) {
				BodyList[train_no].FrontDrift_To_BackDrift(180, jump_flg, move_frame, jump_h, is_back_track, dir);
				return true;
			}
			return false;
		}
		bool is_ok = false;
		if(dir > 0) {
			is_ok = BodyList[train_no].ChkRight_Rail(track_no);
		}
		else	if(dir < 0) {
			is_ok = BodyList[train_no].ChkLeft_Rail(track_no);
		}
		if(is_ok) {
			BodyList[train_no].SetToRail(track_no, dir, jump_flg, move_frame, jump_h);
			// On success, a rear-track move with is_back_track flags the next car and makes it
			// search for its front track within 60. On failure with is_search, this car keeps
			// searching for the target instead.
			if(track_no == 0 && is_back_track) {
				BodyList[train_no].FrontDrift_To_BackDrift(180, jump_flg, move_frame, jump_h, is_back_track, dir);
				return true;
			}
			else	if(track_no > 0 && is_back_track) {
				if(train_no < (BodyList.Length - 1)) {
					BodyList[train_no + 1].SetBtlFlg(TrainBody.eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT, true);
					BodyList[train_no + 1].SearchDrift(0, 60f, jump_flg, move_frame, jump_h, is_back_track, dir);
				}
			}
			return true;
		}
		else {
			if(is_search) {
				BodyList[train_no].SearchDrift(track_no, 60f, jump_flg, move_frame, jump_h, is_back_track, dir);
			}
		}
		return false;
	}

    #endregion

    #region Camera Proc


	public void SetWindowRain(int rain_pow) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].SetWindowRain(rain_pow);
		}
	}

	public void SetRainRate(float rain_pow) {
		for(int i=0; i < BodyList.Length; i++) {
			BodyList[i].SetRainRate(rain_pow);
		}
	}

	public void CamModeChange(int cam_index) {
		mTrainCamPos.CamModeChange(cam_index);
	}

	/// <summary>
	/// The camera always follows car 0.
	/// </summary>
	public void UpdateTrainCam(Camera scene_cam) {
		mTrainCamPos.UpdateTrainCam(scene_cam, BodyList[0].CamTargetPos, BodyList[0]);
	}

	/// <summary>
	/// Each sound helper prefers TrainSound and otherwise plays a one-shot on the chosen car's
	/// track audio source, when that source exists.
	/// </summary>
	public void PlayBackDrift() {
		if(mTrainSound != null) {
			mTrainSound.PlayBackDrift();
		}
		else if(GetTopTrainBody().pTrack(0).BodySound != null) {
			GetTopTrainBody().pTrack(0).BodySound.PlayOneShot(cGameMgr.Instance.SoundMgr.BackDrift);
		}
	}

	void PlayBreakeOut() {
		if(mTrainSound != null) {
			mTrainSound.PlayBreakeOut();
		}
		else {
			// The random clip index is drawn even when there is no audio source to play it.
			int rnd = Random.Range(0, cGameMgr.Instance.SoundMgr.BrakeOut.Length);
			if(GetTopTrainBody().pTrack(0).BodySound != null) {
				GetTopTrainBody().pTrack(0).BodySound.PlayOneShot(cGameMgr.Instance.SoundMgr.BrakeOut[rnd]);
			}
		}
	}

	public void PlayOneWheel() {
		if(mTrainSound != null) {
			mTrainSound.PlayOneWheel();
		}
		else if(GetTopTrainBody().pTrack(0).BodySound != null) {
			GetTopTrainBody().pTrack(0).BodySound.PlayOneShot(cGameMgr.Instance.SoundMgr.OneTrack);
		}
	}

	public void PlayClash(int org_no) {
		if(mTrainSound != null) {
			mTrainSound.PlayClash(org_no);
		}
		else if(BodyList[org_no].pTrack(0).BodySound != null) {
			int rnd = Random.Range(0, cGameMgr.Instance.SoundMgr.Clash.Length);
			BodyList[org_no].pTrack(0).BodySound.PlayOneShot(cGameMgr.Instance.SoundMgr.Clash[rnd]);
		}
	}

	public void PlayRainHit(int org_no) {
		if(mTrainSound != null) {
			mTrainSound.PlayRainHit(org_no);
		}
		else if(BodyList[org_no].pTrack(0).BodySound != null) {
			int rnd = Random.Range(0, cGameMgr.Instance.SoundMgr.RainHit.Length);
			BodyList[org_no].pTrack(0).BodySound.PlayOneShot(cGameMgr.Instance.SoundMgr.RainHit[rnd]);
		}
	}

	/// <summary>
	/// TrainSound is used only for car 0; other cars always use their own track's audio source.
	/// </summary>
	public void PlayJump(int org_no, int track_no) {
		if(org_no == 0 && mTrainSound != null) {
			mTrainSound.PlayJump();
		}
		else if(BodyList[org_no].pTrack(track_no).BodySound != null) {
			BodyList[org_no].pTrack(track_no).BodySound.PlayOneShot(cGameMgr.Instance.SoundMgr.Jump);
		}
	}

	public void PlayLideOn(int org_no) {
		if(org_no == 0 && mTrainSound != null) {
			mTrainSound.PlayLideOn();
		}
		else if(BodyList[org_no].pTrack(0).BodySound != null) {
			BodyList[org_no].pTrack(0).BodySound.PlayOneShot(cGameMgr.Instance.SoundMgr.LideOn);
		}
	}

	/// <summary>
	/// The dip depth scales with the cached speed. For example, speed 20 gives −2 over 0.3, and
	/// Breake re-arms it each time the 0.3 countdown runs out.
	/// </summary>
	public void SetFrontSuspention() {
		FTrack_Suspention.Set(cInter.eInter.eSub, -GetSpeed() * 0.1f, 0.3f);
		FrontSuspentionTime = 0.3f;
	}

	/// <summary>
	/// Half the front depth: speed 20 gives −1. StartUpdate re-arms it while no brake is applied.
	/// </summary>
	public void SetBackSuspention() {
		BTrack_Suspention.Set(cInter.eInter.eSub, -GetSpeed() * 0.05f, 0.3f);
		BackSuspentionTime = 0.3f;
	}
    #endregion
}
