/*
 * Animates a selectable icon. Looping cListInter tweens turn Rot and bob PosY1 and PosY2, and a
 * CubeScale tween sizes every Img renderer uniformly. Select sets per-player flags, and
 * ChangeColor maps those flags to a cursor emission color and a scale target. Show, Hide and
 * HideNow restart CubeScale with new steps, and each Update advances whichever tweens are running
 * by cGameMgr.Instance.MgrUpdate.
 */
using UnityEngine;

public class IconRot : MonoBehaviour {

	public Transform Rot;
	public Transform PosY1;
	public Transform PosY2;
	cListInter RotY = new cListInter ();
	cListInter PosY = new cListInter ();
	public float ToAngle = 1080f;
	public float RotTime = 15f;
	public float AddRot = 1f;
	public float PosY_From = 0.5f;
	public float PosY_To = 1.5f;
	public float PosY_Time = 5f;

	public MeshRenderer[] Img;
	public MeshRenderer[] Cur;
	public bool IsFlatRot;
	public bool IsPosY;
	Vector3 scale;
	public BoxCollider mBox;

	cListInter CubeScale = new cListInter();

	public bool Select1P; 		//選択中のプレイヤーが選択してるか
	public bool Select2P; 		//もう一人のプレイヤーが選択してるか
	[Button("debug_select1P","1P選択")]
	public int select1P;
	[Button("debug_select2P","2P選択")]
	public int select2P;
	[Button("EnterScale","選択")]
	public int enter;
	[Button("CanselScale","キャンセル")]
	public int cansel;

	/// <summary>
	/// Flips the 1P flag. It is the method named by the Button attribute on select1P.
	/// </summary>
	void debug_select1P () {
		Select (0, !Select1P);
	}

	void debug_select2P () {
		Select (1, !Select2P);
	}

	// Use this for initialization
	void Awake () {
		RotY.Create (2);
		// RotY goes from 0 up to ToAngle and back to 0, each leg over RotTime, then loops.
		RotY.Set (0, cInter.eInter.eAddSub, 		0, 	ToAngle, RotTime);
		RotY.Set (1, cInter.eInter.eAddSub, ToAngle, 		0, RotTime);
		RotY.SetLoop ();

		PosY.Create (2);
		PosY.Set (0, cInter.eInter.eAddSub, PosY_From, 	PosY_To, PosY_Time);
		// The second step gives only a target, so PosY returns to PosY_From over PosY_Time before
		// looping.
		PosY.Set (1, cInter.eInter.eAddSub, PosY_From, 					PosY_Time);
		PosY.SetLoop ();

		CubeScale.Create (2);
		// Both steps hold 1 and SetEnd is called, so Update skips CubeScale until Show, Hide or a
		// selection restarts it.
		CubeScale.Set (0, 1f);
		CubeScale.Set (1, 1f);
		CubeScale.SetEnd ();
	}

	void SelectScale() {
		// Starting from the current scale lets a tween that is still running continue without a
		// jump.
		float Cscale = CubeScale.Get ();
		CubeScale.Set (0,  cInter.eInter.eSub, Cscale, 1.1f, 0.3f);
		CubeScale.Set (1, cInter.eInter.eSub, 1.1f, 0f);
		CubeScale.ReStart ();
	}

	void DisableScale() {
		float Cscale = CubeScale.Get ();
		CubeScale.Set (0,  cInter.eInter.eSub, Cscale, 1f, 0.3f);
		CubeScale.Set (1, cInter.eInter.eSub, 1f, 0f);
		CubeScale.ReStart ();
	}

	void EnterScale() {
		float Cscale = CubeScale.Get ();
		// The scale pops to 1.2 in 0.15 s and then settles to 1.1, the selected size. CanselScale
		// dips to 0.8 instead.
		CubeScale.Set (0,  cInter.eInter.eAdd, Cscale, 1.2f, 0.15f);
		CubeScale.Set (1, cInter.eInter.eSub, 1.1f, 0.15f);
		CubeScale.ReStart ();
	}

	void CanselScale() {
		float Cscale = CubeScale.Get ();
		CubeScale.Set (0,  cInter.eInter.eAdd, Cscale, 0.8f, 0.15f);
		CubeScale.Set (1, cInter.eInter.eSub, 1.1f, 0.15f);
		CubeScale.ReStart ();
	}

	/// <summary>
	/// デモ用　操作プレイヤー側のキーが押されたかを変更
	/// 　　　　　これから決定キーを押される状態に変更
	/// </summary>
	public void Select (int no, bool flg = true) {
		// A no of 0 is 1P; any other value sets Select2P.
		if (no == 0) {
			Select1P = flg;
		} else {
			Select2P = flg;
		}
		ChangeColor ();
	}

	void ChangeColor() {
		// Both players selecting gives green, 1P alone gives yellow, and 2P alone gives cyan. With
		// neither, the cursors are hidden and the scale goes back to 1.
		if (Select1P && Select2P) {
			SetColor (new Color (0.2f, 1.0f, 0.2f));
		} else
		if (Select1P) {
			SetColor (Color.yellow);
		} else
		if (Select2P) {
			SetColor (Color.cyan);
		} else {
			DisableCur ();
		}
	}

	void SetColor(Color col) {
		for (int i = 0; i < Cur.Length; i++) {
			Cur [i].gameObject.SetActive (true);
			// The color is written to the emission property named by Define.Shader_EmissionColor
			// on each cursor's material.
			Cur [i].material.SetColor (Define.Shader_EmissionColor, col);
		}
		SelectScale ();
	}

	void DisableCur () {
		for (int i = 0; i < Cur.Length; i++) {
			Cur [i].gameObject.SetActive (false);
		}
		DisableScale ();
	}

	// Update is called once per frame
	void Update () {
		if (IsPosY) {
			PosY.UpDate (cGameMgr.Instance.MgrUpdate);
			PosY1.localPosition = new Vector3 (0, PosY.Get (), 0);
			// PosY2 gets the negated value, so it mirrors PosY1 below the center.
			PosY2.localPosition = new Vector3 (0, -PosY.Get (), 0);
		}

		if (IsFlatRot) {
			// The flat spin adds AddRot degrees per frame and does not use MgrUpdate. RotY runs
			// only when IsFlatRot is off and RotY has not ended.
			Rot.Rotate (0, AddRot, 0);
		} else 
		if (!RotY.IsEnd ()) {
			RotY.UpDate (cGameMgr.Instance.MgrUpdate);
			Rot.localRotation = Quaternion.Euler (0, RotY.Get (), 0);
		}

		if (!CubeScale.IsEnd ()) {
			CubeScale.UpDate (cGameMgr.Instance.MgrUpdate);
			UpdateScale ();
		}
	}

	/// <summary>
	/// 現れる 回転 上下　スケール 0.3s
	/// </summary>
	public void Show () {
		RotY.ReStart ();
		PosY.ReStart ();
		// The icon grows from 0 to 1.1 in 0.3 s and then settles to 1 over 0.2 s. UpdateScale
		// applies the start value at once.
		CubeScale.Set (0, cInter.eInter.eAdd,	0, 1.1f, 0.3f);
		CubeScale.Set (1, cInter.eInter.eSub, 1.1f, 1f, 0.2f);
		CubeScale.ReStart ();
		UpdateScale ();
	}

	/// <summary>
	/// 消える　スケール 0.3s
	/// </summary>
	public void Hide () {
		// The icon swells from 1 to 1.1 in 0.2 s and then shrinks to 0 over 0.3 s.
		CubeScale.Set (0, cInter.eInter.eAdd,  1, 1.1f, 0.2f);
		CubeScale.Set (1, cInter.eInter.eSub, 1.1f, 0, 0.3f);
		CubeScale.ReStart ();
		UpdateScale ();
	}

	/// <summary>
	/// すぐ消える
	/// </summary>
	public void HideNow () {
		// Both steps hold 0, so the first UpdateScale already hides the icon.
		CubeScale.Set (0, 0);
		CubeScale.Set (1, 0);
		CubeScale.ReStart ();
		UpdateScale ();
	}

	void UpdateScale () {
		// The same tween value goes on all three axes, so every Img scales uniformly.
		scale.x = CubeScale.Get ();
		scale.y = CubeScale.Get ();
		scale.z = CubeScale.Get ();
		for (int i = 0; i < Img.Length; i++) {
			Img [i].transform.localScale = scale;
		}
	}
}
