// Stand-in for UnityEngine.UI.Mask (Unity engine, uGUI): the game only holds a reference to it
// (SceneCamera.MaskScript); nothing is masked or drawn.
namespace UnityEngine.UI
{
    public class Mask : MonoBehaviour
    {
    }
}
