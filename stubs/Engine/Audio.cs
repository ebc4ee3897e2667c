// Stand-in for the engine's audio (AudioSource, AudioClip). There is no sound output: a source keeps its
// clip, volume and loop setting, and counts as playing from Play until its clip's length has passed (always,
// when looping) or Stop.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] float _volume = 1f;
        float startTime;
        bool playing;
        public AudioClip clip;
        public bool loop;

        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

        public bool isPlaying
        {
            get { return playing && isActiveAndEnabled && clip != null && (loop || Time.time - startTime < clip.length); }
        }

        public void Play()
        {
            if (clip == null) { Debug.LogWarning("AudioSource: no clip to play"); return; }
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        // A one-shot plays over the source without changing its clip or its playing state.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
        }
    }
}
