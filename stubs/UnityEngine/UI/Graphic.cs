// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity engine, uGUI): state only. A
// graphic keeps its colour; its object's transform is a RectTransform, as on every uGUI object;
// nothing is drawn. Own implementation of the members the game calls.
using System;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return m_GameObject == null ? null : m_GameObject.UseRectTransform(); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
