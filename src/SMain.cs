/*
 * Drives the whole application from one MonoBehaviour. Awake sets up the window and global camera
 * and main references, checks Steam and initialises localization. Update waits until Steam is
 * ready or skipped and more than ten frames have passed, then runs one-time initialisation of the
 * singletons and the first screen, and after that runs the per-frame loop. Each frame, the loop
 * refreshes UI scaling, the cursor, real and simulated time and mouse positions, then updates
 * simulation, game, drawing, screens and display in a fixed order. OnGUI runs the callbacks
 * registered since Update cleared them, then the debug screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SMain : SSingletonMono<SMain>
{
	/// <summary>
	/// Signature of the callbacks run from OnGUI.
	/// </summary>
	public delegate void OnGuiCallback();

	public Font								m_font						= null;
	public Sprite							m_spritePanel				= null;
	public Sprite							m_spritePanelHL				= null;
	public Sprite							m_spriteBt					= null;
	public Sprite							m_spriteDropDownList		= null;
	public Sprite							m_spriteDropDownListBottom	= null;
	public Sprite							m_spriteInput				= null;
	public Sprite							m_spriteWhite				= null;
	public Sprite							m_spriteItem				= null;
	public Sprite							m_spriteItemHL				= null;
	public Sprite							m_spriteSlider				= null;
	public Sprite							m_spriteSliderCursor		= null;
	/// <summary>
	/// Cursor textures. The last one is the default cursor. Indices 0 to 25 are picked from the
	/// selected weapon's heat and cooldown.
	/// </summary>
	public Texture2D[]						m_txCursors					= null;

	private bool							m_initialized				= false;
	/// <summary>
	/// Wall-clock seconds at Awake. Ticks are 100 ns units, so dividing by 1e7 gives seconds.
	/// </summary>
	private double							m_appStartTime				= 0;

	/// <summary>
	/// Last screen size seen by RefreshScaleIFN. Scaling is recomputed only when the current size
	/// differs.
	/// </summary>
	private int2							m_screenSize				= int2.negative;
	/// <summary>
	/// -1 differs from any valid index, so the first UpdateApp sets the cursor.
	/// </summary>
	private int								m_cursorIndex				= -1;

	/// <summary>
	/// Cleared at the start of every Update, so a callback runs in OnGUI only if it was added again
	/// after that clear.
	/// </summary>
	public List<OnGuiCallback>				m_onGuiCallbacks			= new List<OnGuiCallback>();

	//================================================================================
	//================================================================================
	public float GetTimeRealUpdated()
	{	// Precalculated GUI variables
		// Seconds since Awake, read from the wall clock at call time, so the value ignores
		// Time.timeScale and pausing.
		return (float)((System.DateTime.Now.Ticks / 1e7) - m_appStartTime);
	}

	//================================================================================
	//================================================================================
	protected void Awake()
	{
		Debug.Log("- Application launched ("+Time.realtimeSinceStartup+")\n");

		//---------------------------------------------------
		Screen.SetResolution(624, 384, false);
		// The game keeps running without focus, and OnApplicationFocus mutes the audio then.
		Application.runInBackground		= true;
		Application.targetFrameRate		= 60;
		//---------------------------------------------------
		G.m_main						= this;
		//---------------------------------------------------
		G.m_cameraUI					= GameObject.Find("_CameraUI").GetComponent<Camera>();
		// Both cameras are found by object name. RefreshScaleIFN at the end of Awake needs the UI
		// camera to be set.
		G.m_cameraWorld					= GameObject.Find("_CameraWorld").GetComponent<Camera>();

		//---------------------------------------------------
		m_appStartTime					= System.DateTime.Now.Ticks / 1e7;

		//---------------------------------------------------
		Debug.Log("- Steam initialized: " + SteamManager.Initialized + "\n");
		// Without Steam, and without the skip flag, the debug screen shows an error and Awake
		// stops before localization and scaling. Update will not call InitApp either while Steam
		// stays uninitialised.
		if (!SteamManager.Initialized && !G.m_skipSteam)
		{
			SSingletonScreen<SScreenDebug>.Inst.AddDebugMessage("Error launching Dig or Die: Steam not initialized.\n\nPlease launch the game from your Steam client.");
			return;
		}
		if (!G.m_skipSteam && SteamManager.Initialized)
		{
			string version;
			// The beta branch name, read with a 50-character limit, is used only for the log.
			Steamworks.SteamApps.GetCurrentBetaName(out version, 50);
			Debug.Log("- Steam infos: BuildId=[" + Steamworks.SteamApps.GetAppBuildId()
				+ "] Language=[" + Steamworks.SteamApps.GetCurrentGameLanguage() + "] Beta=[" + version + "] User=[" + Steamworks.SteamFriends.GetPersonaName() + "]\n");
		}
		

		//---------------------------------------------------
		SSingleton<SLoc>.Inst.InitBase();

		//---------------------------------------------------
		RefreshScaleIFN();
	}

	//================================================================================
	//================================================================================
	protected void Update()
	{	// Note on main objects:
		// Every singleton's Inst is instanciated, but not initialized
		// Without InitBase(), a singleton isn't even added to its anchor
		// That allows the singleton to be instanciated locally ; However, it won't receive any Update() callback or reference among anchored objects
		//---------------------------------------------------
		m_onGuiCallbacks.Clear();

		///////////////////////////////////////////////////
		if (!m_initialized)
		{
			// InitApp needs Steam ready or skipped and more than ten rendered frames. The return
			// means UpdateApp does not run on the frame that initialises.
			if (SteamManager.Initialized || G.m_skipSteam)
			{
				if (Time.frameCount > 10)
				{	// Wait a while before initializing resources
					InitApp();
					return;
				}
			}
		}
		if (m_initialized)
		{
			UpdateApp();
		}
	}

	//================================================================================
	//================================================================================
	protected void OnGUI()
	{
		// Callbacks run in registration order, and the debug screen draws last.
		for (int i = 0; i < m_onGuiCallbacks.Count; ++i)
		{
			m_onGuiCallbacks[i]();
		}
		SSingletonScreen<SScreenDebug>.Inst.DebugOnGui();
	}

	//================================================================================
	//================================================================================
	protected void OnApplicationFocus(bool focus)
	{
		// All audio is muted while the window is unfocused.
		AudioListener.volume = (focus ? 1 : 0);
	}

	//================================================================================
	//================================================================================
	protected void OnApplicationQuit()
	{
		SSingleton<SWorldDll>.Inst.CloseSimu();
	}

	//================================================================================
	//================================================================================
	private void InitApp()
	{
		Debug.Log("- Init application ("+Time.realtimeSinceStartup+")\n");
		// Time scale and both simulation clocks are reset, so a fresh start begins at zero.
		Time.timeScale					= 1f;
		G.m_simuTime					= 0;
		GVars.m_simuTimeD				= 0;
		// The shared random table is refilled with new values in [0,1].
		for (int i = 0; i < G.m_randomList.Length; ++i)
		{
			G.m_randomList[i]			= UnityEngine.Random.value;
		}
		Debug.Log("- Start init singletons ("+Time.realtimeSinceStartup+")\n");
		SSingleton<SDataSteam>.Inst.InitBase();
		SSingleton<SDataSave>.Inst.InitBase();
		SSingleton<SInputs>.Inst.InitBase();
		SSingleton<SWorldDll>.Inst.InitBase();
		SSingleton<SShipAI>.Inst.InitBase();
		SSingleton<SDisplay>.Inst.InitBase();
		SSingleton<SParticles>.Inst.InitBase();
		SSingleton<SItems>.Inst.InitBase();
		SSingleton<SWorld>.Inst.InitBase();
		//---------------------------------------------------
		SScreen.InitScreens();
		//---------------------------------------------------
		SSingleton<SItems>.Inst.ReprocessStrings(); // Required for Items(SLOC) & Loc strings
		Debug.Log("- End init singletons ("+Time.realtimeSinceStartup+")\n");
		//---------------------------------------------------
		SSingletonScreen<SScreenDebug>.Inst.Activate(false);
		// With auto-create set, the launcher screen is never activated.
		if (G.m_autoCreateGame)
		{	// For faster debugging
			SSingleton<SGame>.Inst.StartNewGame();
		}
		else
		{
			SSingletonScreen<SScreenLauncher>.Inst.Activate(false);
		}
		// This is set last, so UpdateApp begins on the next frame, after everything above has run.
		m_initialized					= true;
	}

	//================================================================================
	//================================================================================
	private void UpdateApp()
	{
		// A window resize is handled before anything this frame uses the GUI scale.
		RefreshScaleIFN();

		//---------------------------------------------------
		CursorLockMode cursorLock		= !Screen.fullScreen && SGame.Playing && !G.m_isPaused ? CursorLockMode.Confined : CursorLockMode.None;
		// The cursor is confined to the window only when windowed, playing and unpaused. The lock
		// state is written only when it changes.
		if (cursorLock != Cursor.lockState)
		{
			Cursor.lockState			= cursorLock;
		}
		//---------------------------------------------------
		int newCursorIndex				= m_txCursors.Length-1;
		// The default is the last texture. With a weapon selected while playing and unpaused, heat
		// picks an index from 0 to 12, offset by 13 during cooldown. For example, heating at half
		// of HEATING_MAX gives 6, or 19 in cooldown.
		CItem_Weapon curWeapon			= SSingleton<SItems>.Inst.GetItemSelected() as CItem_Weapon;
		if (!G.m_isPaused && SGame.Playing && curWeapon != null)
		{
			newCursorIndex				= (curWeapon.IsInCooldown() ? 13 : 0) + Mathf.RoundToInt(Mathf.Clamp01(curWeapon.m_heating/SItems.HEATING_MAX) * 12);
		}
		if (m_cursorIndex != newCursorIndex)
		{
			m_cursorIndex				= newCursorIndex;
			// The hotspot is 32,32 for weapon cursors and 10,4 for the default one. SetCursor runs
			// only when the index changes.
			Cursor.SetCursor(m_txCursors[m_cursorIndex], m_cursorIndex != (m_txCursors.Length-1) ? new Vector2(32,32) : new Vector2(10,4), CursorMode.Auto);
		}

		//---------------------------------------------------
		float time						= (float)(System.DateTime.Now.Ticks / 1e7 - m_appStartTime);
		// The real delta uses the same wall-clock seconds as GetTimeRealUpdated, so it keeps
		// advancing while paused.
		G.m_deltaTimeReal				= time - G.m_timeReal;
		G.m_timeReal					= time;

		//---------------------------------------------------
		if ((Time.timeScale == 0) != G.m_isPaused)
		{
			// Time.timeScale follows the pause flag, set to 0 or 1, and is written only when the
			// two disagree.
			Time.timeScale				= (G.m_isPaused ? 0 : 1);
		}
		
		//---------------------------------------------------
		G.m_mouseWorldPos				= (Vector2)G.m_cameraWorld.ScreenToWorldPoint(Input.mousePosition);
		// The GUI and integer positions of the mouse both derive from its world position under the
		// world camera.
		G.m_mouseGuiPos					= SMisc.WorldToGuiPoint(G.m_mouseWorldPos);
		G.m_mouseWorldPosInt			= new int2(G.m_mouseWorldPos);
		// Script order != Main order !
		if (SGame.Playing)
		{
			// The grid cell is read only when the mouse is inside GridRect; otherwise the cell is
			// CCell.None.
			G.m_mouseCell				= SWorld.GridRect.Contains(G.m_mouseWorldPos) ? SWorld.Grid[G.m_mouseWorldPosInt.x, G.m_mouseWorldPosInt.y] : CCell.None;
		}
		//---------------------------------------------------
		SSingletonScreen<SScreenDebug>.Inst.BeginFPS("Scripts");

		//---------------------------------------------------
		if (SGame.Playing)
		{
			//-----------------------------------------------
			// Timing can change every frame based on monster spawning
			// Also Time.deltaTime < 16ms (using low frame rates in the editor gives 100+ for example)
			G.m_simuDeltaTimeD			= Math.Min(0.2 * Time.timeScale, Time.deltaTime);	// Used for physics, works around 60FPS
			// Float copy of the capped step just computed. The cap means a 0.5 s hitch yields a
			// 0.2 s step, and a paused frame, with timeScale 0, yields 0.
			G.m_simuDeltaTime			= (float)G.m_simuDeltaTimeD;
			//-----------------------------------------------
			GVars.m_simuTimeD			+= G.m_simuDeltaTime;
			// Running simulation time accumulates in double in GVars and is exposed as a float in
			// G.
			G.m_simuTime				= (float)GVars.m_simuTimeD;
			//-----------------------------------------------
			if (!G.m_isPaused)
			{
				// Simulation steps run only when unpaused, world first and game last. The
				// UpdateBase calls below run on every playing frame, paused or not.
				SSingleton<SWorld>.Inst.UpdateSimuBase();
				SSingleton<SUnits>.Inst.UpdateSimuBase();
				SSingleton<SItems>.Inst.UpdateSimuBase();
				SSingleton<SBullets>.Inst.UpdateSimuBase();
				SSingleton<SShipAI>.Inst.UpdateSimuBase();
				SSingleton<SGame>.Inst.UpdateSimuBase();
			}
			SSingleton<SGame>.Inst.UpdateBase();
			SSingleton<SDrawWorld>.Inst.UpdateBase();
			SSingleton<SParticles>.Inst.UpdateBase();
			SSingleton<SResources>.Inst.UpdateBase();
		}
		//---------------------------------------------------
		SScreen.OnUpdateAll();
		
		//---------------------------------------------------
		SSingleton<SDisplay>.Inst.UpdateBase();

		//---------------------------------------------------
		SSingletonScreen<SScreenDebug>.Inst.EndFPS("Scripts", -1);
		SSingletonScreen<SScreenDebug>.Inst.EndFPS("DT real", G.m_deltaTimeReal);
		SSingletonScreen<SScreenDebug>.Inst.EndFPS("DT simu", G.m_simuDeltaTime);
		SSingletonScreen<SScreenDebug>.Inst.UpdateFPS();
	}

	//================================================================================
	//================================================================================
	private void RefreshScaleIFN()
	{
		if (m_screenSize.x != Screen.width || m_screenSize.y != Screen.height)
		{
			m_screenSize				= new int2(Screen.width, Screen.height);

			//---------------------------------------------------
			G.m_guiToScreen				= Mathf.Min((float)m_screenSize.x / G.m_guiRes.x, (float)m_screenSize.y / G.m_guiRes.y);
			Debug.Log("- Refresh screen size: Screen size = " + Screen.width + ":" + Screen.height + " Game res = " + G.m_guiRes + " => Scale = "
				+ G.m_guiToScreen + " m_guiToScreen=" + G.m_guiToScreen + "\n");
			//---------------------------------------------------
			G.m_screenGuiSize			= m_screenSize / G.m_guiToScreen;
			// The UI camera centres on half the GUI size at 0.01 world units per GUI unit. An
			// orthographic size of half the GUI height makes the view exactly that tall.
			G.m_cameraUI.transform.position = new Vector3(0.01f * G.m_screenGuiSize.x / 2, 0.01f * G.m_screenGuiSize.y / 2, -10);
			G.m_cameraUI.orthographicSize = 0.01f * G.m_screenGuiSize.y / 2;
		}
	}
}
