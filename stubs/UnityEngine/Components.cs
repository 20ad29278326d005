// Stand-in for the Unity engine: the rendering, sound and animation components (no picture or sound here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float aspect { get; set; } = 16f / 9f;
    }

    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Play and SetTrigger do nothing here, whereas Unity's Animator changes state; only
        /// SetBool values are kept and read back.
        /// </summary>
        public void Play(string stateName) { }

        public void SetTrigger(string name) { }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }

        public void Clear() { }
    }

    public class MeshCollider : Component
    {
    }
}
