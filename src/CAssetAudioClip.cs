/*
 * Loads an audio clip from the Sounds resource folder on first read and stamps the use time on
 * every read. A null name returns null, and a failed load is logged and retried on the next read.
 */
using UnityEngine;

public class CAssetAudioClip : CAsset<AudioClip>
{
	internal CAssetAudioClip(string name) : base(name)
	{
	}

	public AudioClip AudioClip
	{
		get
		{
			this.m_lastUseTime = Time.realtimeSinceStartup;
			if (this.m_asset == null)
			{
				if (this.m_filename == null)
				{
					return null;
				}
				this.m_asset = (Resources.Load("Sounds/" + this.m_filename) as AudioClip);
				if (this.m_asset == null)
				{
					Debug.LogError("Cannot load resource '" + this.m_filename + "'\n");
				}
			}
			return this.m_asset;
		}
	}
}
