// Stand-in for TextMesh Pro's TMPro namespace (TMPro package): the game only names the namespace in
// a `using` (MenuModeSelect, KeyConfigUI) and calls no TMP member, so it holds TMP_Text alone.
namespace TMPro
{
    public abstract class TMP_Text
    {
    }
}
