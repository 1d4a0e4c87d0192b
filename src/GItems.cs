/*
 * Builds the whole item catalogue as static fields, each initialiser constructing one descriptor
 * when GItems initialises, in textual order. T turns a running index into a cell of an
 * eight-column sheet, so each category numbers its tiles from 0 within its own sheet. Fields read
 * earlier fields: plant and tree conditions name mineral fields, trees take wood items, and
 * defenses and weapons take descriptors from GBullets and GSounds. A field moved above a field of
 * this class that it reads would therefore pass null, the unset static default. The two lists come
 * first for the same reason, so they exist before any item constructor runs.
 */
using System.Collections.Generic;

/// <summary>
/// The item catalogue. Static fields initialise in declaration order, which is also the
/// registration (inventory) order: the lists first, minerals before the plants growing on them,
/// deadPlant and the woods before the plants and trees, one category after another.
/// Ids are saved in worlds and inventories and must never change. Each category owns a block,
/// step 10; every id is above the item count (SItems.OnInit) and at most 32767. 2710 and 2730
/// stay free because loading maps them to 2700 and 2720.
/// Tiles are 128 px cells (column, row) of the sheet named by each class.
/// </summary>
public class GItems
{
	/// <summary>
	/// Both lists start empty, and no line of this class adds to them.
	/// </summary>
	public static List<CItem> m_itemsList = new List<CItem>();
	public static List<CItem> m_itemsById = new List<CItem>();

	/// <summary>
	/// Maps a flat index to (column, row) with 8 columns per row: T(26) gives column 26 % 8 = 2,
	/// row 26 / 8 = 3, and T(48) gives (0, 6). Every call here passes a non-negative index and gets
	/// a new CTile.
	/// </summary>
	static CTile T(int n) { return new CTile(n % 8, n / 8); }

	//====================================================================
	// Minerals (items_minerals): id, tile, icon, hpMax, colour, surface [, grass conditions]
	// Grass: altMin, altMax, lightMin, lightMax, waterAboveMin, waterAboveMax
	public static CItem_MineralDirt dirt = new CItem_MineralDirt(1000, T(0), null, 40, 0x7A5230, GSurfaces.dirt, new CLifeConditions(0, 1024, 0.3f, 1, 0, 0.1f));
	public static CItem_MineralDirt dirtRed = new CItem_MineralDirt(1010, T(1), null, 50, 0xA0482C, GSurfaces.dirtRed, new CLifeConditions(0, 1024, 0.3f, 1, 0, 0.1f));
	/// <summary>
	/// Grass on silt needs water above between 0.5 and 10 and takes any light from 0 to 1, where
	/// dirt and dirtRed cap water above at 0.1 and need light of at least 0.3.
	/// </summary>
	public static CItem_MineralDirt silt = new CItem_MineralDirt(1020, T(2), null, 30, 0x8C7B5A, GSurfaces.silt, new CLifeConditions(0, 1024, 0, 1, 0.5f, 10));
	/// <summary>
	/// No grass conditions are passed, here and for dirtSky, yet blackGrass, blackMushroom, skyBush
	/// and flowerWhite list these two as their minerals.
	/// </summary>
	public static CItem_MineralDirt dirtBlack = new CItem_MineralDirt(1030, T(3), null, 80, 0x302820, GSurfaces.dirtBlack);
	public static CItem_MineralDirt dirtSky = new CItem_MineralDirt(1040, T(4), null, 60, 0x8A7AA0, GSurfaces.dirtSky);
	public static CItem_Mineral rock = new CItem_Mineral(1050, T(5), null, 80, 0x707070, GSurfaces.rock);
	public static CItem_Mineral granit = new CItem_Mineral(1060, T(6), null, 400, 0x5A5560, GSurfaces.granit);
	/// <summary>
	/// The three crystals share GSurfaces.crystal; only this one sets m_isCrystalGrowingOnWater,
	/// and only crystalLight sets a light intensity.
	/// </summary>
	public static CItem_Mineral crystal = new CItem_Mineral(1070, T(7), null, 350, 0x80C0E0, GSurfaces.crystal) { m_isCrystalGrowingOnWater = true };
	public static CItem_Mineral crystalLight = new CItem_Mineral(1080, T(8), null, 400, 0xE0F0FF, GSurfaces.crystal) { m_lightIntensity = 120 };
	public static CItem_Mineral crystalBlack = new CItem_Mineral(1090, T(9), null, 450, 0x202030, GSurfaces.crystal);
	public static CItem_Mineral lava = new CItem_Mineral(1100, T(10), null, 100, 0xC04010, GSurfaces.lava) { m_lightIntensity = 60 };
	public static CItem_Mineral lavaOld = new CItem_Mineral(1110, T(11), null, 600, 0x502018, GSurfaces.lavaOld);
	public static CItem_Mineral rockFlying = new CItem_Mineral(1120, T(12), null, 350, 0x9090B0, GSurfaces.rockFlying);
	/// <summary>
	/// Reuses GSurfaces.rockFlying rather than a surface of its own.
	/// </summary>
	public static CItem_Mineral rockGaz = new CItem_Mineral(1130, T(13), null, 400, 0x90A070, GSurfaces.rockFlying);
	/// <summary>
	/// m_canBeMetalDetected is set on iron, aluminium, copper, gold, uranium, titanium and thorium,
	/// but not on coal, sulfur, sapphire, diamonds or lightonium.
	/// </summary>
	public static CItem_Mineral iron = new CItem_Mineral(1140, T(14), null, 120, 0xA07050, GSurfaces.rock) { m_canBeMetalDetected = true };
	public static CItem_Mineral coal = new CItem_Mineral(1150, T(15), null, 100, 0x202020, GSurfaces.rock);
	public static CItem_Mineral aluminium = new CItem_Mineral(1160, T(16), null, 200, 0xC0C8D0, GSurfaces.rock) { m_canBeMetalDetected = true };
	public static CItem_Mineral copper = new CItem_Mineral(1170, T(17), null, 200, 0xC07030, GSurfaces.rock) { m_canBeMetalDetected = true };
	public static CItem_Mineral gold = new CItem_Mineral(1180, T(18), null, 240, 0xE0C030, GSurfaces.rock) { m_canBeMetalDetected = true };
	public static CItem_Mineral uranium = new CItem_Mineral(1190, T(19), null, 480, 0x60C040, GSurfaces.granit) { m_canBeMetalDetected = true };
	public static CItem_Mineral titanium = new CItem_Mineral(1200, T(20), null, 800, 0xB0B8C8, GSurfaces.granit) { m_canBeMetalDetected = true };
	public static CItem_Mineral sulfur = new CItem_Mineral(1210, T(21), null, 700, 0xE0E040, GSurfaces.granit);
	public static CItem_Mineral thorium = new CItem_Mineral(1220, T(22), null, 850, 0x40A0A0, GSurfaces.granit) { m_canBeMetalDetected = true };
	public static CItem_Mineral sapphire = new CItem_Mineral(1230, T(23), null, 900, 0x2040C0, GSurfaces.granit);
	public static CItem_Mineral diamonds = new CItem_Mineral(1240, T(24), null, 1500, 0xE0FFFF, GSurfaces.granit);
	public static CItem_Mineral lightonium = new CItem_Mineral(1250, T(25), null, 800, 0xFFF0A0, GSurfaces.granit) { m_lightIntensity = 180 };
	public static CItem_Mineral organicRock = new CItem_Mineral(1260, T(26), null, 1000, 0x803040, GSurfaces.organic);
	/// <summary>
	/// The three organicRock variants after the base one set m_isDisplayInSameDirection; the heart
	/// also has the highest mineral hpMax, 1800, above diamonds at 1500.
	/// </summary>
	public static CItem_Mineral organicRockHeart = new CItem_Mineral(1270, T(27), null, 1800, 0xC02040, GSurfaces.organic) { m_isDisplayInSameDirection = true, m_lightIntensity = 80 };
	public static CItem_Mineral organicRockDefense = new CItem_Mineral(1280, T(28), null, 1200, 0x902850, GSurfaces.organic) { m_isDisplayInSameDirection = true };
	public static CItem_Mineral organicRockDefenseLead = new CItem_Mineral(1290, T(29), null, 1200, 0xA03060, GSurfaces.organic) { m_isDisplayInSameDirection = true };

	//====================================================================
	// Materials (items_materials), loot and crafting ingredients
	public static CItem_Material deadPlant = new CItem_Material(1300, T(0), null);
	public static CItem_Material wood = new CItem_Material(1310, T(1), null);
	public static CItem_Material woodGranit = new CItem_Material(1320, T(2), null);
	/// <summary>
	/// m_pickupDuration = -1 is set only here, on miniaturizorMK1 and on gunRifle; every other item
	/// keeps its default.
	/// </summary>
	public static CItem_Material metalScrap = new CItem_Material(1330, T(3), null) { m_pickupDuration = -1 };
	public static CItem_Material lightGem = new CItem_Material(1340, T(4), null);
	public static CItem_Material energyGem = new CItem_Material(1350, T(5), null);
	public static CItem_Material darkGem = new CItem_Material(1360, T(6), null);
	public static CItem_Material masterGem = new CItem_Material(1370, T(7), null);
	public static CItem_Material dogHorn = new CItem_Material(1380, T(8), null);
	public static CItem_Material dogHorn3 = new CItem_Material(1390, T(9), null);
	public static CItem_Material moleShell = new CItem_Material(1400, T(10), null);
	public static CItem_Material moleShellBlack = new CItem_Material(1410, T(11), null);
	public static CItem_Material antShell = new CItem_Material(1420, T(12), null);
	public static CItem_Material bat2Sonar = new CItem_Material(1430, T(13), null);
	public static CItem_Material bat3Sonar = new CItem_Material(1440, T(14), null);
	public static CItem_Material sharkSkin = new CItem_Material(1450, T(15), null);
	public static CItem_Material bloodyFlesh1 = new CItem_Material(1460, T(16), null);
	public static CItem_Material bloodyFlesh2 = new CItem_Material(1470, T(17), null);
	public static CItem_Material bloodyFlesh3 = new CItem_Material(1480, T(18), null);
	public static CItem_Material fish2Regen = new CItem_Material(1490, T(19), null);
	public static CItem_Material fish3Regen = new CItem_Material(1500, T(20), null);
	public static CItem_Material bossMadCrabSonar = new CItem_Material(1510, T(21), null);
	public static CItem_Material bossMadCrabMaterial = new CItem_Material(1520, T(22), null);
	public static CItem_Material lootParticleGround = new CItem_Material(1530, T(23), null);
	public static CItem_Material lootLargeParticleBirds = new CItem_Material(1540, T(24), null);
	/// <summary>
	/// Tile 25 is the last material cell; plants continue on the same sheet from T(26), and tree
	/// icons follow at T(46).
	/// </summary>
	public static CItem_Material unstableGemResidue = new CItem_Material(1550, T(25), null);

	// Plants (items_materials, dead tile 10 further): id, tile, icon, hpMax, colour, anchor, conditions, tileDead
	// Conditions: altMin, altMax, lightMin, lightMax, waterAboveMin, waterAboveMax, waterInMineralMin, waterInMineralMax, okIfNoGrass, okIfGrass, isLavaPlant, minerals
	public static CItem_Plant flowerBlue = new CItem_Plant(1600, T(26), null, 20, 0x4060FF, CItemCell.Anchor.Everywhere, new CLifeConditions(600, 800, 0.4f, 1, 0, 0.1f, 0, 1, false, true, false, dirt, dirtRed), T(36));
	/// <summary>
	/// okIfNoGrass true with okIfGrass false is the inverse of flowerBlue's pair; every other plant
	/// and tree passes true for both, and all of them pass false for isLavaPlant.
	/// </summary>
	public static CItem_Plant flowerWhite = new CItem_Plant(1610, T(27), null, 20, 0xF0F0F0, CItemCell.Anchor.Everywhere, new CLifeConditions(600, 1024, 0.5f, 1, 0, 0.1f, 0, 1, true, false, false, dirtRed, dirtSky), T(37));
	/// <summary>
	/// Light range 0 to 0.35 sits below the flowers' lower bounds of 0.4 and 0.5, so no light value
	/// satisfies both this range and theirs.
	/// </summary>
	public static CItem_Plant fernRed = new CItem_Plant(1620, T(28), null, 25, 0xC03030, CItemCell.Anchor.Everywhere, new CLifeConditions(440, 700, 0, 0.35f, 0, 0.1f, 0, 1, true, true, false, dirt, rock), T(38));
	/// <summary>
	/// Dead tile 39 is its tile 29 plus 10, the offset every plant keeps. Water plants take
	/// waterInMineral 0 to 10 and water above from 0.6 or 0.8 upward, where dry-ground plants cap
	/// these at 1 and 0.1.
	/// </summary>
	public static CItem_Plant waterLight = new CItem_Plant(1630, T(29), null, 20, 0x60FFE0, CItemCell.Anchor.Everywhere, new CLifeConditions(370, 720, 0, 1, 0.6f, 10, 0, 10, true, true, false, silt, dirt, rock), T(39)) { m_lightIntensity = 60 };
	/// <summary>
	/// waterCoral and waterBush share altitude 360 to 430 and water above 0.8 to 10; coral also
	/// grows on granit, while waterBush needs silt.
	/// </summary>
	public static CItem_Plant waterCoral = new CItem_Plant(1640, T(30), null, 25, 0xFF8070, CItemCell.Anchor.Everywhere, new CLifeConditions(360, 430, 0, 1, 0.8f, 10, 0, 10, true, true, false, silt, granit), T(40));
	public static CItem_Plant waterBush = new CItem_Plant(1650, T(31), null, 25, 0x30A060, CItemCell.Anchor.Everywhere, new CLifeConditions(360, 430, 0, 1, 0.8f, 10, 0, 10, true, true, false, silt), T(41));
	public static CItem_Plant blackGrass = new CItem_Plant(1660, T(32), null, 20, 0x404040, CItemCell.Anchor.Everywhere, new CLifeConditions(430, 600, 0, 0.5f, 0, 0.1f, 0, 1, true, true, false, dirtBlack), T(42));
	/// <summary>
	/// Same conditions as blackGrass except a light maximum of 0.2 instead of 0.5.
	/// </summary>
	public static CItem_Plant blackMushroom = new CItem_Plant(1670, T(33), null, 20, 0x503060, CItemCell.Anchor.Everywhere, new CLifeConditions(430, 600, 0, 0.2f, 0, 0.1f, 0, 1, true, true, false, dirtBlack), T(43));
	public static CItem_Plant skyBush = new CItem_Plant(1680, T(34), null, 25, 0xA0C0FF, CItemCell.Anchor.Everywhere, new CLifeConditions(900, 1024, 0.3f, 1, 0, 0.1f, 0, 1, true, true, false, dirtSky), T(44));
	public static CItem_Plant bushGranit = new CItem_Plant(1690, T(35), null, 30, 0x708060, CItemCell.Anchor.Everywhere, new CLifeConditions(100, 270, 0, 1, 0, 0.1f, 0, 1, true, true, false, dirt, granit), T(45));

	// Trees (items_materials; parts in "trees", one row per tree): ..., conditions, wood, height, -, top, middle 1, middle 2, bottom
	public static CItem_Tree treePine = new CItem_Tree(1700, T(46), null, 40, 0x306030, new CLifeConditions(650, 800, 0.5f, 1, 0, 0.1f, 0, 1, true, true, false, dirt), wood, 5, 0, new CTile(0, 0), new CTile(1, 0), new CTile(2, 0), new CTile(3, 0));
	/// <summary>
	/// Tree parts come from CTile literals, not T: row 0 for treePine, row 1 here and row 2 for
	/// treeGranit, with columns 0 to 3 for top, the two middles and bottom. Height is 4 here
	/// against 5 for the pine.
	/// </summary>
	public static CItem_Tree treeWater = new CItem_Tree(1710, T(47), null, 40, 0x308070, new CLifeConditions(370, 430, 0, 1, 0.5f, 10, 0, 10, true, true, false, silt), wood, 4, 0, new CTile(0, 1), new CTile(1, 1), new CTile(2, 1), new CTile(3, 1));
	/// <summary>
	/// Drops woodGranit, not wood, and has hpMax 60 against 40; its conditions name only dirt,
	/// while bushGranit at the same altitudes, 100 to 270, also takes granit.
	/// </summary>
	public static CItem_Tree treeGranit = new CItem_Tree(1720, T(48), null, 60, 0x607050, new CLifeConditions(100, 270, 0, 1, 0, 0.1f, 0, 1, true, true, false, dirt), woodGranit, 4, 0, new CTile(0, 2), new CTile(1, 2), new CTile(2, 2), new CTile(3, 2));

	//====================================================================
	// Walls (items_walls): id, tile, icon, hpMax, colour, weight, force resistance, type
	public static CItem_Wall wallWood = new CItem_Wall(1800, T(0), null, 100, 0x9A6A3A, G.m_wallWoodWeight, G.m_wallWoodSolidity);
	/// <summary>
	/// Unlike wallWood above, whose weight and force resistance are fields of G, the remaining
	/// walls give both as literals.
	/// </summary>
	public static CItem_Wall wallConcrete = new CItem_Wall(1810, T(1), null, 200, 0x909090, 2, 20);
	/// <summary>
	/// Weight 1 with resistance 60; wallCompositeSupport pairs weight 1 with 150, the highest
	/// resistance of any wall.
	/// </summary>
	public static CItem_Wall wallIronSupport = new CItem_Wall(1820, T(2), null, 300, 0x8A7060, 1, 60, CItem_Wall.Type.Support);
	public static CItem_Wall wallReinforced = new CItem_Wall(1830, T(3), null, 400, 0x707880, 3, 40);
	/// <summary>
	/// The only wall that passes a second tile, T(11), after its type.
	/// </summary>
	public static CItem_Wall wallDoor = new CItem_Wall(1840, T(4), null, 300, 0x808890, 2, 20, CItem_Wall.Type.Door, T(11));
	public static CItem_Wall wallComposite = new CItem_Wall(1850, T(5), null, 800, 0x506070, 2, 80);
	public static CItem_Wall wallCompositeSupport = new CItem_Wall(1860, T(6), null, 600, 0x607080, 1, 150, CItem_Wall.Type.Support);
	public static CItem_Wall wallCompositeLight = new CItem_Wall(1870, T(7), null, 600, 0x90A0B0, 0.3f, 50);
	/// <summary>
	/// Weight 0, the lowest of the walls, and resistance 10, above platform's 8.
	/// </summary>
	public static CItem_Wall backwall = new CItem_Wall(1880, T(8), null, 100, 0x606060, 0, 10, CItem_Wall.Type.Backwall);
	/// <summary>
	/// Additional anchor tiles continue after the door's second tile T(11): 12 to 14 here, 15 to 17
	/// for platformSteel.
	/// </summary>
	public static CItem_Wall platform = new CItem_Wall(1890, T(9), null, 50, 0x9A6A3A, 0.5f, 8, CItem_Wall.Type.Platform) { m_tilesAdditionalAnchors = new CTile[] { T(12), T(13), T(14) } };
	public static CItem_Wall platformSteel = new CItem_Wall(1900, T(10), null, 150, 0x8090A0, 1, 30, CItem_Wall.Type.Platform) { m_tilesAdditionalAnchors = new CTile[] { T(15), T(16), T(17) } };

	//====================================================================
	// Machines (items_machines, 2 columns each: the right one is the powered or vertical tile)
	public static CItem_MachineAutoBuilder autoBuilderMK1 = new CItem_MachineAutoBuilder(2000, T(0), null);
	/// <summary>
	/// Machines advance by 2 tiles because each takes two columns: MK2 at index 2 is cell (2, 0),
	/// and MK5 at 8 wraps to (0, 1).
	/// </summary>
	public static CItem_MachineAutoBuilder autoBuilderMK2 = new CItem_MachineAutoBuilder(2010, T(2), null);
	public static CItem_MachineAutoBuilder autoBuilderMK3 = new CItem_MachineAutoBuilder(2020, T(4), null);
	public static CItem_MachineAutoBuilder autoBuilderMK4 = new CItem_MachineAutoBuilder(2030, T(6), null);
	public static CItem_MachineAutoBuilder autoBuilderMK5 = new CItem_MachineAutoBuilder(2040, T(8), null);
	public static CItem_MachineWire electricWire = new CItem_MachineWire(2050, T(10), null);
	public static CItem_Machine light = new CItem_Machine(2060, T(12), null, 30, 0xFFE080, CItemCell.Anchor.Everyside_Small) { m_lightIntensity = 200 };
	/// <summary>
	/// Its additional anchor T(15) is the right-hand column of its own pair starting at T(14); it
	/// anchors with Everywhere_Small where light uses Everyside_Small.
	/// </summary>
	public static CItem_Machine lightSticky = new CItem_Machine(2070, T(14), null, 30, 0xFFF0A0, CItemCell.Anchor.Everywhere_Small) { m_lightIntensity = 160, m_tilesAdditionalAnchors = new CTile[] { T(15) } };
	/// <summary>
	/// m_electricValue is positive on generatorWater (4), generatorSun (2) and reactor (12), and
	/// negative on lightSun, waterPump, teleport, turretLaser and turretParticles. Only lightSun
	/// sets m_electricityOutletTop, and its light intensity, 255, is the highest in the catalogue.
	/// </summary>
	public static CItem_Machine lightSun = new CItem_Machine(2080, T(16), null, 60, 0xFFFFE0) { m_lightIntensity = 255, m_electricValue = -1, m_electricityOutletTop = true };
	public static CItem_Machine generatorWater = new CItem_Machine(2090, T(18), null, 150, 0x4080C0) { m_electricValue = 4 };
	public static CItem_Machine generatorSun = new CItem_Machine(2100, T(20), null, 100, 0x3050A0) { m_electricValue = 2 };
	public static CItem_Machine waterPump = new CItem_Machine(2110, T(22), null, 150, 0x5070A0) { m_electricValue = -2 };
	public static CItem_Machine reactor = new CItem_Machine(2120, T(24), null, 500, 0x60C060) { m_electricValue = 12, m_lightIntensity = 80 };
	public static CItem_Machine teleport = new CItem_Machine(2130, T(26), null, 200, 0x8060E0) { m_electricValue = -3, m_isActivable = true };
	/// <summary>
	/// rocketTop, rocketTank and rocketEngine share hpMax 1000; the first two anchor with
	/// Anchor.Any, the engine passes no anchor, and only rocketTop among them is activable.
	/// </summary>
	public static CItem_Machine rocketTop = new CItem_Machine(2140, T(28), null, 1000, 0xE0E0E0, CItemCell.Anchor.Any) { m_isActivable = true };
	public static CItem_Machine rocketTank = new CItem_Machine(2150, T(30), null, 1000, 0xC0C0C0, CItemCell.Anchor.Any);
	public static CItem_Machine rocketEngine = new CItem_Machine(2160, T(32), null, 1000, 0x808080);

	//====================================================================
	// Defenses (items_defenses, unit tile 10 further): id, tile, icon, hpMax, colour, detection range, angle min, max, attack, unit tile
	// Attack: range, damage (< 0 repairs), nbAttacks, cooldown, knockback own, knockback target, bullet, sound
	public static CItem_Defense turret360 = new CItem_Defense(2300, T(0), null, 100, 0x999999, 8, float.MinValue, float.MaxValue, new CAttackDesc(7, 6, 1, 0.6f, 0, 1, GBullets.turret360, GSounds.defense), T(10));
	/// <summary>
	/// Angle limits -30 and 210 span 240, turretHeavy's -20 and 200 span 220, and turretCeiling's
	/// 45 and 135 span 90; the others pass float.MinValue and float.MaxValue. Detection range is
	/// one above attack range for each bullet turret and both reparators: 10 against 9 here.
	/// </summary>
	public static CItem_Defense turretGatling = new CItem_Defense(2310, T(1), null, 200, 0x999999, 10, -30, 210, new CAttackDesc(9, 5, 5, 1.2f, 0, 0.5f, GBullets.turretGatling, GSounds.defense), T(11));
	public static CItem_Defense turretHeavy = new CItem_Defense(2320, T(2), null, 350, 0x808080, 12, -20, 200, new CAttackDesc(11, 30, 1, 1.5f, 0, 3, GBullets.turretHeavy, GSounds.rocketFire), T(12));
	public static CItem_Defense turretLaser = new CItem_Defense(2330, T(3), null, 300, 0xC04040, 14, float.MinValue, float.MaxValue, new CAttackDesc(13, 15, 1, 0.2f, 0, 0, GBullets.turretLaser, GSounds.laser), T(13)) { m_electricValue = -2 };
	public static CItem_Defense turretParticles = new CItem_Defense(2340, T(4), null, 600, 0x8040C0, 16, float.MinValue, float.MaxValue, new CAttackDesc(15, 40, 3, 1, 0, 2, GBullets.turretParticles, GSounds.plasmaSnipe), T(14)) { m_electricValue = -3 };
	/// <summary>
	/// Damage -5 is a repair under the attack header. Only range, damage, nbAttacks and cooldown
	/// are passed, leaving the remaining attack fields to the constructor; MK2 follows the same
	/// form with -15.
	/// </summary>
	public static CItem_Defense turretReparator = new CItem_Defense(2350, T(5), null, 100, 0x40C040, 5, float.MinValue, float.MaxValue, new CAttackDesc(4, -5, 1, 0.5f), T(15));
	public static CItem_Defense turretReparatorMK2 = new CItem_Defense(2360, T(6), null, 250, 0x40E060, 7, float.MinValue, float.MaxValue, new CAttackDesc(6, -15, 1, 0.4f), T(16));
	/// <summary>
	/// Attack range 2.5 exceeds detection range 2, the reverse of the bullet turrets, and the
	/// bullet is null, as for turretCeiling and explosive.
	/// </summary>
	public static CItem_Defense turretMine = new CItem_Defense(2370, T(7), null, 40, 0x606060, 2, float.MinValue, float.MaxValue, new CAttackDesc(2.5f, 60, 1, 0.1f, 0, 6, null, GSounds.mine), T(17)) { m_displayRangeOnCells = true };
	public static CItem_Defense turretCeiling = new CItem_Defense(2380, T(8), null, 250, 0x9060C0, 6, 45, 135, new CAttackDesc(6, 35, 1, 1.5f, 0, 4, null, GSounds.ceilingTurret), T(18));
	/// <summary>
	/// Detection range 0 and cooldown 0, with the highest damage (300) and target knockback (10)
	/// among the defenses; it is activable like teleport and rocketTop, and shows its range on
	/// cells like turretMine.
	/// </summary>
	public static CItem_Defense explosive = new CItem_Defense(2390, T(9), null, 60, 0xE04020, 0, float.MinValue, float.MaxValue, new CAttackDesc(5, 300, 1, 0, 0, 10, null, GSounds.rocketExplosion), T(19)) { m_displayRangeOnCells = true, m_isActivable = true };

	//====================================================================
	// Devices (items_devices): id, tile, icon, group, isPassive, customValue
	public static CItem_Device potionHp = new CItem_Device(2400, T(0), null, "PotionHP", false, 0.3f) { m_isConsummable = true, m_cooldown = 1 };
	/// <summary>
	/// Shares group "PotionHP" with potionHp and differs only in customValue, 0.7 against 0.3.
	/// </summary>
	public static CItem_Device potionHpBig = new CItem_Device(2410, T(1), null, "PotionHP", false, 0.7f) { m_isConsummable = true, m_cooldown = 1 };
	/// <summary>
	/// Timed potions add m_duration: 30 here, 60 for critics and speed, and 120 for armor; the two
	/// instant HP potions set none.
	/// </summary>
	public static CItem_Device potionHpRegen = new CItem_Device(2420, T(2), null, "PotionHPRegen", false, 1) { m_isConsummable = true, m_cooldown = 1, m_duration = 30 };
	public static CItem_Device potionCritics = new CItem_Device(2430, T(3), null, "PotionCritics", false, 0.3f) { m_isConsummable = true, m_cooldown = 1, m_duration = 60 };
	public static CItem_Device potionArmor = new CItem_Device(2440, T(4), null, "PotionArmor", false, 5) { m_isConsummable = true, m_cooldown = 1, m_duration = 120 };
	public static CItem_Device potionSpeed = new CItem_Device(2450, T(5), null, "PotionSpeed", false, 1.5f) { m_isConsummable = true, m_cooldown = 1, m_duration = 60 };
	/// <summary>
	/// The three armors share group "Armor", are passive, and rise 2, 4 and 7 in customValue.
	/// </summary>
	public static CItem_Device armorMk1 = new CItem_Device(2460, T(6), null, "Armor", true, 2);
	public static CItem_Device armorMk2 = new CItem_Device(2470, T(7), null, "Armor", true, 4);
	public static CItem_Device armorMk3 = new CItem_Device(2480, T(8), null, "Armor", true, 7);
	// Miniaturizors: customValue is the largest hpMax they dig and the damage per second; a step
	// deals customValue * dt truncated, so values stay multiples of 60 (one per frame at 60 fps).
	public static CItem_Device miniaturizorMK1 = new CItem_Device(2490, T(9), null, "Miniaturizor", false, 120) { m_pickupDuration = -1 };
	/// <summary>
	/// Each tier's value equals the hpMax of one mineral above: MK1 (120) matches iron, MK2 (240)
	/// gold, MK3 (480) uranium, MK4 (900) sapphire and MK5 (1800) organicRockHeart.
	/// </summary>
	public static CItem_Device miniaturizorMK2 = new CItem_Device(2500, T(10), null, "Miniaturizor", false, 240);
	public static CItem_Device miniaturizorMK3 = new CItem_Device(2510, T(11), null, "Miniaturizor", false, 480);
	/// <summary>
	/// At 60 fps, 900 / 60 = 15 per frame; a value such as 90 would give 1.5 and lose the half to
	/// truncation.
	/// </summary>
	public static CItem_Device miniaturizorMK4 = new CItem_Device(2520, T(12), null, "Miniaturizor", false, 900);
	public static CItem_Device miniaturizorMK5 = new CItem_Device(2530, T(13), null, "Miniaturizor", false, 1800);
	public static CItem_Device flashLight = new CItem_Device(2540, T(14), null, "FlashLight", true, 6);
	public static CItem_Device flashLightMK2 = new CItem_Device(2550, T(15), null, "FlashLight", true, 10);
	/// <summary>
	/// Passes no customValue, as waterDetector does; every other device gives one.
	/// </summary>
	public static CItem_Device effeilGlasses = new CItem_Device(2560, T(16), null, "EffeilGlasses", true);
	public static CItem_Device waterDetector = new CItem_Device(2570, T(17), null, "WaterDetector", true);
	/// <summary>
	/// Not passive, unlike waterDetector, and limited by m_cooldown 5.
	/// </summary>
	public static CItem_Device metalDetector = new CItem_Device(2580, T(18), null, "MetalDetector", false, 25) { m_cooldown = 5 };
	public static CItem_Device waterBreather = new CItem_Device(2590, T(19), null, "WaterBreather", true, 4);
	public static CItem_Device jetpack = new CItem_Device(2600, T(20), null, "Jetpack", true, 0);
	/// <summary>
	/// The only non-consumable with both a cooldown and a duration: 60 and 15.
	/// </summary>
	public static CItem_Device invisibilityDevice = new CItem_Device(2610, T(21), null, "Invisibility", false, 0) { m_cooldown = 60, m_duration = 15 };
	public static CItem_Device defenseShield = new CItem_Device(2620, T(22), null, "Shield", true, 30);

	//====================================================================
	// Weapons (items_weapons): id, tile, icon, heating per shot, isAuto, attack
	public static CItem_Weapon gunRifle = new CItem_Weapon(2700, T(0), null, 0.05f, false, new CAttackDesc(15, 8, 1, 0.25f, 0.5f, 1, GBullets.gunRifle, GSounds.plasma)) { m_pickupDuration = -1 };
	/// <summary>
	/// 2720 here and 2740 for gunMachineGun skip over 2710 and 2730, and gunSnipe resumes the step
	/// of 10 at 2750. nbAttacks is 6 here and 8 for gunParticlesShotgun, the only weapons above 1.
	/// </summary>
	public static CItem_Weapon gunShotgun = new CItem_Weapon(2720, T(1), null, 0.15f, false, new CAttackDesc(8, 5, 6, 0.8f, 3, 2, GBullets.gunShotgun, GSounds.shotgun));
	/// <summary>
	/// isAuto is true here and for gunLaser, gunZF0 and gunLaserGatling, and false for the rest.
	/// </summary>
	public static CItem_Weapon gunMachineGun = new CItem_Weapon(2740, T(2), null, 0.04f, true, new CAttackDesc(14, 6, 1, 0.12f, 0.3f, 0.5f, GBullets.gunMachineGun, GSounds.plasma));
	public static CItem_Weapon gunSnipe = new CItem_Weapon(2750, T(3), null, 0.3f, false, new CAttackDesc(30, 40, 1, 1.2f, 2, 3, GBullets.gunSnipe, GSounds.plasmaSnipe));
	public static CItem_Weapon gunLaser = new CItem_Weapon(2760, T(4), null, 0.05f, true, new CAttackDesc(18, 12, 1, 0.15f, 0, 0, GBullets.gunLaser, GSounds.laser));
	/// <summary>
	/// Takes GBullets.rocket rather than a same-named bullet; gunZF0 likewise takes zf0bullet,
	/// while every other weapon with a bullet uses the GBullets field of its own name.
	/// </summary>
	public static CItem_Weapon gunRocket = new CItem_Weapon(2770, T(5), null, 0.4f, false, new CAttackDesc(20, 50, 1, 1.5f, 4, 6, GBullets.rocket, GSounds.rocketFire));
	public static CItem_Weapon gunMegaSnipe = new CItem_Weapon(2780, T(6), null, 0.4f, false, new CAttackDesc(40, 120, 1, 1.5f, 4, 5, GBullets.gunMegaSnipe, GSounds.plasmaSnipe));
	public static CItem_Weapon gunZF0 = new CItem_Weapon(2790, T(7), null, 0.06f, true, new CAttackDesc(25, 20, 1, 0.2f, 0, 1, GBullets.zf0bullet, GSounds.plasma));
	/// <summary>
	/// Lowest cooldown (0.06) and heating per shot (0.03) of the weapons.
	/// </summary>
	public static CItem_Weapon gunLaserGatling = new CItem_Weapon(2800, T(8), null, 0.03f, true, new CAttackDesc(20, 18, 1, 0.06f, 0, 0, GBullets.gunLaserGatling, GSounds.laser));
	/// <summary>
	/// The only weapon with a null bullet; its target knockback, 8, is the highest among weapons.
	/// </summary>
	public static CItem_Weapon gunStorm = new CItem_Weapon(2810, T(9), null, 0.3f, false, new CAttackDesc(30, 80, 1, 1, 0, 8, null, GSounds.storm));
	public static CItem_Weapon gunParticlesShotgun = new CItem_Weapon(2820, T(10), null, 0.15f, false, new CAttackDesc(12, 20, 8, 0.8f, 3, 3, GBullets.gunParticlesShotgun, GSounds.shotgun));
	/// <summary>
	/// Damage 200 is the highest of the weapons, against gunMegaSnipe's 120.
	/// </summary>
	public static CItem_Weapon gunParticlesSniper = new CItem_Weapon(2830, T(11), null, 0.3f, false, new CAttackDesc(40, 200, 1, 1.2f, 3, 6, GBullets.gunParticlesSniper, GSounds.plasmaSnipe));
}
