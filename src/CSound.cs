/*
 * Plays a sound made of one or more clips, either as throttled one-shots on temporary objects or
 * as a single looping source that fades. The constructor registers the sound in GSounds and loads
 * its clips. Play and PlayLoop share m_lastTimePlayed: Play ignores calls within 0.1 s of the last
 * play of either kind. Update fades the loop out once PlayLoop has not been called for 0.2 s, then
 * stops and deactivates it at zero volume. Stop and KillAllSounds find one-shots by the
 * "TempAudio" name that PlayClipAtPoint gives them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSound
{
	public float			m_volumeMult = 1;
    public List<CAssetAudioClip>  m_clips = new List<CAssetAudioClip>();
	public float			m_lastTimePlayed;
	public float			m_loopSpeed = 3;
	public AudioSource      m_loopAudioSource;

	//  CONSTRUCTORS
	public CSound(float volumeMult, params string[] soundFiles)
	{
		GSounds.m_sounds.Add(this);
		m_volumeMult = volumeMult;

		for (int i = 0; i < soundFiles.Length; i++)
		    m_clips.Add(SResources.GetAudioClip(soundFiles[i]));
	}
	//  METHODS
	public static void  KillAllSounds()
	{
		var oneShotSound = Object.FindObjectsOfType<AudioSource>();

		for (int i = 0; i < oneShotSound.Length; i++)
			if (oneShotSound[i].name == "TempAudio")
				Object.Destroy(oneShotSound[i].gameObject);
	}

	public void			Play(Vector3 pos, float volumeMult = 1)
	{
	    // DISTANCE : PLAY THE SOUND LOUDER IF NEAR PLAYER
        if (G.m_timeReal > m_lastTimePlayed + 0.1f && SSingleton<SDataOptions>.Inst.Sound)
		{
		    // Volume is full within 3 units of the player and falls linearly to silence at 18. For
		    // example, at 10.5 units the factor is 1 - 7.5/15 = 0.5, then multiplied by 0.4 and
		    // m_volumeMult.
		    float volume = m_volumeMult * 0.4f * (1 - Mathf.Clamp01((((Vector2)pos - G.m_player.Pos).magnitude - 3f) / 15f));

            // The int overload of Random.Range excludes the upper bound, so every clip can be
            // chosen; an empty clip list would fail here.
            PlayClipAtPoint(m_clips[Random.Range (0, m_clips.Count)].AudioClip, pos, volume * volumeMult * SSingleton<SDataOptions>.Inst.SoundVolume);
		    m_lastTimePlayed = G.m_timeReal;
		}
	}
	public void			Stop()
	{
		var oneShotSound = Object.FindObjectsOfType<AudioSource>();

		for (int i = 0; i < oneShotSound.Length; i++)
			if (oneShotSound[i].name == "TempAudio")
				for (int s = 0; s < m_clips.Count; s++)
					if (m_clips[s].AudioClip == oneShotSound[i].clip)
						Object.Destroy(oneShotSound[i].gameObject);
	}

	public void			PlayLoop(Vector2 pos, float volume = 1)
	{
	    if (volume > 0 && SSingleton<SDataOptions>.Inst.Sound)
	    {
	        if (m_loopAudioSource == null)
	            m_loopAudioSource = SSingletonMono<SAudio>.Inst.CreateAudioSource(m_clips[0].AudioClip);
	        if (!m_loopAudioSource.isPlaying)
	        {
	            m_loopAudioSource.gameObject.SetActive(true);
	            m_loopAudioSource.Play();
	        }

            m_loopAudioSource.transform.position = pos;
			// Volume moves toward the target at m_volumeMult * m_loopSpeed per second, so loops
			// fade in rather than jump.
			m_loopAudioSource.volume = Mathf.MoveTowards(m_loopAudioSource.volume, 
        			  					                 volume * m_volumeMult * SSingleton<SDataOptions>.Inst.SoundVolume, 
			                                             m_volumeMult * m_loopSpeed * Time.deltaTime);
	        m_lastTimePlayed = G.m_timeReal;
	    }
	}

	internal void Update()
	{
		if(m_loopAudioSource != null && m_loopAudioSource.isPlaying && G.m_timeReal > m_lastTimePlayed + 0.2f)
		{
			m_loopAudioSource.volume = Mathf.MoveTowards(m_loopAudioSource.volume, 0, m_volumeMult * m_loopSpeed * Time.deltaTime);

			if(m_loopAudioSource.volume == 0)
			{
				m_loopAudioSource.Stop();
			    m_loopAudioSource.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Spawns a new GameObject each play and registers the source with SAudio.
    /// </summary>
    private void PlayClipAtPoint(AudioClip clip, Vector3 pos, float vol)
    {
        // This name is what Stop and KillAllSounds look for.
        var go = new GameObject("TempAudio");
        go.transform.position = pos;
        var audioSource = (AudioSource)go.AddComponent(typeof(AudioSource));
        audioSource.clip = clip;
        audioSource.volume = vol;
        audioSource.bypassEffects = true;
        audioSource.bypassListenerEffects = true;
        audioSource.bypassReverbZones = true;
        audioSource.Play();
        SSingletonMono<SAudio>.Inst.m_soundSources.Add(audioSource);
    }
}
