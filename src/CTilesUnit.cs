/*
 * Lays out a unit's five animation strips one after another along atlas rows and builds a CTile
 * for each, passing the shared position along by ref.
 */
using UnityEngine;

public class CTilesUnit
{
	public CTile			m_stand;
	public CTile			m_run;
	public CTile			m_jump;
	public CTile			m_fight;
	public CTile			m_dead;

	public string			m_texture;
	public int				m_textureWidth = 1024;

	public CTilesUnit(string texture, int startI, int startJ,
		              int nbImagesStand = 1, int nbImagesRun = 2, int nbImagesJump = 1, int nbImagesFight = 1, int nbImagesDead = 1,
		              int tileSize = 128)
	{
		m_texture  = texture;
		m_stand = CreateTile(ref startI, ref startJ, nbImagesStand, tileSize);
		m_run   = CreateTile(ref startI, ref startJ, nbImagesRun  , tileSize);
		m_jump  = CreateTile(ref startI, ref startJ, nbImagesJump , tileSize);
		m_fight = CreateTile(ref startI, ref startJ, nbImagesFight, tileSize);
		m_dead  = CreateTile(ref startI, ref startJ, nbImagesDead , tileSize);
	}

	private CTile CreateTile(ref int i, ref int j, int nbImages, int tileSize)
	{
		// A zero-frame animation yields null and takes no space.
		if(nbImages == 0) return null;

		CTile tile = new CTile(i, j, nbImages, tileSize, tileSize);
		i += nbImages;
		// Wraps to the next row when the next column would not fit. With 128 px tiles on a width
		// of 1024, column 7 stays and column 8 wraps. With the defaults from (0,0), stand takes 0,
		// run 1-2, jump 3, fight 4 and dead 5.
		if((i+1)*tileSize > m_textureWidth)
		{
			i = 0;
			j++;
		}
		return tile;
	}
}
