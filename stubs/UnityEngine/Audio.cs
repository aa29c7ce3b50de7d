// Stands in for Unity's audio types: AudioClip, AudioSource (keeps what it played), AudioMixer and AudioMixerGroup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { }

        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        float the_volume = 1f;
        float the_spatial_blend;
        [NonSerialized] bool playing;
        [NonSerialized] internal readonly List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float volume
        {
            get { return the_volume; }
            set { the_volume = Math.Clamp(value, 0f, 1f); }
        }

        public float spatialBlend
        {
            get { return the_spatial_blend; }
            set { the_spatial_blend = Math.Clamp(value, 0f, 1f); }
        }

        // Stays true until Stop: nothing here ends a clip by itself.
        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            if (clip == null) return;
            played.Add(clip);
            playing = true;
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            played.Add(clip);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Unity's SetFloat returns false unless the mixer exposes a parameter of that name; this
        /// stub stores any name and always returns true, and GetFloat finds only names set here
        /// before.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixer mixer;

        public AudioMixer audioMixer
        {
            get { if (mixer == null) mixer = new AudioMixer(); return mixer; }
            internal set { mixer = value; }
        }
    }
}
