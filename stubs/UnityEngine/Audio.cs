// Stand-in for Unity's audio: an AudioSource "plays" its clip for the clip's length of unscaled time;
// an AudioMixer keeps its exposed parameters by name. Nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        double playingUntil = double.NegativeInfinity;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }

        public bool isPlaying => Time.unscaledTimeValue < playingUntil;

        public void Play()
        {
            playingUntil = clip == null ? double.NegativeInfinity : Time.unscaledTimeValue + clip.length;
        }

        public void Stop()
        {
            playingUntil = double.NegativeInfinity;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
