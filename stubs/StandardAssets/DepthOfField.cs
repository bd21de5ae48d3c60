// Stand-in for UnityStandardAssets.ImageEffects.DepthOfField (Unity Standard Assets, legacy image
// effects): the game only holds a reference to it (LightCamera.DoF); nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : MonoBehaviour
    {
    }
}
