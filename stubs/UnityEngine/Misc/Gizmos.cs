// Stand-in for UnityEngine.Gizmos (Unity engine): editor scene-view drawing, which does nothing in
// a player; the colour is kept.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
