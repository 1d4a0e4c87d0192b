/*
 * Describes an animation strip in a texture atlas by its starting tile index, frame count and tile
 * size; CreateSprite turns it into sprites.
 */
using UnityEngine;

public class CTile
{
    public int2             m_tileIndex;
	public string			m_textureName;
	public CAssetSprite[]	m_sprites;
	public int				m_nbImages = 1;
	public int2				m_tileSize = new int2(128, 128);

	public CTile(int indexI, int indexJ, int nbImages = 1, int tileSizeX = 128, int tileSizeY = 128)
	{
		m_tileIndex = new int2(indexI, indexJ);
		m_nbImages = nbImages;
		m_tileSize = new int2(tileSizeX, tileSizeY);
	}

	public void CreateSprite(string textureName)
	{
		m_textureName = textureName;
		m_sprites = new CAssetSprite[m_nbImages];

		for (int i = 0; i < m_nbImages; i++)
			m_sprites[i] = SResources.GetSprite(textureName, null,
				                                new Rect((m_tileIndex.x + i) * m_tileSize.x, m_tileIndex.y * m_tileSize.y,
				                                         m_tileSize.x, m_tileSize.y));
	}
}
