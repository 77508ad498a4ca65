// Stand-in for Unity's audio: there is no sound device, so an AudioSource only keeps what the game
// sets on it and records what it was asked to play.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>The last PlayOneShot: the clip and the volume it was asked at.</summary>
        public (AudioClip clip, float volume) lastOneShot { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => lastOneShot = (clip, volumeScale);
    }
}
