using UnityEngine;

/// <summary>
/// A trigger box on a rail (Prefab/EventChecker), placed by ComicMgr.SetRailEvent. It holds one row:
/// an event (EventData, with the page to start in mScriptLine), a rain row (EventData, Index = row in
/// ComicMgr.RainList) or a CPU row (CpuData, Index = row in ComicMgr.CpuDataList). The checkers of one
/// EventCheckerMgr are chained through Next; only the armed one (ChkStart) is tested.
/// </summary>
public class EventChecker : HitChecker
{
	public EventCheckerMgr mEventCheckerMgr;
	public event_data EventData;
	public cpu_data CpuData;
	public ScriptLine mScriptLine;
	public EventChecker Next;
	public int Index;
}
