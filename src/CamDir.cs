using UnityEngine;

public class CamDir : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Camera.main can be null between scenes, so the object just keeps its last facing.
		if (Camera.main != null) {
			transform.LookAt(Camera.main.transform.position);
		}
	}
}
