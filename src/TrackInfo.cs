// Rail flags read by the trains: bit positions in Rail.mRailFlg (rail_list.flg). Bits 5, 16 and 17
// (Rail.cs) and Rail.RailFlg's 6, 20 and 31 are taken.
public class TrackInfo
{
	public enum eTrackFlg
	{
		eTrackFlg_NoDrift		= (int)Define.eRailFlg.RAIL_FLG_NO_DRIFT,	// 0: drifting here crashes
		eTrackFlg_Bridge		= (int)Define.eRailFlg.pRAIL_FLG_BRIDGE,	// 1: a bridge
		eTrackFlg_OneWheelNG	= 2,		// no one-wheel drift on any line
		eTrackFlg_OneWheelNG_L	= 3,		// no one-wheel drift on line 0
		eTrackFlg_OneWheelNG_R	= 4,		// no one-wheel drift on the other lines
		eTrackFlg_CPU_L			= 7,		// the CPU changes line to the left
		eTrackFlg_CPU_L_Move	= 8,		// the CPU moves over to the left
		eTrackFlg_CPU_R			= 9,
		eTrackFlg_CPU_R_Move	= 10,
		eTrackFlg_CPU_Center	= 11,		// the CPU goes back to the middle
		eTrackFlg_CPU_Side		= 12,		// the CPU goes to its preferred side
		eTrackFlg_Fork			= 13,		// a switch: no drift onto the line beside
	}
}
