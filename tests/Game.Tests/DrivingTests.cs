using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The race after the opening (menu slot 0, TQ300 stage): the player's H2000 driven from
	/// the P1 keys, the TQ300 driven by the CPU and the stage's cpu_data rows, the rail checkers'
	/// rain zone and the trains' clash.</summary>
	public class DrivingTests
	{
		static cGameMgr M { get { return cGameMgr.Instance; } }
		static TrainOrg Player { get { return M.mTrainOrg[0]; } }
		static TrainOrg Cpu { get { return M.mTrainOrg[1]; } }

		static GameRunner Race(out StringWriter log) { return TestGame.Race(out log); }

		// Runs frames until done holds, at most max; answers whether it does.
		static bool Until(GameRunner g, Func<bool> done, int max)
		{
			for (int i = 0; i < max && !done(); i++) g.Execute("wait 1");
			return done();
		}

		static void Near(float expected, float actual)
		{
			Assert.True(Math.Abs(expected - actual) < 1e-6f, "expected " + expected + ", got " + actual);
		}

		static float Km(TrainOrg t) { return M.ToKm(t.GetSpeed()); }
		static RailLine On(TrainBody b, int track) { return b.pTrack(track).FrontWheel.NowRail; }
		static int Line(TrainBody b, int track) { return On(b, track).BoneNo / 100; }
		static bool AllOnLine(TrainOrg t, int line)
		{
			foreach (TrainBody b in t.BodyList)
				for (int k = 0; k < b.m_Track.Length; k++)
					if (Line(b, k) != line) return false;
			return true;
		}

		[Fact]
		public void Driving_AccelerateCamerasBrakeDriftEmergencyBrakeAndATooFastCurve()
		{
			GameRunner g = Race(out StringWriter log);
			TrainOrg p = Player;
			TrainBody lead = p.BodyList[0];

			// Holding accelerate raises the notch and the speed; the HUD shows the km/h.
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 300");
			Assert.Equal(2, p.mBtlTrain.Notch);
			float km = Km(p);
			Assert.InRange(km, 30f, 45f);
			Assert.InRange(M.TrainUI.km, km - 3f, km);
			Assert.Contains("TrainUI km " + (int)M.TrainUI.km + " notch 2 brake 0]", g.Dump());

			// F1 .. F5 pick the camera modes Top, Up, Front, Driver, Free.
			for (int k = 0; k < 5; k++)
			{
				g.Execute("press F" + (k + 1));
				Assert.Equal(k, p.mTrainCamPos.CamPosIndex);
			}
			Assert.Contains("TrainCamPos eFree]", g.Dump());

			// Above the drift speed (GameSpeed, 54 km/h) a right drift moves the lead bogie onto
			// line 1 and the car drifts across both lines; a second one brings the rest over.
			Assert.True(Until(g, () => Km(p) > 56f, 900));
			Assert.True(AllOnLine(p, 0));
			g.Execute("press Joystick1Button5");
			Assert.True(Until(g, () => Line(lead, 0) == 1 && !lead.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CNG_F_TRACK), 60));
			g.Execute("wait 1");
			Assert.Equal(0, Line(lead, 1));
			Assert.True(lead.IsDrift());
			Assert.Contains("H2000_Body0 [TrainBody drift]", g.Dump());
			g.Execute("press Joystick1Button5");
			Assert.True(Until(g, () => AllOnLine(p, 1), 120));
			Assert.False(lead.IsDrift());
			// Two left drifts take it back to line 0.
			g.Execute("press Joystick1Button4");
			Assert.True(Until(g, () => Line(lead, 0) == 0 && !lead.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CNG_F_TRACK), 60));
			g.Execute("wait 1");
			Assert.True(lead.IsDrift());
			g.Execute("press Joystick1Button4");
			Assert.True(Until(g, () => AllOnLine(p, 0), 120));

			// The emergency brake: brake step 5 and sparks at the wheels.
			g.Execute("release Joystick1Button0");
			g.Execute("hold Joystick1Button3");
			g.Execute("wait 2");
			Assert.Equal(5, p.mBtlTrain.Break);
			Assert.Contains("Fire [TrackFire spark]", g.Dump());
			// The spark particles follow the sparks' strength s: size min(0.02 s, 0.02), speed 45 s.
			TrackFire spark = Array.Find(lead.pTrack(0).mTrackMdlData.FireMesh, f => f.mMesh.enabled);
			float size = spark.FireParticle.main.startSize.constant, speed = spark.FireParticle.main.startSpeed.constant;
			Assert.True(speed > 0f);
			Near(Math.Min(0.02f * speed / 45f, 0.02f), size);
			g.Execute("release Joystick1Button3");

			// Too fast into the sharp curve of rail 7: the lead car comes off the rails.
			g.Execute("hold Joystick1Button0");
			Assert.True(Until(g, () => On(lead, 0).Parent.RailIndex == 7, 900));
			Assert.True(Km(p) > 65f, "into the curve at " + Km(p));
			Assert.True(Until(g, () => lead.IsOutRun(), 120));
			Assert.Equal(7, On(lead, 0).Parent.RailIndex);
			Assert.Contains("H2000_Body0 [TrainBody derailed", g.Dump());

			Assert.True(Until(g, () => !lead.IsOutRun(), 300));
			// Back on the rails, the brake slows it at brake step 4 with the bogies' brake sound;
			// letting go lets the air out.
			km = Km(p);
			g.Execute("release Joystick1Button0");
			g.Execute("hold Joystick1Button1");
			g.Execute("wait 60");
			Assert.Equal(4, p.mBtlTrain.Break);
			Assert.True(Km(p) < km - 20f, "braked to " + Km(p));
			string dump = g.Dump();
			Assert.Contains("notch 0 brake 4]", dump);
			Assert.Contains("h2000_track(Clone)0 [TrainTrack brake sound]", dump);
			g.Execute("release Joystick1Button1");
			g.Execute("wait 1");
			Assert.Contains("[AudioSource oneshot BREAKE_OUT", g.Dump());

			Assert.DoesNotContain("Exception", log.ToString());
		}

		// A right drift cancelled by a left one: the lead bogie goes back onto line 0 beside where
		// it is, the bogies keep their gap and the train runs on.
		[Fact]
		public void ACancelledHalfDriftKeepsTheBogieGap_AndTheTrainRunsOn()
		{
			GameRunner g = Race(out StringWriter log);
			TrainOrg p = Player;
			TrainBody lead = p.BodyList[0];
			Func<float> gap = () => Vector3.Distance(lead.pTrack(0).BodyPos.position, lead.pTrack(1).BodyPos.position);
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 615");
			float before = gap();
			g.Execute("press Joystick1Button5");
			g.Execute("wait 40");
			g.Execute("press Joystick1Button4");
			Assert.True(Until(g, () => Line(lead, 0) == 0 && !lead.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CNG_F_TRACK), 120));
			Assert.InRange(gap(), before - 1.5f, before + 1.5f);
			g.Execute("wait 120");
			Assert.False(p.mBtlTrain.ChkFlg(BtlTrain.eBtlTrainFlg.eStop));
			Assert.True(Km(p) > 50f, "running at " + Km(p));
			Assert.DoesNotContain("Exception", log.ToString());
		}

		[Fact]
		public void Cpu_KeepsItsRowsBand_DriftsWhereTheRailFlagsSay_AndBrakesToAScriptTarget()
		{
			GameRunner g = Race(out StringWriter log);
			TrainOrg c = Cpu;
			CPUProc proc = c.mBtlTrain.m_CPUProc;
			CPURoot root = M.mControll.mCPURoot;
			TrainBody lead = c.BodyList[0];

			// The player starts inside the checker of the rail 1 row (cpu_data "1 1 1 50 120 120
			// 20"): from the race's first frame the CPU keeps 50..120 m ahead (eCPU_TOP).
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 1");
			Assert.Equal(Define.eCPU.eCPU_TOP, proc.m_CPU);
			Assert.Equal(new float[] { 50f, 120f, 120f, 20f }, new[] { proc.param[0], proc.param[1], proc.param[2], proc.param[3] });
			for (int i = 0; i < 40; i++)
			{
				g.Execute("wait 10");
				Assert.Equal(120f, proc.param[1]);
				Assert.Equal(Define.eTrainBtlPos.eTP_TOP, root.mTrainPos);
				Assert.InRange(root.train_len, 50f, 120f);
			}

			// Rail 2 is CPU_L: from line 1 the CPU's front bogie jumps left onto line 0, so it drifts
			// with its nose left of its tail; rail 3 is CPU_Center: it drifts back onto line 1.
			Assert.True(AllOnLine(c, 1));
			Assert.True(Until(g, () => On(lead, 0).Parent.RailIndex == 2 && Line(lead, 0) == 0, 600));
			g.Execute("wait 1");
			Assert.Equal(1, Line(lead, 1));
			Assert.Contains("TQ300_Body0 [TrainBody drift]", g.Dump());
			Assert.True(Until(g, () => On(lead, 0).Parent.RailIndex == 3, 120));
			Assert.True(Until(g, () => AllOnLine(c, 1) && !lead.IsDrift(), 120));

			// A script's brake target (command 442, SetCpuBreake): it brakes down to 20 km/h, then
			// the target is dropped and the band rules drive it again.
			float before = Km(c), low = before;
			c.mBtlTrain.SetCpuBreake(20f);
			Assert.True(proc.IsCpuBreake());
			Assert.True(Until(g, () => { low = Math.Min(low, Km(c)); return !proc.IsCpuBreake(); }, 300));
			Assert.True(before > 40f, "braked from " + before);
			Assert.InRange(low, 19f, 20.5f);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		[Fact]
		public void AClashIsReportedToBothTrains_TheRainZoneStartsAndStopsRain()
		{
			GameRunner g = Race(out StringWriter log);
			TrainOrg p = Player, c = Cpu;
			TrainBody front = p.BodyList[0], back = p.BodyList[p.BodyList.Length - 1];

			g.Execute("hold Joystick1Button0");
			// Rain starts at rail 2, 10 m in (rain_data type 1), for each car as it gets there, and
			// stops at rail 5, 10 m in (type 0).
			Assert.True(Until(g, () => front.mTrainBodyData.RainRate > 0f, 900));
			Assert.Equal(2, On(front, 0).Parent.RailIndex);
			Assert.Equal(0f, back.mTrainBodyData.RainRate);
			Assert.True(Until(g, () => back.mTrainBodyData.RainRate > 0f, 120));
			Assert.Contains("h2000_mdl(Clone) [H2000Body rain]", g.Dump());

			// Two right drifts above the drift speed put the player on line 1, the TQ300's line.
			Assert.True(Until(g, () => Km(p) > 56f, 900));
			g.Execute("press Joystick1Button5");
			Assert.True(Until(g, () => Line(front, 0) == 1 && !front.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CNG_F_TRACK), 60));
			g.Execute("wait 1");
			g.Execute("press Joystick1Button5");
			Assert.True(Until(g, () => AllOnLine(p, 1), 120));

			// The player runs into the TQ300, held to 15 km/h from rail 2: the faster train is slowed
			// (clash factor 0.9), the slower pushed (1.1), sparks fly at the contact and the CPU is
			// marked for the follow-up (QTEOn).
			Assert.True(Until(g, () => p.mBtlTrain.m_ClashDownFrame.Get() < 1f, 600));
			Assert.Equal(0.9f, p.mBtlTrain.m_ClashDownFrame.Get(), 1);
			Assert.True(c.mBtlTrain.m_ClashDownFrame.Get() > 1f);
			Assert.True(c.mBtlTrain.ChkFlg((ulong)BtlTrain.eFlg.QTEOn));
			Assert.True(front.mTrainBodyData.BodyHitParticle.isPlaying);
			Assert.Contains("H2000>TQ300", log.ToString());

			Assert.True(Until(g, () => front.mTrainBodyData.RainRate == 0f, 600));
			Assert.Equal(5, On(front, 0).Parent.RailIndex);
			Assert.True(Until(g, () => back.mTrainBodyData.RainRate == 0f, 120));
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// Under automatic control the notch goes up once the next notch's tractive effort tlk[n+1]
		// exceeds the train's, Weight - speed * None_Tlk, and each frame adds
		// Add_Best * add[n] * (1 - speed / the notch's top speed). The H2000 (Weight 100, None_Tlk
		// 40, tlk 110 / 77.6 / 55.2, Add_Best 0.0035) takes notch 1 at once, notch 2 at speed 0.56
		// (30.3 km/h) and notch 3 at 1.12 (60.5 km/h).
		[Fact]
		public void NotchRisesWithTheTractiveEffort_EachFrameAddsAddBestTowardTheNotchTop()
		{
			GameRunner g = Race(out _);
			TrainOrg p = Player;
			BtlTrain b = p.mBtlTrain;
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 1");
			Assert.Equal(1, b.Notch);
			Near(0.0035f, b.m_TrainOrg_Add);
			float[] at = new float[5];
			for (int i = 0; i < 1500 && b.Notch < 3; i++)
			{
				int notch = b.Notch;
				float add = b.m_TrainOrg_Add, speed = p.GetSpeed();
				g.Execute("wait 1");
				if (b.Notch != notch) at[b.Notch] = speed;
				else Near(0.0035f * (1f - add / b.OrgInfo.pNotch_Info.GetFullSpeed(notch)), b.m_TrainOrg_Add - add);
			}
			Assert.InRange(at[2], 0.56f, 0.565f);
			Assert.InRange(at[3], 1.12f, 1.125f);
		}

		// The brake (step 4) takes First_Breake (0.006) a frame for its first 0.5 s, then
		// Second_Breake (0.009); the emergency brake takes SpBreake (0.02) a frame. Neither goes
		// below standing still.
		[Fact]
		public void BrakeTakesFirstThenSecondBrake_EmergencyBrakeSpBreake_NeitherBelowZero()
		{
			GameRunner g = Race(out _);
			BtlTrain b = Player.mBtlTrain;
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 300");
			g.Execute("release Joystick1Button0");
			g.Execute("hold Joystick1Button1");
			for (int frame = 1; b.m_TrainOrg_Add > 0.01f; frame++)
			{
				float add = b.m_TrainOrg_Add;
				g.Execute("wait 1");
				if (frame < 30) Near(0.006f, add - b.m_TrainOrg_Add);
				else if (frame > 30) Near(0.009f, add - b.m_TrainOrg_Add);
			}
			g.Execute("wait 5");
			Assert.Equal(0f, b.m_TrainOrg_Add);

			g.Execute("release Joystick1Button1");
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 200");
			g.Execute("release Joystick1Button0");
			g.Execute("hold Joystick1Button3");
			while (b.m_TrainOrg_Add > 0.02f)
			{
				float add = b.m_TrainOrg_Add;
				g.Execute("wait 1");
				Near(0.02f, add - b.m_TrainOrg_Add);
			}
			g.Execute("wait 5");
			Assert.Equal(0f, b.m_TrainOrg_Add);
		}

		// A car leaves the rails once its lean (TrainBody.m_OutParam, summed from the curve's push)
		// passes the train's OutParam (7.5 for the H2000): a positive lean throws it to the right.
		// Under the emergency brake's fire brake only 0.8 of the lean counts.
		[Fact]
		public void ACarDerailsOnceItsLeanPassesOutParam_TheFireBrakeHoldsMore()
		{
			GameRunner g = Race(out _);
			TrainBody lead = Player.BodyList[0];
			Assert.Equal(7.5f, Player.mBtlTrain.OrgInfo.OutParam);
			// On rail 1's straight at about 50 km/h (a derailed train is held at OutRun_Speed, 40
			// km/h, and jumps back on the rails after OutRun_Frame).
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 450");
			lead.m_OutParam = 7.4f;
			g.Execute("wait 1");
			Assert.False(lead.IsOutRun());
			lead.m_OutParam = 7.6f;
			g.Execute("wait 1");
			Assert.True(lead.IsOutRun());
			Assert.True(lead.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_R_OUT));
			Assert.True(Until(g, () => !lead.IsOutRun(), 300));

			g.Execute("release Joystick1Button0");
			g.Execute("hold Joystick1Button3");
			g.Execute("wait 1");
			lead.m_OutParam = 9.3f;
			g.Execute("wait 1");
			Assert.False(lead.IsOutRun());
			lead.m_OutParam = 9.45f;
			g.Execute("wait 1");
			Assert.True(lead.IsOutRun());
		}

		// A banked rail (StartKnt, its first joint's roll) eases a curve's lean toward zero by
		// StartKnt * TrackKntPer (0.01), whichever way it leans.
		[Fact]
		public void ABankEitherWayEasesTheCurvesLean()
		{
			GameRunner g = Race(out _);
			TrainBody lead = Player.BodyList[0];
			g.Execute("hold Joystick1Button0");
			Assert.True(Until(g, () => On(lead, 0).Parent.RailIndex == 7, 1500));
			Assert.True(Until(g, () => lead.TrackCol.ChkOut(2f) > 0.2f, 30));
			float[] lean = new float[3];
			for (int k = 0; k < 3; k++)
			{
				foreach (Rail r in M.mRailMgr.RailList) r.StartKnt = (k - 1) * 10f;
				lean[k] = Math.Abs(lead.TrackCol.ChkOut(2f));
			}
			Assert.InRange(lean[0], lean[1] - 0.1001f, lean[1] - 0.0999f);
			Assert.InRange(lean[2], lean[1] - 0.1001f, lean[1] - 0.0999f);
		}

		// Turned round (script command 409) and put on line 0 (ToRail), the player stands at the home
		// straight's last node (the cars behind toward the dead end) and 10 m short of rail 1 (its
		// camera target, 100 m on, past the track start); from rail 1's 80 m joints it runs onto
		// rail 0's 20 m ones without a jump, and stops at the track start.
		[Fact]
		public void TurnedRound_TheTrainStandsAtEitherEndAndRunsBackToTheStart()
		{
			GameRunner g = Race(out StringWriter log);
			TrainWheel w = Player.BodyList[0].pTrack(0).FrontWheel;
			Func<int, int, Vector3> node = (r, n) => M.mRailMgr.GetRailLine(r, n).transform.position;
			Player.SetDir(-1);
			g.Execute("wait 1");
			M.ToRail(0, 8, 4, 0);
			Assert.Equal(0f, Vector3.Distance(node(8, 4), w.WheelPos.position), 2);
			M.ToRail(0, 1, 0, 10);
			Assert.Equal(10f, Vector3.Distance(node(1, 0), w.WheelPos.position), 2);
			M.ToRail(0, 1, 1, 75);
			RailLine on = w.NowRail;
			g.Execute("hold Joystick1Button0");
			Assert.True(Until(g, () => w.NowRail != on, 300));
			Assert.InRange(Vector3.Distance(node(1, 0), w.WheelPos.position), 0f, 1f);
			Assert.True(Until(g, () => w.WheeleStop, 600));
			Assert.Equal(0f, Vector3.Distance(node(0, 0), w.WheelPos.position), 2);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// While the rows are eCPU_TOP, the CPU's speed moves only by its own throttle and brakes:
		// SpeedAdd plus CPUSpeedAdd's Add_Best / 6, 4 or 2 (at most 1.5 Add_Best a frame), never
		// past the row's max_speed (120 km/h).
		[Fact]
		public void CpuSpeedChangesByItsThrottleAndBrakes_NeverPastTheRowsTop()
		{
			GameRunner g = Race(out _);
			BtlTrain b = Cpu.mBtlTrain;
			float gain = b.OrgInfo.Add_Best * 1.5f;
			g.Execute("hold Joystick1Button0");
			g.Execute("wait 1");
			Assert.Equal(Define.eCPU.eCPU_TOP, b.m_CPUProc.m_CPU);
			for (int i = 0; i < 900 && b.m_CPUProc.param[2] == 120f; i++)
			{
				float add = b.m_TrainOrg_Add;
				g.Execute("wait 1");
				Assert.True(b.m_TrainOrg_Add - add <= gain + 1e-5f, "frame " + i + ": " + add + " -> " + b.m_TrainOrg_Add);
				Assert.True(M.ToKm(b.m_TrainOrg_Add) <= 120.01f);
			}
			// The last stretch's row (rail 2) holds it to 15 km/h.
			Assert.Equal(15f, b.m_CPUProc.param[2]);
			g.Execute("wait 1");
			Assert.InRange(M.ToKm(b.m_TrainOrg_Add), 14f, 15.01f);
		}
	}
}
