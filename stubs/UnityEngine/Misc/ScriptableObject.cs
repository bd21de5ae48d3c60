// Stand-in for UnityEngine.ScriptableObject and TextMesh (Unity engine): a data-asset base class
// with no behaviour of its own, and the 3D text component.
namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public sealed class TextMesh : Component
    {
    }
}
