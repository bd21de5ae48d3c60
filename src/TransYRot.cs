/*
 * Spins about Y by Add times MgrUpdate each frame unless IsStop.
 */
using UnityEngine;

public class TransYRot : MonoBehaviour
{
	public bool IsStop;
	public float Add = 10.0f;

	void Update()
	{
		if (IsStop) return;

		transform.Rotate(0, Add * cGameMgr.Instance.MgrUpdate, 0);

	}
}
