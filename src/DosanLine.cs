using UnityEngine;

// A dosan run: a straight path off the rails, from StartPos to EndPos, that a wheel follows by length.
public class DosanLine
{
	public	int			DataNo;
	public	Transform	StartPos;
	public	Transform	EndPos;
	public	float		Length;
	public	float		MoveLength;		// how far the wheel has gone along it

	// Starts a new run: makes the two end points on first use.
	public void Create()
	{
		if (StartPos == null)
		{
			StartPos = new GameObject("DosanStart").transform;
		}
		if (EndPos == null)
		{
			EndPos = new GameObject("DosanEnd").transform;
		}
		MoveLength = 0;
	}
}
