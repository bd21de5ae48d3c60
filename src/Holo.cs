/*
 * Joins two connector halves between cars. Each half aims at the midpoint between its own Rot and
 * its partner's Rot. The distance to that midpoint is kept within 0.05 and MaxLen, and the result
 * is written to both halves' bones. The t parameter is not used.
 */
using UnityEngine;

public class Holo : MonoBehaviour {
	public Transform Rot;
	public Transform Pos;
	public Transform OtherTarget;
	public Transform Bone;
	public Holo TargetHolo;
	public Transform TargetCenter;
	public Transform TargetCenter_Inverse;
	public float MaxLen = 3.0f;
	public float Length;
	public Vector3 MaxDir;
	public Vector3 MinDir;

	private Vector3 local_pos = Vector3.zero;
	private Vector3 local_rot = Vector3.zero;

	public void Init(Holo p) {
		TargetHolo = p;
		UpdatePos(0);
	}

	public void UpdatePos(float t) {
		if (TargetHolo == null) {
			return;
		}

		// The shared centre sits halfway between the two Rot positions. Its rotation is halfway
		// between this half's Rot rotation and the partner's OtherTarget rotation.
		TargetCenter.position = Vector3.Lerp(Rot.position, TargetHolo.Rot.position, 0.5f);
		TargetCenter.rotation = Quaternion.Lerp(Rot.rotation, TargetHolo.OtherTarget.rotation, 0.5f);

		Rot.LookAt(TargetCenter.position);

		// The local angles go through NormAngle before each axis is clamped between MinDir and
		// MaxDir.
		local_rot = cGameMgr.Instance.NormAngle(TargetCenter.localRotation.eulerAngles);
		local_rot.x = Mathf.Clamp(local_rot.x, MinDir.x, MaxDir.x);
		local_rot.y = Mathf.Clamp(local_rot.y, MinDir.y, MaxDir.y);
		local_rot.z = Mathf.Clamp(local_rot.z, MinDir.z, MaxDir.z);
		TargetCenter.localRotation = Quaternion.Euler(local_rot);

		Length = Vector3.Distance(Rot.position, TargetCenter.position);
		// Length is measured to the midpoint. With the Rot points 4 apart, Length is 2, which is
		// within the default MaxLen of 3, so Pos sits at the midpoint. At 8 apart, Length is 4,
		// and Pos is placed at local z 3 with x and y at 0.
		if (Length > MaxLen) {
			local_pos.z = MaxLen;
			Pos.localPosition = local_pos;
		}
		else if (Length < 0.05f) {
			local_pos.z = 0.05f;
			Pos.localPosition = local_pos;
		}
		else {
			Pos.position = TargetCenter.position;
		}


		Bone.SetPositionAndRotation(Pos.position, TargetCenter.rotation);
		TargetHolo.Bone.SetPositionAndRotation(TargetCenter_Inverse.position, TargetCenter_Inverse.rotation);
	}

}
