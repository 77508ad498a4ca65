/*
 * Stores music and sound-effect volumes in PlayerPrefs, falling back to 0.7 and 0.8 when nothing
 * is saved. The setters clamp values to 0..1, and Sfx scales every clip by SfxVolume.
 */
using UnityEngine;

namespace LoversQuarrel
{
	/// <summary>
	/// Persistent player preferences, stored in PlayerPrefs.
	/// </summary>
	public static class Settings
	{
		const string MusicKey = "LoversQuarrel.MusicVolume";
		const string SfxKey = "LoversQuarrel.SfxVolume";

		public static float MusicVolume
		{
			get => PlayerPrefs.GetFloat(MusicKey, 0.7f);
			set => PlayerPrefs.SetFloat(MusicKey, Mathf.Clamp01(value));
		}

		public static float SfxVolume
		{
			get => PlayerPrefs.GetFloat(SfxKey, 0.8f);
			set => PlayerPrefs.SetFloat(SfxKey, Mathf.Clamp01(value));
		}
	}
}
