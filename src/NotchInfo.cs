/*
 * Holds per-notch tables. Math fills max_speed by passing each MaxSpeed entry through
 * cGameMgr.DSpeed. GetFullSpeed returns one entry, returns 0 and logs an error for an out-of-range
 * notch, and returns the last entry when no notch is given.
 */
using System;
using UnityEngine;

public class NotchInfo : MonoBehaviour {

	public float[] MaxSpeed;
	[HideInInspector]
	public float[] max_speed;


	public float[] tlk;

	public int[] sound;

	public float[] add;

	public bool IsMath;

	private void Math()
	{
		max_speed.Initialize();
		max_speed = new float[MaxSpeed.Length];

		for(int i=0; i < MaxSpeed.Length; ++i)
		{
			max_speed[i] = cGameMgr.Instance.DSpeed(MaxSpeed[i]);
		}
	}

	public float GetFullSpeed(int notch)
	{
		if (notch < 0 || notch >= max_speed.Length)
		{
			Debug.LogError("GetFullSpeed Err!!");
			return 0;
		}

		return max_speed[notch];
	}

	public float GetFullSpeed()
	{
		return max_speed[max_speed.Length - 1];
	}
}
