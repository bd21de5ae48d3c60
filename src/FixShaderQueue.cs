/*
 * Raises this object's shared material render queue by AddQueue at start, or, without a Renderer,
 * its Projector material's queue 0.1 seconds later.
 */
using UnityEngine;

public class FixShaderQueue : MonoBehaviour {
	
	Renderer rend;
	public int AddQueue = 1;
	void Start ()
	{
		rend = GetComponent<Renderer>();
		if(rend!=null)
		{
			rend.sharedMaterial.renderQueue += AddQueue;
		}
		else
		{
			Invoke("SetProjectorQueue", 0.1f);
		}
	}
	void SetProjectorQueue()
	{
		GetComponent<Projector>().material.renderQueue += AddQueue;
	}
	void OnDisable () {
		if(rend!=null)
		{
			// -1 makes the material use its shader's own queue again.
			rend.sharedMaterial.renderQueue = -1;
		}
	}
}
