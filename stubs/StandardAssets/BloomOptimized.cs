// Stand-in for UnityStandardAssets.ImageEffects.BloomOptimized (Unity Standard Assets, legacy
// image effects, as changed by the game's authors to be called by hand): state only. Keeps the bloom
// settings; CustomOnRenderImage leaves the destination as the render target, as a blit would, and
// draws nothing. Own implementation of the members the game calls.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float threshold = 0.25f;
        public float intensity = 0.75f;
        public float blurSize = 1f;

        public void CustomOnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }
}
