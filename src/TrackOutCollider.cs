/*
 * Computes a signed side value at the train's front. ChkOut puts the collider at the front wheel
 * and pushes it forward by an amount set by the requested distance. It then walks up to three rail
 * segments ahead until the line between two rail points hits the collider. The hit's flat
 * distances to the right and left markers give the value, scaled by Carbe and pulled toward zero
 * by the rail's StartKnt. Init or ChangeParentTrack must set the wheel before ChkOut is called.
 */
using UnityEngine;

public class TrackOutCollider : MonoBehaviour
{
	public TrainOrgInfo mOrgInfo;
	public BoxCollider Col;
	Vector3 local_col_pos = Vector3.zero;
	public Transform ColR;
	public Transform ColL;
	public TrainTrack mTrack;
	public TrainWheel mWheel;

	public RaycastHit HitPos;
	public Vector3 hit_pos;
	public Vector3 RPos;
	public Vector3 LPos;
	public float RLen;
	public float LLen;
	public float ret;

	public bool GetTrackFlg = false;

	public float OutPer = 2;
	public float KntPer = 0.01f;

	public TrainBody mBody;
	/*
	 * 
	 * 解析用！！
	 *  
	 */
	public float LR = 0;
	public float KNT = 0;

	public void Init()
	{
		OutPer = mOrgInfo.TrackOutPer;
		KntPer = mOrgInfo.TrackKntPer;

		if(mTrack != null) { return; }
		mBody = this.transform.parent.GetComponent<TrainBody>();
		if(mBody == null) { return; }
		// If the body's first track copies another track, the parent track is used instead.
		mTrack = mBody.m_Track[0];
		if(mTrack.CopyParentTrack != null)
		{
			mTrack = mTrack.CopyParentTrack;
		}
		mWheel = mTrack.FrontWheel;
	}

	public void ChangeParentTrack( TrainTrack parent )
	{
		mTrack = parent;
		mWheel = mTrack.FrontWheel;
	}

	public void UpdatePos()
	{
		transform.position = mWheel.WheelPos.position;
		transform.rotation = mWheel.NowRail.transform.rotation;
	}

	public float ChkOut( float add_pos )
	{
		UpdatePos();
		// The forward offset scales with add_pos; for example, add_pos 3 and OutPer 2 place the
		// collider 6 units ahead.
		local_col_pos.z = add_pos * OutPer;
		Col.transform.localPosition = local_col_pos;
		return ChkRail( mWheel.NowRail, 2 );
	}

	RailLine chk_rail;
	float ChkRail( RailLine r, int next_cnt, bool is_prev = false )
	{
		if(is_prev)
		{
			if(r == null || r.Prev == null || r.Prev.Count <= 0 || r.Prev[0] == null)
			{
				if(r != null)
				{
					Debug.LogError( r.Parent.name );
				}
				return 0;
			}
			chk_rail = r.Prev[0];
		}
		else
		{
			if(r == null || r.Next == null || r.Next.Count <= 0 || r.Next[0] == null)
			{
				if(r != null)
				{
					Debug.LogError( r.Parent.name );
				}
				return 0;
			}
			chk_rail = r.Next[0];
		}
		// Starting from 2, the rails are tested at counts 2, 3 and 4, and the method returns 0 at
		// count 5.
		if(next_cnt > 4) { return 0; }

		// Only colliders on this object's layer count, so the segment between two neighbouring
		// rail positions has to cross this box.
		if( Physics.Linecast( r.transform.position, chk_rail.transform.position, out HitPos, 1 << this.gameObject.layer ) )
		{
			if(r.Parent.JointDir.y == 0) { return 0; }

			RPos = ColR.position;
			LPos = ColL.position;
			RPos.y = 0;
			LPos.y = 0;
			hit_pos = HitPos.point;
			hit_pos.y = 0;
			RLen = Vector3.Distance( RPos, hit_pos );
			LLen = Vector3.Distance( LPos, hit_pos );
			// Heights are zeroed so only horizontal distance counts. The value is positive when
			// the hit is nearer the right marker; for example, L 1.5, R 0.5 and Carbe 1 give 1.0.
			ret = ( LLen - RLen ) * mOrgInfo.Carbe;
			LR = ret;
			KNT = r.Parent.StartKnt;
			if(r.Parent.JointDir.y != 0)
			{
  				// Outside a ±0.01 dead zone, the size of StartKnt times KntPer is taken off the
  				// value's size, stopping at zero. For example, ret 0.3, StartKnt 10 and KntPer
  				// 0.01 give 0.2.
  				if( ret < -0.01f )
				{
					if( r.Parent.StartKnt > 0 )
					{
						ret += r.Parent.StartKnt * KntPer;
					}
					else if( r.Parent.StartKnt < 0 )
					{
						ret -= r.Parent.StartKnt * KntPer;
					}
					if(ret > 0) { ret = 0; }
				}
				else if( ret > 0.01f )
				{
					if( r.Parent.StartKnt < 0 )
					{
						ret += r.Parent.StartKnt * KntPer;
					}
					else if( r.Parent.StartKnt > 0 )
					{
						ret -= r.Parent.StartKnt * KntPer;
					}
					if(ret < 0) { ret = 0; }
				}
			}

			if(ret > 0.6f || ret < -0.6f)
			{
				Debug.Log( "ChkRail!!" + ret );
			}

			return ret;
		}

		next_cnt++;
		return ChkRail( chk_rail, next_cnt );
	}
}
