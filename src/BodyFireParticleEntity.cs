using UnityEngine;

/// <summary>
/// Holds two ParticleSystem references, MainParticle and SubParticle, and has no behavior of its
/// own.
/// </summary>
public class BodyFireParticleEntity : MonoBehaviour
{
	public ParticleSystem MainParticle;
	public ParticleSystem SubParticle;
}
