using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game as the start does, from the project's root, with its log kept.</summary>
	public static class TestGame
	{
		public static string Root
		{
			get
			{
				string dir = System.AppContext.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
				return dir;
			}
		}

		public static GameRunner New(out StringWriter log)
		{
			log = new StringWriter();
			return new GameRunner(Root, log);
		}

		/// <summary>A copy of the game's data (Assets and InGameData) in a temporary project folder, for a
		/// test that changes it; the folder is returned.</summary>
		public static string CopyProject(string name)
		{
			string root = Path.Combine(Path.GetTempPath(), name);
			if (Directory.Exists(root)) Directory.Delete(root, true);
			foreach (string part in new[] { "Assets", "InGameData" })
			{
				string from = Path.Combine(Root, part), to = Path.Combine(root, part);
				Directory.CreateDirectory(to);
				foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
					Directory.CreateDirectory(dir.Replace(from, to));
				foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
					File.Copy(file, file.Replace(from, to), true);
			}
			return root;
		}

		/// <summary>Runs frames until done holds, at most max; fails the test with what if it never does.</summary>
		public static void Until(GameRunner g, System.Func<bool> done, int max, string what)
		{
			for (int i = 0; i < max && !done(); i++) g.Execute("wait 1");
			Assert.True(done(), what);
		}

		/// <summary>The running menu: the boot, then the carousel.</summary>
		public static GameRunner Menu(out StringWriter log)
		{
			GameRunner g = New(out log);
			g.LoadScene();
			g.Execute("wait 400");
			return g;
		}

		/// <summary>
		/// The running menu behind the trial gate: the carousel's confirm on the hidden slot 1, which
		/// calls MenuSceneMgr.SelectMode(1) and locks the carousel, as the game does there, then the
		/// book ring. Nothing in the console or the start reaches slot 1.
		/// </summary>
		public static GameRunner Gate(GameRunner g)
		{
			cGameMgr.Instance.mMenuSceneMgr.mMenuMode.ModeSelCur = 1;
			cGameMgr.Instance.mMenuSceneMgr.mMenuMode.OnEnter();
			g.Execute("wait 20");
			return g;
		}

		/// <summary>Menu slot 0 confirmed: runs until the opening comic (script 0) has started.</summary>
		public static GameRunner Opening(out StringWriter log)
		{
			GameRunner g = New(out log);
			g.LoadScene();
			g.Execute("wait 400");
			g.Execute("press Return");
			Until(g, () => cGameMgr.Instance.mComicMgr.ComicList.Count > 0 && cGameMgr.Instance.mComicMgr.ComicList[0].IsStart, 300, "opening started");
			return g;
		}

		/// <summary>The race as a player starts it: the opening plays until its message waits, the
		/// accelerate key goes on, and the opening ends with BtlStart and the HUD.</summary>
		public static GameRunner Race(out StringWriter log)
		{
			GameRunner g = Opening(out log);
			ScriptLine opening = cGameMgr.Instance.mComicMgr.ComicList[0];
			Until(g, () => opening.PutScliptNo == 14, 300, "opening waits for the key");
			g.Execute("press Joystick1Button0");
			g.Execute("wait 1");
			Until(g, () => opening.IsEnd, 120, "opening ended");
			return g;
		}
	}
}
