using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>Devices, day and night, rain, lava, ship hints, the rocket, death and stats in a running game.</summary>
	[Collection("7 Events")]
	public class EventTests
	{
		/// <summary>A running game past its intro, with a live player.</summary>
		static void Ready()
		{
			Game.Start();
			if (SGame.Playing && !G.m_player.IsAlive())
				Game.ToHome();
			Game.PastIntro();
		}

		static CStack InBar(CItem item, int nb, int slot)
		{
			CStack stack = SItems.Inst.AddToInventory(item, nb, false, false);
			SItems.Inst.SetItemToBar(stack, slot);
			return stack;
		}

		/// <summary>Selects the bar slot by its key and clicks in the world beside the player.</summary>
		static void Use(int slot)
		{
			Game.Press(slot == 9 ? KeyCode.Alpha0 : KeyCode.Alpha1 + slot);
			Game.Hold(0, 1, G.m_player.PosCenter + new Vector2(-4, 4));
		}

		/// <summary>Whether the last frame drew a mesh of that list matching the condition.</summary>
		static bool Drawn<T>(string list, Func<T, bool> match) where T : CMeshBase, new()
		{
			return CMesh<T>.m_dicoMeshLists.TryGetValue(list, out CMeshesList<T> l) && l.m_meshes.Any(m => m.m_lastFrameDisplayed == Time.frameCount && match(m));
		}

		static bool Text(string list, Func<string, bool> match) => Drawn<CMeshText>(list, m => match(m.m_textMesh.text.Replace("\n", " ")));
		static bool Sprite(string list, string name) => Drawn<CMeshSprite>(list, m => m.m_spriteRenderer.sprite != null && m.m_spriteRenderer.sprite.name == name);

		/// <summary>Whether the last frame drew the text of one of these keys on the screen (line breaks aside).</summary>
		static bool Shows(SScreen screen, params string[] keys)
		{
			string[] texts = keys.Select(k => string.Concat(SLoc.GetText(k).Where(ch => !char.IsWhiteSpace(ch)))).ToArray();
			return Text(screen.GetName(), t => texts.Contains(string.Concat(t.Where(ch => !char.IsWhiteSpace(ch)))));
		}

		static string Music => Game.Music.clip?.name;

		static int Progress() { SteamUserStats.GetStat("progress", out int v); return v; }

		/// <summary>Empties the cells of a rectangle of the world.</summary>
		static void Clear(int x0, int y0, int x1, int y1)
		{
			for (int x = x0; x <= x1; x++)
				for (int y = y0; y <= y1; y++)
				{
					SWorld.Inst.SetContent(x, y, null);
					SWorld.Grid[x, y].m_water = 0;
				}
		}

		/// <summary>Moves the sim clock forward as SMain's step does, without waiting.</summary>
		static void Skip(double seconds) => GVars.m_simuTimeD += seconds;

		/// <summary>The player's inventory, bar, hp and place, put back by Dispose.</summary>
		sealed class Saved : KeptInventory
		{
			readonly float m_hp = G.m_player.GetHp();
			public readonly Vector2 m_pos = G.m_player.Pos;

			public override void Dispose()
			{
				foreach (CStack s in G.m_inventoryItems)
					if (s.m_item is CItem_Device d)
						d.m_activeStartTime = d.m_lastUseTime = float.MinValue;
				base.Dispose();
				if (G.m_player.IsAlive())
				{
					G.m_player.m_hp = m_hp;
					G.m_player.Pos = m_pos;
				}
				Game.Step(2);
			}
		}

		[Fact]
		public void PotionsHealOrGiveTheirTimedEffectWithCooldown()
		{
			Ready();
			CUnitPlayer p = G.m_player;
			using Saved saved = new Saved();
			float armor = p.GetArmor();

			CStack potion = InBar(GItems.potionHp, 2, 0);
			p.m_hp = 50;
			Game.Press(KeyCode.Q);
			Assert.Equal(50 + (int)(0.3f * p.GetHpMax()), p.GetHp(), 0);
			Assert.Equal(1, potion.m_nb);
			Game.Press(KeyCode.Q);
			Assert.Equal(1, potion.m_nb);

			CItem_Device[] timed = { GItems.potionSpeed, GItems.potionArmor, GItems.potionCritics, GItems.potionHpRegen };
			for (int i = 0; i < timed.Length; i++)
			{
				CStack s = InBar(timed[i], 2, 1 + i);
				Use(1 + i);
				Assert.True(timed[i].IsDurationItemActive(), timed[i].m_groupId);
				Use(1 + i);
				Assert.Equal(1, s.m_nb);
			}
			Assert.Equal(armor + GItems.potionArmor.m_customValue, p.GetArmor());
			Assert.Equal(0.35f, p.GetCriticsRate(), 3);
			p.m_hp = 50;
			Game.Step(70);
			Assert.True(p.GetHp() >= 50 + Mathf.RoundToInt(p.GetHpMax() / GItems.potionHpRegen.m_duration), "regen " + p.GetHp());
			Input.SetKey(KeyCode.D, true);
			Game.Step(40);
			Input.SetKey(KeyCode.D, false);
			Assert.True(p.GetSpeed().x > GUnits.player.m_speedMax, "speed " + p.GetSpeed().x);

			Game.AssertNoException();
		}

		[Fact]
		public void ArmorAndShieldActWhileInTheBar()
		{
			Ready();
			CUnitPlayer p = G.m_player;
			using Saved saved = new Saved();
			float armor = p.GetArmor();

			InBar(GItems.armorMk2, 1, 0);
			Assert.Equal(armor + 4, p.GetArmor());

			InBar(GItems.defenseShield, 1, 2);
			GItems.defenseShield.m_shieldValue = 0;
			Game.Step(30);
			Assert.Equal(0.5f * 0.5f * 30, GItems.defenseShield.m_shieldValue, 0);
			CUnit monster = SUnits.Inst.SpawnUnit(GUnits.firefly1, p.PosCenter + new Vector2(3, 0));
			float before = p.GetHp(), t0 = G.m_simuTime;
			SBullets.Inst.FireBullet(new CAttackDesc(4, 5, 1, 1, 0, 0, GBullets.firefly1, null), monster, p.PosCenter + Vector2.right, p.PosCenter);
			Game.Step(10);
			Assert.Equal(before, p.GetHp(), 0);
			Assert.True(GItems.defenseShield.m_shieldLastHitTime > t0);
			G.m_units.Remove(monster);
			Game.AssertNoException();
		}

		[Fact]
		public void DetectorsGlassesAndInvisibilityDoWhatTheyDraw()
		{
			Ready();
			CUnitPlayer p = G.m_player;
			using Saved saved = new Saved();
			int2 c = p.PosCell;

			// Metal detector: a wave from the player and a ping on the iron 3 cells away. The HUD
			// skips the first stack of the inventory, which the miniaturizor holds.
			SItems.Inst.AddToInventory(GItems.miniaturizorMK1, 1, false, false);
			SWorld.Inst.SetContent(c.x + 3, c.y - 1, GItems.iron);
			InBar(GItems.metalDetector, 1, 0);
			Use(0);
			Game.Step(4);
			Assert.True(CMesh<CMeshSprite>.m_dicoMeshLists[SScreenHud.Inst.GetName()].m_meshes.Count(m => m.m_lastFrameDisplayed == Time.frameCount && m.m_spriteRenderer.sprite.name == "radar") >= 2);

			// Water detector: the fill of the cell under the mouse.
			InBar(GItems.waterDetector, 1, 1);
			SWorld.Grid[c.x - 2, c.y].m_water = 0.5f;
			Game.MouseAtWorld(new Vector2(c.x - 1.5f, c.y + 0.5f));
			Game.Step();
			Assert.True(Text("World", t => t.EndsWith("%") || t.StartsWith("Pressure=")));

			// Force-view glasses: two stacked walls carry a force drawn as an arrow.
			InBar(GItems.effeilGlasses, 1, 2);
			Clear(c.x + 2, c.y, c.x + 2, c.y + 1);
			SWorld.Inst.SetContent(c.x + 2, c.y, GItems.wallWood);
			SWorld.Inst.SetContent(c.x + 2, c.y + 1, GItems.wallWood);
			Game.Step(3);
			Assert.True(Sprite("World", "forces_arrow_head"));

			// Invisibility: hidden until the player makes a sound; the player's body blinks.
			InBar(GItems.invisibilityDevice, 1, 3);
			Use(3);
			Assert.True(p.IsInvisible());
			int shown = 0;
			for (int i = 0; i < 24; i++, Game.Step())
				shown += Drawn<CMeshSprite>("Units", m => ((Vector2)m.m_go.transform.position - p.Pos - Vector2.up * 0.5f).sqrMagnitude < 0.001f) ? 1 : 0;
			Assert.InRange(shown, 1, 23);
			p.MakeSound();
			Game.Step(2);
			Assert.False(p.IsInvisible());
			Use(3);
			Assert.False(p.IsInvisible());

			Clear(c.x + 2, c.y, c.x + 3, c.y + 1);
			Game.AssertNoException();
		}

		[Fact]
		public void ClockSunNightsMonstersAndMusicFollowDayAndNight()
		{
			Ready();
			using Saved saved = new Saved();
			float clock = GVars.m_clock;
			int nights = GVars.m_nbNightsSurvived, difficulty = GVars.m_difficulty;

			GVars.m_clock = 0.5f;
			Game.Step(60);
			Assert.Equal(0.5f + 1f / SGame.DayDuration, GVars.m_clock, 4);
			Assert.Equal(G.m_sunLightDay, G.m_sunLight);
			Game.WaitFor(() => Music == "Normal");
			// By day a boss that sees the player brings the combat music.
			G.m_player.Pos = (G.m_units.OfType<CUnitBoss>().First().UDesc as CUDescBoss).m_zoneDetect.center;
			Game.WaitFor(() => Music == "Combat");
			G.m_player.Pos = saved.m_pos;
			Game.WaitFor(() => Music == "Normal");

			// Night: dark, monsters come for the night (the most in Brutal) and the music turns to combat.
			GVars.m_clock = 0.96f;
			GVars.m_difficulty = (int)GPlayerParam.Difficulty.Brutal;
			Game.Step();
			Assert.Equal(G.m_sunLightNight, G.m_sunLight, 3);
			Game.WaitFor(() => Music == "Combat" && G.m_units.Any(u => u is CUnitMonster m && m.m_isNightSpawn));
			Arena.ClearMonsters();
			GVars.m_difficulty = (int)GPlayerParam.Difficulty.Peaceful;
			Game.WaitFor(() => Music == "Normal");
			Assert.DoesNotContain(G.m_units, u => u is CUnitMonster m && m.m_isNightSpawn);

			// Dawn: one more night survived, and the game saves.
			File.Delete(Game.SavePath("Auto-save"));
			GVars.m_difficulty = difficulty;
			GVars.m_clock = SGame.NightDuration / 2 - 0.3f / SGame.DayDuration;
			Game.WaitFor(() => !SGame.IsNight());
			Assert.Equal(nights + 1, GVars.m_nbNightsSurvived);
			Assert.True(Shows(SScreenMessages.Inst, "MESSAGE_SAVING"));
			Game.WaitFor(() => File.Exists(Game.SavePath("Auto-save")));

			// Half-way up the dawn ramp and down the dusk one.
			foreach (float time in new[] { SGame.NightDuration * 0.75f, 0.8875f })
			{
				GVars.m_clock = time;
				Game.Step();
				Assert.Equal(0.55f, G.m_sunLight, 2);
			}

			Arena.ClearMonsters();
			GVars.m_clock = clock;
			GVars.m_nbNightsSurvived = nights;
			Game.AssertNoException();
		}

		[Fact]
		public void RainFallsUnderTheCloudAndTheSkyTurnsRainy()
		{
			Ready();
			// The cloud (8.12 cells a second, 200 s a turn) is brought 60 cells short of the player.
			float x = G.m_player.Pos.x, t = (x - 60 + 100) / 8.12f;
			while (t < G.m_simuTime)
				t += 200;
			GVars.m_simuTimeD = t;
			Game.Step();
			Assert.InRange(SGame.GetCloudCenter(), x - 61, x - 59);
			Game.WaitFor(() => SGame.RainRate > 0, 60);
			Assert.True(SParticles.Inst.GetNbRainParts() > 1000);
			Assert.Contains(Enumerable.Range((int)G.m_player.Pos.y, 100), y => SWorld.Grid[(int)x, y].m_water > 0);
			Game.Step();
			Assert.True(Sprite("World", "Surface_SkyRain"));
			Game.AssertNoException();
		}

		[Fact]
		public void LavaPressureFollowsTheClockAndAnExplosiveInTheVolcanoErupts()
		{
			Ready();
			using Saved saved = new Saved();
			CUnitPlayer p = G.m_player;
			float clock = GVars.m_clock;
			foreach ((float c, float pressure) in new[] { (0.3f, 2f), (0.55f, 18.5f), (0.75f, 35f), (0.95f, 18.5f) })
			{
				GVars.m_clock = c;
				Game.Step();
				Assert.Equal(pressure, SGame.LavaPressure, 1);
			}

			// A closed room in the volcano's control area, the explosive at its right end.
			GVars.m_clock = 0.75f;
			for (int x = 818; x <= 836; x++)
				for (int y = 148; y <= 153; y++)
					SWorld.Inst.SetContent(x, y, GItems.granit);
			Clear(819, 149, 835, 152);
			SWorld.Inst.SetContent(833, 149, GItems.explosive);
			p.Pos = new Vector2(831.5f, 149);
			Game.MouseAtWorld(p.PosCenter + Vector2.right * 3);
			Game.Step(2);
			Game.Press(KeyCode.E);
			p.Pos = new Vector2(820.5f, 149);
			Skip(4.8);
			Game.WaitFor(() => GVars.m_eruptionTime > 0);
			float start = GVars.m_eruptionStartPressure, shake = Game.Field<float>(SGame.Inst, "camShakeTime");
			Assert.Equal(35f, start, 1);
			Assert.True(shake > Time.time - 0.1f, "shake");
			Skip(60);
			Game.Step();
			Assert.Equal(Mathf.Lerp(start, 130, (G.m_simuTime - GVars.m_eruptionTime) / 120f), SGame.LavaPressure, 1);
			Skip(560);
			Game.Step();
			Assert.Equal(2f, SGame.LavaPressure);

			GVars.m_eruptionTime = GVars.m_eruptionStartPressure = 0;
			GVars.m_clock = clock;
			Game.AssertNoException();
		}

		[Fact]
		public void ShipHintsAdvanceWithTheirConditionsNearTheShipOrWithTheUseKey()
		{
			Ready();
			using Saved saved = new Saved();
			CUnitPlayer p = G.m_player;
			int step = GVars.m_shipAiStepId, nights = GVars.m_nbNightsSurvived, level = GVars.m_autoBuilderLevelBuilt;
			float clock = GVars.m_clock;
			GVars.m_shipAiStepId = 0;
			GVars.m_nbNightsSurvived = -1;
			GVars.m_autoBuilderLevelBuilt = 1;
			GVars.m_clock = 0.5f;
			p.Pos = new Vector2(GVars.m_shipPos.x - 0.5f, GVars.m_shipPos.y - 1);
			Game.MouseAtWorld(p.PosCenter + Vector2.right * 3);
			Game.Step(2);
			Assert.Equal(GVars.m_shipPos, SItems.Inst.GetCloseActivableItemPos());

			// Before the first night the use key repeats the first hint.
			Game.Press(KeyCode.E);
			Game.Step();
			Assert.Equal(0, GVars.m_shipAiStepId);
			Assert.True(Shows(SScreenHudWorld.Inst, "AI_0_1", "AI_0_2"));
			GVars.m_nbNightsSurvived = 0;
			Game.Press(KeyCode.E);
			Game.Step();
			Assert.Equal(1000, GVars.m_shipAiStepId);
			Assert.True(Shows(SScreenHudWorld.Inst, "AI_1000_1", "AI_1000_2"));
			Game.Press(KeyCode.E);
			Assert.Equal(1000, GVars.m_shipAiStepId);

			// Near the ship by day the next hint comes by itself once its condition holds.
			GVars.m_autoBuilderLevelBuilt = 2;
			Skip(20);
			Game.Step(2);
			Assert.Equal(2000, GVars.m_shipAiStepId);
			Assert.True(Shows(SScreenHudWorld.Inst, "AI_2000_1", "AI_2000_2"));
			// Not at night, unless asked with the use key.
			GVars.m_autoBuilderLevelBuilt = 4;
			GVars.m_clock = 0.96f;
			Skip(20);
			Game.Step(2);
			Assert.Equal(2000, GVars.m_shipAiStepId);
			Game.Press(KeyCode.E);
			Assert.Equal(3000, GVars.m_shipAiStepId);
			Game.Press(KeyCode.E);
			Assert.Equal(4000, GVars.m_shipAiStepId);

			GVars.m_shipAiStepId = step;
			GVars.m_nbNightsSurvived = nights;
			GVars.m_autoBuilderLevelBuilt = level;
			GVars.m_clock = clock;
			Game.AssertNoException();
		}

		[Fact]
		public void ProgressFollowsTheAutobuildersAndPlayTimeIsSetEachSecond()
		{
			Ready();
			using Saved saved = new Saved();
			int level = GVars.m_autoBuilderLevelBuilt;
			foreach ((CItem builder, int tier) in new[] { (GItems.autoBuilderMK2, 2), (GItems.autoBuilderMK3, 3) })
			{
				SItems.Inst.CreatePickup(builder, 1, G.m_player.PosCenter, false);
				Game.WaitFor(() => SItems.Inst.GetNbItemInInventory(builder) > 0);
				Assert.Equal(tier, GVars.m_autoBuilderLevelBuilt);
				Assert.Equal(tier, Progress());
			}

			// The play time is set each real second.
			SteamUserStats.GetStat("time_played_hours", out float before);
			Game.StepFor(1.2f);
			SteamUserStats.GetStat("time_played_hours", out float played);
			Assert.True(played > before);

			GVars.m_autoBuilderLevelBuilt = level;
			Game.AssertNoException();
		}

		/// <summary>A rocket beside the player: the top in the player's row, five tanks and the engine below, the sky above cleared.</summary>
		static int2 BuildRocket()
		{
			int2 top = G.m_player.PosCell + new int2(1, 0);
			Clear(top.x, top.y, top.x, G.m_gs.y - 2);
			SWorld.Inst.SetContent(top, GItems.rocketTop);
			for (int i = 1; i < 6; i++)
				SWorld.Inst.SetContent(top - int2.up * i, GItems.rocketTank);
			SWorld.Inst.SetContent(top - int2.up * 6, GItems.rocketEngine);
			Game.MouseAtWorld(G.m_player.PosCenter + Vector2.right * 3);
			Game.Step(2);
			return top;
		}

		[Fact]
		public void RocketUnderABlockCrashesAndHurtsThePlayer()
		{
			Ready();
			CUnitPlayer p = G.m_player;
			int2 top = BuildRocket();
			SWorld.Inst.SetContent(top + int2.up * 3, GItems.dirt);
			Game.Press(KeyCode.E);
			Assert.True(SGame.Cinematic);
			Skip(3);
			Game.WaitFor(() => !SGame.Cinematic);
			// 300 damage: more than the most hp a player has.
			Assert.False(p.IsAlive());
			Assert.True(SGame.Playing);
			Assert.True(p.Pos.y < top.y + 3);
			Game.AssertNoException();
			Game.ToHome();
		}

		[Fact]
		public void RocketUnderAClearSkyEndsTheGameOnTheCredits()
		{
			Ready();
			BuildRocket();
			Game.Press(KeyCode.E);
			Assert.True(SGame.Cinematic);
			// Half a frame off the marks, so that no frame lands on one exactly.
			Skip(19.9 - SGame.GetCinematicEndTime() - 0.5 / 60);
			Game.Step(12);
			Assert.True(Shows(SScreenMessages.Inst, "MESSAGE_FINAL"));
			Skip(SGame.CinematicEndDuration - 0.2 - SGame.GetCinematicEndTime() - 0.5 / 60);
			Game.WaitFor(() => !SGame.Playing);
			Assert.Equal(5, Progress());
			Assert.True(SScreenHome.Inst.IsActive(false) && SScreenCredits.Inst.IsActive(false));
			SScreenCredits.Inst.Deactivate(true);
			Game.AssertNoException();
		}

		[Fact]
		public void DeathShowsGameOverThenQuitsToHome()
		{
			Ready();
			G.m_player.Damage(G.m_player.GetHp());
			Assert.False(G.m_player.IsAlive());
			Game.Step(2);
			Assert.True(Shows(SScreenMessages.Inst, "MESSAGE_GAME_OVER"));
			Game.StepFor(1.2f);
			Skip(G.m_player.GetDeathTime() + 9.8 - G.m_simuTime);
			Game.Step(2);
			Assert.True(SGame.Playing);
			Skip(0.3);
			Game.WaitFor(() => !SGame.Playing && SScreenHome.Inst.IsActive(true));
			Game.AssertNoException();
		}
	}
}
