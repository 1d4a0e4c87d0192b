/*
 * Loads a texture from the Textures resource folder on first read, or asks the resources singleton
 * to generate it when the flag was set at construction. Every read stamps the use time for the
 * base class's release timer.
 */
using UnityEngine;

public class CAssetTexture : CAsset<Texture>
{
	internal CAssetTexture(string filename, bool specialSurfacesTopWet = false) : base(filename)
	{
		this.m_specialSurfacesTopWet = specialSurfacesTopWet;
	}

	public Texture Texture
	{
		get
		{
			if (this.m_asset == null)
			{
				if (this.m_specialSurfacesTopWet)
				{
					this.m_asset = SSingleton<SResources>.Inst.GenerateTxSurfacesTopWet();
				}
				else
				{
					this.m_asset = (Resources.Load("Textures/" + this.m_filename) as Texture);
				}
			}
			this.m_lastUseTime = Time.realtimeSinceStartup;
			return this.m_asset;
		}
	}

	private bool m_specialSurfacesTopWet;
}
