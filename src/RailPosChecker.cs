/*
 * Aligns a small rig to a parent and a target, and tests one segment against colliders on this
 * object's layer. Set copies the parent's pose, turns Rot toward the target and sets Pos's local
 * z. Chk turns the object and collider on only around a single linecast.
 */
using UnityEngine;

public class RailPosChecker : MonoBehaviour {

	public Transform Rot;
	public Transform Pos;

	public BoxCollider Col;
	public Transform TargetTransform;
	public Transform TargetPos;
	private RaycastHit HitPos;

	public Transform StartPos;
	public Transform EndPos;

	private Vector3 target_localpos = Vector3.zero;
	private Vector3 local_pos = Vector3.zero;

	private void Awake ()
	{
		// Kept off so the collider stays out of physics queries until Chk turns it on.
		Col.enabled = false;
	}

	public void Set(Transform parent,Transform target,float pos,float len)
	{
		TargetTransform.position = target.position;
		TargetTransform.rotation = target.rotation;
		target_localpos.z = pos;
		TargetPos.localPosition = target_localpos;

		Set(parent,TargetPos,len);
	}


	public void Set(Transform parent,Transform target,float len)
	{
		//成分0と、親をセットして
		this.transform.position = parent.position;
		this.transform.rotation = parent.rotation;

		Rot.LookAt(target);
		local_pos.z = len;
		Pos.localPosition = local_pos;
	}

	public Vector3 Chk(Vector3 start_pos,Vector3 end_pos)
	{
		StartPos.position = start_pos;
		EndPos.position = end_pos;
		gameObject.SetActive(true);
		Col.enabled = true;

		//ここで当たり判定して
		if(Physics.Linecast(start_pos,end_pos,out HitPos,1 << gameObject.layer))
		{
			gameObject.SetActive(false);
			return HitPos.point;
		}
		else
		{
			Col.enabled = false;
			gameObject.SetActive(false);
			return Vector3.zero;
		}
	}
}
