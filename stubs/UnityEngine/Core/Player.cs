// Stand-in for UnityEngine.Time, Debug, Application, Screen, LayerMask and the inspector
// attributes (Unity engine). Time is a fixed 1/60 s a frame; Debug writes to standard output.
// Own implementation of the members the game calls.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void ResetClock()
        {
            timeScale = 1f; deltaTime = 0f; unscaledDeltaTime = 0f; time = 0f; unscaledTime = 0f;
            realtimeSinceStartup = 0f; frameCount = 0;
        }
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            unscaledTime += FrameStep;
            realtimeSinceStartup += FrameStep;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where log lines go; standard output unless a runner redirects it.</summary>
        public static System.IO.TextWriter Out = Console.Out;

        static void Write(string text, LogType type)
        {
            string line = type == LogType.Log ? text : type + ": " + text;
            Out.WriteLine(line);
            Application.RaiseLog(text, type);
        }
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Log); }
        public static void LogWarning(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Warning); }
        public static void LogError(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Error); }
        public static void LogException(Exception e)
        {
            string where = "";
            if (e.StackTrace != null)
            {
                string[] lines = e.StackTrace.Split('\n');
                where = "\n" + string.Join("\n", lines, 0, Math.Min(4, lines.Length)).TrimEnd();
            }
            Write(e.GetType().Name + ": " + e.Message + where, LogType.Exception);
        }
    }

    public static class Application
    {
        /// <summary>The project folder (holding Assets/); the runner sets it, the working folder by default.</summary>
        public static string ProjectRoot = System.IO.Directory.GetCurrentDirectory();
        public static string dataPath { get { return ProjectRoot.Replace('\\', '/').TrimEnd('/') + "/Assets"; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            Debug.Out.WriteLine("Application.Quit: the game ends.");
        }
        [Obsolete("Use SceneManager.LoadSceneAsync")]
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            Debug.LogError("Scene '" + levelName + "' couldn't be loaded because it has not been added to the build settings.");
            return null;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "TrainMdl", "BlindScene" };
        int m_Mask;
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_Names.Length; i++) if (s_Names[i] == layerName && layerName.Length > 0) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n.Trim()); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    // ---- inspector attributes: no effect at run time ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}
