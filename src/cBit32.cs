using UnityEngine;

using System;

/// <summary>
/// Bit32
/// </summary>
///	<remarks>
///	<para>Bit32型のフラグ管理クラス</para>
///	</remarks>
[Serializable]
public class cBit32 {
	/// <summary>
	/// Stored as a 64-bit ulong, so masks above bit 31 are kept too.
	/// </summary>
	private ulong m_Flg;										// フラグデータ格納

	public cBit32()												{}
	
	/// <summary>
	/// データ初期化
	/// </summary>
	///	<remarks>
	///	<para>引数	: 無し</para>
	///	<para>戻り値	: 無し</para>
	///	</remarks>
	public void Init() {
		m_Flg = 0;
	}
	
	/// <summary>
	/// フラグのチェック
	/// </summary>
	///	<remarks>
	///	<para>フラグのチェックを行う</para>
	///	<para>引数1	: flg			チェックするフラグ</para>
	///	<para>戻り値	: bool			true		ONになっているフラグがある</para>
	///	<para>			  bool			false		指定のフラグはオフになっている</para>
	///	</remarks>
	public bool ChkFlg(ulong flg) {
		// Returns true if any bit of the mask is set, not only when all of them are.
		return ((m_Flg & flg) != 0);
	}
	
	/// <summary>
	/// フラグの設定
	/// </summary>
	///	<remarks>
	///	<para>フラグの設定を行う</para>
	///	<para>引数1	: flg			設定するフラグ</para>
	///	<para>引数2	: b				true	指定フラグをON</para>
	///	<para>			  b				false	指定フラグをOFF</para>
	///	<para>戻り値	: 無し</para>
	///	</remarks>
	public void SetFlg(ulong flg, bool b = true)
	{
		if (b) {
			m_Flg |= flg;
		} else {
			// With b false, every bit in the mask is cleared.
			m_Flg &= ~flg;
		}
	}

	public ulong GetFlg()
	{
		return m_Flg;
	}

	public void Set(ulong f)
	{
		// Overwrites all bits at once, unlike SetFlg which only touches the masked bits.
		m_Flg = f;
	}
}
