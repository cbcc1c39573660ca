// Stand-in for the Unity engine: Animation (legacy) with its states and clips, and Animator.
// Nothing moves; a playing state's time follows the clock (Time.time × speed), so lengths,
// normalizedTime and isPlaying behave (a Once clip stops at its end, Loop goes on).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationBlendMode { Blend, Additive }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class AnimationClip : Object
    {
        // The clip's length in seconds (a view sets it; there are no curves here).
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal Animation m_owner;
        float m_time, m_stamp, m_speed = 1f;
        bool m_enabled;
        WrapMode m_wrap;
        internal readonly List<Transform> m_mixing = new List<Transform>();

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float weight { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public WrapMode wrapMode
        {
            get { return m_wrap != WrapMode.Default ? m_wrap : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_owner != null ? m_owner.wrapMode : WrapMode.Default; }
            set { m_wrap = value; }
        }
        bool Ends { get { WrapMode w = wrapMode; return w == WrapMode.Once || w == WrapMode.Default; } }
        public bool enabled
        {
            get { Settle(); return m_enabled; }
            set { if (value != m_enabled) { m_time = Raw; m_stamp = Time.time; m_enabled = value; } }
        }
        public float speed { get { return m_speed; } set { m_time = Raw; m_stamp = Time.time; m_speed = value; } }
        float Raw { get { return m_enabled ? m_time + (Time.time - m_stamp) * m_speed : m_time; } }
        public float time
        {
            get { Settle(); return Raw; }
            set { m_time = value; m_stamp = Time.time; }
        }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        // A Once clip that has run to its end stops and rewinds.
        void Settle()
        {
            if (m_enabled && Ends && length > 0f && Raw >= length) { m_enabled = false; m_time = 0f; }
        }
        internal bool Playing { get { return enabled && (!Ends || length <= 0f || Raw < length || wrapMode == WrapMode.ClampForever); } }

        /// <summary>
        /// Unity's recursive flag also adds the children of the transform to the mix. This stub
        /// ignores that flag and only records the transform given, which has no further effect
        /// here.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive) { if (!m_mixing.Contains(mix)) m_mixing.Add(mix); }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = this[newName];
            if (s == null) m_states.Add(s = new AnimationState { name = newName, m_owner = this });
            s.clip = clip;
        }
        public void RemoveClip(string name) { m_states.RemoveAll(s => s.name == name); }

        public bool isPlaying { get { return m_states.Any(s => s.Playing); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Playing; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState o in m_states)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0f; }
            if (!s.Playing) s.time = 0f;
            s.enabled = true;
            s.weight = 1f;
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// Unity blends into the state over fadeLength seconds. Here fadeLength is ignored and the
        /// state starts at once, exactly as Play would start it.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { foreach (AnimationState s in m_states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        /// <summary>
        /// Unity applies the current state of every clip to the object here. In this stub it does
        /// nothing.
        /// </summary>
        public void Sample() { }

        void OnEnable() { if (playAutomatically && clip != null && !isPlaying) Play(); }

        internal override Component CloneComponent()
        {
            var a = (Animation)base.CloneComponent();
            a.m_states = new List<AnimationState>();
            foreach (AnimationState s in m_states)
            {
                a.AddClip(s.clip, s.name);
                AnimationState n = a[s.name];
                n.wrapMode = s.wrapMode; n.layer = s.layer; n.speed = s.speed; n.blendMode = s.blendMode;
            }
            return a;
        }
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return m_name == name || (m_name != null && m_name.EndsWith("." + name)); }
    }

    // Holds its parameters and the state last played; a state's time follows the clock.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = "";
        float m_stateStart;


        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float playbackTime { get; set; }
        public float recorderStartTime { get; set; }

        T Get<T>(string name) { return m_params.TryGetValue(name, out object v) && v is T t ? t : default(T); }
        public void SetBool(string name, bool value) { m_params[name] = value; }
        public void SetFloat(string name, float value) { m_params[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetTrigger(string name) { m_params[name] = true; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_stateStart = Time.time - normalizedTime;
        }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        /// <summary>
        /// layerIndex is ignored and length is always 1, unlike Unity, which reports the playing
        /// state's own length. As a result, normalizedTime here is the seconds since Play, times
        /// speed, and it is never wrapped.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state, length = 1f, normalizedTime = (Time.time - m_stateStart) * speed };
        }
        /// <summary>
        /// Unity records animator frames here (and later replays them or rebinds the animated
        /// properties). In this stub, StartRecording, StopRecording, StartPlayback, StopPlayback
        /// and Rebind have empty bodies.
        /// </summary>
        public void StartRecording(int frameCount) { }
        public void StopRecording() { }
        // Moves the current state on by deltaTime (scaled by speed).
        public void Update(float deltaTime) { m_stateStart -= deltaTime; }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void Rebind() { }
    }
}
