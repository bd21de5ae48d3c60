/*
 * Runs URL loads one at a time through a single LoadURL component. GetFile starts a coroutine that
 * waits while a load is in progress, then installs the callbacks and calls Load. Update shows the
 * progress on the loading bar's sub bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadURLMgr : ClassBase {

	public LoadURL mLoadURL;

	// Use this for initialization
	void Awake () {
		if (mLoadURL == null) {
			// Adds a LoadURL when none is assigned in the scene, so that later calls always have
			// mLoadURL.
			mLoadURL = gameObject.AddComponent<LoadURL> ();
		}
	}

	//開始前Loadingなら待って実行、開始
	public void GetFile(string path, LoadURL.LoadCompCallBack callback, LoadURL.ErrCallBack err_callback) {
		StartCoroutine(AddFile (path, callback, err_callback));
	}

	IEnumerator AddFile (string path, LoadURL.LoadCompCallBack callback, LoadURL.ErrCallBack err_callback) {
		// Checks once per frame. The callbacks are replaced only after the previous load has
		// stopped loading.
		while (IsLoading ()) {
			yield return null;
		}
		mLoadURL.LoadComp = callback;
		mLoadURL.Err = err_callback;
		mLoadURL.Load (path);
	}

	public bool IsLoading () {
		return mLoadURL.LoadingFlg;
	}

	// Update is called once per frame
	void Update () {
		if (mLoadURL.LoadingFlg) {
			// The sub bar eases toward the load progress over 0.1 s.
			Mgr.mLoadingBar.SetSub (mLoadURL.LoadProgress, 0.1f);
		}
	}
}
