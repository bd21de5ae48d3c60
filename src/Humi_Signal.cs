/*
 * Blinks FlashObject by toggling its active state every FlashTime of time summed from
 * cGameMgr.Instance.MgrUpdate.
 */
using UnityEngine;

public class Humi_Signal : MonoBehaviour {

	public GameObject FlashObject;
	public float FlashTime = 0.5f;
	public float TimeLine;			//経過時間
	public bool flg;

	// Update is called once per frame
	void Update () {
		TimeLine += cGameMgr.Instance.MgrUpdate;
		if (TimeLine >= FlashTime) {
			UpdateFlash ();
			// Subtracting FlashTime instead of zeroing keeps the leftover time, so the blink rate
			// does not drift.
			TimeLine-=FlashTime;
		}
	}

	void UpdateFlash() {
		FlashObject.SetActive (flg);
		flg = !flg;
	}
}
