// Stand-in for UnityEngine.Canvas (Unity engine, uGUI): state only. A canvas keeps the camera it is
// drawn for and its sorting order; nothing is drawn. Own implementation of the members the game calls.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }
}
