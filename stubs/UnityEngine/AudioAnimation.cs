// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): audio and animation. Inert: nothing
// is heard or animated; a looping audio source plays until it is stopped, any other clip or animation
// ends at once (isPlaying false, so "wait for the clip" steps end at once); state is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        private float m_Volume = 1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = value; } }
        public float time { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        private bool m_Playing;

        /// <summary>A clip has no length here: a looping source plays until it is stopped, a one-shot ends at once.</summary>
        public bool isPlaying { get { return m_Playing && loop; } }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public sealed class AnimationClip : Object
    {
        public float length { get { return 0f; } }
    }

    public sealed class AnimationState
    {
        private readonly AnimationClip m_Clip = new AnimationClip();

        public float time { get; set; }
        public AnimationClip clip { get { return m_Clip; } }
        public string name { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationCullingType cullingType { get; set; }
        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return false; } }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_States.TryGetValue(name, out s))
                {
                    s = new AnimationState();
                    s.name = name;
                    m_States[name] = s;
                }
                return s;
            }
        }

        public bool Play() { return false; }
        public bool Play(string animation) { return false; }
        public void Stop() { }
        public void Stop(string name) { }
        public AnimationClip GetClip(string name) { return null; }
    }

    public sealed class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
    }
}
