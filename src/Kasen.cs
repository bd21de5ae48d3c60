/*
 * Stretches a model along its local Z so that it spans StartPos to EndPos. SetDir fills any
 * missing end from the model's own points and turns to face EndPos, and MathLength then sets the Z
 * scale.
 */
using UnityEngine;

public class Kasen : MonoBehaviour {
	
	public Transform StartPos;
	public Transform EndPos;
	public Transform MdlStartPos;
	public Transform MdlEndPos;
	public float Length;
	public float MdlLength;

	public void MathLength () {
		Length = Vector3.Distance (StartPos.position, EndPos.position);

		//元々のモデルサイズを見る
		transform.localScale = Vector3.one;
		MdlLength = Vector3.Distance (MdlStartPos.position, MdlEndPos.position);

		//モデルの長さ÷何倍にしたいか
		transform.localScale = new Vector3 (1, 1, Length / MdlLength);
	}

	/// <summary>
	/// どこの点同士の距離にするか、最初や最後の方向を設定する
	/// </summary>
	public void SetDir () {
		if (StartPos == null) {
			StartPos = MdlStartPos;
		}
		if (EndPos == null) {
			EndPos = MdlEndPos;
		}

		transform.LookAt (EndPos.position);

		MathLength ();
	}
}
