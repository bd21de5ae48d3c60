/*
 * Drives a particle system from Per each frame: at 0 or below it is switched off, and otherwise
 * Per becomes the start alpha.
 */
using UnityEngine;

/// <summary>
/// 力線＋呪文の発光部分のパーティクルとの連携
/// 力線の表現自体はパーティクルで行う。力線のリングの画像は不透明度のみ制御
/// </summary>
public class cLineWorkParticle : MonoBehaviour
{
    public ParticleSystem LineParticle;
    public ParticleSystem.MainModule particle_main;
    Color particle_color = Color.white;
    public Camera m_Cam;
    public float Per;

    private void Awake()
    {
        particle_main = LineParticle.main;
    }
    void Update()
    {
        LineParticle.gameObject.SetActive(Per > 0.0f);
        particle_color.a = Per;
        particle_main.startColor = particle_color;
        // Above 1 the speed is 2 + Per, so 3.5 at a Per of 1.5; at 1 or below it keeps its last
        // value.
        if (Per > 1.0f)
        {
            particle_main.simulationSpeed = 2.0f + Per;
        }
    }
}
