/*
 * Holds global settings and the shared game state, all as static members of one class with no
 * methods. It contains debug switches, tuning constants, difficulty tables and mutable fields such
 * as cameras, unit and bullet lists, mouse and camera positions and inventory stacks. Any code can
 * read or write the mutable fields directly, so they act as process-wide shared state.
 */
using UnityEngine;
using System.Collections.Generic;

public class G
{
	public static readonly bool m_fastGeneration = false; // Generate map fast, without events
	public static readonly bool m_autoCreateGame = false; // Don't start the game at init
	public static readonly bool m_debugSmallWorld = false; // Small world for faster dev
	public static readonly bool m_skipSteam = false; // Skip Steam functions for faster dev
	public static readonly bool m_debugCanDebugInBuild = false; // Can enable dev debug panel in build
	public static readonly string m_languageForced = null; // Forced language

	public static bool m_debugCameras = false;
	public static bool m_debugBullets = false;
	public static bool m_debugPF = false;
	public static bool m_debugPFDetails = false;
	public static bool m_debugCols = false;
	public static bool m_debugUnits = false;
	public static bool m_debugWater = false;

	public const float m_version = 0.2f;
	public const bool m_rain = true; // Enable rain if autumn

	/// <summary>
	/// Static initializers run in textual order, so m_debugSmallWorld must stay declared above this
	/// line. With it false, this gives 1024 by 1024; with it true, 256 by 256.
	/// </summary>
	public static int2 m_gsDefault = int2.one * (m_debugSmallWorld ? 256 : 1024); // World size

	public const int m_atlasSize = 1024;
	public const int m_textureResolution = 96;
	/// <summary>
	/// Evaluates to about 0.1667, one sixth.
	/// </summary>
	public const float m_tilesBorderSize = 0.5f / 3.0f;

	public const float m_gridBorderNoCam = 13; // Tiles to render when cam is disabled

	public static readonly int2 m_guiRes = new int2 (1872, 1152);
	public const float m_fontBaseSize = 64;

	public const float m_sunLightDay = 1;
	public const float m_sunLightNight = 0.1f;

	public const float m_reloadingDuration = 2; // Reload anim
	public const float m_distAggressiveVision = 8;
	public const float m_distAggressiveSound = 8;
	public const float m_distAggressiveSilence = 2;
	public const float m_distAggressivePropagate = 4;
	public const float m_distStopFollowing = 18;
	public const float m_distDefensesSpawn = 12;
	public const float m_distDefensesUnspawn = 14;

	public const float m_distPlaceItem = 3.5f;

	public const float m_miniaturizorsDpsRatio = 1;

	static public CTile m_tilePlayerHead = new CTile (1, 3, 1, 128, 128);
	/// <summary>
	/// Six offsets made of one three-value pattern repeated twice.
	/// </summary>
	static public float[] m_tilePlayerHeadYOffsetRun = { 0, 0.02f, -0.05f, 0, 0.02f, -0.05f };

	// Monsters spawn/unspawn
	static public readonly int2 m_distMonstersUnspawn = new int2 (16, 10);
	/// <summary>
	/// Each axis is 2 smaller than the unspawn distance above, so a monster spawned at the spawn
	/// limit is still inside the unspawn bounds.
	/// </summary>
	static public readonly int2 m_distMonstersSpawn = new int2 (14, 8);

	// Difficulty levels
	static public readonly float[] m_nightSpawnFrequency = new float[] {
		0.375f,
		0.75f,
		1.5f,
		1.5f
	};
	/// <summary>
	/// Each difficulty table has four entries indexed by level; any other index throws. From index
	/// 0 to 3, player HP falls from 2 to 0.5 while spawn frequency and monster HP rise.
	/// </summary>
	static public readonly float[] m_playerHpMult = new float[] {
		2,
		1.5f,
		1,
		0.5f
	};
	static public readonly float[] m_monstersHpMult = new float[] {
		0.5f,
		0.75f,
		1,
		1.5f
	};

	static public bool m_debug = false;

	static public Camera m_cameraUI = null;
	static public Camera m_cameraWorld = null;
	static public Camera m_cameraScroll = null;
	static public float m_zoom = 1;
	/// <summary>
	/// All 1024 entries stay 0 until some other code fills them.
	/// </summary>
	static public float[] m_randomList = new float[1024];
	static public bool m_isPaused = false;
	static public float m_sunLight = 1;
	static public SMain m_main;
	static public CUnitPlayer m_player = null;
	static public float m_simuTime = 0;
	/// <summary>
	/// 0.02 seconds is 50 simulation steps per second. The double below keeps the same step.
	/// </summary>
	static public float m_simuDeltaTime = 0.02f;
	static public double m_simuDeltaTimeD = 0.02f;
	static public List <CUnit> m_units = new List <CUnit> ();
	static public List <CUDesc> m_unitsAlreadyKilled = new List <CUDesc> ();
	static public List <CBullet> m_bullets = new List <CBullet> ();

	static public int2 m_gs; // World size
	static public float m_guiToScreen;
	static public Vector2 m_screenGuiSize; // Size of the screen in gui pix

	static public Vector2 m_mouseGuiPos;
	static public Vector2 m_mouseWorldPos;
	static public int2 m_mouseWorldPosInt;
	static public CCell m_mouseCell;

	static public Vector2 m_camMin;
	static public Vector2 m_camMax;

	static public float m_timeReal;
	static public float m_deltaTimeReal;

	// Items
	static public List <CStack> m_inventoryItems = new List <CStack> ();
	public const int m_itemsBarNb = 17;
	public const int m_itemsBarNbBeforeV11 = 15;
	/// <summary>
	/// Sized by m_itemsBarNb, so there are 17 slots, each null until assigned.
	/// </summary>
	static public CStack[] m_itemsBarStacks = new CStack[m_itemsBarNb];
	static public CStack m_itemSelected = null;
	public const float m_itemsGuiScale = 0.55f;

	static public List <CPickup> m_pickups = new List <CPickup> ();
	public const float m_digDistance = 3; // Dig/build dist
	public const float m_useDistance = 2.5f; // Use dist
	public const float m_pickupPickDistance = 2.5f; // Pickup dist

	public const float m_wallWoodWeight = 1;
	public const float m_wallWoodSolidity = 10;
}
