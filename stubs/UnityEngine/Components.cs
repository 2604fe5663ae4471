// Stand-in for Unity's built-in components and assets: Animator, ParticleSystem, AudioSource/AudioClip, Renderer/Material,
// Collider/BoxCollider (the asset types are in AssetTypes.cs). No drawing or sound: each holds the state that scripts read, advancing with time.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int hash;
        public float normalizedTime { get; internal set; }
        public int fullPathHash { get { return hash; } }
        public float length { get; internal set; }
        public bool IsName(string name) { return hash != 0 && (hash == Animator.StringToHash(name) || hash == Animator.StringToHash("Base Layer." + name)); }
    }

    // The current state (by name hash) and its normalized time, which grows by deltaTime * speed / stateLength while enabled.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>
        /// Every state lasts this long here; in Unity a state's length comes from its clip.
        /// </summary>
        public float stateLength = 1f;
        int state;
        float normalized;
        /// <summary>
        /// Uses its own hash, so values need not match Unity's StringToHash; compare only hashes
        /// made here.
        /// </summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }
        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime)) { if (state == stateNameHash) return; normalizedTime = 0f; }
            state = stateNameHash; normalized = normalizedTime;
        }
        public void Update(float deltaTime) { normalized += deltaTime * speed / stateLength; }
        /// <summary>
        /// Ignores layerIndex, unlike Unity, which keeps a separate state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { hash = state, normalizedTime = normalized, length = stateLength }; }
        internal override bool Ticks { get { return true; } }
        internal override void Tick(float dt) { if (enabled) Update(dt); }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool playing, begun;
        public float time { get; set; }
        public void Play() { begun = playing = true; time = 0f; }
        internal override bool Ticks { get { return true; } }
        internal override void Tick(float dt)
        {
            if (!begun && playOnAwake) Play();
            if (!playing) return;
            time += dt;
            if (time >= duration) { if (loop) time -= duration; else { time = duration; playing = false; } }
        }
    }

    // Plays nothing: keeps clip and whether (and how far) it is playing; PlayOneShot clips are recorded in OneShots.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        [NonSerialized] public readonly List<AudioClip> OneShots = new List<AudioClip>();
        bool playing, paused, begun;
        // Clips carry no sound, so every clip lasts this long.
        public const float ClipLength = 1f;
        public float time { get; set; }
        public bool isPlaying { get { return playing && !paused; } }
        public void Play() { begun = playing = true; paused = false; time = 0f; }
        public void Stop() { begun = true; playing = paused = false; time = 0f; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        public void PlayOneShot(AudioClip c) { OneShots.Add(c); }
        internal override bool Ticks { get { return true; } }
        internal override void Tick(float dt)
        {
            if (!begun) { begun = true; if (playOnAwake && clip != null) Play(); }
            if (!playing || paused || !enabled) return;
            time += dt;
            if (clip != null && time >= ClipLength) { if (loop) time -= ClipLength; else Stop(); }
        }
    }

    public class Renderer : Component
    {
        Material mat;
        /// <summary>
        /// With no material set, this makes one named after the object, where Unity returns null.
        /// </summary>
        public Material sharedMaterial { get { return mat ?? (mat = new Material(name)); } set { mat = value; } }
        /// <summary>
        /// Returns the shared material itself, whereas Unity gives this renderer its own copy on
        /// first access.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { mat = value; } }
    }

    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

}
