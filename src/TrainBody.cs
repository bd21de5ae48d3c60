/*
 * Drives one car of a train each frame. Add turns the speed it is given into m_Add and
 * m_BodySpeed; TrainBodyUpdate advances the shake, jump and sideways-slide curves, then
 * UpDateBodyParam moves every TrainTrack, places BodyPos and adds curve derailment in ChkOut.
 * Battle state lives in the bit set m_TrainBtlFlg, indexed by eTrailBtlFlg, and almost every
 * method both reads and writes it, so the order of flag changes matters. A line change sets
 * eTBF_CNG_F_TRACK or eTBF_CNG_B_TRACK in SetDriftTrack and clears it in ChangeLineEnd; a
 * derailment sets eTBF_R_OUT or eTBF_L_OUT in R_Out/L_Out and clears it when OutRunProc lands the
 * car. Line changes borrow the single spare DriftTrack, one truck at a time, and collision
 * callbacks settle contacts with other trains through SwapSpeed and with ambient objects through
 * the Amb methods.
 */
using UnityEngine;
using System.Collections.Generic;

//1列車の処理
public class TrainBody : MonoBehaviour
{
	/// <summary>
	/// Each value is a bit index passed as an int to m_TrainBtlFlg.SetFlg/ChkFlg. Inserting or
	/// reordering values moves every later bit, so any code that stores or compares flag positions
	/// would then read a different flag. eTBF_MAX only marks the end of the list.
	/// </summary>
	public enum eTrailBtlFlg {
		eTBF_CNG_F_TRACK,//前のにレールに移動中
		eTBF_CNG_B_TRACK,//前後のにレールに移動中
		eTBF_DRIFT,//ドリフトフラグ
		eTBF_JMP_F_TRACK,//車輪間フラグ
		eTBF_JMP_B_TRACK,//前後車輪間フラグ
		eTBF_F_DRIFT_TO_B_DRIFT,//前輪切り替え→後輪切り替え
		eTBF_F_DRIFT_TO_B_DRIFT_END_RESEARV,//前輪切り替え→後輪切り替え
		eTBF_SEARCH_DRIFT_FRONT,//移動可能前車軸検索
		eTBF_SEARCH_DRIFT_BACK,//移動可能後車輪検索
		eTBF_R_MOVE,//Rで移動中
		eTBF_L_MOVE,//Lで移動中
		eTBF_BR_MOVE,//後輪Rで移動中
		eTBF_BL_MOVE,//後輪Lで移動中
		eTBF_BR_COMP_TO_END,//後輪Rで移動完了
		eTBF_BL_COMP_TO_END,//後輪Lで移動完了
		eTBF_1WHEEL_DRIFT_R,//片輪ドリフト中
		eTBF_1WHEEL_DRIFT_L,//片輪ドリフト中
		eTBG_HAKO,//制限に引っかかった
		eTBF_R_FIRE,//火花（R方面）
		eTBF_L_FIRE,//火花（L方面）
		eTBF_R_WHEEL,//横転 破損パーツがＬ
		eTBF_L_WHEEL,//横転 破損パーツがR
		eTBF_RET_WHEEL,//元に戻しています
		eTBF_FIT_R_FIRE,//常時火花R
		eTBF_FIT_L_FIRE,//常時火花L
		eTBF_FIRE_BREAKE,//火花ブレーキ
		eTBF_BOOST,//ブースト
		eTBF_KUTEN,//空転
		eTBF_ST_FIRE,//スタートダッシュ火花
		eTBF_R_ATK,//Rから攻撃
		eTBF_L_ATK,//Lから攻撃
		eTBF_CLASH,//衝突
		eTBF_CLASH_LINE_CNG,//脱線して線路変更
		eTBF_NO_OUTRUN,//脱線無効
		eTBF_ALL_FIT,//全車輪固定
		eTBF_R_OUT,//Rに脱線
		eTBF_L_OUT,//Lに脱線
		eTBF_OUTRUN_JUMP,//脱線ジャンプ中
		eTBF_BIG_LEN,//前の車両との距離が大きく開いている
		eTBG_FRONT_TRAIN_NO_RUN,//前車が走行していない
		eTBF_TRACK_LEN,//レール長
		eTBF_CLASH_FLY,//ぶつかってとんでいる中
		eTBF_HI_JUMP,//ハイジャンプスタート
		eTBF_HI_JUMP_NOW,//ハイジャンプ中
		eTBF_LV_JUMP,//LVジャンプ
		eTBF_HUMIKIRI,//踏切
		eTBF_BRIDGE,//橋
		eTBF_DOSAN_AREA,//土山エリア
		eTBF_DOSAN_ENABLE,//土山
		eTBF_DOSAN_SKY,//土山
		eTBF_DOSAN_BOUND_F,//土山バウンド
		eTBF_DOSAN_BOUND_B,//土山バウンド
		eTBF_CLASH_CAM_TAGE,//カメラフォーカス中
		eTBF_STOP,//停車
		eTBF_TRACK_CAUTION,//対向車線合流
		eTBF_TRACK_ERR,//対象の車線にレールがない
		eTBF_CLASH_STOP,//衝突して停止中
		eTBF_ONE_DRIFT_FALSE,//片輪ドリフトできない路線orドリフト中に前方にドリフトできない路線を検知
		eTBF_TRACK_MOVE,//路線移動中（上下のずれ）
		eTBF_LIGHT_OFF,//ライト停止
		eTBF_SCRIPT_KATARIN,//Script脱線
		eTBF_MAX,
	};

	/// <summary>
	/// Carried by TrainCollision.ColliderType. BodyHit branches on Front, Back, Left and Right, and
	/// the Amb methods ignore every contact that is not on the Front collider.
	/// </summary>
	public enum eTrainCollider
	{
		Front,
		Left,
		Right,
		Back,
		Top,
		AMBObj,
    StopDriftAMBObj,
    StopAMBObj,
	}

	//------------------------------------------------------------------------
	//	一両（インスペクター表示用）
	//------------------------------------------------------------------------
	[Button("BodyL", "左揺らし")]
	public int body_l;
	[Button("BodyR", "右揺らし")]
	public int body_r;
	[Button("BodyUD", "上下揺らし")]
	public int body_ud;
	[Button("AddFire_L", "左火花")]
	public int fire_l;
	[Button("AddFire_R", "右火花")]
	public int fire_r;
	[Button("L_Out", "左脱線")]
	public int out_l;
	[Button("R_Out", "右脱線")]
	public int out_r;
	//------------------------------------------------------------------------
	//	一両（インスペクター表示用）
	//------------------------------------------------------------------------

	private void BodyL()
	{
		Set_BodyLR(1);
	}

	private void BodyR()
	{
		Set_BodyLR(-1);
	}

	private void BodyUD()
	{
		// no_speed is false here, so the amplitude factor 1 is used as given, whatever the current
		// speed.
		Set_UpDown(1f,false);
	}

	private void AddFire_L()
	{
		// Runs for track indices 0 and 1. Add_FireObj drops an index past m_Track.Length, so a
		// one-track car shows only the front sparks.
		for (int l = 0; l < 2; l++)	Add_FireObj(-1, l);
	}

	private void AddFire_R()
	{
		for (int r = 0; r < 2; r++)	Add_FireObj(1, r);
	}

  public float GetSpeed()
  {
    // Refreshed by Add each frame and includes the game-speed scale; GetSpeedNoTimeScale returns
    // the same value with GameSpeed divided back out.
    return m_BodySpeed;
  }

  public float GetSpeedNoTimeScale()
  {
    return m_BodySpeedNoTimeScale;
  }

  public void SetWiper(bool flg)
  {
    mTrainBodyData.SetWiper(flg);
  }

	public void SetWindowRain(int rain_pow)
	{
		mTrainBodyData.SetWindowRain(rain_pow);
	}

	public void SetRainRate(float rate)
	{
		mTrainBodyData.SetRainRate(rate);
	}

	public void SetRainEvent(EventChecker p)
	{
		mTrainBodyData.mRainBound.Add(p);
	}

	float wnd_rain_norm_time = 0;
	/// <summary>
	/// Keeps the longest pending window-rain timer. With 1.2 left, a call with 2 raises it to 2,
	/// while a call with 0.5 leaves 1.2. TrainBodyUpdate counts it down while the rain flag is on
	/// and calls SetWindowRain(1) once it reaches zero.
	/// </summary>
	private void ToNorm_WindowRain(float t)
	{
		if (t > wnd_rain_norm_time)
		{
			wnd_rain_norm_time = t;
		}
	}

	/// <summary>
	/// Counted down by update_speed in TrainBodyUpdate. While it is above 0, ToFly ignores
	/// requests; InitPos sets it to 3 after each placement.
	/// </summary>
	float NoFryTime = 0;
	private void SetNoFryTime(float t)
	{
		NoFryTime = t;
	}

	/// <summary>
	/// The flag is raised before m_ScriptKatarin is set, so GetWheelBank already returns the script
	/// curve's own current value (or 0 while derailed) as the start point, and a new script tilt
	/// continues from the old one. MathOutParam then advances the curve and drops the flag once it
	/// stops at 0 with a last value of 0.
	/// </summary>
	public void SetKatarin(float to, float t, cInter.eInter inter)
	{
		SetBtlFlg(eTrailBtlFlg.eTBF_SCRIPT_KATARIN, true);
		m_ScriptKatarin.Set(inter, GetWheelBank(), to, t);
	}

	public float GetLineChangePer() { return m_pLineChangePer.Get(); }

	/// <summary>
	/// Per-track drift reservation, created in InitTrackParam with one entry per m_Track slot.
	/// SearchDrift, ChkDriftRail, FrontDrift_To_BackDrift and ChangeLineEnd share these records by
	/// index.
	/// </summary>
	DriftParam pDriftParam(int t)
	{
		if (t < 0 || t >= m_Track.Length)
		{
      Debug.LogError("pDriftParam パラメーターが異常です");
    }
		return m_pDriftParam[t];
  }

  public int GetTopRail()
  {
    return FrontWheeleRail;
  }

  /// <summary>
  /// Rail line under the first track's front wheel; FrontWheeleRail holds the RailIndex of this
  /// line's Parent as ChkRailFlg last saw it.
  /// </summary>
  public RailLine GetTopRailLine()
  {
    return pTrack(0).FrontWheel.NowRail;
  }
  // 車両の親指定用のパラメーター =====================================
  public TrainOrgInfo mOrgInfo = null;  // 列車一覧インフォ
  public TrainOrg mParentOrg = null;    //親の編成の指定
  /// <summary>
  /// Bit mask written through SetFlg_FromOrg and zeroed by InitBtlParam; ChkFlg treats it as true
  /// when any bit of the tested mask is set.
  /// </summary>
  public ulong m_TrainFlg = 0;          //内部的処理用フラグ（親から）
  public int m_OrgNo = -1;              //車両番号
  /// <summary>
  /// Car ahead in the same formation. ClashStop copies its m_Add, and SetDriftTrack aims this car's
  /// spare track at its DriftTrack joint while that one is active.
  /// </summary>
  public TrainBody PrevTrainBody = null; //その前にあった車両
  public int m_OuhukuLine = 0;          //往復かどうか
  // 車両の親指定用のパラメーター =====================================
  public cBit32Array m_TrainBtlFlg = new cBit32Array(2);//バトル用のフラグ
	
  //車輪関係
  public TrainTrack[] m_Track = null;  //[0]前 [1]後 の順番

  //スピード
  private cInter m_PrivateSpeedPer = new cInter();      //[スピードの変化の比率]NowSpeed*(getOffsetRailPer＋m_PrivateSpeedPer)   
  /// <summary>
  /// Return curve that MathOutParam starts from the clamped bank toward 0; GetWheelBank reads it
  /// while eTBF_RET_WHEEL is set.
  /// </summary>
  private cInter m_OutBank = new cInter();              //脱線して戻ってくるときのバンク
  private cInter m_ScriptKatarin = new cInter();        //Script上での脱線
  /// <summary>
  /// Eased toward -2 × GetWheelBank in SetTrackFireFlg. Its sign decides which side's sparks are
  /// suppressed, and its value is handed to the wheels.
  /// </summary>
  public cInter m_WheelBank = new cInter();             //各車輪へ現在のバンク量を渡します

  public float m_Add;                 //秒間移動量
  public float m_Add_Per;             //移動量の比率
  public float m_Old_Add_Per;
  /// <summary>
  /// m_Add × speed_add_per × MgrUpdate_FPS, written by Add; fire, derail and camera code read it
  /// through GetSpeed.
  /// </summary>
  public float m_BodySpeed;
  public float m_BodySpeedNoTimeScale;
  private float m_FrontJointLength;
  public float BodyLength;
  /// <summary>
  /// Counted down in SetTrackFireFlg. While it is above 0, the curvature spark threshold becomes
  /// -1, so every grounded truck sparks.
  /// </summary>
  private float m_FireTime;           //火花発生間隔

  public PantaData m_Panta = null;                      //パンタのパラメーター
  /// <summary>
  /// Single spare track that runs on the target line during a change. It is active only between
  /// SetDriftTrack and ChangeLineEnd, and UpDateBodyParam treats its active state as "line change
  /// running".
  /// </summary>
  public TrainTrack DriftTrack = null;                  //ドリフト時のTrainTrack
	public TrackSpring mTrackSpring = null;								//TrackのSpring計算用

  //本体
  public GameObject BodyPos = null;
  public Transform BodyDir = null;//振動用
  public Transform BodyRotZ = null;//振動用
  public GameObject MdlTree = null;//見えてるオブジェ
  public GameObject PantaTree = null;
	public bool InitPosFlg = false;//初期化済みフラグ
	public bool MathLengthFlg = false;							//計算用フラグ
  /// <summary>
  /// Written by MathLength from the local z of FJ and FT and half the front wheel length; BW_BJ is
  /// the same measure for BJ and BT, less track 1's offset.
  /// </summary>
  public float FW_FJ;//FT→BTとFT→FJの距離の差分
  public float BW_BJ;
  
  //車輪間
  public GameObject FT = null;
  public GameObject BT = null;
  public GameObject FJ = null;
  public GameObject BJ = null;
  public MeshCollider DriftFR = null;
  public MeshCollider DriftFL = null;
  public MeshCollider DriftBR = null;
  public MeshCollider DriftBL = null;
  RaycastHit DriftHitPos;//求めたポジション
  /// <summary>
  /// Closest Linecast hit found by ChkHitRail. Vector3.zero serves as "no hit yet", so
  /// ChkDrift(wheel, collider) resets it before each search.
  /// </summary>
  public Vector3 ToDriftPos = Vector3.zero;

  /// <summary>
  /// Search result: r is the rail line that was hit, and p is the distance from that line's start
  /// to the hit point. SetDriftTrack hands it to DriftTrack.ChangeRailPos.
  /// </summary>
  public RailPos ToDriftRailLine = new RailPos();

  public RailLine DebugToRail = null;
  public float DebugToRailPos = 0;
  
  //LateUpdate用ポジション
  public Transform BodyTopPos = null;
  public Transform BodyLastPos = null;

  //脱線
  [Header("脱線パラメーター")]
  public float m_RailOutParam = 0;//車輪で伝えられる脱線カーブ量
  /// <summary>
  /// Accumulated tilt, clamped to ±90 in MathOutParam. Past +2 it marks eTBF_L_WHEEL and past -2
  /// eTBF_R_WHEEL; OutRunProc compares it with the derail threshold.
  /// </summary>
  public float m_OutParam = 0;//-90〜90脱線計算用
  /// <summary>
  /// Grows while the per-update curve stays within ±0.3 and is capped at 0.5; reaching 0.5 starts
  /// the wheel's return to the rail. It falls back toward 0 on sharper curves.
  /// </summary>
  public float m_OutFrame = 0;//脱線処理用
  [Space(1)]
  private float m_Out_R_FitFrame = 0;//常時火花R
  private float m_Out_L_FitFrame = 0;//常時火花L
  /// <summary>
  /// Time left in a derailment, set by LR_Out. OutRunProc only counts it down while it is positive,
  /// and ends the derailment once it is at or below 0 and the offset curve has stopped.
  /// </summary>
  public float m_OutRunFrame = 0;//脱線中状態を指定する変数

 
  /// <summary>
  /// Sideways and downward offset of the trucks' OutBone while derailed; R_Out/L_Out start it and
  /// OutRunProc brings it back to zero.
  /// </summary>
  private cInter3D m_OutRunPos = new cInter3D();   //脱線したときのポジション
  private cInter m_OutRunAngle = new cInter();     //脱線したときの角度
  /// <summary>
  /// Sideways slide of the front truck during a one-wheel drift. It is added to the front truck's X
  /// in GetTrackOutRunPosX, and its stopping frame triggers EndOneDrift.
  /// </summary>
  private cInter m_OneWheelDriftX = new cInter();  //片輪ドリフトでの横移動
  /// <summary>
  /// Two-half weight that rises from 0 to 1 and back to 0 over each slide. StartOneDrift,
  /// ClashOneWheel, FrontMoveX and Clash_Fly all reload it.
  /// </summary>
  private cListInter m_OneWheelXPer = new cListInter();//上と同じく横移動（レール変更の補完率を間接的に外から入れるのをやめる）

  //カメラ用【カメラの座標】
  public Transform NormCamPos = null;
  public Transform BodyUpCam = null;
  public Transform DriverCamPos = null;
  public TrainWheel CamTarget = null;
  public TrainWheel ToCamTarget = null;
  public Vector3 CamTargetPos = Vector3.zero;
  
  //トラックスペシャルチェック
  public TrackOutCollider TrackCol = null;

  //TrainBodyDataのパラメータ
  public TrainBodyData mTrainBodyData;

  /// <summary>
  /// Jump height curves for the front and rear trucks. A curve that has not ended keeps its truck
  /// in the air; both must end before a line change or a clash flight can finish.
  /// </summary>
  private cListInter m_FrontJump = new cListInter();//ジャンプ高さ
  private cListInter m_RearJump = new cListInter();//ジャンプ高さ
  /// <summary>
  /// Weights that go 0→1→0 across a jump; UpDateBodyParam uses them to lerp the truck's jump
  /// rotation toward track 1's centre rotation.
  /// </summary>
  private cListInter m_FrontJumpPer = new cListInter();//ジャンプ高さ
  private cListInter m_RearJumpPer = new cListInter();//ジャンプ高さ
  /// <summary>
  /// Line-change progress read by TrackSpring and by the model-rotation lerps. It normally runs
  /// from 0 to 1, and after a clash from its current value back to 0.
  /// </summary>
  private cInter m_pLineChangePer = new cInter();//ライン変更比率
  private cInter3D LineChangeRotSub = new cInter3D();//ライン変更時の角度【現車線でのカメラ角度にレール角度か加減する】
  private cInter3D LineChangeCamPosSub = new cInter3D();//ライン変更時のカメラ位置【現車線でのカメラ位置にレール角度か加減する】
  private cListInter m_Body_UpDown = new cListInter();
  private cListInter m_Body_LR = new cListInter();//ボディの移動（ふらつき）[0]→[4]状態
  /// <summary>
  /// Z spin of BodyRotZ, driven by Set_SideAngle. TrainBodyUpdate resets it to 0 once it stops,
  /// unless eTBF_TRACK_MOVE is set.
  /// </summary>
  private cInter m_ZDir = new cInter();//Zの移動（脱線時のスピン）
  private cInter m_HurikoDir = new cInter();//ふりこのスイングで移動
  private RailChkInt m_HurikoRailChk = new RailChkInt();//ふりこ

  /// <summary>
  /// One offset curve per track, advanced while eTBF_TRACK_MOVE is set; the flag clears only when
  /// all of them rest at zero.
  /// </summary>
  private cInter3D[] m_pTrackOffset;//路線移動（上下のずれ）
  private int m_Huriko;  //ふらつき
  private DriftParam[] m_pDriftParam;
  private RailLine MathRail;
  public float ParentBodyLength;
  private int clash_lv;
  private float spaerk;
  private float carb0;
  private float carb1;
  private float ret;
  private int front_r;
  private int front_n;
  private int back_r;
  private int back_n;
  public float IsClashFry;
  private float speed_per;

  public List<GameObject> ChangeLayerList = new List<GameObject>();//レイヤー変更に向くオブジェ

  public int Dir = 1; //進行方向

  /// <summary>
  /// RailIndex seen by ChkRailFlg on the previous check. InitPos seeds it, so the first frame after
  /// placement does not count as entering a new rail.
  /// </summary>
  int FrontWheeleRail = -1;   //現在の先頭車輪のレールナンバー
  int OldFrontWheeleRail = -1;//前のフレームの先頭車輪のレールナンバー

  /// <summary>
  /// The list is built once: later calls return at once whatever layer they pass, so the first
  /// call's layer decides which objects ChangeLayer will retag. If nothing matched, the list stays
  /// empty and the next call searches again.
  /// </summary>
  public void CreateChangeLayerList(int search_layer)
  {
    //作成済みなら作らない
    if (ChangeLayerList.Count > 0) return;
    //探しているレイヤーに一致するオブジェからリストを作成する
    SearchLayer(gameObject, search_layer);
  }

  /// <summary>
  /// Depth-first over the whole hierarchy starting with obj itself, so the root object is included
  /// when its own layer matches.
  /// </summary>
  private void SearchLayer(GameObject obj, int search_layer)
  {
    //検索引っかかったらList作成
    if (obj.layer == search_layer) ChangeLayerList.Add(obj);
    foreach (Transform t in obj.transform)
    {
      SearchLayer(t.gameObject, search_layer);
    }
  }

  public void ChangeLayer(int to_layer)
  {
    for (int l = 0; l < ChangeLayerList.Count; l++)
    {
      ChangeLayerList[l].layer = to_layer;
    }
  }

  /// <summary>
  /// Pushes the direction to every track, the spare DriftTrack and the camera target so they all
  /// agree; ClashStop calls it with -Dir to turn the car around.
  /// </summary>
  public void ChangeDir(int dir)
  {
    Dir = dir;//進行方向を本体に保存
    for (int i = 0; i < m_Track.Length; i++) m_Track[i].ChangeDir(dir);
    if (DriftTrack != null) DriftTrack.ChangeDir(dir);//ドリフトトレインに渡す
    if (CamTarget != null) CamTarget.Dir = Dir;//カメラに渡す
  }

  Vector3 drift_track_pos = Vector3.zero;
  Vector3 local_pos = Vector3.zero;
  Vector3 track_v = Vector3.zero;

  /// <summary>
  /// Seeds the two four-segment shake curves as non-looping and marks them ended, so
  /// TrainBodyUpdate skips them until Set_UpDown or Set_BodyLR restarts them. The spare track
  /// starts hidden and silent, and all track sounds are switched off.
  /// </summary>
  void Awake()
  {
    InitBtlParam();
    m_Body_UpDown.Create(4);
    m_Body_UpDown.Set(0, cInter.eInter.eAddSub2, 0, -0.5f, 1);//ガタガタゆれ
    m_Body_UpDown.Set(1, cInter.eInter.eAddSub2, 0, 0.3f,  1);
    m_Body_UpDown.Set(2, cInter.eInter.eAddSub2, 0, -0.3f, 1);
    m_Body_UpDown.Set(3, cInter.eInter.eAddSub2, 0, 0, 1);
    m_Body_UpDown.SetLoop(false);
    m_Body_UpDown.SetEnd();
    m_Body_LR.Create(4);
    m_Body_LR.Set(0, cInter.eInter.eAddSub2, 0, -0.5f, 1);//ガタガタゆれ
    m_Body_LR.Set(1, cInter.eInter.eAddSub2, 0,  0.3f, 1);
    m_Body_LR.Set(2, cInter.eInter.eAddSub2, 0, -0.3f, 1 );
    m_Body_LR.Set(3, cInter.eInter.eAddSub2, 0, 0, 1);
    m_Body_LR.SetLoop(false);
    m_Body_LR.SetEnd();
    m_ZDir.Set();
    m_HurikoRailChk.CreateInt(Define.HURIKO_RAILCHK_CNT);
    if (DriftTrack != null)
    {
      DriftTrack.gameObject.SetActive(false);
      DriftTrack.SetActiveSound(false); 
    }
    SetActiveTrackSound(false, false);
  }

  //バトル用のパラメーターをゼロにする（再登場時）
  private void InitBtlParam()
  {
    // Clears every battle flag and per-run curve so a re-entering car starts from rest. It runs
    // from Awake and again from InitPos on each placement, which also resets m_Add to 0 and both
    // add ratios to 1.
    m_TrainFlg = 0;
    m_TrainBtlFlg.Init();//フラグクリア

    m_Add = 0;//秒間移動量
    m_Add_Per = 1;//移動量の違い
    m_Old_Add_Per = 1;

    // Private speed ratio held flat at 1. ToStop_PrivateSpeed lowers it, ToFull_PrivateSpeed
    // raises it, and Add multiplies m_Add by it each frame.
    m_PrivateSpeedPer.Set(cInter.eInter.eFlat, 1f, 1, 0);

    m_RailOutParam = 0;
    m_OutParam = 0;
    m_OutFrame = 0;

    m_Out_R_FitFrame = 0;
    m_Out_L_FitFrame = 0;

    m_OutBank.Set();
    m_ScriptKatarin.Set();

    m_OutRunPos.Set();
    m_OutRunAngle.Set();
    m_OneWheelDriftX.Set();
    // Each two-segment list is rebuilt from all-zero segments and left ended. SetFrontJump,
    // SetRearJump, LvJump or StartOneDrift later reload both segments and restart them.
    m_OneWheelXPer.Create(2);m_OneWheelXPer.Set(0, cInter.eInter.eSub, 0, 0, 0);m_OneWheelXPer.Set(1, cInter.eInter.eAdd, 0, 0, 0);
    m_OneWheelXPer.SetLoop(false);m_OneWheelXPer.SetEnd();
    m_FrontJump.Create(2);m_FrontJump.Set(0, cInter.eInter.eSub, 0, 0, 0);m_FrontJump.Set(1, cInter.eInter.eAdd, 0, 0, 0);
    m_FrontJump.SetLoop(false);m_FrontJump.SetEnd();
    m_RearJump.Create(2);m_RearJump.Set(0, cInter.eInter.eSub, 0, 0, 0);m_RearJump.Set(1, cInter.eInter.eAdd, 0, 0, 0);
    m_RearJump.SetLoop(false);m_RearJump.SetEnd();
    m_FrontJumpPer.Create(2);m_FrontJumpPer.Set(0, cInter.eInter.eSub, 0, 0);m_FrontJumpPer.Set(1, cInter.eInter.eSub, 0, 0);
    m_FrontJumpPer.SetLoop(false);m_FrontJumpPer.SetEnd();
    m_RearJumpPer.Create(2);m_RearJumpPer.Set(0, cInter.eInter.eSub, 0, 0);m_RearJumpPer.Set(1, cInter.eInter.eSub, 0, 0);
    m_RearJumpPer.SetLoop(false);m_RearJumpPer.SetEnd();

    m_Huriko = 0;  //ふらつき
    m_HurikoDir.Set(0);
	}

	/// <summary>
	/// While derailed the wheels get 0, and during a script tilt they get the script curve's raw
	/// value. Otherwise they get m_OutParam, or the return curve during eTBF_RET_WHEEL, clamped to
	/// MIN_BANK..MAX_BANK and scaled by speed below 1. For example, a clamped bank of 10 at
	/// unscaled speed 0.4 becomes 4.
	/// </summary>
	private float GetWheelBank()
	{
		if (IsOutRun()) return 0;
		ret = m_OutParam;
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_SCRIPT_KATARIN)) return m_ScriptKatarin.Get();
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_RET_WHEEL)) ret = m_OutBank.Get();
    if (ret < Define.MIN_BANK) ret = Define.MIN_BANK; else if (ret > Define.MAX_BANK) ret = Define.MAX_BANK;
    //速度が遅い場合は傾きを小さくして渡す
    if (GetSpeedNoTimeScale() < 1) ret *= GetSpeedNoTimeScale();
    return ret;
  }
 
  //初期化
  public void InitTrainBody(TrainOrg p, int org_no, TrainBody prev_body)
  {
		// Must run before InitTrackParam, which copies mOrgInfo into TrackCol. m_Track is only
		// allocated, with mOrgInfo.TrackCnt empty slots, when no array was assigned, so an array
		// set up in the scene is kept.
		mParentOrg = p;
    mOrgInfo = p.mBtlTrain.OrgInfo;
    PrevTrainBody = prev_body;

		m_OrgNo = org_no;

    if (m_Track == null || m_Track.Length <= 0) m_Track = new TrainTrack[mOrgInfo.TrackCnt];
    // World distance between FJ and BJ at the moment of the call; nothing in this class updates it
    // later.
    BodyLength = Vector3.Distance(FJ.transform.position, BJ.transform.position);

    InitBodyData();
  }

  public void SetBodyColLayer(int layer)
  {
    if (mTrainBodyData != null)
    {
      for (int t = 0; t < mTrainBodyData.ColList.Length; t++) mTrainBodyData.ColList[t].gameObject.layer = layer;
    }
  }

  public void InitBodyData()
  {
    if (mTrainBodyData != null) mTrainBodyData.InitTrainBodyData(mParentOrg);
  }

  public void TrainOrgCreateComp()
  {
    if (mTrainBodyData != null) mTrainBodyData.TrainOrgCreateComp();
	}

	/// <summary>
	/// Returns the distinct asset names of the non-null MeshTexList entries in first-seen order;
	/// for example, entries named a, null, a, b give [a, b].
	/// </summary>
	public List<string> GetAssetName()
	{
		List<string> ret = new List<string>();
		for (int m = 0; m < mTrainBodyData.MeshTexList.Length; m++)
		{
			if (mTrainBodyData.MeshTexList[m] != null)
			{
				if (ret.IndexOf(mTrainBodyData.MeshTexList[m].asset_name) < 0) ret.Add(mTrainBodyData.MeshTexList[m].asset_name);
			}
		}

		return ret;
	}

	/// <summary>
	/// Passes the same index to every non-null entry; what the index selects is up to MeshTexList's
	/// Change.
	/// </summary>
	public void ChangeForTex(int no)
	{
		for (int m = 0; m < mTrainBodyData.MeshTexList.Length; m++)
		{
			if (mTrainBodyData.MeshTexList[m] != null) mTrainBodyData.MeshTexList[m].Change(no);
		}
	}

  public void SetSound(AudioClip hurange_se, AudioClip breake_se)
  {
    for (int t = 0; t < m_Track.Length; t++)//トラックの数分ループ
    {
      m_Track[t].SetSound(hurange_se, breake_se);
			break;
		}
  }

  //カメラのターゲット作成
  public void CreateCamTarget()
  {
		// Creates two targets from one prefab. CamTarget follows this car's own rail; ToCamTarget
		// follows the spare track during a front change and is copied back into CamTarget in
		// ChangeLineEnd. Only ToCamTarget is reparented under the formation.
		CamTarget = mParentOrg.Mgr.CreateObject("Prefab/CamTarget").GetComponent<TrainWheel>();
    ToCamTarget = mParentOrg.Mgr.CreateObject("Prefab/CamTarget").GetComponent<TrainWheel>();
    cGameMgr.Instance.InitTransform(mParentOrg.transform, CamTarget.transform);
    cGameMgr.Instance.InitTransform(mParentOrg.transform, ToCamTarget.transform);
    ToCamTarget.transform.parent = mParentOrg.transform;//親の座標を継承させる
    CamTarget.name = mParentOrg.name + "CamTarget";
    ToCamTarget.name = mParentOrg.name + "ToCamTarget";
  }

  //車輪間のパラメーターを作成
  public void InitTrackParam()
  {
    // Each track gets a DriftParam and a MathTrackLength equal to the current FT–BT world
    // distance, and only tracks after the first get a length checker. The spare track always gets
    // one, because SetDriftTrack resets and copies it on every change. The TrackSpring made here
    // serves the rear-change branch of UpDateBodyParam.
    if (m_Track.Length > 0)
    {
      m_pDriftParam = new DriftParam[m_Track.Length];
      for (int i = 0; i < m_Track.Length; i++)
      {
        pTrack(i).ParentBody = this;//前後の制御の関係で親は自分自身になる
        m_pDriftParam[i] = new DriftParam();
        pTrack(i).MathTrackLength = Vector3.Distance(FT.transform.position, BT.transform.position);
        if (i > 0) pTrack(i).CreateTrackLengthChecker();
      }
    }
    DriftTrack.CreateTrackLengthChecker();//ドリフトは必要
		mTrackSpring = Instantiate(cGameMgr.Instance.TrackSpringPrefab);//スプリングパラメーター
		cGameMgr.Instance.InitTransform(transform, mTrackSpring.transform);
		TrackCol.mOrgInfo = mOrgInfo;
		TrackCol.Init();//スペシャルコリジョンにパラメーターを渡す
  }
	
  //トップの車輪間を受け渡す
  public TrainTrack pTrack(int no)
  {
    // No range check: index 0 is the front truck, and the last index is the rear one that BodyPos
    // follows.
    return m_Track[no];
  }

  public TrainTrack TopTrack()
  {
    return pTrack(0);
  }

  

  //アニメーション
  public void Add(float speed, float speed_add_per, float update_speed)//ナビで指定したスピード＋α
  {
    // While the formation has sudo_stop_50 or this car has eTBF_CLASH_STOP, the incoming speed is
    // ignored and m_Add keeps its last value, for example the one ClashStop set. Because m_Add is
    // still multiplied by the private ratio below, it compounds: at a ratio of 0.5 it halves on
    // every such frame.
    UpdatePrivateSpeedPer(update_speed);

    if (mParentOrg.mBtlTrain.ChkFlg((ulong)BtlTrain.eFlg.sudo_stop_50) || ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_STOP))
    {
			if (GetSpeed() > 0)
      {
	      m_Add_Per = 1.0f;
			}
    }
    else
    {
	    m_Add = speed;//加算するスピードをセットしておく
	    Init_AddPer();
		}

    AddHillParam();//坂道
    UpdateSpeedPer();

    m_Add *= GetPrivateSpeedPer();//{最後にスピードを]乗算する
	  
		// For example, m_Add 0.5, speed_add_per 1 and an MgrUpdate_FPS of 60 give 30; with
		// GameSpeed 0.25 the unscaled speed is 120.
		m_BodySpeed = m_Add * speed_add_per * cGameMgr.Instance.MgrUpdate_FPS;
    m_BodySpeedNoTimeScale = m_BodySpeed/ cGameMgr.Instance.GameSpeed();
	}

  /// <summary>
  /// Script-driven speed pins the ratio at 1. Otherwise it is 1 plus a hundredth of last frame's
  /// ratio, so a previous ratio of 1 gives 1.01.
  /// </summary>
  private void Init_AddPer()
  {
	  if (mParentOrg.mBtlTrain.IsScriptSpeed())
	  {
		  m_Add_Per = 1.0f;
		  return;
		}

	  m_Add_Per = 1.0f + m_Old_Add_Per * 0.01f;//1ターン遅れて登ることを考慮
  }

  //坂道にさしかかると強制的にスピードが変わる処理
  private void AddHillParam()
  {
    if (mParentOrg.mBtlTrain.IsScriptSpeed())
    {
      m_Add_Per = 1;
      return;
    }
  }

  //現在の比率を掛け算する
  private void AddSpeedPer(float per)
  {
    m_Add_Per *= per;
  }

  //速度比率を更新する
  void UpdateSpeedPer()
  {
    // A CPU in eCPU_TOP_AND_SPEED mode takes the ratio directly from the battle train. Either way
    // the value is stored in m_Old_Add_Per for Init_AddPer on the next frame.
    if (mParentOrg.mBtlTrain.m_CPUProc != null && mParentOrg.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_TOP_AND_SPEED)
    {
      m_Add_Per = mParentOrg.mBtlTrain.GetAddPer();
      m_Old_Add_Per = m_Add_Per;
      return;
    }
    m_Old_Add_Per = m_Add_Per;
  }

  //毎フレーム更新
  public void TrainBodyUpdate(float update_speed)
  {
    // Order matters. Body data runs first, then the queued drift retry, the pendulum rail check,
    // the shake and spin curves and both jump curves. The clash-flight end check needs both jumps
    // finished, and after it come rain, the no-fly timer and the track offsets. The running step
    // comes last and is skipped while eTBF_DOSAN_SKY is set.
    mTrainBodyData.UpdateProc(update_speed);

    ChkDriftRail(update_speed);

    m_HurikoRailChk.UpDate(update_speed);
    ChkHurikoRail();

    m_HurikoDir.UpDate(update_speed);

    if (!m_Body_UpDown.IsEnd()) m_Body_UpDown.UpDate(update_speed);
    if (!m_Body_LR.IsEnd()) m_Body_LR.UpDate(update_speed);
    if (!m_ZDir.IsStop())
    {
      m_ZDir.UpDate(update_speed);
      BodyRotZ.localRotation = Quaternion.Euler(0, 0, m_ZDir.Get());
    }

    if (!m_FrontJump.IsEnd())
    {
      m_FrontJump.UpDate(update_speed);
      m_FrontJumpPer.UpDate(update_speed);
      pTrack(0).SetJump(m_FrontJump.Get());
			// On the frame a jump lands in rain, the window goes to rain level 2 and stays there
			// for at least 2 units before the countdown below drops it to 1.
			if (m_FrontJump.IsEnd())
			{
				if (mTrainBodyData.RainRate > 0)
				{
					SetWindowRain(2);
					ToNorm_WindowRain(2);
				}
			}
    }

    if (!m_RearJump.IsEnd())
    {
      m_RearJump.UpDate(update_speed);
      m_RearJumpPer.UpDate(update_speed);
      pTrack(1).SetJump(m_RearJump.Get());
			if (m_RearJump.IsEnd())
			{
				if (mTrainBodyData.RainRate > 0)
				{
					SetWindowRain(2);
					ToNorm_WindowRain(2);
				}
			}
		}

    // A clash flight ends only after both jump curves have finished, so ClashFryEnd always sees
    // the car back on the rail height.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY) && m_FrontJump.IsEnd() && m_RearJump.IsEnd()) ClashFryEnd();

		if (cGameMgr.Instance.FlgChk(Define.MGR_FLG_RAIN))
		{
			// The rain particle rate is set back to 1 only while nothing moves the body: no drift,
			// shake or jump.
			if (!ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT) && m_Body_UpDown.IsEnd() && m_Body_LR.IsEnd() && m_FrontJump.IsEnd() && m_RearJump.IsEnd())
			{
				//絶対的な動きが無かった場合雨パーティクルの更新
				if (mTrainBodyData.RainRate > 0) mTrainBodyData.RateRainParticle(1);
			}
			//ガラス濡れ判別
			if (wnd_rain_norm_time > 0)
			{
				wnd_rain_norm_time -= update_speed;
				if (wnd_rain_norm_time <= 0 && mTrainBodyData.RainRate > 0) SetWindowRain(1);
			}
		}
		//脱線不可能時間の更新
		if (NoFryTime > 0) NoFryTime -= update_speed;

		//ドリフト中以外に角度が設定されていて止まった場合角度リセット
		if (!ChkBtlFlg(eTrailBtlFlg.eTBF_TRACK_MOVE) && m_ZDir.Get() != 0 && m_ZDir.IsStop()) m_ZDir.Set(0);

		// Every offset advances each frame, even after one has been found unfinished. end_check
		// stays true only if each offset has stopped at exactly (0,0,0), and only then does
		// eTBF_TRACK_MOVE clear.
		if (ChkBtlFlg(eTrailBtlFlg.eTBF_TRACK_MOVE))
		{
			bool end_check = true;
			for (int track = 0; track < m_Track.Length; track++)
			{
				m_pTrackOffset[track].UpDate(update_speed);
				if (end_check)
				{
					if (m_pTrackOffset[track].IsStop())
					{
						if (m_pTrackOffset[track].Get_X() == 0 && m_pTrackOffset[track].Get_Y() == 0 && m_pTrackOffset[track].Get_Z() == 0)
						{
							end_check = true;
						}
						else
						{
							end_check = false;
						}
					}
					else
					{
						end_check = false;
					}
				}
			}
			if (end_check) SetBtlFlg(eTrailBtlFlg.eTBF_TRACK_MOVE, false);
		}

		if (!ChkBtlFlg(eTrailBtlFlg.eTBF_DOSAN_SKY)) UpDateBodyParam(update_speed);//土山で飛んでいるなら走行処理は行わない

    m_Panta.UpdatePanta(GetSpeed() / cGameMgr.Instance.GameSpeed());
  }

	//後処理
	public void LateUpdateProc(float update_speed)
	{
		mTrainBodyData.LateUpdateProc(update_speed);
	}
	//走行処理
	private void UpDateBodyParam(float update_speed)
  {
		// Running step. It refreshes the drift and rail flags, advances a running line change and
		// one-wheel slide, and sets spark flags. It then moves the tracks and places the body and
		// camera, and finally adds curve derailment in ChkOut.
		mTrainBodyData.mBodyAudio.volume = cGameMgr.Instance.SoundVol();
		ChkDrift();
		ChkRailFlg();
		// CPU line hints are read only while the manager's CPU drift check flag is on.
		if (cGameMgr.Instance.FlgChk(Define.MGR_FLG_CPU_DRIFT_CHK)) ChkRailFlgEx();
		if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK))
		{
			m_pLineChangePer.UpDate(update_speed);
			LineChangeRotSub.UpDate(update_speed);
      LineChangeCamPosSub.UpDate(update_speed);

			// Waiting for both jumps keeps a car that is still in the air from being dropped onto
			// the new line mid-flight.
			if (m_pLineChangePer.IsStop() && m_FrontJump.IsEnd() && m_RearJump.IsEnd()) ChangeLineEnd();//末尾処理
		}
    if (IsOneWheelDrift() || IsOutRun())
    {
      if (!m_OneWheelDriftX.IsStop())
      {
        m_OneWheelXPer.UpDate(update_speed);
        m_OneWheelDriftX.UpDate(update_speed);
        // Fires once, on the frame the slide stops, whether it stopped at the side or back at
        // centre.
        if (m_OneWheelDriftX.IsStop()) EndOneDrift();
      }
		}
		
		SetTrackFireFlg(update_speed);

    // local_pos is reused: during the loop its y carries the front jump height for TrackSpring,
    // and afterwards it is overwritten with the body shake for BodyDir.
    local_pos = Vector3.zero;//BodyDirに渡す座標
    clash_lv = 0;
    //TrainTrackの親の初期化
    for (int t = 0; t < m_Track.Length; t++)
    {
			// clash_lv ends as the highest ClashLv among the tracks and picks the private speed
			// response after the loop.
			pTrack(t).AddTrack(update_speed, GetSpeed(), false);
			if (pTrack(t).ClashLv > clash_lv) clash_lv = pTrack(t).ClashLv;
      pTrack(t).TrackUpdate(update_speed, true);
      if (DriftTrack != null && DriftTrack.gameObject.activeSelf)
      {
        local_pos.y = m_FrontJump.Get();
        //ラインチェンジの計算
        //前車輪
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK) && t == 0)
        {
          // During a front change the spare track runs alongside track 0. TrackSpring blends the
          // two body positions by the change ratio, the truck model rotation is lerped the same
          // way, and track 1 is centred on the blended point so the rear follows the front across.
          DriftTrack.AddTrack(update_speed, GetSpeed(), false);
          DriftTrack.TrackUpdate(update_speed, false);
          TrackSpring.Set(pTrack(0).BodyPos.transform, DriftTrack.BodyPos.transform, local_pos, m_pLineChangePer.Get());
          pTrack(0).mTrackMdlData.transform.rotation = Quaternion.Lerp(pTrack(0).MdlTree.transform.rotation, DriftTrack.MdlTree.transform.rotation, m_pLineChangePer.Get());
          pTrack(1).ChangePosCenter(TrackSpring.Pos);//後車輪は前車輪のポジションに
        }
        //後車輪
        else if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_B_TRACK) && t == 1)
        {
          // During a rear change, mTrackSpring.MathPos blends track 1 toward the spare track using
          // track 0's body as reference, with the track length and that length less 0.05 as
          // limits. BodyPos is taken from its LookPos further down.
          DriftTrack.AddTrack(update_speed, GetSpeed(), false);
          DriftTrack.TrackUpdate(update_speed, false);
          //Lerpから球面補完に
					mTrackSpring.MathPos(pTrack(1).BodyPos.transform.position, DriftTrack.BodyPos.transform.position, local_pos, m_pLineChangePer.Get(), pTrack(0).BodyPos, 0.5f, pTrack(1).GetTrackLength(), pTrack(1).GetTrackLength() - 0.05f);
					pTrack(1).mTrackMdlData.transform.rotation = Quaternion.Lerp(pTrack(1).MdlTree.transform.rotation, DriftTrack.MdlTree.transform.rotation, m_pLineChangePer.Get());
        }
      }
    }
		// With no clash the speed recovers. With clash level 2 it ramps to 0 over 5 units, and
		// with any other non-zero level over 10 (see ToStop_PrivateSpeed).
		if (clash_lv == 0) ToFull_PrivateSpeed();
		else ToStop_PrivateSpeed(clash_lv == 2);//ロストの場合は[0];

    //レール変更中とクラッシュで飛んでいる間は車輪の角度処理を行わない
    if (!((DriftTrack != null && DriftTrack.gameObject.activeSelf) || ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY)))
    {
		  // While the front is airborne or sliding, track 0's jump rotation is lerped toward track
		  // 1's centre rotation by the jump weight (0 at take-off and landing, 1 at the peak). A
		  // one-wheel drift keeps it level because the truck itself is shifted sideways.
		  if (ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK) || !m_OneWheelDriftX.IsStop())
		  {
			  //片輪移動の場合は車輪も移動してるので前車輪の車輪角度は設定しない
        if (IsOneWheelDrift())
			  {
				  pTrack(0).TrackJumpRot.localRotation = Quaternion.identity;
			  }
			  else
			  {
				  pTrack(0).TrackJumpRot.localRotation = Quaternion.Lerp(Quaternion.identity, pTrack(1).CenterRot.transform.localRotation, m_FrontJumpPer.Get());
			  }
		  }
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_B_TRACK)) pTrack(1).TrackJumpRot.localRotation = Quaternion.Lerp(Quaternion.identity, pTrack(1).CenterRot.transform.localRotation, m_RearJumpPer.Get());
    }

    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_B_TRACK) && DriftTrack != null)
    {
      //後車輪変更中の台車のポジションはTrackSpringで球面補完したものを反映
			BodyPos.transform.position = mTrackSpring.LookPos.position;
      BodyPos.transform.rotation = mTrackSpring.LookPos.rotation;
    }
    else
    {
      // Outside a rear change the body rides the last track's centre; with two tracks that is
      // track 1.
      BodyPos.transform.position = pTrack(m_Track.Length - 1).CenterPos.transform.position;
      BodyPos.transform.rotation = pTrack(m_Track.Length - 1).CenterPos.transform.rotation;
    }

    local_pos.y = m_Body_UpDown.Get();
    BodyDir.localPosition = local_pos;
    BodyDir.localRotation = Quaternion.Euler(0, 0, m_Body_LR.Get());

		if (CamTarget != null) CamTarget.AddSpeed(GetSpeed());

		if (ToCamTarget != null && ToCamTarget.isActiveAndEnabled)
    {
      ToCamTarget.AddSpeed(GetSpeed());
      // While ToCamTarget is active, the camera aims at it plus LineChangeCamPosSub. That offset
      // starts at the gap between the old and new camera points and runs to zero, so the view
      // slides across instead of jumping.
      CamTargetPos = ToCamTarget.CamPos.position + LineChangeCamPosSub.Get();
    }
    else if (CamTarget != null)
    {
      CamTargetPos = CamTarget.CamPos.position;
    }
		ChkOut(update_speed);
	}

  //片輪ドリフト中に走れないレールに当たった場合
  private void ClashOneWheel()
  {
    // Aborts a one-wheel drift. The slide heads back to 0 over ChangeFrame, the weight runs from
    // its current value up to 1 and back to 0 in two halves, and a silent front hop of
    // ONETRACK_HIGHT starts.
    mParentOrg.PlayClash(m_OrgNo);
    m_OneWheelDriftX.Set(cInter.eInter.eSub, 0, mOrgInfo.ChangeFrame);
    float per = m_OneWheelXPer.Get();
    m_OneWheelXPer.Set(0, cInter.eInter.eSub, per, 1, mOrgInfo.ChangeFrame / 2f);
    m_OneWheelXPer.Set(1, cInter.eInter.eAdd, 1, 0, mOrgInfo.ChangeFrame / 2f);
    m_OneWheelXPer.ReStart();
    SetFrontJump(Define.ONETRACK_HIGHT, mOrgInfo.ChangeFrame, false, true);
  }

  //先頭車輪のレールのフラグチェック
  private void ChkRailFlg()
  {
    // Two checks run every frame. Drifting onto a NoDrift rail sends the car flying. A one-wheel
    // drift displaced beyond ±3 onto a OneWheelNG rail (any bone), an NG_L rail with BoneNo below
    // 100 or an NG_R rail with BoneNo above 0 aborts through ClashOneWheel.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT) && pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_NoDrift)) SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, true);
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L) && m_OneWheelDriftX.GetLast() != 0)
    {
      if (m_OneWheelDriftX.Get() > 3 || m_OneWheelDriftX.Get() < -3)
      {
        if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_OneWheelNG)) ClashOneWheel();
        if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_OneWheelNG_L) && pTrack(0).FrontWheel.NowRail.BoneNo < 100) ClashOneWheel();
        if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_OneWheelNG_R) && pTrack(0).FrontWheel.NowRail.BoneNo > 0) ClashOneWheel();
      }
    }
    //レールが変わった時だけ処理する
    if (FrontWheeleRail == pTrack(0).FrontWheel.NowRail.Parent.RailIndex) return;
    // Everything from here runs only on the frame the front wheel enters a rail with a different
    // parent RailIndex; the previous index is kept for the block comparison below.
    OldFrontWheeleRail = FrontWheeleRail;
    FrontWheeleRail = pTrack(0).FrontWheel.NowRail.Parent.RailIndex;

    // The bridge flag is re-evaluated on every new rail, so leaving a bridge rail clears it.
    SetBtlFlg(eTrailBtlFlg.eTBF_BRIDGE, false);
    if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_Bridge)) SetBtlFlg(eTrailBtlFlg.eTBF_BRIDGE, true);
    // On entering a NoDrift rail mid-drift the car also stops and turns around (ClashStop), on top
    // of the flight set above.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT) && pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_NoDrift)) ClashStop();
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L) && m_OneWheelDriftX.GetLast() != 0)
    {
      if (m_OneWheelDriftX.Get() > 3 || m_OneWheelDriftX.Get() < -3)
      {
        if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_OneWheelNG)) SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, true);
        if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_OneWheelNG_L) && pTrack(0).FrontWheel.NowRail.BoneNo < 100) SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, true);
        if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_OneWheelNG_R) && pTrack(0).FrontWheel.NowRail.BoneNo > 0) SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, true);
      }
    }
    //ブロックの切り替え
    if (mParentOrg.IsBlockCheker && m_OrgNo == 0 && mParentOrg.Mgr.mRailMgr.GetRail(FrontWheeleRail) != null && mParentOrg.Mgr.mRailMgr.GetRail(OldFrontWheeleRail) != null)
    {
      // Only the first car of a block-checking formation switches blocks. When both indices are
      // non-negative and their BlockNo differ, or only the new index is non-negative, ChangeBlock
      // gets the new rail's BlockNo. For example, moving from block 2 to block 3 calls
      // ChangeBlock(3, 1, 3).
      if (FrontWheeleRail >= 0 && OldFrontWheeleRail >= 0)
      {
        if (mParentOrg.Mgr.mRailMgr.GetRail(FrontWheeleRail).BlockNo != mParentOrg.Mgr.mRailMgr.GetRail(OldFrontWheeleRail).BlockNo)
        {
          mParentOrg.Mgr.mRailMgr.mRailBlockMgr.ChangeBlock(mParentOrg.Mgr.mRailMgr.GetRail(FrontWheeleRail).BlockNo, 1, 3);
        }
      }
      else if (FrontWheeleRail >= 0)
      {
        mParentOrg.Mgr.mRailMgr.mRailBlockMgr.ChangeBlock(mParentOrg.Mgr.mRailMgr.GetRail(FrontWheeleRail).BlockNo, 1, 3);
      }
    }
  }

  //CPUの先頭車両がレールのフラグに合わせて車線を変更する
  private void ChkRailFlgEx()
  {
    // Acts only for the CPU's first car, and not while a change or jump is running. Rail flags map
    // to ChkLeft_Rail/ChkRight_Rail on the formation, or to the pendulum when HurikoCnt is
    // non-zero, and several flags on one rail can each act in the same frame.
    if (mParentOrg.mBtlTrain.m_Controll != BtlTrain.eControll.eCONT_CPU || m_OrgNo != 0) return;
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK) || ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, eTrailBtlFlg.eTBF_JMP_B_TRACK)) return;

    //左へ
    if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_CPU_L) && !ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE, eTrailBtlFlg.eTBF_BR_MOVE))
    {
      // On a one-line rail it tries left first and falls back to the right on track 1. While
      // drifting it undoes the current move. Otherwise BoneNo / 100 against RailCnt - 1 picks the
      // side: with RailCnt 3 and BoneNo 150, 1 < 2, so it goes right.
      if (mOrgInfo.HurikoCnt != 0) mParentOrg.SetHuriko(-mOrgInfo.HurikoCnt);
      else if (pTrack(0).FrontWheel.NowRail.Parent.RailCnt == 1)
      {
        if (!mParentOrg.ChkLeft_Rail(m_OrgNo, 0, true, -1)) mParentOrg.ChkRight_Rail(m_OrgNo, 1, true, -1);
      }
      else if (ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT))
      {
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE)) mParentOrg.ChkLeft_Rail(m_OrgNo, 0, true, -1);
        else if (ChkBtlFlg(eTrailBtlFlg.eTBF_BL_MOVE)) mParentOrg.ChkRight_Rail(m_OrgNo, 1, true, -1);
      }
      else if (pTrack(0).FrontWheel.NowRail.BoneNo / 100 < pTrack(0).FrontWheel.NowRail.Parent.RailCnt - 1) mParentOrg.ChkRight_Rail(m_OrgNo, 1, true, -1);
      else mParentOrg.ChkLeft_Rail(m_OrgNo, 0, true, -1);
    }
    if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_CPU_L_Move) && !ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L))
    {
      if (mOrgInfo.HurikoCnt != 0) SetHuriko(-mOrgInfo.HurikoCnt);
      else mParentOrg.ChkLeft_Rail(m_OrgNo, -1, true, -1);
    }
    //右へ
    if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_CPU_R) && !ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_BL_MOVE))
    {
      if (mOrgInfo.HurikoCnt != 0) mParentOrg.SetHuriko(mOrgInfo.HurikoCnt);
      else if (pTrack(0).FrontWheel.NowRail.Parent.RailCnt == 1)
      {
        if (!mParentOrg.ChkRight_Rail(m_OrgNo, 0, true, -1)) mParentOrg.ChkLeft_Rail(m_OrgNo, 1, true, -1);
      }
      else if (ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT))
      {
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE)) mParentOrg.ChkRight_Rail(m_OrgNo, 0, true, -1);
        else if (ChkBtlFlg(eTrailBtlFlg.eTBF_BR_MOVE)) mParentOrg.ChkLeft_Rail(m_OrgNo, 1, true, -1);
      }
      else if (pTrack(0).FrontWheel.NowRail.BoneNo / 100 < pTrack(0).FrontWheel.NowRail.Parent.RailCnt - 1) mParentOrg.ChkRight_Rail(m_OrgNo, 0, true, -1);
      else mParentOrg.ChkLeft_Rail(m_OrgNo, 1, true, -1);
    }
    if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_CPU_R_Move) && !ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R))
    {
      if (mOrgInfo.HurikoCnt != 0) SetHuriko(mOrgInfo.HurikoCnt);
      else mParentOrg.ChkRight_Rail(m_OrgNo, -1, true, -1);
    }
    //中央へ戻す
    if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_CPU_Center))
    {
      if (mOrgInfo.HurikoCnt != 0) mParentOrg.SetHuriko(0);
      else if (ChkBtlFlg(eTrailBtlFlg.eTBF_BL_MOVE))
      {
        if (mParentOrg.mBtlTrain.m_CPUProc != null && mParentOrg.mBtlTrain.m_CPUProc.ChkFlg((ulong)CPUProc.eFlg.eFlg_LeftPriority)) mParentOrg.ChkLeft_Rail(m_OrgNo, 1, true, -1);
        else mParentOrg.ChkRight_Rail(m_OrgNo, 1, true, -1);
      }
      else if (ChkBtlFlg(eTrailBtlFlg.eTBF_BR_MOVE))
      {
        if (mParentOrg.mBtlTrain.m_CPUProc != null && mParentOrg.mBtlTrain.m_CPUProc.ChkFlg((ulong)CPUProc.eFlg.eFlg_RightPriority)) mParentOrg.ChkRight_Rail(m_OrgNo, 1, true, -1);
        else mParentOrg.ChkLeft_Rail(m_OrgNo, 1, true, -1);
      }
      else if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE))
      {
        if (mParentOrg.mBtlTrain.m_CPUProc != null && mParentOrg.mBtlTrain.m_CPUProc.ChkFlg((ulong)CPUProc.eFlg.eFlg_RightPriority)) mParentOrg.ChkRight_Rail(m_OrgNo, 0, true, -1);
        else mParentOrg.ChkLeft_Rail(m_OrgNo, 0, true, -1);
      }
      else if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE))
      {
        if (mParentOrg.mBtlTrain.m_CPUProc != null && mParentOrg.mBtlTrain.m_CPUProc.ChkFlg((ulong)CPUProc.eFlg.eFlg_LeftPriority)) mParentOrg.ChkLeft_Rail(m_OrgNo, 0, true, -1);
        else mParentOrg.ChkRight_Rail(m_OrgNo, 0, true, -1);
      }
    }
    //CPUの優先方向へ
    if (pTrack(0).FrontWheel.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_CPU_Side)
      && !ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK) && !ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, eTrailBtlFlg.eTBF_JMP_B_TRACK))
    {
      // Follows the CPU's priority side. It goes right when already moving or when BoneNo / 100 is
      // below RailCnt - 1; it goes left when moving or when BoneNo / 100 is at or above RailCnt -
      // 1.
      if (mParentOrg.mBtlTrain.m_CPUProc != null && mParentOrg.mBtlTrain.m_CPUProc.ChkFlg((ulong)CPUProc.eFlg.eFlg_RightPriority))
      {
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_L_MOVE) || pTrack(0).FrontWheel.NowRail.BoneNo / 100 < pTrack(0).FrontWheel.NowRail.Parent.RailCnt - 1) mParentOrg.ChkRight_Rail(m_OrgNo, 0, true, -1);
      }
      else if (mParentOrg.mBtlTrain.m_CPUProc != null && mParentOrg.mBtlTrain.m_CPUProc.ChkFlg((ulong)CPUProc.eFlg.eFlg_LeftPriority))
      {
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_L_MOVE) || pTrack(0).FrontWheel.NowRail.BoneNo / 100 >= pTrack(0).FrontWheel.NowRail.Parent.RailCnt - 1) mParentOrg.ChkLeft_Rail(m_OrgNo, 0, true, -1);
      }
    }
  }

  //脱線処理
  public void OutRunProc(float update_speed)
  {
    //攻撃を受けた場合の脱線
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_ATK))
    {
      // An attack flag is consumed on the frame it is read, even if the car is already derailed.
      // The derail side is mirrored when the formation runs backwards (IsBack).
      SetBtlFlg(eTrailBtlFlg.eTBF_L_ATK, false);
      if (!IsOutRun())
      {
        if (mParentOrg.IsBack()) L_Out();
        else R_Out();
      }
    }
    else if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_ATK))
    {
      SetBtlFlg(eTrailBtlFlg.eTBF_R_ATK, false);
      if (!IsOutRun())
      {
        if (mParentOrg.IsBack()) R_Out();
        else L_Out();
      }
    }
    //カーブでの脱線
    if (!ChkBtlFlg(eTrailBtlFlg.eTBF_NO_OUTRUN) && !IsOutRun())
    {
      // The threshold scales OutParam by the formation's two drift factors, and the fire brake
      // lets only 80% of the tilt count. With threshold 50, a tilt of 60 gives 48 and no derail,
      // while 70 gives 56 and derails. Positive tilt derails right and negative left, mirrored
      // when IsBack.
      float out_param = mOrgInfo.OutParam * mParentOrg.DriftAddPer() * mParentOrg.Drift2Per();
      float now_param = m_OutParam;
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_FIRE_BREAKE)) now_param *= 0.8f;
      if (now_param > out_param)
      {
        if (mParentOrg.IsBack()) L_Out();
        else R_Out();
      }
      else if (now_param < -out_param)
      {
        if (mParentOrg.IsBack()) R_Out();
        else L_Out();
      }
    }
    // LR_Out makes this value negative when IsBack, so the countdown is skipped and the end check
    // below waits only for m_OutRunPos to stop.
    if (m_OutRunFrame > 0) m_OutRunFrame -= update_speed;

    // While derailed, jumping back or one-wheel drifting, each truck's OutBone follows the derail
    // offset; the front truck adds the one-wheel slide and both add the front jump height.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_OUT, eTrailBtlFlg.eTBF_L_OUT, eTrailBtlFlg.eTBF_OUTRUN_JUMP) || IsOneWheelDrift())
    {
      if (!m_OutRunPos.IsStop()) m_OutRunPos.UpDate(update_speed);
      if (!m_OutRunAngle.IsStop()) m_OutRunAngle.UpDate(update_speed);
      for (int t = 0; t < m_Track.Length; t++)
      {
        track_v.x = GetTrackOutRunPosX(t);
        track_v.y = GetTrackOutRunPosY(t);
        pTrack(t).OutBone.localPosition = track_v;
      }
    }

    //脱線終了
    if (IsOutRun() && m_OutRunFrame <= 0 && m_OutRunPos.IsStop())
    {
      // Ending takes two passes. While the offset is non-zero and the car moves, offset and angle
      // return flat over OutRun_JumpFrame with a jump on both trucks (no jump during a clash
      // flight). Once the offset is 0, the car lands: shake, all derail and jump flags cleared,
      // sparks on both sides, OutBones zeroed. A stopped car stays derailed.
      if (m_OutRunPos.Get_X() != 0)
      {
        //ジャンプしてレールに戻る
        if (GetSpeed() != 0)
        {
          if (IsOneWheelDrift()) StartOneDrift(0, true);
          m_OutRunPos.Set(cInter.eInter.eFlat, Vector3.zero, mOrgInfo.OutRun_JumpFrame);
          m_OutRunAngle.Set(cInter.eInter.eFlat, 0, mOrgInfo.OutRun_JumpFrame);
          if (!ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY))
          {
            mParentOrg.PlayJump(m_OrgNo, 0);
            SetFrontJump(mOrgInfo.OutRun_Jump_Hight, mOrgInfo.OutRun_JumpFrame, false, true);
            SetRearJump(mOrgInfo.OutRun_Jump_Hight, mOrgInfo.OutRun_JumpFrame, false, true);
            SetBtlFlg(eTrailBtlFlg.eTBF_OUTRUN_JUMP, true);
          }
        }
      }
      else
      {
        //レールに着地
        Set_UpDown(1, true);
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_OUT)) Set_BodyLR(-1);
        else if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_OUT)) Set_BodyLR(1);
        m_OutParam = 0;
        m_OutFrame = 0;
        m_RailOutParam = 0;
        SetBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, eTrailBtlFlg.eTBF_L_WHEEL, eTrailBtlFlg.eTBF_RET_WHEEL, false);
        SetBtlFlg(eTrailBtlFlg.eTBF_R_OUT, eTrailBtlFlg.eTBF_L_OUT, eTrailBtlFlg.eTBF_OUTRUN_JUMP, false);
        SetBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, eTrailBtlFlg.eTBF_JMP_B_TRACK, false);
        SetWheelFire_R(Define.FIT_FIRE_FRAME);
        SetWheelFire_L(Define.FIT_FIRE_FRAME);
        AddFire_L();
        AddFire_R();
        for (int t = 0; t < m_Track.Length; t++) pTrack(t).OutBone.localPosition = Vector3.zero;
        mParentOrg.PlayLideOn(m_OrgNo);
      }
    }
  }

  //車体同士の衝突
  public void BodyClash()
  {
    // A clash during any change or jump marks eTBF_CLASH_LINE_CNG. SetLineChange then runs the
    // change ratio from its current value back to 0, and ChangeLineEnd leaves the truck on its old
    // line.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK) || ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, eTrailBtlFlg.eTBF_JMP_B_TRACK)) SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_LINE_CNG, true);
    if (IsRailOut_OK())
    {
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK)) SetFrontJump(mOrgInfo.Jump, mOrgInfo.ChangeFrame, false, true);
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_B_TRACK)) SetRearJump(mOrgInfo.Jump, mOrgInfo.ChangeFrame, false, true);
    }
    //レール変更中なら元のレールへ戻す
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK)) SetLineChange(0, mOrgInfo.ChangeFrame);
    else if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_B_TRACK)) SetLineChange(1, mOrgInfo.ChangeFrame);
  }

  //カーブによる脱線量の計算
  private void ChkOut(float update_speed)
  {
    // In the states IsRailOut_OK lists, no curve is added, but MathOutParam still runs so spark
    // timers and return curves keep moving. TrackCol only measures from the first car's position
    // update when this car is the first.
    if (IsRailOut_OK())
    {
      m_RailOutParam = 0;
      MathOutParam(update_speed);
      if (TrackCol != null && m_OrgNo == 0) TrackCol.UpdatePos();
      return;
    }
    // TrackCol reads the curve at the unscaled speed times FramePer. A drift on this car and one
    // on the lead car each multiply it by 0.05, and it is scaled by the absolute speed. A reading
    // of 0.2 at speed 3 with only this car drifting gives 0.2 × 0.05 × 3 = 0.03.
    if (TrackCol != null && GetSpeed() > 0) m_RailOutParam = TrackCol.ChkOut(GetSpeedNoTimeScale() * cGameMgr.Instance.FramePer);
    if (IsDrift() || IsOneWheelDrift()) m_RailOutParam *= 0.05f;
    if (IsTopDrift() || IsTopOneWheelDrift()) m_RailOutParam *= 0.05f;
    if (GetSpeedNoTimeScale() > 0) m_RailOutParam *= GetSpeedNoTimeScale();
    else m_RailOutParam *= -GetSpeedNoTimeScale();
    MathOutParam(update_speed);
  }

  private void MathOutParam(float update_speed)
  {
    // The per-update curve is turned into a per-second amount before the straight-running test and
    // the tilt sum below.
    m_RailOutParam *= cGameMgr.Instance.MgrUpdate_FPS;
    //常時火花の時間更新
    if (m_Out_R_FitFrame > 0)
    {
      m_Out_R_FitFrame -= update_speed;
      if (m_Out_R_FitFrame <= 0)
      {
        m_Out_R_FitFrame = 0;
        SetBtlFlg(eTrailBtlFlg.eTBF_FIT_R_FIRE, false);
      }
    }
    if (m_Out_L_FitFrame > 0)
    {
      m_Out_L_FitFrame -= update_speed;
      if (m_Out_L_FitFrame <= 0)
      {
        m_Out_L_FitFrame = 0;
        SetBtlFlg(eTrailBtlFlg.eTBF_FIT_L_FIRE, false);
      }
    }
    // Readings within ±0.3 count as straight running, so m_OutFrame climbs toward 0.5 and starts
    // the wheel return. Sharper readings drain it toward 0.
    if (m_RailOutParam <= 0.3f && m_RailOutParam >= -0.3f)
    {
      m_OutFrame += update_speed;
      if (m_OutFrame > 0.5f) m_OutFrame = 0.5f;
    }
    else if (m_OutFrame > 0)
    {
      m_OutFrame -= update_speed;
      if (m_OutFrame < 0) m_OutFrame = 0;
    }
    // force_outrun multiplies the curve by 50, so even gentle curves soon pass the derail
    // threshold.
    if (mParentOrg.mBtlTrain != null && mParentOrg.mBtlTrain.ChkFlg((ulong)BtlTrain.eFlg.force_outrun)) m_RailOutParam *= 50f;

    //片輪ドリフト中に逆カーブに入ったら攻撃扱い
    if (!IsRailOut_OK())
    {
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R))
      {
        // A one-wheel drift that meets a curve bending the other way, on both this wheel and its
        // previous one, raises the opposite attack flag. OutRunProc turns that flag into a
        // derailment the next time it runs.
        if (pTrack(0).FrontWheel.GetCarb_Y() < 0 && pTrack(0).FrontWheel.PrevWheel.GetCarb_Y() < 0 && !ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE)) SetBtlFlg(eTrailBtlFlg.eTBF_L_ATK, true);
      }
      else if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L))
      {
        if (pTrack(0).FrontWheel.GetCarb_Y() > 0 && pTrack(0).FrontWheel.PrevWheel.GetCarb_Y() > 0 && !ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE)) SetBtlFlg(eTrailBtlFlg.eTBF_R_ATK, true);
      }
    }

    // The tilt accumulates and is clamped to ±90; no_outrun zeroes it after the sum. Beyond +2 it
    // marks the left wheel flag and beyond -2 the right one; both may remain set if the tilt
    // swings across.
    m_OutParam += m_RailOutParam;
    if (mParentOrg.mBtlTrain != null && mParentOrg.mBtlTrain.ChkFlg((ulong)BtlTrain.eFlg.no_outrun))
    {
      m_RailOutParam *= 0.001f;
      m_OutParam = 0;
    }
    if (m_OutParam > 90) m_OutParam = 90;
    else if (m_OutParam < -90) m_OutParam = -90;

    if (m_OutParam > 2) SetBtlFlg(eTrailBtlFlg.eTBF_L_WHEEL, true);
    if (m_OutParam < -2) SetBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, true);

    // When the tilt is exactly 0 with no script tilt, a wheel that came down without the return
    // curve lands with fixed sparks on its own side. All wheel flags and m_OutFrame then reset.
    if (m_OutParam == 0 && m_ScriptKatarin.Get() == 0)
    {
      if (!ChkBtlFlg(eTrailBtlFlg.eTBF_RET_WHEEL))
      {
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL))
        {
          SetWheelFire_L(Define.FIT_FIRE_FRAME);
          AddFire_L();
        }
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_WHEEL))
        {
          SetWheelFire_R(Define.FIT_FIRE_FRAME);
          AddFire_R();
        }
      }
      SetBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, eTrailBtlFlg.eTBF_L_WHEEL, eTrailBtlFlg.eTBF_RET_WHEEL, false);
      m_OutFrame = 0;
    }

    //Script上での脱線
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_SCRIPT_KATARIN))
    {
      // For the script tilt the signs are the reverse of the curve tilt: positive marks the right
      // wheel. When the curve stops at 0 the flag is dropped (only if its last target was 0), and
      // the lifted side gets landing shake, sway and sparks.
      m_ScriptKatarin.UpDate(update_speed);
      if (m_ScriptKatarin.Get() > 2) SetBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, true);
      if (m_ScriptKatarin.Get() < -2) SetBtlFlg(eTrailBtlFlg.eTBF_L_WHEEL, true);
      if (m_ScriptKatarin.IsStop() && m_ScriptKatarin.Get() == 0)
      {
        if (m_ScriptKatarin.GetLast() == 0) SetBtlFlg(eTrailBtlFlg.eTBF_SCRIPT_KATARIN, false);
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_WHEEL))
        {
          SetWheelFire_R(Define.FIT_FIRE_FRAME);
          Set_UpDown(0.5f, true);
          Set_BodyLR(-1);
          AddFire_R();
        }
        else if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL))
        {
          SetWheelFire_L(Define.FIT_FIRE_FRAME);
          Set_UpDown(0.5f, true);
          Set_BodyLR(1);
          AddFire_L();
        }
        m_OutParam = 0;
        m_OutFrame = 0;
        m_RailOutParam = 0;
        SetBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, eTrailBtlFlg.eTBF_L_WHEEL, eTrailBtlFlg.eTBF_RET_WHEEL, false);
      }
    }

    //浮いた車輪を戻す
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_RET_WHEEL))
    {
      // Once the return curve stops, the lifted side lands with a half-size drop, a sway toward
      // the landing side and sparks, and all tilt state is zeroed.
      m_OutBank.UpDate(update_speed);
      if (m_OutBank.IsStop())
      {
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_WHEEL))
        {
          SetWheelFire_R(Define.FIT_FIRE_FRAME);
          Set_UpDown(0.5f, true);
          Set_BodyLR(-1);
          AddFire_R();
        }
        else if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL))
        {
          SetWheelFire_L(Define.FIT_FIRE_FRAME);
          Set_UpDown(0.5f, true);
          Set_BodyLR(1);
          AddFire_L();
        }
        m_OutParam = 0;
        m_OutFrame = 0;
        m_RailOutParam = 0;
        SetBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, eTrailBtlFlg.eTBF_L_WHEEL, eTrailBtlFlg.eTBF_RET_WHEEL, false);
      }
    }
    else if (ChkBtlFlg(eTrailBtlFlg.eTBF_FIRE_BREAKE))
    {
      // With the fire brake on, a lifted wheel comes down quickly: the return curve runs from the
      // clamped, speed-scaled bank over 0.2.
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, eTrailBtlFlg.eTBF_L_WHEEL))
      {
        float bank = m_OutParam;
        if (bank < Define.MIN_BANK) bank = Define.MIN_BANK; else if (bank > Define.MAX_BANK) bank = Define.MAX_BANK;
        if (GetSpeedNoTimeScale() < 1) bank *= GetSpeedNoTimeScale();
        SetBtlFlg(eTrailBtlFlg.eTBF_RET_WHEEL, true);
        m_OutBank.Set(cInter.eInter.eAdd, bank, 0, 0.2f);
      }
    }
    else if (m_OutFrame >= 0.5f)
    {
      // After 0.5 of straight running the wheel comes down over 1 with the eAdd4 curve, starting
      // from the same clamped and speed-scaled bank.
      float bank = m_OutParam;
      if (bank < Define.MIN_BANK) bank = Define.MIN_BANK; else if (bank > Define.MAX_BANK) bank = Define.MAX_BANK;
      if (GetSpeedNoTimeScale() < 1) bank *= GetSpeedNoTimeScale();
      SetBtlFlg(eTrailBtlFlg.eTBF_RET_WHEEL, true);
      m_OutBank.Set(cInter.eInter.eAdd4, bank, 0, 1);
    }
  }

  //レール上の位置の初期化
  public void InitRailPos(RailPos r, float parent_length, Transform target)
  {
    // Places track 0 on r, then InitPos resets state and settles every track. Cars after the
    // first, when their front track has no copy parent, get a length checker toward target at
    // parent_length.
    ParentBodyLength = parent_length;
    pTrack(0).InitRailPos(r);
    InitPos();
    if (CamTarget != null) UpdateCamTargetPos();
    if (m_OrgNo > 0 && pTrack(0).CopyParentTrack == null) pTrack(0).CreateBodyLengthChecker(ParentBodyLength, target);
  }

  public void InitRailBank()
  {
    for (int t = 0; t < m_Track.Length; t++) pTrack(t).InitRailBank();
  }

  private void InitPos()
  {
    // Full battle reset, then NoFryTime 3 so ToFly is ignored briefly. Every track is moved by
    // zero so it snaps to the rail before BodyPos copies the last track's centre.
    InitBtlParam();
    SetNoFryTime(3);
    InitBodyLR_UpDown();
    SetWheelFire_L(0);
    SetWheelFire_R(0);
    for (int t = 0; t < m_Track.Length; t++)
    {
      pTrack(t).AddTrack(0, 0, true);
      pTrack(t).TrackUpdate(0, false);
    }
    FrontWheeleRail = pTrack(0).FrontWheel.NowRail.Parent.RailIndex;
    BodyPos.transform.position = pTrack(m_Track.Length - 1).CenterPos.transform.position;
    BodyPos.transform.rotation = pTrack(m_Track.Length - 1).CenterPos.transform.rotation;
    if (m_Panta != null) m_Panta.HideSperk();
  }

  public void UpdateCamTargetPos()
  {
    // The target is placed 100 units along the rail in the running direction, behind the wheel
    // when Dir is -1.
    CamTarget.InitRailPos(pTrack(0).FrontWheel.GetRailPos(100f * Dir));
  }

  public void UpdateToCamTargetPos()
  {
    ToCamTarget.InitRailPos(DriftTrack.FrontWheel.GetRailPos(100f * Dir));
  }

  //フラグ処理
  public void SetFlg_FromOrg(ulong flg, bool b = true)
  {
    SetFlg(flg, b);
  }

  /// <summary>
  /// Sets or clears every bit of flg together. ChkFlg is true when any of them is set: for example,
  /// mask 0b110 against 0b010 is true.
  /// </summary>
  private void SetFlg(ulong flg, bool b = true)
  {
    if (b) m_TrainFlg |= flg;
    else m_TrainFlg &= ~flg;
  }

  private bool ChkFlg(ulong flg)
  {
    if ((m_TrainFlg & flg) > 0) return true;
    return false;
  }

  public void SetBtlFlg(eTrailBtlFlg f, bool b = true)
  {
    m_TrainBtlFlg.SetFlg((int)f, b);
  }

  public void SetBtlFlg(eTrailBtlFlg f1, eTrailBtlFlg f2, bool b = true)
  {
    m_TrainBtlFlg.SetFlg((int)f1, b);
    m_TrainBtlFlg.SetFlg((int)f2, b);
  }

  public void SetBtlFlg(eTrailBtlFlg f1, eTrailBtlFlg f2, eTrailBtlFlg f3, bool b = true)
  {
    m_TrainBtlFlg.SetFlg((int)f1, b);
    m_TrainBtlFlg.SetFlg((int)f2, b);
    m_TrainBtlFlg.SetFlg((int)f3, b);
  }

  public bool ChkBtlFlg(eTrailBtlFlg f)
  {
    return m_TrainBtlFlg.ChkFlg((int)f);
  }

  /// <summary>
  /// The multi-flag checks are ORs: true when any listed flag is set, so ChkBtlFlg(R_MOVE, L_MOVE)
  /// means moving either way.
  /// </summary>
  public bool ChkBtlFlg(eTrailBtlFlg f1, eTrailBtlFlg f2)
  {
    if (m_TrainBtlFlg.ChkFlg((int)f1) || m_TrainBtlFlg.ChkFlg((int)f2)) return true;
    return false;
  }

  public bool ChkBtlFlg(eTrailBtlFlg f1, eTrailBtlFlg f2, eTrailBtlFlg f3)
  {
    if (m_TrainBtlFlg.ChkFlg((int)f1) || m_TrainBtlFlg.ChkFlg((int)f2) || m_TrainBtlFlg.ChkFlg((int)f3)) return true;
    return false;
  }

  //車輪の火花フラグ
  private void SetTrackFireFlg(float update_frame)
  {
    // The bank eases toward -2 × GetWheelBank over 0.05. The summary side and start-fire flags are
    // then cleared and rebuilt from the first truck, and from the last one when there are at least
    // two.
    m_WheelBank.MathChangeEnd(cInter.eInter.eSub, -GetWheelBank() * 2f, 0.05f, false);
    m_WheelBank.UpDate(update_frame);
    SetBtlFlg(eTrailBtlFlg.eTBF_R_FIRE, eTrailBtlFlg.eTBF_L_FIRE, eTrailBtlFlg.eTBF_ST_FIRE, false);
    SetTrackFireFlg(update_frame, pTrack(0), m_FrontJump.Get());
    if (m_Track.Length < 2) return;
    SetTrackFireFlg(update_frame, pTrack(m_Track.Length - 1), m_RearJump.Get());
  }

  //火花フラグ 3:L 12:R 15:両側 240:ブレーキ
  private void SetTrackFireFlg(float update_frame, TrainTrack pt, float h)
  {
    // Curvature threshold: SPAERK_PARAM × update_frame × FramePer / GameSpeed.
    spaerk = Define.SPAERK_PARAM * update_frame * cGameMgr.Instance.FramePer / cGameMgr.Instance.GameSpeed();
    pt.InitFireFlg();
    if (m_FireTime > 0) m_FireTime -= update_frame;
    // In a blind formation the truck's flags stay cleared and the timer has already ticked, so no
    // sparks show.
    if (mParentOrg.IsBlind) return;
    //接地している場合のみ
    if (h == 0)
    {
      // While grounded, any of these states sparks both sides; the fire brake also adds brake
      // sparks.
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_FIRE_BREAKE, eTrailBtlFlg.eTBF_R_OUT, eTrailBtlFlg.eTBF_L_OUT)
        || ChkBtlFlg(eTrailBtlFlg.eTBF_BOOST, eTrailBtlFlg.eTBF_KUTEN, eTrailBtlFlg.eTBF_STOP)
        || ChkBtlFlg(eTrailBtlFlg.eTBF_ST_FIRE, eTrailBtlFlg.eTBF_ONE_DRIFT_FALSE))
      {
        pt.SetFireFlg(TrainTrack.FIRE_FLG_L0 | TrainTrack.FIRE_FLG_L1 | TrainTrack.FIRE_FLG_R0 | TrainTrack.FIRE_FLG_R1, true);
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_FIRE_BREAKE)) pt.SetFireFlg(TrainTrack.B_FIRE_L0 | TrainTrack.B_FIRE_L1 | TrainTrack.B_FIRE_R0 | TrainTrack.B_FIRE_R1, true);
      }
      else
      {
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_FIT_R_FIRE)) pt.SetFireFlg(TrainTrack.FIRE_FLG_R0 | TrainTrack.FIRE_FLG_R1, true);
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_FIT_L_FIRE)) pt.SetFireFlg(TrainTrack.FIRE_FLG_L0 | TrainTrack.FIRE_FLG_L1, true);
        // Otherwise sparks follow curvature × unscaled speed compared with the threshold. Positive
        // curvature sparks the left side, negative the right.
        carb0 = pt.GetCurv(0) * GetSpeedNoTimeScale();
        carb1 = pt.GetCurv(1) * GetSpeedNoTimeScale();
        // During a change or while m_FireTime runs, the threshold becomes -1, so even a reading of
        // 0 passes. Being neither positive nor negative, it then sparks both sides. Drifts divide
        // the threshold by 5.
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK) || m_FireTime > 0) spaerk = -1;
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L)) spaerk /= 5f;
        if (carb0 > spaerk || carb0 < -spaerk || carb1 > spaerk || carb1 < -spaerk)
        {
          if (carb0 > 0 || carb1 > 0) pt.SetFireFlg(TrainTrack.FIRE_FLG_L0 | TrainTrack.FIRE_FLG_L1, true);
          else if (carb0 < 0 || carb1 < 0) pt.SetFireFlg(TrainTrack.FIRE_FLG_R0 | TrainTrack.FIRE_FLG_R1, true);
          else pt.SetFireFlg(TrainTrack.FIRE_FLG_L0 | TrainTrack.FIRE_FLG_L1 | TrainTrack.FIRE_FLG_R0 | TrainTrack.FIRE_FLG_R1, true);
        }
      }
    }
    //傾いている側の火花は出さない
    if (m_WheelBank.Get() < 0 || ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R) && pt.TrackIndex == 0)
    {
      // && binds tighter than ||, so this block runs on any negative bank, or on a right one-wheel
      // drift for the front truck only. It removes right and right-brake sparks, and past the
      // threshold while grounded forces left sparks on; the next block mirrors it.
      pt.SetFireFlg(TrainTrack.FIRE_FLG_R0 | TrainTrack.FIRE_FLG_R1 | TrainTrack.B_FIRE_R0 | TrainTrack.B_FIRE_R1, false);
      if (h == 0)
      {
        if (carb0 > spaerk || carb0 < -spaerk || carb1 > spaerk || carb1 < -spaerk) pt.SetFireFlg(TrainTrack.FIRE_FLG_L0 | TrainTrack.FIRE_FLG_L1, true);
      }
    }
    if (m_WheelBank.Get() > 0 || ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L) && pt.TrackIndex == 0)
    {
      pt.SetFireFlg(TrainTrack.FIRE_FLG_L0 | TrainTrack.FIRE_FLG_L1 | TrainTrack.B_FIRE_L0 | TrainTrack.B_FIRE_L1, false);
      if (h == 0)
      {
        if (carb0 > spaerk || carb0 < -spaerk || carb1 > spaerk || carb1 < -spaerk) pt.SetFireFlg(TrainTrack.FIRE_FLG_R0 | TrainTrack.FIRE_FLG_R1, true);
      }
    }
    if (pt.ChkFireFlg(TrainTrack.FIRE_FLG_R0 | TrainTrack.FIRE_FLG_R1)) SetBtlFlg(eTrailBtlFlg.eTBF_R_FIRE, true);
    if (pt.ChkFireFlg(TrainTrack.FIRE_FLG_L0 | TrainTrack.FIRE_FLG_L1)) SetBtlFlg(eTrailBtlFlg.eTBF_L_FIRE, true);
  }

  //車輪と連結部の位置計算
  public void MathLength()
  {
    // Example: FJ z 10, FT z 7 and wheel length 2 give half 1 and FW_FJ 2, so the front joint sits
    // at local z 1 + 2 + offset/2.
    float half = pTrack(0).FrontWheel.WheelLength / 2f;
    FW_FJ = FJ.transform.localPosition.z - FT.transform.localPosition.z - half;
    BW_BJ = -(BJ.transform.localPosition.z - BT.transform.localPosition.z + half) - pTrack(1).TrackOffset;
    local_pos = Vector3.zero;
    local_pos.z = half + FW_FJ + pTrack(0).TrackOffset / 2f;
    pTrack(0).JointPos.localPosition = local_pos;
    local_pos.z = -half - BW_BJ + pTrack(1).TrackOffset / 2f;
    pTrack(1).JointPos.localPosition = local_pos;
  }

  private void ShowFire(int lr, int track)
  {
    if (lr > 0) SetWheelFire_R(Define.FIT_FIRE_FRAME);
    else if (lr < 0) SetWheelFire_L(Define.FIT_FIRE_FRAME);
    Add_FireObj(lr, track);
  }

  //片輪ドリフト開始（0で戻す）
  private void StartOneDrift(int dir, bool is_out = false)
  {
    // dir 0 slides back to centre. As part of a derail (is_out) the one-wheel and front-jump flags
    // drop at once; otherwise the front stays flagged as jumping until EndOneDrift. dir > 0 starts
    // a right drift and dir < 0 a left one, using ONETRACK_X or the narrow-track width.
    if (dir == 0)
    {
      m_OneWheelDriftX.Set(cInter.eInter.eSub, 0, mOrgInfo.ChangeFrame);
      if (is_out)
      {
        SetBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R, eTrailBtlFlg.eTBF_JMP_F_TRACK, false);
      }
      else
      {
        SetBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, true);
        mParentOrg.PlayOneWheel();
      }
    }
    else if (dir > 0)
    {
      mParentOrg.PlayOneWheel();
      SetBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R, eTrailBtlFlg.eTBF_JMP_F_TRACK, true);
      if (mParentOrg.Mgr.IsNarrowTrack()) m_OneWheelDriftX.Set(cInter.eInter.eSub, Define.ONETRACK_X_NALLOW, mOrgInfo.ChangeFrame);
      else m_OneWheelDriftX.Set(cInter.eInter.eSub, Define.ONETRACK_X, mOrgInfo.ChangeFrame);
    }
    else
    {
      mParentOrg.PlayOneWheel();
      SetBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L, eTrailBtlFlg.eTBF_JMP_F_TRACK, true);
      if (mParentOrg.Mgr.IsNarrowTrack()) m_OneWheelDriftX.Set(cInter.eInter.eSub, -Define.ONETRACK_X_NALLOW, mOrgInfo.ChangeFrame);
      else m_OneWheelDriftX.Set(cInter.eInter.eSub, -Define.ONETRACK_X, mOrgInfo.ChangeFrame);
    }
    m_OneWheelXPer.Set(0, cInter.eInter.eSub, 0, 1, mOrgInfo.ChangeFrame / 2f);
    m_OneWheelXPer.Set(1, cInter.eInter.eAdd, 1, 0, mOrgInfo.ChangeFrame / 2f);
    m_OneWheelXPer.ReStart();
  }

  //片輪ドリフト中止の処理
  void EndOneDrift()
  {
    SetBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, false);
		// Reached when the slide stops. At 0 the car lands, with landing effects unless derailed,
		// and the one-wheel flags clear. Anywhere else it has reached the side: the truck rotation
		// resets and a left drift shows right-side sparks, a right drift left-side sparks.
		if (m_OneWheelDriftX.Get() == 0)
		{
			//センターだったら横移動位相を戻す
			for (int i = 0; i < m_Track.Length; i++) pTrack(i).OutBone.localPosition = Vector3.zero;
			//車輪をレールに戻す処理とうフラグの解消処理
			RideOnTrack(0);

			if (!IsOutRun())
			{
				mParentOrg.PlayLideOn(m_OrgNo);
				Set_UpDown(1);
				if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L)) Set_BodyLR(-1);
				else if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R)) Set_BodyLR(1);
			}
			SetBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R, false);
		}
		else
		{
			//上記以外はリセット
			mParentOrg.PlayOneWheel();
			InitTrackRot(0);
			if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L)) ShowFire(1, 0);
			else if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R))	ShowFire(-1, 0);
		}
	}
  //片輪ドリフト処理
  private bool OneDrift(int dir)
  {
    // Refused in any IsRailOut_OK state, mid front jump, during a change, jump or drift, and while
    // moving the rear.
    if (IsRailOut_OK() || !m_FrontJump.IsEnd()) return false;
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK) || ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, eTrailBtlFlg.eTBF_JMP_B_TRACK) || ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT, eTrailBtlFlg.eTBF_BL_MOVE, eTrailBtlFlg.eTBF_BR_MOVE)) return false;
    // A second call while already on one wheel ends the drift: it makes a normal-height jump back
    // to centre and sets eCheck_Jump on the battle train, ignoring dir.
    if (IsOneWheelDrift())
		{
			SetFrontJump(mOrgInfo.Jump, mOrgInfo.ChangeFrame, false, true);//通常ジャンプフレームを利用
      StartOneDrift(0);
			mParentOrg.mBtlTrain.SetFlg((ulong)BtlTrain.eFlg.eCheck_Jump, true);
		}
    else
		{
			SetFrontJump(Define.ONETRACK_HIGHT, mOrgInfo.ChangeFrame, false, true);//通常ジャンプフレームを利用
			StartOneDrift(dir);
		}
		return true;
	}
 
  //片輪ドリフトR
  public bool OneWheelDrift_R()
  {
    if (!OneDrift(1)) return false;
    return true;
  }
  //片輪ドリフトL
  public bool OneWheelDrift_L()
  {
    if (!OneDrift(-1)) return false;
    return true;
  }
  //外部から強制的に片輪ドリフト（途中から参加した場合）
  public void OneWheelDrift_R_Ex()
  {
		// Skips every check except an existing one-wheel drift; BodyHit uses the Ex calls to push
		// another car into the matching drift.
		if (IsOneWheelDrift()) return;//既に片輪ドリフト中なら処理しない
    SetFrontJump(Define.ONETRACK_HIGHT, mOrgInfo.ChangeFrame, false, true);//通常ジャンプフレームを利用
    StartOneDrift(1);
  }
  public void OneWheelDrift_L_Ex()
  {
		if (IsOneWheelDrift()) return;
		SetFrontJump(Define.ONETRACK_HIGHT, mOrgInfo.ChangeFrame, false, true);//通常ジャンプフレームを利用
    StartOneDrift(-1);
  }

  //前輪の片輪ドリフト時の移動可能レール検索
  private bool ChkFRDrift()
  {
    // Each of the four checks enables its own MeshCollider only for the search, so the Linecast in
    // ChkHitRail can hit it, then disables it again. No search runs while the truck follows a copy
    // parent or a change is running.
    if (!ChkTrackFrontWheel(0)) return false;
    if (pTrack(0).CopyParentTrack != null || ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK)) return false;
    DriftFR.enabled = true; bool drift = ChkDrift(pTrack(0).FrontWheel, DriftFR); DriftFR.enabled = false;
    return drift;
  }
  private bool ChkFLDrift()
  {
    if (!ChkTrackFrontWheel(0)) return false;
    if (pTrack(0).CopyParentTrack != null || ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK)) return false;
    DriftFL.enabled = true; bool drift = ChkDrift(pTrack(0).FrontWheel, DriftFL); DriftFL.enabled = false;
    return drift;
  }
  private bool ChkBRDrift()
  {
    if (!ChkTrackFrontWheel(1)) return false;
    if (pTrack(1).CopyParentTrack != null || ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK)) return false;
    DriftBR.enabled = true; bool drift = ChkDrift(pTrack(1).FrontWheel, DriftBR); DriftBR.enabled = false;
    return drift;
  }
  private bool ChkBLDrift()
  {
    if (!ChkTrackFrontWheel(1)) return false;
    if (pTrack(1).CopyParentTrack != null || ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_CNG_B_TRACK)) return false;
    DriftBL.enabled = true; bool drift = ChkDrift(pTrack(1).FrontWheel, DriftBL); DriftBL.enabled = false;
    return drift;
  }
  
  /// <summary>
  /// With is_top_track_only set, only track 0 changes.
  /// </summary>
  public void SetActiveTrackSound(bool flg, bool is_top_track_only)
  {
    for (int i = 0; i < m_Track.Length; i++)
    {
      pTrack(i).SetActiveSound(flg);
      if (is_top_track_only) break;
    }
  }

  //ドリフト用各ユニットのパラメーターの更新
  private void ChkDrift()
  {
    // eTBF_DRIFT is cleared first and rebuilt every frame, so it reflects only the current wheel
    // positions.
    SetBtlFlg(eTrailBtlFlg.eTBF_DRIFT, false);

		if (ChkBtlFlg(eTrailBtlFlg.eTBF_DOSAN_SKY)) return;
    //分岐合流中または分岐合流後は処理を行わない
    if (pTrack(0).CopyParentTrack != null) return;
    //ここからドリフトチェック
    if (pTrack(0).FrontWheel.NowRail == null)
    {
      Debug.LogError(name + "pTrack (0).FrontWheel.NowRail Null!!");
      return;
    }

    front_r = pTrack(0).FrontWheel.NowRail.Parent.RailIndex;
    front_n = pTrack(0).FrontWheel.NowRail.BoneNo;
    back_r = pTrack(1).FrontWheel.NowRail.Parent.RailIndex;
    back_n = pTrack(1).FrontWheel.NowRail.BoneNo;

		//ドリフト状態か通常状態かの判別
		if (front_r == back_r)
    {
      //前後の車輪の数字が30以上開いているならドリフトと判定
      if (front_n - back_n > 30 || front_n - back_n < -30)
      {
        // On one rail, bone numbers more than 30 apart mean drift. Front 140 and back 100 differ
        // by 40 and set R_MOVE; when IsBack the difference is reversed to -40, which sets L_MOVE.
        SetBtlFlg(eTrailBtlFlg.eTBF_DRIFT, true);
        //往復してる場合はNを反転してみる
        if (mParentOrg.IsBack())
        {
          if (back_n - front_n > 30) SetBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, true);
          if (back_n - front_n < -30) SetBtlFlg(eTrailBtlFlg.eTBF_L_MOVE, true);
        }
        else
        {
          if (front_n - back_n > 30) SetBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, true);
          if (front_n - back_n < -30) SetBtlFlg(eTrailBtlFlg.eTBF_L_MOVE, true);
        }
        return;
      }
    } 
    else
    {
      //前後の車輪が別のレールにいる場合はその次のレールを検索する
      MathRail = pTrack(1).FrontWheel.NowRail.GetNextParentRail(pTrack(1).FrontWheel.NowRail.Parent);
      // On different rails it walks at most two Next parent rails from the rear wheel. Finding the
      // front's rail hands over to ChkDrift(int); finding neither within two marks drift outright,
      // and an end of rail leaves it unset.
      if (MathRail == null) return;
      if (front_r == MathRail.Parent.RailIndex)
      {
        if (ChkDrift(front_n)) return;
      } 
      else
      {
        MathRail = MathRail.GetNextParentRail(MathRail.Parent);
        if (MathRail == null) return;
        if (front_r == MathRail.Parent.RailIndex)
        {
          if (ChkDrift(front_n)) return;
        }
        else
        {
          //ここまで来たら前と[0]のレール数が違いすぎるのでドリフトと判定
          SetBtlFlg(eTrailBtlFlg.eTBF_DRIFT, true);
        }
      }
    }
    //レール変更中じゃなかったら移動状態を解除
    if (!ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK) && !ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_B_TRACK)) SetBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_L_MOVE, false);
  }
  //上記範囲に収まっていたら果てのレールを選択
  private bool ChkDrift(int bone)
  {
    //ドリフト状態かレールが壊れていたらドリフト
    if (bone / 100 != MathRail.BoneNo / 100)
    {
      // Compares the integer quotient of the bone number by 100 for the front wheel and for
      // MathRail. For example, 250 against 120 gives 2 against 1, so drift is set, and 250 - 120 =
      // 130 > 30 gives R_MOVE. Returning true makes ChkDrift return before the move flags are
      // cleared.
      SetBtlFlg(eTrailBtlFlg.eTBF_DRIFT, true);//ドリフトはこちら
      //往復してる場合はNを反転してみる
      if (mParentOrg.IsBack())
      {
        if (MathRail.BoneNo - bone > 30) SetBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, true);
        if (MathRail.BoneNo - bone < -30) SetBtlFlg(eTrailBtlFlg.eTBF_L_MOVE, true);
      }
      else
      {
        if (bone - MathRail.BoneNo > 30) SetBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, true);
        if (bone - MathRail.BoneNo < -30) SetBtlFlg(eTrailBtlFlg.eTBF_L_MOVE, true);
      }
      return true;
    }
    return false;
  }
  //片輪ドリフト時の移動可能レールの検索（本格導入）
  private bool ChkDrift(TrainWheel w, MeshCollider m)
  {
    // Fork rails are never searched.
    if (w.NowRail.Parent.mRailFlg.ChkFlg((int)TrackInfo.eTrackFlg.eTrackFlg_Fork)) return false; // 分岐点の場合外へそのまま出される問題が見つかったので
    // Candidates are checked in this order: the current rail, one behind, one ahead, then two,
    // three and four behind. The first rail with any hit ends the search, and within a rail the
    // hit nearest the wheel is kept.
    ToDriftPos = Vector3.zero;
    ToDriftRailLine.r = null;
    RailLine r = w.NowRail;
    //今のレールと、その二個前のポリゴンと、一個前のポリゴンに移動先があるか調べて、より近い位置を決定する

    ChkHitRail(r, w.transform.position, 1<<m.gameObject.layer);
    if (ToDriftRailLine.r != null) return true;
    r = r.Prev[0];
    ChkHitRail(r, w.transform.position, 1<< m.gameObject.layer);
    if (ToDriftRailLine.r != null) return true;
    r = w.NowRail.Next[0];
    ChkHitRail(r, w.transform.position, 1 << m.gameObject.layer);
    if (ToDriftRailLine.r != null) return true;
    r = w.NowRail.Prev[0];
    r = r.Prev[0];
    //台車が長すぎるので今のポリゴンより３ポリゴン目前が三つ用意してある小さい台車用
    for (int tr = 0; tr < 3; tr++)
    {
      ChkHitRail(r, w.transform.position, 1 << m.gameObject.layer);
      if (ToDriftRailLine.r != null) return true;
      r = r.Prev[0];
    }

    if (ToDriftRailLine.r != null) return true;
    return false;
  }

  private void ChkHitRail(RailLine r, Vector3 pos, int layer)
  {
    // Casts a line from each group member to its Next[0] against the layer mask. The first hit is
    // stored while ToDriftPos is still Vector3.zero, and later hits replace it only when closer to
    // pos.
    for (int g = 0; g < r.Group.Count; g++) //小数点が長い分岐レールは途中で分岐レールが用意されているので、それをしらみつぶしに検査する
    {
      if (Physics.Linecast(r.Group[g].transform.position, r.Group[g].Next[0].transform.position, out DriftHitPos, layer))
      {
        if (ToDriftPos == Vector3.zero)
        {
          //移動可能レールを検索する
          ToDriftPos = DriftHitPos.point;
          ToDriftRailLine.r = r.Group[g];
        }
        else if (Vector3.Distance(pos, DriftHitPos.point) < Vector3.Distance(pos, ToDriftPos))
        {
          //DriftHitPosの方のRailLineの方が近かったので更新してみる
          ToDriftPos = DriftHitPos.point;
          ToDriftRailLine.r = r.Group[g];
        }
      }
    }
    if (ToDriftRailLine.r != null)
    {
      // p is measured from the chosen rail line's start to the hit point, which is the form
      // DriftTrack.ChangeRailPos receives.
      ToDriftRailLine.p = Vector3.Distance(ToDriftRailLine.r.transform.position, ToDriftPos);
      DebugToRail = ToDriftRailLine.r;
      DebugToRailPos = ToDriftRailLine.p;
    }
  }
  //TrainWheelのエラーチェック
  private bool ChkTrackFrontWheel(int track_no)
  {
    if (pTrack(track_no) == null) { Debug.LogError("pTrack (track_no) Null!!"); return false; }
    if (!ChkWheelRail(pTrack(track_no).FrontWheel)) { Debug.LogError("pTrack (track_no).FrontWheel Err!!"); return false; }
    return true;
  }
  //レールの契約チェック
  private bool ChkWheelRail(TrainWheel wheel)
  {
    if (wheel == null || wheel.NowRail == null || wheel.NowRail.Parent == null) return false;
    return true;
  }

  //ドリフト時のトレイン処理作成（処理のはじめのターゲットナシ）
  private void SetDriftTrack(int track, float t)
  {
    if (DriftTrack == null) { Debug.LogError("DriftTrack Null!!"); return; }
    // The spare track inherits the real truck's jump height and joint. For a copied truck it is
    // redirected to the copy parent's drift track, and that body's search result becomes the
    // target.
    DriftTrack.mLengthChecker.InitTargetPer();
    
    DriftTrack.ParentTrack = pTrack(track);//[0]のドリフトトレインは前から入ります
    pTrack(track).MyDriftTrack = DriftTrack;
    DriftTrack.TrackJump.localPosition = pTrack(track).TrackJump.localPosition;//ジャンプ高さを継承
    DriftTrack.JointPos.localPosition = pTrack(track).JointPos.localPosition;//車輪間を継承
    //ドリフトする時、Copy側の列車であるかを確認する。真ならCopy元のParent列車へ問い合わせを行う
    if (DriftTrack.ParentTrack != null && DriftTrack.ParentTrack.CopyParentTrack != null)
    {
      DriftTrack.ParentTrack = DriftTrack.ParentTrack.CopyParentTrack;
      DriftTrack.SetCopyTrack(DriftTrack.ParentTrack.MyDriftTrack);
      ToDriftRailLine = DriftTrack.CopyParentTrack.ParentTrack.ParentBody.ToDriftRailLine;//移動先
    }
    if (ToDriftRailLine == null || ToDriftRailLine.r == null) { Debug.LogError("ToDriftRailLine Null!!"); return; }

    //ドリフトトレイン準備開始
    DriftTrack.gameObject.SetActive(true);
		DriftTrack.ChangeToFrom(null);//[0]の前向きはNull
    DriftTrack.ChangeToTarget(null);
		//TrackMdlのParent変更
		TrackMdlChangeParent(track);
    DriftTrack.ChangeRailPos(ToDriftRailLine);//「ドリフトトレインの」移動する位置をセットする

    //[0]のドリフトトレインの後ろはポジションを継がせる
    if (track == 0)
    {
			// Front change: track 1 is re-aimed from track 0 toward the spare track and its length
			// checker moves over t. The spare follows the car ahead's spare when that is active,
			// and the camera spare is shown.
			SetBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK,true);      
      pTrack(1).ChangeToFrom(pTrack(0).BodyPos);
			pTrack(1).ChangeToTarget(DriftTrack.BodyPos);
			pTrack(1).mLengthChecker.MoveStart(cInter.eInter.eSubAdd, t);//後車軸は前車輪に合わせて移動させる
			//前の車体が[0]のドリフトトレインに入るように設定しておく
			if (PrevTrainBody != null && PrevTrainBody.DriftTrack.gameObject.activeInHierarchy) DriftTrack.ChangeToFrom(PrevTrainBody.DriftTrack.JointPos);

			//ドリフト車両のカメラポジションを作成
			if (ToCamTarget != null)
      {
        ToCamTarget.gameObject.SetActive(true);
        UpdateToCamTargetPos();
      }
		}
    else
    {
      //後ろ向きのトレーニングの場合は前の車輪に従う
			SetBtlFlg(eTrailBtlFlg.eTBF_CNG_B_TRACK, true);      
			// Rear change: the spare is aimed from track 0's body so the rear comes across behind
			// the front.
			DriftTrack.ChangeToFrom(pTrack(0).BodyPos);
    }
    DriftTrack.CopyTrackLengthChecker(pTrack(track));

    // Runs last, after the spare track sits on the target line, because SetLineChange reads its
    // rotation and the camera targets.
    SetLineChange(track, t);
  }
	//レール変更時のモデルの状態に応じたParet変更処理
	//モデルのZスケールはレール長に比例するので、変な形にならないよう、親付けを変更する
	//[前向き時は後ろの車軸パーツからの親付け、後ろのレールの場合は自身のパーツからの親付けをする]
	private void TrackMdlChangeParent(int track)
	{
		// Rear truck models for the front track and BT for the rear track become the model
		// parents, and InitTrackRot restores them.
		if(track == 0 ) pTrack(track).ChangeTrackMdlParent(pTrack(1).FrontTrackPos.transform);
		else pTrack(track).ChangeTrackMdlParent(BT.transform);
	}
	//ラインチェンジで変更する部分をここでセットしておきます
	private void SetLineChange(int track, float t)
  {

    // Keeps the old-to-new rotation difference and eases it to zero over t.
    LineChangeRotSub.Set(cInter.eInter.eFlat,
                         pTrack(track).BodyPos.transform.rotation.eulerAngles - DriftTrack.BodyPos.transform.rotation.eulerAngles,
                         Vector3.zero, t);//旧路線と新路線の差分をここでとっておきます

		// After a clash the ratio runs from its current value back to 0 and the failed-drift sound
		// follows it. Otherwise the ratio runs from 0 to 1.
		if (ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_LINE_CNG))
    {
      //脱線の場合は比率を[0]の回転角度を保ったまま強制移動
      m_pLineChangePer.Set(cInter.eInter.eAdd,
                           m_pLineChangePer.Get(), 0,
                           t);
      //音を回転率に合わせて
      mTrainBodyData.DriftFaild(t);
    }
    else
    {
      //通常は比率を[0]から
      m_pLineChangePer.Set(cInter.eInter.eFlat, 0,
                           1,
                           t);
    }
		// Applied at once so the first frame of the change already uses the new ratio.
		pTrack(track).mTrackMdlData.transform.rotation = Quaternion.Lerp(pTrack(track).MdlTree.transform.rotation, DriftTrack.MdlTree.transform.rotation, m_pLineChangePer.Get());
		if (CamTarget != null && ToCamTarget != null)
    {
      //カメラターゲットまで良い感じに持っていきたいので、今現在カメラターゲットが向いている方向に対して補完してもらう
      LineChangeCamPosSub.Set(cInter.eInter.eFlat,
                              CamTarget.CamPos.position - ToCamTarget.CamPos.position,
                              Vector3.zero, t);
    }
    pTrack(track).IsLineChange = true;
  }
	//レールチェンジが終了した場合の処理です
	//[0]に飛んでいく処理
	public void ChangeLineEnd()
  {
    // Called from UpDateBodyParam once the ratio has stopped and both jumps are over. The body
    // sways toward the move side, and jumping trucks get the landing sound, with a shake for the
    // front one.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE)) Set_BodyLR(1);
    else if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE)) Set_BodyLR(-1);

    if (ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK))
    {
      mParentOrg.PlayLideOn(m_OrgNo);
      Set_UpDown(1);
    }
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_JMP_B_TRACK)) mParentOrg.PlayLideOn(m_OrgNo);
    //ドリフト終了の通知
    mTrainBodyData.EndDrift();
    //前車輪も切り替えた場合の処理
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK))
    {
      // The front truck re-seats and track 1 is aimed back at track 0. Unless the change was
      // undone by a clash, track 0 moves to the spare's rail position; then the camera target
      // copies ToCamTarget.
      RideOnTrack(0);
			if (pTrack(0).mLengthChecker != null) pTrack(0).mLengthChecker.InitTargetPer();

			pTrack(1).ChangeToTarget(pTrack(0).BodyPos);

			// Clearing the jump flag here, before the rear branch, means a chained rear change
			// starts from a grounded front.
			SetBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_JMP_F_TRACK, false);

			//ジャンプや車輪の移動でレール動かしてない場合はここでレール変更完了
			if (!ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_LINE_CNG)) pTrack(0).ChangeRailPos(DriftTrack.FrontWheel.GetRailPos(0));
      pTrack(0).IsLineChange = false;

      //前輪はカメラの後に切り替わるのでここまで待たないとカメラのターゲットとずれてしまう
      if (ToCamTarget != null)
      {
        ToCamTarget.CopyPos(ref CamTarget);
        ToCamTarget.gameObject.SetActive(false);
      }
    }
    //後車輪も切り替えた場合の処理
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_B_TRACK))
    {
      // Same re-seating for the rear truck, which is aimed from track 0's body again.
      RideOnTrack(1);
			pTrack(1).mLengthChecker.InitTargetPer();
             
      pTrack(1).ChangeToFrom(pTrack(0).BodyPos);

			SetBtlFlg(eTrailBtlFlg.eTBF_CNG_B_TRACK, eTrailBtlFlg.eTBF_JMP_B_TRACK, false);

      //ジャンプや車輪の移動でレール動かしてない場合はここでレール変更完了
			if (!ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_LINE_CNG)) pTrack(1).ChangeRailPos(DriftTrack.FrontWheel.GetRailPos(0));
      pTrack(1).IsLineChange = false;
    }
		//前輪を切り替えた場合はジャンプと移動をオフに
		//後輪を切り替えた場合は移動をオフにしたらすぐにレール変更できてしまうと言う失態を
		if (ChkBtlFlg(eTrailBtlFlg.eTBF_BR_COMP_TO_END)) SetBtlFlg(eTrailBtlFlg.eTBF_BR_MOVE, false);
		// Rear move flags clear only when marked complete, so a rear move still in progress is not
		// lost.
		if (ChkBtlFlg(eTrailBtlFlg.eTBF_BL_COMP_TO_END)) SetBtlFlg(eTrailBtlFlg.eTBF_BL_MOVE, false);
		SetBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_L_MOVE, false);//切り替えが終了した！
		SetBtlFlg(eTrailBtlFlg.eTBF_BR_COMP_TO_END, eTrailBtlFlg.eTBF_BL_COMP_TO_END, false);
		//脱線リセット
    SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_LINE_CNG, false);
    // The spare is detached from its truck and hidden. Its active state is what UpDateBodyParam
    // checks, so the change stops being processed here.
    DriftTrack.ParentTrack.MyDriftTrack = null;

		DriftTrack.DisCopyTrack();
    DriftTrack.gameObject.SetActive(false);
    DriftTrack.ChangeToTarget(null);//目的先をnullに
    //前輪→後輪の切り替え処理
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT))
    {
      // A reserved rear change starts from pDriftParam(1). If SetTrainDrift refuses it, the chain
      // flag stays set and END_RESEARV is raised; a later successful front search in ChkDriftRail
      // clears both.
      if (mParentOrg.SetTrainDrift(m_OrgNo, 1, pDriftParam(1).jump_flg, pDriftParam(1).move_frame, pDriftParam(1).jump_h, pDriftParam(1).is_back, pDriftParam(1).lr, true))
      {
        SetBtlFlg(eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT, eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT_END_RESEARV, false);
      }
      else
      {
        SetBtlFlg(eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT_END_RESEARV, true);
      }
    }
  }

  private void RideOnTrack(int track)
  {
    // Sparks on both sides, then the truck model's position, rotation and parent are restored.
    ShowFire(-1, track);
    ShowFire(1, track);
    InitTrackRot(track);
  }

  //車輪の角度位置リセット
  private void InitTrackRot(int track)
  {
    pTrack(track).MdlTree.transform.localPosition = Vector3.zero;
    pTrack(track).MdlTree.transform.localRotation = Quaternion.identity;
    pTrack(track).TrackJumpRot.localRotation = Quaternion.identity;
		pTrack(track).ResetTrackMdlParent();//TrackMdlのParent変更
	}

	//プレハブの時は車輪間が0になっているので、リレーの並びを決める場合はこれを実行しましょう
	//シミュレテーター等で実行中に列車編成を起こなっても並びが反映されません
	public void MathTrackLength()
	{
		// Needs at least two tracks because it reads m_Track[1]. Example: FT z 6, BT z -6 and
		// offset 0.5 give 12.5 for every track and the spare.
		if (FT == null) Debug.LogError("FT Null!!");
		if (BT == null) Debug.LogError("BT Null!!");

		if (FT != null && BT != null)
    {
      float back_track_length = FT.transform.localPosition.z - BT.transform.localPosition.z + m_Track[1].TrackOffset;
      for (int i = 0; i < m_Track.Length; i++)
      {
        m_Track[i].ParentBody = this;
        m_Track[i].BackTrackLength = back_track_length;//[0]の後車輪から見た、現在の前車輪の距離（前の訳の環境同期の為）
        if (m_Track[i].mLengthChecker != null) m_Track[i].UpdateLengthCheckerLength();
      }
      if (DriftTrack != null)
      {
        DriftTrack.ParentBody = this;
        DriftTrack.BackTrackLength = back_track_length;
        DriftTrack.UpdateLengthCheckerLength();
      }
    }
	}

  //ドリフト中かどうか
  public bool IsDrift()
  {
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT, eTrailBtlFlg.eTBF_L_MOVE, eTrailBtlFlg.eTBF_R_MOVE)) return true;
    return false;
  }
  //片輪ドリフト中かどうか
  public bool IsOneWheelDrift()
	{
		if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L, eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R)) return true;
		return false;
	}
  //先頭がドリフトしているのかどうか
  private bool IsTopDrift()
  {
    // Asks the formation's lead body, so trailing cars soften curve derailment while the lead
    // drifts.
    if (mParentOrg.BodyList[mParentOrg.GetTopBody()].IsDrift()) return true;
    return false;
  }
  //先頭が片輪ドリフトしているのかどうか
  private bool IsTopOneWheelDrift()
  {
    if (mParentOrg.BodyList[mParentOrg.GetTopBody()].IsOneWheelDrift()) return true;
    return false;
  }
  //脱線中かどうか
  public bool IsOutRun()
  {
    return ChkBtlFlg(eTrailBtlFlg.eTBF_R_OUT, eTrailBtlFlg.eTBF_L_OUT);
  }
  //更新
  void UpdatePrivateSpeedPer(float update_frame)
  {
    m_PrivateSpeedPer.UpDate(update_frame);
  }

  public float GetPrivateSpeedPer()
  {
    return m_PrivateSpeedPer.Get();
  }


	public void ClashStop()
  {
    // The car stops and turns around. m_Add takes the car ahead's value or a quarter of its own,
    // for example 0.8 becomes 0.2, and Add keeps that value while CLASH_STOP stays set.
    SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_STOP, true);
    ToStop_PrivateSpeed(true);
    if (PrevTrainBody != null)
	  {
		  m_Add = PrevTrainBody.m_Add;
		}
		else
		{
      m_Add = m_Add * 0.25f;
    }
    ChangeDir(-Dir);
  }
  //ドリフトOn時の加算値
  public void ToStop_PrivateSpeed(bool flg)
  {
    if (flg)
    {
      // A hard stop ramps to 0 over 5 unless a ramp of 5 or less is already running.
      if (m_PrivateSpeedPer.GetAllTime() == 0 || m_PrivateSpeedPer.GetAllTime() > 5)
      {
	      m_PrivateSpeedPer.SetChkFrame(cInter.eInter.eSub, 0, 5);
	    }
    }
    else
    {
      // A soft stop leaves any running ramp of 10 or less alone, so a faster stop already under
      // way is never slowed.
      if (m_PrivateSpeedPer.GetAllTime() != 0 && m_PrivateSpeedPer.GetAllTime() <= 10) return;
      if (m_PrivateSpeedPer.GetAllTime() == 0 || m_PrivateSpeedPer.GetAllTime() > 10)
      {
	      m_PrivateSpeedPer.SetChkFrame(cInter.eInter.eSub, 0, 10);
	    }
    }
  }
  //先頭が通常状態になったらスピードアップ
  public void ToFull_PrivateSpeed()
  {
    // Not after a clash stop, and not from exactly 0, so a car that ramped fully down stays
    // stopped.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_STOP)) return;
    if (m_PrivateSpeedPer.Get() == 0) return;
		m_PrivateSpeedPer.MathChangeEnd(cInter.eInter.eAdd, 1, 0, false);
  }

	//２車輪の平均レール高さを求めて列車高さとします
	public float GetBodyLv()
  {
    // For example, truck heights 2 and 4 give 3.
    return (pTrack(0).GetRailLv() + pTrack(1).GetRailLv()) * 0.5f;
  }

  //全車輪に常時火花を渡されるのを避けるため片翼ドリフトの場合は一車輪しか火花を有効にしません
  public void SetDrift2(float per = 1)
	{
		// Gives both sides fixed sparks for DRIFT2_FIRE_FRAME scaled by per.
		SetWheelFire_L(Define.DRIFT2_FIRE_FRAME * per);
		SetWheelFire_R(Define.DRIFT2_FIRE_FRAME * per);
	}


	//車輪常時火花セット【一種の立ち引き防止用】
	public void SetWheelFire_L(float frame)
	{
		// A frame of 0 or less turns the sparks off at once. Otherwise the longer time wins: with
		// 0.3 left, a call with 0.2 keeps 0.3. MathOutParam counts it down and clears the flag at
		// 0.
		if (frame <= 0)
		{
			SetBtlFlg(eTrailBtlFlg.eTBF_FIT_L_FIRE, false);
			m_Out_L_FitFrame = 0;
      return;
		}
    SetBtlFlg(eTrailBtlFlg.eTBF_FIT_L_FIRE, true);
		if (m_Out_L_FitFrame < frame) m_Out_L_FitFrame = frame;
	}
	public void SetWheelFire_R(float frame)
	{
		if (frame <= 0)
		{
			SetBtlFlg(eTrailBtlFlg.eTBF_FIT_R_FIRE, false);
			m_Out_R_FitFrame = 0;
			return;
		}
    SetBtlFlg(eTrailBtlFlg.eTBF_FIT_R_FIRE, true);
		if (m_Out_R_FitFrame < frame) m_Out_R_FitFrame = frame;
	}

  //トラックの脱線位置X
  public float GetTrackOutRunPosX(int track_no)
  {
    // Only the front truck adds the one-wheel slide.
    if (track_no == 0) return m_OutRunPos.Get_X() + m_OneWheelDriftX.Get();
    return m_OutRunPos.Get_X();
  }
  //トラックの脱線位置Y
  public float GetTrackOutRunPosY(int track_no)
  {
    if (track_no == 0) return m_OutRunPos.Get_Y() + m_FrontJump.Get();
    return m_OutRunPos.Get_Y() + m_FrontJump.Get();
  }

  public float LvJump(float lv)
  {
    SetBtlFlg(eTrailBtlFlg.eTBF_LV_JUMP, false);
    SetBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, true);
    // Both trucks jump at once and land together. For lv 30 the front peaks at 1 and the rear at
    // 0.9, rising over 15 and landing over 21; the return value is 27.
    m_FrontJump.Set(0, cInter.eInter.eSub, 0, lv/30f, lv * 0.5f);
    m_FrontJump.Set(1, cInter.eInter.eAdd, 0, lv * 0.7f);
    m_FrontJump.SetLoop(false);
    m_FrontJump.ReStart();
    m_FrontJumpPer.Set(0, cInter.eInter.eSub, 0, 1, lv * 0.5f);
    m_FrontJumpPer.Set(1, cInter.eInter.eAdd, 1, 0, lv * 0.7f);
    m_FrontJumpPer.ReStart();

    SetBtlFlg(eTrailBtlFlg.eTBF_JMP_B_TRACK, true);
    m_RearJump.Set(0, cInter.eInter.eSub, 0, lv * 0.9f / 30f, lv * 0.5f);
    m_RearJump.Set(1, cInter.eInter.eAdd, 0, lv * 0.7f);
    m_RearJump.SetLoop(false);
    m_RearJump.ReStart();
    m_RearJumpPer.Set(0, cInter.eInter.eSub, 0, 1, lv * 0.5f);
    m_RearJumpPer.Set(1, cInter.eInter.eAdd, 1, 0, lv * 0.7f);
    m_RearJumpPer.ReStart();
    mTrainBodyData.RateRainParticle(3);
    return lv * 0.9f;
  }

  public void ToFly()
  {
    // Ignored while NoFryTime is running, so a freshly placed car cannot be launched.
    if (NoFryTime > 0) return;
    SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, true);
  }

  //ぶつかった場合の飛ぶ＆カメラ演出の作成

  //処理開始
  public void Clash_Fly()
  {
    // Once IsClashFry reaches 1, further launches are refused and the flight flag is dropped.
    if (IsClashFry >= 1f)
    {
      SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, false);
      return;
    }
    //まだ一回目の場合はカメラのターゲットをこちらにセット
    if (!ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_CAM_TAGE))
    {
      //停車状態じゃなかった場合はスローモーション
      if (GetPrivateSpeedPer() > 0 && mParentOrg.TrainNo < mParentOrg.Mgr.ScreenMax)
      {
        // Slow motion and the flight camera are set only for a moving car whose TrainNo is below
        // ScreenMax, and that tag makes later calls skip this block.
        SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_CAM_TAGE, true);
	      m_OneWheelDriftX.Set(cInter.eInter.eSub, 0, mOrgInfo.ChangeFrame);//上昇中に車輪を本来の位置へスライド
		    m_OneWheelXPer.Set(0, cInter.eInter.eSub, 0, 1, mOrgInfo.ChangeFrame / 2f);m_OneWheelXPer.Set(1, cInter.eInter.eAdd, 1, 0, mOrgInfo.ChangeFrame / 2f);
		    m_OneWheelXPer.ReStart();
	      mParentOrg.Mgr.ChangeSpeed(0.25f, 0.25f, 0.5f);
        mParentOrg.Mgr.SetFryCam(this, 0.5f);
      }
      TrackMdlChangeParent(0);
			TrackMdlChangeParent(1);

			//スピードが0より上なら計算
			if (IsClashFry > 0)
      {
        // IsClashFry narrows the random extra height: at 0.6 the peak is 10 plus at most 2 instead
        // of at most 5.
        SetFrontJump(10 + UnityEngine.Random.Range(0f, 5f) * (1 - IsClashFry), 0.5f, false, true);
        SetRearJump(10 + UnityEngine.Random.Range(0f, 5f) * (1 - IsClashFry), 0.5f, false, true);
			}
      else
      {
        SetFrontJump(10 + UnityEngine.Random.Range(0f, 5f), 0.5f, false, true);
        SetRearJump(10 + UnityEngine.Random.Range(0f, 5f), 0.5f, false, true);
			}


			mParentOrg.PlayClash(m_OrgNo);
      //停止してぶつかるなら横壷ずらしなし
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_CLASH_STOP))
      {
        // A stopped car adds 0.3 per launch and gets no spin: 0, 0.3, 0.6, 0.9, then 1, after
        // which launches are refused.
        IsClashFry += 0.3f;
        if (IsClashFry > 1f) IsClashFry = 1f;
        return;
      }
      // A drifting car spins once against its move direction over 0.5.
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT))
        if (ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, eTrailBtlFlg.eTBF_BL_MOVE)) Set_SideAngle(-1, 1, 0.5f);
        else if (ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE, eTrailBtlFlg.eTBF_BR_MOVE)) Set_SideAngle(1, 1, 0.5f);
		}
  }

	//処理の最後
  private void ClashFryEnd()
  {
		// Reached when both jumps have ended. The car gets a random drop of 1.5 to 2 and a random
		// sway of 1 to 2 to either side, and both trucks are re-seated.
		SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, eTrailBtlFlg.eTBF_JMP_F_TRACK, eTrailBtlFlg.eTBF_JMP_B_TRACK, false);
    SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_CAM_TAGE, false);
    //クラッシュしたらふっているアニメーション状態にしてみる
    Set_UpDown(UnityEngine.Random.Range(1.5f, 2f),false);
    if (UnityEngine.Random.Range(0, 100) > 50) Set_BodyLR(UnityEngine.Random.Range(-1f, -2f));
    else Set_BodyLR(UnityEngine.Random.Range(1f,2f));
		//飛んでいる中に床に付いた場合は微調整
		RideOnTrack(0);
    RideOnTrack(1);
  }

  //レール変更完了＆移動完了＆レールを超えてジャンプ中は処理を行わない
  private bool IsRailOut_OK()
  {
    // Despite the name, true means the car is changing line, jumping, flying or in a DOSAN state,
    // where curve derailment and one-wheel drifts are skipped.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_CNG_F_TRACK, eTrailBtlFlg.eTBF_JMP_F_TRACK, eTrailBtlFlg.eTBF_CLASH_FLY)
      || ChkBtlFlg(eTrailBtlFlg.eTBF_OUTRUN_JUMP, eTrailBtlFlg.eTBF_JMP_B_TRACK, eTrailBtlFlg.eTBF_DOSAN_ENABLE)
      || ChkBtlFlg(eTrailBtlFlg.eTBF_DOSAN_SKY)) return true;
    return false;
  }

  //車輪の火花オブジェを表示
  private void Add_FireObj(int lr, int track)
  {
    // Indices past the last truck are ignored.
    if (track >= m_Track.Length) return;
    //片輪ドリフト中は浮いている側の火花は出さない
    if (track == 0)
    {
      // && binds tighter than ||: a right one-wheel drift hides left sparks and a left one hides
      // right sparks, on the front truck only.
      if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R) && lr < 0 || ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L) && lr > 0) return;
    }
    // FireMesh entries 2 and 3 show for lr > 0, and entries 0 and 1 otherwise.
    if (lr > 0)
    {
      m_Track[track].mTrackMdlData.FireMesh[2].ShowWorldFire();
      m_Track[track].mTrackMdlData.FireMesh[3].ShowWorldFire();
    }
    else
    {
      m_Track[track].mTrackMdlData.FireMesh[0].ShowWorldFire();
      m_Track[track].mTrackMdlData.FireMesh[1].ShowWorldFire();
    }
  }

  //上下揺らし
  public void Set_UpDown(float per, bool no_speed = true)
  {
    // With no_speed set, speed above 1 multiplies the amplitude, for example per 1 at speed 3
    // gives 3, and a non-positive result skips the shake.
    if (no_speed)
    {
      if (GetSpeed() > 1) per *= GetSpeed();
      if (per <= 0) return;
    }
    float now = m_Body_UpDown.Get();
    // The first segment starts from the current height so a new shake never snaps. Its dip is
    // -0.12 × per, followed by bounces of ±0.05 × per.
    m_Body_UpDown.Set(0, cInter.eInter.eSub2, now, -0.12f * per, 0.16f);
    m_Body_UpDown.Set(1, cInter.eInter.eAddSub, 0, 0.05f * per, 0.5f);
    m_Body_UpDown.Set(2, cInter.eInter.eAddSub, 0, -0.05f * per, 0.67f);
    m_Body_UpDown.Set(3, cInter.eInter.eAddSub, 0, 0, 1);
    m_Body_UpDown.SetLoop(false);
    m_Body_UpDown.ReStart();
    mTrainBodyData.RateRainParticle(3);
    if (mTrainBodyData.RainRate > 0)
    {
      SetWindowRain(2);
      ToNorm_WindowRain(2);
    }
  }

  //左右揺らし
  public void Set_BodyLR(float dir_per)
  {
    // Sway of 3, -2 and then 1 times dir_per, starting from the current angle.
    float now = m_Body_LR.Get();
    m_Body_LR.Set(0, cInter.eInter.eAddSub, now, dir_per * 3f, 0.5f);
    m_Body_LR.Set(1, cInter.eInter.eAddSub, 0, dir_per * -2f, 0.834f);
    m_Body_LR.Set(2, cInter.eInter.eAddSub, 0, dir_per * 1f, 1);
    m_Body_LR.Set(3, cInter.eInter.eAddSub, 0, 0, 1);
    m_Body_LR.SetLoop(false);
    m_Body_LR.ReStart();
    mTrainBodyData.RateRainParticle(3);
    if (mTrainBodyData.RainRate > 0)
    {
      SetWindowRain(2);
      ToNorm_WindowRain(2);
    }
  }

  private void InitBodyLR_UpDown()
  {
    // Curves are zeroed and ended, and BodyDir is reset so a placed car starts level.
    m_Body_LR.Set(0, 0);
    m_Body_LR.ReStart();
    m_Body_LR.SetEnd();
    m_Body_UpDown.Set(0, 0);
    m_Body_UpDown.ReStart();
    m_Body_UpDown.SetEnd();
    if (mTrainBodyData.RainRate > 0)
    {
      mTrainBodyData.RateRainParticle(1);
      SetWindowRain(1);
    }
    BodyDir.localPosition = Vector3.zero;
    BodyDir.localRotation = Quaternion.identity;
  }

  //スピン
  private void Set_SideAngle(int dir, int cnt, float frame)
  {
    // Adds cnt full turns to the last target, opposite to dir: dir -1 and cnt 1 move the target
    // from last to last + 360.
    float last = m_ZDir.GetLast();
    m_ZDir.Set(cInter.eInter.eFlat, m_ZDir.Get(), last - 360 * dir * cnt, frame);
  }

  //ふりこ
  public void SetHuriko(int v)
  {
    // Clamped to ±HurikoCnt: with HurikoCnt 3, a value of 5 becomes 3.
    m_Huriko = v;
    if (m_Huriko >= mOrgInfo.HurikoCnt) m_Huriko = mOrgInfo.HurikoCnt;
    if (m_Huriko <= -mOrgInfo.HurikoCnt) m_Huriko = -mOrgInfo.HurikoCnt;
    SetTrackHuriko();
    HurikoAnime();
  }

  public void AddHuriko(int add_v)
  {
    SetHuriko(m_Huriko + add_v);
  }

  private void ChkHurikoRail()
  {
    // int.MaxValue means no pendulum rail was reached; otherwise the value is applied and that
    // entry is removed for this wheel.
    int huriko = m_HurikoRailChk.Chk(m_OuhukuLine, pTrack(0).FrontWheel);
    if (huriko == int.MaxValue) return;
    SetHuriko(huriko);
    m_HurikoRailChk.Del(pTrack(0).FrontWheel);
  }

  private void SetTrackHuriko()
  {
  }

  public void SetHurikoRail(int huriko, RailLine rail, float length)
  {
    // Registers the pendulum rail with a delay of 180 × m_OrgNo, for example 360 for car 2.
    m_HurikoRailChk.Set(huriko, rail, length, 180f * m_OrgNo);
  }

  private void HurikoAnime()
  {
    mTrainBodyData.HurikoAnime();
  }

  //移動可能レールが見つかるまでドリフトを試みる
  private void ChkDriftRail(float update_frame)
  {
    // Retries the reserved drift each frame until SetTrainDrift accepts it or chk_frame runs out.
    // Success stores -1 and drops the search flag, and the front search takes precedence over the
    // rear.
    if (ChkBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_FRONT))
    {
      int track = 0;
      if (pDriftParam(track).chk_frame > 0)
      {
        pDriftParam(track).chk_frame -= update_frame;
        if (mParentOrg.SetTrainDrift(m_OrgNo, track, pDriftParam(track).jump_flg, pDriftParam(track).move_frame, pDriftParam(track).jump_h, pDriftParam(track).is_back, pDriftParam(track).lr, false))
        {
          pDriftParam(track).chk_frame = -1;
          SetBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_FRONT, false);
          if (ChkBtlFlg(eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT_END_RESEARV)) SetBtlFlg(eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT, eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT_END_RESEARV, false);
        }
      }
      else
      {
        SetBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_FRONT, false);
      }
    }
    else if (ChkBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_BACK))
    {
      int track = 1;
      if (pDriftParam(track).chk_frame > 0)
      {
        pDriftParam(track).chk_frame -= update_frame;
        if (mParentOrg.SetTrainDrift(m_OrgNo, track, pDriftParam(track).jump_flg, pDriftParam(track).move_frame, pDriftParam(track).jump_h, pDriftParam(track).is_back, pDriftParam(track).lr, false))
        {
          pDriftParam(track).chk_frame = -1;
          SetBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_BACK, false);
        }
      }
      else
      {
        SetBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_BACK, false);
      }
    }
  }

  public bool ChkRight_Rail(int track)
  {
    // Track 0 checks the front colliders; any other index checks the rear ones.
    if (track == 0) return ChkFRDrift();
    return ChkBRDrift();
  }

  public bool ChkLeft_Rail(int track)
  {
    if (track == 0) return ChkFLDrift();
    return ChkBLDrift();
  }

  //レール移動開始
  public void SetToRail(int track, int dir, bool jump_flg, float t, float jump_h)
  {
    SetDriftTrack(track, t);
    if (jump_flg)
    {
      // A negative height means the formation's default jump, and a one-wheel drift adds 2 more.
      if (jump_h < 0) jump_h = mOrgInfo.Jump;
      if (IsOneWheelDrift()) jump_h += 2;
      if (track == 0) SetFrontJump(jump_h, t, true, true);
      else SetRearJump(jump_h, t, true, true);
    }
    if (dir < 0) SetBtlFlg(eTrailBtlFlg.eTBF_L_MOVE, true);
    else SetBtlFlg(eTrailBtlFlg.eTBF_R_MOVE, true);
    // The same change is forwarded to the car sharing this truck through a copy, with the final
    // jump height.
    mTrainBodyData.StartDrift(track, dir, t);
    //分岐合流中の列車にも伝える
    if (pTrack(track).CopyChildTrack != null) pTrack(track).CopyChildTrack.ParentBody.SetToRail(pTrack(track).CopyChildTrack.TrackIndex, dir, jump_flg, t, jump_h);
  }

  private void SetFrontJump(float h, float t, bool is_sound = true, bool is_rain = true)
  {
    SetBtlFlg(eTrailBtlFlg.eTBF_JMP_F_TRACK, true);
    float now = m_FrontJump.Get();
    // Starts from the current height, so a jump during a jump stacks: at 1 with h 2, the peak is
    // 3. Half of t rises and half falls back to 0.
    m_FrontJump.Set(0, cInter.eInter.eSub, now, now + h, t / 2f);
    m_FrontJump.Set(1, cInter.eInter.eAdd, 0, t / 2f);
    m_FrontJump.SetLoop(false);
    m_FrontJump.ReStart();
    m_FrontJumpPer.Set(0, cInter.eInter.eSub, 0, 1, t / 2f);
    m_FrontJumpPer.Set(1, cInter.eInter.eAdd, 1, 0, t / 2f);
    m_FrontJumpPer.ReStart();
    if (is_sound) mParentOrg.PlayJump(m_OrgNo, 0);
    if (is_rain) mTrainBodyData.RateRainParticle(3);
  }

  private void SetRearJump(float h, float t, bool is_sound = true, bool is_rain = true)
  {
    SetBtlFlg(eTrailBtlFlg.eTBF_JMP_B_TRACK, true);
    float now = m_RearJump.Get();
    m_RearJump.Set(0, cInter.eInter.eSub, now, now + h, t / 2f);
    m_RearJump.Set(1, cInter.eInter.eAdd, 0, t / 2f);
    m_RearJump.SetLoop(false);
    m_RearJump.ReStart();
    m_RearJumpPer.Set(0, cInter.eInter.eSub, 0, 1, t / 2f);
    m_RearJumpPer.Set(1, cInter.eInter.eAdd, 1, 0, t / 2f);
    m_RearJumpPer.ReStart();
    if (is_sound) mParentOrg.PlayJump(m_OrgNo, 1);
    if (is_rain) mTrainBodyData.RateRainParticle(3);
  }

  //前輪の横移動
  public void FrontMoveX(float x, float frame, cInter.eInter move_type)
  {
    // The slide weight restarts its two halves over the same frame count.
    m_OneWheelDriftX.Set(move_type, x, frame);
    m_OneWheelXPer.Set(0, cInter.eInter.eSub, 0, 1, frame / 2f);
    m_OneWheelXPer.Set(1, cInter.eInter.eAdd, 1, 0, frame / 2f);
    m_OneWheelXPer.ReStart();
  }

  //前輪の移動が終わったら後輪を移動させる予約
  public void FrontDrift_To_BackDrift(float chk_frame, bool jump_flg, float frame, float jump_h, bool is_back_track, int dir)
  {
    // The reservation goes to pDriftParam(0) when IsBack and to pDriftParam(1) otherwise;
    // ChangeLineEnd reads pDriftParam(1).
    SetBtlFlg(eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT, eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT_END_RESEARV, false);
    SetBtlFlg(eTrailBtlFlg.eTBF_F_DRIFT_TO_B_DRIFT, true);
    if (mParentOrg.IsBack()) pDriftParam(0).Set(chk_frame, jump_flg, frame, jump_h, is_back_track, dir);
    else pDriftParam(1).Set(chk_frame, jump_flg, frame, jump_h, is_back_track, dir);
  }

  //移動可能レールの検索開始
  public void SearchDrift(int track, float chk_frame, bool jump_flg, float frame, float jump_h, bool is_back_track, int dir)
  {
    // Only one search runs at a time; starting one cancels the other.
    SetBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_FRONT, eTrailBtlFlg.eTBF_SEARCH_DRIFT_BACK, false);
    if (track == 0) SetBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_FRONT, true);
    else SetBtlFlg(eTrailBtlFlg.eTBF_SEARCH_DRIFT_BACK, true);
    pDriftParam(track).Set(chk_frame, jump_flg, frame, jump_h, is_back_track, dir);
  }

  //右に脱線
  private void R_Out()
  {
    // Refused while the private speed ratio is 0 or less. The derail moves the trucks 1.5 right
    // and 0.5 down with a -5 tilt over 0.17.
    if (GetPrivateSpeedPer() <= 0) return;
    m_OutRunAngle.Set(cInter.eInter.eFlat, 0, -5, 0.17f);
    m_OutRunPos.Set(cInter.eInter.eFlat, Vector3.zero, new Vector3(1.5f, -0.5f, 0), 0.17f);
    SetBtlFlg(eTrailBtlFlg.eTBF_R_OUT, true);
    LR_Out();
  }

  //左に脱線
  private void L_Out()
  {
    if (GetPrivateSpeedPer() <= 0) return;
    m_OutRunAngle.Set(cInter.eInter.eFlat, 0, 5, 0.17f);
    m_OutRunPos.Set(cInter.eInter.eFlat, Vector3.zero, new Vector3(-1.5f, -0.5f, 0), 0.17f);
    SetBtlFlg(eTrailBtlFlg.eTBF_L_OUT, true);
    LR_Out();
  }

  private void LR_Out()
  {
    mParentOrg.PlayClash(m_OrgNo);
    // The derail length grows with speed inside 1..1.25: speed 3 gives 1.5, clamped to 1.25, so an
    // OutRun_Frame of 60 becomes 75.
    speed_per = GetSpeed() / 2f;
    if (speed_per < 1) speed_per = 1;
    else if (speed_per > 1.25f) speed_per = 1.25f;
    m_OutRunFrame = mOrgInfo.OutRun_Frame * speed_per;
    // Negated when IsBack, which makes OutRunProc end on position alone; force_outrun instead
    // holds the car off the rail for 1800.
    if (mParentOrg.IsBack()) m_OutRunFrame *= -1;
    if (mParentOrg.mBtlTrain.ChkFlg((ulong)BtlTrain.eFlg.force_outrun)) m_OutRunFrame = 1800;
    m_OutParam = 0;
    m_OutFrame = 0;
    m_RailOutParam = 0;
    SetBtlFlg(eTrailBtlFlg.eTBF_R_WHEEL, eTrailBtlFlg.eTBF_L_WHEEL, eTrailBtlFlg.eTBF_RET_WHEEL, false);
    if (IsOneWheelDrift()) StartOneDrift(0, true);
  }

  //位置がずれないように修正を行うため、レール戻す等の処理を行う
  bool SwapSpeed(TrainOrg p1, TrainOrg p2)
  {
    // Acts only when p1 is faster: p1 is slowed through ClashHit with its add less 0.01 and p2
    // raised through ClashHitUp. Returns whether it acted.
    if (p1.GetSpeed() > p2.GetSpeed())
    {
      string s = "P1:" + p1.GetSpeed().ToString("F2") + " P2:" + p2.GetSpeed().ToString("F2");
      float add = p1.mBtlTrain.GetAdd();
      float addper = p1.mBtlTrain.GetAddPer();
      p1.mBtlTrain.ClashHit(add - 0.01f, addper, 0.9f, 0.1f);
      p2.mBtlTrain.ClashHitUp(add, addper);
      Debug.LogError(s + " " + p1.name + ">" + p2.name);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Number of Front-collider contacts with ambient objects; body fire stops when it falls to 0.
  /// </summary>
  int hit_amb_cnt = 0;//アンビエントレール検査用
  
  //アンビエントレールの処理
  public void AmbExit(TrainCollision hit_body)
  {
    if (hit_body.ColliderType != TrainBody.eTrainCollider.Front) return;
    hit_amb_cnt--;
    if (hit_amb_cnt <= 0) mTrainBodyData.StopFireParticle();
  }

  public void AmbStay(TrainCollision hit_body, Collision other_collider, TrainCollision amb)
  {
    // Puts the fire particle at each contact point, facing -90 on Z when the point's world X is
    // positive and 90 otherwise.
    if (mTrainBodyData.IsD39Fire) return;
    if (hit_body.ColliderType != TrainBody.eTrainCollider.Front) return;
    //引っかかってるオブジェの接続店に火花パーティクルを追加する処理
    hit_pos = other_collider.contacts;
    for (int i = 0; i < hit_pos.Length; i++)
    {
      mTrainBodyData.BodyFireParticle.transform.position = other_collider.contacts[i].point;
      mTrainBodyData.PlayFireParticle();
      if (mTrainBodyData.BodyFireParticle.transform.position.x > 0) mTrainBodyData.FireRot.z = -90;
      else mTrainBodyData.FireRot.z = 90;
      mTrainBodyData.BodyFireParticle.transform.localRotation = Quaternion.Euler(mTrainBodyData.FireRot);
    }
  }

  ContactPoint[] hit_pos;

  public void AmbHit(TrainCollision hit_body, Collision other_collider, TrainCollision amb)
  {
    if (hit_body.ColliderType != TrainBody.eTrainCollider.Front) return;
    // Counts the contact and plays the hit particle at each contact point.
    hit_amb_cnt++;

		for (int i = 0; i < other_collider.contacts.Length; i++)
    {
      mTrainBodyData.BodyHitParticle.transform.position = other_collider.contacts[i].point;
      mTrainBodyData.BodyHitParticle.Play();
    }
  }

  public void BodyExit(TrainCollision hit_body, Collision other_collider, TrainCollision other_body)
  {
    // Only ambient contacts are tracked on exit.
    if(other_body.ParentBody == null)AmbExit(hit_body);
  }

  public void BodyStay(TrainCollision hit_body, Collision other_collider, TrainCollision other_body)
  {
    if (other_body.ParentBody == null) AmbStay(hit_body, other_collider, other_body);
    else
    {
      // Between trains, only the formation with the lower or equal TrainNo acts, so a pair of
      // different trains settles the contact once.
      if (mParentOrg.TrainNo > other_body.ParentBody.mParentOrg.TrainNo) return;
      SwapSpeed(mParentOrg, other_body.ParentBody.mParentOrg);
    }
  }

  //２つのぶつかるやつが同時に処理されて一列車ぶつかって、減速と言う処理になっに挙げるために入れてみる
  //先頭で常にぶつかっている列車は割り込んでこない
  //列車の配列で処理される場合は2列車ずつ行う
  public void BodyHit(TrainCollision hit_body, Collision other_collider, TrainCollision other_body)
  {
    // Ambient objects have no ParentBody; everything else is another train's car.
    if (other_body.ParentBody == null) AmbHit(hit_body, other_collider, other_body);
    else
    {
      // Only the lower or equal TrainNo side continues, so distinct trains handle each hit once.
      if (mParentOrg.TrainNo > other_body.ParentBody.mParentOrg.TrainNo) return;
      for (int i = 0; i < other_collider.contacts.Length; i++)
      {
        mTrainBodyData.BodyHitParticle.transform.position = other_collider.contacts[i].point;
        mTrainBodyData.BodyHitParticle.Play();
      }
      // Both cars run BodyClash, which undoes any line change they are making.
      BodyClash();
      other_body.ParentBody.BodyClash();

			//ぶつかっている先が減速していた場合はオブジェクトの処理はスルーして減速処理を入れる
			if (GetPrivateSpeedPer() < 1f)
			{
				// A car already slowing only marks eTBF_CLASH and skips the rest.
				SetBtlFlg(eTrailBtlFlg.eTBF_CLASH, true);
				return;
			}
			//衝突の側が逆方向を向いて居たら両方スワップ
			if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R) && ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE)
        || ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L) && ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE))
			{
        // A one-wheel drift against its own move direction only swaps speeds.
        SwapSpeed(mParentOrg, other_body.ParentBody.mParentOrg);
        return;
      }


			//片輪ドリフトで時速０はエフェクトあり処理無し
			//走行移動方向と列車方向が同じにする
			if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L))
			{
				// A one-wheel drift meeting a car that moves toward it pushes that car into the
				// matching drift, and both sway apart when the speeds were swapped.
				if (other_body.ParentBody.ChkBtlFlg(eTrailBtlFlg.eTBF_L_MOVE))
				{
					if (!other_body.ParentBody.IsOneWheelDrift()) other_body.ParentBody.OneWheelDrift_R_Ex();
					if (SwapSpeed(mParentOrg, other_body.ParentBody.mParentOrg))
					{
						other_body.ParentBody.Set_BodyLR(1);
						Set_BodyLR(-1);
					}
					mParentOrg.PlayClash(m_OrgNo);
          return;
        }
			}
			else if (ChkBtlFlg(eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R))
			{
				if (other_body.ParentBody.ChkBtlFlg(eTrailBtlFlg.eTBF_R_MOVE))
				{
					if (!other_body.ParentBody.IsOneWheelDrift()) other_body.ParentBody.OneWheelDrift_L_Ex();
					if (SwapSpeed(mParentOrg, other_body.ParentBody.mParentOrg))
					{
						other_body.ParentBody.Set_BodyLR(-1);
						Set_BodyLR(1);
					}
					mParentOrg.PlayClash(m_OrgNo);
          return;
        }
			}

      //デモ中に左から人が攻撃を行っても衝突させない様に
      if (m_OrgNo == mParentOrg.GetTopBody() && other_body.ParentBody.mParentOrg.mBtlTrain.ChkFlg((ulong)BtlTrain.eFlg.NoLeftColision))
      {
        // The lead car against a NoLeftColision formation only swaps speeds, so that train is
        // never knocked off.
        SwapSpeed(mParentOrg, other_body.ParentBody.mParentOrg);
        mParentOrg.PlayClash(m_OrgNo);
        return;
      }

      // The other formation is marked QTEOn before the front and back cases run.
      other_body.ParentBody.mParentOrg.mBtlTrain.SetFlg((ulong)BtlTrain.eFlg.QTEOn, true);//燻された用のパラメーターを入れておく
      // The lead car's front hitting a drifting car attacks it on the side of its collider that
      // was hit, then this car is slowed if it is the faster one.
      if (m_OrgNo == mParentOrg.GetTopBody() && hit_body.ColliderType == TrainBody.eTrainCollider.Front)
        {
          //前を走っている奴がドリフト状態であればドリフト状態を破棄してこちらの車両に合わせる（先頭車両がドリフト状態になった場合のォ）                 
          if (other_body.ParentBody.ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT))
          {
            if (other_body.ColliderType == TrainBody.eTrainCollider.Left)
            {
              other_body.ParentBody.SetBtlFlg(eTrailBtlFlg.eTBF_L_ATK, true);
            }                       
          else if (other_body.ColliderType == TrainBody.eTrainCollider.Right)
            {
              other_body.ParentBody.SetBtlFlg(eTrailBtlFlg.eTBF_R_ATK, true);
            }
          }
          SwapSpeed(mParentOrg, other_body.ParentBody.mParentOrg);
        }
        else if (hit_body.ColliderType == TrainBody.eTrainCollider.Back)
        {
        // On a back hit, a NoLeftColision formation launches this car; otherwise the other car is
        // slowed if it is the faster one. A drifting other car is attacked as in the front case.
        if (other_body.ParentBody.mParentOrg.mBtlTrain.ChkFlg((ulong)BtlTrain.eFlg.NoLeftColision))
        {
          SetBtlFlg(eTrailBtlFlg.eTBF_CLASH_FLY, true);
        }
        else
        {
          SwapSpeed(other_body.ParentBody.mParentOrg, mParentOrg);
        } 
          if (other_body.ParentBody.ChkBtlFlg(eTrailBtlFlg.eTBF_DRIFT))
          {
            if (other_body.ColliderType == TrainBody.eTrainCollider.Left)
            {
              other_body.ParentBody.SetBtlFlg(eTrailBtlFlg.eTBF_L_ATK, true);
            }                    
          else if (other_body.ColliderType == TrainBody.eTrainCollider.Right)
            {
              other_body.ParentBody.SetBtlFlg(eTrailBtlFlg.eTBF_R_ATK, true);
            }
          }
        }

      mParentOrg.PlayClash(m_OrgNo);
      Debug.LogError(hit_body.ColliderType.ToString() + "と" + other_body.ColliderType.ToString() + "がHit!!");
    }
  }
}
