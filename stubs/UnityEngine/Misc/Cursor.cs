// Stand-in for UnityEngine.Cursor and CursorLockMode (Unity engine): state only; there is no
// mouse pointer to hide or lock here, the settings are kept.
namespace UnityEngine
{
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.None;
        public static bool visible = true;
    }
}
