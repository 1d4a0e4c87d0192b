using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music by game state, the audio sources that CSound plays, and each frame the fade-out of CSound
/// loops no longer refreshed. Music clips are Resources "Sounds/Music/&lt;Type&gt;".
/// </summary>
public class SAudio : SSingletonMono<SAudio>
{
	public enum Type
	{
		Menu,
		Day,
		Normal,
		Combat,
	}

	public const float MusicVolume = 0.5f;
	// Volume per real second, so a switch fades out in two seconds, then the new music fades in
	public const float MusicFadeSpeed = 0.5f;

	// One-shot sources of CSound; removed once finished
	public List<AudioSource> m_soundSources = new List<AudioSource>();

	private AudioSource m_music;
	private AudioClip m_musicClip;
	private Type m_musicType;
	private bool m_hasMusic = false;

	/// <summary>
	/// Called every simulation step by the game, so only a new type changes anything.
	/// </summary>
	public void SetMusicType(Type type)
	{
		if (m_hasMusic && type == m_musicType)
			return;
		m_hasMusic = true;
		m_musicType = type;
		m_musicClip = Resources.Load("Sounds/Music/" + type) as AudioClip;
		if (m_musicClip == null)
			Debug.LogError("Cannot load music 'Music/" + type + "'\n");
	}

	/// <summary>
	/// A looping source, silent until its CSound raises the volume.
	/// </summary>
	public AudioSource CreateAudioSource(AudioClip clip)
	{
		GameObject go = new GameObject("LoopAudio");
		go.transform.parent = transform;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = true;
		source.volume = 0;
		return source;
	}

	private void Update()
	{
		for (int i = m_soundSources.Count - 1; i >= 0; i--)
		{
			// Sources destroyed by CSound.Stop or KillAllSounds compare equal to null
			if (m_soundSources[i] == null || !m_soundSources[i].isPlaying)
			{
				if (m_soundSources[i] != null)
					Destroy(m_soundSources[i].gameObject);
				m_soundSources.RemoveAt(i);
			}
		}

		for (int i = 0; i < GSounds.m_sounds.Count; i++)
			GSounds.m_sounds[i].Update();

		UpdateMusic();
	}

	private void UpdateMusic()
	{
		if (!m_hasMusic)
			return;
		if (m_music == null)
		{
			m_music = CreateAudioSource(null);
			m_music.gameObject.name = "Music";
		}

		// Real time, so the music keeps fading while the game is paused
		float step = MusicFadeSpeed * G.m_deltaTimeReal;
		if (m_music.clip != m_musicClip)
		{
			m_music.volume = Mathf.MoveTowards(m_music.volume, 0, step);
			if (m_music.volume == 0 || !m_music.isPlaying)
			{
				m_music.Stop();
				m_music.clip = m_musicClip;
				if (m_musicClip != null)
					m_music.Play();
			}
		}
		else
		{
			float volume = SSingleton<SDataOptions>.Inst.Sound ? MusicVolume * SSingleton<SDataOptions>.Inst.SoundVolume : 0;
			m_music.volume = Mathf.MoveTowards(m_music.volume, volume, step);
		}
	}
}
