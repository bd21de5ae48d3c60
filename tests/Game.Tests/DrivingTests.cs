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

		// Confirms slot 0, runs until comic script 0 has started (the trains stand on the rails),
		// then starts the race as the opening script does with BtlStart (command 30) and ShowUI
		// (command 439).
		static GameRunner Race(out StringWriter log)
		{
			GameRunner g = TestGame.New(out log);
			g.LoadScene();
			g.Execute("wait 400");
			g.Execute("press Return");
			ComicMgr c = M.mComicMgr;
			for (int i = 0; i < 300 && !(c.ComicList.Count > 0 && c.ComicList[0].IsStart); i++) g.Execute("wait 1");
			g.Execute("wait 2");
			M.BtlStart();
			M.SetMgrFlg(32768uL, true);
			M.TrainUI.ShowUI(0f);
			return g;
		}

		// Runs frames until done holds, at most max; answers whether it does.
		static bool Until(GameRunner g, Func<bool> done, int max)
		{
			for (int i = 0; i < max && !done(); i++) g.Execute("wait 1");
			return done();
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
			g.Execute("release Joystick1Button3");

			// Too fast into the sharp curve of rail 7: the lead car comes off the rails.
			g.Execute("hold Joystick1Button0");
			Assert.True(Until(g, () => On(lead, 0).Parent.RailIndex == 7, 900));
			Assert.True(Km(p) > 62f, "into the curve at " + Km(p));
			Assert.True(Until(g, () => lead.IsOutRun(), 120));
			Assert.Equal(7, On(lead, 0).Parent.RailIndex);
			Assert.Contains("H2000_Body0 [TrainBody derailed]", g.Dump());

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
	}
}
