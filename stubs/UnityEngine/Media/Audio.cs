// Stand-in for UnityEngine's AudioSource and AudioClip and UnityEngine.Audio's AudioMixerGroup (headless; not Unity's
// code). Nothing is heard: a source records what it plays and counts as playing for the clip's length of game time.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Frequency = 44100;

        AudioClip() { }

        /// Seconds.
        public float length => (float)m_Samples / m_Frequency;

        /// How the host makes a clip of a given length: lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        /// Host: every clip a source starts (Play), with the source.
        public static event Action<AudioSource, AudioClip> Played;

        /// Host: the clips this source started, in order.
        [NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();
        [NonSerialized] bool playing;
        [NonSerialized] float playEnd;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying => isActiveAndEnabled && playing && (loop || Time.time < playEnd - 1e-4f);

        float EndOf(AudioClip c) => pitch == 0f ? float.PositiveInfinity : Time.time + c.length / Mathf.Abs(pitch);

        bool CanPlay(AudioClip c)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return false; }
            if (c == null) return false;
            played.Add(c);
            Played?.Invoke(this, c);
            return true;
        }

        public void Play()
        {
            if (!CanPlay(clip)) return;
            playing = true;
            playEnd = EndOf(clip);
        }

        public void Stop() => playing = false;

        void OnDisable() => Stop();
    }
}
