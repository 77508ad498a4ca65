using System.Collections.Generic;
using UnityEngine;

namespace LoversQuarrel
{
	/// <summary>
	/// Game sound effects: clips from Resources/Audio/Sfx played on a small pool of
	/// voices, scaled by the SFX volume setting.
	/// </summary>
	public class Sfx : MonoBehaviour
	{
		/// <summary>
		/// Sounds rotate through the voices. Setting a voice's pitch also retunes any sound it is
		/// still playing, so more voices mean longer before one is reused.
		/// </summary>
		const int Voices = 14;

		/// <summary>Game-wide loudness for everything in Resources/Audio/Sfx.</summary>
		const float Master = 1f;

		static Sfx instance;
		AudioSource[] pool;
		int next;

		void Awake()
		{
			// The latest Sfx to wake becomes the one Play uses.
			instance = this;
			pool = new AudioSource[Voices];
			for (int i = 0; i < Voices; i++)
			{
				pool[i] = gameObject.AddComponent<AudioSource>();
				pool[i].playOnAwake = false;
			}
		}

		/// <summary>minGap skips the same clip when it is played again too soon.</summary>
		public static void Play(string name, float volume = 1f, float pitch = 1f, float jitter = 0.04f, float minGap = 0.05f)
		{
			// Calls made before any Sfx has woken are silently dropped.
			if (instance == null || string.IsNullOrEmpty(name)) return;
			instance.PlayClip(name, volume, pitch, jitter, minGap);
		}

		/// <summary>A speech beat: the angry line, or one of three short lines at random.</summary>
		public static void Talk(bool her, bool angry = false)
		{
			if (angry) { Play("talk_angry", 0.8f, 1f, 0.05f, 0.2f); return; }
			// Integer Random.Range(0, 3) gives 0, 1 or 2, so three clips are expected per speaker.
			Play(her ? $"talk_her_{Random.Range(0, 3)}" : $"talk_me_{Random.Range(0, 3)}", 0.7f, 1f, 0.06f, 0.2f);
		}

		void PlayClip(string name, float volume, float pitch, float jitter, float minGap)
		{
			float now = Time.unscaledTime;
			// minGap is per clip name. It uses unscaled time, so it still works while timeScale is
			// 0.
			if (lastPlayed.TryGetValue(name, out float was) && now - was < minGap) return;
			// A missing clip is cached as null, so Resources.Load isn't retried on every call.
			if (!clips.TryGetValue(name, out var clip))
				clips[name] = clip = Resources.Load<AudioClip>("Audio/Sfx/" + name);
			if (clip == null) return; // no file yet
			// Set only after a real play, so a missing clip never blocks the gap timer.
			lastPlayed[name] = now;

			var voice = pool[next];
			next = (next + 1) % pool.Length;
			// With jitter 0.04, pitch varies within ±4%.
			voice.pitch = pitch * (1f + Random.Range(-jitter, jitter));
			// Example: volume 0.7 with SfxVolume 0.8 plays at 0.56.
			voice.PlayOneShot(clip, volume * Master * Settings.SfxVolume);
		}

		readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
		readonly Dictionary<string, float> lastPlayed = new Dictionary<string, float>();
	}
}
