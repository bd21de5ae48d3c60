// Stand-in for the UnityEngine.Rendering namespace (Unity engine): the splash screen (there is
// none here, so it is always finished) and the cull and blend enums with Unity's numbers.
namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished { get { return true; } }
    }

    public enum CullMode { Off = 0, Front = 1, Back = 2 }

    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
