using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The start: boot to the menu, the museum and quit slots, and boot's own rules.</summary>
	public class BootTests
	{
		static GameRunner Boot(out StringWriter log, string root = null)
		{
			GameRunner g = root == null ? TestGame.New(out log) : new GameRunner(root, log = new StringWriter());
			g.LoadScene();
			g.Execute("wait 400");
			return g;
		}

		[Fact]
		public void BootsToMenuWithBgmAndSlot0Message()
		{
			GameRunner g = Boot(out StringWriter log);
			g.Execute("dump");
			string text = log.ToString();
			Assert.Contains("GameMgr Awake", text);
			Assert.Contains("MenuScene(Clone) [MenuSceneMgr]", text);
			Assert.Contains("BGM0 [AudioSource playing main, BGMPlayer]", text);
			Assert.Contains("[UILabel \"体験版を遊びます\\nキーボードは←→キーとEnterキーで\\nOptionを開いて下さい\"]", text);
			Assert.Contains("[Text \"キーコンフィグが出来ます\"]", text);
			Assert.Equal(0, cGameMgr.Instance.SoundMgr.BGM_Player[0].BGMNo);
			Assert.False(cGameMgr.Instance.mLoadingBar.gameObject.activeSelf);
		}

		// The light cameras render from the first frame, before the boot's camera setup ends; the
		// fog density after each frame is the normal one.
		[Fact]
		public void FogDensityIsTheNormalOneWhileTheCamerasAreBuilt()
		{
			GameRunner g = TestGame.New(out _);
			g.LoadScene();
			g.Execute("wait 1");
			Assert.Equal(cGameMgr.Instance.FogDensity, RenderSettings.fogDensity);
		}

		[Fact]
		public void MuseumSlotOnlyPlaysCancelSE()
		{
			GameRunner g = Boot(out StringWriter log);
			g.Execute("press LeftArrow");
			g.Execute("wait 40");
			MenuSceneMgr menu = cGameMgr.Instance.mMenuSceneMgr;
			Assert.Equal(3, menu.mMenuMode.ModeSelCur);
			g.Execute("press Return");
			Assert.Equal("SE002", cGameMgr.Instance.SoundMgr.SE_Player.lastOneShot);
			Assert.Equal(0, menu.mMenuMode.mMode);
			Assert.False(menu.IsEnd);
			Assert.Contains("ミュージアムモードです", cGameMgr.Instance.mMsgWnd.MsgText.text);
		}

		[Fact]
		public void QuitSlotFadesThenQuitsAfterOneAndAHalfSeconds()
		{
			GameRunner g = Boot(out StringWriter log);
			g.Execute("press RightArrow");
			g.Execute("wait 40");
			Assert.Equal(5, cGameMgr.Instance.mMenuSceneMgr.mMenuMode.ModeSelCur);
			g.Execute("press Return");
			Assert.Equal("SE003", cGameMgr.Instance.SoundMgr.SE_Player.lastOneShot);
			g.Execute("wait 80");
			Assert.False(g.Quit);
			Assert.True(cGameMgr.Instance.mFade.IsFade());
			g.Execute("wait 20");
			Assert.True(g.Quit);
			Assert.Contains("Application.Quit", log.ToString());
		}

		[Fact]
		public void MissingBundleIsLoggedAndBootGoesOn()
		{
			string root = TestGame.CopyProject("boot-nobundle");
			Directory.Delete(Path.Combine(root, "InGameData", "commonse.den"), true);

			GameRunner g = Boot(out StringWriter log, root);
			string text = log.ToString();
			Assert.Contains("No AssetBundle!! commonse", text);
			Assert.Contains("LoadCommonSEComp Err!!", text);
			Assert.Contains("GameMgr Awake", text);
			Assert.Null(cGameMgr.Instance.SoundMgr.SelectSE);
			Assert.NotNull(cGameMgr.Instance.SoundMgr.BtlSE_Breake);
			Assert.NotNull(cGameMgr.Instance.mMenuSceneMgr);
		}

		// A clip missing from its bundle is read from the loose file beside it: interleaved stereo
		// floats, so 8 samples are 4 frames.
		[Fact]
		public void LooseClipFallbackCountsFramesOfTwoChannels()
		{
			string root = TestGame.CopyProject("boot-looseclip");
			Directory.CreateDirectory(Path.Combine(root, "InGameData", "commonse"));
			File.WriteAllBytes(Path.Combine(root, "InGameData", "commonse", "loose.ogg"), new byte[32]);
			Boot(out _, root);
			cAssetLoader loader = cGameMgr.Instance.Loader;
			Assert.Equal(4f / 44100, loader.LoadAudioClip(loader.GetAssetBundle("commonse"), "loose").length, 6);
		}

		// Sound tables are written with dots: a comma locale reads the opening's BGM table the same.
		[Fact]
		public void BgmTableReadsTheSameUnderACommaLocale()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				TestGame.Opening(out _);
				Assert.Equal(0.25f, cGameMgr.Instance.mComicMgr.ComicList[0].sc.BGMList[0].BGMData.sound_table.EndTime);
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		// The downloader (no network here): a failed request reaches the error callback alone.
		[Fact]
		public void FailedDownloadCallsErrNotLoadComp()
		{
			EngineLoop.Reset();
			LoadURL url = new GameObject("url").AddComponent<LoadURL>();
			string err = null;
			bool comp = false;
			url.Err = s => err = s;
			url.LoadComp = (w, f) => comp = true;
			url.Load("file_list0.99.txt");
			for (int i = 0; i < 3; i++) EngineLoop.Frame();
			Assert.Equal("no network", err);
			Assert.False(comp || url.LoadingFlg);
		}
	}
}
