// Stand-in for UnityEngine.AudioClip and AudioSource (Unity engine): silent; playback is tracked on the engine clock.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private float playStart;
        private float playEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float time { get; set; }

        /// <summary>True from the start (or delay) until the clip's remaining length has elapsed.</summary>
        public bool isPlaying => playing && Time.time < playEnd;

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            playing = clip != null;
            playStart = Time.time;
            playEnd = playStart + delay + (clip == null ? 0f : Mathf.Max(0f, clip.length - time));
        }

        public void Stop() => playing = false;
    }
}
