/*
 * Builds the terrain surface definitions in a static constructor: six CSurfaceBg backgrounds
 * numbered 0 to 5 and sixteen CSurface instances. The four grass variants have no name string and
 * are passed into dirt, dirtRed and silt, so they must exist before those three.
 */
using System.Collections.Generic;

public class GSurfaces
{
    public static CSurfaceBg bgDirt, bgRock, bgGranit, bgCrystal, bgLava, bgOrganic;
    public static CSurface grass, grassWet, oceanGrass, oceanGrassWet;
    public static CSurface dirt, dirtRed, silt, dirtBlack, dirtSky, rock, rockFlying, granit, crystal, lava, lavaOld, organic;

    static GSurfaces()
    {
        bgDirt  = new CSurfaceBg("surface_bgDirt" , 0);
        bgRock  = new CSurfaceBg("surface_bgRock" , 1);
        bgGranit = new CSurfaceBg("surface_bgGranit" , 2);
        bgCrystal = new CSurfaceBg("surface_bgCrystal" , 3);
        // bgLava is the only background that sets m_preventJetpack. The object initialiser runs
        // after the constructor.
        bgLava = new CSurfaceBg("surface_bgLava" , 4) { m_preventJetpack = true};
        bgOrganic = new CSurfaceBg("surface_bgOrganic" , 5);

        // These four lines must stay above dirt, dirtRed and silt. Those calls read these fields,
        // which are still null until assigned here, so moving these lines down would pass null
        // instead.
        grass = new CSurface(null, 34, 0, 0, true, null, null, false);
        grassWet = new CSurface(null, 35, 0, 0, true, null, null, true);
        oceanGrass = new CSurface(null, 36, 0, 2, false, null, null, false);
        oceanGrassWet = new CSurface(null, 37, 0, 2, false, null, null, true);
        dirt = new CSurface("surface_dirt", 30, 1, 0, true, grass, grassWet, false);
        dirtRed = new CSurface("surface_dirtred", 28, 4, 2, true, grass, grassWet, false);
        silt = new CSurface("surface_silt", 26, 1, 2, true, oceanGrass, oceanGrassWet, false);
        dirtBlack = new CSurface("surface_dirtblack", 24, 5, 0, true, null, null, false);
        dirtSky = new CSurface("surface_dirtsky", 22, 6, 0, true, null, null, false);
        rock = new CSurface("surface_rock", 20, 2, 0, true, null, null, false);
        rockFlying = new CSurface("surface_flyingrock", 18, 4, 0, true, null, null, false);
        granit = new CSurface("surface_granit", 16, 3, 0, true, null, null, false);
        crystal = new CSurface("surface_crystal", 14, 5, 2, true, null, null, false);
        lava = new CSurface("surface_lava", 12, 2, 2, true, null, null, false);
        lavaOld = new CSurface("surface_lavaOld", 10, 3, 2, true, null, null, false);
        organic = new CSurface("surface_organic", 8, 0, 4, true, null, null, false);
    }

    /// <summary>
    /// The property has no initialiser and is not assigned in this class, so it reads null until
    /// other code sets it.
    /// </summary>
    public static List<CSurfaceBg> BgSurfacesList { get; set; }
}
