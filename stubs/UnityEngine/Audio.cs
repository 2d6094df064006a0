// Stand-in for the Unity engine (AudioClip, AudioSource) — not the real thing; see README.md.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A placeholder clip: a name and a length, no samples.</summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>The engine's form: the length is lengthSamples / frequency (no samples are kept).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Nothing is heard: what plays is printed ("[sound] ...") and kept in History.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>Host entry: every play/stop line printed, without the "[sound] " prefix.</summary>
        public static readonly List<string> History = new List<string>();

        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float pitch = 1f;
        public float volume = 1f;
        public float spatialBlend;

        bool playing;
        float playStart, oneShotsEnd;

        /// <summary>Playing after Play until Stop, or until the clip's length has passed unless it loops; also while a one-shot lasts.</summary>
        public bool isPlaying
        {
            get
            {
                bool main = playing && clip != null && (loop || Time.time < playStart + clip.length);
                return main || Time.time < oneShotsEnd;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playStart = Time.time;
            Record("play " + clip.name + " on " + name + (loop ? " (loop)" : ""));
        }

        public void Stop()
        {
            if (playing && clip != null) Record("stop " + clip.name + " on " + name);
            playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            oneShotsEnd = Math.Max(oneShotsEnd, Time.time + clip.length);
            Record("play " + clip.name + " on " + name + " (one shot)");
        }

        void Record(string line)
        {
            if (mute) line += " (muted)";
            History.Add(line);
            Console.WriteLine("[sound] " + line);
        }
    }
}
