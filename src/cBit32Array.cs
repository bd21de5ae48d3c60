using UnityEngine;

using System;

/// <summary>
/// Bit32配列
/// </summary>
///	<remarks>
///	<para>Bit32配列型のフラグ管理クラス</para>
///	</remarks>
[Serializable]
public class cBit32Array {
	/// <summary>
	/// Flag p lives in element p / 32 at bit p % 32. For example, p 37 is element 1, bit 5.
	/// </summary>
	private cBit32[] m_BitArray;
	private int m_Flg_Cnt;							// フラグ数

	public cBit32Array(int cnt) {
		Create(cnt);
	}
	
	/// <summary>
	/// 作成
	/// </summary>
	///	<remarks>
	///	<para>引数	: cnt			配列数</para>
	///	<para>戻り値	: 無し</para>
	///	</remarks>
	public void Create(int cnt) {
		// A second Create is refused, so the size is fixed after construction.
		if (m_BitArray != null) {
			Debug.LogError("cBit32Array::Create");
			return;
		}
		
		m_Flg_Cnt = cnt;
		// A cnt of 0 or less leaves the array null and the count at that value. Range checks then
		// reject every index.
		if (m_Flg_Cnt > 0) {
			m_BitArray = new cBit32[m_Flg_Cnt];
			for (int i = 0; i < m_Flg_Cnt; i++) {
				m_BitArray[i] = new cBit32();
			}
		}
	}

	/// <summary>
	/// データ初期化
	/// </summary>
	///	<remarks>
	///	<para>引数	: 無し</para>
	///	<para>戻り値	: 無し</para>
	///	</remarks>
	public void Init() {
		for (int i = 0; i < m_Flg_Cnt; i++) {
			m_BitArray[i].Init();
		}
	}
	
	/// <summary>
	/// フラグのチェック
	/// </summary>
	///	<remarks>
	///	<para>フラグのチェックを行う</para>
	///	<para>引数1	: p				フラグの位置</para>
	///	<para>戻り値	: bool			true		指定フラグはONになっている</para>
	///	<para>			  bool			false		指定フラグはオフになっている</para>
	///	</remarks>
	public bool ChkFlg(int p) {
		int no   = p / 32;
		int bit  = p % 32;
		
		if (no < 0 || no >= m_Flg_Cnt) {
			Debug.LogError("cBit32Array::ChkFlg");
			return false;
		}
		
		// 1u << bit is a 32-bit shift, so only bits 0 to 31 of each element are addressed through
		// positions (unsigned, so bit 31 does not sign-extend into bits 32 to 63).
		return m_BitArray[no].ChkFlg(1u << bit);
	}

	public ulong GetFlg(int no)
	{
		if (no < 0 || no >= m_Flg_Cnt) {
			Debug.LogError("cBit32Array::GetFlg");
			return 0;
		}

		return m_BitArray[no].GetFlg();
	}

	public void Set(int p, ulong flg)
	{
		// Here p is an element index, not a flag position, and the whole element is replaced.
		m_BitArray[p].Set(flg);
	}

	/// <summary>
	/// フラグの設定
	/// </summary>
	///	<remarks>
	///	<para>フラグの設定を行う</para>
	///	<para>引数1	: p				フラグの位置</para>
	///	<para>引数2	: flg			フラグ</para>
	///	<para>戻り値	: 無し</para>
	///	</remarks>
	public void SetFlg(int p, bool flg)
	{
		int no  = p / 32;
		int bit = p % 32;
		
		if (no < 0 || no >= m_Flg_Cnt) {
			Debug.LogError("cBit32Array::SetFlg");
			return;
		}

		m_BitArray[no].SetFlg(1u << bit, flg);
	}

	/// <summary>
	/// ビットデータのポインタ
	/// </summary>
	///	<remarks>
	///	<para>引数	: 無し</para>
	///	<para>戻り値	: cBit32		ビットデータ</para>
	///	</remarks>
	public cBit32 pBit(int no)
	{
		if (no < 0 || no >= m_Flg_Cnt) {
			Debug.LogError("cBit32Array pBit Err");
			return null;
		}

		// Returns the shared element, so changes through it affect this array.
		return m_BitArray[no];
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	///	<remarks>
	///	<para>引数	: 無し</para>
	///	<para>戻り値	: 無し</para>
	///	</remarks>
	private void Release()
	{
		m_BitArray = null;
		m_Flg_Cnt  = 0;
	}
}
