/*
 * Blinks a signal. Each time FlashTime of manager time has passed, it toggles the light objects
 * and switches each mesh's emission between bright and dim.
 */
using UnityEngine;

public class TQSignal0 : MonoBehaviour
{
	public GameObject[] LightTree;
	public MeshRenderer[] LightMesh;
	public int[] MatIndex;
	public Color[] LightColor;
	public float FlashTime = 0.5f;
	public float TimeLine;
	public bool flg;

	void Update()
	{
		TimeLine += cGameMgr.Instance.MgrUpdate;
		if(TimeLine >= FlashTime)
		{
			UpdateFlash();
			// Subtracting FlashTime instead of setting the timer to zero carries any overshoot
			// into the next period.
			TimeLine -= FlashTime;
		}
	}

	void UpdateFlash()
	{
		for(int i=0;i<LightTree.Length;i++)
		{
			if(LightTree[i] == null)
			{
				Debug.LogError( name + " LightTree Null!! " + i );
				continue;
			}
			LightTree[i].SetActive( !flg );
		}

		// The objects were set to the opposite of the old flag, so after this flip they are active
		// exactly when flg is true, which is also when the emission is bright.
		flg = !flg;

		for(int i=0;i<LightMesh.Length;i++)
		{
			if(LightTree[i] == null)
			{
				continue;
			}
			if(flg)
			{
				LightMesh[i].materials[ MatIndex[i] ].SetColor( Define.Shader_EmissionColor, LightColor[i] * 1.3f );
			}
			else
			{
				LightMesh[i].materials[ MatIndex[i] ].SetColor( Define.Shader_EmissionColor, LightColor[i] * 0.1f );
			}
		}
	}
}
