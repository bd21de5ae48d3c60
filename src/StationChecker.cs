/*
 * Once BaseChk(t) passes, it returns the station data if pos lies inside the box. It then hands
 * the check to Next and disables itself. Otherwise it updates the distance and returns null.
 */
using UnityEngine;

public class StationChecker : HitChecker
{
	public StationData p;
	public StationChecker Next;

	public StationData Chk( float t, Vector3 pos )
	{
		if( !BaseChk( t ) )
		{
			return null;
		}
		if( mBox.bounds.Contains( pos ) )
		{
			if(Next != null)
			{
				Next.ChkStart();
			}
			this.gameObject.SetActive( false );
			return p;
		}

		GetDistance( pos );

		return null;
	}
}
