/*
 * Forwards collision enter, stay and exit to ParentBody's BodyHit, BodyStay and BodyExit, but only
 * when the other object carries a TrainCollision and ParentBody is set, as
 * TrainBodyData.SetCollider does.
 */
using UnityEngine;

public class TrainCollision : MonoBehaviour {
	public TrainBody ParentBody;
	public TrainBody.eTrainCollider ColliderType;
	public Collider mCollider;

	TrainCollision p;
	void OnCollisionEnter( Collision other ) {
		p = other.gameObject.GetComponent<TrainCollision>();
		if ( p != null && ParentBody != null ) {
			ParentBody.BodyHit( this, other, p );
		}
	}

	void OnCollisionStay( Collision other ) {
		p = other.gameObject.GetComponent<TrainCollision>();
		if ( p != null && ParentBody != null ) {
			ParentBody.BodyStay( this, other, p );
		}
	}

	void OnCollisionExit( Collision other ) {
		p = other.gameObject.GetComponent<TrainCollision>();
		if ( p != null && ParentBody != null ) {
			ParentBody.BodyExit( this, other, p );
		}
	}
}
