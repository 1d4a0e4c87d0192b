/*
 * Declares the game's background layers as static CBackground instances, each built from a
 * resource path, a CBackground.Type, an optional list of int2 values, two integers and a flag. Sky
 * layers pass no int2 list and real numbers for the two integers. Parallax layers pass a list and
 * -1 for both integers. Backgrounds come in surface, chasm, ocean and Moria sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class GBackgrounds
{
	/// <summary>
	/// Static initializers run in textual order, so this list is created, empty, before any
	/// background below is constructed.
	/// </summary>
	static public List <CBackground> m_backgrounds = new List <CBackground> ();
	static public CBackground sky =			new CBackground ("Background/Surface_Sky",		CBackground.Type.Static,		null,									700, 1024, false);
	static public CBackground skyNight =	new CBackground ("Background/Surface_SkyNight",	CBackground.Type.StaticNight,	null,									700, 1024, false);
	static public CBackground skyRain =		new CBackground ("Background/Surface_SkyRain",	CBackground.Type.StaticRain,	null,									700, 1024, false);
	static public CBackground paraBackSurface =	new CBackground ("Background/Surface_Back",		CBackground.Type.ParallaxBig,	new List <int2> {new int2 (-2, 5)}, -1, -1, false);
	static public CBackground paraFrontSurface =	new CBackground ("Background/Surface_Front",	CBackground.Type.Parallax,		new List <int2> {new int2 (-2, 5)}, -1, -1, false);
	static public CBackground paraBackChasm =		new CBackground ("Background/Chasm_Back",		CBackground.Type.ParallaxBig,	new List <int2> {new int2 (1, 4)}, -1, -1, false);
	static public CBackground paraFrontChasmTop =	new CBackground ("Background/Chasm_FrontTop",	CBackground.Type.Parallax,		new List <int2> {new int2 (1, 5)}, -1, -1, false);
	static public CBackground paraFrontChasm =		new CBackground ("Background/Chasm_Front",		CBackground.Type.Parallax,		new List <int2> {new int2 (1, 4)}, -1, -1, false);
	static public CBackground skySea =		new CBackground ("Background/Ocean_Sky",		CBackground.Type.Static,		null,									350, 500, true);
	static public CBackground paraBackOcean =		new CBackground ("Background/Ocean_Back",		CBackground.Type.ParallaxBig,	new List <int2> {new int2 (-2, 3)}, -1, -1, false);
	static public CBackground paraBackOcean_Uni =	new CBackground ("Background/Ocean_BackUni",	CBackground.Type.ParallaxBig,	new List <int2> {new int2 (-2, 2)}, -1, -1, false);
	/// <summary>
	/// Along with skySea, this is one of only two backgrounds that pass true for the last argument.
	/// Its integer pair, 0 and 200, is the lowest of the sky entries.
	/// </summary>
	static public CBackground skyMoria =	new CBackground ("Background/Moria_Sky",		CBackground.Type.Static,		null,									0, 200, true);
	static public CBackground paraBackMoria =		new CBackground ("Background/Moria_Back",		CBackground.Type.ParallaxBig,	new List <int2> {new int2 (-2, 0)}, -1, -1, false);
	/// <summary>
	/// The _Uni variants of Moria pass two int2 entries, which differ only in their second
	/// component, -1 and 1. The plain Moria layers pass a single entry with 0 there.
	/// </summary>
	static public CBackground paraBackMoria_Uni =	new CBackground ("Background/Moria_BackUni",	CBackground.Type.ParallaxBig,	new List <int2> {new int2 (-2, -1), new int2 (-2, 1)}, -1, -1, false);
	static public CBackground paraFrontMoria =		new CBackground ("Background/Moria_Front",		CBackground.Type.Parallax,		new List <int2> {new int2 (-2, 0)}, -1, -1, false);
	static public CBackground paraFrontMoria_Uni =	new CBackground ("Background/Moria_FrontUni",	CBackground.Type.Parallax,		new List <int2> {new int2 (-2, -1), new int2 (-2, 1)}, -1, -1, false);
}
