/*
 * Drives the game's menus and options through simulated keys, clicks and typed text, and checks
 * the resulting screens, flags, files and settings. The Menus helpers supply shared steps:
 * reaching a daytime game, opening the pause screen, reading save-list lines by reflection, and
 * waiting out a load. Snapshot folds the world grid, the player and living monsters, the inventory
 * and every GVars field into one string, so a save followed by a load can be checked by comparing
 * strings. Tests that change keys, language, volume, resolution or marker variables set them back
 * before ending, and each test ends with Game.AssertNoException.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>Shared moves of the menu tests.</summary>
	static class Menus
	{
		/// <summary>A game past its intro, by day.</summary>
		public static void InGame()
		{
			Game.PastIntro();
			// Waiting for the HUD ensures the game screen is up before any key is pressed; a clock
			// of 0.3 is used as daytime, while the quick-save test uses 0.02 as night.
			Game.WaitFor(() => SScreenHud.Inst.IsActive(true));
			GVars.m_clock = 0.3f;
		}

		public static void OpenPause()
		{
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => SScreenPause.Inst.IsActive(true));
		}

		/// <summary>The load / save button and the delete button of a line of the save list.</summary>
		public static (CGuiButton bt, CGuiButton delete) SaveLine(int i)
		{
			// The save screen's lines live in a non-public array read through Game.Field, and the
			// line type is reached only as object, so its buttons are read by field name too.
			object line = Game.Field<Array>(SScreenSave.Inst, "m_lines").GetValue(i);
			return (Game.Field<CGuiButton>(line, "m_bt"), Game.Field<CGuiButton>(line, "m_btDelete"));
		}

		public static void WaitLoaded()
		{
			// The first wait, up to 10, lets the loading screen appear; without it, the second
			// wait, up to 120, could pass at once, before loading has even begun.
			Game.WaitFor(() => SScreenLoading.Inst.IsActive(false), 10);
			Game.WaitFor(() => !SScreenLoading.Inst.IsActive(false), 120);
		}

		/// <summary>What a save holds: cells, saved units, inventory and game variables.</summary>
		public static string Snapshot()
		{
			// A running hash over every cell: start at 17, then for each cell multiply by 31 and
			// add the weighted content id, HP, backwall id, flags and water hash; unchecked lets
			// the product wrap instead of throwing on overflow.
			long cells = 17;
			for (int i = 0; i < G.m_gs.x; i++)
				for (int j = 0; j < G.m_gs.y; j++)
				{
					CCell c = SWorld.Grid[i, j];
					cells = unchecked(cells * 31 + c.m_contentId * 7919 + c.m_contentHP * 131 + c.m_backwallId * 17 + c.m_flags + c.m_water.GetHashCode());
				}
			StringBuilder sb = new StringBuilder("cells " + cells + "\n");
			// Only the player and living monsters are listed, so dead units or other kinds of unit
			// do not make two snapshots differ.
			foreach (CUnit u in G.m_units)
				if (u == G.m_player || u is CUnitMonster && u.IsAlive())
					sb.Append("unit " + u.UDesc.m_id + " " + u.Pos + " " + u.GetHp() + "\n");
			foreach (CStack st in G.m_inventoryItems)
				sb.Append("item " + st.m_item.m_id + " x" + st.m_nb + "\n");
			// Every public field of GVars is read with a null target, so the game variables enter
			// the snapshot without naming each one.
			foreach (FieldInfo f in typeof(GVars).GetFields())
				sb.Append(f.Name + "=" + f.GetValue(null) + "\n");
			return sb.ToString();
		}
	}

	[Collection("8 Menus")]
	[TestCaseOrderer("GameTests.ByDeclaration", "Tests")]
	public class MenuTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so Game.Start runs before every test here.
		/// </summary>
		public MenuTests()
		{
			Game.Start();
		}

		[Fact]
		public void PauseStopsTheGameUntilResumed()
		{
			Menus.InGame();
			Menus.OpenPause();
			Assert.True(G.m_isPaused);
			// While paused, ten steps must leave the simulation time exactly where it was.
			float t = G.m_simuTime;
			Game.Step(10);
			Assert.Equal(t, G.m_simuTime);

			// Help from the pause keeps the game paused
			Game.Click(SScreenPause.Inst.m_btHelp);
			Game.WaitFor(() => SScreenHelp.Inst.IsActive(true));
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SScreenHelp.Inst.IsActive(false) && SScreenPause.Inst.IsActive(true));
			Assert.True(G.m_isPaused);

			Game.Click(SScreenPause.Inst.m_btResume);
			Game.WaitFor(() => !SScreenPause.Inst.IsActive(false));
			Assert.False(G.m_isPaused);
			Game.Step(10);
			Assert.True(G.m_simuTime > t);

			// The HUD's menu button opens it too, Escape closes it
			Game.Click(SScreenHud.Inst.m_btMenu);
			Game.WaitFor(() => SScreenPause.Inst.IsActive(true) && G.m_isPaused);
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SScreenPause.Inst.IsActive(false));
			Assert.False(G.m_isPaused);
			Game.AssertNoException();
		}

		[Fact]
		public void QuitFromPauseGoesHome()
		{
			Menus.InGame();
			Menus.OpenPause();
			Game.Click(SScreenPause.Inst.m_btQuit);
			Game.WaitFor(() => SScreenHome.Inst.IsActive(true));
			Assert.False(SGame.Playing);
			Assert.False(G.m_isPaused);
			Assert.False(SScreenHud.Inst.IsActive(false));
			Assert.False(SScreenPause.Inst.IsActive(false));
			Game.AssertNoException();
		}

		[Fact]
		public void SaveUnderANameThenLoadItFromTheList()
		{
			Menus.InGame();
			// Removing any older file first means the File.Exists check below proves this save
			// wrote it.
			File.Delete(Game.SavePath("Menu test"));
			Menus.OpenPause();
			Game.Click(SScreenPause.Inst.m_btSave);
			Game.WaitFor(() => SScreenSave.Inst.IsActive(true));
			Game.Place(SScreenSave.Inst.m_input);
			// Forty backspaces clear up to forty characters of any name already in the field
			// before the new name is typed.
			Input.SetInputString(new string('\b', 40) + "Menu test");
			Game.Step(2);
			// The input hands the Enter to the screen the frame after
			Input.SetInputString("\r");
			Game.Step(2);
			Assert.True(File.Exists(Game.SavePath("Menu test")));
			// Taken right after the save so it matches what the file should hold.
			string saved = Menus.Snapshot();
			Game.WaitFor(() => !SScreenSave.Inst.IsActive(false) && !SScreenPause.Inst.IsActive(false));
			Assert.False(G.m_isPaused);

			// The world goes on and changes, then the save brings it back
			Game.Step(30);
			// Each change touches a different part of the snapshot: a game variable, the inventory
			// and one cell above the player.
			GVars.m_nbNightsSurvived += 5;
			SSingleton<SItems>.Inst.AddToInventory(GItems.rock, 3);
			int2 p = new int2(G.m_player.Pos);
			SWorld.Grid[p.x, p.y + 4].m_contentId = GItems.granit.m_id;
			Assert.NotEqual(saved, Menus.Snapshot());

			Menus.OpenPause();
			Game.Click(SScreenPause.Inst.m_btLoad);
			Game.WaitFor(() => SScreenSave.Inst.IsActive(true));
			// The save just written is expected on the first line of the list.
			Assert.Equal("Menu test", Menus.SaveLine(0).bt.m_text);
			Game.Click(Menus.SaveLine(0).bt, false);
			Game.WaitFor(() => SGame.Playing, 120);
			Assert.Equal(saved, Menus.Snapshot());
			Game.Step(2);
			Assert.False(SScreenSave.Inst.IsActive(false) || SScreenPause.Inst.IsActive(false) || G.m_isPaused);
			Game.AssertNoException();
		}

		[Fact]
		public void QuickSaveFillsThreeSlotsAndQuickLoadTakesTheNewest()
		{
			Menus.InGame();
			// The ? wildcard matches one character, so every QuickSave slot file is removed and
			// the slots start empty.
			foreach (string f in Directory.GetFiles(Application.persistentDataPath, "QuickSave?.save"))
				File.Delete(f);
			for (int i = 0; i < 3; i++)
				Game.Press(KeyCode.F5);
			Assert.True(File.Exists(Game.SavePath("QuickSaveA")) && File.Exists(Game.SavePath("QuickSaveB")) && File.Exists(Game.SavePath("QuickSaveC")));
			// The fourth takes the oldest slot
			GVars.m_autoBuilderLevelBuilt = 7;
			Game.Press(KeyCode.F5);
			FileInfo[] files = SSingleton<SDataSave>.Inst.GetFilesByDate("QuickSave?.save");
			// After three presses filled A, B and C, the fourth overwrote A, the oldest, so A is
			// now the last file by date.
			Assert.Equal("QuickSaveA.save", files.Last().Name);

			// Refused at night and while a boss hunts the player
			DateTime newest = files.Last().LastWriteTime;
			GVars.m_clock = 0.02f;
			Game.Press(KeyCode.F5);
			GVars.m_clock = 0.3f;
			CUnitBoss boss = G.m_units.OfType<CUnitBoss>().First(b => b.IsAlive());
			Vector2 pos = G.m_player.Pos;
			float hp = G.m_player.GetHp();
			// Moving the player into the boss's detection zone makes it aggressive; position and
			// HP are put back after the refused save.
			G.m_player.Pos = ((CUDescBoss)boss.UDesc).m_zoneDetect.center;
			Game.Step();
			Assert.True(SUnits.IsThereABossAggressive());
			Game.Press(KeyCode.F5);
			G.m_player.Pos = pos;
			G.m_player.m_hp = hp;
			Game.WaitFor(() => !SUnits.IsThereABossAggressive());
			Assert.Equal(newest, SSingleton<SDataSave>.Inst.GetFilesByDate("*.save").Last().LastWriteTime);

			// Clearing the marker before F8 means reading 7 afterwards can only come from the
			// loaded QuickSaveA.
			GVars.m_autoBuilderLevelBuilt = 0;
			Game.Press(KeyCode.F8);
			Menus.WaitLoaded();
			Assert.True(SGame.Playing);
			Assert.Equal(7, GVars.m_autoBuilderLevelBuilt);
			GVars.m_autoBuilderLevelBuilt = 0;
			Game.AssertNoException();
		}

		[Fact]
		public void DeleteASaveFromTheList()
		{
			Game.ToHome();
			// The content is not a valid save; the list still shows a line for the file.
			File.WriteAllText(Game.SavePath("To delete"), "x");
			Game.Click(SScreenHome.Inst.m_btLoad);
			Game.WaitFor(() => SScreenSave.Inst.IsActive(true));
			Assert.Equal("To delete", Menus.SaveLine(0).bt.m_text);
			object line = Game.Field<Array>(SScreenSave.Inst, "m_lines").GetValue(0);
			// The line's date text is the file's last write time in yyyy-MM-dd HH:mm format.
			Assert.Equal(File.GetLastWriteTime(Game.SavePath("To delete")).ToString("yyyy-MM-dd HH:mm"), Game.Field<CGuiText>(line, "m_txtDate").m_str.Str);
			Game.Click(Menus.SaveLine(0).delete, false);
			Game.WaitFor(() => SScreenPopup.Inst.IsActive(true));
			// The second popup button cancels, so the file must still be there; the first button,
			// below, confirms the deletion.
			Game.Click(SScreenPopup.Inst.m_bt2);
			Game.WaitFor(() => !SScreenPopup.Inst.IsActive(false));
			Assert.True(File.Exists(Game.SavePath("To delete")));
			Game.Click(Menus.SaveLine(0).delete, false);
			Game.WaitFor(() => SScreenPopup.Inst.IsActive(true));
			Game.Click(SScreenPopup.Inst.m_bt1);
			Game.WaitFor(() => !SScreenPopup.Inst.IsActive(false));
			Assert.False(File.Exists(Game.SavePath("To delete")));
			Assert.False(Menus.SaveLine(0).bt.IsVisible() && Menus.SaveLine(0).bt.m_text == "To delete");
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SScreenSave.Inst.IsActive(false));
			Game.AssertNoException();
		}

		[Fact]
		public void AnUnreadableSaveShowsThePopupAndReturnsHome()
		{
			Menus.InGame();
			Game.Press(KeyCode.F5);
			// The newest quick save's bytes are kept so a copy cut to half its length can be
			// written below.
			byte[] good = File.ReadAllBytes(SSingleton<SDataSave>.Inst.GetFilesByDate().Last().FullName);
			// A file of another kind, then a save cut short
			string[] texts = { SLoc.GetText("LOADING_ERROR_V0.0x"), "could not be loaded" };
			int n = 0;
			// Each bad file is paired with its expected popup text through n: index 0 for the
			// non-save text, 1 for the truncated save.
			foreach (byte[] bytes in new[] { Encoding.ASCII.GetBytes("not a saved game"), good.Take(good.Length / 2).ToArray() })
			{
				Menus.InGame();
				File.WriteAllBytes(Game.SavePath("Broken"), bytes);
				Menus.OpenPause();
				Game.Click(SScreenPause.Inst.m_btLoad);
				Game.WaitFor(() => SScreenSave.Inst.IsActive(true));
				Game.Click(Menus.SaveLine(0).bt, false);
				Game.WaitFor(() => SScreenPopup.Inst.IsActive(true), 120);
				// Newlines become spaces so a phrase the popup wraps over two lines still matches.
				Assert.Contains(texts[n++], SScreenPopup.Inst.m_txtText.m_str.Str.Replace("\n", " "));
				Assert.False(SScreenLoading.Inst.IsActive(false));
				Assert.True(SScreenHome.Inst.IsActive(false));
				Assert.False(SGame.Playing || G.m_isPaused);
				Game.Click(SScreenPopup.Inst.m_bt1);
				Game.WaitFor(() => !SScreenPopup.Inst.IsActive(false));
				File.Delete(Game.SavePath("Broken"));
				Game.Press(KeyCode.Escape);
				Game.WaitFor(() => SScreenHome.Inst.IsActive(true));
			}
			Game.AssertNoException();
		}

		[Fact]
		public void HoveredItemShowsItsTooltip()
		{
			Menus.InGame();
			SSingleton<SItems>.Inst.AddToInventory(GItems.rock, 2);
			Game.Step(2);
			CGuiItem slot = Game.Field<List<CGuiItem>>(SScreenInventory.Inst, "m_guiBarItems").First(s => s.m_stack != null && s.m_stack.m_item == GItems.rock);
			Game.MouseAtGui(slot.GetRect().center);
			Game.Step(2);
			CGuiPanel panel = SScreenTooltip.Inst.m_panel;
			Assert.True(panel.IsVisible());
			Assert.Equal("Rock", panel.m_title);
			Assert.StartsWith("Common stone.", SScreenTooltip.Inst.m_txtDesc.m_str.Str);
			Rect r = panel.GetRect();
			// The tooltip must lie fully inside the GUI screen and must not cover the hovered
			// slot.
			Assert.True(r.xMin >= 0 && r.yMin >= 0 && r.xMax <= G.m_screenGuiSize.x && r.yMax <= G.m_screenGuiSize.y);
			Assert.False(r.Overlaps(slot.GetRect()));
			Game.MouseAtGui(G.m_screenGuiSize / 2);
			Game.Step(2);
			Assert.False(panel.IsVisible());
			Game.AssertNoException();
		}

		[Fact]
		public void NewGameStartsFromTheDefaultVariablesButTheChosenDifficulty()
		{
			Menus.InGame();
			// Non-default values that a new game must reset: -1 nights, no broken heart, eruption
			// time 0.
			GVars.m_nbNightsSurvived = 9;
			GVars.m_brokenHeart = true;
			GVars.m_eruptionTime = 5;
			Game.ToHome();
			Game.Click(SScreenHome.Inst.m_btNew);
			Game.WaitFor(() => SScreenChooseDifficulty.Inst.IsActive(true));
			Game.Click(SScreenChooseDifficulty.Inst.m_btEasy);
			Game.WaitFor(() => SGame.Playing && !SScreenLoading.Inst.IsActive(false), 300);
			Assert.Equal((int)GPlayerParam.Difficulty.Easy, GVars.m_difficulty);
			Assert.Equal(-1, GVars.m_nbNightsSurvived);
			Assert.False(GVars.m_brokenHeart);
			Assert.Equal(0, GVars.m_eruptionTime);
			// Quit so the next test starts a Normal game
			Game.ToHome();
			Game.AssertNoException();
		}

		[Fact]
		public void RebindingAControlChangesItsKeyAndPersists()
		{
			Game.ToHome();
			Game.Click(SScreenHome.Inst.m_btOptions);
			Game.Click(SScreenOptions.Inst.m_btControls);
			Game.WaitFor(() => SScreenControls.Inst.IsActive(true) && !SScreenOptions.Inst.IsActive(false));
			// The help input's index in SInputs.m_inputs picks its line in the controls screen.
			object line = Game.Field<Array>(SScreenControls.Inst, "m_guiInputs").GetValue(SInputs.m_inputs.IndexOf(SInputs.help));
			CGuiButton bt = Game.Field<CGuiButton[]>(line, "m_bts")[0];
			// Clicking the key button puts it in listening mode; the next key pressed, F6, becomes
			// the binding.
			Game.Click(bt, false);
			Game.Press(KeyCode.F6);
			Assert.Equal(KeyCode.F6, SInputs.help.m_keyCodes[0]);
			Assert.Equal("F6", bt.m_text);
			Game.Click(SScreenControls.Inst.m_btOk);
			Game.WaitFor(() => !SScreenControls.Inst.IsActive(false));
			// Overwriting the key in memory and then loading brings back F6, which shows the
			// binding was stored.
			SInputs.help.m_keyCodes[0] = KeyCode.F1;
			SInputs.LoadInputs();
			Assert.Equal(KeyCode.F6, SInputs.help.m_keyCodes[0]);

			Menus.InGame();
			// After the rebind, F1 must no longer open help and F6 must.
			Game.Press(KeyCode.F1);
			Game.Step(5);
			Assert.False(SScreenHelp.Inst.IsActive(false));
			Game.Press(KeyCode.F6);
			Game.WaitFor(() => SScreenHelp.Inst.IsActive(true));
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SScreenHelp.Inst.IsActive(false));
			// Putting F1 back and saving leaves the stored controls as other tests expect.
			SInputs.help.m_keyCodes[0] = KeyCode.F1;
			SInputs.SaveInputs();
			Game.AssertNoException();
		}
	}

	/// <summary>The options of the main menu (here rather than in "1 Start", which begins at the launcher).</summary>
	[Collection("8 Menus")]
	public class OptionsTests
	{
		static void OpenOptions()
		{
			Game.ToHome();
			Game.Click(SScreenHome.Inst.m_btOptions);
			Game.WaitFor(() => SScreenOptions.Inst.IsActive(true));
		}

		[Fact]
		public void LanguageChangesTextsWithEnglishForMissingLines()
		{
			string file = Path.Combine(Application.streamingAssetsPath, "localization", "french.txt");
			// A small French file: a comment and a blank line, then tab-separated lines for the
			// options title and for the rock, whose text before | is the name; lines it lacks,
			// such as the volume label, must fall back to English.
			File.WriteAllText(file, "// test\n\nOPTIONS_TITLE\tOptions\tRéglages\tOK\nI_rock\tItems\tRoche|Pierre commune.\tOK\n");
			try
			{
				OpenOptions();
				Game.Choose(SScreenOptions.Inst.m_btLanguage, "French");
				Assert.Equal("french", SLoc.GetLanguage());
				Assert.Equal("Réglages", SScreenOptions.Inst.m_btPanel.m_title);
				Assert.Equal("Volume:", SScreenOptions.Inst.m_txtVolume.m_str.Str);
				Assert.Equal("Roche", GItems.rock.Name);
				Assert.Equal("French", SScreenOptions.Inst.m_btLanguage.m_text);
				Assert.Equal("french", SDataOptions.LanguageSelectedInGame);

				Game.Choose(SScreenOptions.Inst.m_btLanguage, "English");
				Assert.Equal("english", SLoc.GetLanguage());
				Assert.Equal("Options", SScreenOptions.Inst.m_btPanel.m_title);
				Assert.Equal("Rock", GItems.rock.Name);
			}
			finally
			{
				File.Delete(file);
				SDataOptions.LanguageSelectedInGame = "english";
				SLoc.ReloadLanguage();
				SSingleton<SItems>.Inst.ReprocessStrings();
			}
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SScreenOptions.Inst.IsActive(false));
			Game.AssertNoException();
		}

		[Fact]
		public void SoundAndVolumeAreAppliedAndKept()
		{
			SDataOptions options = SSingleton<SDataOptions>.Inst;
			OpenOptions();
			AudioSource music = Game.Music;
			Game.Click(SScreenOptions.Inst.m_btSound);
			Assert.False(options.Sound);
			Assert.Equal(SLoc.GetText("COMMON_NO"), SScreenOptions.Inst.m_btSound.m_text);
			// Music fades rather than cutting at once, hence the wait of up to 5 before checking
			// zero.
			Game.WaitFor(() => music.volume == 0, 5);
			Assert.Equal(0, music.volume);

			Game.Click(SScreenOptions.Inst.m_btSound);
			CGuiSlider slider = SScreenOptions.Inst.m_sliderVolume;
			Game.Place(slider);
			Rect r = slider.GetRect();
			// A press at 30% of the slider's width sets the volume to 0.3, checked to 3 decimals,
			// and the music volume becomes the music level times 0.3.
			Game.MouseAtGui(new Vector2(r.x + 0.3f * r.width, r.center.y));
			Game.Step(2);
			Input.SetMouseButton(0, true);
			Game.Step(2);
			Input.SetMouseButton(0, false);
			Game.Step();
			Assert.Equal(0.3f, options.SoundVolume, 3);
			Game.WaitFor(() => Math.Abs(music.volume - SAudio.MusicVolume * 0.3f) < 0.0005f, 5);
			Assert.Equal(SAudio.MusicVolume * 0.3f, music.volume, 3);

			// Full volume is set back for the tests that follow.
			options.SoundVolume = 1;
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SScreenOptions.Inst.IsActive(false));
			Game.AssertNoException();
		}

		[Fact]
		public void ResolutionAndFullscreenAreSetAndKept()
		{
			SDataOptions options = SSingleton<SDataOptions>.Inst;
			OpenOptions();
			// The starting fullscreen flag and resolution are kept so both can be restored at the
			// end.
			bool full = options.FullScreen;
			string res = options.ResX + "x" + options.ResY;
			Game.Click(SScreenOptions.Inst.m_btFullscreen);
			Assert.Equal(!full, options.FullScreen);
			Assert.Equal(!full, Screen.fullScreen);
			Game.Choose(SScreenOptions.Inst.m_btResolution, "800x600");
			Assert.Equal((800, 600), (Screen.width, Screen.height));
			Assert.Equal("800x600", SScreenOptions.Inst.m_btResolution.m_text);
			Assert.Equal((800, 600), (options.ResX, options.ResY));

			// A second click toggles fullscreen back to its starting state before the old
			// resolution is chosen again.
			Game.Click(SScreenOptions.Inst.m_btFullscreen);
			Game.Choose(SScreenOptions.Inst.m_btResolution, res);
			Assert.Equal(res, Screen.width + "x" + Screen.height);
			Game.Press(KeyCode.Escape);
			Game.WaitFor(() => !SScreenOptions.Inst.IsActive(false));
			Game.AssertNoException();
		}
	}
}
