// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI (TMPro package): state only. The game
// names the TMPro namespace (MenuModeSelect, KeyConfigUI) but calls no TMP member; a text component
// keeps the string it shows and draws nothing. Own implementation.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
