/*
 * Tests the easing value cInter, its 3D form cInter3D and the segment chain cListInter by setting
 * targets, advancing time with UpDate and checking Get, GetLast and the stop or end flags. A value
 * moves from its start to its target over a set time, eases along a curve chosen by eInter, and
 * clamps on the target once the time is used up. A list plays its segments in order, hands
 * leftover time on to the next one, and can loop or be parked at its end.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class InterpolatorTests
	{
		[Fact]
		public void FreshIsStoppedAtZero_JumpsStop_AndSetEasesFromCurrent()
		{
			var v = new cInter();
			Assert.True(v.IsStop());
			Assert.Equal(0f, v.Get());
			v.Set(cInter.eInter.eSub, 3f, 0f);		// time 0 jumps
			Assert.True(v.IsStop());
			Assert.Equal(3f, v.Get());
			// eFlat from the current 3 to 7 over 2 s, so after 1 s it is halfway: 3 + 4 × 0.5 = 5,
			// while GetLast already reports the target.
			v.Set(cInter.eInter.eFlat, 7f, 2f);		// from the current 3
			v.UpDate(1f);
			Assert.Equal(5f, v.Get(), 4);
			Assert.Equal(7f, v.GetLast());
		}

		// Every curve starts at `from`, passes its midpoint, and lands exactly on `to` even when
		// the step overshoots the remaining time.
		[Theory]
		[InlineData(cInter.eInter.eFlat, 0.5f)]
		[InlineData(cInter.eInter.eAdd, 0.25f)]
		[InlineData(cInter.eInter.eSub, 0.75f)]
		[InlineData(cInter.eInter.eAddSub, 0.5f)]
		[InlineData(cInter.eInter.eSubAdd, 0.5f)]
		[InlineData(cInter.eInter.eAdd4, 0.0625f)]
		[InlineData(cInter.eInter.eAddSub2, 0.5f)]
		[InlineData(cInter.eInter.eSub2, 0.875f)]
		public void CurveStartsMidsAndEndsWhereSet(cInter.eInter type, float midPer)
		{
			var v = new cInter();
			// The midpoint lands at from + (to − from) × midPer, so eAdd at 1 s of 2 expects 0.1 +
			// 0.6 × 0.25 = 0.25.
			v.Set(type, 0.1f, 0.7f, 2f);
			Assert.Equal(0.1f, v.Get());
			Assert.False(v.IsStop());
			v.UpDate(1f);
			Assert.Equal(0.1f + 0.6f * midPer, v.Get(), 4);
			// A step of 5 s against the 1 s left overshoots, yet the value lands exactly on 0.7
			// and stops.
			v.UpDate(5f);
			Assert.True(v.IsStop());
			Assert.Equal(0.7f, v.Get());
		}

		[Fact]
		public void RetargetKeepsValue_AndSameTargetDoesNotRestart()
		{
			var v = new cInter();
			v.Set(cInter.eInter.eFlat, 0f, 10f, 2f);
			v.UpDate(1f);
			// At 1 s the value is 5; retargeting to 20 over 2 s starts from that 5, so the value
			// does not jump.
			v.MathChangeEnd(cInter.eInter.eFlat, 20f, 2f, false);
			Assert.Equal(5f, v.Get(), 4);			// no jump
			v.UpDate(1f);
			// A second retarget with the same end and time leaves the running move alone: 1 s into
			// the 2 s move from 5 gives 5 + 15 × 0.5 = 12.5, and 1 s more finishes it.
			v.MathChangeEnd(cInter.eInter.eFlat, 20f, 2f, false);	// unchanged: keeps running
			Assert.Equal(12.5f, v.Get(), 4);
			v.UpDate(1f);
			Assert.True(v.IsStop());
			Assert.Equal(20f, v.Get());
			v.AddEnd(cInter.eInter.eFlat, 5f, 1f);	// the end moves by the amount added
			Assert.Equal(25f, v.GetLast());
		}

		// Euler angles go the short way across 0/360; plain values go straight.
		[Theory]
		[InlineData(true, 360f, 370f)]
		[InlineData(false, 180f, 10f)]
		public void Vector3RetargetAngleTakesShortWay(bool angle, float midY, float endY)
		{
			var v = new cInter3D();
			v.Set(new Vector3(0f, 350f, 0f));
			// With angle on, the move from 350 to 10 takes the +20 short way, so halfway reads 360
			// and the end reads 370 without being wrapped; with angle off it goes straight down,
			// reading 180 at halfway and 10 at the end.
			v.MathChangeEnd(cInter.eInter.eFlat, new Vector3(0f, 10f, 0f), 1f, angle);
			v.UpDate(0.5f);
			Assert.Equal(midY, v.Get_Y(), 3);
			v.MathChangeEnd(cInter.eInter.eFlat, new Vector3(0f, 10f, 0f), 1f, angle);
			v.UpDate(0.5f);
			Assert.True(v.IsStop());
			Assert.Equal(endY, v.Get_Y(), 3);
			Assert.Equal(0f, v.Get_X());
		}

		[Fact]
		public void LoopWrapsCarryingLeftoverTime()
		{
			var v = new cInter();
			v.Set(cInter.eInter.eFlat, 0f, 1f, 1f);
			v.SetLoop(true);
			// 1.25 s on a 1 s loop wraps and carries the leftover 0.25 s into the next pass from
			// 0.
			v.UpDate(1.25f);
			Assert.False(v.IsStop());
			Assert.Equal(0.25f, v.Get(), 4);
			var list = new cListInter();
			list.Create(2);
			list.Set(0, cInter.eInter.eFlat, 0f, 10f, 1f);
			list.Set(1, cInter.eInter.eFlat, 0f, 1f);	// back from 10
			list.SetLoop();
			// The loop lasts 2 s (0 to 10 in 1 s, then back in 1 s), so 2.25 s wraps to 0.25 s
			// into segment 0: 10 × 0.25 = 2.5.
			list.UpDate(2.25f);
			Assert.False(list.IsEnd());
			Assert.Equal(2.5f, list.Get(), 4);
		}

		[Fact]
		public void ListRunsSegmentsInOrder_CarryingTime_AndCallsNextAction()
		{
			var list = new cListInter();
			list.Create(3);
			list.Set(0, cInter.eInter.eFlat, 0f, 10f, 1f);
			list.Set(1, cInter.eInter.eFlat, 20f, 2f);	// starts from 10
			list.Set(2, 5f);						// constant, zero time
			int calls = 0;
			list.NextAction = () => calls++;
			// 1.5 s finishes segment 0 (one NextAction call) and spends 0.5 s of segment 1's 2 s:
			// 10 + 10 × 0.25 = 12.5.
			list.UpDate(1.5f);
			Assert.Equal(1, calls);
			Assert.Equal(12.5f, list.Get(), 4);
			// At 3 s in total, segment 1 ends and the zero-time constant segment 2 finishes in the
			// same step, so three calls have been made in all.
			list.UpDate(1.5f);
			Assert.Equal(3, calls);
			Assert.True(list.IsEnd());
			Assert.Equal(5f, list.Get());
			Assert.Equal(5f, list.GetLast());
		}

		[Fact]
		public void SetEndParksAtLastValue_ReStartReplays()
		{
			var list = new cListInter();
			list.Create(2);
			list.Set(0, cInter.eInter.eFlat, 0f, 4f, 1f);
			list.Set(1, cInter.eInter.eFlat, 4f, 2f, 1f);
			// SetEnd jumps to the last segment's end value, 2, and later updates leave it there
			// until ReStart sends the list back to 0, where 0.5 s of 0 to 4 gives 2.
			list.SetEnd();
			Assert.True(list.IsEnd());
			Assert.Equal(2f, list.Get());
			list.UpDate(1f);
			Assert.Equal(2f, list.Get());
			list.ReStart();
			Assert.False(list.IsEnd());
			Assert.Equal(0f, list.Get());
			list.UpDate(0.5f);
			Assert.Equal(2f, list.Get(), 4);
		}
	}
}
