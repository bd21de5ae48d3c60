using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EventCheckerTests
	{
		// The managers read only the player's lead top (TrainOrg.GetTop) and, for rain, the cars'
		// queues; the train stays inactive so none of its own frame code runs.
		static TrainOrg NewTrain(out Transform top, out TrainBodyData car)
		{
			var go = new GameObject("train");
			go.SetActive(false);
			TrainOrg org = go.AddComponent<TrainOrg>();
			var body = new GameObject("body");
			body.transform.parent = go.transform;
			TrainBody tb = body.AddComponent<TrainBody>();
			car = body.AddComponent<TrainBodyData>();
			tb.mTrainBodyData = car;
			// The top is its own root, not a child of the body, so setting its position places it
			// directly in world space.
			top = new GameObject("top").transform;
			tb.BodyTopPos = top;
			org.BodyList = new[] { tb };
			return org;
		}

		static EventChecker NewChecker(EventCheckerMgr mgr, float z)
		{
			var go = new GameObject("checker");
			go.transform.position = new Vector3(0f, 0f, z);
			EventChecker c = go.AddComponent<EventChecker>();
			c.mBox = go.AddComponent<BoxCollider>();
			// A 10-unit box centred on z. With one checker at 0 and the next at 100, z = -50 is
			// outside both and z = 0 is inside only the first.
			c.mBox.size = new Vector3(10f, 10f, 10f);
			c.mEventCheckerMgr = mgr;
			c.EventData = new event_data { event_type = 1 };
			// Every checker starts inactive. The tests rely on ChkStart arming the first and on
			// each firing arming its Next, as the asserts on activeSelf show.
			go.SetActive(false);
			// Checkers are chained in the order they are created, so Next follows increasing z in
			// these tests.
			if (mgr.mEventCheckerList.Count > 0) mgr.mEventCheckerList[mgr.mEventCheckerList.Count - 1].Next = c;
			mgr.mEventCheckerList.Add(c);
			return c;
		}

		static EventCheckerMgr NewMgr(out Transform top, out TrainBodyData car)
		{
			// This clears the roots and activation state that earlier tests left in the shared
			// loop. Log output is dropped so that no test writes to the console.
			EngineLoop.Reset();
			Debug.Out = TextWriter.Null;
			EventCheckerMgr mgr = new GameObject("mgr").AddComponent<EventCheckerMgr>();
			mgr.PlayerTrain = NewTrain(out top, out car);
			return mgr;
		}

		[Fact]
		public void EventFiresOnceOnEntry_ThenTheNextIsArmed()
		{
			EventCheckerMgr mgr = NewMgr(out Transform top, out _);
			EventChecker a = NewChecker(mgr, 0f), b = NewChecker(mgr, 100f);
			a.mScriptLine = new GameObject("a").AddComponent<ScriptLine>();
			b.mScriptLine = new GameObject("b").AddComponent<ScriptLine>();
			a.ChkStart();

			top.position = new Vector3(0f, 0f, -50f);		// before the box: nothing
			mgr.EventChkUpdate(1f / 60f);
			Assert.False(a.mScriptLine.IsStart);

			top.position = Vector3.zero;
			mgr.EventChkUpdate(1f / 60f);
			Assert.True(a.mScriptLine.IsStart);
			Assert.False(a.gameObject.activeSelf);
			Assert.True(b.gameObject.activeSelf);
			Assert.False(b.mScriptLine.IsStart);

			// The flag is cleared by hand so that a second firing while the top stays in the box
			// would show up as true.
			a.mScriptLine.IsStart = false;					// still inside: it does not fire again
			mgr.EventChkUpdate(1f / 60f);
			Assert.False(a.mScriptLine.IsStart);

			top.position = new Vector3(0f, 0f, 100f);
			mgr.EventChkUpdate(1f / 60f);
			Assert.True(b.mScriptLine.IsStart);
		}

		[Fact]
		public void RainIsQueuedOnTheCars_AndItsBoxStaysUntilNoCarWaits()
		{
			EventCheckerMgr mgr = NewMgr(out Transform top, out TrainBodyData car);
			EventChecker a = NewChecker(mgr, 0f), b = NewChecker(mgr, 100f);
			a.ChkStart();

			top.position = Vector3.zero;
			mgr.RainChkUpdate(1f / 60f);
			Assert.Equal(new[] { a }, car.mRainBound);
			Assert.True(b.gameObject.activeSelf);

			mgr.RainChkUpdate(1f / 60f);					// handed once; its box is kept for the car
			Assert.Single(car.mRainBound);
			Assert.True(a.gameObject.activeSelf);

			car.mRainBound.Clear();							// the car has met it
			mgr.RainChkUpdate(1f / 60f);
			Assert.False(a.gameObject.activeSelf);
		}
	}
}
