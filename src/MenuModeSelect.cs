/*
 * Runs the mode-select ring: CreateIcon builds one icon per mode, plus an LED box for the first
 * five, under the Rot pivot, and the player turns the ring one step at a time. Update waits for
 * Mgr.IsInit, shows the current slot's message once, and while mMode is eStory reads left/right
 * and confirm/back through ModeSelProc; ChkPad makes a held direction count once. A move shifts
 * ModeSelCur, skipping slots 1 and 2, and tweens Rot's y rotation by one angle step. OnEnter hands
 * the slot to mMenuMgr.SelectMode and, except for slot 3, sets mMode so input stops; PrevMode
 * turns it back on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MenuModeSelect : ClassBase
{
    //メニューモード
    public enum _MenuMode
    {
        eStory,
        eBtl,
        eFreeRun,
        eMusium,
        eOption,
        eEnd,
    }

    //外部参照
    public MenuSceneMgr mMenuMgr;
    public int CreateModeCnt;
    public GameObject Rot;

    //内部処理
    private float to, angle;
    /// <summary>
    /// ChkPad is cleared after each move and set again in Update only when every checked axis and
    /// key reads 0, so holding a direction moves one step.
    /// </summary>
    private bool IsInit, ChkPad = true;

    //プロパティ
    public int mMode = -1;
    public int ModeSelCur;
    public List<ModeSelIcon> SelIconList = new List<ModeSelIcon>();
    /// <summary>
    /// Only slots 0–4 get a box (i &lt; 5 in CreateIcon).
    /// </summary>
    public List<MenuLEDBox> MenuLEDBoxList = new List<MenuLEDBox>();

    //演出
    private cInter ModeRotY = new cInter();

    //アイテム生成静的
    private ModeSelIcon _modesel_icon_book;
    private ModeSelIcon _modesel_icon;
    private MenuLEDBox _box;

    private void Awake()
    {
        ModeRotY.Set(0.0f);
        MaterialMgr.Instance.AddAssetBundle("book");
        MaterialMgr.Instance.AddAssetBundle("menu_ui");
    }

    private void Update()
    {
        if (Mgr == null || !Mgr.IsInit)
            return;

        if (!IsInit)
        {
            IsInit = true;
            // Shows the starting slot's message once, on the first initialised frame.
            SetMsg();
        }

        if (mMode == (int)_MenuMode.eStory)
        {
            ModeSelProc();
        }

        if (!ModeRotY.IsStop())
        {
            ModeRotY.UpDate(cGameMgr.Instance.MgrUpdate);
            Rot.transform.localRotation = Quaternion.Euler(0.0f, ModeRotY.Get(), 0.0f);
        }

        if (!ChkPad)
        {
            // Only pad 0 and the keyboard are checked; any nonzero value keeps directional input
            // locked.
            if (Mgr.mControll.mPadAxis[0].Digital.x == 0 &&
                Mgr.mControll.mPadAxis[0].Left.x == 0 &&
                Mgr.mControll.mPadAxis[0].Right.x == 0 &&
                Mgr.mControll.KeyBordX == 0 &&
                Mgr.mControll.KeyBordY == 0 &&
                Mgr.mControll.KeyBord_Escape == 0 &&
                Mgr.mControll.KeyBord_Enter == 0)
            {
                ChkPad = true;
            }
        }
    }

    private void ModeSelProc()
    {
        if (ChkPad)
        {
            if (Mgr.mControll.mPadAxis[0].Digital.x < 0 ||
                Mgr.mControll.mPadAxis[0].Left.x < 0 ||
                Mgr.mControll.mPadAxis[0].Right.x < 0 ||
                Mgr.mControll.KeyBordX < 0)
            {
                OnLeft();
            } else if
                (Mgr.mControll.mPadAxis[0].Digital.x > 0 ||
                Mgr.mControll.mPadAxis[0].Left.x > 0 ||
                Mgr.mControll.mPadAxis[0].Right.x > 0 ||
                Mgr.mControll.KeyBordX > 0)
            {
                OnRight();
            }
        }

        // Confirm and back use player 0's SpeedUp and Breake bindings or the keyboard Enter/Escape
        // values; confirm wins if both fire.
        if (Input.GetKeyDown(Mgr.mKeyData[0].SpeedUp) || Mgr.mControll.KeyBord_Enter > 0)
        {
            OnEnter();
        } else if (Input.GetKeyDown(Mgr.mKeyData[0].Breake) || Mgr.mControll.KeyBord_Escape > 0)
        {
            OnReturn();
        }
    }

    public void OnLeft()
    {
        // Any mode past eStory ignores the call; -1 still passes.
        if (mMode > (int)_MenuMode.eStory)
            return;

        // Left raises the cursor but lowers the target angle.
        AddModeSelCur(1);

        to -= angle;
        float from = ModeRotY.Get();
        // Both ends shift by 360 so the tween distance is unchanged; e.g. with angle 90 and the
        // ring resting at -360, to becomes -450 and the tween runs from 0 to -90.
        if (to < -360)
        {
            to += 360.0f;
            from += 360.0f;
        }

        ModeRotY.Set(cInter.eInter.eSub, from, to, 0.5f);
        Rot.transform.localRotation = Quaternion.Euler(0.0f, ModeRotY.Get(), 0.0f);

        ChkPad = false;
        Mgr.PlaySelectSE();
    }

    public void OnRight()
    {
        if (mMode > (int)_MenuMode.eStory)
            return;

        AddModeSelCur(-1);

        to += angle;
        float from = ModeRotY.Get();
        if (to > 360)
        {
            to -= 360.0f;
            from -= 360.0f;
        }

        ModeRotY.Set(cInter.eInter.eSub, from, to, 0.5f);
        Rot.transform.localRotation = Quaternion.Euler(0.0f, ModeRotY.Get(), 0.0f);

        ChkPad = false;
        Mgr.PlaySelectSE();
    }

    public void OnEnter()
    {
        if (mMode > (int)_MenuMode.eStory)
            return;

        //モード決定
        mMenuMgr.SelectMode(ModeSelCur);

        // Slot 3 keeps mMode at eStory, so the ring stays live; every other slot sets eBtl and
        // stops ModeSelProc.
        if (ModeSelCur == 3)
        {
            //ミュージアムモード
        }
        else
        {
            mMode = (int)_MenuMode.eBtl;
        }
    }

    public void OnReturn()
    {
        mMode = -1;

        SelIconList[ModeSelCur].Return();
    }

    //1個前に
    public void PrevMode()
    {
        mMode = (int)_MenuMode.eStory;
        SetMsg();
        SelIconList[ModeSelCur].Return();
    }

    //選択中のモード計算
    private void AddModeSelCur(int add_cur)
    {
        // Trace with CreateModeCnt 6: from 0, +1 gives 1 and ChkMode skips to 3; from 3, -1 walks
        // 2, 1 to 0; from 0, -1 gives -1 and wraps to 5; from 5, +1 wraps to 0.
        ModeSelCur += add_cur;

        ChkMode(add_cur);

        if (ModeSelCur < 0)
            ModeSelCur = CreateModeCnt - 1;
        else if (ModeSelCur >= CreateModeCnt)
            ModeSelCur = 0;

        SetMsg();
    }

    //選択中のモード計算
    private void ChkMode(int add_cur)
    {
        // Recurses until the cursor leaves 1 and 2, stepping in the direction of add_cur.
        if (ModeSelCur == 1 || ModeSelCur == 2)
        {
            if (add_cur < 0)
                ModeSelCur--;
            else
                ModeSelCur++;

            ChkMode(add_cur);
        }
    }

    //アイテム生成
    public IEnumerator CreateIcon()
    {
        // Whenever more than 0.016 s of real time has passed since the last yield, the coroutine
        // yields a frame, spreading the loading over several frames.
        float per_time = Time.realtimeSinceStartup;
        if (_modesel_icon_book == null)
        {
            _modesel_icon_book = Mgr.CreateObject("Prefab/D7Book").GetComponent<ModeSelIcon>();
            _modesel_icon_book.transform.parent = Rot.transform;
            _modesel_icon_book.transform.localPosition = Vector3.zero;
            _modesel_icon_book.gameObject.SetActive(false);
        }

        if (Time.realtimeSinceStartup - per_time > 0.016f)
        {
            yield return null;
            per_time = Time.realtimeSinceStartup;
        }

        if (_modesel_icon == null)
        {
            _modesel_icon = Mgr.CreateObject("Prefab/ModeIcon").GetComponent<ModeSelIcon>();
            _modesel_icon.transform.parent = Rot.transform;
            _modesel_icon.transform.localPosition = Vector3.zero;
            _modesel_icon.gameObject.SetActive(false);
        }

        if (Time.realtimeSinceStartup - per_time > 0.016f)
        {
            yield return null;
            per_time = Time.realtimeSinceStartup;
        }

        if (_box == null)
        {
            _box = Mgr.CreateObject("Prefab/MenuLEDBox").GetComponent<MenuLEDBox>();
            _box.transform.parent = Rot.transform;
            _box.transform.localPosition = Vector3.zero;
            _box.gameObject.SetActive(false);
        }

        if (Time.realtimeSinceStartup - per_time > 0.016f)
        {
            yield return null;
            per_time = Time.realtimeSinceStartup;
        }

        while (Mgr == null)
        {
            yield return null;
        }

        //メニュー生成
        float all_per = CreateModeCnt;
        // Slots 1 and 2 share slot 3's angle, so the ring has CreateModeCnt - 2 stops; with 6
        // modes, angle is 90 and slots 0–5 sit at 0, 90, 90, 90, 180, 270.
        angle = 360.0f / (CreateModeCnt - 2);
        int angle_index = 0;
        for (int i = 0; i < CreateModeCnt; i++)
        {
            // Loading bar fraction i / CreateModeCnt, e.g. slot 3 of 6 gives 0.5.
            Mgr.mLoadingBar.SetSub(i / all_per, 0.1f);

            //書籍モード
            if (i == 0)
            {
                ModeSelIcon InsIcon = Instantiate(_modesel_icon_book);
                InsIcon.transform.parent = Rot.transform;
                InsIcon.transform.localPosition = Vector3.zero;
                InsIcon.transform.localRotation = Quaternion.Euler(0.0f, angle * angle_index, 0.0f);
                InsIcon.gameObject.SetActive(true);
              
                //負荷自動調整
                if (Time.realtimeSinceStartup - per_time > 0.016f)
                {
                    yield return null;
                    per_time = Time.realtimeSinceStartup;
                }

                // Slot 0 uses the book prototype with "DS7" in material slots 0 and 1.
                yield return StartCoroutine(InsIcon.ChangeIcon(0, "DS7"));
                yield return StartCoroutine(InsIcon.ChangeIcon(1, "DS7"));
                SelIconList.Add(InsIcon);
            } else
            {
                ModeSelIcon InsIcon = Instantiate(_modesel_icon);
                InsIcon.transform.parent = Rot.transform;
                InsIcon.transform.localPosition = Vector3.zero;
                InsIcon.transform.localRotation = Quaternion.Euler(0.0f, angle * angle_index, 0.0f);
                InsIcon.gameObject.SetActive(true);
              
                //負荷自動調整
                if (Time.realtimeSinceStartup - per_time > 0.016f)
                {
                    yield return null;
                    per_time = Time.realtimeSinceStartup;
                }

                //対戦とフリーランはマテリアルリソースを削減する為省略するが、正しいことをしているようで気持ち悪いので違うことをする
                if (i == 1 || i == 2)
                {
                    InsIcon.transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f);
                }

                // Other slots load "icon" plus i - 1 into the icon's MatIndex material.
                yield return StartCoroutine(InsIcon.ChangeIcon(i - 1));
                SelIconList.Add(InsIcon);
            }
              
            // Gives at least one frame per slot, apart from the time budget.
            yield return null;

            //ボックス
            if (i < 5)
            {
                MenuLEDBox LedBox = Instantiate(_box);
                LedBox.transform.parent = Rot.transform;
                LedBox.transform.localPosition = Vector3.zero;
                LedBox.transform.localRotation = Quaternion.Euler(0.0f, angle * angle_index, 0.0f);
                LedBox.gameObject.SetActive(true);
                MenuLEDBoxList.Add(LedBox);

                if (i == 1 || i == 2)
                {
                    LedBox.transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f);
                }
            }  

            //負荷自動調整
            if (Time.realtimeSinceStartup - per_time > 0.016f)
            {
                yield return null;
                per_time = Time.realtimeSinceStartup;
            }

            // angle_index stays put after slots 1 and 2, which gives them slot 3's angle.
            if (i != 1 && i != 2)
            {
                angle_index++;
            }
        }

        angle_index = 0;
        for (int i = 0; i < MenuLEDBoxList.Count; i++)
        {
            // The home number passed is angle_index, so with 6 modes boxes 0–4 load home0, home1,
            // home1, home1 and home2.
            MenuLEDBoxList[i].Init(Mgr, i, mMenuMgr.LEDTex, angle_index);
            if (Time.realtimeSinceStartup - per_time > 0.016f)
            {
                yield return null;
                per_time = Time.realtimeSinceStartup;
            }

            if (i != 1 && i != 2)
            {
                angle_index++;
            }
        }

        Mgr.mLoadingBar.HideSub();
    }

    private void SetMsg()
    {
        // Slots outside 0–5 set no text, but SetEnd is still called.
        if (ModeSelCur == 0)
        {
            Mgr.mMsgWnd.SetMsg("体験版を遊びます\nキーボードは←→キーとEnterキーで\nOptionを開いて下さい");
        } else if (ModeSelCur == 1)
        {
            Mgr.mMsgWnd.SetMsg("２人一緒に遊べる対戦モードです");
        } else if (ModeSelCur == 2)
        {
            Mgr.mMsgWnd.SetMsg("コースを走りこむモードです");
        } else if (ModeSelCur == 3)
        {
            Mgr.mMsgWnd.SetMsg("ミュージアムモードです");
        } else if (ModeSelCur == 4)
        {
            Mgr.mMsgWnd.SetMsg("Optionモード\nキーコンフィグが出来ます");
        } else if (ModeSelCur == 5)
        {
            Mgr.mMsgWnd.SetMsg("終了します\nお疲れ様でした");
        }

        Mgr.mMsgWnd.SetEnd();
    }
}
