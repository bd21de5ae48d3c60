using UnityEngine;

/// <summary>
/// A chain of cInter segments played in order. Time left over at the end of a segment carries
/// into the next one; with loop on, the chain wraps from the last segment back to the first.
/// </summary>
[System.Serializable]
public class cListInter
{
	private cInter[] m_List = new cInter[0];	// segments (holders of type, from, to and time)
	private int m_No;							// current segment
	private float m_Time;						// time spent in the current segment
	private bool m_Loop;
	private bool m_End;

	/// <summary>Called on each move to the next segment (also on a loop wrap) and at the end.</summary>
	[System.NonSerialized]
	public System.Action NextAction;

	public cListInter() {}

	/// <summary>Allocate n segments (each 0, zero time) and rewind to the first.</summary>
	public void Create(int n)
	{
		m_List = new cInter[n];
		for (int i = 0; i < n; i++)
		{
			m_List[i] = new cInter();
		}
		ReStart();
	}

	public void Set(int idx, cInter.eInter type, float from, float to, float t)
	{
		m_List[idx].Set(type, from, to, t);
	}

	/// <summary>A segment starting where the previous segment ends (segment 0: the current value).</summary>
	public void Set(int idx, cInter.eInter type, float to, float t)
	{
		float from = (idx > 0) ? m_List[idx - 1].GetLast() : Get();
		m_List[idx].Set(type, from, to, t);
	}

	/// <summary>A constant segment of zero time.</summary>
	public void Set(int idx, float v)
	{
		m_List[idx].Set(v);
	}

	public void SetLoop(bool flg = true)
	{
		m_Loop = flg;
	}

	/// <summary>Park at the end: IsEnd is true and Get returns the last value.</summary>
	public void SetEnd()
	{
		if (m_List.Length == 0) return;
		m_No = m_List.Length - 1;
		m_Time = m_List[m_No].GetAllTime();
		m_End = true;
	}

	/// <summary>Play again from the first segment.</summary>
	public void ReStart()
	{
		m_No = 0;
		m_Time = 0f;
		m_End = false;
	}

	public bool IsEnd()
	{
		return m_End || m_List.Length == 0;
	}

	public void UpDate(float dt)
	{
		if (IsEnd()) return;
		m_Time += dt;
		while (!m_End)
		{
			float len = m_List[m_No].GetAllTime();
			if (m_Time < len) break;
			if (m_No + 1 < m_List.Length)
			{
				m_Time -= len;
				m_No++;
			}
			else if (m_Loop && TotalTime() > 0f)
			{
				m_Time = (m_Time - len) % TotalTime();
				m_No = 0;
			}
			else
			{
				m_Time = len;
				m_End = true;
			}
			if (NextAction != null) NextAction();
		}
	}

	public float Get()
	{
		if (m_List.Length == 0) return 0f;
		cInter seg = m_List[m_No];
		if (m_End || m_Time >= seg.GetAllTime()) return seg.GetLast();
		return seg.GetPer(m_Time / seg.GetAllTime());
	}

	/// <summary>The end value of the last segment.</summary>
	public float GetLast()
	{
		if (m_List.Length == 0) return 0f;
		return m_List[m_List.Length - 1].GetLast();
	}

	private float TotalTime()
	{
		float all = 0f;
		for (int i = 0; i < m_List.Length; i++)
		{
			all += m_List[i].GetAllTime();
		}
		return all;
	}
}
