/*
 * Places objects between two points. The static Set blends two transforms into the shared Rot and
 * Pos. MathPos positions this object, turns it toward a target, and moves LookPos forward by a
 * clamped fraction of the distance to that target.
 */
using UnityEngine;

public class TrackSpring : MonoBehaviour
{
	public Transform LookPos;
	static public Quaternion Rot;
	static public Vector3 Pos;
	static public Transform MathPoint;

	Vector3 pos = Vector3.zero;

	static public void Set( Transform From, Transform To, Vector3 offset, float per )
	{
		Rot = Quaternion.Lerp( From.rotation, To.rotation, per );
		Pos = Vector3.Lerp( From.position, To.position, per ) + offset;
	}

	public void MathPos( Vector3 from_pos, Vector3 to_pos, Vector3 offset, float pos_per, Transform look_pos, float look_per, float max, float min )
	{
		transform.position = Vector3.Lerp( from_pos, to_pos, pos_per ) + offset;
		transform.LookAt( look_pos );
		// For example, distance 10 and look_per 0.5 give 5, which a max of 3 cuts to 3.
		pos.z = Vector3.Distance( transform.position, look_pos.position ) * look_per;
		if(pos.z > max)
		{
			pos.z = max;
		}
		else if(pos.z < min)
		{
			pos.z = min;
		}
		LookPos.localPosition = pos;
	}
}
