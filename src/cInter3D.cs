using UnityEngine;

/// <summary>
/// Vector3 form of cInter. One curve drives all three components.
/// </summary>
[System.Serializable]
public class cInter3D
{
	private cInter m_Per = new cInter();	// progress 0..1 along the current move
	private Vector3 m_From;
	private Vector3 m_To;
	private Vector3 m_Target;				// end as last given by a caller (before angle unwrapping)

	public cInter3D() {}

	/// <summary>Reset to zero, stopped.</summary>
	public void Set()
	{
		Set(Vector3.zero);
	}

	/// <summary>Jump to v and stop.</summary>
	public void Set(Vector3 v)
	{
		m_From = v;
		m_To = v;
		m_Target = v;
		m_Per.Set(1f);
	}

	/// <summary>Ease from the current value to `to` over t.</summary>
	public void Set(cInter.eInter type, Vector3 to, float t)
	{
		Set(type, Get(), to, t);
	}

	public void Set(cInter.eInter type, Vector3 from, Vector3 to, float t)
	{
		m_From = from;
		m_To = to;
		m_Target = to;
		m_Per.Set(type, 0f, 1f, t);
	}

	/// <summary>
	/// Retarget: when `to` differs from the current end, start a new ease from the current value;
	/// otherwise leave the running ease alone. With angle set (Euler angles), each component takes
	/// the short way round 360.
	/// </summary>
	public void MathChangeEnd(cInter.eInter type, Vector3 to, float t, bool angle)
	{
		if (to.x == m_Target.x && to.y == m_Target.y && to.z == m_Target.z) return;
		Vector3 now = Get();
		Vector3 end = to;
		if (angle)
		{
			end = new Vector3(
				now.x + Mathf.DeltaAngle(now.x, to.x),
				now.y + Mathf.DeltaAngle(now.y, to.y),
				now.z + Mathf.DeltaAngle(now.z, to.z));
		}
		Set(type, now, end, t);
		m_Target = to;
	}

	public void UpDate(float dt)
	{
		m_Per.UpDate(dt);
	}

	public bool IsStop()
	{
		return m_Per.IsStop();
	}

	public Vector3 Get()
	{
		if (m_Per.IsStop()) return m_To;
		return m_From + (m_To - m_From) * m_Per.Get();
	}

	public float Get_X()
	{
		return Get().x;
	}

	public float Get_Y()
	{
		return Get().y;
	}

	public float Get_Z()
	{
		return Get().z;
	}
}
