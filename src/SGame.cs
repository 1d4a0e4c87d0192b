/*
 * Runs the game session: starting a new world or loading a save through coroutines hosted on
 * SMain, saving, and tearing everything down in QuitGame. While playing is true, the simulation
 * update advances the day clock, arms the dawn auto-save and handles player death. The frame
 * update drives the intro and end cinematics, lava pressure, zoom, rain rate and the smoothed,
 * shaking camera. StartGame_FirstStep calls QuitGame first and StartGame_FinalStep sets playing
 * last.
 */
using System.Collections;
using System.IO;

using UnityEngine;

public class SGame : SSingleton<SGame>
{
    public const int CinematicEndDuration = 25;
    public const int CloudRadius = 100;
    /// <summary>
    /// Fraction of the day cycle that is night, centred on clock 0: IsNight is true for clock below
    /// 0.075 or above 0.925.
    /// </summary>
    public const float NightDuration = 0.15f;

    /// <summary>
    /// Clock phases for the lava pressure curve in OnUpdate: rising from 0.5 to 0.6, full until
    /// 0.9, falling back to base by 1.0.
    /// </summary>
    public static readonly float[] LavaTimes = new float[] { .5f, .6f, .9f, 1f };
    public static float DayDuration = 720f;


    /// <summary>
    /// Gates both update methods; set only at the end of StartGame_FinalStep and cleared by
    /// QuitGame and LoadGame_Coroutine.
    /// </summary>
    bool playing = false;

    public static CMode Mode {
        get { return Inst.mode; }
    }
    CMode mode = new CModeSolo();

    public static float GameStartTime {
        get { return Inst.gameStartTime; }
    }
    float gameStartTime = float.MinValue;
    /// <summary>
    /// Negative means no auto-save is pending; OnUpdateSimu arms it at dawn and sets it back to -1
    /// after saving.
    /// </summary>
    float autoSaveDelayedTime = float.MinValue;

    public static bool Playing {
        get { return Inst.playing; }
    }

    public static float LavaPressure {
        get { return Inst.m_lavaPressure; }
    }

    public static float RainRate {
        get { return Inst.rainRate; }
    }

    public static bool Cinematic {
        get { return Inst.cinematic; }
    }
    public static float CinematicBlackAlpha {
        get { return Inst.cinematicBlackAlpha; }
    }
    public static bool CinematicPlayerHidden {
        get { return Inst.cinematicPlayerHidden; }
    }
    public static Vector2 CinematicEndRocketPos {
        get { return Inst.cinematicEndRocketPos; }
    }


    public static bool IsNight() {
        return GVars.m_clock < NightDuration / 2 || GVars.m_clock > 1 - NightDuration / 2;
    }

    /// <summary>
    /// Gives the wrap-around distance from the clock to the end of night, times DayDuration; at
    /// clock 0.05 that is 0.025 × 720 = 18 seconds.
    /// </summary>
    public static float GetNightDurationLeft() {
        return (NightDuration / 2 - GVars.m_clock).Modulo(1) * DayDuration;
    }

    public static float GetCloudCenter() {
        // Moves 8.12 units per simulation second and wraps every 1624, so the centre cycles from
        // -100 to 1524 every 200 seconds.
        return (5f / 1000 * G.m_simuTime * 1624) % 1624 - 100f;
    }

    public static float GetCinematicEndTime() {
        return G.m_simuTime - Inst.cinematicEndStartTime;
    }


    /// <summary>
    /// Forces below 0.001 are ignored; SetCameraPos uses the stored time, angle and force for 0.2
    /// seconds.
    /// </summary>
    public static void ShakeCam(float angle, float shakeForce) {
        if (shakeForce < 0.001f)
            return;

        Inst.camShakeTime = Time.time;
        Inst.camShakeAngle = angle;
        Inst.camShakeForce = shakeForce;
    }

    internal void StartNewGame() {
        if (SSingletonScreen<SScreenLoading>.Inst.IsActive(true)) {
            Debug.LogWarning("Attemp to load create a creation/saving/loading");
            return;
        }

        SSingletonMono<SMain>.Inst.StartCoroutine(StartNewGame_Coroutine());
    }

    /// <summary>
    /// A null name picks the newest .save file, the last one after the ascending date sort; with no
    /// saves nothing is loaded.
    /// </summary>
    internal void LoadGame(string name = null) {
        if (SSingletonScreen<SScreenLoading>.Inst.IsActive(true)) {
            Debug.LogWarning("Attemp to load during a creation/saving/loading");
            return;
        }

        if (name == null) {
            FileInfo[] files = SSingleton<SDataSave>.Inst.GetFilesByDate();
            if (files.Length > 0)
                name = Path.GetFileNameWithoutExtension(files[files.Length - 1].Name);
        }
        if (name != null)
            SSingletonMono<SMain>.Inst.StartCoroutine(LoadGame_Coroutine(name));
    }

    /// <summary>
    /// Returns true only outside night (or at negative difficulty), with no aggressive boss, a
    /// living player and no cinematic. The night and boss cases show a red message; the others fail
    /// silently.
    /// </summary>
    internal bool CheckSave() {
        if (SGame.IsNight() && GVars.m_difficulty >= 0) {
            SSingletonScreen<SScreenMessages>.Inst.AddMessage(
                SLoc.GetText("MESSAGE_CANNOT_SAVE"),
                SScreenMessages.MessageType.Red,
                300 * Vector2.up,
                1.5f, 0.1f, 0.3f
            );
        }
        else if (SUnits.IsThereABossAggressive()) {
            SSingletonScreen<SScreenMessages>.Inst.AddMessage(
                SLoc.GetText("MESSAGE_CANNOT_SAVE_BOSS"),
                SScreenMessages.MessageType.Red,
                300 * Vector2.up,
                1.5f, 0.1f, 0.3f
            );
        }
        else if (G.m_player.IsAlive() && cinematic == false)
            return true;
        return false;
    }

    /// <summary>
    /// Save resolves a null name to a quick-save slot and returns it, so the message shows the slot
    /// actually written.
    /// </summary>
    internal void SaveGame(string name) {
        if (SSingletonScreen<SScreenLoading>.Inst.IsActive(true)) {
            Debug.LogWarning("Attemp to save during a creation/saving/loading");
            return;
        }

        name = SSingleton<SDataSave>.Inst.Save(name);
        SSingletonScreen<SScreenSave>.Inst.Deactivate(true);
        SSingletonScreen<SScreenPause>.Inst.Deactivate(true);
        G.m_isPaused = false;

        SSingletonScreen<SScreenMessages>.Inst.AddMessage(SLoc.GetText("MESSAGE_SAVED", false, name), SScreenMessages.MessageType.Normal, 300 * Vector2.up, 1.5f, 0.1f, 0.3f);


        // export map

        SSingleton<SWorld_WG>.Inst.ExportWorldToPNG();
    }

    /// <summary>
    /// Resetting the start times to float.MinValue makes each cinematic's elapsed time huge, past
    /// every window, so neither cinematic runs until a new start time is set.
    /// </summary>
    internal void QuitGame() {
        playing = false;
        cinematicIntroStartTime = float.MinValue;
        cinematicEndStartTime = float.MinValue;
        gameStartTime = float.MinValue;
        eruptionLastTimeShake = float.MinValue;

        SDataSteam.UploadStats();
        CSound.KillAllSounds();

        // clean
        SSingleton<SUnits>.Inst.CleanAll();
        SSingleton<SItems>.Inst.CleanAll();
        SSingleton<SBullets>.Inst.CleanAll();

        // clean & deactivate screens
        SSingletonScreen<SScreenHudWorld>.Inst.Clean();
        SSingletonScreen<SScreenDebug>.Inst.Deactivate(true);
        SSingletonScreen<SScreenInventory>.Inst.Deactivate(true);
        SSingletonScreen<SScreenCrafting>.Inst.Deactivate(true);
        SSingletonScreen<SScreenHudWorld>.Inst.Deactivate(true);
        SSingletonScreen<SScreenHud>.Inst.Deactivate(true);
        SSingletonScreen<SScreenTooltip>.Inst.Deactivate(true);
        SSingletonScreen<SScreenMessages>.Inst.Deactivate(true);
    }

    /// <summary>
    /// Ignored while any cinematic is running; UpdateCinematicEnd drives the rest from the recorded
    /// start time and rocket position.
    /// </summary>
    internal void LaunchEndCinematic() {
        if (cinematic == false) {
            cinematicEndStartTime = G.m_simuTime;
            cinematicEndRocketPos = SSingleton<SItems>.Inst.GetCloseActivableItemPos();

            SSingletonScreen<SScreenInventory>.Inst.Open(false);
        }
    }


    protected override void OnUpdateSimu() {
        if (playing) {
            // Night state before the clock advances, compared afterwards to detect the step where
            // night turns into day.
            bool night = SGame.IsNight();

            // clock
            GVars.m_clock = (GVars.m_clock + G.m_simuDeltaTime / DayDuration) % 1f;

            // wait a little before saving
            if (night && !SGame.IsNight() && G.m_player.IsAlive()) {
                GVars.m_nbNightsSurvived++;

                SSingletonScreen<SScreenMessages>.Inst.AddMessage(
                    SLoc.GetText("MESSAGE_SAVING"),
                    SScreenMessages.MessageType.Normal,
                    300 * Vector2.up,
                    1.5f, 0.1f, 0.3f
                );
                // The save runs on a later simulation update, at least 0.1 real seconds after the
                // message is queued.
                autoSaveDelayedTime = G.m_timeReal + 0.1f;
            }
            if (autoSaveDelayedTime >= 0 && G.m_timeReal > autoSaveDelayedTime && G.m_player.IsAlive()) {
                SSingleton<SGame>.Inst.SaveGame("Auto-save");
                autoSaveDelayedTime = -1;
            }

            // music
            SSingletonMono<SAudio>.Inst.SetMusicType((SGame.IsNight() && GVars.m_difficulty >= 0 || SUnits.IsThereABossAggressive()) ? SAudio.Type.Combat : SAudio.Type.Normal);

            // player death
            if (G.m_player.GetHp() == 0 && G.m_simuTime > G.m_player.GetDeathTime() + 10f) {
                // Ten simulation seconds after the player's death the session ends and the home
                // screen returns.
                SSingleton<SGame>.Inst.QuitGame();

                SSingletonScreen<SScreenHome>.Inst.Activate(false);
            }
        }
    }

    protected override void OnUpdate() {
        if (playing) {
            // cinematic is cleared every frame and set again by whichever cinematic update is
            // active; wasCinematic lets UpdateCinematicEnd detect its first frame.
            bool wasCinematic = cinematic;
            cinematic = false;

            UpdateCinematicIntro(wasCinematic);
            UpdateCinematicEnd(wasCinematic);

            // Maps the clock onto [0.5, 1.5): clock 0.7 stays 0.7 and clock 0.2 becomes 1.2, so
            // the curve below runs across midnight without a break.
            float clockLava = Mathf.Repeat(GVars.m_clock - 0.5f, 1f) + 0.5f;
            // Pressure is 2 plus 33 times a 0 to 1 factor. Clock 0.55 gives 18.5, 0.6 to 0.9 gives
            // 35 and 0.95 gives 18.5. From 1.0 on (clock 0 to 0.5) the factor clamps to 0, giving
            // 2.
            m_lavaPressure = 2 + 33 * Mathf.Clamp01(clockLava < LavaTimes[1] ? (clockLava - LavaTimes[0]) / (LavaTimes[1] - LavaTimes[0]) : (LavaTimes[3] - clockLava) / (LavaTimes[3] - LavaTimes[2]));
            if (GVars.m_eruptionTime > 0 && G.m_simuTime < GVars.m_eruptionTime + 900) {
                // During an eruption the first 600 seconds lerp from the stored start pressure to
                // 130 over 120 seconds and then hold. The next 300 seconds force 2; both override
                // the daily curve.
                m_lavaPressure = (G.m_simuTime < GVars.m_eruptionTime + 600) ? Mathf.Lerp(GVars.m_eruptionStartPressure, 130, (G.m_simuTime - GVars.m_eruptionTime) / 120f) : 2;
                if (G.m_simuTime > eruptionLastTimeShake + 0.2f) {
                    eruptionLastTimeShake = G.m_simuTime;

                    // Shakes at most every 0.2 simulation seconds at a random angle, with force up
                    // to 20 fading to 0 over the first 10 seconds.
                    ShakeCam(Random.value * 360, Random.value * 20 * (1 - Mathf.Clamp01((G.m_simuTime - GVars.m_eruptionTime) / 10f)));
                }
            }

            // In debug each zoom key press adds 0.2, or subtracts it with shift held. Otherwise
            // zoom eases toward 2 while the key is held and back to 1, at 6 units per second.
            if (G.m_debug) {
                if (SInputs.zoom.IsKeyDown())
                    G.m_zoom += 0.2f * (SInputs.shift.IsKey() ? -1 : 1);
            }
            else
                G.m_zoom = Mathf.MoveTowards(G.m_zoom, SInputs.zoom.IsKey() ? 2f : 1f, 6 * Time.deltaTime);
            // A moving average that moves 2% per frame toward rain particles / 1000 - 1, clamped
            // to 0 to 1; below 1000 particles the target is negative and the rate decays toward 0.
            rainRate = Mathf.Clamp01(0.98f * rainRate + 0.02f * (SSingleton<SParticles>.Inst.GetNbRainParts() / 1000f - 1));
            SSingleton<SDataSteam>.Inst.IncreasePlayTime();


            SetCameraPos();
        }
    }

    /// <summary>
    /// GVars defaults are restored and the previous session torn down before the world DLL and grid
    /// are rebuilt and generated. Bosses spawn and the intro starts only after generation, and
    /// FinalStep turns play on.
    /// </summary>
    private IEnumerator StartNewGame_Coroutine() {
        Debug.Log("- Start new game (" + Time.realtimeSinceStartup + ")...\n");

        // prepare game
        SSingleton<SDataSave>.Inst.Clear();
        StartGame_FirstStep();


        SSingletonScreen<SScreenLoading>.Inst.Refresh(0);
        yield return new WaitForSeconds(0.2f);

        // reset
        GVars.m_seed = Random.Range(int.MinValue, int.MaxValue);
        G.m_simuTime = 0;
        GVars.m_simuTimeD = 0;
        // 0.15 is past the night window ending at 0.075, so a new game starts in daytime.
        GVars.m_clock = NightDuration;

        SSingleton<SWorldDll>.Inst.ResetDll(G.m_gs);

        SSingleton<SWorld>.Inst.GenerateEmptyWorld();
        SSingletonScreen<SScreenLoading>.Inst.Refresh(3);
        yield return null;

        // generate world
        yield return SSingletonMono<SMain>.Inst.StartCoroutine(SSingleton<SWorld_WG>.Inst.GenerateWorld());

        SSingletonScreen<SScreenLoading>.Inst.Refresh(99);
        yield return null;

        // deploy boss
        mode.OnNewGame();
        SSingleton<SUnits>.Inst.SpawnBosses();

        // Set after generation so the intro timing counts from when the world is ready.
        cinematicIntroStartTime = G.m_simuTime;

        SSingletonScreen<SScreenLoading>.Inst.Refresh(100);
        yield return null;


        StartGame_FinalStep();
    }

    /// <summary>
    /// Clear is not called here; LoadData overwrites the GVars fields stored in the file.
    /// </summary>
    private IEnumerator LoadGame_Coroutine(string name) {
        playing = false;
        G.m_isPaused = false;
        Time.timeScale = 1f;
        Debug.Log("- Load game " + name + "\n");


        StartGame_FirstStep();

        SSingletonScreen<SScreenLoading>.Inst.Refresh(0);
        yield return new WaitForSeconds(0.2f);

        // destroy previous dll, create new dll
        SSingleton<SWorldDll>.Inst.ResetDll(G.m_gs);

        SSingleton<SWorld>.Inst.GenerateEmptyWorld();
        SSingletonScreen<SScreenLoading>.Inst.Refresh(10);
        yield return null;

        // load data
        yield return SSingletonMono<SMain>.Inst.StartCoroutine(SSingleton<SDataSave>.Inst.LoadData(name));

        // On failure the game returns home without StartGame_FinalStep, so playing stays false.
        // Header and version errors become the popup text; others go as the extra argument of the
        // LOADING_ERROR popup.
        if (SSingleton<SDataSave>.Inst.LoadingError != null) {
            Debug.LogError("Error loading game: " + SSingleton<SDataSave>.Inst.LoadingError + "\n");
            if (SSingleton<SDataSave>.Inst.LoadingError.StartsWith("LOADING_ERROR_V"))
                SSingletonScreen<SScreenPopup>.Inst.Show(null, SSingleton<SDataSave>.Inst.LoadingError, "COMMON_OK", null);
            else
                SSingletonScreen<SScreenPopup>.Inst.Show(null, "LOADING_ERROR", "COMMON_OK", null, false, SSingleton<SDataSave>.Inst.LoadingError);

            SSingletonScreen<SScreenLoading>.Inst.Deactivate(true);
            SSingletonScreen<SScreenHome>.Inst.Activate(false);
            G.m_isPaused = false;
        }
        else {
            SSingletonScreen<SScreenLoading>.Inst.Refresh(100);
            yield return null;

            // auto deactivate screen
            SSingletonScreen<SScreenSave>.Inst.Deactivate(true);
            SSingletonScreen<SScreenPause>.Inst.Deactivate(true);

            StartGame_FinalStep();
        }
    }

    private void StartGame_FirstStep() {
        SSingletonScreen<SScreenLoading>.Inst.Activate(false);

        QuitGame();
        SSingleton<SWorld>.Inst.OnStartGameFirstStep();

        G.m_debug = false;
    }

    /// <summary>
    /// Runs the world's final step, exports the map, snaps the camera, resets ship AI and swaps
    /// screens before setting playing, so updates start on a finished world.
    /// </summary>
    private void StartGame_FinalStep() {
        // init position ship
        SSingleton<SWorld>.Inst.OnStartGame_FinalStep();

        // export map
        SSingleton<SWorld_WG>.Inst.ExportWorldToPNG();

        // place cam on player
        SetCameraPos(true);

        // ship AI
        SSingleton<SShipAI>.Inst.Reset();

        // activate screens
        SSingletonScreen<SScreenDebug>.Inst.Activate(false);
        SSingletonScreen<SScreenInventory>.Inst.Activate(false);
        SSingletonScreen<SScreenCrafting>.Inst.Activate(false);
        SSingletonScreen<SScreenHudWorld>.Inst.Activate(false);
        SSingletonScreen<SScreenHud>.Inst.Activate(false);
        SSingletonScreen<SScreenTooltip>.Inst.Activate(false);
        SSingletonScreen<SScreenMessages>.Inst.Activate(false);

        // deactivate screens
        SSingletonScreen<SScreenHome>.Inst.Deactivate(true);
        SSingletonScreen<SScreenLoading>.Inst.Deactivate(true);

        playing = true;
        gameStartTime = G.m_simuTime;
        G.m_isPaused = false;

        Debug.Log("- Start game complete\n");
    }


    // cinematic

    float m_lavaPressure;
    float rainRate;
    bool cinematic;
    float cinematicBlackAlpha;
    bool cinematicPlayerHidden;

    // intro

    float cinematicIntroStartTime = float.MinValue;

    /// <summary>
    /// Each message fires on the one frame whose step crosses its time: with a 0.02 step, time 1.01
    /// (previous 0.99) shows the first, and time 1.03 does not.
    /// </summary>
    private void UpdateCinematicIntro(bool wasCinematic) {
        float time = G.m_simuTime - cinematicIntroStartTime;
        float elapsedTime = time - G.m_simuDeltaTime;
        const float LimitTime = 15f;
        if (time > 0 && time < LimitTime) {
            if (time > 1 && elapsedTime <= 1) {
                SSingletonScreen<SScreenMessages>.Inst.AddMessage(
                    SLoc.GetText("MESSAGE_INTRO1"),
                    SScreenMessages.MessageType.Normal,
                    Vector2.zero,
                    8, 1, 1
                );
            }

            if (time > 4 && elapsedTime <= 4) {
                SSingletonScreen<SScreenMessages>.Inst.AddMessage(
                    SLoc.GetText("MESSAGE_INTRO2"),
                    SScreenMessages.MessageType.Normal,
                    -100 * Vector2.up,
                    5, 1, 1
                );
            }

            cinematic = true;
            // Black stays opaque until 14 seconds and fades out during the last second.
            cinematicBlackAlpha = Mathf.Clamp01(LimitTime - time);
            cinematicPlayerHidden = false;

            if (SInputs.escape.IsKeyDown()) {
                // Escape moves the start so time becomes 14.5, leaving half a second of fade.
                cinematicIntroStartTime = G.m_simuTime - LimitTime + 0.5f;
                SSingletonScreen<SScreenMessages>.Inst.ClearMessages();
            }
        }
    }

    // end

    Vector2 cinematicEndRocketPos = Vector2.zero;
    float cinematicEndStartTime = float.MinValue;

    private void UpdateCinematicEnd(bool wasCinematic) {
        float time = G.m_simuTime - cinematicEndStartTime;
        float elapsedTime = time - G.m_simuDeltaTime;

        // exit early if obstacle on top
        bool exitEarlyJetpack = false;
        // Any non-passable cell above the rocket's column marks an early exit: no black fade, no
        // final message and no credits.
        if (cinematicEndStartTime > 0) {
            for (int i = (int)(cinematicEndRocketPos.y + 1); i < G.m_gs.y; i++) {
                if (!SWorld.Grid[(int)cinematicEndRocketPos.x, i].IsPassable())
                    exitEarlyJetpack = true;
            }
        }

        // jetpack
        if (time > 0 && time < CinematicEndDuration) {
            // clear the rocket's cells
            if (!wasCinematic) {
                // On the cinematic's first frame the seven cells at and below the rocket position
                // are destroyed.
                for (int i = 0; i < 7; i++)
                    SSingleton<SWorld>.Inst.DestroyCell(new int2(cinematicEndRocketPos) - int2.up * i, 0, false);
            }

            cinematic = true;
            cinematicPlayerHidden = true;
            GSounds.rocketCinematic.PlayLoop(G.m_player.Pos, 2.0f);

            // Rocket speed is time^1.3 - 4 per second, zero until about 2.9 seconds and growing
            // after.
            cinematicEndRocketPos += Vector2.up * Time.deltaTime * Mathf.Max(0, Mathf.Pow(time, 1.3f) - 4);
            // Fades to black from 16 seconds, reaching full at about 19.3.
            cinematicBlackAlpha = exitEarlyJetpack ? 0 : Mathf.Clamp01((time - 16) * 0.3f);

            if (time > 20 && elapsedTime <= 20 && !exitEarlyJetpack) {
                SSingletonScreen<SScreenMessages>.Inst.AddMessage(
                    SLoc.GetText("MESSAGE_FINAL"),
                    SScreenMessages.MessageType.Normal,
                    Vector2.zero,
                    3, 0.1f, 0.3f
                );
            }

            // player move cinematic + jetpack sound
            GSounds.jetpack.PlayLoop(G.m_player.Pos, 1);
            // Within 50 cells of the grid top the player trails the rocket by up to 25 cells: with
            // 30 cells left, diff is 10. The y position never exceeds the last row.
            float diff = Mathf.Clamp(50 - (G.m_gs.y - cinematicEndRocketPos.y), 0, 50f) / 2;
            G.m_player.Pos = new Vector2(cinematicEndRocketPos.x + 0.5f, Mathf.Min(cinematicEndRocketPos.y + 0.5f - diff, G.m_gs.y - 1));
            // if obstacle then end cinematic
            if (cinematicEndRocketPos.y + 2 < G.m_gs.y && !SWorld.Grid[(int)cinematicEndRocketPos.x, (int)cinematicEndRocketPos.y + 1].IsPassable()) {
                // A solid cell right above the rocket ends the cinematic with explosions along the
                // rocket. It drops the player 2.5 cells below the rocket and deals 300 damage.
                cinematic = false;
                cinematicEndStartTime = float.MinValue;

                GSounds.rocketCinematic.Stop();
                GSounds.rocketExplosion.Play(G.m_player.Pos, 10);

                for (int i = 0; i < 7; i++) {
                    SParticles.common_Explosion.EmitNb(cinematicEndRocketPos + new Vector2(0.5f, 0.5f - i), 50, false, 30, 0.4f);
                    SParticles.common_Smoke.EmitNb(cinematicEndRocketPos + new Vector2(0.5f, 0.5f - i), 20, false, 10, 0.4f);
                }

                G.m_player.Pos = new Vector2(cinematicEndRocketPos.x + 0.5f, Mathf.Min(cinematicEndRocketPos.y - 2.5f, G.m_gs.y - 1));
                G.m_player.Damage(300, null, true);
            }
        }

        // Fires once when 25 seconds are crossed without an early exit: the progress stat is set
        // to 5, the session ends, and home and credits are shown.
        if (time > CinematicEndDuration && elapsedTime <= CinematicEndDuration && !exitEarlyJetpack) {
            SDataSteam.SetStat("progress", 5);

            QuitGame();

            SSingletonScreen<SScreenHome>.Inst.Activate(false);
            SSingletonScreen<SScreenCredits>.Inst.Activate(false);
        }
    }

    // intern

    private void SetCameraPos(bool instant = false) {
        // move cam
        Vector2 prevCamPos = camPosSmoothed;
        Vector2 playerPos = G.m_player.Pos;
        // Sets a 0.5-unit dead zone: the camera catches up faster the further the player is, and
        // Lerp's clamped factor of 100000 snaps it when instant.
        float camSpeed = Mathf.Max(0, (playerPos - prevCamPos).magnitude - 0.5f);
        camPosSmoothed = Vector2.Lerp(prevCamPos, playerPos, instant ? 100000 : camSpeed * Time.deltaTime);
        Vector2 sizeMax = new Vector2(G.m_cameraWorld.orthographicSize * G.m_cameraWorld.aspect, G.m_cameraWorld.orthographicSize);
        // Keeps the view plus a 13-cell margin inside the world grid.
        Vector2 camPos = SMisc.Clamp(camPosSmoothed, sizeMax + Vector2.one * 13, (Vector2)G.m_gs - sizeMax - Vector2.one * 13);

        float shakeTime = 0.2f;
        if (Time.time < camShakeTime + shakeTime) {
            // The offset uses SMisc.GetVector at camShakeAngle + PI with a sine pulse over 0.2
            // seconds scaled by 0.01 × (5 + 3 × force), 0.65 for force 20.
            camPos += SMisc.GetVector(camShakeAngle + Mathf.PI, Mathf.Sin(Mathf.PI * (Time.time - camShakeTime) / shakeTime) * 0.01f * (5 + 3 * camShakeForce));
        }
        G.m_cameraWorld.transform.position = new Vector3(camPos.x, camPos.y, -10);
        // Zoom 2 halves the orthographic size to 6; G.m_camMin and G.m_camMax then take the new
        // view corners.
        G.m_cameraWorld.orthographicSize = 12 / G.m_zoom;
        G.m_camMin = G.m_cameraWorld.ViewportToWorldPoint(Vector2.zero);
        G.m_camMax = G.m_cameraWorld.ViewportToWorldPoint(Vector2.one);
    }

    private Vector2 camPosSmoothed;
    private float camShakeTime = 0;
    private float camShakeAngle;
    private float camShakeForce;
    private float eruptionLastTimeShake = float.MinValue;
}
