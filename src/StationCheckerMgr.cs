/*
 * On each call, it runs every active station checker against the position and shows a station-name
 * cut-in for any checker that returns a station.
 */
using UnityEngine;
using System.Collections.Generic;

public class StationCheckerMgr : MonoBehaviour
{
	StationData station;
	public List<StationChecker> mStationList = new List<StationChecker>();

	public void StationChk( float t, Vector3 pos )
	{
		for(int i=0;i<mStationList.Count;i++)
		{
			if(mStationList[i].gameObject.activeInHierarchy)
			{
				station = mStationList[i].Chk( t, pos );
				if(station != null)
				{
					cGameMgr.Instance.StName.CutIn( station );
				}
			}
		}
	}
}
