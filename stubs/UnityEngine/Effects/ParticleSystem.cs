// Stand-in for UnityEngine.ParticleSystem, its modules and curves, and ParticleSystemRenderer
// (Unity engine): state only. A system keeps its play state (Play/Stop, playOnAwake when
// its object becomes active, a non-looping system ends after its duration plus the particles'
// lifetime) and its main and emission values. As in Unity, a module is a view of its system:
// setting a value through a copy of the module changes the system. Nothing is simulated or drawn.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public sealed class ParticleSystem : Component
    {
        // Serialized values (prefab data sets them by these names).
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Looping = true;
        [SerializeField] float m_Duration = 5f;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;

        // Play state.
        [NonSerialized] bool m_Playing, m_Paused;
        /// <summary>Simulated seconds since Play, counted up to m_ClockAt (scaled time).</summary>
        [NonSerialized] float m_Elapsed, m_ClockAt;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Brings the simulated clock up to now; a non-looping system ends after its duration and lifetime.</summary>
        void Sync()
        {
            if (!m_Playing || m_Paused) { m_ClockAt = Time.time; return; }
            m_Elapsed += (Time.time - m_ClockAt) * m_SimulationSpeed;
            m_ClockAt = Time.time;
            if (!m_Looping && m_Elapsed >= m_Duration + Math.Max(m_StartLifetime.constantMin, m_StartLifetime.constantMax))
            {
                m_Playing = false;
                m_Elapsed = 0f;
            }
        }

        public bool isPlaying { get { Sync(); return m_Playing && !m_Paused; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.PlayOne(); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.StopOne(); }

        ParticleSystem[] Systems(bool withChildren)
        {
            if (!withChildren || m_GameObject == null) return new[] { this };
            return m_GameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        void PlayOne()
        {
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
            Sync();
            if (m_Paused) { m_Paused = false; m_ClockAt = Time.time; return; }
            if (m_Playing) return;
            m_Playing = true;
            m_Elapsed = 0f;
            m_ClockAt = Time.time;
        }
        void StopOne()
        {
            m_Playing = false;
            m_Paused = false;
            m_Elapsed = 0f;
        }

        /// <summary>playOnAwake: plays when the object becomes active; stops when it goes inactive.</summary>
        internal override void OnEngineActivate(bool active)
        {
            if (active) { if (m_PlayOnAwake) PlayOne(); }
            else StopOne();
        }

        static ParticleSystem Check(ParticleSystem ps)
        {
            if (ps == null) throw new NullReferenceException("This particle system module was not taken from a live ParticleSystem.");
            return ps;
        }

        public struct MainModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal MainModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public MinMaxCurve startSize { get { return Check(m_ParticleSystem).m_StartSize; } set { Check(m_ParticleSystem).m_StartSize = value; } }
            public MinMaxCurve startSpeed { get { return Check(m_ParticleSystem).m_StartSpeed; } set { Check(m_ParticleSystem).m_StartSpeed = value; } }
            public MinMaxGradient startColor { get { return Check(m_ParticleSystem).m_StartColor; } set { Check(m_ParticleSystem).m_StartColor = value; } }
            public float simulationSpeed
            {
                get { return Check(m_ParticleSystem).m_SimulationSpeed; }
                set { ParticleSystem ps = Check(m_ParticleSystem); ps.Sync(); ps.m_SimulationSpeed = value; }
            }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_ParticleSystem;
            internal EmissionModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public bool enabled { get { return Check(m_ParticleSystem).m_EmissionEnabled; } set { Check(m_ParticleSystem).m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return Check(m_ParticleSystem).m_RateOverTime; } set { Check(m_ParticleSystem).m_RateOverTime = value; } }
        }

        /// <summary>A value given as a constant or a range of two constants (curves are not kept).</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin, m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = constant;
                m_ConstantMax = constant;
            }
            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            /// <summary>The constant of Constant mode; the same value as constantMax.</summary>
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>A colour value (gradients are not kept).</summary>
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] Color m_Color;

            public MinMaxGradient(Color color) { m_Color = color; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
