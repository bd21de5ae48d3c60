/*
 * Logs the name of every GameObject that Unity reports in a particle collision on this object, and
 * does nothing else.
 */
using UnityEngine;

/// <summary>
/// ワイパー専用の処理
/// </summary>
public class WiperCollider : MonoBehaviour
{

    private void OnParticleCollision(GameObject other)
    {
        Debug.Log (other.name);
    }
}
