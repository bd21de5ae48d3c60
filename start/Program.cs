// The start: the Unity player's part. Loads the first scene (Assets/Main.json) and runs the
// frames, driven by the console commands read from standard input (see README).
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        GameRunner runner = new GameRunner(Directory.GetCurrentDirectory(), Console.Out);
        runner.LoadScene();
        runner.Run(Console.In);
    }
}
