/*
 * Keeps a loaded asset together with its file name and the real time it was last read. The generic
 * subclass holds the loaded object and releases it in OnUpdate after 30 seconds without a read.
 */
using System;
using UnityEngine;

public abstract class CAsset
{
	public CAsset(string filename)
	{
		this.m_filename = filename;
	}

	public abstract bool IsAssetLoaded();

	internal abstract void OnUpdate();

	public string Filename
	{
		get
		{
			return this.m_filename;
		}
	}

	public float LastUseTime
	{
		get
		{
			return this.m_lastUseTime;
		}
	}

	protected string m_filename;

	protected float m_lastUseTime;
}

public class CAsset<T> : CAsset where T : UnityEngine.Object
{
	public CAsset(string filename) : base(filename)
	{
	}

	public override bool IsAssetLoaded()
	{
		return this.m_asset != null;
	}

	internal override void OnUpdate()
	{
		// Only the reference is cleared; each getter below loads the asset again when it finds it
		// null.
		if (Time.realtimeSinceStartup > this.LastUseTime + 30f)
		{
			this.m_asset = null;
		}
	}

	protected T m_asset;
}
