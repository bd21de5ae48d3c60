using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Menu slot 0 builds the TQ300 stage from its table (InGameData/tq300.den/stagedata).</summary>
	public class StageTests
	{
		// Confirms slot 0 and runs on until the stage is built (the train load follows); with from,
		// on a copy whose stage table has from replaced by to.
		static GameRunner Stage(out StringWriter log, List<string> bar = null, string from = null, string to = null)
		{
			string root = TestGame.Root;
			if (from != null)
			{
				root = TestGame.CopyProject("stage-table");
				string tbl = Path.Combine(root, "InGameData", "tq300.den", "stagedata.txt");
				File.WriteAllText(tbl, File.ReadAllText(tbl).Replace(from, to));
			}
			log = new StringWriter();
			GameRunner g = new GameRunner(root, log);
			g.LoadScene();
			g.Execute("wait 400");
			g.Execute("press Return");
			for (int i = 0; i < 120; i++)
			{
				g.Execute("wait 1");
				LoadingBar lb = cGameMgr.Instance.mLoadingBar;
				if (bar != null && lb.gameObject.activeInHierarchy && !bar.Contains(lb.Per.text)) bar.Add(lb.Per.text);
			}
			return g;
		}

		static StageTblMgr Tbl { get { return cGameMgr.Instance.mStageTblMgr; } }
		static RailMgr Rails { get { return cGameMgr.Instance.mRailMgr; } }

		[Fact]
		public void Slot0BuildsRailsSceneryAndAdvertsFromTheTable()
		{
			List<string> bar = new List<string>();
			GameRunner g = Stage(out StringWriter log, bar);
			Assert.True(bar.Count >= 3, "loading bar steps: " + string.Join(" ", bar));
			Assert.Contains("AssetBundle:tq300.den", log.ToString());

			Assert.Equal(10, Tbl.RailList.Length);
			Assert.Equal(Tbl.RailList.Length, Rails.RailList.Count);
			for (int i = 0; i < Tbl.RailList.Length; i++)
			{
				Rail r = Rails.RailList[i];
				Assert.Equal("Block" + Tbl.RailList[i].block.ToString("D2"), r.transform.parent.name);
				Assert.Equal(Tbl.RailList[i].r.Length, r.RailCnt);
			}

			Assert.Equal(3, cGameMgr.Instance.mAmbMgr.AmbList.Count);
			Texture tex = cGameMgr.Instance.mAmbMgr.AmbList[1].mKoukoku[0].Mesh.sharedMaterials[0].GetTexture("_MainTex");
			Assert.Equal(2, tex.width);
			Assert.Equal(1, tex.height);
			Assert.Same(Rails.RailList[1].transform, cGameMgr.Instance.mAmbMgr.AmbList[1].transform.parent);

			TrainSound ts = cGameMgr.Instance.TrainUI.mTrainSound;
			Assert.True(ts.IsMoter);
			Assert.NotNull(ts.RainBGM.loop);
			Assert.Equal("comic0000", cGameMgr.Instance.mComicMgr.ComicList[0].name);
			Assert.NotNull(cGameMgr.Instance.mMainCamera.SkyObject.GetComponent<YakeiDoom>());
			Assert.Equal(2, cGameMgr.Instance.mComicMgr.mScriptEngine.mStationCheckerMgr.mStationList.Count);
		}

		// A line's first node comes from the last node of the same line on its row's prev rail; a
		// line's last node leads into every rail whose row names this rail as prev on that line
		// (two of them make a switch), the rail_pri rail first; the lines of a piece and the broken
		// rails across the gap are grouped for drifts.
		[Fact]
		public void RailsLinkAsTheTableSays_TheSwitchTakesThePriorityRailFirst()
		{
			Stage(out _);
			for (int i = 0; i < Tbl.RailList.Length; i++)
			{
				Rail rail = Rails.RailList[i];
				int last = rail.JointList.Length - 2;		// the last node that leads on
				for (int j = 0; j < rail.RailCnt; j++)
				{
					RailLine first = rail.RailLineList[j, 0], end = rail.RailLineList[j, last];
					int prev = Tbl.RailList[i].r[j].prev.rail;
					if (prev < 0)
					{
						Assert.Empty(first.Prev);
					}
					else
					{
						RailLine p = Assert.Single(first.Prev);
						Assert.Equal(prev, p.Parent.RailIndex);
						Assert.Equal(j * 100 + Rails.RailList[prev].JointList.Length - 2, p.BoneNo);
					}

					List<int> into = new List<int>();
					for (int k = 0; k < Tbl.RailList.Length; k++)
					{
						if (j < Tbl.RailList[k].r.Length && Tbl.RailList[k].r[j].prev.rail == i) into.Add(k);
					}
					if (into.Count == 0)
					{
						Assert.All(end.Next, n => Assert.Same(rail, n.Parent));
					}
					else
					{
						Assert.Equal(into.Count, end.Next.Count);
						Assert.All(end.Next, n => Assert.True(into.Contains(n.Parent.RailIndex) && n.BoneNo == j * 100));
					}
					if (Tbl.RailList[i].r[j].next.rail >= 0) Assert.Contains(Tbl.RailList[i].r[j].next.rail, into);

					for (int b = 0; b <= last; b++)
					{
						for (int k = 0; k < rail.RailCnt; k++)
						{
							if (k != j) Assert.Contains(rail.RailLineList[k, b], rail.RailLineList[j, b].Group);
						}
					}
				}
			}

			foreach (StageTblMgr.rail_pri pri in Tbl.RailPriList)
			{
				Rail rail = Rails.RailList[pri.rail_index];
				RailLine sw = rail.RailLineList[0, rail.JointList.Length - 2];
				Assert.Equal(2, sw.Next.Count);
				Assert.Equal(pri.pri_rail_index, sw.Next[0].Parent.RailIndex);
			}

			// The broken rails (flag 6) 4 and 9 are grouped with each other across the gap.
			Rail before = Rails.RailList[4], after = Rails.RailList[9];
			Assert.Contains(before.RailLineList[0, 4].Group, n => n.Parent == after);
			Assert.Contains(after.RailLineList[0, 0].Group, n => n.Parent == before);
		}

		// A row whose model has no Rail (row 8 given the pole's) stops the build there, as a bad
		// model number does: the rails built keep their table indices, and rail 7, which names
		// rail 8 as next, is left unlinked.
		[Fact]
		public void ARowWhoseModelHasNoRailStopsTheBuildThere()
		{
			Stage(out StringWriter log, null, "\n2\t7\t6\t", "\n3\t7\t6\t");
			Assert.Contains("rail Err!!", log.ToString());
			Assert.Equal(8, Rails.RailList.Count);
			for (int i = 0; i < 8; i++) Assert.Equal(i, Rails.RailList[i].RailIndex);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// A turned piece (flag 5, 0x20; here rail 7) faces back along the end of the piece before
		// it, and the piece after it joins its end.
		[Fact]
		public void ATurnedPieceFacesBackAlongTheEndBeforeIt_TheNextJoinsItsEnd()
		{
			Stage(out _, null, "\t0.6\t0\t", "\t0.6\t0x20\t");
			Rail turned = Rails.RailList[7];
			Assert.Equal(180f, Vector3.Angle(Rails.RailList[6].LastTrans.forward, turned.transform.forward), 1);
			Assert.Equal(0f, Vector3.Distance(turned.LastTrans.position, Rails.RailList[8].transform.position), 2);
		}

		// A link list with repeats, however they alternate, keeps one of each.
		[Fact]
		public void NullRemove_KeepsOneOfEachRepeatedLink()
		{
			EngineLoop.Reset();
			RailLine a = new GameObject("R000").AddComponent<RailLine>(), b = new GameObject("R001").AddComponent<RailLine>();
			List<RailLine> list = new List<RailLine> { a, b, a, b };
			a.NullRemove(list);
			Assert.Equal(new[] { a, b }, list);
		}

		// ChangeBlock(no, 1, 3) keeps only the blocks no-1 .. no+3 on, so a rail is shown only
		// within that window of its table block.
		[Fact]
		public void BlockWindowShowsOnlyTheRailsAroundTheBlock()
		{
			Stage(out _);
			foreach (int no in new[] { 2, 0 })
			{
				Rails.mRailBlockMgr.ChangeBlock(no, 1, 3);
				for (int i = 0; i < Tbl.RailList.Length; i++)
				{
					int block = Tbl.RailList[i].block;
					Assert.Equal(block >= no - 1 && block <= no + 3, Rails.RailList[i].gameObject.activeInHierarchy);
				}
			}
		}
	}
}
