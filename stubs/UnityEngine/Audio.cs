// Stand-in for the Unity engine (headless): audio (playing prints "[sound] <clip> (volume v)", the
// speaker's stand-in; a playing sound's volume change prints "[sound] <clip> (volume now v)") and
// animation (Animator records its state; host-wired events fire on time).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object
    {
        internal float m_length = 1f;
        public float length => m_length;
        public int frequency => 44100;
        public int channels => 2;
        public int samples => (int)(m_length * 44100);
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_length = frequency > 0 ? (float)lengthSamples / frequency : 1f };
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool m_playing, m_looping, m_paused;
        [NonSerialized] double m_start, m_end;   // game times the current sound started / stops (unless looping)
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
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public float panStereo { get; set; }
        public bool isPlaying => m_playing && !m_paused && (m_looping || Time.s_time < m_end - 1e-6);
        public float time
        {
            get => isPlaying ? (float)(Time.s_time - m_start) : 0f;
            set => m_start = Time.s_time - value;
        }
        public int timeSamples { get => (int)(time * 44100); set => time = value / 44100f; }

        void Speak(AudioClip c, float scale)
        {
            if (Object.IsNull(c) || mute || AudioListener.pause && !ignoreListenerPause) return;
            float v = (ignoreListenerVolume ? 1f : AudioListener.volume) * volume * scale;
            Player.Output.WriteLine("[sound] " + c.name + " (volume " + v.ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }
        public void Play()
        {
            if (!isActiveAndEnabled || Object.IsNull(clip)) return;
            m_playing = true; m_paused = false; m_looping = loop;
            m_start = Time.s_time;
            m_end = Time.s_time + clip.length;
            Speak(clip, 1f);
        }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (!isActiveAndEnabled || Object.IsNull(c)) return;
            if (!isPlaying) { m_playing = true; m_looping = false; m_paused = false; m_start = Time.s_time; m_end = Time.s_time; }
            if (!m_looping) m_end = Math.Max(m_end, Time.s_time + c.length);
            Speak(c, volumeScale);
        }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) => PlayClipAtPoint(c, position, 1f);
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume)
        {
            if (Object.IsNull(c)) return;
            Player.Output.WriteLine("[sound] " + c.name + " (volume " + (AudioListener.volume * volume).ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }
        public void Stop() { m_playing = false; m_looping = false; m_paused = false; }
        public void Pause() { if (isPlaying) m_paused = true; }
        public void UnPause() => m_paused = false;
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
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips => new AnimationClip[0];
    }
    public struct AnimatorClipInfo
    {
        internal AnimationClip m_clip;
        public AnimationClip clip => m_clip;
        public float weight => 1f;
    }
    public struct AnimatorStateInfo
    {
        internal string m_name; internal float m_time, m_length;
        public bool IsName(string name) => name == m_name || name.EndsWith("." + m_name);
        public float normalizedTime => m_length > 0 ? m_time / m_length : 0f;
        public float length => m_length;
        public int fullPathHash => Animator.StringToHash(m_name ?? "");
        public int shortNameHash => Animator.StringToHash(m_name ?? "");
        public float speed => 1f;
        public bool loop => false;
    }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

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
        [NonSerialized] readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => true;
        public bool hasBoundPlayables => true;
        public int layerCount => 1;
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
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_stateTime = float.IsInfinity(normalizedTime) || normalizedTime < 0 ? 0f : normalizedTime;
            m_fired.Clear();
            m_playFrame = Time.frameCount;
            if (!s_playing.Contains(this)) s_playing.Add(this);
            FireDue();
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Play(stateNameHash.ToString(), layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName, layer, fixedTime);
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void CrossFade(string stateName, float duration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float duration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float duration) => Play(stateName);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            m_state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { m_clip = new AnimationClip { name = m_state } } };
        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => m_state == null ? 0 : 1;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { m_name = m_state, m_time = m_stateTime, m_length = 1f };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;

        public void SetTrigger(string name) => m_params[name] = true;
        public void ResetTrigger(string name) => m_params.Remove(name);
        public void SetBool(string name, bool value) => m_params[name] = value;
        public bool GetBool(string name) => m_params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => m_params[name] = value;
        public int GetInteger(string name) => m_params.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => m_params[name] = value;
        public float GetFloat(string name) => m_params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; } }
        public void Rebind() { m_state = null; m_fired.Clear(); }
        public void Update(float deltaTime) { m_stateTime += deltaTime * speed; FireDue(); }

        // Called once a frame: the state's time runs while the animator is active and enabled.
        internal static void Tick()
        {
            foreach (var a in s_playing.ToArray())
            {
                if (a.m_destroyed) { s_playing.Remove(a); continue; }
                if (!a.isActiveAndEnabled || a.m_playFrame == Time.frameCount) continue;
                a.m_stateTime += Time.kStep * a.speed;
                a.FireDue();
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

    /// <summary>Legacy animation component: records what it plays.</summary>
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        [NonSerialized] string m_playing;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying => m_playing != null;
        public bool Play() { m_playing = clip?.name ?? ""; return true; }
        public bool Play(string animation) { m_playing = animation; return true; }
        public bool IsPlaying(string name) => m_playing == name;
        public void Stop() => m_playing = null;
        public void Stop(string name) { if (m_playing == name) m_playing = null; }
        public void CrossFade(string animation) => Play(animation);
        public void Rewind() { }
        public void Sample() { }
        public System.Collections.IEnumerator GetEnumerator() { yield break; }
    }
}
