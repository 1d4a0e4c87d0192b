/*
 * Tests the generated world and its cell rules on the shared world. Each change goes through Keep,
 * which records the cell before SetContent runs, since Keep is evaluated as its argument. Dispose
 * empties each kept cell and writes the recorded value back in list order, so for a cell kept
 * twice the later, already changed record wins; pickups added after the constructor are dropped
 * from the end of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// The generated world and the cell rules the jobs rest on, on the shared world; changed cells are given back.
	/// </summary>
	[Collection("4 World")]
	public class WorldTests : IDisposable
	{
		static SWorld World => SSingleton<SWorld>.Inst;
		readonly List<(int2 p, CCell cell)> m_saved = new List<(int2, CCell)>();
		readonly int m_nbPickups;

		public WorldTests()
		{
			Game.Playing();
			m_nbPickups = G.m_pickups.Count;
		}

		public void Dispose()
		{
			foreach (var (p, cell) in m_saved)
			{
				World.SetContent(p, null);
				SWorld.Grid[p.x, p.y] = cell;
			}
			// Assumes new pickups are appended, so those past the count taken in the constructor
			// are the test's own.
			if (G.m_pickups.Count > m_nbPickups)
				G.m_pickups.RemoveRange(m_nbPickups, G.m_pickups.Count - m_nbPickups);
		}

		int2 Keep(int x, int y)
		{
			m_saved.Add((new int2(x, y), SWorld.Grid[x, y]));
			return new int2(x, y);
		}

		[Fact]
		public void NewWorldHasTerrainWaterAndPlants()
		{
			int minerals = 0, water = 0, plants = 0, grass = 0, lit = 0;
			foreach (CCell c in SWorld.Grid)
			{
				CItemCell item = c.GetContent();
				minerals += item is CItem_Mineral ? 1 : 0;
				plants += item is CItem_Plant ? 1 : 0;
				// Only open, non-lava cells more than half full count as water.
				water += c.IsPassable() && !c.IsLava() && c.m_water > 0.5f ? 1 : 0;
				grass += c.HasGrass() ? 1 : 0;
				lit += c.m_light > 0 ? 1 : 0;
			}
			int n = G.m_gs.x * G.m_gs.y;
			// With n cells, minerals must be between a quarter and nine tenths of the grid, and
			// lit cells above a tenth.
			Assert.True(minerals > n / 4 && minerals < n * 9 / 10, "minerals " + minerals);
			Assert.True(water > 1000, "water " + water);
			Assert.True(plants > 100, "plants " + plants);
			Assert.True(grass > 100, "grass " + grass);
			Assert.True(lit > n / 10, "lit " + lit);
		}

		[Fact]
		public void OverloadedWallBreaksOneStepAtATime()
		{
			int2 p = ItemTests.FindSky(16, 3);
			int y = p.y, x0 = p.x - 7;
			World.SetContent(Keep(x0, y), GItems.rock);
			// A beam of wood walls held at one end: each holds up to its resistance in weight.
			int n = (int)GItems.wallWood.m_forceResist - 2;
			for (int x = x0 + 1; x <= x0 + n; x++)
				World.SetContent(Keep(x, y), GItems.wallWood);
			Game.Step(5);
			Assert.All(Enumerable.Range(x0 + 1, n), x => Assert.Same(GItems.wallWood, SWorld.Grid[x, y].GetContent()));

			// Four more walls make n + 4 and overload the beam: the wall next to the rock breaks
			// first, and n + 3 remain.
			for (int x = x0 + n + 1; x <= x0 + n + 4; x++)
				World.SetContent(Keep(x, y), GItems.wallWood);
			Game.Step();
			Assert.Null(SWorld.Grid[x0 + 1, y].GetContent());
			Assert.Equal(n + 3, Enumerable.Range(x0 + 2, n + 3).Count(x => SWorld.Grid[x, y].GetContent() != null));
			// Held by nothing, the rest falls one wall per step.
			Game.Step(n + 3);
			Assert.All(Enumerable.Range(x0 + 1, n + 4), x => Assert.Null(SWorld.Grid[x, y].GetContent()));
			// Entries are cell indices x * height + y, so i / height gives x and i % height gives
			// y.
			Assert.DoesNotContain(SWorld.CellsWithForce.GetArray().Take(SWorld.CellsWithForce.Count), i => i / G.m_gs.y >= x0 && i / G.m_gs.y <= x0 + n + 4 && i % G.m_gs.y == y);
			Game.AssertNoException();
		}

		[Fact]
		public void ForceListHoldsEachWallOnceAfterLoad()
		{
			int2 p = ItemTests.FindSky(3, 3);
			World.SetContent(Keep(p.x, p.y - 1), GItems.rock);
			World.SetContent(Keep(p.x, p.y), GItems.wallConcrete);
			World.SetContent(Keep(p.x, p.y + 1), GItems.wallConcrete);
			World.SetContent(p, GItems.wallConcrete);
			// Saved with three walls stacked on the rock; the top one is removed after saving and
			// must come back with the load.
			SSingleton<SGame>.Inst.SaveGame("WorldTests");
			World.SetContent(new int2(p.x, p.y + 1), null);
			SSingleton<SGame>.Inst.LoadGame("WorldTests");
			// Loading leaves the playing state until the loading screen is done.
			Assert.False(SGame.Playing);
			Game.WaitFor(() => SGame.Playing && !SScreenLoading.Inst.IsActive(false), 120);
			System.IO.File.Delete(Game.SavePath("WorldTests"));

			int[] list = SWorld.CellsWithForce.GetArray().Take(SWorld.CellsWithForce.Count).ToArray();
			// No index appears twice in the force list.
			Assert.Equal(list.Length, list.Distinct().Count());
			int walls = 0;
			for (int x = 0; x < G.m_gs.x; x++)
				for (int y = 0; y < G.m_gs.y; y++)
					if (SWorld.Grid[x, y].GetContent() is CItem_Wall w && w.IsReceivingForces())
					{
						walls++;
						Assert.Contains(x * G.m_gs.y + y, list);
					}
			// Each wall receiving forces is in the list, and the counts match, so the list holds
			// exactly those walls.
			Assert.Equal(walls, list.Length);
			Assert.Contains(p.x * G.m_gs.y + p.y + 1, list);
			Game.AssertNoException();
		}
	}
}
