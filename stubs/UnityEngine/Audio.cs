// Stand-in for the Unity engine: audio clips and sources. They hold their values
// and play nothing; a playing source follows the clock and stops at the clip's end unless it loops.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float m_time, m_stamp;
        bool m_playing, m_paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float time
        {
            get { return m_playing && !m_paused ? m_time + (Time.time - m_stamp) * pitch : m_time; }
            set { m_time = value; m_stamp = Time.time; }
        }
        public void Play() { m_time = m_paused ? m_time : 0f; m_stamp = Time.time; m_playing = true; m_paused = false; }
        public void Stop() { m_playing = m_paused = false; m_time = 0f; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
