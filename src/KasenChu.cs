/*
 * Scales Center sideways by the given factor and gives every listed transform the inverse X scale
 * to cancel it. For example, 2 gives 0.5.
 */
using UnityEngine;

public class KasenChu : MonoBehaviour {

	public Transform Center;
	public Transform LeftDel;
	public Transform RightDel;
	public Transform[] DelObj;	//直でToを取ってるので横方向のスケールのみ

	Vector3 v = Vector3.one;
	public void SetScale (float scale = 1f) {
		v.x = scale;
		Center.localScale = v;

		v.x = 1f / scale;
		if (LeftDel != null) {
			LeftDel.localScale = v;
		}
		if (RightDel != null) {
			RightDel.localScale = v;
		}
		if (DelObj != null && DelObj.Length > 0) {
			for (int i = 0; i < DelObj.Length; i++) {
				DelObj [i].localScale = v;
			}
		}
	}
}
