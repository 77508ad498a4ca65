/*
 * Plays looping background music with crossfades, using two AudioSources that swap roles. Play
 * moves the new clip onto the active source, starting at zero volume. Update raises the active
 * source toward the settings volume and lowers the other to silence, then stops it. Pressing M
 * toggles mute, which is stored in PlayerPrefs.
 */
using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>Фоновая музыка: два источника по кругу с плавной сменой. Mute — M, запоминается в PlayerPrefs.</summary>
    public class Music : MonoBehaviour
    {
        private const string MuteKey = "LoversQuarrel.MusicMuted";
        private const float MaxVolume = 0.5f;
        private const float FadeTime = 1.2f;

        private AudioSource active, fading;
        private string current;
        private bool muted;

        private void Awake()
        {
            // Audio sources are heard only through a listener, so one is added when the scene
            // lacks it.
            if (FindAnyObjectByType<AudioListener>() == null) gameObject.AddComponent<AudioListener>();
            active = MakeSource();
            fading = MakeSource();
            muted = PlayerPrefs.GetInt(MuteKey, 0) == 1;
        }

        private AudioSource MakeSource()
        {
            var s = gameObject.AddComponent<AudioSource>();
            s.loop = true;
            s.playOnAwake = false;
            s.volume = 0f;
            return s;
        }

        /// <summary>Поставить трек; тот же трек не трогать — чтобы не прерывать.</summary>
        public void Play(string track)
        {
            // Asking for the track already playing does nothing, so it is not restarted. A clip
            // that fails to load also leaves the current track unchanged.
            if (string.IsNullOrEmpty(track) || track == current) return;
            var clip = Resources.Load<AudioClip>("Audio/" + track);
            if (clip == null) return;
            current = track;
            (active, fading) = (fading, active);
            active.clip = clip;
            active.time = 0f;
            active.volume = 0f;
            active.Play();
        }

        private void Update()
        {
            var kb = UnityEngine.InputSystem.Keyboard.current;
            if (kb != null && kb.mKey.wasPressedThisFrame)
            {
                muted = !muted;
                PlayerPrefs.SetInt(MuteKey, muted ? 1 : 0);
            }
            float target = MaxVolume * Settings.MusicVolume;
            // The step is worked out so that moving the full 0.5 range takes about 1.2 s. At 60
            // fps the step is about 0.0069 per frame.
            float step = Time.unscaledDeltaTime / FadeTime * MaxVolume; // ~1.2 с любой громкости
            // When the volume is more than 0.2 away from the unmuted target, the step is four
            // times larger. For example, a 0.3 gap moves by about 0.028 per frame.
            active.volume = Mathf.MoveTowards(active.volume, muted ? 0f : target, Mathf.Max(step, Mathf.Abs(active.volume - target) > 0.2f ? step * 4f : step));
            fading.volume = Mathf.MoveTowards(fading.volume, 0f, step); // старый трек затихает и останавливается
            if (fading.isPlaying && fading.volume <= 0f) fading.Stop();
        }
    }
}
