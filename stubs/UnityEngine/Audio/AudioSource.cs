// Stand-in for UnityEngine.AudioSource and AudioListener (Unity engine): state only, no sound,
// but what a player would observe is kept: the clip, volume, pitch, loop, the play position
// (`time`) and `isPlaying`. The frame loop calls AudioSource.Tick once a frame: a playing source's
// time advances by the frame's real time times its pitch, and at the clip's end a looping source
// wraps round while any other stops. A one-shot counts as playing for its clip's length. A source
// stops when it is disabled or its object goes inactive, and plays on activation if playOnAwake.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        /// <summary>The sources that are playing something (a clip or one-shots).</summary>
        static readonly List<AudioSource> s_Live = new List<AudioSource>();

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;

        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;
        /// <summary>Seconds left of each one-shot still sounding.</summary>
        [NonSerialized] readonly List<float> m_OneShots = new List<float>();
        /// <summary>The name of the last clip given to PlayOneShot, and how many one-shots were played.</summary>
        [NonSerialized] internal string lastOneShot;
        [NonSerialized] internal int oneShotCount;
        /// <summary>True while a one-shot is still sounding.</summary>
        internal bool OneShotPlaying { get { return isActiveAndEnabled && m_OneShots.Count > 0; } }

        /// <summary>Changing the clip stops the source, as in Unity.</summary>
        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (ReferenceEquals(m_Clip, value)) return;
                m_Clip = value;
                m_Playing = false;
                m_Time = 0f;
            }
        }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>The play position in seconds within the clip.</summary>
        public float time
        {
            get { return m_Time; }
            set
            {
                if (m_Clip == null) return;
                m_Time = Mathf.Clamp(value, 0f, m_Clip.length);
            }
        }

        public bool isPlaying
        {
            get { return isActiveAndEnabled && (m_Playing || m_OneShots.Count > 0); }
        }

        bool CanPlay()
        {
            if (m_Destroyed) return false;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }

        /// <summary>Plays the clip from `time` (from the start again if it is already playing).</summary>
        public void Play()
        {
            if (!CanPlay() || m_Clip == null) return;
            if (m_Playing) m_Time = 0f;
            m_Playing = true;
            if (m_Clip.length <= 0f) { m_Playing = false; m_Time = 0f; return; }
            if (!s_Live.Contains(this)) s_Live.Add(this);
        }

        /// <summary>Stops the clip and any one-shots; the position goes back to the start.</summary>
        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
            m_OneShots.Clear();
            s_Live.Remove(this);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay()) return;
            lastOneShot = clip.name;
            oneShotCount++;
            if (clip.length <= 0f) return;
            m_OneShots.Add(clip.length);
            if (!s_Live.Contains(this)) s_Live.Add(this);
        }

        /// <summary>Advances every playing source by dt seconds of real time (called once a frame).</summary>
        internal static void Tick(float dt)
        {
            foreach (AudioSource s in s_Live.ToArray())
            {
                if (s.m_Destroyed || !s.isActiveAndEnabled) { s.Stop(); continue; }
                float step = dt * Math.Abs(s.m_Pitch);
                if (s.m_Playing)
                {
                    float len = s.m_Clip != null ? s.m_Clip.length : 0f;
                    s.m_Time += step;
                    if (len <= 0f) { s.m_Playing = false; s.m_Time = 0f; }
                    else if (s.m_Time >= len)
                    {
                        if (s.m_Loop) s.m_Time %= len;
                        else { s.m_Playing = false; s.m_Time = 0f; }
                    }
                }
                for (int i = s.m_OneShots.Count - 1; i >= 0; i--)
                {
                    s.m_OneShots[i] -= step;
                    if (s.m_OneShots[i] <= 0f) s.m_OneShots.RemoveAt(i);
                }
                if (!s.m_Playing && s.m_OneShots.Count == 0) s_Live.Remove(s);
            }
        }

        /// <summary>playOnAwake when the object becomes active; everything stops when it goes inactive.</summary>
        internal override void OnEngineActivate(bool active)
        {
            if (!active) { Stop(); return; }
            if (m_PlayOnAwake && enabled && m_Clip != null && !m_Playing) Play();
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
