using UnityEngine;

/// <summary>
/// One-value easing interpolator driven by elapsed time.
/// A fresh one is stopped at 0. A time of 0 or less jumps straight to the end.
/// </summary>
[System.Serializable]
public class cInter
{
	/// <summary>
	/// Curve shapes. Scripts and prefabs store these as numbers, so keep the order.
	/// </summary>
	public enum eInter
	{
		eFlat,		// linear
		eAdd,		// ease-in, accelerating (quadratic)
		eSub,		// ease-out, decelerating (quadratic)
		eAddSub,	// ease-in-out
		eSubAdd,	// ease-out-in
		eAdd4,		// strong ease-in (power 4)
		eAddSub2,	// stronger ease-in-out (cubic)
		eSub2,		// stronger ease-out (cubic)
	}

	private eInter m_Type = eInter.eFlat;
	private float m_From;
	private float m_To;
	private float m_Target;		// end as last given by a caller (before any angle unwrapping)
	private float m_AllTime;	// length of the current move, 0 after a jump
	private float m_Time;		// time spent in the current move
	private bool m_Loop;

	public cInter() {}

	/// <summary>Reset to 0, stopped.</summary>
	public void Set()
	{
		Set(0f);
	}

	/// <summary>Jump to v and stop.</summary>
	public void Set(float v)
	{
		Set(eInter.eFlat, v, v, 0f);
	}

	/// <summary>Ease from the current value to `to` over t.</summary>
	public void Set(eInter type, float to, float t)
	{
		Set(type, Get(), to, t);
	}

	public void Set(eInter type, float from, float to, float t)
	{
		m_Type = type;
		m_From = from;
		m_To = to;
		m_Target = to;
		m_AllTime = (t > 0f) ? t : 0f;
		m_Time = 0f;
	}

	/// <summary>Like Set(type, to, t), but a move with the same end and time keeps running.</summary>
	public void SetChkFrame(eInter type, float to, float t)
	{
		if (to == m_Target && Mathf.Max(t, 0f) == m_AllTime) return;
		Set(type, to, t);
	}

	/// <summary>
	/// Retarget: when `to` differs from the current end, start a new ease from the current value;
	/// otherwise leave the running ease alone. With angle set, the short way round 360 is taken.
	/// </summary>
	public void MathChangeEnd(eInter type, float to, float t, bool angle)
	{
		if (to == m_Target) return;
		float now = Get();
		float end = angle ? now + Mathf.DeltaAngle(now, to) : to;
		Set(type, now, end, t);
		m_Target = to;
	}

	/// <summary>
	/// Retarget to `to` (see MathChangeEnd); t is the time of the new ease. A value resting at 0
	/// (as a fresh one does) has nothing to ease from and starts at `to`, so a divisor eased with
	/// it (TrainOrg.CPUSpeedAdd, CPUBreake) never passes through 0.
	/// </summary>
	public void ChangeEnd(eInter type, float to, float t)
	{
		if (m_Target == 0f && IsStop()) { Set(to); return; }
		MathChangeEnd(type, to, t, false);
	}

	/// <summary>Move the end by `add` (so repeated calls add up), easing from the current value.</summary>
	public void AddEnd(eInter type, float add, float t)
	{
		MathChangeEnd(type, m_To + add, t, false);
	}

	/// <summary>With loop on, reaching the end wraps back to the start.</summary>
	public void SetLoop(bool flg)
	{
		m_Loop = flg;
	}

	public void UpDate(float dt)
	{
		if (IsStop()) return;
		m_Time += dt;
		if (m_Time >= m_AllTime)
		{
			// Time past the end lands on the end, or carries over when looping.
			m_Time = m_Loop ? m_Time % m_AllTime : m_AllTime;
		}
	}

	public bool IsStop()
	{
		return !(m_Time < m_AllTime);
	}

	public float Get()
	{
		if (m_Time >= m_AllTime) return m_To;
		return GetPer(m_Time / m_AllTime);
	}

	/// <summary>The end value of the current move.</summary>
	public float GetLast()
	{
		return m_To;
	}

	public float GetAllTime()
	{
		return m_AllTime;
	}

	/// <summary>Value of the current move at fraction rate (0 = start, 1 = end).</summary>
	public float GetPer(float rate)
	{
		if (rate >= 1f) return m_To;
		return m_From + (m_To - m_From) * Ease(m_Type, Mathf.Clamp01(rate));
	}

	private static float Ease(eInter type, float p)
	{
		float q = 1f - p;
		switch (type)
		{
			case eInter.eAdd:		return p * p;
			case eInter.eSub:		return 1f - q * q;
			case eInter.eAddSub:	return (p < 0.5f) ? 2f * p * p : 1f - 2f * q * q;
			case eInter.eSubAdd:
				{
					float r = 2f * p - 1f;
					return (p < 0.5f) ? 0.5f - 0.5f * r * r : 0.5f + 0.5f * r * r;
				}
			case eInter.eAdd4:		return p * p * p * p;
			case eInter.eAddSub2:	return (p < 0.5f) ? 4f * p * p * p : 1f - 4f * q * q * q;
			case eInter.eSub2:		return 1f - q * q * q;
			default:				return p;
		}
	}
}
