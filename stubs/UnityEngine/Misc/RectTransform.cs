// Stand-in for UnityEngine.RectTransform (Unity engine): the transform of a UI element, with its
// size (sizeDelta) and pivot; `rect` is the element's rectangle around the pivot. No layout is done.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
