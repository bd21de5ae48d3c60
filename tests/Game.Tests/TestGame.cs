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
	}
}
