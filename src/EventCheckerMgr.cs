using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tests one chain of EventCheckers against the player's lead top, as StationCheckerMgr does for
/// stations. ScriptEngine has three of these: events (EventChkUpdate), rain (RainChkUpdate) and CPU
/// rules (CPUChkUpdate).
/// </summary>
public class EventCheckerMgr : MonoBehaviour
{
	public List<EventChecker> mEventCheckerList = new List<EventChecker>();
	public TrainOrg PlayerTrain;
	public TrainOrg CPUTrain;

	// Rain checkers handed to the player's cars whose box is still needed.
	List<EventChecker> mRainWaitList = new List<EventChecker>();

	/// <summary>
	/// Starts the comic script of each checker the player enters.
	/// </summary>
	public void EventChkUpdate( float t )
	{
		for(int i=0;i<mEventCheckerList.Count;i++)
		{
			EventChecker p = Chk( mEventCheckerList[i], t, true );
			if(p != null && p.mScriptLine != null)
			{
				p.mScriptLine.StartScript();
			}
		}
	}

	/// <summary>
	/// Queues each rain checker the player enters on the player's cars; every car then applies it
	/// when it reaches the box itself (TrainBodyData.mRainBound). A box that is off has no bounds,
	/// so a handed-over checker is turned off only once no car still waits for it.
	/// </summary>
	public void RainChkUpdate( float t )
	{
		for(int i=mRainWaitList.Count-1;i>=0;i--)
		{
			if(PlayerTrain == null || !IsRainWait( mRainWaitList[i] ))
			{
				mRainWaitList[i].gameObject.SetActive( false );
				mRainWaitList.RemoveAt( i );
			}
		}
		for(int i=0;i<mEventCheckerList.Count;i++)
		{
			if(mRainWaitList.Contains( mEventCheckerList[i] ))
			{
				continue;
			}
			EventChecker p = Chk( mEventCheckerList[i], t, false );
			if(p != null && p.EventData != null)
			{
				PlayerTrain.SetRainEvent( p );
				mRainWaitList.Add( p );
			}
		}
	}

	bool IsRainWait( EventChecker p )
	{
		for(int i=0;i<PlayerTrain.BodyList.Length;i++)
		{
			if(PlayerTrain.BodyList[i].mTrainBodyData.mRainBound.Contains( p ))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gives the CPU train the rule of each CPU checker the player enters.
	/// </summary>
	public void CPUChkUpdate( float t )
	{
		for(int i=0;i<mEventCheckerList.Count;i++)
		{
			EventChecker p = Chk( mEventCheckerList[i], t, true );
			if(p != null && p.CpuData != null && CPUTrain != null)
			{
				CPUTrain.mBtlTrain.SetCPUMode( p.CpuData );
			}
		}
	}

	/// <summary>
	/// Only an armed (active) checker is tested. It answers itself once, on the frame the player's
	/// lead top is inside its box; then it arms Next and (with retire) turns itself off, as
	/// StationChecker does.
	/// </summary>
	EventChecker Chk( EventChecker p, float t, bool retire )
	{
		if(PlayerTrain == null || !p.gameObject.activeInHierarchy)
		{
			return null;
		}
		if( !p.BaseChk( t ) )
		{
			return null;
		}
		Vector3 pos = PlayerTrain.GetTop();
		if( p.mBox.bounds.Contains( pos ) )
		{
			if(p.Next != null)
			{
				p.Next.ChkStart();
			}
			if(retire)
			{
				p.gameObject.SetActive( false );
			}
			return p;
		}
		p.GetDistance( pos );
		return null;
	}
}
