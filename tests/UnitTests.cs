using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// A closed rock box in the sky above the player's spawn (34 x 10 open cells, a 9-row floor, so
	/// every monster spawn spot is inside it), with an optional pool dug in the floor. The player is
	/// moved in; Dispose puts back the cells, the player, the clock and removes monsters and bullets.
	/// </summary>
	public sealed class Arena : IDisposable
	{
		public readonly int X0, Y0;		// centre of the floor; Y0 is the first open row
		readonly int2 m_min, m_max;
		readonly CCell[,] m_saved;
		readonly Vector2 m_playerPos;
		readonly float m_clock;

		public Arena(bool pool = false)
		{
			Game.PastIntro();
			Game.WaitFor(() => G.m_simuTime > SGame.GameStartTime + 2);
			Game.Layout();
			m_playerPos = G.m_player.Pos;
			m_clock = GVars.m_clock;
			X0 = G.m_player.PosCell.x;
			Y0 = 820;
			m_min = new int2(X0 - 17, Y0 - 9);
			m_max = new int2(X0 + 17, Y0 + 10);
			m_saved = new CCell[m_max.x - m_min.x + 1, m_max.y - m_min.y + 1];
			for (int x = m_min.x; x <= m_max.x; x++)
				for (int y = m_min.y; y <= m_max.y; y++)
				{
					m_saved[x - m_min.x, y - m_min.y] = SWorld.Grid[x, y];
					bool wall = x == m_min.x || x == m_max.x || y < Y0 || y == m_max.y;
					SWorld.Inst.SetContent(x, y, null);
					SWorld.Grid[x, y] = default(CCell);
					if (wall && !(pool && x >= X0 + 8 && x <= X0 + 13 && y >= Y0 - 4))
						SWorld.Inst.SetContent(x, y, GItems.rock);
					else if (y < Y0)
						SWorld.Grid[x, y].m_water = 1;
				}
			ClearMonsters();
			Put(new Vector2(X0 + 0.5f, Y0));
		}

		public static CUnitPlayer Player { get { return G.m_player; } }

		public static void Put(Vector2 pos)
		{
			G.m_player.Pos = pos;
			G.m_player.Push(-G.m_player.GetSpeed());
			G.m_player.m_hp = G.m_player.GetHpMax();
			Game.Step(20);
		}

		public static void ClearMonsters()
		{
			G.m_units.RemoveAll(u => u is CUnitMonster && !(u is CUnitBoss));
			SSingleton<SBullets>.Inst.CleanAll();
		}

		/// <summary>A monster standing at pos (feet), not aggressive yet.</summary>
		public static CUnitMonster Spawn(CUDesc desc, Vector2 pos)
		{
			return (CUnitMonster)SSingleton<SUnits>.Inst.SpawnUnit(desc, pos);
		}

		/// <summary>Steps until the condition holds, failing after that many frames.</summary>
		public static void StepUntil(Func<bool> cond, int frames)
		{
			for (int i = 0; !cond(); i++)
			{
				Assert.True(i < frames, "condition not reached");
				Game.Step();
			}
		}

		public void Dispose()
		{
			for (int i = 0; i < 10; i++)
				Input.SetKey(KeyCode.Alpha0 + i, false);
			Input.SetKey(KeyCode.W, false);
			Input.SetKey(KeyCode.S, false);
			Input.SetKey(KeyCode.D, false);
			Input.SetMouseButton(0, false);
			GVars.m_clock = m_clock;
			ClearMonsters();
			G.m_pickups.RemoveAll(k => k.m_pos.x >= m_min.x && k.m_pos.x <= m_max.x + 1 && k.m_pos.y >= m_min.y && k.m_pos.y <= m_max.y + 1);
			for (int x = m_min.x; x <= m_max.x; x++)
				for (int y = m_min.y; y <= m_max.y; y++)
				{
					CCell c = m_saved[x - m_min.x, y - m_min.y];
					SWorld.Inst.SetContent(x, y, c.GetContent());
					SWorld.Grid[x, y] = c;
				}
			G.m_player.Pos = m_playerPos;
			G.m_player.Push(-G.m_player.GetSpeed());
			G.m_player.m_hp = G.m_player.GetHpMax();
			Game.Step(5);
			Game.AssertNoException();
		}
	}

	[Collection("5 Units")]
	public class UnitTests
	{
		[Fact]
		public void PlayerWalksJumpsSwimsAndFliesWithTheJetpack()
		{
			using (Arena a = new Arena(pool: true))
			{
				CUnitPlayer p = Arena.Player;
				Arena.Put(new Vector2(a.X0 - 10.5f, a.Y0));
				Input.SetKey(KeyCode.D, true);
				Game.Step(30);
				Input.SetKey(KeyCode.D, false);
				Assert.True(p.Pos.x > a.X0 - 9 && p.IsOnGround(), "walks right");

				float top = 0;
				Input.SetKey(KeyCode.W, true);
				for (int i = 0; i < 60; i++, Game.Step())
					top = Mathf.Max(top, p.Pos.y);
				Input.SetKey(KeyCode.W, false);
				Arena.StepUntil(() => p.IsOnGround(), 120);
				Assert.InRange(top - a.Y0, 1.5f, 7);

				// Swims: dives with down, floats up and jumps out of the water with up
				Arena.Put(new Vector2(a.X0 + 10.5f, a.Y0 - 2));
				Assert.True(p.IsInWater());
				Input.SetKey(KeyCode.S, true);
				Game.Step(30);
				Input.SetKey(KeyCode.S, false);
				Assert.True(p.Pos.y < a.Y0 - 3, "dives");
				Input.SetKey(KeyCode.W, true);
				Arena.StepUntil(() => p.Pos.y > a.Y0 + 0.5f, 300);
				Input.SetKey(KeyCode.W, false);

				// The jetpack in the bar lifts the player higher than a jump, on its energy
				SSingleton<SItems>.Inst.AddToInventory(GItems.jetpack);
				Arena.Put(new Vector2(a.X0 - 5.5f, a.Y0));
				Input.SetKey(KeyCode.W, true);
				Arena.StepUntil(() => p.Pos.y > a.Y0 + 7.5f, 120);
				Assert.True(p.IsJetpackOn() && p.GetJetpackEnergy() < 1);
				Input.SetKey(KeyCode.W, false);
				SSingleton<SItems>.Inst.RemoveFromInventory(GItems.jetpack, 1, true);
				Arena.StepUntil(() => p.IsOnGround(), 200);
				p.SetJetpack(1);
			}
		}

		[Fact]
		public void AtNightAMonsterSpawnsFindsItsPathAndHurtsThePlayer()
		{
			using (Arena a = new Arena())
			{
				CUnitPlayer p = Arena.Player;
				float hp = p.GetHp();
				GVars.m_clock = 0;
				CUnitMonster m = null;
				Arena.StepUntil(() => (m = G.m_units.OfType<CUnitMonster>().FirstOrDefault(u => u.m_isNightSpawn)) != null, 1200);
				float dist = (m.PosCenter - p.PosCenter).magnitude;
				Assert.True(m.IsAggressive() && dist > 3);
				Arena.StepUntil(() => p.GetHp() < hp, 1800);
				Assert.True(m.IsLastPathfindSuccessful());
			}
		}

		[Fact]
		public void ATurretTurnsToAndHitsAMonsterOnItsLowerLeftWhicheverWayThePlayerFaces()
		{
			using (Arena a = new Arena())
			{
				// Placed from the bar with the left button, as the player does: first right of the
				// player, then left of him at the far end, so that he faces left and the cell is
				// reversed.
				SSingleton<SItems>.Inst.AddToInventory(GItems.turret360, 2);
				Game.Select(GItems.turret360);
				foreach (int x in new[] { a.X0 + 2, a.X0 - 11 })
				{
					Arena.ClearMonsters();
					if (x < a.X0)
						Arena.Put(new Vector2(a.X0 - 8.5f, a.Y0));
					int2 cell = new int2(x, a.Y0);
					Game.Hold(0, 2, Jobs.Center(cell));
					Assert.Equal(GItems.turret360, SWorld.Grid[cell.x, cell.y].GetContent());
					Assert.Equal(x < a.X0, SWorld.Grid[cell.x, cell.y].HasFlag(CCell.Flag_IsXReversed));
					Game.Step(15);
					CUnitDefense turret = G.m_units.OfType<CUnitDefense>().Single(d => d.PosCell == cell);

					// The hound stands on the floor, its centre near the barrel's height, a little above or
					// below it as it jumps.
					CUnitMonster m = Arena.Spawn(GUnits.hound1, new Vector2(x - 4.5f, a.Y0));
					float hp = m.GetHp();
					Arena.StepUntil(() => m.GetHp() < hp, 120);
					Assert.True(m.PosCenter.x < x);
					Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(0, turret.GetAngleRad() * Mathf.Rad2Deg)), 160, 180);
				}
				SSingleton<SItems>.Inst.RemoveFromInventory(GItems.turret360, 0, true);
			}
		}

		[Fact]
		public void AFlashlightInTheBarLightsTheDarkRoomAroundThePlayer()
		{
			using (Arena a = new Arena())
			{
				// A closed room at night: with backwalls, no cell inside sees the sky.
				for (int x = a.X0 - 16; x <= a.X0 + 16; x++)
					for (int y = a.Y0; y < a.Y0 + 10; y++)
						SWorld.Inst.SetContent(x, y, GItems.backwall, true);
				GVars.m_clock = 0;
				int2 p = Arena.Player.PosCell;
				Game.Step(30);
				Assert.Equal((0, 0), (SWorld.Grid[p.x, p.y].m_light, SWorld.Grid[p.x, p.y + 2].m_light));

				SSingleton<SItems>.Inst.AddToInventory(GItems.flashLight);
				Game.Select(GItems.flashLight);
				Game.Step();
				Assert.True(SWorld.Grid[p.x, p.y].m_light > SWorld.Grid[p.x, p.y + 2].m_light && SWorld.Grid[p.x, p.y + 2].m_light > 100);
				SSingleton<SItems>.Inst.RemoveFromInventory(GItems.flashLight, 1, true);
			}
		}

		[Fact]
		public void ABossStaysHomeAndTurnsAggressiveWhenThePlayerComesNear()
		{
			using (Arena a = new Arena())
			{
				CUnitBoss boss = G.m_units.OfType<CUnitBoss>().First(b => b.UDesc == GUnits.bossCrab);
				Rect home = GUnits.bossCrab.m_zoneHome, detect = GUnits.bossCrab.m_zoneDetect;
				Game.Step(30);
				Assert.True(home.Contains(boss.Pos) && !boss.IsAggressive() && !boss.CanMove());

				// The player on free ground in the detect zone, out of the boss' reach
				Vector2 spot = Enumerable.Range((int)detect.xMin, (int)detect.width).SelectMany(x =>
					Enumerable.Range((int)detect.yMin, (int)detect.height).Select(y => new Vector2(x + 0.5f, y)))
					.Where(v => SWorld.Grid[(int)v.x, (int)v.y].IsPassable() && SWorld.Grid[(int)v.x, (int)v.y + 1].IsPassable()
						&& !SWorld.Grid[(int)v.x, (int)v.y - 1].IsPassable() && (v - boss.Pos).magnitude > 8)
					.OrderBy(v => (v - boss.Pos).magnitude).First();
				Arena.Put(spot);
				Assert.True(boss.IsAggressive() && boss.CanMove());
				Arena.Put(new Vector2(a.X0 + 0.5f, a.Y0));
				Assert.False(boss.IsAggressive());
			}
		}

		[Fact]
		public void AMonsterDeathDropsItsLoot()
		{
			using (Arena a = new Arena())
			{
				for (int i = 0; i < 20 && !G.m_pickups.Any(k => k.m_pos.y > a.Y0 - 1 && k.m_pos.y < a.Y0 + 10); i++)
				{
					CUnitMonster m = Arena.Spawn(GUnits.hound1, new Vector2(a.X0 + 6.5f, a.Y0));
					Game.Step();
					m.Damage(m.GetHp());
				}
				CPickup loot = G.m_pickups.Last();
				Assert.Contains(loot.m_item, new CItem[] { GItems.dogHorn, GItems.bloodyFlesh1 });
				Assert.Contains(GUnits.hound1, G.m_unitsAlreadyKilled);
				Input.SetKey(KeyCode.D, true);
				Arena.StepUntil(() => !G.m_pickups.Contains(loot), 600);
				Input.SetKey(KeyCode.D, false);
				int nb = SSingleton<SItems>.Inst.GetNbItemInInventory(loot.m_item);
				Assert.True(nb > 0);
				SSingleton<SItems>.Inst.RemoveFromInventory(loot.m_item, nb, true);
			}
		}
	}
}
