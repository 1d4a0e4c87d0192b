using System;
using UnityEngine;

/// <summary>
/// Builds the objects the engine's scene held: cameras, screens, the main object, rain and the
/// particle groups, with blank placeholder art where the code reads inspector-set assets.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Children of _Screens in this order: it is the screens' update, draw and modal order, so
	/// overlays come after the screens they cover.
	/// </summary>
	public static readonly Type[] ScreenTypes =
	{
		typeof(SScreenHudWorld),
		typeof(SScreenHud),
		typeof(SScreenInventory),
		typeof(SScreenCrafting),
		typeof(SScreenMessages),
		typeof(SScreenLauncher),
		typeof(SScreenHome),
		typeof(SScreenChooseDifficulty),
		typeof(SScreenPause),
		typeof(SScreenSave),
		typeof(SScreenOptions),
		typeof(SScreenControls),
		typeof(SScreenHelp),
		typeof(SScreenCredits),
		typeof(SScreenLoading),
		typeof(SScreenTooltip),
		typeof(SScreenPopup),
		typeof(SScreenDebug),
	};

	/// <summary>Screens opened over others, which take the input while fully shown.</summary>
	public static readonly Type[] ModalScreenTypes =
	{
		typeof(SScreenChooseDifficulty),
		typeof(SScreenPause),
		typeof(SScreenSave),
		typeof(SScreenOptions),
		typeof(SScreenControls),
		typeof(SScreenHelp),
		typeof(SScreenCredits),
		typeof(SScreenLoading),
		typeof(SScreenPopup),
	};

	public static readonly string[] ParticleGroups =
	{
		"common_Explosion", "common_Smoke", "common_Fire", "common_Fireball",
		"item_Jetpack", "item_RocketShip", "monster_ExplosiveFireflies",
		"terrain_Clouds", "terrain_CrashedShip", "terrain_LavaBurst", "terrain_LavaSmoke", "terrain_LavaWaterBurn", "terrain_WaterSmoke",
		"weapons_Impact",
	};

	public static GameObject				m_main;

	//================================================================================
	/// <summary>Builds the scene once; later calls return at once.</summary>
	//================================================================================
	public static void Build()
	{
		if (m_main != null)
			return;

		//---------------------------------------------------
		GameObject cameraUI = new GameObject("_CameraUI");
		Camera camUI = cameraUI.AddComponent<Camera>();
		camUI.orthographic = true;
		camUI.orthographicSize = 0.01f * G.m_guiRes.y / 2;
		cameraUI.transform.position = new Vector3(0.01f * G.m_guiRes.x / 2, 0.01f * G.m_guiRes.y / 2, -10);

		GameObject cameraWorld = new GameObject("_CameraWorld");
		Camera camWorld = cameraWorld.AddComponent<Camera>();
		camWorld.orthographic = true;
		camWorld.orthographicSize = 12;
		cameraWorld.transform.position = new Vector3(0, 0, -10);
		cameraWorld.AddComponent<AudioListener>();

		//---------------------------------------------------
		GameObject screens = new GameObject("_Screens");
		for (int i = 0; i < ScreenTypes.Length; i++)
		{
			GameObject go = new GameObject(ScreenTypes[i].Name);
			go.transform.SetParent(screens.transform, false);
			SScreen screen = (SScreen)go.AddComponent(ScreenTypes[i]);
			screen.m_isModal = Array.IndexOf(ModalScreenTypes, ScreenTypes[i]) >= 0;
		}
		SScreenHome home = screens.GetComponentInChildren<SScreenHome>();
		home.m_spBts = new Sprite[4];
		for (int i = 0; i < home.m_spBts.Length; i++)
			home.m_spBts[i] = Blank("link" + i, 64, 64);
		screens.GetComponentInChildren<SScreenCrafting>().m_spItemLocked = Blank("itemLocked", 32, 32);
		screens.GetComponentInChildren<SScreenHudWorld>().m_spShipMessages = Blank("shipMessages", 64, 64, 16);
		SScreenInventory inventory = screens.GetComponentInChildren<SScreenInventory>();
		inventory.m_spWeaponClip = Blank("weaponClip", 16, 32);
		inventory.m_spWeaponClipLarge = Blank("weaponClipLarge", 32, 32);
		inventory.m_spItemCooldown = Blank("itemCooldown", 128, 128);

		//---------------------------------------------------
		// The rain rate counts drops from 1000 and is full at 2000, so the system holds more.
		GameObject rain = new GameObject("Rain");
		rain.AddComponent<ParticleSystem>().maxParticles = 4000;
		for (int i = 0; i < ParticleGroups.Length; i++)
		{
			GameObject go = new GameObject(ParticleGroups[i]);
			go.AddComponent<ParticleSystem>();
		}
		new GameObject("gui_line").AddComponent<LineRenderer>();

		//---------------------------------------------------
		// SMain comes last: its Awake finds the cameras and may reach the debug screen. The object
		// is activated once its inspector fields are set, so Awake runs after them as in a scene.
		m_main = new GameObject("_Main");
		m_main.SetActive(false);
		m_main.AddComponent<SAudio>();
		SMain main = m_main.AddComponent<SMain>();
		main.m_font = new Font();
		main.m_spritePanel = Blank("panel", 64, 64, 16);
		main.m_spritePanelHL = Blank("panelHL", 64, 64, 16);
		main.m_spriteBt = Blank("bt", 64, 64, 16);
		main.m_spriteDropDownList = Blank("dropDownList", 64, 64, 16);
		main.m_spriteDropDownListBottom = Blank("dropDownListBottom", 64, 64, 16);
		main.m_spriteInput = Blank("input", 64, 64, 16);
		main.m_spriteWhite = Blank("white", 4, 4);
		main.m_spriteItem = Blank("item", 128, 128);
		main.m_spriteItemHL = Blank("itemHL", 128, 128);
		main.m_spriteSlider = Blank("slider", 256, 32);
		main.m_spriteSliderCursor = Blank("sliderCursor", 32, 32);
		// Weapon heat 0..12, cooldown 13..25, then the default pointer.
		main.m_txCursors = new Texture2D[27];
		for (int i = 0; i < main.m_txCursors.Length; i++)
			main.m_txCursors[i] = i < 26 ? new Texture2D(64, 64) : new Texture2D(32, 32);
		m_main.SetActive(true);
	}

	//================================================================================
	//================================================================================
	private static Sprite Blank(string name, int w, int h, int border = 0)
	{
		Sprite sprite = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, Vector4.one * border);
		sprite.name = name;
		return sprite;
	}
}
