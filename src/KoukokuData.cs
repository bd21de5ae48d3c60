/*
 * Holds a MeshRenderer, a material index and a Define.eKoukoku type for other components to read.
 */
using UnityEngine;

public class KoukokuData : MonoBehaviour {

	public MeshRenderer Mesh;
	public int MatIndex;
	public Define.eKoukoku KoukokuType;
}
