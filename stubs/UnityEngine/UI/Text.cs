// Stand-in for UnityEngine.UI.Text (Unity engine, uGUI): state only. Keeps the string it shows;
// nothing is drawn. Own implementation of the members the game calls.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }
}
