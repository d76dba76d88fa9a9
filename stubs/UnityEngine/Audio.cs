// Stand-in for Unity's audio, not the real thing: nothing is heard; a source plays for its clip's length in frame time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        // A .wav file gives its real length (a header-only placeholder is 0 s long).
        internal override void OnAssetLoaded(string fullFilePath)
        {
            var b = File.ReadAllBytes(fullFilePath);
            // A file this check rejects, or one without the matching chunk, keeps length 0. A
            // non-looping source on that clip is then never isPlaying, whereas Unity plays an
            // imported clip for its real length.
            if (b.Length < 36 || BitConverter.ToUInt32(b, 0) != 0x46464952 || BitConverter.ToUInt32(b, 8) != 0x45564157) return;
            int byteRate = BitConverter.ToInt32(b, 28);
            for (int p = 12; p + 8 <= b.Length; p += 8 + BitConverter.ToInt32(b, p + 4))
                if (BitConverter.ToUInt32(b, p) == 0x61746164 && byteRate > 0) { length = (float)BitConverter.ToUInt32(b, p + 4) / byteRate; return; }
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly HashSet<AudioSource> playingSources = new();
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop;
        bool playing;
        public float time { get; set; }

        public bool isPlaying => playing && clip != null && (loop || time < clip.length);

        public void Play() { playing = true; time = 0f; playingSources.Add(this); }
        public void Stop() { playing = false; time = 0f; playingSources.Remove(this); }
        void OnDisable() => Stop();

        internal static void Advance(float dt)
        {
            foreach (var s in new List<AudioSource>(playingSources))
            {
                if (s == null || !s.isPlaying) { s.playing = false; playingSources.Remove(s); continue; }
                s.time += dt * s.pitch;
                if (s.time >= s.clip.length) s.time = s.loop && s.clip.length > 0f ? s.time % s.clip.length : s.time;
            }
        }
    }
}
