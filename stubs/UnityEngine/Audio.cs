// Stand-in for the Unity engine (UnityEngine): sound and animation. Nothing is heard or animated; they hold
// the state a run can read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] float playedAt = float.NegativeInfinity, from;

        // Sound runs in real time, so a paused game (timeScale 0) does not hold it.
        public bool isPlaying => clip != null && enabled && gameObject.activeInHierarchy && Time.unscaledTime < playedAt + clip.length - from;

        // The position in the clip; Play starts from it.
        public float time
        {
            get => isPlaying ? from + Time.unscaledTime - playedAt : from;
            set
            {
                if (isPlaying)
                    playedAt = Time.unscaledTime;
                from = value;
            }
        }

        public void Play() { playedAt = Time.unscaledTime; }
    }

    public partial class Animator : Behaviour
    {
        [NonSerialized] HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }

        // As in Unity, a trigger reads back as a bool until it is used; here nothing uses it.
        public bool GetBool(string name) => triggers.Contains(name);
    }
}
