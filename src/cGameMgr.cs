/// <summary>
/// ゲーム全体の管理
/// </summary>
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game-wide manager that is kept alive across scene loads and reached through the singleton's
/// Instance. Awake and the _Awake coroutine build the shared subsystems in a fixed order, then open
/// the menu. From there it drives the whole flow from menu to battle: stage table, rails, models
/// and trains, then back to the menu. Each frame Update and LateUpdate push the game time step into
/// the controls, script, trains, UI, rain effects and cameras.
/// </summary>
public class cGameMgr : SingletonMonoBehaviour<cGameMgr>
{
    /// <summary>
    /// Shorthand passed to the string Split calls below so that empty pieces, such as blank lines
    /// or doubled tabs, are dropped instead of becoming empty entries.
    /// </summary>
    const System.StringSplitOptions RemoveStringEmpty = System.StringSplitOptions.RemoveEmptyEntries;

    /// <summary>
    /// Filled by InitDataPath. It always ends with a slash, so DLProc and DLComp can append a
    /// relative file name straight onto it.
    /// </summary>
    public string DataPath;

    /// <summary>
    /// Set to true only at the end of _Awake, after the sound, camera, UI and particle objects it
    /// creates exist.
    /// </summary>
    public bool IsInit;
    /// <summary>
    /// Disabled in Awake, switched on by toBtlScene while a battle stage is built, and switched off
    /// again by CreateBtlSceneComp. Stop3D turns it on exactly when the 3D view is stopped.
    /// </summary>
    public AudioListener mListener;

    public Text mText;

    public Controll mControll;

    public bool DebugFadeIn;                // フェードイン確認用
    public bool DebugFadeOut;               // フェードアウト用
    public bool DebugSerachFlashObject;     // フラッシュオブジェクトを検索
    public bool DebugSerachTrainOrg;        // 列車のセットを検索
    /// <summary>
    /// Handle of the scene load started by LoadSceneAsync; replaced on each call.
    /// </summary>
    AsyncOperation Async;

    public LightCamera LightCam;            // フラッシュオブジェクトの照射用
    public DataMgr mDataMgr;                // データ管理
    public MaterialMgr mMaterialMgr;        // マテリアル管理
    public cSoundMgr SoundMgr;              // サウンド管理
    public ComicMgr mComicMgr;              // スクリプト管理

    public cAssetLoader Loader;             // バンドル読み込み
    public SceneMgr mSceneMgr;              // シーンマネージャ
    public StationName StName;              // 駅名表記
    public FVT_Mgr FVTMgr;                  // 前展表示
    public TrainUI TrainUI;                 // UI管理
    public cLineWorkParticle mLineWork;     // Line Work
    public MdlMgr mMdlMgr;                  // モデル管理
    public RailMgr mRailMgr;                // レール管理
    public AmbMgr mAmbMgr;                  // アンビエント管理
    public StageTblMgr mStageTblMgr;

    public MsgWnd mMsgWnd;                  // 各種メッセージ

    public MenuSceneMgr mMenuSceneMgr;      // メニュー管理

    public UIRoot mUIRoot;                  // UIの親

    public Camera CaptureCamera;            // スクリーンショット用カメラ
    public YakeiDoom mYakei;
    //Key Config
    public KeyConfigUI mKeyConfigUI;                        // キーコンフィグ
    /// <summary>
    /// Reset to 1 in Awake whatever the inspector holds.
    /// </summary>
    public int ScreenMax = 1;

    public MainCamera mMainCamera;          // メインカメラにコンポーネント貼り付けたやつ
    public AspectCanvas mAspectCanvas;      // アスペクト調整用

    public PauseUI mPauseUI;                // ポーズ用UI

    /// <summary>
    /// Bit flags addressed by ulong masks through SetMgrFlg and FlgChk. They are cleared in Awake
    /// and again in toMenu. BtlStart raises the race-start and CPU-drift bits, Update reads
    /// eUI_Abs, and SetStationPri and Stop3D write their own bits.
    /// </summary>
    cBit32 MgrFlg = new cBit32();

    /// <summary>
    /// Interpolated master volumes stepped in Update with the unscaled delta, so a game slowdown
    /// never slows a fade. Their product is cached in sound_vol.
    /// </summary>
    cInter BGMVol = new cInter();
    cInter SEVol = new cInter();
    /// <summary>
    /// CreateMenuScene and CreateBtlScene write these into RenderSettings and reset both densities
    /// to the same defaults first, so inspector edits to them do not survive a scene build.
    /// </summary>
    public bool IsFog = true;
    public float FogDensity = 0.005f;
    public float LongFogDensity = 0.001f;
    /// <summary>
    /// When false, Update and LateUpdate skip every TrainOrg update and the rain-tree following,
    /// while the cameras and the UI keep running.
    /// </summary>
    public bool TrainUpdate = true;
    /// <summary>
    /// Seeded from the blind camera's current density in _Awake. ChangeBlindFogDensity retargets it
    /// and Update steps it, copying the value to the blind camera while it moves.
    /// </summary>
    cInter BlindFogDensityInter = new cInter();
    /// <summary>
    /// Two input sets, created in _Awake: index 0 is set up as player one and index 1 as player
    /// two.
    /// </summary>
    public KeyData[] mKeyData = new KeyData[2];
    public SaveData mSaveData = new SaveData();
    /// <summary>
    /// Count of human players; this class only initialises it.
    /// </summary>
    public int HumanCnt = 1;
    /// <summary>
    /// Index (TrainNo) of the winning train, or -1 while there is none. BtlStart resets it and
    /// BtlEnd fills it.
    /// </summary>
    public int WinTrain = -1;
    /// <summary>
    /// Download table: Init runs in Awake, GetFileComp adds entries to it, and DLProc walks its
    /// DLTbl list.
    /// </summary>
    public FileTbl mDLTbl = new FileTbl();


    /// * レール関連 *

    public RailLine TopRail;                            // 自分列車の良き位置しているレール

    /// * 列車関連
    public TrainOrg[] mTrainOrg;                        // 管理している列車

    /// <summary>
    /// Created from its prefab in Awake if none was assigned, and kept inactive.
    /// </summary>
    public RailPosChecker mRailPosChecker;              // レールの種類を判定するのに使用
    /// <summary>
    /// LengthChecker and TrackSpring are built on demand by CreateLengthChecker and
    /// CreateTrackSpring when the first battle train is assembled. They stay inactive under this
    /// object.
    /// </summary>
    public LengthChecker LenChkPrefab;                  // 車間測定器
    public TrackSpring TrackSpringPrefab;               // 板バネ表現
    /// <summary>
    /// Set by OutCam and cleared by InCam. LateUpdate makes the rain follow the lead train only
    /// while this is false.
    /// </summary>
    bool OutCamFlg;                                     // TQ600屋外演出


    /// * カメラ関連 *

    public FadeEntity mFade;            // 画面演出。ライトリングフェードイン・アウト
    /// <summary>
    /// Shows the main camera's last render texture. _Awake assigns it and chooses its size.
    /// </summary>
    public UITexture SceneTex;          // キャプチャしたシーン表示

    public GameObject SceneUITree;      // メッセージなどのUIを張り付ける親
    public Camera UICamera;             // 列車運転台のカメラ
    public GameObject TrainUITree;      // 列車UIの親
    public GameObject FVTTree;          //前展表示の親

    public LoadingBar mLoadingBar;      // ロード中のUI
    public LoadURLMgr mLoadURLMgr;      // ファイルダウンロード

    /// <summary>
    /// GameMode and SelectStory are set together by SetStory. IsStoryMode, IsFreeRunMode and the
    /// TQ300 checks in the train loading chain read them.
    /// </summary>
    public MenuModeSelect._MenuMode GameMode;
    public Define.eStory SelectStory;

    /// * エフェクトパーティクル
    public ParticleSystem BodyHitParticle;  // 車体にあたった際の火花
    /// <summary>
    /// These spark and fire prefabs are instantiated once in _Awake when unassigned and kept
    /// inactive under this object.
    /// </summary>
    public BodyFireParticleEntity BodyFireParticle;  // 車体あたるとき微妙に出る火花
    public Panta PantaSparkParticle;
    public TrackFirePrefab TrackFire_L;
    public TrackFirePrefab TrackFire_R;

    /// * オブジェクトアニメーションオフセット
    public Vector2 FireOffset;

    /// * ロードデータ
    public string LoadStage_AssetName;
    /// <summary>
    /// CreateBtlScene passes LoadStage_AssetName and LoadStage_Name to LoadStage(asset, file), so
    /// both must be set before toStory starts a battle.
    /// </summary>
    public string LoadStage_Name;

    ///* 各種時間管理 *

    public float DeltaTime;                 // 使わないでくれ

    /// <summary>
    /// Rebuilt each Update: the unscaled delta, clamped to 0.025 s, then multiplied by the current
    /// game speed. Most per-frame calls in this class receive this value.
    /// </summary>
    public float MgrUpdate = 0.016f;        // ゲームとして利用する時間情報
    /// <summary>
    /// MgrUpdate times Define.FRAME_RATE, computed after the speed scaling in Update.
    /// </summary>
    public float MgrUpdate_FPS = 1.0f;      // 60FPSの場合の処理割合
    /// <summary>
    /// 0.0166 divided by the clamped unscaled delta, before speed scaling. A 0.0166 s frame gives
    /// 1, and any frame of 0.025 s or longer gives 0.664.
    /// </summary>
    public float FramePer = 1f;             // デバッグ用
    /// <summary>
    /// Countdown in clamped real seconds. Any positive value counts down in Update and then
    /// restores normal speed; -1 means no countdown is running.
    /// </summary>
    public float PerTime = -1f;             // 特定時間を通過したらゲーム速度を戻すやつ
    /// <summary>
    /// Game speed factor. Every change to it is also copied into Time.timeScale, so Unity's scaled
    /// time follows it.
    /// </summary>
    cInter MgrUpdatePer = new cInter();     // ゲーム速度

    /// <summary>
    /// While positive, LateUpdate aims the camera at ClashTrainBody instead of the train or script
    /// camera. Update lowers it by MgrUpdate each frame.
    /// </summary>
    public float FlyCamTime;                // 衝撃シーン用カメラ
    public TrainBody ClashTrainBody;        // 上記で衝撃シーンの判定に利用
    /// <summary>
    /// Set to (0, 0, 50) in Awake: the fly camera sits that far from the crash body's model and
    /// looks back at it.
    /// </summary>
    public Vector3 ClashCamOffset;          // カメラターゲットはClashTrainBodyが決める。オフセットは設定できる

    /// <summary>
    /// LoadBGMComp, LoadMoterComp and LoadStageComp start as no-op delegates. Because of that, the
    /// null checks before they are invoked pass until code assigns null to them, as _LoadStageComp
    /// does.
    /// </summary>
    public System.Action<string, BGM> LoadBGMComp = (string a, BGM b) => { return; };
    public System.Action<string, MoterSound> LoadMoterComp = (string a, MoterSound b) => { return; };
    public System.Action<bool> LoadStageComp = (bool a) => { return; };
    /// <summary>
    /// Product of BGMVol and SEVol, updated each Update and returned by SoundVol.
    /// </summary>
    float sound_vol = 1f;


    public void ShowText(string str) { mText.text = str; }

    /// <summary>
    /// Builds the length-checker template once. Later calls do nothing while the field is set.
    /// </summary>
    void CreateLengthChecker()
    {
        if(LenChkPrefab == null)
        {
            LenChkPrefab = CreateObject("Prefab/LengthChecker", transform).GetComponent<LengthChecker>();
            LenChkPrefab.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern for the track-spring template: created once under this object and left
    /// inactive.
    /// </summary>
    void CreateTrackSpring()
    {
        if(TrackSpringPrefab == null)
        {
            TrackSpringPrefab = CreateObject("Prefab/TrackSpring", transform).GetComponent<TrackSpring>();
            TrackSpringPrefab.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns to the in-train view: the rain tree follows the lead train again, and each train
    /// rebuilds its track sounds.
    /// </summary>
    public void InCam()
    {
        OutCamFlg = false;
        for(int i = 0; i < mTrainOrg.Length; ++i)
        {
            mTrainOrg[i].SetUpTrackSound();
        }
    }

    /// <summary>
    /// Switches to the outside view: each train's track sound is set through
    /// SetActiveTrackSound(true, false). The rain transforms are reset to their parents' origin,
    /// because LateUpdate stops moving them while OutCamFlg is set.
    /// </summary>
    public void OutCam()
    {
        OutCamFlg = true;

        for (int i = 0; i < mTrainOrg.Length; ++i)
        {
            mTrainOrg[i].SetActiveTrackSound(true, false);
        }

        mSceneMgr.RainTree.localPosition = Vector3.zero;
        mSceneMgr.RainTree.localRotation = Quaternion.identity;
        mSceneMgr.RainRot.localPosition = Vector3.zero;
        mSceneMgr.RainRot.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// flg is a mask, so several bits can be set or cleared in one call, as BtlStart does.
    /// </summary>
    public void SetMgrFlg(ulong flg, bool b = true) { MgrFlg.SetFlg(flg, b); }
    public bool FlgChk(ulong flg) { return MgrFlg.ChkFlg(flg); }



    /// <summary>
    /// ブラインドの霞の強さ
    /// </summary>
    /// <param name="pow">強さ</param>
    /// <param name="t">補間時間</param>
    public void ChangeBlindFogDensity(float pow, float t)
    {
        // Any negative strength falls back to 0.08.
        if (pow < 0f)
        {
            pow = 0.08f;
        }
        // Starts an eSub interpolation from the current density to pow over t. Update then carries
        // it to the end.
        BlindFogDensityInter.Set(cInter.eInter.eSub, pow, t);
        // The current value is written at once, so the blind camera matches the interpolator even
        // before the next Update.
        if (mSceneMgr.mBlindCamera != null)
        {
            mSceneMgr.mBlindCamera.BlindFogDensity = BlindFogDensityInter.Get();
        }
    }

    /// <summary>
    /// Starts a race: it clears the winner, raises the race flags, and starts the first checker of
    /// each script checker list.
    /// </summary>
    public void BtlStart()
    {
        WinTrain = -1;
        // Both bits are OR-ed into one mask and set together.
        SetMgrFlg(Define.MGR_FLG_RACE_START | Define.MGR_FLG_CPU_DRIFT_CHK, true);

        // Only the first event checker is started. If the list is empty, nothing starts.
        if(mComicMgr.mScriptEngine.mEventCheckerMgr.mEventCheckerList.Count > 0)
        {
            mComicMgr.mScriptEngine.mEventCheckerMgr.mEventCheckerList[0].ChkStart();
        }

        if(mComicMgr.mScriptEngine.mRainCheckerMgr.mEventCheckerList.Count > 0)
        {
            // Among the rain checkers, the first one whose event data exists and has rail_no above
            // 0 is started. Entries with no data or with rail_no at 0 or below are passed over.
            for (int i = 0; i < mComicMgr.mScriptEngine.mRainCheckerMgr.mEventCheckerList.Count; ++i)
            {
                if (mComicMgr.mScriptEngine.mRainCheckerMgr.mEventCheckerList[i].EventData != null && mComicMgr.mScriptEngine.mRainCheckerMgr.mEventCheckerList[i].EventData.rail_no > 0)
                {
                    mComicMgr.mScriptEngine.mRainCheckerMgr.mEventCheckerList[i].ChkStart();
                    break;
                }
            }
        }

        // Station and CPU checkers follow the same rule as the event checkers: only index 0 is
        // started, and only when the list is not empty.
        if (mComicMgr.mScriptEngine.mStationCheckerMgr.mStationList.Count > 0)
        {
            mComicMgr.mScriptEngine.mStationCheckerMgr.mStationList[0].ChkStart();
        }

        if (mComicMgr.mScriptEngine.mCpuCheckerMgr.mEventCheckerList.Count > 0)
            {
            mComicMgr.mScriptEngine.mCpuCheckerMgr.mEventCheckerList[0].ChkStart();
        }
    }
    public void BtlEnd()
    {
        // BtlStart clears the winner; at the end it is the train ahead, as the CPU's root measures
        // it (eTP_TOP: the CPU leads). Script command 105 branches on it.
        CPURoot root = mControll.mCPURoot;
        // With no CPU root, WinTrain keeps the -1 set by BtlStart.
        if (root != null)
        {
            WinTrain = root.mTrainPos == Define.eTrainBtlPos.eTP_TOP ? root.mCPUTrain.TrainNo : root.PlayerTrain.TrainNo;
        }
    }

    public void ChangeFadeSprite(string sprite_name)
    {
        mFade.ChangeSprite(sprite_name);
    }

    /// <summary>
    /// Looping 0-to-1 value behind FireOffset. SetUV makes it a flat ramp over one second that
    /// wraps.
    /// </summary>
    cInter m_Fire_UV = new cInter();
    void SetUV()
    {
        m_Fire_UV.Set(cInter.eInter.eFlat, 0f, 1f, 1f);
        m_Fire_UV.SetLoop(true);
    }


    public bool IsStoryMode()
    {
        return GameMode == MenuModeSelect._MenuMode.eStory;
    }
    public bool IsFreeRunMode()
    {
        return GameMode == MenuModeSelect._MenuMode.eFreeRun;
    }

    // スクショ画像やらの保存場所作る
    public void InitDataPath()
    {
        // Takes the parent of Application.dataPath and appends InGameData. A data path of A/B_Data
        // gives A/InGameData/.
        DataPath = Application.dataPath;
        int i = DataPath.LastIndexOf("/");
        DataPath = DataPath.Remove(i);
        DataPath += "/InGameData/";

        // The folder is created on first run, so later file writes into DataPath find it.
        if (!Directory.Exists(DataPath))
        {
            Directory.CreateDirectory(DataPath);
        }
    }

    void Awake()
    {
        // Shader property IDs are cached into Define's statics first, before anything that might
        // use them is created.
        Define.Shader_Per = Shader.PropertyToID("_Per");
        Define.Shader_MainTex = Shader.PropertyToID("_MainTex");
        Define.Shader_Color = Shader.PropertyToID("_Color");
        Define.Shader_AlphaColor = Shader.PropertyToID("_AlphaColor");
        Define.Shader_EmissionColor = Shader.PropertyToID("_EmissionColor");
        Define.Shader_EmissionMap = Shader.PropertyToID("_EmissionMap");
        Define.Shader_RenderTex = Shader.PropertyToID("_RenderTex");
        Define.Shader_TexPos = Shader.PropertyToID("_TexPos");
        Define.Shader_TintColor = Shader.PropertyToID("_TintColor");
        Define.Shader_MaskTex = Shader.PropertyToID("_MaskTex");
        Define.Shader_Cutoff = Shader.PropertyToID("_Cutoff");
        Define.Shader_Glossiness = Shader.PropertyToID("_Glossiness");
        Define.Shader_BumpMap = Shader.PropertyToID("_BumpMap");
        Define.Shader_BumpScale = Shader.PropertyToID("_BumpScale");

        Define.Shader_Cull = Shader.PropertyToID("_Cull");
        Define.Shader_SrcBlend = Shader.PropertyToID("_SrcBlend");
        Define.Shader_DstBlend = Shader.PropertyToID("_DstBlend");
        Define.Shader_ZWrite = Shader.PropertyToID("_ZWrite");

        // ScreenMax, the data folder, the screen sleep setting, the game speed (1) and a 60 fps
        // target are set before any coroutine runs.
        ScreenMax = 1;
        InitDataPath();
        // The screen stays on during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        MgrUpdatePer.Set(1f);
        Application.targetFrameRate = 60;

        // The download table may have been cleared to null by serialization; it is recreated
        // before Init.
        if(mDLTbl == null)
        {
            mDLTbl = new FileTbl();
        }
        mDLTbl.Init();

        // The loading bar is shown at 0 here and filled step by step in _Awake, then hidden when
        // _Awake ends.
        mLoadingBar.gameObject.SetActive(true);
        mLoadingBar.Set(0f, 0f);

        // Flags, volumes and the fire ramp are reset here, before the first Update reads them.
        MgrFlg.Init();
        BGMVol.Set(1f);
        SEVol.Set(1f);
        RainVol.Set(1f);
        SetUV();

        ClashCamOffset = Vector3.zero;
        ClashCamOffset.z = 50f;

        // Keeps this manager, and every child created under its transform, across scene loads.
        DontDestroyOnLoad(gameObject);
        // The fade overlay is linked and started first, and the loading screen is shown, so the
        // startup work that follows happens behind it.
        mFade.SetGameMgr(this);
        mFade.Init();
        mFade.ShowLoading();
        TrainUpdate = true;

        if(mRailPosChecker == null)
        {
            mRailPosChecker = CreateObject("Prefab/RailPosChecker", transform).GetComponent<RailPosChecker>();
            mRailPosChecker.gameObject.SetActive(false);
        }
        // This listener stays off until a battle scene is built.
        mListener.enabled = false;

        // The slower setup runs as a coroutine so the frames keep drawing the loading screen.
        StartCoroutine(_Awake());
    }

    /// <summary>
    /// Startup sequence, run once from Awake. Each step waits for the one before it, and the
    /// loading bar advances from 0.1 to 0.9. The comic manager, asset table, main camera, sounds,
    /// message window, controls, line work, FVT, light camera and particle templates are built in
    /// that order, and then the menu opens.
    /// </summary>
    IEnumerator _Awake()
    {
        // The loader and scene manager get their link to this manager before anything asks them to
        // load.
        Loader.SetGameMgr(this);
        mSceneMgr.SetGameMgr(this);
        
        if(mLoadURLMgr == null)
        {
            mLoadURLMgr = gameObject.AddComponent<LoadURLMgr>();
            mLoadURLMgr.SetGameMgr(this);
        }

        // Waits for Unity's splash screen to end before any loading starts.
        while (!UnityEngine.Rendering.SplashScreen.isFinished)
        {
            yield return null;
        }

        // The comic manager must exist before LoadAssetTbl, which fills its asset lists.
        yield return StartCoroutine(mComicMgr.Create());

        // Key data is created here and not in a field initializer, so the array holds fresh
        // objects before Set1P and Set2P.
        for (int i = 0; i < mKeyData.Length; ++i)
        {
            mKeyData[i] = new KeyData();
        }

        mKeyData[0].Set1P();
        mKeyData[1].Set2P();

        yield return StartCoroutine(LoadAssetTbl());        // アセットバンドルのデータテーブル

        mLoadingBar.Set(0.1f, 0.1f);
        yield return StartCoroutine(mSceneMgr.mMainCamera.Create(this));
        // Reads the blind camera's density after the main camera has been created, so the
        // interpolator starts from the scene's real value.
        BlindFogDensityInter.Set(mSceneMgr.mBlindCamera.BlindFogDensity);
        mLoadingBar.Set(0.2f, 0.1f);

        mSceneMgr.mDustCamera.CreateRenderTx();

        yield return StartCoroutine(LoadBtlCommonSE());
        mLoadingBar.Set(0.3f, 0.1f);

        yield return StartCoroutine(LoadCommonSE());
        mLoadingBar.Set(0.4f, 0.1f);

        // Objects assigned in the inspector are kept. Only missing ones are loaded, each with its
        // own completion callback.
        if (mMsgWnd == null)
        {
            yield return StartCoroutine(CreateObjectAsync("Prefab/MsgWnd", CreateMsgWndComp));
        }
        mLoadingBar.Set(0.45f, 0.1f);

        if (mControll == null)
        {
            yield return StartCoroutine(CreateObjectAsync("Prefab/Controll", CreateControllComp));
        }
        mLoadingBar.Set(0.5f, 0.1f);

        if (mLineWork == null)
        {
            yield return StartCoroutine(CreateObjectAsync("Prefab/LineWorkParticle", CreateLineWorkComp));
        }
        // The wiper trail is always loaded. CreateWiperComp stores it in DataMgr as an inactive
        // template.
        yield return StartCoroutine(CreateObjectAsync("Prefab/WiperTrail", CreateWiperComp));
        mLoadingBar.Set(0.6f, 0.1f);
        // The line-work camera draws into the same color and depth buffers as the main camera's
        // last texture, and SceneTex shows that texture.
        mLineWork.m_Cam.SetTargetBuffers(mMainCamera.m_LastTex.colorBuffer, mMainCamera.m_LastTex.depthBuffer);
        SceneTex.mainTexture = mMainCamera.m_LastTex;
        // A texture smaller than 1920×1080 in either direction is shown stretched to 1920×1080.
        // Otherwise the widget takes the texture's own pixel size.
        if (SceneTex.mainTexture.width < 1920 || SceneTex.mainTexture.height < 1080)
        {
            SceneTex.width = 1920;
            SceneTex.height = 1080;
        }
        else
        {
            SceneTex.MakePixelPerfect();
        }

        if (FVTMgr == null)
        {
            GameObject obj = CreateObject("Prefab/FVT_Mgr");
            if (obj != null)
            {
                // The FVT manager is put under FVTTree with its local position and scale reset,
                // unlike toBtlScene, which leaves it unparented.
                obj.transform.parent = FVTTree.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                FVTMgr = obj.GetComponent<FVT_Mgr>();
            }
        }
        yield return null;
        if (FVTMgr != null)
        {
            FVTMgr.Create(this);
        }
        yield return null;
        mLoadingBar.Set(0.7f, 0.1f);
        LightCam.SetGameMgr(this);
        // The light camera's render texture is created in a coroutine that is not waited for.
        StartCoroutine(LightCam.CreateRenderTx());
        yield return null;
        mLoadingBar.Set(0.8f, 0.1f);
        if (BodyHitParticle == null)
        {
            BodyHitParticle = CreateObject("Prefab/BodyHitParticle", transform).GetComponent<ParticleSystem>();
            BodyHitParticle.gameObject.SetActive(false);
        }
        if(BodyFireParticle == null)
        {
            BodyFireParticle = CreateObject("Prefab/BodyFireParticle", transform).GetComponent<BodyFireParticleEntity>();
            BodyFireParticle.gameObject.SetActive(false);
        }
        if (PantaSparkParticle == null)
        {
            PantaSparkParticle = CreateObject("Prefab/PantaSparkParticle", transform).GetComponent<Panta>();
            PantaSparkParticle.gameObject.SetActive(false);
        }
        if(TrackFire_L == null)
        {
            TrackFire_L = CreateObject("Prefab/LeftTrackFire", transform).GetComponent<TrackFirePrefab>();
            // Both track-fire templates run Init on their fire component before they are
            // deactivated.
            TrackFire_L.mTrackFire.Init();
            TrackFire_L.gameObject.SetActive(false);
        }
        if(TrackFire_R == null)
        {
            TrackFire_R = CreateObject("Prefab/RightTrackFire", transform).GetComponent<TrackFirePrefab>();
            TrackFire_R.mTrackFire.Init();
            TrackFire_R.gameObject.SetActive(false);
        }

        mLoadingBar.Set(0.9f, 0.1f);


        // IsInit is raised only now that every object above exists; toMenu then builds the menu
        // scene.
        IsInit = true;
        toMenu();
        Debug.Log("GameMgr Awake");

        mLoadingBar.gameObject.SetActive(false);

        yield break;
    }


    /// <summary>
    /// Starts a battle from the menu using the fixed stage data read in _toBtl, behind the loading
    /// screen.
    /// </summary>
    public void ToBtl()
    {
        mFade.ShowLoading();
        StartCoroutine(_toBtl());
    }

    IEnumerator _toBtl()
    {
        // A fade-out is started only if none is running, and then the coroutine waits for
        // whichever fade is active to stop.
        if(!mFade.IsFade())
        {
            FadeOut(1f);
            yield return null;
        }

        while (!mFade.IsFadeStop())
        {
            yield return null;
        }

        // The main camera is moved under the scene manager before the menu and pause objects are
        // destroyed, so it survives their destruction whatever its parent was.
        mSceneMgr.mMainCamera.transform.parent = mSceneMgr.transform;

        if (mPauseUI != null)
        {
            mPauseUI.Remove();
            // DestroyImmediate is used so the old pause UI is gone before the battle objects are
            // created in the same frame.
            DestroyImmediate(mPauseUI.gameObject);
        }

        // StageでもやってるからSceneでもやる
        // StageはStoryTblマネージャで呼んだ場合なのでSceneではやる
        // 何かの要望でどっちも一緒になった
        if (mMenuSceneMgr != null)
        {
            // The menu gets one frame after Remove before it is destroyed. Its textures, materials
            // and asset bundles are then released and a collection is forced.
            mMenuSceneMgr.Remove();
            yield return null;
            DestroyImmediate(mMenuSceneMgr.gameObject);
            mMenuSceneMgr = null;

            mMaterialMgr.RemoveTex();
            mMaterialMgr.RemoveMat();
            mMaterialMgr.RemoveAssetBundle();
            System.GC.Collect();            // 強制ガベコレ
        }

        // 速度上昇とか次の開始時間を表示するやつ
        CreateTrainUI();
        yield return null;

        if (TrainUI != null)
        {
            TrainUI.SetGameMgr(this);
            TrainUI.mLineWork = mLineWork;
            TrainUI.Create();
        }
        yield return null;

        // The rail manager carries the ambient and model managers as components on the same
        // object, so those are fetched from it when they are not assigned.
        if (mRailMgr == null)
        {
            GameObject obj = CreateObject("Prefab/RailMgr");
            if (obj != null)
            {
                mRailMgr = obj.GetComponent<RailMgr>();
            }
        }

        // Wires rail-load progress to the loading bar. It does nothing if the rail manager could
        // not be created.
        AddLoadProgress();

        if (mAmbMgr == null)
        {
            mAmbMgr = mRailMgr.GetComponent<AmbMgr>();
        }
        if(mAmbMgr != null)
        {
            mAmbMgr.SetGameMgr(this);
        }

        if(mMdlMgr == null)
        {
            mMdlMgr = mRailMgr.GetComponent<MdlMgr>();
        }
        yield return null;

        // LoadStage(string) reads the table through mStageTblMgr, so it is made first, as toBtlScene does.
        CreateStageMgr();

        // The completion callback is set before LoadStage, because the load reports through it.
        LoadStageComp = (bool flg) => { _LoadStageComp(flg); };
        LoadStage(Loader.LoadString("tq300", "stagedata"));
    }

    IEnumerator LoadCommonSE()
    {
        yield return StartCoroutine(Loader.LoadAsync("commonse", LoadCommonSEComp));
    }

    /// <summary>
    /// Called with the bundle request for the common menu sounds. Clips are matched by exact asset
    /// name to the four UI sounds; a null request only logs.
    /// </summary>
    public void LoadCommonSEComp(AssetBundleRequest load_data)
    {
        if (load_data == null)
        {
            Debug.LogError("LoadCommonSEComp Err!!");
            return;
        }

        // Assets with other names are ignored. A missing name leaves that sound manager field
        // unchanged.
        for (int i = 0; i < load_data.allAssets.Length; ++i)
        {
            if (load_data.allAssets[i].name == "SE001")
            {
                SoundMgr.SelectSE = load_data.allAssets[i] as AudioClip;

            }
            else if (load_data.allAssets[i].name == "SE002")
            {
                SoundMgr.CanselSE = load_data.allAssets[i] as AudioClip;
            }
            else if (load_data.allAssets[i].name == "SE003")
            {
                SoundMgr.EnterSE = load_data.allAssets[i] as AudioClip;
            }
            else if (load_data.allAssets[i].name == "SE004")
            {
                SoundMgr.AssertSE = load_data.allAssets[i] as AudioClip;
            }
        }
    }

    IEnumerator LoadBtlCommonSE()
    {
        yield return StartCoroutine(Loader.LoadAsync("btlcommonse", LoadBtlCommonSEComp));
    }

    /// <summary>
    /// Called with the battle sound bundle. Each name maps to one clip or to one slot in a
    /// three-slot array.
    /// </summary>
    public void LoadBtlCommonSEComp(AssetBundleRequest load_data)
    {
        if (load_data == null)
        {
            Debug.LogError("LoadBtlCommonSEComp Err!!");
            return;
        }

        // The three arrays are replaced on every call, so any slot whose asset is missing from the
        // bundle stays null.
        SoundMgr.BrakeOut = new AudioClip[3];
        SoundMgr.Clash = new AudioClip[3];
        SoundMgr.RainHit = new AudioClip[3];
        for (int i = 0; i < load_data.allAssets.Length; ++i)
        {
            if (load_data.allAssets[i].name == "HURANGE")
            {
                SoundMgr.BtlSE_Hurange = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "BREAKE")
            {
                SoundMgr.BtlSE_Breake = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "BREAKE_OUT00")
            {
                SoundMgr.BrakeOut[0] = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "BREAKE_OUT01")
            {
                SoundMgr.BrakeOut[1] = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "BREAKE_OUT02")
            {
                SoundMgr.BrakeOut[2] = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "clash00")
            {
                SoundMgr.Clash[0] = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "clash01")
            {
                SoundMgr.Clash[1] = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "clash02")
            {
                SoundMgr.Clash[2] = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "JUMP")
            {
                SoundMgr.Jump = load_data.allAssets[i] as AudioClip;
            }
            else if(load_data.allAssets[i].name == "LideOn")
            {
                SoundMgr.LideOn = load_data.allAssets[i] as AudioClip;
            }
            else if (load_data.allAssets[i].name == "OneTrack00")
            {
                SoundMgr.OneTrack = load_data.allAssets[i] as AudioClip;
            }
            else if (load_data.allAssets[i].name == "back_drift")
            {
                SoundMgr.BackDrift = load_data.allAssets[i] as AudioClip;
            }
            else if (load_data.allAssets[i].name == "rain_hit0")
            {
                SoundMgr.RainHit[0] = load_data.allAssets[i] as AudioClip;
            }
            else if (load_data.allAssets[i].name == "rain_hit1")
            {
                SoundMgr.RainHit[1] = load_data.allAssets[i] as AudioClip;
            }
            else if (load_data.allAssets[i].name == "rain_hit2")
            {
                SoundMgr.RainHit[2] = load_data.allAssets[i] as AudioClip;
            }
        }
    }

    #region file_downloader

    /// <summary>
    /// Requests the remote file list and waits until the URL manager is no longer loading. Parsing
    /// happens in GetFileComp.
    /// </summary>
    IEnumerator GetFileList()
    {
        mLoadURLMgr.GetFile("file_list0.99.txt", GetFileComp, GetFileErr);

        while (mLoadURLMgr.IsLoading())
        {
            yield return null;
        }
        Debug.Log("GetFileList End");

        yield break;
    }

    /// <summary>
    /// Parses the file list. Each line is a name and an integer version separated by a tab, and
    /// each becomes one entry in mDLTbl. A request that reports an error adds nothing.
    /// </summary>
    void GetFileComp(WWW www, string file_name)
    {
        if (www.error != null)
        {
            return;
        }

        Debug.Log("GetFileComp");

        if (www.text != null)
        {
            List<string> list = new List<string>();
            string[] str = new string[] { "\n" };
            string[] tab = { "\t" };
            // Split on "\n" only; with empty entries removed, blank lines are skipped.
            list.AddRange(www.text.Split(str, RemoveStringEmpty));

            for (int i = 0; i < list.Count; ++i)
            {
                string[] file_tab = list[i].Split(tab, RemoveStringEmpty);
                FileVerTbl file = new FileVerTbl();
                file.file_name = file_tab[0];
                file.file_ver = int.Parse(file_tab[1]);

                mDLTbl.AddFile(file);
            }
        }
    }
    void GetFileErr(string str)
    {
        Debug.Log("GetFileErr " + str);
    }

    /// <summary>
    /// Reads the asset table text and copies the comic asset names into the comic manager. A header
    /// line "COMIC_DATA", "COMIC_IMAGE" or "COMIC_SE" with a count n is followed by n lines, each
    /// holding one asset name. The work is spread over frames.
    /// </summary>
    IEnumerator LoadAssetTbl()
    {

        float time_check = Time.realtimeSinceStartup;

        string asset_tbl = Loader.LoadString("tbl", "asset_tbl");

        if (asset_tbl != null)
        {
            List<string> list = new List<string>();
            string[] str = new string[] { "\r", "\n" };
            string[] tab = { "\t" };
            // Both "\r" and "\n" act as separators, so CRLF files give no empty lines.
            list.AddRange(asset_tbl.Split(str, RemoveStringEmpty));

            // コミック用
            for(int i = 0; i < list.Count; ++i)
            {
                string[] stream_t = list[i].Split(tab, RemoveStringEmpty);
                // Only these three headers act. The name lines that follow a header are reached
                // again by the outer loop, but they do nothing unless their first field equals a
                // header.
                switch(stream_t[0])
                {
                    case "COMIC_DATA":
                        {
                            int cnt = int.Parse(stream_t[1]);
                            for(int j = 0; j < cnt; ++j)
                            {
                                // Example: a header "COMIC_IMAGE" with count 2 at index i adds the
                                // lines at i+1 and i+2 to ComicImage_AssetList.
                                mComicMgr.ComicData_AssetList.Add(list[i+ 1 + j]);
                            }
                        }
                        break;
                    case "COMIC_IMAGE":
                        {
                            int cnt = int.Parse(stream_t[1]);
                            for (int j = 0; j < cnt; ++j)
                            {
                                mComicMgr.ComicImage_AssetList.Add(list[i + 1 + j]);
                            }
                        }
                        break;
                    case "COMIC_SE":
                        {
                            int cnt = int.Parse(stream_t[1]);
                            for (int j = 0; j < cnt; ++j)
                            {
                                mComicMgr.ComicSE_AssetList.Add(list[i + 1 + j]);
                            }
                        }
                        break;
                }

                // After 16 ms of work since the last yield, the loop gives up the frame so the
                // loading screen keeps drawing.
                if (Time.realtimeSinceStartup - time_check >= 0.016f)
                {
                    yield return null;
                    time_check = Time.realtimeSinceStartup;
                }
            }
        }
    }

    /// <summary>
    /// Walks the download table in order and fetches each missing ".den" file one at a time,
    /// waiting for each download before the next.
    /// </summary>
    IEnumerator DLProc()
    {
        string file_name = string.Empty;

        for(int i = 0; i < mDLTbl.DLTbl.Count; ++i)
        {
            file_name = mDLTbl.DLTbl[i].file_name;

            // A file already present under DataPath is not fetched again, whatever its version.
            if (!File.Exists(DataPath + file_name + ".den"))
            {
                mLoadURLMgr.GetFile(mDLTbl.DLTbl[i].file_name + ".den", DLComp, DLErr);
                while (mLoadURLMgr.IsLoading())
                {
                    yield return null;
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Writes a finished download to DataPath under the requested name. An error is logged and
    /// nothing is written.
    /// </summary>
    void DLComp(WWW www, string file_name)
    {
        if (www.error != null)
        {
            Debug.LogError(file_name + " " + www.error);
            return;
        }

        // A slash after the first character means the name has a subfolder, which is created
        // before the write.
        int i = file_name.IndexOf("/");
        if(i > 0)
        {
            string dir_path = Path.GetDirectoryName(DataPath + file_name);
            if(!Directory.Exists(dir_path))
            {
                Directory.CreateDirectory(dir_path);
            }
        }

        File.WriteAllBytes(DataPath + file_name, www.bytes);
    }
    void DLErr(string str)
    {
        Debug.Log("DLErr " + str);
    }
    #endregion

    /// <summary>
    /// Creates the train UI under TrainUITree once. Later calls keep the existing one.
    /// </summary>
    void CreateTrainUI()
    {
        if (TrainUI == null)
        {
            GameObject obj = CreateObject("Prefab/TrainUI", TrainUITree.transform);
            if (obj != null)
            {
                TrainUI = obj.GetComponent<TrainUI>();
            }
        }
    }

    /// <summary>
    /// Completion for the Controll prefab. An inspector-assigned Controll is still given Create if
    /// the instance lacks the component.
    /// </summary>
    void CreateControllComp(GameObject obj)
    {
        if (obj != null)
        {
            mControll = obj.GetComponent<Controll>();
        }

        if (mControll != null)
        {
            mControll.Create(this);
        }
    }

    /// <summary>
    /// If the train UI already exists, it is rebuilt so it uses the new line-work object.
    /// </summary>
    void CreateLineWorkComp(GameObject obj)
    {
        if (obj != null)
        {
            mLineWork = obj.GetComponent<cLineWorkParticle>();
        }
        if (TrainUI != null)
        {
            TrainUI.mLineWork = mLineWork;
            TrainUI.Create();
        }
    }

    /// <summary>
    /// The message window is put under the scene UI tree and starts in menu mode.
    /// </summary>
    void CreateMsgWndComp(GameObject obj)
    {
        if(obj != null)
        {
            mMsgWnd = obj.GetComponent<MsgWnd>();
        }
        if (mMsgWnd != null)
        {
            mMsgWnd.SetGameMgr(this);
            mMsgWnd.transform.parent = SceneUITree.transform;
            mMsgWnd.SetMenuMode();
        }
    }

    /// <summary>
    /// Stored as an inactive template in DataMgr. "(Clone)" is stripped so the object keeps its
    /// asset name.
    /// </summary>
    void CreateWiperComp(GameObject obj)
    {
        obj.SetActive(false);
        obj.name = obj.name.Replace("(Clone)", string.Empty);
        mDataMgr.AddData(obj);
    }

    /// <summary>
    /// These four play one-shot clips set by LoadCommonSEComp, so they depend on _Awake having
    /// loaded the common sounds.
    /// </summary>
    public void PlaySelectSE()
    {
        SoundMgr.SE_Player.PlayOneShot(SoundMgr.SelectSE);
    }

    public void PlayCanselSE()
    {
        SoundMgr.SE_Player.PlayOneShot(SoundMgr.CanselSE);
    }

    public void PlayEnterSE()
    {
        SoundMgr.SE_Player.PlayOneShot(SoundMgr.EnterSE);
    }

    public void PlayAssertSE()
    {
        SoundMgr.SE_Player.PlayOneShot(SoundMgr.AssertSE);
    }

    /// <summary>
    /// Ensures a stage table manager exists and is linked to this manager. LoadStage reads through
    /// it, so it must run first.
    /// </summary>
    void CreateStageMgr()
    {
        if(mStageTblMgr == null)
        {
            GameObject obj = CreateObject("Prefab/StageTblMgr");
            if (obj != null)
            {
                mStageTblMgr = obj.GetComponent<StageTblMgr>();
            }
        }

        if(mStageTblMgr != null)
        {
            mStageTblMgr.SetGameMgr(this);
        }
    }

    /// <summary>
    /// Builds the key configuration UI once under the scene UI tree and initialises it. Later calls
    /// do nothing.
    /// </summary>
    public void CreateKeyConfig()
    {
        if (mKeyConfigUI == null)
        {
            GameObject obj = CreateObject("Prefab/KeyConfig", SceneUITree.transform);
            if (obj != null)
            {
                mKeyConfigUI = obj.GetComponent<KeyConfigUI>();
            }

            if (mKeyConfigUI != null)
            {
                mKeyConfigUI.SetGameMgr(this);
                mKeyConfigUI.Init();
            }
        }
    }

    /// <summary>
    /// Builds the station-name display once, then fills it from the comic manager's station asset
    /// name and line.
    /// </summary>
    public void CreateStationNameMgr()
    {
        if (StName != null)
        {
            return;
        }

        if (StName == null)
        {
            GameObject obj = CreateObject("Prefab/StationName");
            if (obj != null)
            {
                StName = obj.GetComponent<StationName>();
            }
        }
        if (StName != null)
        {
            StName.transform.parent = SceneUITree.transform;
            StName.transform.localPosition = Vector3.zero;
            StName.transform.localScale = Vector3.one;
            StName.SetGameMgr(this);
            StName.Init(mComicMgr.StationAssetName, mComicMgr.StationLine);
        }
    }

    /// <summary>
    /// Refreshes the station display from the comic manager's current station data, creating it
    /// first if needed.
    /// </summary>
    public void SetStation()
    {
        if (StName == null)
        {
            CreateStationNameMgr();
        }
        else
        {
            StName.Init(mComicMgr.StationAssetName, mComicMgr.StationLine);
        }
    }

    #region SoundProc

    // ゲーム中は列車スクリプトから呼ばれる想定
    public void PlayBGM(int bgm_no, BGM bgm, bool is_loop, float vol)
    {
        SoundMgr.PlayBGM(bgm_no, bgm, is_loop, vol);
    }

    public void ChangeBGMVol(int bgm_no, float to, float t)
    {
        SoundMgr.ChangeBGMVol(bgm_no, to, t);
    }

    public bool IsBGMPlay(int bgm_no)
    {
        return SoundMgr.IsBGMPlay(bgm_no);
    }

    public void StopBGM(int bgm_no, float fade_time)
    {
        SoundMgr.StopBGM(bgm_no, fade_time);
    }

    public void StopAllBGM(float fade_time)
    {
        SoundMgr.StopAllBGM(fade_time);
    }

    /// <summary>
    /// Stage BGMs from the previous stage are released first, so mStageBGM holds only the current
    /// stage's tracks, in StageBGMName order.
    /// </summary>
    public IEnumerator LoadStageBGM()
    {
        ReleaseStageBGM();
        yield return StartCoroutine(load_stage_bgm());
    }

    /// <summary>
    /// Loads each name in StageBGMName in sequence. The handler is subscribed before each load and
    /// removes itself when called, so each load appends exactly one BGM.
    /// </summary>
    IEnumerator load_stage_bgm()
    {
        float time = Time.realtimeSinceStartup;

        for (int i = 0; i < StageBGMName.Count; ++i)
        {
            LoadBGMComp += LoadStageBGMComp;
            yield return StartCoroutine(loadbgm(StageBGMName[i]));
            if(Time.realtimeSinceStartup - time > 0.016f)
            {
                yield return null;
                time = Time.realtimeSinceStartup;
            }
        }
    }

    /// <summary>
    /// Appends the loaded BGM and then unsubscribes itself from LoadBGMComp.
    /// </summary>
    public void LoadStageBGMComp(string name, BGM bgm)
    {
        mStageBGM.Add(bgm);
        LoadBGMComp -= LoadStageBGMComp;
    }

    public void ReleaseStageBGM()
    {
        for (int i = 0; i < mStageBGM.Count; ++i)
        {
            mStageBGM[i].Release();
        }
        // Emptied so the next load's BGMs take indices 0.. again (LoadStageBGMComp appends).
        mStageBGM.Clear();
    }

    public void PlayStageBGM(int bgm_no)
    {
        // スクリプトは1000から始まるので減算
        SoundMgr.PlayBGM(bgm_no - 1000, mStageBGM[bgm_no], true, 100f);
    }

    /// <summary>
    /// A negative bgm_no addresses every loaded stage BGM. In both cases the manager's BGMVol also
    /// moves to the target over t, which scales sound_vol.
    /// </summary>
    public void ChangeStageBGMVol(int bgm_no, float to, float t)
    {
        if(bgm_no < 0)
        {
            // 全部
            for (int i = 0; i < mStageBGM.Count; ++i)
            {
                SoundMgr.ChangeBGMVol(i - 1000, to, t);
            }
        }
        else
        {
            SoundMgr.ChangeBGMVol(bgm_no - 1000, to, t);
        }
        BGMVol.Set(cInter.eInter.eSub, to, t);
    }

    public void StopStageBGM(int bgm_no, float fade_time)
    {
        SoundMgr.StopBGM(bgm_no - 1000, fade_time);
    }


    /// <summary>
    /// Names of the stage BGMs to load. SetStory fills it with three fixed names.
    /// </summary>
    public List<string> StageBGMName = new List<string>();
    /// <summary>
    /// Besides the mode and story, it replaces StageBGMName with the three story tracks in the
    /// order that loading will index them.
    /// </summary>
    public void SetStory(Define.eStory story)
    {
        GameMode = MenuModeSelect._MenuMode.eStory;
        SelectStory = story;
        StageBGMName.Clear();
        StageBGMName.Add("happyness_depends_on_you");
        StageBGMName.Add("crazycrazygirl");
        StageBGMName.Add("boomboom");
    }


    /// <summary>
    /// Fire-and-forget load; the result reaches whoever is subscribed to LoadBGMComp.
    /// </summary>
    public void LoadStartBGM(string bgm_name)
    {
        StartCoroutine(loadbgm(bgm_name));
    }

    /// <summary>
    /// Logs the name and unsubscribes itself from LoadBGMComp.
    /// </summary>
    public void LoadEndBGM(string bgm_name, BGM bgm)
    {
        Debug.Log("LoadEndBGM" + bgm_name);
        LoadBGMComp -= LoadEndBGM;
    }

    /// <summary>
    /// Waits until the loader is idle, so only one load runs at a time. It then loads into a new
    /// BGM, waits one frame, and hands the BGM to LoadBGMComp.
    /// </summary>
    IEnumerator loadbgm(string music)
    {
        while (Loader.IsLoad)
        {
            yield return null;
        }
        BGM bgm = new BGM();
        Loader.LoadBGM(music, bgm);

        yield return null;

        // LoadBGMComp starts as a no-op delegate, and removing handlers leaves that no-op in
        // place, so the else branch runs only after code has assigned it null.
        if (LoadBGMComp != null)
        {
            Debug.Log("LoadBGMComp");
            LoadBGMComp(music, bgm);
        }
        else
        {
            Debug.Log("LoadEndBGM");
            LoadEndBGM(music, bgm);
        }
    }

    List<BGM> mStageBGM = new List<BGM>();

    #endregion

    /// <summary>
    /// Unlike the BGM change, the interpolation curve is chosen by the caller.
    /// </summary>
    public void ChangeSEVol(float to, float t, cInter.eInter inter)
    {
        SEVol.Set(inter, to, t);
    }

    public void LoadStartMoterSound(string file_name, string tbl_name, string clip_name, MoterSound moter)
    {
        StartCoroutine(loadmoter(file_name, tbl_name, clip_name, moter));
    }

    /// <summary>
    /// Same pattern as loadbgm: it waits for the loader to be idle, loads into the given
    /// MoterSound, waits one frame, then calls LoadMoterComp.
    /// </summary>
    IEnumerator loadmoter(string file_name, string tbl_name, string clip_name, MoterSound moter)
    {
        while (Loader.IsLoad)
        {
            yield return null;
        }

        Loader.LoadMoterSound(file_name, tbl_name, clip_name, moter);

        yield return null;

        if (LoadMoterComp != null)
        {
            LoadMoterComp(file_name, moter);
        }
    }


    // 2018.10.08 データテーブル行くと無茶遅くなるので、外から全部呼ぶ版作る。裏道作戦
    public void LoadStage(string asset_name, string file_name)
    {
        // The stage manager is created before the coroutine so it exists when the file is opened.
        CreateStageMgr();

        StartCoroutine(loadstage(asset_name, file_name));
    }

    /// <summary>
    /// Waits until the loader is idle, opens the stage file and parses it. On success it builds the
    /// stage data through _loadstage, which reports completion. On failure LoadStageComp gets
    /// false.
    /// </summary>
    IEnumerator loadstage(string asset_name, string file_name)
    {
        while (Loader.IsLoad)
        {
            yield return null;
        }

        string file_path = Loader.OpenStage(asset_name, file_name);
        bool flg = mStageTblMgr.Open(file_path);
        if (flg)
        {
            yield return StartCoroutine(_loadstage());
        }
        else if (LoadStageComp != null)
        {
            LoadStageComp(false);
        }

        yield break;
    }

    /// <summary>
    /// Turns the opened stage table into runtime data: the BGMs, the station name, and the station,
    /// event, rain and CPU tables in the comic manager. It then runs the comic loads and reports
    /// true through LoadStageComp.
    /// </summary>
    IEnumerator _loadstage()
    {
        float time = Time.realtimeSinceStartup;

        yield return StartCoroutine(LoadStageBGM());

        // The station values are copied before SetStation, which reads them from the comic
        // manager.
        mComicMgr.StationAssetName = mStageTblMgr.Station_Str;
        mComicMgr.StationLine = mStageTblMgr.Station_Line;
        SetStation();

        // ゲーム中ロード起動実行分ビルドをしておく
        mComicMgr.InitStationData();
        for (int i = 0; i < mStageTblMgr.StationDataList.Length; ++i)
        {
            mComicMgr.AddStationData(mStageTblMgr.StationDataList[i]);
        }

        // ゲーム中ロード起動実行分ビルドをしておく
        mComicMgr.InitLoadComicData();
        for (int i = 0; i < mStageTblMgr.EventDataList.Length; ++i)
        {
            mComicMgr.AddLoadComicData(mStageTblMgr.EventDataList[i]);
        }

        mComicMgr.InitRainData();
        for(int i = 0; i < mStageTblMgr.RainDataList.Length; ++i)
        {
            mComicMgr.AddRainData(mStageTblMgr.RainDataList[i]);
        }

        mComicMgr.InitCPUData();
        for (int i = 0; i < mStageTblMgr.CpuDataList.Length; ++i)
        {
            mComicMgr.AddCPUData(mStageTblMgr.CpuDataList[i]);
        }


        // A single time check after all four tables gives up the frame if they took longer than 16
        // ms.
        if (Time.realtimeSinceStartup - time > 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }

        yield return StartCoroutine(mComicMgr._LoadComicData());
        yield return StartCoroutine(mComicMgr._LoadStart());

        yield return null;

        if (LoadStageComp != null)
        {
            LoadStageComp(true);
        }
        yield break;
    }

    /// <summary>
    /// Opens stage text t directly. When playing, it fades out and hands off to _loadstage, which
    /// reports completion itself. Outside play mode, only the event data is loaded for the editor
    /// and the result is reported here. A failed open reports false.
    /// </summary>
    public void LoadStage(string t)
    {
        bool flg = mStageTblMgr.Open(t);
        if (flg)
        {
            if (Application.isPlaying)
            {
                FadeOut(1f);
                StartCoroutine(_loadstage());
                return;
            }
            else
            {
                // In the editor path, the FVT list is emptied and the editor entry point is used
                // instead of the coroutine loads.
                mComicMgr.InitLoadComicData();
                for (int i = 0; i < mStageTblMgr.EventDataList.Length; ++i)
                {
                    mComicMgr.AddLoadComicData(mStageTblMgr.EventDataList[i]);
                }

                mComicMgr.FVTList.Clear();

                mComicMgr.LoadStart_FromEditer();
            }
        }

        if (LoadStageComp != null)
        {
            LoadStageComp(flg);
        }
    }

    /// <summary>
    /// Current game speed from MgrUpdatePer; 1 is normal.
    /// </summary>
    public float GameSpeed() { return MgrUpdatePer.Get(); }
    /// <summary>
    /// Moves the game speed to `to` over `frame` (passed as cInter's time), copies the value into
    /// Time.timeScale, and arms the PerTime countdown. A true_time of 0 or less sets no countdown.
    /// </summary>
    public void ChangeSpeed(float to, float frame, float true_time)
    {
        PerTime = true_time;

        MgrUpdatePer.Set(cInter.eInter.eFlat, to, frame);
        Time.timeScale = MgrUpdatePer.Get();
    }

    /// <summary>
    /// Arms the crash camera on body p for t seconds of scaled game time.
    /// </summary>
    public void SetFryCam(TrainBody p, float t)
    {
        ClashTrainBody = p;
        FlyCamTime = t;
    }

    /// <summary>
    /// Per-frame driver. It computes the clamped, speed-scaled step, advances the timers and
    /// interpolators, then updates the controls, script, UI, trains and fade in that order.
    /// </summary>
    void Update()
    {
        // DeltaTime keeps the raw unscaled delta for the volume and fog interpolators. MgrUpdate
        // starts from it.
        DeltaTime = Time.unscaledDeltaTime;

        MgrUpdate = DeltaTime;

        // A 0.025 s cap means a long frame, such as a hitch during loading, never advances game
        // logic by more than that.
        if(MgrUpdate > 0.025f)
        {
            MgrUpdate = 0.025f;
        }

        FramePer = 0.0166f / MgrUpdate;

        // エフェクト発生時にゲームスロー再生してるので、一定時間たったら戻す
        if (PerTime > 0)
        {
            // The countdown uses the clamped delta before speed scaling, so a slowdown does not
            // stretch it. At 0 or below, normal speed returns over 0.5, and -1 stops the
            // countdown.
            PerTime -= MgrUpdate; 
            if (PerTime <= 0f)
            {
                ChangeSpeed(1f, 0.5f, -1f);
            }
        }

        // The speed interpolator advances by the unscaled step, so the ramp back to normal speed
        // takes real time.
        if (!MgrUpdatePer.IsStop())
        {
            MgrUpdatePer.UpDate(MgrUpdate);
            Time.timeScale = MgrUpdatePer.Get();
        }
        // From here on MgrUpdate is game time. At speed 0.5 and a 0.016 s frame it becomes 0.008.
        MgrUpdate *= MgrUpdatePer.Get();
        MgrUpdate_FPS = MgrUpdate * Define.FRAME_RATE;

        // カメラ表現のやつ
        if (FlyCamTime > 0f)
        {
            // The crash camera timer runs on game time, so it lasts longer during a slowdown.
            FlyCamTime -= MgrUpdate;
        }

        // The fire ramp advances at least 0.002 s per frame, so it keeps moving even when game
        // time nearly stops.
        if (MgrUpdate < 0.002f)
        {
            m_Fire_UV.UpDate(0.002f);
        }
        else
        {
            m_Fire_UV.UpDate(MgrUpdate);
        }
        FireOffset.y = -m_Fire_UV.Get();

        // Volume and fog interpolators use the raw DeltaTime, so their fades are unaffected by
        // game speed and by the 0.025 cap.
        if (!BGMVol.IsStop())
        {
            BGMVol.UpDate(DeltaTime);
        }
        if (!SEVol.IsStop())
        {
            SEVol.UpDate(DeltaTime);
        }
        sound_vol = BGMVol.Get() * SEVol.Get();

        if (!RainVol.IsStop())
        {
            RainVol.UpDate(DeltaTime);
        }

        if (!BlindFogDensityInter.IsStop())
        {
            BlindFogDensityInter.UpDate(DeltaTime);
            if (mSceneMgr.mBlindCamera != null)
            {
                mSceneMgr.mBlindCamera.BlindFogDensity = BlindFogDensityInter.Get();
            }
        }

        // Input axes are read before the control update, and train sounds are updated only while
        // controls exist.
        if (mControll != null)
        {
            mControll.UpdateAxis();
            mControll.ControllUpdate(MgrUpdate);

            if (TrainUI != null)
            {
                TrainUI.UpdateSound(MgrUpdate);
            }
        }

        if (mComicMgr != null)
        {
            mComicMgr.UpdateScript(MgrUpdate);
        }

        // The message window and FVT get MgrUpdate divided by the game speed, which undoes the
        // speed scaling. At speed 0.5, a 0.008 step becomes 0.016 again.
        if (mMsgWnd != null)
        {
            mMsgWnd.Sync(MgrUpdate / GameSpeed());
        }
        if (FVTMgr != null)
        {
            FVTMgr.UpdateFVT(MgrUpdate / GameSpeed());
        }

        // Inspector debug toggles: each one fires once and clears itself.
        if (DebugFadeIn)
        {
            DebugFadeIn = false;
            FadeIn(1f);
        }

        if (DebugFadeOut)
        {
            DebugFadeOut = false;
            FadeOut(1f);
        }

        if (DebugSerachFlashObject)
        {
            DebugSerachFlashObject = false;
            SearchFlashObject();
        }

        // Re-reads the train list from DataMgr and rebuilds the train setup.
        if (DebugSerachTrainOrg)
        {
            DebugSerachTrainOrg = false;
            ResetTrainOrg();
            CreateTrainOrg();
        }

        // Every non-null train gets StartUpdate with the game-time step while TrainUpdate is on.
        if (mTrainOrg != null)
        {
            if (TrainUpdate)
            {
                for (int i = 0; i < mTrainOrg.Length; ++i)
                {
                    if (mTrainOrg[i] != null)
                    {
                        mTrainOrg[i].StartUpdate(MgrUpdate);
                    }
                }
            }
        }

        if (TrainUI != null)
        {
            if (FlgChk((ulong)eMgrFlg.eUI_Abs))   // UIのズレやちゃつきを防ぐためコレが立ったのには動かさない
            {
                TrainUI.UI_Update(MgrUpdate);
            }
            else
            {
                TrainUI.UIPosUpdate(MgrUpdate);
            }
        }

        // The fade runs last, after everything else has moved this frame.
        mFade.FadeUpdate(MgrUpdate);
    }

    /// <summary>
    /// Runs after every Update. It does the trains' late step and moves the rain effect to the lead
    /// train, then chooses the camera: crash camera, then script camera, then train camera. The
    /// camera step is skipped while a menu scene exists.
    /// </summary>
    void LateUpdate()
    {
        if (mTrainOrg != null)
        {
            if (TrainUpdate)
            {
                for (int i = 0; i < mTrainOrg.Length; ++i)
                {
                    if (mTrainOrg[i] != null)
                    {
                        mTrainOrg[i].LateUpdateProc(MgrUpdate);
                    }
                }

                // Inside view: the rain tree sits on the lead train's top body track collider and
                // turns toward its rotation with an interpolated ease of 0.3.
                if (!OutCamFlg)
                {
                    if (mTrainOrg.Length > 0)
                    {
                        mSceneMgr.RainTree.position = mTrainOrg[0].GetTopTrainBody().TrackCol.transform.position;
                        RainTreeRot.MathChangeEnd(cInter.eInter.eAddSub, mTrainOrg[0].GetTopTrainBody().TrackCol.transform.rotation.eulerAngles, 0.3f, true);
                        RainTreeRot.UpDate(MgrUpdate);
                        mSceneMgr.RainTree.rotation = Quaternion.Euler(RainTreeRot.Get());

                        // RainRot is pushed forward and tilted in proportion to the lead train's
                        // speed. A speed of 2 gives z = 20 and a 36° tilt around x.
                        outcam_v.z = mTrainOrg[0].GetSpeed() * 10f;
                        mSceneMgr.RainRot.localPosition = outcam_v;
                        mSceneMgr.RainRot.localRotation = Quaternion.Euler(mTrainOrg[0].GetSpeed() * 18f, 0f, 0f);
                    }
                }
                else if (mComicMgr.mScriptEngine.Is2TrainCam())
                {
                    // Outside view with the two-train script camera: the rain tree keeps turning
                    // with the lead train but is no longer moved there, and RainRot stays at its
                    // origin while it tilts with speed.
                    if (mTrainOrg.Length > 0)
                    {
                        RainTreeRot.MathChangeEnd(cInter.eInter.eAddSub, mTrainOrg[0].GetTopTrainBody().TrackCol.transform.rotation.eulerAngles, 0.3f, true);
                        RainTreeRot.UpDate(MgrUpdate);
                        mSceneMgr.RainTree.rotation = Quaternion.Euler(RainTreeRot.Get());

                        mSceneMgr.RainRot.localPosition = Vector3.zero;
                        mSceneMgr.RainRot.localRotation = Quaternion.Euler(mTrainOrg[0].GetSpeed() * 18f, 0f, 0f);
                    }
                }
                else
                {
                    // Any other outside view leaves the rain untilted.
                    mSceneMgr.RainRot.localRotation = Quaternion.identity;
                }
            }
        }

        if (mMenuSceneMgr != null)
        {
        }
        else
        {
            // The crash camera takes priority, then the script camera flag, then the lead train's
            // own camera.
            if (FlyCamTime > 0f)
            {
                UpdateFlyCam();
            }
            else if (mComicMgr != null && mComicMgr.mScriptEngine.ChkFlg((ulong)eScriptFlg.eCameraMode))
            {
                // The comic manager advances its camera data first, and then UpdateScriptCam
                // applies it to the main camera.
                mComicMgr.UpdateScriptCam(MgrUpdate);
                UpdateScriptCam();
            }
            else
            {
                UpdateTrainCam();
            }
            // The light texture is refreshed after the camera has moved for this frame.
            LightCam.UpdateLightTex();
        }

        if(mYakei != null)
        {
            mYakei.UpdateYakei(MgrUpdate);
        }
    }

    public void SetLightCam(bool flg) { LightCam.gameObject.SetActive(flg); }

    public void FadeIn(Color col, cInter.eInter inter, float t)
    {
        SetFadeAlpha(0f, t);
    }
    public void FadeIn(float t)
    {
        SetFadeAlpha(0f, t);
    }

    public void FadeOut(Color col, cInter.eInter inter, float t)
    {
        SetFadeAlpha(1.0f, t);
    }
    public void FadeOut(float t)
    {
        SetFadeAlpha(1.0f, t);
    }

    /// <summary>
    /// Both fade overloads end here: alpha 1 covers the screen and 0 clears it, over t, with a flat
    /// curve. The overlay is refreshed at once.
    /// </summary>
    void SetFadeAlpha(float alpha, float t)
    {
        mFade.FadeAlpha.Set(cInter.eInter.eFlat, alpha, t);
        mFade.UpdateFadeAlpha();
    }

    #region SceneProc
    /// <summary>
    /// Loads a Unity scene by name in a coroutine, logging the progress percentage each frame until
    /// it is done.
    /// </summary>
    public void LoadScene(string scene)
    {
        StartCoroutine(LoadSceneAsync(scene));
    }

    IEnumerator LoadSceneAsync(string scene)
    {
        Async = Application.LoadLevelAsync(scene);
        Async.allowSceneActivation = true;
        while (!Async.isDone)
        {
            Debug.Log(Async.progress * 100f + "%");
            yield return null;
        }
        yield return Async;
        yield break;
    }
    #endregion

    // フラッシュ表示
    #region FlashProc
    // AmbMgrで呼んでます
    public void AddFlashObject(FlashObject obj)
    {
        // Registration is skipped outside play mode, so editor-time calls do not touch the light
        // camera.
        if (!Application.isPlaying)
        {
            return;
        }
        LightCam.AddFlashObject(obj);
    }

    public void RemoveFlashObject(FlashObject obj)
    {
        LightCam.RemoveFlashObject(obj);
    }


    /// <summary>
    /// Links a flash object and each entry of its FlashList to the light camera. A null object is
    /// only logged.
    /// </summary>
    public void AddFlashCanvas(FlashObject obj)
    {
        if (obj == null)
        {
            Debug.LogError("AddFlashCanvas Null!!");
            return;
        }
        obj.SetUp(LightCam);

        for (int i = 0; i < obj.FlashList.Length; ++i)
        {
            obj.FlashList[i].SetUp(LightCam);
        }
    }

    /// <summary>
    /// Gathers flash objects from every rail and every ambient object, then registers each non-null
    /// one with the light camera and sets up its canvas.
    /// </summary>
    public void SearchFlashObject()
    {
        List<FlashObject> obj = new List<FlashObject>();

        for (int i = 0; i < mRailMgr.RailList.Count; ++i)
        {
            if (mRailMgr.RailList[i].mFlashObject != null && mRailMgr.RailList[i].mFlashObject.Length > 0)
            {
                for (int j = 0; j < mRailMgr.RailList[i].mFlashObject.Length; ++j)
                {
                    // Null entries are logged with their owner's name and index, but they still go
                    // into the gathered list and are skipped in the final loop.
                    if (mRailMgr.RailList[i].mFlashObject[j] == null)
                    {
                        Debug.LogError(mRailMgr.RailList[i].name + " flash null!! " + j);
                    }
                }
                obj.AddRange(mRailMgr.RailList[i].mFlashObject);
            }
        }

        for (int i = 0; i < mAmbMgr.AmbList.Count; ++i)
        {
            if (mAmbMgr.AmbList[i].mFlashObject != null && mAmbMgr.AmbList[i].mFlashObject.Length > 0)
            {
                for (int j = 0; j < mAmbMgr.AmbList[i].mFlashObject.Length; ++j)
                {
                    if (mAmbMgr.AmbList[i].mFlashObject[j] == null)
                    {
                        Debug.LogError(mAmbMgr.AmbList[i].name + " flash null!! " + j);
                    }
                }
                obj.AddRange(mAmbMgr.AmbList[i].mFlashObject);
            }
        }

        for (int i = 0; i < obj.Count; ++i)
        {
            if (obj[i] == null)
            {
                Debug.LogError("FlashObj Null!! " + i);
                continue;
            }

            AddFlashObject(obj[i]);
            AddFlashCanvas(obj[i]);
        }
    }
    #endregion

    #region TrainOrg

    // シーン切り替え後再開用
    public void ResetTrainOrg()
    {
        // Used after a scene change to pick up the battle trains that DataMgr still holds.
        mTrainOrg = mDataMgr.GetBtlTrainOrg();
    }

    /// <summary>
    /// Finishes the battle train setup once every train is positioned. Train 0 is treated as the
    /// player and train 1, if present, as the CPU.
    /// </summary>
    public void CreateTrainOrg()
    {
        for (int i = 0; i < mTrainOrg.Length; ++i)
        {
            // Block checking is turned off for every train, then turned on again for train 0
            // alone.
            mTrainOrg[i].IsBlockCheker = false;
            mTrainOrg[i].SetUpTrackSound();
        }
        mTrainOrg[0].IsBlockCheker = true;

        // 2018.11.08 レール公開 BlockCheckerのRailLineList作成完了しているものを与える
        mComicMgr.mScriptEngine.mEventCheckerMgr.PlayerTrain = mTrainOrg[0];
        // The three checker managers are pointed at the same trains, so events, rain and CPU
        // checks all measure the player train.
        mComicMgr.mScriptEngine.mRainCheckerMgr.PlayerTrain = mTrainOrg[0];
        mComicMgr.mScriptEngine.mCpuCheckerMgr.PlayerTrain = mTrainOrg[0];
        if (mTrainOrg.Length > 1)
        {
            mComicMgr.mScriptEngine.mEventCheckerMgr.CPUTrain = mTrainOrg[1];
            mComicMgr.mScriptEngine.mRainCheckerMgr.CPUTrain = mTrainOrg[1];
            mComicMgr.mScriptEngine.mCpuCheckerMgr.CPUTrain = mTrainOrg[1];
        }

        // 列車通り道だけ開放解除
        // 2018.09.14 トンネルブロックを使う演出をする都合上、関数を引数2つ付きに変更
        // 列車が移動した際などはゲーム中に再度トンネルブロックを動作させる予定
        mRailMgr.mRailBlockMgr.ChangeBlock(mTrainOrg[0].GetTopTrainBody().GetTopRailLine().Parent.BlockNo, 1, 3);

        // The rail block of the rail line under train 0's top body is changed before the UI and
        // CPU control are attached to the trains.
        if (TrainUI != null)
        {
            TrainUI.SetTrain(mTrainOrg[0]);
        }

        mControll.SetCPU();

        // In the TQ300 story with at least two trains, rain splashes are wired crosswise: train
        // 0's top body is checked against train 1's top body, and each body of train 1 against
        // train 0's top body.
        if (mTrainOrg.Length >= 2)
        {
            if (SelectStory == Define.eStory.eTQ300)
            {
                mTrainOrg[0].GetTopTrainBody().mTrainBodyData.CreateRainSplush(64, mTrainOrg[1].GetTopTrainBody().mTrainBodyData.mRainSplushChecker);
                for (int i = 0; i < mTrainOrg[1].BodyList.Length; ++i)
                {
                    mTrainOrg[1].BodyList[i].mTrainBodyData.CreateRainSplush(64, mTrainOrg[0].GetTopTrainBody().mTrainBodyData.mRainSplushChecker);
                }
            }
        }
    }

    /// <summary>
    /// Registers the flash objects of every body of one train, by index, with the light camera.
    /// </summary>
    public void SearchTrainFlash(int train_org)
    {
        for (int i = 0; i < mTrainOrg[train_org].BodyList.Length; ++i)
        {
            for (int j = 0; j < mTrainOrg[train_org].BodyList[i].mTrainBodyData.mFlashObject.Length; ++j)
            {
                AddFlashObject(mTrainOrg[train_org].BodyList[i].mTrainBodyData.mFlashObject[j]);
                AddFlashCanvas(mTrainOrg[train_org].BodyList[i].mTrainBodyData.mFlashObject[j]);
            }
        }
    }

    /// <summary>
    /// Same as the indexed overload, run over all trains.
    /// </summary>
    public void SearchTrainFlash()
    {
        for (int j = 0; j < mTrainOrg.Length; ++j)
        {
            for (int i = 0; i < mTrainOrg[j].BodyList.Length; ++i)
            {
                for (int k = 0; k < mTrainOrg[j].BodyList[i].mTrainBodyData.mFlashObject.Length; ++k)
                {
                    AddFlashObject(mTrainOrg[j].BodyList[i].mTrainBodyData.mFlashObject[k]);
                    AddFlashCanvas(mTrainOrg[j].BodyList[i].mTrainBodyData.mFlashObject[k]);
                }
            }
        }
    }
    #endregion

    #region Camera
    /// <summary>
    /// Reused buffer for RainRot's forward offset; only z is ever changed.
    /// </summary>
    Vector3 outcam_v = Vector3.zero;
    /// <summary>
    /// Rain volume interpolator, set to 1 in Awake and stepped with the raw delta in Update.
    /// </summary>
    public cInter RainVol = new cInter();
    /// <summary>
    /// Smoothed rotation for the rain tree, driven toward the lead train's track rotation in
    /// LateUpdate.
    /// </summary>
    cInter3D RainTreeRot = new cInter3D();
    /// <summary>
    /// Places the main camera at the crash body's model position plus ClashCamOffset, facing that
    /// position.
    /// </summary>
    void UpdateFlyCam()
    {
            mSceneMgr.mMainCamera.ThisCam.transform.position = ClashTrainBody.MdlTree.transform.position + ClashCamOffset;
            mSceneMgr.mMainCamera.ThisCam.transform.LookAt(ClashTrainBody.MdlTree.transform.position);
    }

    void UpdateScriptCam()
    {
        if (mComicMgr == null)
        {
            return;
        }

        mComicMgr.UpdateCam(mSceneMgr.mMainCamera.ThisCam);
    }

    /// <summary>
    /// With no trains there is no camera target, and the camera is left where it is.
    /// </summary>
    void UpdateTrainCam()
    {
        if (mTrainOrg == null || mTrainOrg.Length < 1)
        {
            return;
        }
        mTrainOrg[0].UpdateTrainCam(mSceneMgr.mMainCamera.ThisCam);
    }
   #endregion

    #region Utility

    /// <summary>
    /// Instantiates a prefab from Resources by path. The result is cast to GameObject.
    /// </summary>
    public GameObject CreateObject(string path)
    {
        return Instantiate(Resources.Load(path)) as GameObject;
    }

    /// <summary>
    /// Same as above, then parents the object to `parent` with its local position, rotation and
    /// scale reset.
    /// </summary>
    public GameObject CreateObject(string path, Transform parent)
    {
        GameObject obj = CreateObject(path);
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        return obj;
    }

    /// <summary>
    /// Same reset as InitTransform, applied to an existing child.
    /// </summary>
    public void ChangeParent(Transform parent, Transform child)
    {
        child.parent = parent;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }


    /// <summary>
    /// Loads a prefab from Resources without blocking, showing the sub-progress bar while it loads,
    /// then passes a new instance of it to callback.
    /// </summary>
    public IEnumerator CreateObjectAsync(string path, System.Action<GameObject> callback)
    {
        ResourceRequest req = Resources.LoadAsync(path);
        // Progress is sampled once, before the wait, so the sub bar shows the value at request
        // time.
        mLoadingBar.SetSub(req.progress, 0.1f);
        while (!req.isDone)
        {
            yield return null;
        }
        mLoadingBar.HideSub();
        callback(Instantiate(req.asset) as GameObject);
    }

    /// <summary>
    /// Returns components of type T anywhere under t, including t itself.
    /// </summary>
    public List<T> SearchChild<T>(Transform t) where T : UnityEngine.Object
    {
        List<T> list = new List<T>();
        // Inactive children count too: rails are searched while they are still inactive (MdlMgr.MdlCreate
        // makes them so), and Rail.GetRailCnt needs their R000/R100.. nodes.
        T[] com = t.GetComponentsInChildren<T>(true);

        list.AddRange(com);

        return list;
    }

    /// <summary>
    /// These getters return the current interpolated values as they were stepped in the last
    /// Update.
    /// </summary>
    public float GetBGMVol()
    {
        return BGMVol.Get();
    }

    public float GetSEVol()
    {
        return SEVol.Get();
    }

    public float SoundVol()
    {
        return sound_vol;
    }

    public float GetRainVol()
    {
        return RainVol.Get();
    }
    #endregion

    #region BtlCreate
    // メニュー画面のシーン
    public void CreateMenuScene()
    {
        // Menu lighting: night skybox, black linear fog, and the long-distance density of 0.001.
        // DynamicGI.UpdateEnvironment makes the ambient lighting take the new skybox.
        IsFog = true;
        RenderSettings.skybox = Resources.Load("Sky/FantasySky_Night1") as Material;
        RenderSettings.fog = IsFog;
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogColor = Color.black;
        LongFogDensity = 0.001f;
        RenderSettings.fogDensity = LongFogDensity;
        DynamicGI.UpdateEnvironment();
    }

    // ゲーム中のシーン
    public void CreateBtlScene()
    {
        // Battle lighting is the same as the menu's except for the 0.005 density, followed by the
        // stage load.
        IsFog = true;
        RenderSettings.skybox = Resources.Load("Sky/FantasySky_Night1") as Material;
        RenderSettings.fog = IsFog;
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogColor = Color.black;
        FogDensity = 0.005f;
        RenderSettings.fogDensity = FogDensity;
        DynamicGI.UpdateEnvironment();

        // Completion is wired before LoadStage, which may report failure through it.
        LoadStageComp = (bool flg) => { _LoadStageComp(flg); };
        mLoadingBar.HideSub();
        // Uses the asset and file names stored in LoadStage_AssetName and LoadStage_Name.
        LoadStage(LoadStage_AssetName, LoadStage_Name);
    }

    /// <summary>
    /// One-shot stage completion. On success it clears the previous rails, ambient objects and
    /// models, then starts building the new stage.
    /// </summary>
    void _LoadStageComp(bool flg)
    {
        // Cleared first, so a later null check in the loaders skips it until someone assigns it
        // again.
        LoadStageComp = null;
        if (!flg)
        {
            Debug.LogError("_LoadStageComp Err!!");
            return;
        }
        mRailMgr.DeleteRailList();
        mAmbMgr.DeleteAmbList();
        mMdlMgr.DeleteMdlList();

        // A collection is forced after the old lists are deleted, before new models are loaded.
        System.GC.Collect();

        AddLoadProgress();

        // Rail-load progress is wired to the loading bar before the build starts.
        StartCoroutine(_CreateStage());
    }

    /// <summary>
    /// レール読み込むとこ
    /// </summary>
    /// <returns></returns>
    IEnumerator _CreateStage()
    {
        // The rail completion handler is set before building, so CreateStage's result reaches
        // _StageCreateComp.
        mRailMgr.CreateComp = (bool f) => { _StageCreateComp(f); };

        // Models are created from the stage table first, and then the rails are built on top of
        // them and the ambient manager.
        yield return StartCoroutine(mMdlMgr.CreateMdlList(this, mStageTblMgr));

        mRailMgr.CreateStage(mMdlMgr, mAmbMgr);
    }

    /// <summary>
    /// Loads, if needed, and builds one battle train, then calls CompCallBack with train_index.
    /// </summary>
    public void LoadBtlTrain(Define.eOrg org, int train_index, System.Action<int> CompCallBack)
    {
        StartCoroutine(_LoadBtlTrain(org, train_index, CompCallBack));
    }

    IEnumerator _LoadBtlTrain(Define.eOrg org, int train_index, System.Action<int> CompCallBack)
    {
        // まだロードしてなかったら
        if (mDataMgr.SearchBtlTrainOrg(org) == null)
        {
            // The template and models are loaded only the first time this train type is requested.
            // DataMgr keeps them afterwards.
            yield return StartCoroutine(CreateBtlTrain(org.ToString()));
        }

        yield return StartCoroutine(_CreateTrain(org, train_index));

        CompCallBack(train_index);
    }

    /// <summary>
    /// Rail build finished. It reports and relinks unconnected rails, hides the loading bar, and in
    /// play mode switches to battle mode and starts the train loading chain.
    /// </summary>
    void _StageCreateComp(bool flg)
    {
        if (!flg)
        {
            Debug.LogError("_StageCreateComp Err!!");
            return;
        }

        // レール接続情報をみて、未接続レールを報告
        List<Rail> list = mRailMgr.ChkNullRail(false, true);
        // ChkNullRail always returns a list; a non-empty one means unconnected rails were found,
        // and NullRailRec relinks them from the table's next rails. Creation still continues.
        if (list.Count > 0)
        {
            Debug.LogError("NullChk!!");
            mRailMgr.NullRailRec(list);
        }

        mLoadingBar.Hide();

        // ゲー厶中だったら→クロスチェック
        if (Application.isPlaying)
        {
            // Battle mode for messages, scene cameras back on, the night sky, and the stage's
            // flash objects registered, in that order.
            if (mMsgWnd != null)
            {
                mMsgWnd.SetBtlMode();
            }

            // toBtlScene turned the scene manager off while the stage was built; the stage is
            // ready, so its cameras come back on.
            mSceneMgr.gameObject.SetActive(true);

            // 2018.10.04 天気はゲーム中のイベント監視で使用しているイベントの有無が欲しいのだけれど
            // イベント数じゃない
            // 2018.12.02 天気を読み込むので継続
            CreateYakei();

            SearchFlashObject();
            // Only the TQ300 story starts loading trains here: train 0 is the H2000, and
            // LoadTrainComp continues the chain.
            if(cGameMgr.Instance.SelectStory == Define.eStory.eTQ300)
            {
                cGameMgr.Instance.LoadBtlTrain(Define.eOrg.H2000, 0, LoadTrainComp);
            }
        }
    }

    /// <summary>
    /// Runs after each train is built. It places the train on its start rail from the stage table
    /// and registers its flashes. In the TQ300 story it then loads the TQ300 as train 1, and after
    /// train 1 it finishes the setup and starts the first comic script.
    /// </summary>
    void LoadTrainComp(int train_index)
    {
        // The train array is refreshed from DataMgr so it includes the train just added.
        cGameMgr.Instance.ResetTrainOrg();
        TrainOrg org = cGameMgr.Instance.mComicMgr.Mgr.mDataMgr.GetBtlTrainOrg(train_index);
        // RailPos[train_index] gives the start rail (rail, no) and the position p on it. An
        // unknown rail logs and stops the chain.
        RailLine r_line = mRailMgr.GetRailLine(mStageTblMgr.RailPos[train_index].r.rail, mStageTblMgr.RailPos[train_index].r.no);
        if (r_line == null)
        {
            Debug.LogError("RailPos Err!!");
            return;
        }

        org.SetTopRail = r_line;
        org.SetRailPos = mStageTblMgr.RailPos[train_index].p;
        org.InitPos();
        cGameMgr.Instance.SearchTrainFlash(train_index);


        if (cGameMgr.Instance.SelectStory == Define.eStory.eTQ300)
        {
            if (train_index == 0)
            {
                cGameMgr.Instance.LoadBtlTrain(Define.eOrg.TQ300, 1, LoadTrainComp);
            }
            else if(train_index == 1)
            {
                // After both trains exist: setup, line work for the UI, the inside camera, then
                // the first script. In story mode all BGMs fade out over 0.5 s first.
                cGameMgr.Instance.CreateTrainOrg();
                TrainUI.mLineWork = mLineWork;
                cGameMgr.Instance.InCam();
                if (IsStoryMode())
                {
                    StopAllBGM(0.5f);
                    mComicMgr.ComicList[0].StartScript();
                }
                else
                {
                    mComicMgr.ComicList[0].StartScript();
                }
                mFade.HideLoading();
            }

        }
    }

    #region TestCreate
    /// <summary>
    /// Kept as an entry to CreateBtlSceneComp.
    /// </summary>
    IEnumerator CreateTestScene()
    {
        Debug.LogError("旧関数です");
        yield return StartCoroutine(CreateBtlSceneComp());
    }
    #endregion

    /// <summary>
    /// Instantiates every asset in the bundle as an inactive template registered in DataMgr under
    /// the asset's own name, without "(Clone)".
    /// </summary>
    private void LoadData(AssetBundleRequest req)
    {
        if (req == null || req.allAssets == null)
        {
            Debug.LogError("LoadData Null!!");
            return;
        }

        for (int i = 0; i < req.allAssets.Length; ++i)
        {
            GameObject obj = Instantiate(req.allAssets[i]) as GameObject;
            obj.name = req.allAssets[i].name;
            mDataMgr.AddData(obj);
            obj.SetActive(false);
        }
    }

    #region MenuTrain
    // 最初に列車ひとまとめはここに含まれてる
    public IEnumerator CreateMenuTrain(string train_name, SelectTrain parent)
    {
        // The train's own template bundle is loaded once. Its parts are then loaded and one menu
        // body is built under parent.
        if (!mDataMgr.IsLoad(train_name))
        {
            yield return StartCoroutine(Loader.LoadAsync("mdl/" + train_name, LoadData));
        }

        yield return StartCoroutine(LoadMenuTrainMdl(train_name));
        TrainOrg train_org = mDataMgr.GetLoadData(train_name).GetComponent<TrainOrg>();
        yield return StartCoroutine(_CreateMenuTrain(train_org, parent));
    }

    // メニュー列車ロードするようにしたやつ
    IEnumerator CreateBtlTrain(string train_name)
    {
        // Battle counterpart: it loads the template if needed, then instantiates the train org and
        // loads all of its parts.
        if (!mDataMgr.IsLoad(train_name))
        {
            yield return StartCoroutine(Loader.LoadAsync("mdl/" + train_name, LoadData));
        }
        yield return StartCoroutine(CreateTrailOrg(train_name));
    }


    /// <summary>
    /// Looks up the loaded template by name and loads only the parts the menu display needs.
    /// </summary>
    IEnumerator LoadMenuTrainMdl(string file_name)
    {
        TrainOrg t = mDataMgr.GetLoadData(file_name).GetComponent<TrainOrg>();
        yield return StartCoroutine(LoadMenuTrainMdl(t));
    }


    /// <summary>
    /// Instantiates a battle train org from the template, names it after the file, registers it
    /// with DataMgr, and loads all of its part bundles.
    /// </summary>
    IEnumerator CreateTrailOrg(string file_name)
    {
        GameObject train_org = mDataMgr.GetLoadData(file_name);
        TrainOrg t = Instantiate(train_org).GetComponent<TrainOrg>();
        t.name = file_name;
        t.gameObject.SetActive(true);

        mDataMgr.AddBtlTrainOrg(t);
        yield return StartCoroutine(LoadBtlTrainMdl(t));
    }


    /// <summary>
    /// Loads only the first body, body model, pantograph, track and track model listed, which is
    /// enough for the single-car menu display.
    /// </summary>
    IEnumerator LoadMenuTrainMdl(TrainOrg t)
    {
        int body_index = t.mBtlTrain.OrgInfo.BodyIndexList[0];
        if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.BodyList[body_index]))
        {
            yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.BodyList[body_index], LoadData));
        }
        int body_mdl_index = t.mBtlTrain.OrgInfo.BodyMdlIndexList[0];
        if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.BodyMdlList[body_mdl_index]))
        {
            yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.BodyMdlList[body_mdl_index], LoadData));
        }
        int panta_index = t.mBtlTrain.OrgInfo.PantaIndexList[0];

        if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.PantaList[panta_index]))
        {
            yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.PantaList[panta_index], LoadData));
        }

        int track_index = t.mBtlTrain.OrgInfo.TrackIndexList[0];
        if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.TrackName[track_index]))
        {
            yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.TrackName[track_index], LoadData));
        }

        int track_mdl_index = t.mBtlTrain.OrgInfo.TrackMdlIndexList[0];
        if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.TrackMdlName[track_mdl_index]))
        {
            yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.TrackMdlName[track_mdl_index], LoadData));
        }

    }

    /// <summary>
    /// Loads every part bundle the org references. Parts already in DataMgr are skipped.
    /// </summary>
    IEnumerator LoadBtlTrainMdl(TrainOrg t)
    {
        for (int i = 0; i < t.mBtlTrain.OrgInfo.BodyList.Length; ++i)
        {
            if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.BodyList[i]))
            {
                yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.BodyList[i], LoadData));
            }
        }
        for (int i = 0; i < t.mBtlTrain.OrgInfo.BodyMdlList.Length; ++i)
        {
            if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.BodyMdlList[i]))
            {
                yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.BodyMdlList[i], LoadData));
            }
        }
        for (int i = 0; i < t.mBtlTrain.OrgInfo.TrackName.Length; ++i)
        {
            if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.TrackName[i]))
            {
                yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.TrackName[i], LoadData));
            }
        }
        // IsNarrowTrack always returns true, so the low track models are the ones loaded.
        if (IsNarrowTrack())
        {
            for (int i = 0; i < t.mBtlTrain.OrgInfo.LowTrackMdlName.Length; ++i)
            {
                if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.LowTrackMdlName[i]))
                {
                    yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.LowTrackMdlName[i], LoadData));
                }
            }
        }
        else
        {
            for (int i = 0; i < t.mBtlTrain.OrgInfo.TrackMdlName.Length; ++i)
            {
                if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.TrackMdlName[i]))
                {
                    yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.TrackMdlName[i], LoadData));
                }
            }
        }

        for (int i = 0; i < t.mBtlTrain.OrgInfo.PantaList.Length; ++i)
        {
            if (!mDataMgr.IsLoad(t.mBtlTrain.OrgInfo.PantaList[i]))
            {
                yield return StartCoroutine(Loader.LoadAsync("mdl/" + t.mBtlTrain.OrgInfo.PantaList[i], LoadData));
            }
        }
    }

    /// <summary>
    /// Builds a single display car under parent: body, body model, pantograph, and TrackCnt track
    /// models, all from the first index entries. Work is split across frames at 16 ms.
    /// </summary>
    public IEnumerator _CreateMenuTrain(TrainOrg t, SelectTrain parent)
    {
        float time = Time.realtimeSinceStartup;

        int body_index = t.mBtlTrain.OrgInfo.BodyIndexList[0];
        GameObject body_obj = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.BodyList[body_index]);
        TrainBody body = Instantiate(body_obj).GetComponent<TrainBody>();
        // The body takes parent's position and rotation, and parent.Body is linked back to it.
        body.transform.parent = parent.transform;
        body.transform.localPosition = Vector3.zero;
        body.transform.localRotation = Quaternion.Euler(Vector3.zero);
        parent.Body = body;
        body.gameObject.SetActive(true);


        int body_mdl_index = t.mBtlTrain.OrgInfo.BodyMdlIndexList[0];
        GameObject mdl_obj = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.BodyMdlList[body_mdl_index]);

        TrainBodyData bodydata = Instantiate(mdl_obj).GetComponent<TrainBodyData>();
        // Each mesh texture entry is given this manager before the model is activated.
        for(int i = 0; i < bodydata.MeshTexList.Length; ++i)
        {
            bodydata.MeshTexList[i].Mgr = this;
        }

        bodydata.gameObject.SetActive(true);
        bodydata.transform.parent = body.MdlTree.transform;
        bodydata.transform.localPosition = Vector3.zero;
        bodydata.transform.localRotation = Quaternion.Euler(Vector3.zero);

        // 相関図
        body.mTrainBodyData = bodydata;
        // Body and model are linked both ways, and the model is switched to menu mode for this
        // org.
        bodydata.mBody = body;
        bodydata.SetMenuMode(t);

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }


        // パンタ
        int panta_index = t.mBtlTrain.OrgInfo.PantaIndexList[0];
        var panta_data = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.PantaList[panta_index]);

        PantaData panta = Instantiate(panta_data).GetComponent<PantaData>();
        panta.gameObject.SetActive(true);
        panta.transform.parent = body.PantaTree.transform;
        panta.transform.localPosition = Vector3.zero;
        panta.transform.localRotation = Quaternion.Euler(Vector3.zero);
        body.m_Panta = panta;

        // 台車フレームは数固定、足回りフレームはデータ数により可変
        // 先にここでロードするようにして、外部ロードで使い回してもいいんだけど
        // 面倒だからヤメ

        int track_cnt = t.mBtlTrain.OrgInfo.TrackCnt;

        // まず台車フレーム
        int track_index = t.mBtlTrain.OrgInfo.TrackIndexList[0];
        // The track template is used only for its TrackHight, which sets how far below the mounts
        // the track models sit.
        var _track_data = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.TrackName[track_index]).GetComponent<TrainTrack>();

        // ここで足回り作る
        for (int i = 0; i < track_cnt; ++i)
        {
            // The track models are taken in TrackMdlIndexList order.
            int track_mdl_index = t.mBtlTrain.OrgInfo.TrackMdlIndexList[i];

            GameObject track_mdl = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.TrackMdlName[track_mdl_index]);

            TrackMdlData trackdata = Instantiate(track_mdl).GetComponent<TrackMdlData>();
            trackdata.gameObject.SetActive(true);
            trackdata.Create();

            // The first track model goes on the front mount (FT) and every other one on the back
            // mount (BT).
            if (i == 0)
            {
                trackdata.transform.parent = body.FT.transform;
            }
            else
            {
                trackdata.transform.parent = body.BT.transform;
            }
            trackdata.transform.localPosition = new Vector3(0f, -_track_data.TrackHight, 0f);
            trackdata.transform.localRotation = Quaternion.Euler(Vector3.zero);

        }

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }
        // Layer switching is prepared on the TrainMdl layer once all parts are attached.
        body.CreateChangeLayerList(LayerMask.NameToLayer("TrainMdl"));

    }
    #endregion

    #region CreateBtlTrain
    /// <summary>
    /// Builds the battle train whose org template is already registered. An unknown org is logged
    /// and nothing is built.
    /// </summary>
    public IEnumerator _CreateTrain(Define.eOrg org, int train_index)
    {
        TrainOrg t = mDataMgr.SearchBtlTrainOrg(org);
        if (t == null)
        {
            Debug.LogError(org.ToString() + " Null!!");
            yield break;
        }

        yield return StartCoroutine(__CreateTrain(t, train_index));
    }

    /// <summary>
    /// Assembles a full battle train from the loaded templates: bodies, then body models,
    /// pantographs, track frames, track models, train init, drift tracks and pantograph wheels,
    /// then sound and layer setup. It marks IsCreateComp when done and yields every 16 ms.
    /// </summary>
    IEnumerator __CreateTrain(TrainOrg t, int train_index)
    {
        float create_start_time = Time.realtimeSinceStartup;
        float time = Time.realtimeSinceStartup;

        int index = 0;
        // The shared LengthChecker and TrackSpring templates are made sure to exist before any
        // train part is built.
        t.SetGameMgr(this);
        CreateLengthChecker();
        CreateTrackSpring();

        // 先にボディ作らないと
        t.BodyList = new TrainBody[t.mBtlTrain.OrgInfo.OrgCnt];

        // BodyList is sized by OrgCnt and filled from BodyIndexList. The later loops index it by
        // the same i, so the counts are expected to match.
        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }

        for (int i = 0; i < t.mBtlTrain.OrgInfo.BodyIndexList.Length; ++i)
        {
            index = t.mBtlTrain.OrgInfo.BodyIndexList[i];
            GameObject p = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.BodyList[index]);

            TrainBody body = Instantiate(p).GetComponent<TrainBody>();
            body.gameObject.SetActive(true);
            body.name = t.name + "_Body" + i;
            // Each body after the first is initialised with the body in front of it. The first
            // body gets null.
            if (i > 0)
            {
                body.InitTrainBody(t, i, t.BodyList[i - 1]);
            }
            else
            {
                body.InitTrainBody(t, i, null);
            }
            InitTransform(t.transform, body.transform);

            t.BodyList[i] = body;
        }

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }

        // いってきまーす
        for (int i = 0; i < t.mBtlTrain.OrgInfo.BodyMdlIndexList.Length; ++i)
        {
            // Model i goes onto body i and is linked both ways.
            index = t.mBtlTrain.OrgInfo.BodyMdlIndexList[i];
            GameObject p = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.BodyMdlList[index]);

            TrainBodyData body = Instantiate(p).GetComponent<TrainBodyData>();
            for (int j = 0; j < body.MeshTexList.Length; ++j)
            {
                body.MeshTexList[j].Mgr = this;
            }

            body.gameObject.SetActive(true);
            InitTransform(t.BodyList[i].MdlTree.transform, body.transform);

            // 相関図
            t.BodyList[i].mTrainBodyData = body;
            body.mBody = t.BodyList[i];
        }

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }

        // Pantograph i is attached to body i's PantaTree.
        for (int i = 0; i < t.mBtlTrain.OrgInfo.PantaIndexList.Length; ++i)
        {
            index = t.mBtlTrain.OrgInfo.PantaIndexList[i];
            GameObject p = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.PantaList[index]);

            PantaData body = Instantiate(p).GetComponent<PantaData>();
            body.gameObject.SetActive(true);
            InitTransform(t.BodyList[i].PantaTree.transform, body.transform);

            //パンタ作って入れる
            t.BodyList[i].m_Panta = body;
        }

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }

        // Track frames are spread over the bodies: index i goes to body i / TrackCnt, slot i %
        // TrackCnt. With TrackCnt 2, i = 3 is body 1, slot 1.
        int track_cnt = t.mBtlTrain.OrgInfo.TrackCnt;
        for (int i = 0; i < t.mBtlTrain.OrgInfo.TrackIndexList.Length; ++i)
        {
            index = t.mBtlTrain.OrgInfo.TrackIndexList[i];
            GameObject p = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.TrackName[index]);

            TrainTrack track = Instantiate(p).GetComponent<TrainTrack>();
            // Rail width is 1.8 on narrow track and 2.3 otherwise. Since IsNarrowTrack returns
            // true, 1.8 is used.
            if (IsNarrowTrack())
            {
                track.SetRailW(1.8f);
            }
            else
            {
                track.SetRailW(2.3f);
            }

            track.name = track.name + i.ToString();
            track.gameObject.SetActive(true);

            // 台車フレーム属性を親に張り付け
            track.transform.parent = t.BodyList[i / track_cnt].transform;
            t.BodyList[i / track_cnt].m_Track[i % track_cnt] = track;
            track.ParentBody = t.BodyList[i / track_cnt];
            // Slot 0 supplies the body's front drift points and any other slot supplies the rear
            // ones.
            if (i % track_cnt == 0)
            {
                track.ParentBody.DriftFR = track.DriftFR;
                track.ParentBody.DriftFL = track.DriftFL;
            }
            else
            {
                track.ParentBody.DriftBR = track.DriftBR;
                track.ParentBody.DriftBL = track.DriftBL;
            }
        }

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }

        // ここから下は普通過ぎるか
        string track_name = string.Empty;
        // Track models use the same body and slot mapping as the frames and are attached to each
        // frame's MdlTree.
        for (int i = 0; i < t.mBtlTrain.OrgInfo.TrackMdlIndexList.Length; ++i)
        {
            index = t.mBtlTrain.OrgInfo.TrackMdlIndexList[i];

            if (IsNarrowTrack())
            {
                track_name = t.mBtlTrain.OrgInfo.LowTrackMdlName[index];
            }
            else
            {
                track_name = t.mBtlTrain.OrgInfo.TrackMdlName[index];
            }
            GameObject p = mDataMgr.GetLoadData(track_name);

            TrackMdlData track = Instantiate(p).GetComponent<TrackMdlData>();
            track.gameObject.SetActive(true);
            track.Create();
            InitTransform(t.BodyList[i / track_cnt].m_Track[i % track_cnt].MdlTree.transform, track.transform);

            // 台車フレームにのめり込む
            t.BodyList[i / track_cnt].m_Track[i % track_cnt].mTrackMdlData = track;
        }

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }
        //並べて遊ぶ

        t.Init(this, train_index, true);
        // Only train 0, the player's train, shares the train UI's sound object.
        if (train_index == 0)
        {
            t.mTrainSound = TrainUI.mTrainSound;
        }
        //パンタ用
        t.BodyList[0].CreateCamTarget();

        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }
        //足回りドリフト用

        for (int i = 0; i < t.BodyList.Length; ++i)
        {
            // Each body gets one extra drift track made from the first track template, flagged as
            // a drift track.
            GameObject p = mDataMgr.GetLoadData(t.mBtlTrain.OrgInfo.TrackName[0]);

            TrainTrack track = Instantiate(p).GetComponent<TrainTrack>();

            if (IsNarrowTrack())
            {
                track.SetRailW(1.8f);
            }
            else
            {
                track.SetRailW(2.3f);
            }

            track.name = "DriftTrack" + i;
            InitTransform(t.BodyList[i].transform, track.transform);
            track.IsDriftTrack = true;
            t.BodyList[i].DriftTrack = track;

            // 前後台車フレーム
            t.BodyList[i].m_Track[0].BackTrack = t.BodyList[i].m_Track[1];
            // The code expects at least two track slots per body, slot 0 in front and slot 1
            // behind, and links them both ways.
            t.BodyList[i].m_Track[1].ParentTrack = t.BodyList[i].m_Track[0];

            // フレーム位置を入れる
            t.BodyList[i].m_Track[0].TrackIndex = 0;
            t.BodyList[i].m_Track[1].TrackIndex = 1;

            // 台車フレーム編集
            t.BodyList[i].InitTrackParam();

            //パンタ入れて
            t.BodyList[i].m_Panta.CreatePanta();
            // どの台車軸 使うかリストにしとく
            for (int j = 0; j < t.BodyList[i].m_Panta.mPanta.Length; ++j)
            {
                // Each pantograph checks two wheels of the track chosen by its TrackIndex: that
                // track's front wheel and the wheel before it.
                int track_index = t.BodyList[i].m_Panta.TrackIndex[j];
                List<TrainWheel> list = new List<TrainWheel>();
                list.Add(t.BodyList[i].m_Track[track_index].FrontWheel);
                list.Add(t.BodyList[i].m_Track[track_index].FrontWheel.PrevWheel);
                t.BodyList[i].m_Panta.mPanta[j].ChkWheel = list.ToArray();
            }
        }

        //主に音管理

        t.LoadAssetBundle();

        // Once every body is complete, each body builds its TrainMdl layer list and runs its
        // completion step. IsCreateComp then marks the whole train as ready.
        for (int i = 0; i < t.BodyList.Length; ++i)
        {
            t.BodyList[i].CreateChangeLayerList(LayerMask.NameToLayer("TrainMdl"));
            t.BodyList[i].TrainOrgCreateComp();
        }
        t.IsCreateComp = true;
        Debug.Log("TrainCreate:" + (Time.realtimeSinceStartup - create_start_time).ToString("F3"));
    }
    #endregion

    #endregion

    /// <summary>
    /// Sets or clears the station-priority bit.
    /// </summary>
    public void SetStationPri(bool flg) { SetMgrFlg((ulong)eMgrFlg.eStationPri, flg); }
    /// <summary>
    /// Stopping 3D hides the main camera and the line work and enables this manager's listener, and
    /// restarting reverses all three.
    /// </summary>
    public void Stop3D(bool flg)
    {
        SetMgrFlg((ulong)eMgrFlg.eStop3D, flg);
        mMainCamera.gameObject.SetActive(!flg);
        mLineWork.gameObject.SetActive(!flg);
        mListener.enabled = flg;
    }

    /// <summary>
    /// Sets or clears train flags on one train. An out-of-range index is logged by GetTrainOrg and
    /// ignored here.
    /// </summary>
    public void SetTrainFlg(int train_no, ulong train_flg, bool flg)
    {
        TrainOrg t = GetTrainOrg(train_no);
        if (t != null)
        {
            t.mBtlTrain.SetFlg(train_flg, flg);
        }
        else
        {
            Debug.Log("SetTrainFlg org Null!!");
        }
    }

    // 列車を任意の線路に移動
    public void ToRail(int train_no, int rail, int rail_no, float p)
    {
        // Moves a train to position p on the given rail line and re-initialises its position. A
        // missing train, rail manager or rail line is logged and nothing moves.
        TrainOrg t = GetTrainOrg(train_no);
        if (t != null && mRailMgr != null)
        {
            RailLine r = mRailMgr.GetRailLine(rail, rail_no);

            if (r != null)
            {
                t.SetTopRail = r;
                t.SetRailPos = p;
                t.InitPos();
            }
            else
            {
                Debug.LogError("RailLine!!");
            }
        }
        else
        {
            Debug.Log("ToRail " + rail + "/" + rail_no + " org Null!!");
            Debug.LogError("ToRail!!");
        }
    }

    /// <summary>
    /// Returns the train at train_no, or null with an error log when there is no train array or the
    /// index is outside 0..Length-1.
    /// </summary>
    public TrainOrg GetTrainOrg(int train_no)
    {
        if (mTrainOrg == null || train_no < 0 || train_no >= mTrainOrg.Length)
        {
            Debug.LogError("GetTrainOrg!! " + train_no + "/" + (mTrainOrg == null ? 0 : mTrainOrg.Length));
            return null;
        }
        return mTrainOrg[train_no];
    }

    /// <summary>
    /// トンネル内 or 外
    /// </summary>
    public void CreateYakei()
    {
        // The old sky object is destroyed before a new one is created under this manager and
        // stored as the main camera's sky object.
        DestroyYakei();
        mMainCamera.SkyObject = CreateObject("Prefab/TQ_Yakei", transform);

        mYakei = mMainCamera.SkyObject.GetComponent<YakeiDoom>();

        // The city position comes from the first rain event with event_type 100 and rail_no below
        // 0. If there is none, null is passed.
        event_data data = null;
        for(int i = 0; i < mComicMgr.RainList.Count; ++i)
        {
            if(mComicMgr.RainList[i].event_type == 100 && mComicMgr.RainList[i].rail_no < 0)
            {
                data = mComicMgr.RainList[i];
                break;
            }
        }

        mYakei.SetCityPos(data);
    }

    /// <summary>
    /// Destroys the sky object immediately, so a new one can be created in the same frame.
    /// </summary>
    public void DestroyYakei()
    {
        if (mMainCamera.SkyObject != null)
        {
            DestroyImmediate(mMainCamera.SkyObject);
        }
    }

    /// <summary>
    /// Always true here, so callers always take the narrow-track branch.
    /// </summary>
    public bool IsNarrowTrack()
    {
        return true;
    }

    /// <summary>
    /// Reads a text asset's contents through the string overload.
    /// </summary>
    public string[] ReadTblLine(TextAsset t)
    {
        return ReadTblLine(t.text);
    }
    /// <summary>
    /// Splits text into lines on \r or \n, dropping lines of one character or fewer and lines that
    /// begin with "//".
    /// </summary>
    public string[] ReadTblLine(string t)
    {
        string[] newline = { "\r", "\n" };
        string[] lines = t.Split(newline, RemoveStringEmpty);

        List<string> list = new List<string>();

        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].Length <= 1)
            {
                continue;
            }
            if (lines[i].StartsWith("//"))
            {
                continue;
            }
            list.Add(lines[i]);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Returns null for null input. Otherwise it flattens all kept lines into one array of
    /// tab-separated fields, using the same skipping rules as ReadTblLine.
    /// </summary>
    public string[] ReadTbl(string t)
    {
        if (t == null)
        {
            return null;
        }

        // Split on '\n' only. A trailing \r stays on each line until the field split below removes
        // it.
        string[] lines = t.Split('\n');
        List<string> list = new List<string>();

        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].Length <= 1)
            {
                continue;
            }
            if (lines[i].StartsWith("//"))
            {
                continue;
            }

            string[] tab = { "\r", "\t" };
            string[] fields = lines[i].Split(tab, RemoveStringEmpty);
            list.AddRange(fields);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Quits the application after t seconds.
    /// </summary>
    public void AppEnd(float t)
    {
        StartCoroutine(_AppEnd(t));
    }

    IEnumerator _AppEnd(float t)
    {
        // WaitForSeconds runs on scaled time, so a game speed set through ChangeSpeed also
        // stretches this delay.
        yield return new WaitForSeconds(t);
        Application.Quit();
    }

    /// <summary>
    /// Tears down the battle and returns to the menu: it clears flags, removes the UI, rails, stage
    /// table, sky, pause UI and trains, then loads the menu scene.
    /// </summary>
    public void toMenu()
    {
        MgrFlg.Init();
        if (StName != null)
        {
            // Destroy takes effect at the end of the frame. The fields still point at these
            // objects until they are replaced.
            Destroy(StName.gameObject);
        }
        if (TrainUI != null)
        {
            Destroy(TrainUI.gameObject);
        }
        if (mRailMgr != null)
        {
            mRailMgr.Remove();
        }
        if (mStageTblMgr != null)
        {
            mStageTblMgr.Remove();
        }
        DestroyYakei();

        if (mPauseUI != null)
        {
            Destroy(mPauseUI.gameObject);
        }

        if (mTrainOrg != null)
        {
            for (int i = 0; i < mTrainOrg.Length; ++i)
            {
                Destroy(mTrainOrg[i].gameObject);
            }
            mTrainOrg = null;
        }
        // DataMgr's list holds the same trains; it is emptied too, so the next battle loads its
        // trains again instead of finding the destroyed ones.
        mDataMgr.ClearBtlTrainOrg();

        // The message window must already exist, which _Awake ensures before it calls this.
        mMsgWnd.SetMenuMode();
        StartCoroutine(_tomenu());
    }

    IEnumerator _tomenu()
    {
        mLoadingBar.Set(0.9f, 0.1f);
        yield return null;
        // The menu prefab loads while the bar shows 0.9, and CreateMenuComp links the new menu to
        // this manager.
        yield return StartCoroutine(CreateObjectAsync("Prefab/MenuScene", CreateMenuComp));
    }

    void CreateMenuComp(GameObject obj)
    {
        mMenuSceneMgr = obj.GetComponent<MenuSceneMgr>();
        mMenuSceneMgr.SetGameMgr(this);
    }

    /// <summary>
    /// Starts a story battle: it records the story and its BGM list, detaches the main camera,
    /// removes the menu, and builds the battle scene over several frames.
    /// </summary>
    public void toStory(Define.eStory select_story)
    {
        SetStory(select_story);
        // The camera is re-parented before the menu object is destroyed, so it survives that
        // destruction.
        mSceneMgr.mMainCamera.transform.parent = mSceneMgr.transform;

        if (mMenuSceneMgr != null)
        {
            Destroy(mMenuSceneMgr.gameObject);
        }

        StartCoroutine(toBtlScene());
    }

    /// <summary>
    /// Passes rail-load progress to the loading bar. It does nothing until a rail manager exists.
    /// </summary>
    public void AddLoadProgress()
    {
        if (mRailMgr == null)
        {
            return;
        }
        mRailMgr.SetGameMgr(this);
        mRailMgr.LoadProgress = ProgressProc;
    }

    /// <summary>
    /// Battle setup spread over frames: station names, FVT, train UI, then the rail, ambient and
    /// model managers, pause UI, message mode, stage manager, and finally CreateBtlScene.
    /// </summary>
    IEnumerator toBtlScene()
    {
        yield return null;

        // ここが一番エロい気がする

        CreateStationNameMgr();
        yield return null;

        // 客席前展用前展しすてむ
        if (FVTMgr == null)
        {
            // Unlike in _Awake, this FVT manager is left unparented.
            GameObject obj = CreateObject("Prefab/FVT_Mgr");
            if (obj != null)
            {
                FVTMgr = obj.GetComponent<FVT_Mgr>();
            }
        }
        yield return null;
        if (FVTMgr != null)
        {
            FVTMgr.Create(this);
        }
        yield return null;


        // スピード表記
        CreateTrainUI();
        yield return null;

        if (TrainUI != null)
        {
            TrainUI.SetGameMgr(this);
            TrainUI.mLineWork = mLineWork;
            TrainUI.Create();
        }
        yield return null;

        if(mRailMgr == null)
        {
            GameObject obj = CreateObject("Prefab/RailMgr");
            if(obj != null)
            {
                mRailMgr = obj.GetComponent<RailMgr>();
            }
        }

        AddLoadProgress();

        if(mAmbMgr == null)
        {
            mAmbMgr = mRailMgr.GetComponent<AmbMgr>();
        }
        if(mAmbMgr != null)
        {
            mAmbMgr.SetGameMgr(this);
        }

        if(mMdlMgr == null)
        {
            mMdlMgr = mRailMgr.GetComponent<MdlMgr>();
        }
        yield return null;

        // The pause UI is created once per battle; toMenu destroys it.
        if (mPauseUI == null)
        {
            mPauseUI = CreateObject("Prefab/GamePause").GetComponent<PauseUI>();
            mPauseUI.SetGameMgr(this);
        }

        mMsgWnd.SetBtlMode();

        yield return null;

        // データテーブル使った参照を開始できるように初期化
        CreateStageMgr();

        // The listener is on while the scene manager, which holds the cameras, is inactive during
        // the build. _StageCreateComp turns the scene manager back on.
        mListener.enabled = true;

        mSceneMgr.gameObject.SetActive(false);

        yield return null;
        CreateBtlScene();
    }

    /// <summary>
    /// Finishing sequence: fades out BGM channel 0 over 0.5 s and waits that long, turns the
    /// listener off and the scene cameras on, then fades in and hides both loading displays.
    /// </summary>
    IEnumerator CreateBtlSceneComp()
    {
        yield return null;

        SoundMgr.StopBGM(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        mListener.enabled = false;

        mSceneMgr.gameObject.SetActive(true);
        FadeIn(1f);
        mFade.HideLoading();
        mLoadingBar.Hide();

        yield break;
    }

    /// <summary>
    /// The main camera's last render texture, the one SceneTex shows.
    /// </summary>
    public RenderTexture GetSceneTex()
    {
        return mMainCamera.m_LastTex;
    }


    void ProgressProc(string s, int now, int all)
    {
        // Progress callback from the rail manager. Step now of all fills the bar to now/all, for
        // example 3 of 12 gives 0.25.
        mLoadingBar.Set((float)now / all, 0.1f);
    }

    /// <summary>
    /// スピードメーターと台車のスピードを倍速させない 車の例だと60FPSが基準 60FPS運用時にUIと台車の速さが似るように
    /// </summary>
    public float DSpeed(float speed)
    {
        // DSpeed and ToKm are inverses: DSpeed divides by Define.FRAME_RATE and scales by 1.11,
        // and ToKm undoes both, so ToKm(DSpeed(x)) gives x back.
        return speed / Define.FRAME_RATE * 1.11f;
    }

    public float ToKm(float speed)
    {
        return speed * Define.FRAME_RATE / 1.11f;
    }

    /// <summary>
    /// Parents child to parent and resets its local scale, position and rotation to identity.
    /// </summary>
    public void InitTransform(Transform parent, Transform child)
    {
        child.parent = parent;
        child.localScale = Vector3.one;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Wraps each Euler component once by 360: 270 becomes -90 and -200 becomes 160. Only inputs
    /// within -540..540 are sure to land in -180..180, since each axis is wrapped at most once.
    /// </summary>
    public Vector3 NormAngle(Vector3 r)
    {
        if (r.x < -180f)
        {
            r.x += 360f;
        }
        else if (r.x > 180f)
        {
            r.x -= 360f;
        }

        if (r.y < -180f)
        {
            r.y += 360f;
        }
        else if (r.y > 180f)
        {
            r.y -= 360f;
        }

        if (r.z < -180f)
        {
            r.z += 360f;
        }
        else if (r.z > 180f)
        {
            r.z -= 360f;
        }

        return r;
    }
}
