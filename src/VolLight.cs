/*
 * Scales the object and, if set, its Light by one factor: pow 0.5 gives half of BaseScale and half
 * of LightBasePow as intensity.
 */
using UnityEngine;


/// <summary>
/// ライトのみならず、ボリュームも含めて光量を上げ下げする
/// </summary>
public class VolLight : MonoBehaviour
{
    public Vector3 BaseScale;
    public Light mLight;
    public float LightBasePow;

    public void SetLightPow(float pow)
    {
        transform.localScale = BaseScale * pow;
        if (mLight != null)
        {
            mLight.intensity = LightBasePow * pow;
        }
    }
}
