/*
 * Animates a crossing. Two light groups alternate every FlashTime, and two bars swing back and
 * forth on looping three-step cListInter sequences built in Start. Each Update advances both bars
 * by cGameMgr.Instance.MgrUpdate and writes their values as Euler angles: BarRot1 around Z and
 * BarRot2 around X.
 */
using UnityEngine;

public class Humikiri : MonoBehaviour {

	public GameObject[] Light0;
	public GameObject[] Light1;
	public GameObject BarRot1Object;
	public GameObject BarRot2Object;
	cListInter BarRot1 = new cListInter ();
	cListInter BarRot2 = new cListInter ();
	public float Rot1Start = -1f;
	public float Rot1End = 1f;
	public float Rot1Time = 1f;
	public float Rot2Start = 8f;
	public float Rot2End = -5f;
	public float Rot2Time = 1.5f;
	public float FlashTime = 0.5f;
	public float TimeLine;			//経過時間
	public bool flg;


	// Use this for initialization
	void Start () {
		CreateRot ();
	}

	void CreateRot () {
		BarRot1.Create (3);
		// Step 0 holds Rot1Start with zero time. Steps 1 and 2 head to Rot1End and back to
		// Rot1Start, each over Rot1Time, and the sequence then loops. BarRot2 below follows the
		// same pattern with its own values.
		BarRot1.Set (0, cInter.eInter.eFlat, Rot1Start, 0f);
		BarRot1.Set (1, cInter.eInter.eAddSub, Rot1End, Rot1Time);
		BarRot1.Set (2, cInter.eInter.eAddSub, Rot1Start, Rot1Time);
		BarRot1.SetLoop (true);

		BarRot2.Create (3);
		BarRot2.Set (0, cInter.eInter.eFlat, Rot2Start, 0f);
		BarRot2.Set (1, cInter.eInter.eAddSub, Rot2End, Rot2Time);
		BarRot2.Set (2, cInter.eInter.eAddSub, Rot2Start, Rot2Time);
		BarRot2.SetLoop (true);
	}

	// Update is called once per frame
	void Update () {
		TimeLine += cGameMgr.Instance.MgrUpdate;
		// Leftover time is kept by subtracting FlashTime, so flashes stay evenly spaced.
		if (TimeLine >= FlashTime) {
			UpdateFlash ();
			TimeLine-=FlashTime;
		}

		BarRot1.UpDate (cGameMgr.Instance.MgrUpdate);
		BarRot2.UpDate (cGameMgr.Instance.MgrUpdate);
		BarRot1Object.transform.localRotation = Quaternion.Euler (0, 0, BarRot1.Get ());
		BarRot2Object.transform.localRotation = Quaternion.Euler (BarRot2.Get (), 0, 0);
	}

	void UpdateFlash() {
		for (int i = 0; i < Light0.Length; i++) {
			// Light0 gets !flg and Light1 gets flg, so after each toggle the two groups are in
			// opposite states.
			Light0 [i].SetActive (!flg);
		}
		for (int i = 0; i < Light1.Length; i++) {
			Light1 [i].SetActive (flg);
		}
		flg = !flg;
	}
}
