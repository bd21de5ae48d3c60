/*
 * Fans rain settings out to each MoveWindowRain: SetWindowRain maps a level from 0 to 3 onto UV
 * speed, distortion and alpha, each with a change time t, and UpdateProc steps them every frame.
 */
using UnityEngine;

public class TrainWindow : ClassBase
{
	public MoveWindowRain[] mMoveWindowRain;

	public void Init(cGameMgr p)
	{
		SetGameMgr(p);

		for (int i = 0; i < mMoveWindowRain.Length; i++)
		{
			mMoveWindowRain[i].Init();
		}

		now_pow = -1;

		SetRainUV(0.01f, 0.05f, 0.01f, 0.05f, 1.0f);
		SetRainPow(0, 0);
		SetRainAlpha(0, 0);
	}

	public void UpdateProc(float t)
	{
		for (int i = 0; i < mMoveWindowRain.Length; i++)
		{
			mMoveWindowRain[i].UpdateProc(t);
		}
	}

	private float now_pow = -1;
	public void SetWindowRain(int rain_pow)
	{
		// now_pow caches the last applied level so repeats do nothing; Init sets it to -1 so the
		// next level applies. Levels outside 0 to 3 change nothing but are still cached.
		if (rain_pow == now_pow) return;

		if (rain_pow == 0)
		{
			SetRainUV(0.0f, 0.0f, 0.0f, 0.0f, 10.0f);
			SetRainPow(32, 10.0f);
			SetRainAlpha(0f, 15);
		}
		else if (rain_pow == 1)
		{
			SetRainUV(-0.02f, 0.05f, -0.02f, 0.05f, 5.0f);
			SetRainPow(255, 5);
			SetRainAlpha(0.3f, 5);
		}
		else if (rain_pow == 2)
		{
			SetRainUV(-0.02f, 0.5f, -0.02f, 0.5f, 0.5f);
			SetRainPow(255, 0.5f);
			SetRainAlpha(0.4f, 0.5f);
		}
		else if (rain_pow == 3)
		{
			SetRainUV(-0.02f, 0.5f, -0.02f, 0.5f, 0.3f);
			SetRainPow(255, 0.3f);
			SetRainAlpha(0.5f, 0.3f);
		}

		now_pow = rain_pow;
	}

	void SetRainUV(float x, float y, float mask_x, float mask_y, float t)
	{
		for (int i = 0; i < mMoveWindowRain.Length; i++)
		{
			mMoveWindowRain[i].SetUVSpeed(x, y, mask_x, mask_y, t);
		}
	}
	void SetRainPow(float pow, float t)
	{
		for (int i = 0; i < mMoveWindowRain.Length; i++)
		{
			mMoveWindowRain[i].SetDistortion(pow, t);
		}
	}
	void SetRainAlpha(float a, float t)
	{
		for (int i = 0; i < mMoveWindowRain.Length; i++)
		{
			mMoveWindowRain[i].SetAlpha(a, t);
		}
	}
}
