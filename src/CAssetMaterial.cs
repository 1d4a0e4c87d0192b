/*
 * Loads a material from the Materials resource folder on first read. When a texture name is given,
 * the texture handle is fetched once at construction, and the material is copied so its main
 * texture can be set without altering the loaded resource.
 */
using UnityEngine;

public class CAssetMaterial : CAsset<Material>
{
	internal CAssetMaterial(string materialFilename, string textureName) : base(materialFilename)
	{
		this.m_textureFilename = textureName;
		if (textureName != null)
		{
			this.m_texture = SResources.GetTexture(textureName, false);
		}
	}

	public Material Material
	{
		get
		{
			if (this.m_asset == null)
			{
				this.m_asset = (Resources.Load("Materials/" + this.m_filename) as Material);
				if (this.m_texture != null)
				{
					this.m_asset = new Material(this.m_asset);
					this.m_asset.mainTexture = this.m_texture.Texture;
				}
			}
			// The use time is stamped after loading, so the 30-second release in OnUpdate counts
			// from this read.
			this.m_lastUseTime = Time.realtimeSinceStartup;
			return this.m_asset;
		}
	}

	private CAssetTexture m_texture;

	private string m_textureFilename;
}
