using UnityEngine;

/// <summary>
/// Vector2 form of cInter. One curve drives both components.
/// </summary>
[System.Serializable]
public class cInter2D
{
	private cInter m_Per = new cInter();	// progress 0..1 along the current move
	private Vector2 m_From;
	private Vector2 m_To;

	public cInter2D() {}

	/// <summary>Jump to v and stop.</summary>
	public void Set(Vector2 v)
	{
		m_From = v;
		m_To = v;
		m_Per.Set(1f);
	}

	/// <summary>Ease from the current value to `to` over t.</summary>
	public void Set(cInter.eInter type, Vector2 to, float t)
	{
		Set(type, Get(), to, t);
	}

	public void Set(cInter.eInter type, Vector2 from, Vector2 to, float t)
	{
		m_From = from;
		m_To = to;
		m_Per.Set(type, 0f, 1f, t);
	}

	public void UpDate(float dt)
	{
		m_Per.UpDate(dt);
	}

	public bool IsStop()
	{
		return m_Per.IsStop();
	}

	public Vector2 Get()
	{
		if (m_Per.IsStop()) return m_To;
		return m_From + (m_To - m_From) * m_Per.Get();
	}
}
