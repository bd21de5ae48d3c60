/*
 * Holds one model template with a bit-flag word. ChkFlg is true when any bit of the mask is set,
 * so a combined mask tests for any of its flags. SetFlg sets the mask's bits, or clears only those
 * bits when passed false.
 */
using UnityEngine;

public class MdlInfo : MonoBehaviour {

	public GameObject MdlPrefab;
	public int KasenChu;
	public ulong MdlFlg;

	public const ulong MDL_FLG_NONE = 0;

	public const ulong MDL_FLG_AMB = 1 << 3;

	public const ulong MDL_FLG_BRIDGH = 1 << 5;

	//探索対象外
	public const ulong MDL_FLG_NO_SEARCH_DRI = 1 << 8;

	//1m/sで再生速度1
	public const ulong MDL_FLG_FRY_ONE_DRI = 1 << 12;


	//1m/sで再生速度1
	public const ulong MDL_FLG_FRY_L_ONE_DRI = 1 << 13;


	//1m/sで再生速度1
	public const ulong MDL_FLG_FRY_R_ONE_DRI = 1 << 14;


	//1m/sで再生速度1
	public const ulong MDL_FLG_FRY_DRI = 1 << 15;

    public bool ChkFlg(ulong flg)
    {
        return (MdlFlg & flg) != 0;
    }

    public void SetFlg(ulong flg, bool b = true)
    {
        if (b)
        {
            MdlFlg |= flg;
        }
        else
        {
            MdlFlg &= ~flg;
        }

   }
}
