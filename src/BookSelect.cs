/*
 * Builds and runs the ring of story books on the menu. CreateIcon, a coroutine, loads textures and
 * clones one of two book templates per story. It places each clone around the Rot pivot at equal
 * angles and initializes it from save data. ShowBook and HideBook play every icon's scale tween
 * and switch mode. While mode is 1, Update polls pad and keyboard through SelectMode, turning the
 * ring one slot per press, or confirming or backing out through the menu manager; ChkPad and Wait
 * keep one held input from acting repeatedly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a texture with the number that BookIcon.ChangeImage matches against.
/// </summary>
public class IndexTex
{
    public int index;
    public Texture2D tex;
    public IndexTex(int i, Texture2D t)
    {
        index = i;
        tex = t;
    }
}

public class BookSelect : ClassBase
{
    public MenuSceneMgr mMenuMgr;

    /// <summary>
    /// Degrees between neighbouring books, set in CreateIcon; e.g. 6 books gives 60.
    /// </summary>
    float angle;

    public int CreateModeCnt;

    public List<BookIcon> BookIconList = new List<BookIcon>();

    public GameObject Rot;

    public int mode;

    /// <summary>
    /// Target ring angle built up by OnLeft and OnRight; their wrap checks keep it within about
    /// ±360.
    /// </summary>
    float to;

    /// <summary>
    /// Index into BookIconList of the book under selection; it wraps at both ends.
    /// </summary>
    public int ModeSelCur;

    cInter ModeRotY = new cInter();

    /// <summary>
    /// True while directional input is accepted. It is cleared after a move and set again only when
    /// every input reads zero.
    /// </summary>
    bool ChkPad = true;

    /// <summary>
    /// Seconds left during which Update does nothing; ShowBook sets it.
    /// </summary>
    float Wait;

    public bool IsActive;

    /// <summary>
    /// Holds eStoryMax until a book is confirmed.
    /// </summary>
    public Define.eStory SelectStory = Define.eStory.eStoryMax;

    /// <summary>
    /// Loading bar progress comes from (float)i/cnt, e.g. book 3 of 6 reports 0.5.
    /// </summary>
    public IEnumerator CreateIcon(int cnt)
    {
        float time = Time.realtimeSinceStartup;
        CreateModeCnt = cnt;

        Mgr.mLoadingBar.SetSub(0.05f, 0.1f);

		BookIcon one_icon = Mgr.CreateObject( "Prefab/Book1" ).GetComponent<BookIcon>();
        Mgr.mLoadingBar.SetSub(0.1f, 0.1f);
		BookIcon two_icon = Mgr.CreateObject ("Prefab/Book2").GetComponent<BookIcon> ();

		MaterialMgr.Instance.AddAssetBundle("book");

        // Yields a frame once 0.016s of real time has passed since the last yield, spreading the
        // loading over frames instead of stalling one.
        if (Time.realtimeSinceStartup - time >= 0.016f)
        {
            yield return null;
            time = Time.realtimeSinceStartup;
        }

        // Must run before the loop, because ChangeImage looks up these lists.
        LoadTexComp();

        angle = 360f/CreateModeCnt;
		for (int i = 0; i < CreateModeCnt; ++i)
		{
            Mgr.mLoadingBar.SetSub((float)i/ CreateModeCnt, 0.1f);

            BookIcon entity = null;

            // The first two stories use the single-image template with indices 32 and 33. Later
            // ones use the two-image template with a pair: i=2 gives 34 and 35, and i=3 gives 36
            // and 37.
            if (i < 2)
            {
                entity = GameObject.Instantiate(one_icon);
                entity.ChangeImage(32 + i, TexList, NoneTexList);
            }else{
                entity = GameObject.Instantiate(two_icon);
                entity.ChangeImage(30 + i*2, 31+i*2, TexList, NoneTexList);
            }

			// SetGameMgr comes before Init because Init reads save data through Mgr.
			entity.SetGameMgr(Mgr);
            entity.transform.parent = Rot.transform;
            entity.transform.localPosition = Vector3.zero;
            // Each book is turned angle*i about the shared pivot, so turning Rot by one angle step
            // moves the ring by one slot.
            entity.transform.localRotation = Quaternion.Euler(0, angle * i, 0);
            // The cast ties the story enum order to creation order.
            entity.Init((Define.eStory)i);
            BookIconList.Add(entity);

            if (Time.realtimeSinceStartup - time >= 0.016f)
            {
                yield return null;
                time = Time.realtimeSinceStartup;
            }
        }

        // The templates served only as sources for Instantiate and are removed once every clone
        // exists.
        GameObject.DestroyImmediate(one_icon.gameObject);
        GameObject.DestroyImmediate(two_icon.gameObject);

    }

    public List<IndexTex> TexList = new List<IndexTex>();

    public List<IndexTex> NoneTexList = new List<IndexTex>();

    /// <summary>
    /// Loads the open-state and closed-state textures, keyed by number. An index missing from a
    /// list leaves that mesh set's texture unchanged.
    /// </summary>
    void LoadTexComp()
    {
        TexList.Add(new IndexTex(32, MaterialMgr.Instance.LoadTex("D32", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(33, MaterialMgr.Instance.LoadTex("D33", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(34, MaterialMgr.Instance.LoadTex("D34", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(35, MaterialMgr.Instance.LoadTex("D35", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(36, MaterialMgr.Instance.LoadTex("D36", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(37, MaterialMgr.Instance.LoadTex("D37", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(38, MaterialMgr.Instance.LoadTex("D38", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(39, MaterialMgr.Instance.LoadTex("D39", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(40, MaterialMgr.Instance.LoadTex("D40", FilterMode.Bilinear)));
        TexList.Add(new IndexTex(42, MaterialMgr.Instance.LoadTex("D42", FilterMode.Bilinear)));

        NoneTexList.Add(new IndexTex(33, MaterialMgr.Instance.LoadTex("NONE33", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(34, MaterialMgr.Instance.LoadTex("NONE34", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(35, MaterialMgr.Instance.LoadTex("NONE35", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(36, MaterialMgr.Instance.LoadTex("NONE36", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(37, MaterialMgr.Instance.LoadTex("NONE37", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(38, MaterialMgr.Instance.LoadTex("NONE38", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(39, MaterialMgr.Instance.LoadTex("NONE39", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(40, MaterialMgr.Instance.LoadTex("NONE40", FilterMode.Bilinear)));
        NoneTexList.Add(new IndexTex(42, MaterialMgr.Instance.LoadTex("NONE42", FilterMode.Bilinear)));
    }

    /// <summary>
    /// ModeRotY starts at 0, so the first OnLeft or OnRight tween begins from the unrotated ring.
    /// </summary>
    void Start() {
        ModeRotY.Set(0f);
    }

    /// <summary>
    /// Directions from the digital pad, both sticks or the keyboard are read only while ChkPad is
    /// set, and left wins if both are held. Confirm and back are read on every call, and confirm
    /// wins if both arrive together.
    /// </summary>
    public void SelectMode()
    {
        if (ChkPad)
        {
            if (Mgr.mControll.mPadAxis[0].Digital.x < 0 || Mgr.mControll.mPadAxis[0].Left.x < 0 ||
            Mgr.mControll.mPadAxis[0].Right.x < 0 || Mgr.mControll.KeyBordX < 0)
            {
                OnLeft();
            }else
            if (Mgr.mControll.mPadAxis[0].Digital.x > 0 || Mgr.mControll.mPadAxis[0].Left.x > 0 ||
            Mgr.mControll.mPadAxis[0].Right.x > 0 || Mgr.mControll.KeyBordX > 0)
            {
                OnRight();
            }
        }

        if (Input.GetKeyDown(Mgr.mKeyData[0].SpeedUp) ||
        Mgr.mControll.KeyBord_Enter > 0)
        {
            OnEner();
        }else
        if (Input.GetKeyDown(Mgr.mKeyData[0].Breake) ||
        Mgr.mControll.KeyBord_Escape > 0)
        {
            OnReturn();
        }
    }

    void Update()
    {
        // While Wait runs down nothing else happens, including ring rotation and the ChkPad reset.
        // The 0.1s from ShowBook keeps the input that opened the ring from counting as a
        // selection.
        if (Wait > 0)
        {
            Wait -= cGameMgr.Instance.MgrUpdate;
            return;
        }

        if (mode == 1)SelectMode();

        if (!ModeRotY.IsStop())
        {
            ModeRotY.UpDate(cGameMgr.Instance.MgrUpdate);

            Rot.transform.localRotation = Quaternion.Euler(0, ModeRotY.Get(), 0);
        }

        // ChkPad is set again only when every axis and key reads zero, so holding a direction
        // moves one slot per press rather than one per frame.
        if (!ChkPad)
        {
            if (Mgr.mControll.mPadAxis[0].Digital.x == 0 &&
            Mgr.mControll.mPadAxis[0].Left.x == 0 &&
            Mgr.mControll.mPadAxis[0].Right.x == 0 &&
            Mgr.mControll.KeyBordX == 0 &&
            Mgr.mControll.KeyBordY == 0 &&
            Mgr.mControll.KeyBord_Escape == 0 &&
            Mgr.mControll.KeyBord_Enter == 0){
                ChkPad = true;
            }
        }
    }

    /// <summary>
    /// Wraps around: with 6 books, 5+1 becomes 0 and 0-1 becomes 5. It then refreshes the message
    /// for the new book.
    /// </summary>
    void AddModeSelCur(int add_cur)
    {
        ModeSelCur += add_cur;
        if (ModeSelCur < 0)
        {
            ModeSelCur = CreateModeCnt - 1;
        }else
        if (ModeSelCur >= CreateModeCnt)
        {
            ModeSelCur = 0;
        }

        SetMsg();
    }

    /// <summary>
    /// Sets mode 1 and pops every icon in. ChkPad is cleared, so a direction still held must be
    /// released before it counts.
    /// </summary>
    public void ShowBook()
    {
        IsActive = true;
        mode = 1;
        for (int i = 0; i < BookIconList.Count; ++i)
        {
            BookIconList[i].Show();
        }
        ChkPad = false;
        Wait = 0.1f;
        SetMsg();
    }

    /// <summary>
    /// Mode 0 makes every input handler return early while the icons shrink away.
    /// </summary>
    public void HideBook()
    {
        IsActive = false;
        mode = 0;

        for (int i = 0; i < BookIconList.Count; ++i)
        {
            BookIconList[i].Hide();
        }

        ChkPad = false;
    }

    /// <summary>
    /// An opened story commits: it records the story, plays the tween, updates the LED text, hides
    /// the message and moves on to train selection. Mode 2 then stops further input here. A locked
    /// story plays the cancel sound and the dip tween and shows the message window.
    /// </summary>
    void SelectBook()
    {
        if (Mgr.mSaveData.IsOpenStory(BookIconList[ModeSelCur].StoryIndex))
        {
            Mgr.PlayEnterSE();
            SelectStory = BookIconList[ModeSelCur].StoryIndex;
            BookIconList[ModeSelCur].EnterScale();
            mMenuMgr.mLED.ChangeText(mMenuMgr.mMenuMode.ModeSelCur, "車輌を選択してください");
            Mgr.mMsgWnd.Hide();
            mMenuMgr.toTrainSelect(SelectStory);
            
            mode = 2;
        }else
        {
            mMenuMgr.SelectMode(mMenuMgr.mMenuMode.ModeSelCur);
            Mgr.mMsgWnd.Show();
            Mgr.PlayCanselSE();
            BookIconList[ModeSelCur].CanselScale();
        }
    }

    /// <summary>
    /// Title text appears only for opened stories in the listed cases; locked or unlisted stories
    /// show the placeholder. SetEnd is called in both branches.
    /// </summary>
    void SetMsg()
    {
        if (Mgr.mSaveData.IsOpenStory(BookIconList[ModeSelCur].StoryIndex))
        {
            switch(BookIconList[ModeSelCur].StoryIndex){
                case Define.eStory.eHQXXXX:
                    Mgr.mMsgWnd.SetMsg("[ff0000]VS[-] 覆面阪急");
                    break;
                case Define.eStory.eE233:
                    Mgr.mMsgWnd.SetMsg("東京から来た二人");
                    break;
                case Define.eStory.eTQ5050:
                    Mgr.mMsgWnd.SetMsg("東急東横線 上り");
                    break;
                case Define.eStory.eTQ5000:
                    Mgr.mMsgWnd.SetMsg("東急東横線 下り");
                    break;
                case Define.eStory.eTQ300:
                    Mgr.mMsgWnd.SetMsg("東急田園都市線 上り");
                    break;
                case Define.eStory.eTQ8500:
                    Mgr.mMsgWnd.SetMsg("東急田園都市線 下り");
                    break;
                default:
                    Mgr.mMsgWnd.SetMsg("？？？？");
                break;  
            }
        }else
        Mgr.mMsgWnd.SetMsg("？？？？");
        Mgr.mMsgWnd.SetEnd();
    }

    /// <summary>
    /// Moves the cursor forward while turning the ring one step negative. When the target passes
    /// -360, target and start both shift by 360, so the rotation looks the same but the numbers
    /// stay bounded: with angle 60, a start of -360 and a target of -420 become 0 and -60.
    /// </summary>
    public void OnLeft()
    {
        if (mode != 1)return;
        AddModeSelCur(1);
        to -= angle;
        float from = ModeRotY.Get();
        if (to < -360){
            to += 360;
            from += 360;
        }
        ModeRotY.Set(cInter.eInter.eSub, from, to, 0.5f);
        Rot.transform.localRotation = Quaternion.Euler(0, ModeRotY.Get(), 0);
        ChkPad = false;
        Mgr.PlaySelectSE();
    }
    /// <summary>
    /// Mirror of OnLeft: cursor back, angle up, wrapping once the target passes +360.
    /// </summary>
    public void OnRight()
    {
        if (mode != 1)return;
        AddModeSelCur(-1);
        to += angle;
        float from = ModeRotY.Get();
        if (to > 360){
            to -= 360;
            from -= 360;
        }
        ModeRotY.Set(cInter.eInter.eSub, from, to, 0.5f);
        Rot.transform.localRotation = Quaternion.Euler(0, ModeRotY.Get(), 0);
        ChkPad = false;
        Mgr.PlaySelectSE();
    }

    public void OnEner()
    {
        if (mode != 1)return;
        SelectBook();

    }
    /// <summary>
    /// Hides the ring and hands control back to the menu manager's previous mode.
    /// </summary>
    public void OnReturn()
    {
        if (mode != 1)return;
        
        Mgr.PlayCanselSE();
        HideBook();
        
        mMenuMgr.PrevMode(0);
    }

    /// <summary>
    /// Re-enters selection without replaying Show and rewrites the message for the current book.
    /// </summary>
    public void PrevMode()
    {
        mode = 1;
        SetMsg();
    }

}
