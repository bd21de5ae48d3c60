// Stand-in for UnityStandardAssets.ImageEffects.MotionBlur (Unity Standard Assets, legacy image
// effects, as changed by the game's authors to be called by hand): state only. Keeps the blur
// amount; CustomOnRenderImage leaves the destination as the render target, as a blit would, and
// draws nothing. Own implementation of the members the game calls.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour
    {
        public float blurAmount = 0.8f;

        public void CustomOnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }
}
