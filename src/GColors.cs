/*
 * Defines fixed colors for water, lava and electricity, plus a nine-entry palette that Get reads
 * through the Enum. Color32 values become Color components divided by 255, so water alpha 128
 * gives about 0.5.
 */
using UnityEngine;

public class GColors
{
	static public readonly Color m_colorWater = new Color32 (70, 138, 186, 128); // Water color - Blue
	static public readonly Color m_colorWaterFall = new Color (1, 1, 1, 0.5f); // Water color falling - White
	static public readonly Color m_colorWaterMult = new Color32 (173, 220, 253, 255); // Water multiplication color
	static public readonly Color m_colorLava = new Color32 (190, 45, 24, 192); // Lava color
	static public readonly Color m_colorLavaLight = new Color32 (234, 72, 8, 255); // Lava color (used for lava lights)
	static public readonly Color[] m_colorElectricty = new Color[] {new Color32 (100, 0, 0, 255), new Color32 (255, 0, 0, 255)}; // Electricity colors
	/// <summary>
	/// Entry order must match the Enum values, because Get indexes this array by each value's
	/// integer.
	/// </summary>
	static public readonly Color[] m_colors = new Color[] {new Color32 (230, 230, 230, 255),
															   Color.black,
															   new Color32 (192, 0, 0, 255),
															   Color.white,
															   new Color32 (170, 170, 170, 255),
															   new Color32 (1, 83, 103, 255),
															   new Color32 (96, 185, 206, 255),
															   new Color32 (155, 222, 237, 255),
															   new Color32 (205, 238, 246, 255)};
	public enum Enum
	{
		AlmostWhite = 0,
		Black,
		Red,
		White,
		Gray170,
		BlueDark,
		Blue,
		BlueLight,
		BluePale,
		/// <summary>
		/// Alias for index 4, so Get(Grey) returns the same 170 gray as Gray170.
		/// </summary>
		Grey = Gray170,
	}
	static public Color Get (Enum e)
	{
		// Casting the enum gives the array index, for example Red maps to 2, which returns
		// 192,0,0.
		return m_colors [(int)e]; 
	}
}
