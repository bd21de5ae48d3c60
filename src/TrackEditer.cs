/*
 * Editor helper for placing and driving a TrainTrack on the rails. Its Button-tagged fields name
 * methods that move the track to a rail position, reverse it, and measure straight-line and
 * along-rail distances. Update drives the track every frame at AddSpeed, and gizmos draw the
 * orientation of each wheel.
 */
using UnityEngine;

public class TrackEditer : MonoBehaviour
{
	public int Rail;
	public int No;
	public float len;
	[Button("_move", "移動")]public int move;

	public TrainTrack mTrack;

	[Button("_setdir", "反転")]public int _dir;
	public int Dir = 1;

	[Range(-4,4)]public float AddSpeed;

	public GameObject StartPos;
	public GameObject EndPos;
	public float Len;
	[Button("_chk_len", "距離測定")]public int _len;

	public Transform RailStartT;
	public Transform RailEndT;
	[Button("_chk_rail_len", "線路距離測定")]public int _rail_len;
	public float rail_len;

	void _move()
	{
		// Rail and No select the rail line from the rail manager, and len is the distance along
		// that line passed to RailPos.
		RailLine rail = cGameMgr.Instance.mRailMgr.GetRailLine( Rail, No );
		if(rail == null)
		{
			Debug.LogError( "RailPos Err!!" );
			return;
		}

		mTrack.InitRailPos( new RailPos( rail, len ) );
	}

	void _setdir()
	{
		// Switches between 1 and -1; a Dir of 0 or below becomes 1.
		if(Dir > 0)
		{
			SetDir( -1 );
		}
		else
		{
			SetDir( 1 );
		}
	}

	public void SetDir( int dir )
	{
		Dir = dir;
		mTrack.ChangeDir( Dir );
	}

	void _chk_len()
	{
		Len = Vector3.Distance( StartPos.transform.position, EndPos.transform.position );
	}

	void _chk_rail_len()
	{
		// Gets the rail position rail_len away from the front wheel, as GetRailPos works it out,
		// and sets the rear wheel there. It then stores both wheel transforms so the magenta gizmo
		// line can connect them.
		RailPos rail_pos = mTrack.FrontWheel.GetRailPos( rail_len );
		mTrack.FrontWheel.PrevWheel.SetRailPos( rail_pos.r, rail_pos.p );
		RailStartT = mTrack.FrontWheel.WheelPos;
		RailEndT = mTrack.FrontWheel.PrevWheel.WheelPos;
	}

	void Update()
	{
		// Calls AddTrack every frame with the manager's time step and the AddSpeed slider value
		// (-4 to 4).
		mTrack.AddTrack( cGameMgr.Instance.MgrUpdate, AddSpeed, false );
	}

	void OnDrawGizmos()
	{
		//Front
		Gizmos.color = Color.blue;
		// Blue lines show the front wheel's up and forward directions from its wheel position,
		// plus its transform's own up direction at 5 units long. The green line marks the next
		// rail.
		Gizmos.DrawLine( mTrack.FrontWheel.GetWheelPos(), mTrack.FrontWheel.GetWheelPos() + mTrack.FrontWheel.GetUp() * 3 );
		Gizmos.DrawLine( mTrack.FrontWheel.GetWheelPos(), mTrack.FrontWheel.GetWheelPos() + mTrack.FrontWheel.transform.forward * 3 );
		Gizmos.DrawLine( mTrack.FrontWheel.transform.position, mTrack.FrontWheel.transform.position + mTrack.FrontWheel.transform.up * 5 );
		if(mTrack.FrontWheel.NextRail != null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawLine( mTrack.FrontWheel.NextRail.transform.position, mTrack.FrontWheel.NextRail.transform.position + mTrack.FrontWheel.NextRail.transform.up * 5 );
		}
		//Prev
		Gizmos.color = Color.red;
		// The red and yellow lines repeat the same drawing for the rear wheel and its next rail.
		Gizmos.DrawLine( mTrack.FrontWheel.PrevWheel.GetWheelPos(), mTrack.FrontWheel.PrevWheel.GetWheelPos() + mTrack.FrontWheel.PrevWheel.GetUp() * 3 );
		Gizmos.DrawLine( mTrack.FrontWheel.PrevWheel.GetWheelPos(), mTrack.FrontWheel.PrevWheel.GetWheelPos() + mTrack.FrontWheel.PrevWheel.transform.forward * 3 );
		Gizmos.DrawLine( mTrack.FrontWheel.PrevWheel.transform.position, mTrack.FrontWheel.PrevWheel.transform.position + mTrack.FrontWheel.PrevWheel.transform.up * 5 );

		if(mTrack.FrontWheel.PrevWheel.NextRail != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine( mTrack.FrontWheel.PrevWheel.NextRail.transform.position, mTrack.FrontWheel.PrevWheel.NextRail.transform.position + mTrack.FrontWheel.PrevWheel.NextRail.transform.up * 5 );
		}

		if(StartPos != null && EndPos != null)
		{
			//len
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine( StartPos.transform.position, EndPos.transform.position );
		}

		//_chk_rail
		if(RailStartT != null && RailEndT != null)
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine( RailStartT.position, RailEndT.position );
		}
	}
}
