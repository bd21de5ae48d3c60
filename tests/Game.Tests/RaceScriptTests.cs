using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Menu slot 0 to the end of the race through its comic scripts (InGameData/comic):
	/// comic0000 opens it, comic0001 runs at the event on rail 3, comic0002 ends it on rail 6.</summary>
	public class RaceScriptTests
	{
		static cGameMgr M { get { return cGameMgr.Instance; } }
		static ScriptLine Line(int n) { return M.mComicMgr.ComicList[n]; }
		static ScriptEngine Engine { get { return M.mComicMgr.mScriptEngine; } }

		static void Until(GameRunner g, Func<bool> done, int max, string what) { TestGame.Until(g, done, max, what); }
		static GameRunner Opening(out StringWriter log) { return TestGame.Opening(out log); }

		// The race as a player starts it, then the player holds the accelerate key.
		static GameRunner Race(out StringWriter log)
		{
			GameRunner g = TestGame.Race(out log);
			g.Execute("hold Joystick1Button0");
			return g;
		}

		[Fact]
		public void Opening_PanelsShowTheMessageTypesOutTheAccelerateKeyGoesOn_ThenBtlStartAndTheHud()
		{
			GameRunner g = Opening(out StringWriter log);
			Until(g, () => Line(0).PutScliptNo == 13, 120, "narration started");
			Assert.Equal(0f, M.TrainUI.mPanel.alpha);
			ComicScript sc = Line(0).sc;
			Assert.Equal(2, sc.KomaList.Count);
			Assert.Equal(new Vector3(-300f, 100f, 0f), sc.KomaList[0].transform.localPosition);
			Assert.Equal(new Vector3(300f, -100f, 0f), sc.KomaList[1].transform.localPosition);
			for (int i = 0; i < 2; i++)
			{
				Assert.True(sc.KomaList[i].Tex.gameObject.activeInHierarchy);
				Assert.Equal(1f, sc.KomaList[i].Tex.alpha);
				Assert.Same(sc.SpriteList[i].texture, sc.KomaList[i].Tex.mainTexture);
			}
			Assert.Equal(new[] { "op01", "op02" }, sc.SpriteFileList.ToArray());
			Assert.True(Engine.BG.gameObject.activeInHierarchy);
			Assert.Contains(M.mComicMgr.mAudioPlayerList, a => a.Player.lastOneShot == "se_op");
			Assert.True(M.IsBGMPlay(0));
			Assert.Contains(M.SoundMgr.BGM_Player, p => p.BGMNo == 0 && p.Loop_Player.clip == sc.BGMList[0].BGMData.loop);

			// One character about every other frame, up to the whole text.
			List<string> typed = new List<string>();
			Until(g, () =>
			{
				string t = M.mMsgWnd.MsgText.text;
				if (typed.Count == 0 || typed[typed.Count - 1] != t) typed.Add(t);
				return Line(0).PutScliptNo == 14;
			}, 200, "message typed out");
			Assert.True(typed.Count > 15, string.Join("|", typed));
			for (int i = 1; i < typed.Count; i++) Assert.StartsWith(typed[i - 1], typed[i]);
			Assert.Equal("北駅まで一本勝負！\nアクセルで発車だ", typed[typed.Count - 1]);

			g.Execute("wait 60");											// it waits for the key
			Assert.Equal(14, Line(0).PutScliptNo);
			Assert.False(M.FlgChk(Define.MGR_FLG_RACE_START));
			g.Execute("press Joystick1Button0");
			g.Execute("wait 1");
			Assert.True(Line(0).PutScliptNo > 14);
			Assert.False(M.mMsgWnd.ShowFlg);
			Assert.False(sc.KomaList[0].gameObject.activeSelf);

			Until(g, () => Line(0).IsEnd, 120, "opening ended");
			Assert.True(M.FlgChk(Define.MGR_FLG_RACE_START));
			Assert.Equal(-1, M.WinTrain);
			Assert.True(Engine.mEventCheckerMgr.mEventCheckerList[0].gameObject.activeSelf);
			g.Execute("wait 31");
			Assert.Equal(1f, M.TrainUI.mPanel.alpha);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		[Fact]
		public void Opening_TheSkipKeyJumpsToTheSkipPoint()
		{
			GameRunner g = Opening(out StringWriter log);
			Until(g, () => Line(0).PutScliptNo == 13 && M.mMsgWnd.MsgText.text.Length > 2, 200, "narration typing");
			SkipEndsTheCutIn(g, log, "comic0000 Skip 15", 1);
			Until(g, () => Line(0).IsEnd, 120, "opening ended without the accelerate key");
			Assert.True(M.FlgChk(Define.MGR_FLG_RACE_START));
		}

		// The skip key during the event script lands before the commands that stop the cut-in and
		// hide its message.
		[Fact]
		public void Event_TheSkipKeyEndsTheCutIn()
		{
			GameRunner g = Race(out StringWriter log);
			Until(g, () => Line(1).IsStart && M.mMsgWnd.MsgText.text.Length > 2, 900, "cut-in typing");
			SkipEndsTheCutIn(g, log, "comic0001 Skip 6", 2);
			Until(g, () => Line(1).IsEnd, 10, "event script ended");
		}

		// The skip key: the script jumps to its skip point (logged), the message is hidden and the
		// cut-in is ending.
		static void SkipEndsTheCutIn(GameRunner g, StringWriter log, string skipped, int fvt)
		{
			g.Execute("press Joystick1Button6");
			g.Execute("wait 1");
			Assert.Contains(skipped, log.ToString());
			Assert.False(M.mMsgWnd.ShowFlg);
			Assert.True(M.FVTMgr.SearchFVT(fvt).ChkFlg(FVT_Mgr.FTV_FLG_END_WAIT));
		}

		[Fact]
		public void Event_TheStationNameCutsIn_AndTheCheckerStartsItsScript_CameraBgmAndFvtCutIn()
		{
			GameRunner g = Race(out StringWriter log);
			Until(g, () => Line(1).IsStart, 900, "event script started");
			Assert.Equal(3, M.mTrainOrg[0].GetTopTrainBody().GetTopRail());

			// The chase camera on both trains, then the event BGM (intro, then loop) in place of the
			// opening's.
			g.Execute("wait 1");
			Assert.True(Engine.ChkFlg((ulong)eScriptFlg.eCameraMode));
			Assert.Equal(-1, Engine.ScCamTrain);
			Assert.Equal(ScriptCam._eCamType.eCam_2Train, Engine.mScriptCam.CamType);
			Assert.Equal(Engine.mScriptCam.CamPos.position, M.mSceneMgr.mMainCamera.ThisCam.transform.position);
			Assert.False(M.IsBGMPlay(0));
			Assert.True(M.IsBGMPlay(100));
			BGM ev = Line(1).sc.BGMList[0].BGMData;
			BGMPlayer bgm = Array.Find(M.SoundMgr.BGM_Player, p => p.BGMNo == 100);
			Assert.Same(ev.intro, bgm.Loop_Player.clip);

			// FVT 2: face, voice and the typed text (a colour tag in it).
			FVT fvt = M.FVTMgr.SearchFVT(2);
			Assert.True(fvt.gameObject.activeSelf);
			Assert.NotNull(fvt.FaceTex.mainTexture);
			Assert.Equal("vo000", fvt.VoPlayer.clip.name);
			Assert.True(fvt.VoPlayer.isPlaying);
			Until(g, () => M.mMsgWnd.IsEnd(), 200, "cut-in text typed");
			Assert.Equal("並んできたぞ、[FF0000]TQ300[-]だ！", M.mMsgWnd.MsgText.text);
			Assert.Same(ev.loop, bgm.Loop_Player.clip);

			// Voice and text done: the cut-in stays half a second more.
			int linger = 0;
			Until(g, () => { linger++; return Line(1).PutScliptNo > 5; }, 60, "cut-in ended");
			Assert.InRange(linger, 28, 34);

			Until(g, () => Line(1).IsEnd, 10, "event script ended");
			Assert.False(M.mMsgWnd.ShowFlg);
			Assert.Equal(0, Engine.ScCamTrain);
			g.Execute("wait 31");
			Assert.False(fvt.gameObject.activeSelf);
			Assert.Equal("[i]北駅", M.StName.StationNameLabel.text);				// at 30 m on rail 3
			Assert.True(M.StName.StationNameLabel.gameObject.activeInHierarchy);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// From rail 2 the TQ300 is held to 15 km/h on its line: a player at full power passes it
		// before the end event on rail 6 and wins.
		[Fact]
		public void End_APlayerAtFullPowerPassesAndWins()
		{
			GameRunner g = Race(out StringWriter log);
			EndsWith(g, log, 0, Define.eTrainBtlPos.eTP_Btm);
		}

		// One who holds back, stopped until the TQ300 is far on beyond rail 7's curve, loses: too far for the rays, the straight-line check still finds the TQ300 ahead.
		[Fact]
		public void End_APlayerWhoHoldsBackLoses()
		{
			GameRunner g = Race(out StringWriter log);
			Until(g, () => M.mTrainOrg[0].GetTopTrainBody().GetTopRail() == 5, 900, "on rail 5");
			g.Execute("release Joystick1Button0");
			g.Execute("hold Joystick1Button3");
			TrainOrg cpu = M.mTrainOrg[1];
			Until(g, () => cpu.GetTopTrainBody().GetTopRail() == 8 && M.mControll.mCPURoot.train_len > 300f, 2000, "TQ300 far on rail 8");
			Assert.Equal(0f, M.mTrainOrg[0].GetSpeed());
			g.Execute("release Joystick1Button3");
			g.Execute("hold Joystick1Button0");
			EndsWith(g, log, 1, Define.eTrainBtlPos.eTP_TOP);
		}

		// BtlEnd names the train ahead and the end script takes its branch: FVT 3 and "勝った！" for
		// the player, FVT 4 and "負けた…" for the TQ300.
		static void EndsWith(GameRunner g, StringWriter log, int winner, Define.eTrainBtlPos cpu)
		{
			Until(g, () => Line(2).IsStart, 1200, "end script started");
			Assert.Equal(6, M.mTrainOrg[0].GetTopTrainBody().GetTopRail());
			Until(g, () => Line(2).PutScliptNo > 1, 300, "BtlEnd ran");
			Assert.Equal(cpu, M.mControll.mCPURoot.mTrainPos);
			Assert.Equal(winner, M.WinTrain);
			Until(g, () => Line(2).IsEnd, 300, "end script ended");
			Assert.Equal(winner == 0 ? "勝った！" : "負けた…", M.mMsgWnd.MsgText.text);
			Assert.Equal(winner == 0, M.FVTMgr.SearchFVT(3).ChkFlg(FVT_Mgr.FTV_FLG_START));
			Assert.Equal(winner != 0, M.FVTMgr.SearchFVT(4).ChkFlg(FVT_Mgr.FTV_FLG_START));
			Assert.False(M.mMsgWnd.ShowFlg);
			g.Execute("wait 31");
			Assert.Equal(0f, M.TrainUI.mPanel.alpha);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// A script of these commands (number, then params; 193's label text is its param), started.
		static ScriptLine Script(params float[][] cmds)
		{
			ComicScript sc = new ComicScript { ScriptNo = 9, IsLoad = true };
			sc.CreateCmd(cmds.Length);
			for (int i = 0; i < cmds.Length; i++)
			{
				float[] p = cmds[i][1..];
				sc.SetScriptCmd(i, (short)cmds[i][0], (byte)p.Length, p, cmds[i][0] == 193 ? new[] { p[0].ToString() } : null);
			}
			ScriptLine line = UnityEngine.Object.Instantiate(M.mComicMgr.ScriptPagePrefab).GetComponent<ScriptLine>();
			line.sc = sc;
			M.mComicMgr.ComicList.Add(line);
			line.StartScript();
			return line;
		}

		// A camera hand-over to a train that does not exist ends the script and leaves the camera
		// on what it was following.
		[Fact]
		public void CameraToAMissingTrain_EndsTheScriptAndKeepsTheCamera()
		{
			GameRunner g = Race(out StringWriter log);
			ScriptLine line = Script(new float[] { 472, 5 }, new float[] { 57 });
			g.Execute("wait 3");
			Assert.True(line.IsEnd);
			Assert.Equal(0, line.PutScliptNo);
			Assert.Equal(-1, Engine.ScCamTrain);
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// A goto goes on with the command right after its label (here the end).
		[Fact]
		public void GotoRunsTheCommandAfterTheLabel()
		{
			GameRunner g = Race(out _);
			ScriptLine line = Script(new float[] { 194, 1 }, new float[] { 193, 1 }, new float[] { 57 }, new float[] { 67, 600 });
			g.Execute("wait 2");
			Assert.True(line.IsEnd);
			Assert.Equal(2, line.PutScliptNo);
		}

		// The fixed camera on both trains (315) eases its look-at point to the target offset (301).
		[Fact]
		public void PointCamera_TheTargetOffsetEasesIn()
		{
			GameRunner g = Race(out _);
			Engine.mScriptCam.KoteiCamTrans = new GameObject("kotei").transform;		// as 316 sets it
			Script(new float[] { 315, 0, 1 }, new float[] { 301, 0, 0, 4, 0, 0, 30 }, new float[] { 67, 600 });
			g.Execute("wait 40");
			Assert.Equal(4f, Engine.mScriptCam.CamTargetOffset[0].localPosition.y, 3);
		}

		// A comic image bundle that does not open leaves the panels blank; the load still ends.
		[Fact]
		public void AMissingImageBundle_TheLoadEndsAndTheCutInsAreThere()
		{
			string root = TestGame.CopyProject("race-noimg");
			Directory.Delete(Path.Combine(root, "InGameData", "comic_img.den"), true);
			StringWriter log = new StringWriter();
			GameRunner g = new GameRunner(root, log);
			g.LoadScene();
			g.Execute("wait 400");
			g.Execute("press Return");
			Until(g, () => M.mComicMgr.ComicList.Count > 0 && Line(0).IsStart, 300, "opening started");
			Assert.NotNull(M.FVTMgr.SearchFVT(1));
			Assert.DoesNotContain("Exception", log.ToString());
		}

		// A face rect half the texture's size shows that half at one texel a pixel.
		[Fact]
		public void AHalfTextureFaceShowsAtItsRectSize()
		{
			TestGame.Menu(out _);
			FVT fvt = UnityEngine.Object.Instantiate(M.FVTMgr.mFVT);
			Sprite sp = Sprite.Create(new Texture2D(256, 128), new Rect(0, 0, 256, 128), new Vector2(0.5f, 0.5f));
			fvt.Create(new FVTData { FVTNo = 9, FaceNo = 0, r = new Rect(0, 0, 128, 64) }, sp, null);
			Assert.Equal(128, fvt.FaceTex.width);
			Assert.Equal(64, fvt.FaceTex.height);
		}

		// Open reads a script from its bundle folder before anything has created the comic pages.
		[Fact]
		public void OpenBeforeCreate_ReadsTheScript()
		{
			TestGame.Menu(out _);
			ComicMgr c = new GameObject("comic").AddComponent<ComicMgr>();
			c.Mgr = M;
			c.ComicKomaTree = new GameObject("tree");
			Assert.True(c.Open("comic", 1));
			Assert.Equal(11, c.ComicList[0].sc.ScriptCmdList.Length);
		}

		// Tag.ChkStr copies the text up to a tag and says where to go on; the next call starts
		// there, right after the tag.
		[Theory]
		[InlineData("ab<BR>cd", 3, "ab\ncd")]
		[InlineData("ab<WAIT030>cd", 1, "abcd")]
		[InlineData("ab<PAGE>cd", 2, "abcd")]
		[InlineData("ab<FC#255000000>cd</FC>ef", 6, "ab[FF0000]cd[-]ef")]
		public void EachTagResumesRightAfterItself(string all, int put, string whole)
		{
			Tag tag = new Tag();
			TagCmd cmd = new TagCmd();
			string dst = string.Empty;
			int pos = tag.ChkStr(all, ref dst, 0, cmd);
			Assert.Equal(put, cmd.Put);
			while (cmd.Put != 0) pos = tag.ChkStr(all, ref dst, pos, cmd);
			Assert.Equal(whole, dst);
		}

		// The command count is a 16-bit value: a script of 300 commands keeps all 300.
		[Fact]
		public void AScriptOfMoreThan255CommandsKeepsThemAll()
		{
			List<byte> bin = new List<byte>(System.Text.Encoding.ASCII.GetBytes("DEND_COMICSCRIPT"));
			bin.AddRange(new byte[] { 0, 0, 0, 0, 0, 0 });			// skipped, no images, sizes, SEs, BGMs; con_cnt
			bin.AddRange(BitConverter.GetBytes((short)300));
			for (int i = 0; i < 300; i++)
			{
				bin.AddRange(BitConverter.GetBytes((short)(i < 299 ? 455 : 57)));
				bin.Add(0);
			}
			EngineLoop.Reset();
			Debug.Out = TextWriter.Null;
			ComicMgr mgr = new GameObject("comic").AddComponent<ComicMgr>();
			ComicScript sc = new ComicScript();
			Assert.True(mgr.LoadComic(sc, bin.ToArray()));
			Assert.Equal(300, sc.ScriptCmdList.Length);
			Assert.Equal(57, sc.ScriptCmdList[299].cmd);
		}
	}
}
