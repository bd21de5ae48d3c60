/*
 * Routes background-music loading and fades to a shared cGameMgr, which SetGameMgr must set before
 * any other call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClassBase : MonoBehaviour
{
    public cGameMgr Mgr;
    public void SetGameMgr(cGameMgr mgr)
    {
        Mgr = mgr;
    }
    public void LoadStartBGM(string file_name)
    {
        // The handler is subscribed before the load starts, so each start is paired with one
        // completion callback.
        Mgr.LoadBGMComp += LoadEndBGM;
        Mgr.LoadStartBGM(file_name);
    }
    /// <summary>
    /// Overrides must call the base, or the handler stays subscribed.
    /// </summary>
    public virtual void LoadEndBGM(string bgm_name, BGM bgm)
    {
        Mgr.LoadBGMComp -= LoadEndBGM;
    }
    public void FadeIn(float t, bool is_coroutine = false)
    {
        if (is_coroutine)
            StartCoroutine(_FadeIn(t));
        else
            Mgr.FadeIn(t);
    }
    public void FadeOut(float t, bool is_coroutine = false)
    {
        if (is_coroutine)
            StartCoroutine(_FadeOut(t));
        else
            Mgr.FadeOut(t);
    }
    IEnumerator _FadeIn(float t)
    {
        // This waits one frame before fading.
        yield return null;
        Mgr.FadeIn(t);
    }
    IEnumerator _FadeOut(float t)
    {
        yield return null;
        Mgr.FadeOut(t);
    }
}
