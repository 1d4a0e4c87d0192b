/*
 * Resolves a sprite on first read in one of three ways: through the resources singleton's
 * spritesheet loader when a sprite name is set, by cutting a rectangle from a texture when a rect
 * is set, or by loading it whole from Textures.
 */
using UnityEngine;

public class CAssetSprite : CAsset<Sprite>
{
	internal CAssetSprite(string textureName, string spriteName = null, Rect spriteRect = default(Rect)) : base(textureName)
	{
		this.m_spriteName = spriteName;
		this.m_spriteRect = spriteRect;
	}

	public string SpriteName
	{
		get
		{
			return this.m_spriteName;
		}
	}

	public Sprite Sprite
	{
		get
		{
			this.m_lastUseTime = Time.realtimeSinceStartup;
			if (this.m_asset == null)
			{
				if (this.m_spriteName != null)
				{
					SSingleton<SResources>.Inst.LoadSpritesheet(this);
				}
				else if (this.m_spriteRect != default(Rect))
				{
					Texture2D texture2D = SResources.GetTexture(this.m_filename, false).Texture as Texture2D;
					// The rect's y is counted from the texture's top, so it is flipped to Unity's
					// bottom-up origin; with yMax 40 on a 256-high texture, the sprite starts at y
					// 216.
					this.m_asset = Sprite.Create(texture2D, new Rect(this.m_spriteRect.x, texture2D.height - this.m_spriteRect.yMax, this.m_spriteRect.width, this.m_spriteRect.height), new Vector2(0.5f, 0.5f), 100f, 0U, SpriteMeshType.FullRect);
				}
				else
				{
					this.m_asset = Resources.Load<Sprite>("Textures/" + this.m_filename);
				}
				if (this.m_asset == null)
				{
					Debug.LogError("Sprite not found : '" + this.m_filename + ":" + this.m_spriteName + "' \n");
				}
			}
			return this.m_asset;
		}
		// Lets code in the assembly assign the sprite directly, and counts the assignment as a
		// use.
		internal set
		{
			this.m_lastUseTime = Time.realtimeSinceStartup;
			this.m_asset = value;
		}
	}

	private string m_spriteName;

	public Rect m_spriteRect;
}
