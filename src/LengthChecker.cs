/*
 * Measures how far a target sits from this object and sets LenPer, a length ratio. The target is
 * Target_From or Target_To, or a point lerped between them by the TargetPer tween that MoveStart
 * starts. SetLength and SetAllowance place tPos, tMin and tMax along local Z. Chk uses the
 * distances from tMin and tMax to tell which side the target is on, and leaves LenPer at 1 inside
 * the allowance.
 */
using UnityEngine;

public class LengthChecker : MonoBehaviour {

	public int CheckerType;

	public Transform Target_From;
	public Transform Target_To;
	public Transform LerpTarget;	//中間点
	public Transform tRot;
	public Transform tPos;
	public Transform tMin;
	public Transform tMax;

	public cInter TargetPer = new cInter();

	public float TargetLength;
	public float tPosMin;
	public float tPosMax;
	public float SubLength;
	public float LenPer;
	public float Length;		//0,0,0に
	public float Allowance;	//６つ子同士の許容範囲

	public float RangeOver = 0.3f;
	public float SubPer = 0.2f;

	Vector3 pos = Vector3.zero;

	public void InitTargetPer () {
		// A value of 0 makes Chk aim at Target_From.
		TargetPer.Set (0);
	}

	public void MoveStart (cInter.eInter inter, float t) {
		// TargetPer runs from 0 to 1 over t, so Chk moves its aim from Target_From to Target_To.
		TargetPer.Set (inter, 0, 1, t);
	}

	public void SetLength (float len) {
		Length = len;
		pos.z = Length;
		tPos.localPosition = pos;
	}

	public void SetAllowance (float p) {
		Allowance = p;
		pos.z = Allowance;
		tMax.localPosition = pos;
		pos.z = -Allowance;
		tMin.localPosition = pos;
	}

	public void Chk (float t) {
		if (Target_From == null) {
			return;
		}

		if (!TargetPer.IsStop ()) {
			TargetPer.UpDate (t);
		}

		// At exactly 0 or 1 the end transforms are used directly. In between, LerpTarget is moved
		// to the blended point while tRot still faces Target_To.
		if (TargetPer.Get () == 0) {
			tRot.LookAt (Target_From);
			TargetLength = 		Vector3.Distance (transform.position, Target_From.position);
			tPosMin = 			Vector3.Distance (tMin.position, Target_From.position);
			tPosMax = 			Vector3.Distance (tMax.position, Target_From.position);
		} else
		if (TargetPer.Get () == 1) {
			tRot.LookAt (Target_To);
			TargetLength = 		Vector3.Distance (transform.position, Target_To.position);
			tPosMin = 			Vector3.Distance (tMin.position, Target_To.position);
			tPosMax = 			Vector3.Distance (tMax.position, Target_To.position);
		} else {
			LerpTarget.position = Vector3.Lerp (Target_From.position, Target_To.position, TargetPer.Get ());
			tRot.LookAt (Target_To);
			TargetLength = 		Vector3.Distance (transform.position, LerpTarget.position);
			tPosMin = 			Vector3.Distance (tMin.position, LerpTarget.position);
			tPosMax = 			Vector3.Distance (tMax.position, LerpTarget.position);
		}
		SubLength = TargetLength - Length;
		// tPosMin greater than tPosMax means the target lies nearer the tMax side. When the two
		// are equal, LenPer is left unchanged.
		if (tPosMin > tPosMax) {
			if (TargetLength > Length) {
				if (SubLength < Allowance) {
					LenPer = 1f;
				} else {
					// For example, with TargetLength 12, Length 10, Allowance 1 and SubPer 0.2,
					// SubLength is 2 and LenPer is 1.4.
					LenPer = 1f + (SubLength * SubPer);
				}
			} else {
				if (SubLength < Allowance) {
					LenPer = 1;
				}
			}
		} else
		if (tPosMax > tPosMin) {
			if (TargetLength < Length) {
				if (SubLength > -Allowance) {
					LenPer = 1f;
				} else {
					// Here SubLength is negative. For example, -3 with SubPer 0.2 gives a LenPer
					// of 0.4, which shortens the result.
					LenPer = 1f + (SubLength * SubPer);
				}
			} else {
				if (SubLength > -Allowance) {
					LenPer = 1;
				}
			}
		}
	}
}
