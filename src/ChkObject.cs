/*
 * Only holds TextMesh and MeshRenderer references; no behavior of its own.
 */
using UnityEngine;

public class ChkObject : MonoBehaviour {
	public TextMesh mTextMesh=null;
	public MeshRenderer mMesh=null;
}
