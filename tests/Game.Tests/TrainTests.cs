using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Menu slot 0 builds both trains from mdl/h2000 and mdl/tq300 and puts them at the stage
	/// table's start positions ([rail_pos]); train 1 goes to the CPU and comic script 0 starts.</summary>
	public class TrainTests
	{
		// Confirms slot 0 and runs until comic script 0 has started (the last step of the train load),
		// at most 300 frames.
		static void Battle(GameRunner g)
		{
			g.LoadScene();
			g.Execute("wait 400");
			g.Execute("press Return");
			for (int i = 0; i < 300 && !Started(); i++) g.Execute("wait 1");
			g.Execute("wait 2");
		}

		static bool Started()
		{
			ComicMgr c = cGameMgr.Instance.mComicMgr;
			return c.ComicList.Count > 0 && c.ComicList[0].IsStart;
		}

		static TrainWheel TopWheel(TrainOrg t) { return t.GetTopTrainBody().pTrack(0).FrontWheel; }

		[Fact]
		public void Slot0PlacesBothTrainsAtTheTableStartsHandsTrain1ToTheCpuAndStartsScript0()
		{
			Battle(TestGame.New(out StringWriter log));
			cGameMgr m = cGameMgr.Instance;
			Assert.True(Started());
			Assert.Equal(2, m.mTrainOrg.Length);
			Assert.Equal(Define.eOrg.H2000, m.mTrainOrg[0].mBtlTrain.OrgInfo.Org);
			Assert.Equal(Define.eOrg.TQ300, m.mTrainOrg[1].mBtlTrain.OrgInfo.Org);
			for (int i = 0; i < 2; i++)
			{
				StageTblMgr.start_pos start = m.mStageTblMgr.RailPos[i];
				TrainOrg t = m.mTrainOrg[i];
				Assert.Same(m.mRailMgr.GetRailLine(start.r.rail, start.r.no), TopWheel(t).NowRail);
				Assert.Equal(start.p, TopWheel(t).WheelPos.localPosition.z, 3);
				// The cars behind are coupled: each front joint meets the back joint of the car ahead.
				for (int b = 1; b < t.BodyList.Length; b++)
					Assert.True(Vector3.Distance(t.BodyList[b].FJ.transform.position, t.BodyList[b - 1].BJ.transform.position) < 0.2f, t.name + " car " + b);
			}
			Assert.Equal(BtlTrain.eControll.eAT, m.mTrainOrg[0].mBtlTrain.m_Controll);
			Assert.Equal(BtlTrain.eControll.eCONT_CPU, m.mTrainOrg[1].mBtlTrain.m_Controll);
			Assert.Same(m.mTrainOrg[1], m.mControll.mCPURoot.mCPUTrain);
			Assert.Same(m.mTrainOrg[0], m.mControll.mCPURoot.PlayerTrain);
			Assert.Contains("TrainCreate:", log.ToString());
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// [rail_pos] rows name a rail, a line*100+node and p. A row naming a line its rail does not have
		// gives no start: "RailPos Err!!" is logged and the load stops with that train, so the one
		// before it stays placed and there is no CPU and no script.
		[Fact]
		public void StartOnALineTheRailDoesNotHave_LogsRailPosErrAndStops()
		{
			string root = TestGame.CopyProject("train-badstart");
			string tbl = Path.Combine(root, "InGameData", "tq300.den", "stagedata.txt");
			File.WriteAllText(tbl, SetStartLine(File.ReadAllText(tbl), 1, 9));

			StringWriter log = new StringWriter();
			Battle(new GameRunner(root, log));
			cGameMgr m = cGameMgr.Instance;
			Assert.Contains("RailPos Err!!", log.ToString());
			StageTblMgr.start_pos start = m.mStageTblMgr.RailPos[0];
			Assert.Same(m.mRailMgr.GetRailLine(start.r.rail, start.r.no), TopWheel(m.mTrainOrg[0]).NowRail);
			Assert.Null(TopWheel(m.mTrainOrg[1]).NowRail);
			Assert.Null(m.mControll.mCPURoot);
			Assert.Equal(BtlTrain.eControll.eAT, m.mTrainOrg[1].mBtlTrain.m_Controll);
			Assert.False(Started());
		}

		// A car's texture change (ChangeForTex) picked by material name, on a skinned renderer alone.
		[Fact]
		public void ChangeMeshTex_ByNameOnASkinnedRendererAlone_SetsTheTexture()
		{
			TestGame.Menu(out _);
			ChangeMeshTex c = new GameObject("Led").AddComponent<ChangeMeshTex>();
			c.Mgr = cGameMgr.Instance;
			c.asset_name = "tq300_tex";
			c.TexName = new[] { "tq300_led" };
			c.MatName = "Led";
			c.Target2 = c.gameObject.AddComponent<SkinnedMeshRenderer>();
			c.Target2.sharedMaterial = new Material(Shader.Find("Standard"));
			c.Change(0);
			Assert.NotNull(c.Target2.sharedMaterial.GetTexture("_MainTex"));
		}

		// Puts train row `train` of [rail_pos] on line `line` (its node kept).
		static string SetStartLine(string text, int train, int line)
		{
			string[] rows = text.Split('\n');
			bool inPos = false;
			int n = 0;
			for (int i = 0; i < rows.Length; i++)
			{
				string r = rows[i].TrimEnd('\r');
				if (r.StartsWith("[")) { inPos = r == "[rail_pos]"; continue; }
				if (!inPos || r.Length <= 1 || r.StartsWith("//")) continue;
				if (n++ != train) continue;
				string[] col = r.Split('\t', System.StringSplitOptions.RemoveEmptyEntries);
				col[1] = (line * 100 + int.Parse(col[1]) % 100).ToString();
				rows[i] = string.Join("\t", col);
			}
			return string.Join("\n", rows);
		}
	}
}
