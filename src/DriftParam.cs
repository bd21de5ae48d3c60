// A line change (drift) waiting for one bogie: tried again until chk_frame runs out.
public class DriftParam
{
	public	float	chk_frame;		// frames left to try; 0 or less: nothing waits
	public	bool	jump_flg;
	public	float	move_frame;
	public	float	jump_h;
	public	bool	is_back;
	public	int		lr;				// 1: right, -1: left

	public void Set(float chk_frame, bool jump_flg, float move_frame, float jump_h, bool is_back, int lr)
	{
		this.chk_frame = chk_frame;
		this.jump_flg = jump_flg;
		this.move_frame = move_frame;
		this.jump_h = jump_h;
		this.is_back = is_back;
		this.lr = lr;
	}
}
