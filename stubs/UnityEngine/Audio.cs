// Stand-in for the engine: audio types that keep their state and play nothing.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float m_length;
		public float length => m_length;
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_playing;
		float m_playStart, m_volume = 1f;

		public AudioClip clip { get; set; }
		public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
		public bool loop { get; set; }
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }

		// A clip that does not loop plays for its length (at least the frame Play was called in).
		public bool isPlaying => m_playing && clip != null && (loop || Time.realtimeSinceStartup <= m_playStart + clip.length);

		public void Play()
		{
			m_playing = true;
			m_playStart = Time.realtimeSinceStartup;
		}
		public void Stop() { m_playing = false; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
