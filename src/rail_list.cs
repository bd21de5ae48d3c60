using UnityEngine;

// One row of the stage table's rail list: the piece to place and how it joins the track.
public class rail_list
{
	public	int				mdl_no;
	public	int				prev_rail;				// the rail whose end this piece snaps to (-1: none)
	public	int				block;					// BlockNN the piece goes under
	public	Vector3			offsetpos;
	public	Vector3			dir;					// bend at each joint
	public	float			per;					// joint spacing scale
	public	ulong			flg;					// Rail.mRailFlg bits
	public	int				kasenchu_mdl_no;		// 255/-1: the model's pole, 254/-2: none
	public	rail_link[]		r;						// per line of the piece

	// The rails a line comes from and goes on to (rail -1: none).
	public class rail_link
	{
		public	RailPoint	prev = new RailPoint();
		public	RailPoint	next = new RailPoint();
	}
}
