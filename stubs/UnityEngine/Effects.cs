// Stand-in for the Unity engine: particle, animation and sound types; they keep what the game sets on them and play nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float size { get; set; }
            public float rotation { get; set; }
            public float angularVelocity { get; set; }
            public Color32 color { get; set; }
            public uint randomSeed { get; set; }
        }

        Particle[] particles = new Particle[0];
        bool playing, paused;
        public float duration { get; set; } = 5;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5;
        public float startSpeed { get; set; } = 5;
        public float startSize { get; set; } = 1;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public float playbackSpeed { get; set; } = 1;
        public float emissionRate { get; set; } = 10;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public float time { get; set; }
        public int particleCount => particles.Length;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing;
        /// <summary>
        /// Alive only while the playing flag is set, whatever particles remain, unlike Unity, where
        /// a stopped system stays alive until its particles die.
        /// </summary>
        public bool IsAlive() => playing;
        public bool IsAlive(bool withChildren) => playing;
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = true; p.paused = false; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = false; } }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) p.paused = true; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Systems(withChildren)) p.particles = new Particle[0]; }
        /// <summary>
        /// Only sets time to t and ignores withChildren and restart, unlike Unity, whose Simulate
        /// fast-forwards the particles themselves.
        /// </summary>
        public void Simulate(float t) => time = t;
        public void Simulate(float t, bool withChildren) => Simulate(t);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t);
        /// <summary>
        /// Adds no particles, unlike Unity, which emits count of them at once; only SetParticles
        /// changes particleCount.
        /// </summary>
        public void Emit(int count) { }
        public int GetParticles(Particle[] into) { int n = Math.Min(into.Length, particles.Length); Array.Copy(particles, into, n); return n; }
        public void SetParticles(Particle[] from, int size) { particles = new Particle[Math.Max(0, size)]; Array.Copy(from, particles, Math.Min(size, from.Length)); }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public float lengthScale { get; set; } = 2;
        public float velocityScale { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> evs = new List<AnimationEvent>();
        public float length { get; set; }
        public float frameRate { get; set; } = 60;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events { get => evs.ToArray(); set { evs.Clear(); evs.AddRange(value); } }
        public void AddEvent(AnimationEvent e) => evs.Add(e);
        /// <summary>
        /// The curve is dropped, unlike Unity, which stores it on the clip; ClearCurves and
        /// SampleAnimation likewise do nothing.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
        public void ClearCurves() { }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        /// <summary>
        /// Interpolates linearly and ignores tangents, unlike Unity's curve: keys (0,0) and (2,10)
        /// give 5 at t = 1 and 10 for any t past 2.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>Adds a key in time order and gives its index.</summary>
        public int AddKey(float time, float value)
        {
            var list = new System.Collections.Generic.List<Keyframe>(keys ?? new Keyframe[0]);
            // A key at a time already present goes after the existing ones here, unlike Unity,
            // whose AddKey adds nothing and returns -1.
            int i = list.FindIndex(k => k.time > time);
            if (i < 0) i = list.Count;
            list.Insert(i, new Keyframe(time, value));
            keys = list.ToArray();
            return i;
        }
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationState : TrackedReference
    {
        internal float startedAt;
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length => clip != null ? clip.length : 0;
        /// <summary>
        /// Never advances with play, and only Play and Rewind reset it to 0, unlike Unity, where a
        /// playing state's time moves on each frame.
        /// </summary>
        public float time { get; set; }
        public float normalizedTime { get => length == 0 ? 1 : time / length; set => time = value * length; }
        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
    }

    public class TrackedReference { public static implicit operator bool(TrackedReference r) => r != null; }

    /// <summary>Keeps its clips and states; a played clip counts as playing until its length has passed in game time (or for ever when it loops).</summary>
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public int GetClipCount() => states.Count;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public void AddClip(AnimationClip c, string name)
        {
            RemoveClip(name);
            states.Add(new AnimationState { clip = c, name = name, wrapMode = c != null ? c.wrapMode : WrapMode.Default });
        }
        public void AddClip(AnimationClip c, string name, int firstFrame, int lastFrame) => AddClip(c, name);
        public void AddClip(AnimationClip c, string name, int firstFrame, int lastFrame, bool addLoopFrame) => AddClip(c, name);
        public void RemoveClip(string name) => states.RemoveAll(s => s.name == name);
        public void RemoveClip(AnimationClip c) => states.RemoveAll(s => s.clip == c);
        public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

        static bool Running(AnimationState s, WrapMode w)
        {
            if (!s.playing) return false;
            if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
            return (Time.time - s.startedAt) * Math.Abs(s.speed) < s.length;
        }
        public bool isPlaying => states.Any(s => Running(s, s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode));
        public bool IsPlaying(string name) { var s = this[name]; return s != null && Running(s, s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode); }

        public bool Play() => clip != null ? Play(clip.name) : states.Count > 0 && Play(states[0].name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
        public bool Play(string name, PlayMode mode)
        {
            var s = this[name];
            if (s == null) return false;
            // Stops every state whatever the mode or layer, unlike Unity, whose StopSameLayer
            // default leaves other layers playing.
            foreach (var o in states) o.playing = o.enabled = false;
            s.playing = s.enabled = true; s.startedAt = Time.time; s.time = 0; s.weight = 1;
            return true;
        }
        /// <summary>
        /// Switches at once with no fade, unlike Unity, which blends over fadeLength.
        /// </summary>
        public void CrossFade(string name) => Play(name);
        public void CrossFade(string name, float fadeLength) => Play(name);
        public void CrossFade(string name, float fadeLength, PlayMode mode) => Play(name);
        public AnimationState CrossFadeQueued(string name) { Play(name); return this[name]; }
        public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue) { Play(name); return this[name]; }
        public AnimationState PlayQueued(string name) { Play(name); return this[name]; }
        public AnimationState PlayQueued(string name, QueueMode queue) { Play(name); return this[name]; }
        public void Blend(string name) { }
        public void Blend(string name, float targetWeight) { }
        public void Blend(string name, float targetWeight, float fadeLength) { }
        public void Stop() { foreach (var s in states) s.playing = s.enabled = false; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.playing = s.enabled = false; }
        public void Rewind() { foreach (var s in states) { s.time = 0; s.startedAt = Time.time; } }
        public void Rewind(string name) { var s = this[name]; if (s != null) { s.time = 0; s.startedAt = Time.time; } }
        public void Sample() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed { get; set; } = 1;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void Play(string stateName) => parameters["<state>"] = stateName;
        public void Play(string stateName, int layer) => Play(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
        /// <summary>
        /// A trigger stays set until ResetTrigger, since no transitions consume it, unlike Unity,
        /// where the transition that uses it resets it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public class RuntimeAnimatorController : Object { }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; set; }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public bool isReadyToPlay => true;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float time { get; set; }
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public float panLevel { get; set; } = 1;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        /// <summary>
        /// The clip's length is measured in scaled game time and pitch is ignored, unlike Unity,
        /// where audio plays on regardless of timeScale.
        /// </summary>
        public bool isPlaying => playing && (loop || clip == null || Time.time - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Time.time; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }
}
