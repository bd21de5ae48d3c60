/*
 * Optionally swaps a MeshRenderer's materials for an Inspector-set array during Awake.
 */
using UnityEngine;

public class Materials : MonoBehaviour {
	public Material[] MatList;
	public MeshRenderer Mesh;
	public bool SetMatFlg = false;
	
    void Awake ()
    {
		if(SetMatFlg && Mesh != null)
		{
			Mesh.materials = MatList;
		}
	}	
}
