/*
 * Runs a pause window: a button or Escape opens it with a scale pop on Tree, and its buttons
 * either close it again or fade out to the menu. The enabled flags of the three buttons stand for
 * the open/closed state. Each transition disables them first, so input during an animation is
 * ignored. Scale, a two-segment cListInter, is the only animation: Update advances it, and
 * UpdateScale copies its value to Tree's x and y.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ポーズUI
/// </summary>
public class PauseUI : ClassBase
{
    public Canvas mCanvas;  //キャンバス
    public UIButton ReturnBtn; //メニュー戻る
    public UIButton CloseBtn;  //つづける
    public UIButton OpenBtn;   //開くボタン

    public Transform Tree;
    private cListInter Scale = new cListInter();

    private void Awake()
    {
        // Both segments are zeroed and applied at once, so Tree starts from the values set here
        // rather than from its scene scale.
        Scale.Create(2);
        Scale.Set(0, 0);
        Scale.Set(1, 0);
        Scale.SetEnd();
        UpdateScale();

        // The window starts closed: ReturnBtn and CloseBtn are disabled until _open enables them,
        // OpenBtn is enabled while the window is closed; the enabled flags double as state checks
        // elsewhere.
        ReturnBtn.enabled = false;
        CloseBtn.enabled = false;
        OpenBtn.enabled = true;

        EventDelegate.Add(ReturnBtn.onClick, OnCLickMenu);
        EventDelegate.Add(CloseBtn.onClick, OnCLickClose);
        EventDelegate.Add(OpenBtn.onClick, OnOpen);
    }

    public void Remove()
    {
    }

    private void Update()
    {
        if (Scale.IsEnd() == false)
        {
            Scale.UpDate(cGameMgr.Instance.MgrUpdate);
            UpdateScale();
        }
        // Escape is read only after Scale has finished, so it cannot interrupt a pop. With the
        // window open it closes, leaving the cursor state as it is; otherwise it opens.
        if (Input.GetKeyDown(KeyCode.Escape) && Scale.IsEnd())
        {
            if (OpenBtn.enabled == false)
            {
                CloseWnd();
            }
            else
            {
                OnOpen();
            }
        }
    }
    private void UpdateScale()
    {
        Tree.localScale = new Vector3(Scale.Get(), Scale.Get(), 1);
    }

    private void OnOpen()
    {
        // Rejects repeats: OpenWnd clears OpenBtn.enabled, so a second click or Escape does
        // nothing until _close sets it again.
        if (OpenBtn.enabled == false) return;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        Mgr.PlayEnterSE();
        OpenBtn.gameObject.SetActive(false);
        Tree.gameObject.SetActive(true);
        OpenWnd();
    }

    private void OnCLickMenu()
    {
        ReturnBtn.enabled = false;
        CloseBtn.enabled = false;
        OpenBtn.enabled = false;

        // All three buttons stay disabled from here on, so neither Escape nor clicks can act while
        // the scene changes.
        StartCoroutine(_to_menu());
    }

    private IEnumerator _to_menu()
    {
        //フェードアウト開始
        Mgr.FadeOut(1);

        Mgr.mFade.ShowLoading();
        //Wait
        Scale.Set(0, cInter.eInter.eSub, 1, 1.2f, 0.2f);
        Scale.Set(1, cInter.eInter.eAdd, 1.2f, 0, 0.3f);
        Scale.ReStart();
        UpdateScale();
        Mgr.PlayEnterSE();
        yield return new WaitForSeconds(1.02f);

        Mgr.toMenu();
    }

    private void OnCLickClose()
    {
        // Unlike the Escape path, the continue button hands the cursor back to the game, locked
        // and hidden.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        CloseWnd();
    }
    //=================================================================
    //External Method
    //=================================================================

    public void OpenWnd()
    {
        // Cleared before the coroutine starts, so OnOpen and the open branch of Escape are blocked
        // for as long as the window is up.
        OpenBtn.enabled = false;
        gameObject.SetActive(true);

        StartCoroutine(_open());
    }

    private IEnumerator _open()
    {
        yield return null;
        // Overshoot pop: 0 to 1.2 over 0.3, then back to 1 over 0.2. The 0.6 second wait below
        // covers it before ReturnBtn and CloseBtn accept clicks.
        Scale.Set(0, cInter.eInter.eAdd, 0, 1.2f, 0.3f);
        Scale.Set(1, cInter.eInter.eSub, 1.2f, 1, 0.2f);
        Scale.ReStart();
        UpdateScale();
        yield return new WaitForSeconds(0.6f);

        ReturnBtn.enabled = true;
        CloseBtn.enabled = true;
    }

    private void CloseWnd()
    {
        // Only a fully open window can close: during the open pop ReturnBtn is still disabled, so
        // Escape or a second call is dropped.
        if (ReturnBtn.enabled == false) return;

        ReturnBtn.enabled = false;
        CloseBtn.enabled = false;

        StartCoroutine(_close());
    }
    private IEnumerator _close()
    {
        Mgr.PlayCanselSE();

        yield return null;
        Scale.Set(0, cInter.eInter.eSub, 1, 1.2f, 0.2f);
        Scale.Set(1, cInter.eInter.eAdd, 1.2f, 0, 0.3f);
        Scale.ReStart();
        UpdateScale();
        yield return new WaitForSeconds(0.6f);
        // The Tree is hidden only after the shrink to 0 has had time to finish; the window is then
        // closed again, so OpenBtn comes back for the next open.
        Tree.gameObject.SetActive(false);
        OpenBtn.gameObject.SetActive(true);
        OpenBtn.enabled = true;
    }
}
