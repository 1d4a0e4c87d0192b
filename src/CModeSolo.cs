/*
 * Builds the solo-mode world and its starting state, in cell coordinates where j grows upward from
 * a lava layer near j 15 to skylands above 940. GenerateGround draws random height lines for the
 * layer boundaries and fills every cell from them in CreateBaseLayers. It then carves and adds
 * features in a fixed sequence, and later steps overwrite earlier ones: ores, caverns, sea canyon,
 * islands, skylands, crystal, lightonium, Moria, volcano and organic rock. It keeps the surface
 * line in m_surfaceLine, which GetSpawnPos, GetShipPos, GetGroundPosRandom, island placement and
 * the volcano read, so those need GenerateGround to have run. OnNewGame spawns the player and
 * scatters pickups along the surface, and OnPresimulationFinished records the ship position and
 * clears a strip at the spawn.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Teritoire de chasse des aliens en "hippodrome" dans un canyon.
/// Il faut joindre les îles à la surface pour progresser.
/// Grotte au fond de la mer.
/// </summary>
public class CModeSolo : CMode
{
    /// <summary>
    /// Upper j bound of the island rows. CreateIslands starts at 717 and steps by 33, so the rows
    /// sit at 717, 750 and 783.
    /// </summary>
    const int m_islandsYMax = 788;

    /// <summary>
    /// Range passed to GenerateHeightLine for m_surfaceLine. The top value also bounds several vein
    /// and cavern bands and the border columns cleared by CreateWorldBordersWaterEvacuation.
    /// </summary>
    const int m_surfaceTop = 737;
    const int m_surfaceBottom = 716;
    /// <summary>
    /// Range of the line above which surface dirt can turn red near the canyon. The bottom value
    /// also sets the height below which the volcano core widens.
    /// </summary>
    const int m_surfaceToDirtTop = 705;
    const int m_surfaceToDirtBottom = 700;

    /// <summary>
    /// Range of the dirt-to-rock line. Cells at or below it and above the ocean floor line become
    /// rock.
    /// </summary>
    const int m_dirtToRockTop = 585;
    const int m_dirtToRockBottom = 580;

    /// <summary>
    /// Range of the sea ceiling line. CreateSeeCanyon clears each column from one above the ocean
    /// floor up to just under this line.
    /// </summary>
    const int m_seeCeilingTop = 437;
    const int m_seeCeilingBottom = 428;

    /// <summary>
    /// Lower j bound of the ore, cavern and border bands. CreateBaseLayers fills water only up to j
    /// 421, so the cleared sea above that stays air.
    /// </summary>
    const int m_seeSurface = 420;

    /// <summary>
    /// In the leftmost 100 columns the ocean floor is pulled to this height by the smoothing loop
    /// in GenerateGround.
    /// </summary>
    const int m_seeFloorBoss = 418; //Where is boss

    /// <summary>
    /// Range of the ocean floor line, which is the top of the upper granite band.
    /// </summary>
    const int m_seeFlorTop = 390;
    const int m_seeFloorBottom = 370;

    /// <summary>
    /// Range of the upper boundary of the crystal band. Its top value is also returned by
    /// GetNoWaterY.
    /// </summary>
    const int m_granitToCrystalTop = 340;
    const int m_granitToCrystalBottom = 330;

    /// <summary>
    /// Range of the boundary between the lower granite band and the crystal above it.
    /// </summary>
    const int m_crystalToGranitTop = 280;
    const int m_crystalToGranitBottom = 270;

    /// <summary>
    /// Upper j bound for CreateSkylands, which starts at 940 with period 20, giving rows at 940 and
    /// 960.
    /// </summary>
    const int m_skylandSurfaceTop = 980;
    const int m_skylandSurfaceBottom = 978;

    const int m_skylandFloorTop = 960;
    const int m_skylandFloorBottom = 950;

    /// <summary>
    /// The top value bounds the lowest caverns and the CreateVeinsLightonium rows. It is also an
    /// argument of the organic rock rectangle.
    /// </summary>
    const int m_moriaRoofTop = 120;
    const int m_moriaRoofBottom = 105;

    /// <summary>
    /// x range of the canyon's left wall line. The wall lines are indexed by j, so each row has its
    /// own wall position.
    /// </summary>
    const int m_canyonLeft = 194;
    const int m_canyonRight = 215;

    //Volcano
    const int m_mtRadius = 130;
    /// <summary>
    /// Half-width of the volcano's lava core before distortion and depth widening are added.
    /// </summary>
    const int m_mtCoreRadius = 30;

    //Islands
    const int m_islandsLeft = 235;
    const int m_islandsRight = 409;

    public CModeSolo()
        : base()
    {
    }

    //Map fields
    static int2 m_mtCenter = new int2(850, 680);

    /// <summary>
    /// Surface height per column, filled by GenerateGround. It stays null until then.
    /// </summary>
    int[] m_surfaceLine;

    public override void OnMonsterHit(CUnitMonster m)
    {
        // Shows the message at most once per game, because GVars.monsterT2AlreadyHit stays set
        // afterwards. Hits on firefly1, hound1 and fish2 never set the flag.
        if (m.UDesc != GUnits.firefly1 && m.UDesc != GUnits.hound1 && m.UDesc != GUnits.fish2 && !GVars.monsterT2AlreadyHit)
        {
            GVars.monsterT2AlreadyHit = true;
            SScreenMessages.Inst.AddMessage(
                SLoc.GetText("MESSAGE_KILL_TIER2"), 
                SScreenMessages.MessageType.Red, 
                Vector2.up * 300, 
                4);
        }
    }

    public override int2 GetSpawnPos()
    {
        // The spawn is 4 columns left of the middle, one cell above the surface. For a grid 1000
        // wide that is column 496, and GetShipPos uses column 503.
        int iSpawn = G.m_gs.x / 2 - 4;
        return new int2(iSpawn, m_surfaceLine[iSpawn] + 1);
    }

    public override int GetRainY()
    {
        // A fixed height between the island rows (up to 788) and the skyland rows (from 940).
        return 880;
    }

    public override int GetNoWaterY()
    {
        return m_crystalToGranitTop;
    }

    public override RectInt GetOrganicRect()
    {
        // CreateOrganicRock reads the centre and size of the organic rock mass from this
        // rectangle.
        return new RectInt(new int2(850, 975), m_moriaRoofTop, 60);
    }

    public override void OnPresimulationFinished()
    {
        // GetShipPos reads m_surfaceLine, so this relies on GenerateGround having already run.
        GVars.m_shipPos = GetShipPos();

        int2 playerSpawn = GetSpawnPos();
        // Clears 13 cells in the spawn row, from the spawn column to 12 to its right. That span
        // covers the ship column at spawn x + 7. Each cell just below the cleared row gets
        // unfrozen grass.
        for (int i = playerSpawn.x; i < playerSpawn.x + 13; i++)
        {
            SSingleton<SWorld>.Inst.DestroyCell(new int2(i, playerSpawn.y), 0, false);
            SWorld.Grid[i, playerSpawn.y - 1].SetGrass(frozen: false);
        }
    }

    public override void OnNewGame()
    {
        // Marks both starter monster types as already killed. It then spawns one of each beside
        // the spawn and deals its full HP as damage, so both die at once.
        G.m_unitsAlreadyKilled.Add(GUnits.firefly1);
        G.m_unitsAlreadyKilled.Add(GUnits.hound1);

        CUnit defender = SSingleton<SUnits>.Inst.SpawnUnit(GUnits.hound1, (Vector2)GetSpawnPos() + Vector2.right * 8);
        defender.Damage(defender.GetHp(), null);

        CUnit attacker = SSingleton<SUnits>.Inst.SpawnUnit(GUnits.firefly1, (Vector2)GetSpawnPos() + Vector2.right * 9);
        attacker.Damage(attacker.GetHp(), null);

        // The pickups below are placed relative to G.m_player.PosCenter, which is read after this
        // spawn.
        SSingleton<SUnits>.Inst.SpawnUnit(GUnits.player, (Vector2)GetSpawnPos());

        SSingleton<SItems>.Inst.CreatePickup(GItems.gunRifle, 1, G.m_player.PosCenter + 3 * Vector2.right);
        SSingleton<SItems>.Inst.CreatePickup(GItems.miniaturizorMK1, 1, G.m_player.PosCenter + 3.5f * Vector2.right);
        SSingleton<SItems>.Inst.CreatePickup(GItems.autoBuilderMK1, 1, G.m_player.PosCenter + 4.5f * Vector2.right);

        SSingleton<SItems>.Inst.CreatePickup(GItems.metalScrap, 1, G.m_player.PosCenter + 4 * Vector2.right);
        SSingleton<SItems>.Inst.CreatePickup(GItems.metalScrap, 1, G.m_player.PosCenter + 5 * Vector2.right);
        SSingleton<SItems>.Inst.CreatePickup(GItems.metalScrap, 1, G.m_player.PosCenter + 5.4f * Vector2.right);

        // Places 33 and 32 scrap pickups one cell above the surface, at random columns in 35–49%
        // and 51–65% of the width. The middle 2% around the spawn gets no random scrap.
        for (int i = 0; i < 33; i++)
        {
            SSingleton<SItems>.Inst.CreatePickup(
                GItems.metalScrap,
                1.0f,
                GetGroundPosRandom(0.35f, 0.49f) + Vector2.up);
        }
        for (int i = 0; i < 32; i++)
        {
            SSingleton<SItems>.Inst.CreatePickup(
                GItems.metalScrap,
                1.0f,
                GetGroundPosRandom(0.51f, 0.65f) + Vector2.up);
        }
    }

    public override void GenerateGround()
    {
        // The surface line is generated first and stored because CreateBaseLayers, the red dirt
        // plain, the islands and the volcano all read it.
        m_surfaceLine = GenerateHeightLine(m_surfaceBottom, m_surfaceTop, 0.3f, 0.6f, true);
        int[] surfaceToDirtLine = GenerateHeightLine(m_surfaceToDirtBottom, m_surfaceToDirtTop, 0.5f, 0.8f);
        int[] dirtToRockLine = GenerateHeightLine(m_dirtToRockBottom, m_dirtToRockTop, 0.5f, 0.8f);
        int[] seeCeilingLine = GenerateHeightLine(m_seeCeilingBottom, m_seeCeilingTop, 0.7f, 1.2f);
        int[] oceanBottomLine = GenerateHeightLine(m_seeFloorBottom, m_seeFlorTop, 0.3f, 0.5f);
        //Smoothen
        for (int i = 0; i < oceanBottomLine.Length; i++)
        {
            // The blend weight is 1 for columns up to 100, falls linearly to 0 at column 200, and
            // stays 0 beyond. At column 150 the weight is 0.5, so the floor lies halfway between
            // the random line and 418 + 2·cos(15), about 416.5, then truncates to an integer.
            oceanBottomLine[i] = (int)Mathf.Lerp(oceanBottomLine[i], m_seeFloorBoss + 2 * Mathf.Cos(i / 10.0f), Mathf.Clamp01(1 - (i - 100) / 100.0f));
        }
        int[] granitToCrystalLine = GenerateHeightLine(m_granitToCrystalBottom, m_granitToCrystalTop, 0.5f, 0.8f);
        int[] crystalToGranitLine = GenerateHeightLine(m_crystalToGranitBottom, m_crystalToGranitTop, 0.5f, 0.8f);
        // A thin line at j 15–16 that bounds the lava layer and is passed to CreateMoria as its
        // lower limit.
        int[] hellLine = GenerateHeightLine(15, 16, 0.1f, 0.1f);

        // Writes every cell of the grid. All steps below only overwrite parts of this base.
        CreateBaseLayers(surfaceToDirtLine, dirtToRockLine, oceanBottomLine, granitToCrystalLine, crystalToGranitLine, hellLine);

        //Rock
        CreateVeins(GItems.rock, m_dirtToRockBottom, m_surfaceTop, 20, 30.0f, 8.0f);

        //Plaine de uiton
        for (int i = 1; i < 192; i++)
        {
            // Columns 1 to 191 get red dirt in their top two surface cells. This runs after the
            // rock veins, so it replaces any rock those veins placed there.
            SWorld.Grid[i, m_surfaceLine[i]].m_contentId = GItems.dirtRed.m_id;
            SWorld.Grid[i, m_surfaceLine[i] - 1].m_contentId = GItems.dirtRed.m_id;
        }

        //Ores
        CreateVeins(GItems.iron, m_seeSurface, m_surfaceTop, 26, 12.0f, 2.0f);
        CreateVeins(GItems.coal, m_seeSurface, m_surfaceBottom, 64, 10.0f, 6.0f);
        CreateVeins(GItems.aluminium, m_seeSurface, m_dirtToRockBottom, 40, 30.0f, 0.9f);
        CreateVeins(GItems.copper, m_seeSurface, m_dirtToRockBottom, 40, 6.0f, 1.0f);
        CreateVeins(GItems.gold, m_seeSurface, m_dirtToRockBottom, 64, 2.0f, 1.5f);
        CreateVeins(GItems.dirtBlack, m_seeCeilingTop, m_dirtToRockBottom, 100, 60, 20.0f);

        //Caverns
        CreateVeinsDown(null, m_seeSurface, m_surfaceTop, 150, 1.3f, 1.8f);
        CreateVeins(null, 600, 780, 40, 150, 1.3f);
        CreateVeins(null, m_seeSurface, 600, 50, 150, 1.3f);

        //Sea canyon
        CreateSeeCanyon(seeCeilingLine, oceanBottomLine);

        //Granit boss/hailstorm room
        CreateVeins(GItems.granit, 363, 425, 20, 20.0f, 11, CItem.None, GSurfaces.bgGranit);
        // clean up some parts of big granit chambers
        for (int iTrash = 1; iTrash < G.m_gs.x - 1; iTrash++)
        {
            // Scans granite from 5 below the ocean floor up to the sea ceiling. A cell becomes
            // silt when either of the two cells above has no content (GetContent returns null), or
            // the third does where cos(1 + i/10) > −0.3, or the fourth does where cos > 0.3. At
            // column 20, cos(3) ≈ −0.99 gives 2 deep; at column 50, cos(6) ≈ 0.96 gives up to 4.
            for (int jTrash = oceanBottomLine[iTrash] - 5; jTrash < seeCeilingLine[iTrash]; jTrash++)
            {
                if (GetContent(iTrash, jTrash) != GItems.granit)
                    continue;
                if (GetContent(iTrash, jTrash + 1) == null || GetContent(iTrash, jTrash + 2) == null
                    || ((GetContent(iTrash, jTrash + 3) == null && Mathf.Cos(1 + iTrash / 10.0f) > -0.3f)
                    || (GetContent(iTrash, jTrash + 4) == null && Mathf.Cos(1 + iTrash / 10.0f) > 0.3f)))
                {
                    SWorld.Grid[iTrash, jTrash].m_contentId = GItems.silt.m_id;
                }
            }
        }

        //World borders
        CreateWorldBordersWaterEvacuation(m_seeSurface, m_surfaceTop);

        //Islands
        CreateIslands(m_islandsLeft, m_islandsRight, 717, m_islandsYMax, 33);

        //Skyland
        CreateSkylands(50, 700, 940, m_skylandSurfaceTop, 20);

        //Granit
        CreateVeins(GItems.uranium, m_granitToCrystalTop, m_seeCeilingBottom, 64, 2.0f, 1.5f, GItems.granit);

        //Crystal
        CreateVeins(GItems.crystal, 265, 360, 20, 15.0f, 7, null, GSurfaces.bgCrystal);
        CreateVeins(GItems.crystal, m_crystalToGranitBottom, 355, 20, 15.0f, 7, null, GSurfaces.bgCrystal);

        //Crystal caverns
        CreateVeins(null, m_crystalToGranitBottom, m_granitToCrystalTop, 20, 150, 1.3f, GItems.crystal);
        CreateVeins(GItems.crystalLight, m_crystalToGranitBottom, m_granitToCrystalTop, 8, 2.0f, 0.5f, GItems.crystal);
        CreateVeins(GItems.crystalBlack, m_crystalToGranitTop, m_granitToCrystalBottom, 15, 1.0f, 0.3f);

        //Lightoniumia
        CreateVeins(null, m_moriaRoofTop, m_crystalToGranitBottom, 40, 150, 1.2f);
        CreateVeins(null, m_moriaRoofTop, m_crystalToGranitBottom, 70, 150, 1.8f);
        CreateVeins(GItems.titanium, m_moriaRoofBottom, m_crystalToGranitBottom, 40, 30.0f, 0.9f);
        CreateVeins(GItems.sulfur, m_moriaRoofBottom, m_crystalToGranitBottom, 60, 6.0f, 5.0f);
        // With jMin 120, jMax 206 and period 64, the vein rows start at j 120 and 184.
        CreateVeinsLightonium(m_moriaRoofTop, 206, 64);
        CreateVeins(GItems.thorium, m_moriaRoofBottom, m_crystalToGranitBottom, 100, 2.0f, 1.5f);
        CreateVeins(GItems.sapphire, m_moriaRoofBottom, m_crystalToGranitBottom, 70, 1.0f, 0.49f);

        //Moria
        CreateMoria(hellLine);

        //Volcano
        CreateVolcano(m_surfaceLine);

        //Organic Rock
        CreateOrganicRock();
    }

    int2 GetShipPos()
    {
        // Three columns right of the middle, two cells above the surface.
        int iSpawn = G.m_gs.x / 2 + 3;
        return new int2(iSpawn, m_surfaceLine[iSpawn] + 2);
    }

    Vector2 GetGroundPosRandom(float xMin, float xMax)
    {
        //Choose x
        float x = UnityEngine.Random.Range(xMin * G.m_gs.x, xMax * G.m_gs.x);
        // x is a float fraction of the width, and the height comes from the column x truncates to.
        // For fractions 0.35–0.49 of a width of 1000, x falls in 350–490.
        return new Vector2(x, m_surfaceLine[(int)x] + 1);
    }

    /// <summary>
    /// Each cell gets a new CCell whose content comes from the first line, taken from the bottom,
    /// that j does not exceed: lava, granite, crystal, granite, rock, then dirt. Cells above the
    /// surface line keep content 0 and get no background. Because the lines are tested in this
    /// order, a lower band wins wherever a lower line rises above a higher one.
    /// </summary>
    void CreateBaseLayers(int[] surfaceToDirtLine, int[] dirtToRockLine, int[] oceanBottomLine, int[] granitToCrystal, int[] crystalToGranitLine, int[] hellLine)
    {
        for (int i = 0; i < G.m_gs.x; i++)
        {
            for (int j = 0; j < G.m_gs.y; j++)
            {
                CCell c;
                c = new CCell();
                c.m_contentId = 0;
                if (j <= hellLine[i]) //Hell as lava
                {
                    c.m_contentId = GItems.lavaOld.m_id;
                    c.SetBgSurface(GSurfaces.bgLava);
                }
                else if (j <= crystalToGranitLine[i]) //Crystal / Granit zone
                {
                    c.m_contentId = GItems.granit.m_id;
                    c.SetBgSurface(GSurfaces.bgGranit);
                }
                else if (j <= granitToCrystal[i]) //Crystal / Granit zone
                {
                    c.m_contentId = GItems.crystal.m_id;
                    c.SetBgSurface(GSurfaces.bgCrystal);
                }
                else if (j <= oceanBottomLine[i]) //Granit / ocean
                {
                    c.m_contentId = GItems.granit.m_id;
                    c.SetBgSurface(GSurfaces.bgGranit);
                }
                else if (j <= dirtToRockLine[i]) //Rock
                {
                    c.m_contentId = GItems.rock.m_id;
                    c.SetBgSurface(GSurfaces.bgRock);
                }
                else if (j <= m_surfaceLine[i]) //Surface, between surface and rock line
                {
                    // Between the surface-to-dirt line and the surface, columns up to 197 (the
                    // canyon side) get red dirt. All other dirt cells are plain dirt; that line
                    // plays no other part here.
                    if (j > surfaceToDirtLine[i] && i <= 197) //near canyon
                    {
                        c.m_contentId = GItems.dirtRed.m_id;
                    }
                    else
                    {
                        c.m_contentId = GItems.dirt.m_id;
                    }
                    c.SetBgSurface(GSurfaces.bgDirt);
                }

                //Set water
                c.m_water =
                    j > oceanBottomLine[i]
                    && j <= 421
                    && Mathf.Abs(i - m_mtCenter.x) > 40
                    ? 1.0f + 0.1f * (421 - j)
                    : 0.0f;

                // In the water set above, cells above the ocean floor line and up to j 421 get 1.0
                // + 0.1·(421 − j): 1.0 at j 421 and 2.0 at j 411. Columns within 40 of the volcano
                // centre get none. These cells are still rock at this point and hold water before
                // CreateSeeCanyon clears them. Light and temperature start at zero.
                c.m_light = c.m_temp = 0;

                SWorld.Grid[i, j] = c;
            }
        }
    }

    void CreateSeeCanyon(int[] seeCeilingLine, int[] granitLine)
    {
        // The wall lines are indexed by row, giving the left wall x between 194 and 197 and the
        // right wall x between 212 and 215. Every column clears the sea band between the floor and
        // ceiling lines. Rows 414–738 also clear the cells strictly between the walls, a shaft
        // joining the surface to the sea. Cleared cells lose both content and background.
        int[] directSeeCanyonLeftWallLine = GenerateHeightLine(m_canyonLeft, 197, 0.5f, 0.3f);
        int[] directSeeCanyonRightWallLine = GenerateHeightLine(212, m_canyonRight, 0.5f, 0.3f);

        for (int i = 0; i < G.m_gs.x; i++)
        {
            for (int j = 0; j < G.m_gs.y; j++)
            {
                //Under see line
                bool shouldClearSee =
                    j >= granitLine[i] + 1
                    && j < seeCeilingLine[i];

                //Canyon wall
                bool shouldClearWall =
                    j > 413
                    && j <= 738
                    && i > directSeeCanyonLeftWallLine[j]
                    && i < directSeeCanyonRightWallLine[j];

                //If should clear, set to air
                if (shouldClearSee || shouldClearWall)
                {
                    SWorld.Grid[i, j].m_contentId = 0;
                    SWorld.Grid[i, j].SetBgSurface(null);
                }
            }
        }
    }

    void CreateVolcano(int[] groundLine)
    {
        //MtCenter is a bi-tapered cilinder, here some distorsion arrays
        int[] mtDistorsionLeft = GenerateHeightLine(0, 50, 0.5f, 0.8f);
        int[] mtDistorsionRight = GenerateHeightLine(0, 50, 0.5f, 0.8f);

        int[] mtCoreDistorsionTop = GenerateHeightLine(0, 10, 0.5f, 0.8f);
        int[] mtCoreDistorsionBottom = GenerateHeightLine(0, 3, 0.3f, 0.3f);

        int[] mtTopDistorsionBottom = GenerateHeightLine(0, 5, 0.3f, 0.5f);

        int[] mtCoreDistorsionTopLeft = GenerateHeightLine(0, 20, 0.5f, 0.5f);
        int[] mtCoreDistorsionTopRight = GenerateHeightLine(0, 20, 0.5f, 0.5f);

        //For debug only
        Debug.DrawLine(new Vector3(m_mtCenter.x, 0), new Vector3(m_mtCenter.x, 1024), Color.yellow, 10000);
        Debug.DrawLine(new Vector3(m_mtCenter.x - 40, 0), new Vector3(m_mtCenter.x - 40, 1024), Color.white, 10000);
        Debug.DrawLine(new Vector3(m_mtCenter.x + 40, 0), new Vector3(m_mtCenter.x + 40, 1024), Color.white, 10000);

        // Stops one short of the last column and row. The first arm test reads distortion at i +
        // 1.
        for (int i = 0; i < G.m_gs.x - 1; i++)
        {
            for (int j = 0; j < G.m_gs.y - 1; j++)
            {
                //Get the cell
                CCell g = SWorld.Grid[i, j];

                int2 c = m_mtCenter;
                int2 r = new int2(i, j) - c;
                int2 absr = new int2(Mathf.Abs(i - c.x), Mathf.Abs(j - c.y));

                // At the centre column topLine is 680 + 130 = 810, and bottomLine is 550 minus up
                // to 0.7 of the right distortion. At |rx| = 130 the cosine term vanishes, so both
                // lines sit near 680 plus a share of the distortion and the lens tapers sideways.
                float topLine = c.y + m_mtRadius * Mathf.Cos(Mathf.PI * 0.5f * r.x / m_mtRadius) + 0.7f * mtDistorsionLeft[i] * Mathf.Sin(Mathf.PI * 0.8f * absr.x / m_mtRadius);
                float bottomLine = c.y - m_mtRadius * Mathf.Cos(Mathf.PI * 0.5f * r.x / m_mtRadius) - 0.7f * mtDistorsionRight[i] * Mathf.Cos(Mathf.PI * 0.8f * r.x / m_mtRadius);
                // A region up to 2 cells taller than the lens gets a dirt background, with dirt
                // content only at or above the surface line. The lava test below overwrites its
                // inner part, leaving a dirt shell.
                if (absr.x < m_mtRadius && j > bottomLine && j < topLine + 2 * (0.5f + 0.5f * Mathf.Cos(j / 3)))
                {
                    //Surround volcano with dirt
                    if (j >= m_surfaceLine[i])
                        g.m_contentId = GItems.dirt.m_id;
                    g.SetBgSurface(GSurfaces.bgDirt);
                }

                if (absr.x < m_mtRadius && j > bottomLine && j < topLine)
                {
                    g.m_contentId = GItems.lavaOld.m_id;
                    g.SetBgSurface(GSurfaces.bgLava);
                }

                //Vertical core wider at the top
                if (i > c.x - m_mtCoreRadius - mtCoreDistorsionTopLeft[j] - Mathf.Max(0f, (m_surfaceToDirtBottom - j) / 8f)
                    && i < c.x + m_mtCoreRadius + mtCoreDistorsionTopRight[j] + Mathf.Max(0f, (m_surfaceToDirtBottom - j) / 8f)
                    && j > 2 && j < c.y)
                {
                    g.m_contentId = GItems.lavaOld.m_id;
                    g.SetBgSurface(GSurfaces.bgLava);
                    g.m_water = 0;
                }

                //Vertical magma filled bi-tapered cilinder
                if (i > c.x - 7 - mtTopDistorsionBottom[j] / 4 + Mathf.Min(j / 100, 4) - Mathf.Max(50 - 2 * j, 0)
                    && i < c.x + 7 + mtCoreDistorsionBottom[j] / 2 - Mathf.Min((j - 50) / 100, 4) + Mathf.Max(50 - 2 * j, 0)
                    && j > 2 && j < topLine + 4)
                {
                    g.m_contentId = 0;
                    g.m_water = 0;
                }

                //Top lava bubble
                if (Mathf.Pow(r.x, 2) + Mathf.Pow(r.y - mtCoreDistorsionTop[i], 2) < 30 * 30)
                {
                    if (j > c.y + mtCoreDistorsionBottom[i]
                        || i > c.x - 7 - mtTopDistorsionBottom[j] / 4 + 4
                        && i < c.x + 7 + mtCoreDistorsionBottom[j] / 2 - 4
                        && j < c.y + mtCoreDistorsionBottom[i] - 2)
                    {
                        g.m_contentId = 0;
                    }
                    else
                    {
                        g.m_contentId = GItems.lava.m_id;
                    }
                }

                //Hell hole
                if (i > c.x - 60 && i < c.x + 60 && j > 2 && j < 10)
                {
                    g.m_contentId = 0;
                    g.m_water = 0;
                }

                //Right descent hole
                if (Mathf.Pow(i - c.x + mtCoreDistorsionBottom[i], 2) + Mathf.Pow((j - 400 + mtCoreDistorsionBottom[j]) * 2, 2) < 30 * 30)
                {
                    g.m_contentId = 0;
                }
                //Left descent hole
                if (Mathf.Pow(i - c.x + mtCoreDistorsionBottom[i], 2) + Mathf.Pow((j - 180 + mtCoreDistorsionBottom[j]) * 2, 2) < 25 * 25)
                {
                    g.m_contentId = 0;
                }

                //Left arm hole
                topLine = c.y + 7 - absr.x / 2.0f + Mathf.Sin(absr.x / 10.0f) * 10;
                if (absr.x < 230 && j >= topLine + mtTopDistorsionBottom[i] && j <= topLine + 3 + mtTopDistorsionBottom[i] + mtCoreDistorsionBottom[i] / 2.0f ||
                    absr.x < 230 && j >= topLine + mtTopDistorsionBottom[i + 1] && j <= topLine + 3 + mtTopDistorsionBottom[i + 1] + mtCoreDistorsionBottom[i + 1] / 2.0f)
                {
                    g.m_contentId = 0;
                }

                //Right arm hole
                topLine = c.y - 7 + absr.x * 1.5f;
                if (absr.x < 135 && j > c.y + 5 && j >= topLine + mtTopDistorsionBottom[i] && j <= topLine + 3 + 1.5f * mtTopDistorsionBottom[i])
                {
                    g.m_contentId = 0;
                }

                // Every edit in this iteration was made on g, read from the grid at the start, and
                // this line stores it back.
                SWorld.Grid[i, j] = g;
            }
        }

        //Diamonds
        CreateVeins(GItems.diamonds, 10, 150, 12, 1.0f, 0.49f, null, null, m_mtCenter.x - 60, m_mtCenter.x + 60);

        //Surface holes
        int iMPX = m_mtCenter.x;
        CreateVeinDown(null, 1, m_seeFlorTop, iMPX - m_mtCoreRadius, iMPX + 10, 0.8f, 1.0f);
        CreateVeinDown(null, 1, m_seeFlorTop, iMPX - 10, iMPX + m_mtCoreRadius, 0.8f, 1.0f);

        CreateVeinDown(null, 1, 180, iMPX - 50, iMPX, 0.8f, 1.0f);
        CreateVeinDown(null, 1, 180, iMPX, iMPX + 50, 0.8f, 1.0f);
    }

    void CreateOrganicRock()
    {
        // A cell is inside when (|dx| + d[i])² + ((|dy| + d[j])·(s.x/s.y))² < (s.x/2)². So the
        // horizontal half-axis is s.x/2, and the vertical distance is scaled by the size ratio.
        // Inside, cells whose coordinates are both multiples of 8 get the defense-lead variant.
        // All inside cells get the organic background and custom data 0, 1 or 2. Cells within 1.2
        // of the centre become the heart.
        int[] organicRockDistorsionLeft = GenerateHeightLine(0, 5, 0.3f, 0.5f);
        int2 c = GetOrganicRect().center;
        int2 s = GetOrganicRect().size;
        for (int i = 0; i < G.m_gs.x; i++)
        {
            for (int j = 0; j < G.m_gs.y; j++)
            {
                if (Mathf.Pow(Mathf.Abs(i - c.x) + organicRockDistorsionLeft[i], 2) +
                    Mathf.Pow((Mathf.Abs(j - c.y) + organicRockDistorsionLeft[j]) * (s.x / s.y), 2)
                    < 0.25f * (s.x * s.x))
                {
                    SWorld.Grid[i, j].m_contentId = ((i % 8 == 0) && (j % 8 == 0)) ? GItems.organicRockDefenseLead.m_id : GItems.organicRock.m_id;
                    SWorld.Grid[i, j].SetBgSurface(GSurfaces.bgOrganic);
                    SWorld.Grid[i, j].SetCustomData(Random.Range(0, 3));

                    if ((new Vector2(i, j) - (Vector2)c).magnitude < 1.2f)
                    {
                        SWorld.Grid[i, j].m_contentId = GItems.organicRockHeart.m_id;
                    }
                }
            }
        }
    }

    //For the left corps heart hole
    void CreateMoria(int[] hellLine)
    {
        // Carves a cavern pattern above the hell line that repeats every 200 columns, with edges
        // bent by these distortion lines.
        int[] holeUpDistorsion = GenerateHeightLine(0, 10, 0.3f, 0.5f);
        int[] holeLeftDistorsion = GenerateHeightLine(0, 3, 0.3f, 0.5f);
        int[] holeRightDistorsion = GenerateHeightLine(0, 3, 0.3f, 0.5f);

        // Range(0, 200) with int arguments gives a shift of 0–199, which sets the phase of the
        // 200-column repeat.
        float offset = UnityEngine.Random.Range(0, 200);
        for (float i = 0; i < G.m_gs.x; i++)
        {
            for (float j = 0; j < G.m_gs.y; j++)
            {
                //We put 0 at left and right, to make a wrap around the torus, so -100 and + 100
                Vector2 pos = new Vector2((i + offset) % 200, j);

                //The corps in the top left, wuen it leaves hell
                if (j > hellLine[(int)i])
                {
                    //Heart left hole
                    if ((pos - (Vector2.up * holeUpDistorsion[(int)i]) - new Vector2(100, -70)).sqrMagnitude < 200 * 200)
                    {
                        // Cells within 200 of (100, −70 + upward distortion) in the repeating
                        // frame become air. At j 50 the vertical distance is about 120, so |x −
                        // 100| < 160 holds for the whole 200-wide frame and the entire row is
                        // cleared.
                        SWorld.Grid[(int)i, (int)j].m_contentId = 0;
                        //Top left hole
                        if ((pos + (Vector2.left * holeLeftDistorsion[(int)j] / 3.0f) - new Vector2(300, 50)).sqrMagnitude < 299 * 299)
                        {
                            //Top right hole
                            if ((pos + (Vector2.right * holeRightDistorsion[(int)j] / 3.0f) - new Vector2(-100, 50)).sqrMagnitude < 299 * 299)
                            {
                                // The background is removed only inside both 299-radius circles.
                                // At j 50 that means 1 + dL/3 < x < 199 − dR/3 in the frame, so
                                // thin background pillars remain at each seam.
                                SWorld.Grid[(int)i, (int)j].SetBgSurface(null);
                            }
                        }
                    }
                }
            }
        }
    }

    protected void CreateVeinsLightonium(int jMin, int jMax, int period)
    {
        // Start points lie on a grid with spacing period: columns from 10 while below width − 10 −
        // period, and rows from jMin while below jMax. Each start is jittered up to 0.4·period
        // around the cell's centre. It then walks 6–8 steps right, moving y by −1, 0 or +1 each
        // step, and places two stacked lightonium cells per step.
        for (int i = 10; i < G.m_gs.x - 10 - period; i += period)
            for (int j = jMin; j < jMax; j += period)
            {
                int2 xyStart = new int2(i, j) + new int2(period * (Vector2.one * 0.5f + UnityEngine.Random.insideUnitCircle * 0.4f));
                int iLength = UnityEngine.Random.Range(6, 9);
                for (int k = 0; k < iLength; k++)
                {
                    xyStart.x += 1;
                    xyStart.y += UnityEngine.Random.Range(-1, 2);
                    SWorld.Grid[xyStart.x, xyStart.y].SetBgSurface(GSurfaces.bgGranit);
                    SWorld.Grid[xyStart.x, xyStart.y].m_contentId = GItems.lightonium.m_id;
                    SWorld.Grid[xyStart.x, xyStart.y + 1].SetBgSurface(GSurfaces.bgGranit);
                    SWorld.Grid[xyStart.x, xyStart.y + 1].m_contentId = GItems.lightonium.m_id;
                    for (int m = -2; m < 3; m++)
                    {
                        for (int jj = 1; jj < 10; jj++)
                        {
                            // Under each step, a triangle of cells with jj > |m| and jj + |m| < 10
                            // is rewritten, skipping lightonium. For m = 0, depths 1–3 become air
                            // and 4–9 dirt. For m = ±1, depths 2–4 become air and 5–8 dirt. For m
                            // = ±2, depths 3–4 become air and 5–7 dirt. All get a granite
                            // background.
                            if (jj > Mathf.Abs(m) && (jj + Mathf.Abs(m)) < 10
                                && SWorld.Grid[xyStart.x + m, xyStart.y - jj].m_contentId != GItems.lightonium.m_id)
                            {
                                SWorld.Grid[xyStart.x + m, xyStart.y - jj].m_contentId =
                                    jj > 4 || (jj == 4 && m == 0) ? GItems.dirt.m_id : (ushort)0;
                                SWorld.Grid[xyStart.x + m, xyStart.y - jj].SetBgSurface(GSurfaces.bgGranit);
                            }
                        }
                    }
                    // (x − 2, y − 4) is the lowest air cell of the pocket at m = −2, just above
                    // its dirt. If it is empty it gets a bush when x % 4 is 0, a tree when x % 4
                    // is 2, and otherwise stays empty.
                    if (SWorld.Grid[xyStart.x - 2, xyStart.y - 4].m_contentId == 0)
                    {
                        SWorld.Grid[xyStart.x - 2, xyStart.y - 4].m_contentId =
                            xyStart.x % 4 == 0 ? GItems.bushGranit.m_id :
                            xyStart.x % 4 == 2 ? GItems.treeGranit.m_id : (ushort)0;
                    }
                }
            }
    }

    void CreateIslands(int iMin, int iMax, int jMin, int jMax, int period)
    {
        bool isFirstLine = true;

        //For each row
        for (int j = jMin; j < jMax; j += period)
        {
            // jRel is 0 at jMin and approaches 1 toward jMax, and it scales both column spacing
            // and radius by 1 + jRel. For the call in GenerateGround the rows are 717, 750 and
            // 783, with spacing 33, 48 and 63 and radii 7–12, 10–17 and 13–23.
            float jRel = (float)(j - jMin) / (jMax - jMin);

            int localPeriod = (int)(period * (1 + 1 * jRel));

            //For each column
            for (int i = iMin; i <= iMax; i += localPeriod)
            {
                int radius = (int)(UnityEngine.Random.Range(7, 12 + 1) * (1 + 1 * jRel));

                // The centre sits 2·radius right of the column plus up to half the spacing. It
                // sits 2·radius above the row plus 0 to 21.
                int2 center = new int2(i + radius * 2 + UnityEngine.Random.Range(0, localPeriod / 2),
                    j + radius * 2 + UnityEngine.Random.Range(0, (int)(period / 1.5f)));

                //Set the height of first islands to pierce through the top of ground
                if (isFirstLine)
                {
                    // In the first row only, the centre is placed radius + 13–19 above the surface
                    // at the centre's column.
                    center.y = m_surfaceLine[center.x] + radius + UnityEngine.Random.Range(13, 20);
                }

                CreateIsland(center, radius, GItems.dirt, GSurfaces.bgDirt, false, 0.005f);
            }

            isFirstLine = false;
        }
    }

    void CreateSkylands(int iMin, int iMax, int jMin, int jMax, int period)
    {
        //For each row
        for (int j = jMin; j < jMax; j += period)
        {
            //For each col
            for (int i = iMin; i <= iMax; i += period)
            {
                // With the call in GenerateGround there are rows at 940 and 960 and columns 50 to
                // 700 in steps of 20, 33 per row. Each centre is jittered by 0–19 on both axes,
                // with radius 7–12, a flat top and 0.05 gas per cell.
                int r = UnityEngine.Random.Range(7, 12 + 1);
                int2 c = new int2(i + UnityEngine.Random.Range(0, period), j + UnityEngine.Random.Range(0, period));
                CreateIsland(c, r, GItems.dirtSky, GSurfaces.bgRock, true, 0.05f);
            }
        }
    }

    void CreateIsland(int2 center, int radius, CItem dirtItem, CSurfaceBg bgDirtSurface, bool flat = false, float nbGazPerCell = 0.01f)
    {
        // Both heights are random in centre.y + 0.3·radius ± 3. The left end sits at topHeight and
        // the right end approaches bottomHeight, so the island tilts between them.
        int topHeight = center.y + (int)UnityEngine.Random.Range(-3 + 0.3f * radius, 3 + 0.3f * radius);
        int bottomHeight = center.y + (int)UnityEngine.Random.Range(-3 + 0.3f * radius, 3 + 0.3f * radius);

        //Island with curved spikes surface
        for (int i = 0; i < radius * 2; i++)
        {
            // The profiles are scaled by sin(r·π), which is zero at both ends and full in the
            // middle. For radius 10 at the middle, the top offset is 1–3, the bottom offset −2 or
            // −1, and the lowest −10 to −6. Cells under the bottom offset become flying rock, and
            // the rest become dirtItem. flat halves only the top.
            float r = (float)i / (radius * 2);

            int topLineOffset = (int)((0.2f * radius + 0.1f * radius *
                Mathf.Cos((10 + center.x % 5) * r + 2 * center.x)) *
                Mathf.Sin(r * Mathf.PI) * (flat ? 0.5f : 1));
            int bottomLineOffset = (int)((-0.2f * radius + 0.05f * radius *
                Mathf.Cos((10 + center.x % 4) * r + 13 * center.x)) *
                Mathf.Sin(r * Mathf.PI));
            int lowestLineOffset = (int)((-0.7f * radius + 0.2f * radius *
                Mathf.Cos((10 + center.y % 3) * r + 7 * center.y)) *
                Mathf.Sin(r * Mathf.PI)) - 1;
            for (int j = lowestLineOffset; j <= topLineOffset; j++)
            {
                int2 p = new int2(center.x - radius + i, topHeight + (int)((bottomHeight - topHeight) * r) + j);

                if (!SWorld.GridRectM2.Contains(new Vector2(p.x, p.y)))
                    continue;

                SWorld.Grid[p.x, p.y].SetBgSurface(j < bottomLineOffset ? GSurfaces.bgRock : bgDirtSurface);
                SWorld.Grid[p.x, p.y].m_contentId = j < bottomLineOffset ? GItems.rockFlying.m_id : dirtItem.m_id;
            }
        }

        //Add gaz
        int k = Mathf.CeilToInt(radius * radius * nbGazPerCell);
        int2 gazPos = center + new int2(UnityEngine.Random.insideUnitCircle * (radius + 1));
        for (int l = 0; l < 100000; l++)
        {
            //Skip if out of bounds, stop when enought Gaz
            if (!SWorld.GridRectM2.Contains(new Vector2(gazPos.x, gazPos.y)))
                continue;
            if (k <= 0)
                break;

            //Empty flying rock become gaz
            if (SWorld.Grid[gazPos.x, gazPos.y].m_contentId == GItems.rockFlying.m_id)
            {
                SWorld.Grid[gazPos.x, gazPos.y].m_contentId = GItems.rockGaz.m_id;
                gazPos = gazPos + SMisc.Dirs0to7[UnityEngine.Random.Range(0, 8)];
                k--;
            }
            //Gaz spread
            else if (SWorld.Grid[gazPos.x, gazPos.y].m_contentId == GItems.rockGaz.m_id)
            {
                gazPos = gazPos + SMisc.Dirs0to7[UnityEngine.Random.Range(0, 8)];
            }
            //Miss left another position
            else
            {
                gazPos = center + new int2(UnityEngine.Random.insideUnitCircle * (radius + 1));
            }
        }
    }

    void CreateWorldBordersWaterEvacuation(int jMin, int jMax)
    {
        // Sets content 0 in column 1 and the second-to-last column for every j from jMin to jMax
        // inclusive. GenerateGround calls it with 420–737.
        for (int j = jMin; j <= jMax; j++)
        {
            SWorld.Grid[1, j].m_contentId = 0;
            SWorld.Grid[G.m_gs.x - 2, j].m_contentId = 0;
        }
    }
}
