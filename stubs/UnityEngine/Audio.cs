// Stand-in of the Unity engine (UnityEngine): audio sources, clips and listeners. Keeps the values set and the play state, plays nothing.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public class AudioClip : Object
    {
        // Seconds; 0 when unknown (then a playing source plays until stopped).
        public float length { get; set; }
    }

    public class AudioListener : Behaviour { }

    // Play state follows real time (Time.realtimeSinceStartup) scaled by |pitch|, as sound is not slowed by Time.timeScale.
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startPos, startReal;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        float Elapsed { get { return startPos + (Time.realtimeSinceStartup - startReal) * System.Math.Abs(pitch); } }
        float Length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get
            {
                if (!playing) return 0f;
                float t = paused ? startPos : Elapsed;
                if (Length > 0f) t = loop ? t % Length : System.Math.Min(t, Length);
                return t;
            }
            set { startPos = value; startReal = Time.realtimeSinceStartup; }
        }

        public bool isPlaying
        {
            get
            {
                if (playing && !paused && !loop && Length > 0f && Elapsed >= Length) playing = false;
                return playing && !paused;
            }
        }

        public void Play() { playing = true; paused = false; startPos = 0f; startReal = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; paused = false; startPos = 0f; }
        public void Pause() { if (playing && !paused) { startPos = Elapsed; paused = true; } }
        public void UnPause() { if (paused) { paused = false; startReal = Time.realtimeSinceStartup; } }
    }
}
