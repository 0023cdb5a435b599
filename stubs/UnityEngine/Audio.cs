// Stand-in for the Unity engine (headless): audio (playing prints "[sound] <clip> (volume v)", the
// speaker's stand-in; a playing sound's volume change prints "[sound] <clip> (volume now v)") and
// animation (Animator records its state; host-wired events fire on time).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float m_length = 1f;
        public float length => m_length;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool m_playing, m_looping;
        [NonSerialized] double m_end;   // game time the current sound stops (unless looping)
        public AudioClip clip { get; set; }
        float m_volume = 1f;
        // a change heard at once: the volume of a sound that is playing
        public float volume
        {
            get => m_volume;
            set
            {
                bool heard = isPlaying && value != m_volume && !Object.IsNull(clip);
                m_volume = value;
                if (heard) Player.Output.WriteLine("[sound] " + clip.name + " (volume now " + value.ToString("0.00", CultureInfo.InvariantCulture) + ")");
            }
        }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => m_playing && (m_looping || Time.s_time < m_end - 1e-6);

        void Speak(AudioClip c)
        {
            if (Object.IsNull(c)) return;
            float v = AudioListener.volume * volume;
            Player.Output.WriteLine("[sound] " + c.name + " (volume " + v.ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }
        public void Play()
        {
            if (!isActiveAndEnabled || Object.IsNull(clip)) return;
            m_playing = true; m_looping = loop;
            m_end = Time.s_time + clip.length;
            Speak(clip);
        }
        public void Stop() { m_playing = false; m_looping = false; }
        internal override void OnActiveChanged(bool active)
        {
            if (!active) Stop();
            else if (playOnAwake && !Object.IsNull(clip)) Play();
        }
    }

    // ------------------------------------------------------------------ animation
    public class Motion : Object { }
    public sealed class AnimationClip : Motion
    {
    }
    public struct AnimatorClipInfo
    {
        internal AnimationClip m_clip;
        public AnimationClip clip => m_clip;
    }

    /// <summary>
    /// Records the state it was told to play. Stand-in-only: AddEvent wires an animation event
    /// (what the clip in Unity would call) that fires that many seconds into the state.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        internal static readonly List<Animator> s_playing = new List<Animator>();
        Dictionary<string, List<(float time, string function, Action callback)>> m_events =
            new Dictionary<string, List<(float, string, Action)>>();
        [NonSerialized] string m_state;
        [NonSerialized] float m_stateTime;
        [NonSerialized] int m_playFrame = -1;
        [NonSerialized] readonly HashSet<int> m_fired = new HashSet<int>();

        /// <summary>Stand-in only: the state last played (null if none).</summary>
        public string currentState => m_state;

        /// <summary>Stand-in only: time seconds after Play(stateName), SendMessage(functionName) on this object.</summary>
        public void AddEvent(string stateName, float time, string functionName) => Events(stateName).Add((time, functionName, null));
        /// <summary>Stand-in only: time seconds after Play(stateName), run callback.</summary>
        public void AddEvent(string stateName, float time, Action callback) => Events(stateName).Add((time, null, callback));
        List<(float, string, Action)> Events(string state)
        {
            if (!m_events.TryGetValue(state, out var l)) m_events[state] = l = new List<(float, string, Action)>();
            return l;
        }
        internal override void OnCloned(Component source) =>
            m_events = ((Animator)source).m_events.ToDictionary(p => p.Key, p => p.Value.ToList());

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_stateTime = float.IsInfinity(normalizedTime) || normalizedTime < 0 ? 0f : normalizedTime;
            m_fired.Clear();
            m_playFrame = Time.frameCount;
            if (!s_playing.Contains(this)) s_playing.Add(this);
            FireDue();
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            m_state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { m_clip = new AnimationClip { name = m_state } } };

        public void Update(float deltaTime) { m_stateTime += deltaTime; FireDue(); }

        // Called once a frame: the state's time runs while the animator is active and enabled.
        internal static void Tick()
        {
            foreach (var a in s_playing.ToArray())
            {
                if (a.m_destroyed) { s_playing.Remove(a); continue; }
                if (!a.isActiveAndEnabled || a.m_playFrame == Time.frameCount) continue;
                a.Update(Time.kStep);
            }
        }
        void FireDue()
        {
            if (m_state == null || !isActiveAndEnabled || !m_events.TryGetValue(m_state, out var list)) return;
            string state = m_state;
            for (int i = 0; i < list.Count; i++)
            {
                if (m_fired.Contains(i) || list[i].time > m_stateTime + 1e-4f) continue;
                m_fired.Add(i);
                var e = list[i];
                try
                {
                    if (e.callback != null) e.callback();
                    else gameObject.SendMessage(e.function);
                }
                catch (Exception ex) { Stage.LogException(ex); }
                if (m_state != state || m_destroyed) return;   // the event played another state
            }
        }
    }
}
