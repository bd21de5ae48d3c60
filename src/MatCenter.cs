/*
 * Turns Rot to face Look and replaces its local roll with the z angle of q. It then sets Pos's
 * local position to pos, with z set to half the distance from this object to Look.
 */
using UnityEngine;


/// <summary>
/// マテリアル先のpositionを自動計算＆マテリアルを回す
/// </summary>
public class MatCenter : MonoBehaviour
{
	public Transform Look;
	public Transform Rot;
	public Transform Pos;

	public Vector3 pos = Vector3.zero;
	private Vector3 local_rot = Vector3.zero;

	public void Math(Quaternion q)
	{
		Rot.LookAt(Look);

		local_rot = Rot.localEulerAngles;
		local_rot.z = q.eulerAngles.z;
		Rot.localEulerAngles = local_rot;

		pos.z = Vector3.Distance(transform.position, Look.position) * 0.5f;
		Pos.transform.localPosition = pos;


	}
}
