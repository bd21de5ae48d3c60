// Stand-in for UnityEngine.UI.Image and RawImage (Unity engine, uGUI): state only. An Image is a
// coloured rectangle here (the game sets only its colour, activity and position); a RawImage also
// keeps the texture it shows. Nothing is drawn. Own implementation of the members the game calls.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}
