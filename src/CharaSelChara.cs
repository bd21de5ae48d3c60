/*
 * Moves NameTree's local y through a looping two-segment interpolation, -2 to -1.5 and back,
 * advanced by MgrUpdate each frame; its local x and z stay 0.
 */
using UnityEngine;

public class CharaSelChara : MonoBehaviour {
	public SpriteRenderer Img, NameRender;
	public GameObject NameTree;
	Vector3 name_pos_y=Vector3.zero;
	cListInter NamePosY=new cListInter();
	// Use this for initialization
	void Awake () {
		NamePosY.Create(2);
		NamePosY.Set(0,cInter.eInter.eAddSub, -2f, -1.5f, 2f);
		NamePosY.Set(1,cInter.eInter.eAddSub, -1.5f, -2f, 2f);
		NamePosY.SetLoop(true);
	}

	// Update is called once per frame
	void Update () {
		NamePosY.UpDate(cGameMgr.Instance.MgrUpdate);
		name_pos_y.y = NamePosY.Get();
		NameTree.transform.localPosition = name_pos_y;
	}
}
