/*
 * Lets the player rebind six keys (LDrift, RDrift, SpeedUp, Breake, EBreake, StartKey) of the
 * entry GetPad in Mgr.mKeyData, and animates its two windows with scale and fade tweens. Init
 * points the canvas at the UI camera, selects entry 0 and refreshes the labels. OpenWnd shows the
 * main window with a pop-in scale; OK plays the reverse, after which the object hides and the
 * callback given to OpenWnd runs. A bind button stores a slot number 1–6 in GetKey and opens the
 * input window; while GetKey is positive, Update polls Mgr.mControll.ChkInput, and the first
 * non-mouse key is stored, the labels refresh and the input window shrinks.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KeyConfigUI : ClassBase
{
    //メインウィンド
    public Canvas mCanvas;
    public UIButton OKBtn;
    /// <summary>
    /// The six bind buttons each start capture for one binding, and the six Text fields show the
    /// current keys, both in the order LDrift, RDrift, SpeedUp, Breake, EBreake, StartKey.
    /// </summary>
    public UIButton LDriftBtn;
    public UIButton RDriftBtn;
    public UIButton SpeedBtn;
    public UIButton BrakeBtn;
    public UIButton EBrakeBtn;
    public UIButton SkipBtn;
    public Text LDriftText;
    public Text RDriftText;
    public Text SpeedText;
    public Text BrakeText;
    public Text EBrakeText;
    public Text SkipText;
    /// <summary>
    /// Scaled root of the main window; UpdateScale writes its localScale.
    /// </summary>
    public Transform Tree;

    //キーコンフィグウィンド
    public GameObject InputTree;
    /// <summary>
    /// While a key is awaited, InputInfo is scaled by InputScale and BlockImg is tinted by
    /// BlockImageAlpha.
    /// </summary>
    public Transform InputInfo;
    public Image BlockImg;
    public UIButton CloseBtn;

    //キーコンフィグウィンド用
    private int GetKey = -1;

    //演出
    private cInter BlockImageAlpha = new cInter();
    /// <summary>
    /// Two-step tweens; the open and close methods overwrite both steps and restart them, so one
    /// list serves both directions.
    /// </summary>
    private cListInter Scale = new cListInter();
    private cListInter InputScale = new cListInter();
    private Vector3 _scale = Vector3.one;
    private Vector3 _input_scale = Vector3.one;
    /// <summary>
    /// Index into Mgr.mKeyData of the entry being edited; Init sets it to 0.
    /// </summary>
    private int GetPad;
    private KeyCode get_keycode;
    private Action CloseCallBack;

    private void Awake()
    {
        //演出登録
        Scale.Create(2);
        Scale.Set(0, cInter.eInter.eAdd, 0.0f, 1.2f, 0.3f);
        Scale.Set(1, cInter.eInter.eSub, 1.2f, 1.0f, 0.2f);
        Scale.SetEnd();

        //演出登録
        InputScale.Create(2);
        InputScale.Set(0, cInter.eInter.eAdd, 0.0f, 1.2f, 0.3f);
        InputScale.Set(1, cInter.eInter.eSub, 1.2f, 1.0f, 0.2f);
        InputScale.SetEnd();

        //オブジェクト設定
        InputTree.SetActive(false);

        //UIイベント登録
        EventDelegate.Add(OKBtn.onClick, OnCLickOK);
        // CloseBtn only starts the shrink; GetKey keeps its slot value, so GetKeyMode keeps
        // polling until UpdateInputScale sets it to -1.
        EventDelegate.Add(CloseBtn.onClick, OnCLickInputClose);

        EventDelegate.Add(LDriftBtn.onClick, OnLDriftBtn);
        EventDelegate.Add(RDriftBtn.onClick, OnRDriftBtn);
        EventDelegate.Add(SpeedBtn.onClick, OnSpeedBtn);
        EventDelegate.Add(BrakeBtn.onClick, OnBrakeBtn);
        EventDelegate.Add(EBrakeBtn.onClick, OnEBrakeBtn);
        EventDelegate.Add(SkipBtn.onClick, OnSkipBtn);

        UpdateScale();
    }

    //ウィンドウ初期化
    public void Init()
    {
        mCanvas.worldCamera = cGameMgr.Instance.UICamera;
        GetPad = 0;
        // -1 means no capture is pending, so Update does not poll input.
        GetKey = -1;
        UpdateText();
    }

    //UI更新
    private void UpdateText()
    {
        // With an empty or shorter mKeyData this logs and returns instead of throwing.
        if(GetPad < 0 || GetPad >= Mgr.mKeyData.Length)
        {
            Debug.LogError("UpdateText Err!!");
            return;
        }

        //UIのキー設定を更新
        var mk = Mgr.mKeyData[GetPad];
        LDriftText.text = mk.LDrift.ToString();
        RDriftText.text = mk.RDrift.ToString();
        SpeedText.text = mk.SpeedUp.ToString();
        BrakeText.text = mk.Breake.ToString();
        EBrakeText.text = mk.EBreake.ToString();
        SkipText.text = mk.StartKey.ToString();
    }

    private void Update()
    {
        //演出処理

        //表示演出
        if (!Scale.IsEnd())
        {
            // Each tween advances by MgrUpdate only while it is running; the three run
            // independently.
            Scale.UpDate(cGameMgr.Instance.MgrUpdate);
            UpdateScale();
        }

        //背景ブラック演出
        if (!BlockImageAlpha.IsStop())
        {
            BlockImageAlpha.UpDate(cGameMgr.Instance.MgrUpdate);
            UpdateInputBlockColor();
        }

        //表示演出
        if (!InputScale.IsEnd())
        {
            InputScale.UpDate(cGameMgr.Instance.MgrUpdate);
            UpdateInputScale();
        }

        //キー入力があった時の処理
        if (GetKey > 0)
        {
            // Polls only for slots 1–6; -1 (idle) and 0 (key just stored) skip it.
            GetKeyMode();
        }
    }

    //キー入力待ち
    private void GetKeyMode()
    {
        //キー入力検出
        get_keycode = Mgr.mControll.ChkInput();

        //マウス入力時は無効
        if (get_keycode >= KeyCode.Mouse0 && get_keycode <= KeyCode.Mouse6 )
        {
            // Mouse buttons are never stored as bindings; waiting continues next frame.
            return;
        }

        //入力の意思があるときは決定
        if(get_keycode != KeyCode.None)
        {
            SetKey();
        }
    }

    //キー設定
    private void SetKey()
    {
        if (GetPad < 0 || GetPad >= Mgr.mKeyData.Length)
        {
            Debug.LogError("UpdateText Err!!");
            // Ends polling even though nothing was written.
            GetKey = 0;
            return;
        }

        //入力したキー設定を更新
        var mk = Mgr.mKeyData[GetPad];
        // Slots: 1 LDrift, 2 RDrift, 3 SpeedUp, 4 Breake, 5 EBreake, 6 StartKey; any other value
        // writes nothing.
        switch (GetKey)
        {
            case 1:
                mk.LDrift = get_keycode;
                break;
            case 2:
                mk.RDrift = get_keycode;
                break;
            case 3:
                mk.SpeedUp = get_keycode;
                break;
            case 4:
                mk.Breake = get_keycode;
                break;
            case 5:
                mk.EBreake = get_keycode;
                break;
            case 6:
                mk.StartKey = get_keycode;
                break;
        }

        //処理終了
        GetKey = 0;

        //UIを再更新
        UpdateText();

        //入力ウィンドウを閉じる
        OnCLickInputClose();
    }

    //ウィンドウ表示
    public void OpenWnd(Action _close)
    {
        // Ignored while a scale tween runs, so a call during the closing animation neither reopens
        // the window nor replaces CloseCallBack.
        if (!Scale.IsEnd())
            return;

        CloseCallBack = _close;
        gameObject.SetActive(true);

        // Both steps are rewritten because CloseWnd leaves the closing sequence in the list;
        // opening goes 0.0 to 1.2, then settles at 1.0.
        Scale.Set(0, cInter.eInter.eAdd, 0.0f, 1.2f, 0.3f);
        Scale.Set(1, cInter.eInter.eSub, 1.2f, 1.0f, 0.2f);
        Scale.ReStart();
        UpdateScale();
    }

    //ウィンドウ非表示
    private void CloseWnd()
    {
        if (!Scale.IsEnd())
            return;

        // Reverse motion ending at 0.0, which UpdateScale treats as closed.
        Scale.Set(0, cInter.eInter.eSub, 1.0f, 1.2f, 0.2f);
        Scale.Set(1, cInter.eInter.eAdd, 1.2f, 0.0f, 0.3f);
        Scale.ReStart();
        UpdateScale();
    }

    //キー設定待機ウィンドウ表示
    private void OpenInput()
    {
        // Deactivated again only by UpdateInputScale once the shrink reaches 0.
        InputTree.SetActive(true);
        InputScale.Set(0, cInter.eInter.eAdd, 0.0f, 1.2f, 0.3f);
        InputScale.Set(1, cInter.eInter.eSub, 1.2f, 1.0f, 0.2f);
        InputScale.ReStart();

        // Fades in a black backdrop whose alpha is the tween value.
        BlockImageAlpha.Set(cInter.eInter.eFlat, 0.0f, 0.25f, 0.5f);
        UpdateInputBlockColor();
        UpdateInputScale();
    }

    //キー設定待機ウィンドウ非表示
    private void CloseInputWnd()
    {
        InputScale.Set(0, cInter.eInter.eSub, 1.0f, 1.2f, 0.2f);
        InputScale.Set(1, cInter.eInter.eAdd, 1.2f, 0.0f, 0.3f);
        InputScale.ReStart();

        BlockImageAlpha.Set(cInter.eInter.eFlat, 0.0f, 0.5f);
        UpdateInputBlockColor();
        UpdateInputScale();
    }

    //ウィンドウスケーリング
    private void UpdateScale()
    {
        // Divided by the canvas's x scale; e.g. a canvas scale of 0.5 and a tween value of 1.2
        // give a local scale of 2.4.
        _scale.x = (Scale.Get() / mCanvas.transform.localScale.x);
        _scale.y = _scale.x;
        Tree.localScale = _scale;

        //演出の結果がアクティブにする値と同じ場合は処理終了
        if (Scale.IsEnd())
        {
            // Exactly 0 only after the closing sequence, so a finished open at 1.0 leaves the
            // window shown.
            if (Scale.Get() == 0.0f)
            {
                gameObject.SetActive(false);
                // Runs after deactivation; with a null callback only the hide happens.
                if (CloseCallBack != null)
                    CloseCallBack();
            }
        }
    }

    //背景ブラック演出
    private void UpdateInputBlockColor()
    {
        // Without BlockImg the fade tween still runs but nothing is tinted.
        if (BlockImg != null)
            BlockImg.color = new Color(0.0f, 0.0f, 0.0f, BlockImageAlpha.Get());
    }

    //ウィンドウスケーリング
    private void UpdateInputScale()
    {
        _input_scale.x = InputScale.Get();
        _input_scale.y = _input_scale.x;
        InputInfo.localScale = _input_scale;

        //演出の結果がアクティブにする値と同じ場合は処理終了
        if (InputScale.IsEnd())
        {
            // A shrink finished at 0 ends the capture: GetKey returns to -1 and the input tree
            // hides.
            if (InputScale.Get() == 0.0f)
            {
                //入力待機終了
                GetKey = -1;
                InputTree.SetActive(false);
            }
        }
    }

    //ボタンが押されたとき
    private void OnLDriftBtn()
    {
        //入力待機に入っているときはスルー
        if (GetKey > 0)
            return;

        //入力待機時処理へ
        GetKey = 1;
        // The guard above blocks a second capture while a slot is pending; at 0 or -1 a new
        // capture may start and restarts the input window.
        OpenInput();
    }

    //ボタンが押されたとき
    private void OnRDriftBtn()
    {
        //入力待機に入っているときはスルー
        if (GetKey > 0)
            return;

        //入力待機時処理へ
        GetKey = 2;
        OpenInput();
    }

    //ボタンが押されたとき
    private void OnSpeedBtn()
    {
        //入力待機に入っているときはスルー
        if (GetKey > 0)
            return;

        //入力待機時処理へ
        GetKey = 3;
        OpenInput();
    }

    //ボタンが押されたとき
    private void OnBrakeBtn()
    {
        //入力待機に入っているときはスルー
        if (GetKey > 0)
            return;

        //入力待機時処理へ
        GetKey = 4;
        OpenInput();
    }

    //ボタンが押されたとき
    private void OnEBrakeBtn()
    {
        //入力待機に入っているときはスルー
        if (GetKey > 0)
            return;

        //入力待機時処理へ
        GetKey = 5;
        OpenInput();
    }

    //ボタンが押されたとき
    private void OnSkipBtn()
    {
        //入力待機に入っているときはスルー
        if (GetKey > 0)
            return;

        //入力待機時処理へ
        GetKey = 6;
        OpenInput();
    }

    //ボタンが押されたとき
    private void OnCLickOK()
    {
        //ウィンドウ閉じる
        CloseWnd();
    }

    //ボタンが押されたとき
    private void OnCLickInputClose()
    {
        //入力待機ウィンドウを閉じる
        CloseInputWnd();
    }
}
