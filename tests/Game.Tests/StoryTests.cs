using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Behind the trial gate: the story start (toStory, toBtlScene), the pause window and the
	/// way back to the menu.</summary>
	public class StoryTests
	{
		/// <summary>
		/// A running menu with story `open` opened in the save data (story 0 is open already), then the
		/// gate (TestGame.Gate), the book ring turned by the `turns` commands, the book confirmed, and
		/// the train select's DragBtn clicked, which calls MenuSceneMgr.toStory.
		/// </summary>
		static GameRunner Story(out StringWriter log, Define.eStory open, string turns)
		{
			GameRunner g = TestGame.Menu(out log);
			cGameMgr.Instance.mSaveData.OpenStoryFlg.SetFlg((int)open, true);
			TestGame.Gate(g);
			foreach (string c in turns.Split(';', System.StringSplitOptions.RemoveEmptyEntries)) g.Execute(c);
			g.Execute("mouse 960 200");
			g.Execute("press Return");
			g.Execute("wait 70");
			Assert.True(Menu.mTrainSelect.IsActive);
			SE.lastOneShot = null;
			g.Execute("click MenuScene(Clone)/UI/DragBtn");
			Assert.Equal("SE003", SE.lastOneShot);
			return g;
		}

		static MenuSceneMgr Menu { get { return cGameMgr.Instance.mMenuSceneMgr; } }
		static AudioSource SE { get { return cGameMgr.Instance.SoundMgr.SE_Player; } }
		static PauseUI Pause { get { return cGameMgr.Instance.mPauseUI; } }

		static bool Started()
		{
			ComicMgr c = cGameMgr.Instance.mComicMgr;
			return c.ComicList.Count > 0 && c.ComicList[0].IsStart;
		}

		// Runs until both trains are placed and comic script 0 has started (the last step of the
		// train load), at most 400 frames.
		static void RunUntilStarted(GameRunner g)
		{
			cGameMgr m = cGameMgr.Instance;
			for (int i = 0; i < 400 && !(m.mTrainOrg != null && m.mTrainOrg.Length == 2 && Started()); i++) g.Execute("wait 1");
			Assert.Equal(2, m.mTrainOrg.Length);
			Assert.True(Started());
		}

		static void Step(GameRunner g, string command, string se)
		{
			SE.lastOneShot = null;
			g.Execute(command);
			g.Execute("wait 60");
			Assert.Equal(se, SE.lastOneShot);
		}

		static void AssertOpen(bool open)
		{
			Assert.Equal(open, Pause.Tree.gameObject.activeSelf);
			Assert.Equal(open, Pause.ReturnBtn.enabled);
			Assert.Equal(open, Pause.CloseBtn.enabled);
			Assert.Equal(!open, Pause.OpenBtn.enabled);
			Assert.Equal(!open, Pause.OpenBtn.gameObject.activeSelf);
			if (open) Assert.Equal(1f, Pause.Tree.localScale.x, 3);
		}

		/// <summary>
		/// The open book of the default save data, story 0 (eHQXXXX): the menu goes, toBtlScene builds
		/// the story scene and reads the stage through tbl/tq300 (a link to the tq300 bundle). Trains
		/// load only for eTQ300, so here the run ends with the stage built, no trains, no script, and the
		/// screen still faded out under the loading spinner; the pause window can be opened.
		/// </summary>
		[Fact]
		public void DragBtnStartsTheChosenStory_Story0BuildsTheStageFromTblTq300WithNoTrains()
		{
			GameRunner g = Story(out StringWriter log, Define.eStory.eHQXXXX, "");
			g.Execute("wait 400");
			cGameMgr m = cGameMgr.Instance;
			Assert.True(Menu == null);
			Assert.Equal(Define.eStory.eHQXXXX, m.SelectStory);
			Assert.True(m.IsStoryMode());
			Assert.Contains("AssetBundle:tbl/tq300.den", log.ToString());
			Assert.DoesNotContain("AssetBundle:tq300.den", log.ToString());

			Assert.NotNull(m.StName);
			Assert.NotNull(m.FVTMgr);
			Assert.NotNull(m.TrainUI.mTrainSound);
			Assert.Equal(10, m.mStageTblMgr.RailList.Length);
			Assert.Equal(10, m.mRailMgr.RailList.Count);
			Assert.Equal(3, m.mAmbMgr.AmbList.Count);
			Assert.NotNull(m.mMainCamera.SkyObject.GetComponent<YakeiDoom>());
			Assert.Equal("FantasySky_Night1", RenderSettings.skybox.name);
			Assert.True(RenderSettings.fog);
			Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
			Assert.Equal(0.005f, RenderSettings.fogDensity);
			// The scene manager, off while the stage was built, is on again once it is ready.
			Assert.True(m.mSceneMgr.gameObject.activeSelf);
			Assert.Same(m.mSceneMgr.transform, m.mMainCamera.transform.parent);

			Assert.Null(m.mTrainOrg);
			Assert.Empty(m.mDataMgr.GetBtlTrainOrg());
			Assert.False(Started());
			Assert.Equal(1f, m.mFade.FadeAlpha.Get());
			Assert.Equal(1f, m.mFade.LoadingSprite.color.a);

			AssertOpen(false);
			Step(g, "press Escape", "SE003");
			AssertOpen(true);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		/// <summary>
		/// Story eTQ300 (opened in the save data by the test, so that trains are built before the way
		/// back): Escape opens the pause window, Escape closes it, its open button opens it, its close
		/// button closes it; its menu button fades out and calls toMenu, which drops the race and builds
		/// a menu whose carousel turns and skips slots 1 and 2; slot 0 then runs a second battle with
		/// trains of its own.
		/// </summary>
		[Fact]
		public void PauseOpensAndCloses_ItsMenuButtonRebuildsTheMenu_ThenSlot0RunsASecondBattle()
		{
			GameRunner g = Story(out StringWriter log, Define.eStory.eTQ300, "press RightArrow;wait 40;press RightArrow;wait 40");
			RunUntilStarted(g);
			cGameMgr m = cGameMgr.Instance;
			Assert.Equal(Define.eStory.eTQ300, m.SelectStory);
			TrainOrg[] first = m.mTrainOrg;
			Assert.Equal(2, first.Length);

			AssertOpen(false);
			Step(g, "press Escape", "SE003");
			AssertOpen(true);
			Step(g, "press Escape", "SE002");
			AssertOpen(false);
			Step(g, "click GamePause(Clone)/OpenBtn", "SE003");
			AssertOpen(true);
			Step(g, "click GamePause(Clone)/Tree/CloseBtn", "SE002");
			AssertOpen(false);
			Step(g, "press Escape", "SE003");

			PauseUI pause = Pause;
			Step(g, "click GamePause(Clone)/Tree/ReturnBtn", "SE003");
			Assert.True(m.mFade.IsFade());
			g.Execute("wait 200");
			Assert.True(pause == null);
			Assert.Null(m.mTrainOrg);
			Assert.True(first[0] == null && first[1] == null);
			Assert.Empty(m.mDataMgr.GetBtlTrainOrg());
			Assert.True(m.TrainUI == null);
			Assert.NotNull(Menu);
			Assert.Same(Menu.CamTree.transform, m.mMainCamera.transform.parent);
			Assert.False(m.mFade.IsFade());

			g.Execute("press LeftArrow");
			g.Execute("wait 40");
			Assert.Equal(3, Menu.mMenuMode.ModeSelCur);
			g.Execute("press RightArrow");
			g.Execute("wait 40");
			Assert.Equal(0, Menu.mMenuMode.ModeSelCur);
			g.Execute("press Return");
			RunUntilStarted(g);

			Assert.True(Menu == null);
			Assert.Equal(2, m.mTrainOrg.Length);
			Assert.Equal(Define.eOrg.H2000, m.mTrainOrg[0].mBtlTrain.OrgInfo.Org);
			Assert.Equal(Define.eOrg.TQ300, m.mTrainOrg[1].mBtlTrain.OrgInfo.Org);
			for (int i = 0; i < 2; i++)
			{
				StageTblMgr.start_pos start = m.mStageTblMgr.RailPos[i];
				Assert.Same(m.mRailMgr.GetRailLine(start.r.rail, start.r.no), m.mTrainOrg[i].GetTopTrainBody().pTrack(0).FrontWheel.NowRail);
			}
			Assert.Same(m.mTrainOrg[1], m.mControll.mCPURoot.mCPUTrain);
			Assert.True(m.mSceneMgr.gameObject.activeInHierarchy);
			Assert.Same(m.mSceneMgr.transform, m.mMainCamera.transform.parent);
			Assert.DoesNotContain("Exception", log.ToString());
		}
	}
}
