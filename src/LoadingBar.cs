/*
 * Drives a main and a sub progress bar with percentage labels. Set and SetSub retarget cInter
 * tweens, and Update advances them by MgrUpdate and redraws. Hide and HideSub deactivate the bar
 * or the sub tree only after the matching tween has stopped.
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour {

	public UI2DSprite Bar;
	public UILabel Per;
	public GameObject SubBarTree;
	public UI2DSprite SubBar;
	public UILabel SubPer;

	cInter _Per = new cInter();
	cInter _SubPer = new cInter();
	public bool HideFlg;
	public bool HideSubFlg;

	public void Set (float p, float t = 0.1f) {
		// Setting either bar cancels both pending hides.
		HideFlg = false;
		HideSubFlg = false;
		gameObject.SetActive (true);
		// A value lower than the one shown snaps there with zero time instead of animating
		// backwards.
		if (p < _Per.Get ()) {
			t = 0;
		}
		_Per.Set (cInter.eInter.eFlat, p, t);
		Bar.fillAmount = _Per.Get ();
		// F0 rounds to a whole percent, so 0.456 shows as 46%.
		Per.text = (_Per.Get () * 100f).ToString ("F0") + "%";
	}

	public void SetSub (float p, float t = 0.1f) {
		HideFlg = false;
		HideSubFlg = false;
		gameObject.SetActive (true);
		SubBarTree.SetActive (true);
		if (p < _SubPer.Get ()) {
			t = 0;
		}
		_SubPer.Set (cInter.eInter.eFlat, p, t);
		SubBar.fillAmount = _SubPer.Get ();
		SubPer.text = (_SubPer.Get () * 100f).ToString ("F0") + "%";
	}

	public void Hide () {
		HideFlg = true;
		HideSubFlg = true;
	}

	public void HideSub () {
		HideSubFlg = true;
	}

	// Update is called once per frame
	void Update () {
		if (!_Per.IsStop ()) {
			_Per.UpDate (cGameMgr.Instance.MgrUpdate);
			Bar.fillAmount = _Per.Get ();
			Per.text = (_Per.Get () * 100f).ToString ("F0") + "%";
		}
		if (!_SubPer.IsStop ()) {
			_SubPer.UpDate (cGameMgr.Instance.MgrUpdate);
			SubBar.fillAmount = _SubPer.Get ();
			SubPer.text = (_SubPer.Get () * 100f).ToString ("F0") + "%";
		}
		// Waiting for the tween to stop lets the bar finish its last fill before it disappears.
		if (HideFlg) {
			if (_Per.IsStop ()) {
				gameObject.SetActive (false);
			}
		}
		if (HideSubFlg) {
			if (_SubPer.IsStop ()) {
				SubBarTree.SetActive (false);
			}
		}
	}
}
