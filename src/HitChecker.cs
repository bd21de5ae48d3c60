/*
 * Throttles checks by distance. GetDistance records the nearest distance seen since ChkStart and
 * sets a wait time from it, which BaseChk counts down before it returns true.
 */
using UnityEngine;

public class HitChecker : MonoBehaviour {

	float distance;
	public float WaitTime;
	public float Distance = 99999;
	public BoxCollider mBox;

	public bool BaseChk (float t) {
		// A wait of zero or less passes at once; otherwise t is subtracted, and the call passes
		// once the wait runs out.
		if (WaitTime > 0) {
			WaitTime -= t;
			if (WaitTime > 0) {
				return false;
			}
		}
		return true;
	}

	public void ChkStart () {
		gameObject.SetActive (true);
		Distance = 99999;
		WaitTime = 0;
		mBox.enabled = true;
	}

	public void GetDistance (Vector3 pos) {
		distance = Vector3.Distance (pos, transform.position);
		// Only a new minimum changes WaitTime. For example, 1200 gives 0.5, while 400 leaves the
		// old wait as it was.
		if (distance < Distance) {
			Distance = distance;
			if (Distance > 1500f) {
				WaitTime = 1f;
			} else
			if (Distance > 1000f) {
				WaitTime = 0.5f;
			} else
			if (Distance > 500f) {
				WaitTime = 0.25f;
			}
		}
	}
}
