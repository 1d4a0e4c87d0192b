/*
 * Drives the native world simulation without the game loop: each test builds its own CCell grid,
 * resets the native state to that size, places items and water, then calls the imported water,
 * lighting, electricity or forces entry point and reads the cells back. Each call gets the grid
 * and the item table by reference to their first element, so the native side sees them as
 * contiguous arrays indexed by the cell index x * height + y. Dispose restores the native state
 * for the game's grid and clears the shared grid's forces.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// The native simulation through SWorldDll's imported functions, on a small grid built here.
	/// The native state is per grid size: it is reset for the small grid and given back the game's size.
	/// </summary>
	[Collection("4 World")]
	public class PluginTests : IDisposable
	{
		delegate void ResetFn(int2 gs);
		delegate int LightFn(ref CCell g, ref CItem_PluginData it, Vector2 min, Vector2 max, float sun);
		delegate int WaterFn(ref CCell g, ref CItem_PluginData it, double t, double dt, int isRaining, int yRain, float cloudCenter, int cloudRadius, float lavaPressure, ref int events);
		delegate int ForcesFn(ref CCell g, ref CItem_PluginData it, ref int cells, int nbCells);
		delegate int ElecFn(ref CCell g, ref CItem_PluginData it, double t, double dt);

		/// <summary>
		/// Binds T to the non-public static method of that name on SWorldDll; an unknown name gives
		/// a null method and CreateDelegate throws.
		/// </summary>
		static T Fn<T>(string name) where T : Delegate
		{
			return (T)Delegate.CreateDelegate(typeof(T), typeof(SWorldDll).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static));
		}

		/// <summary>
		/// Replaced by NewGrid; stays null until a test calls it, so every helper below needs
		/// NewGrid first.
		/// </summary>
		CCell[,] m_g;
		/// <summary>
		/// The game's item table, not a copy made here.
		/// </summary>
		readonly CItem_PluginData[] m_items;
		/// <summary>
		/// Written by the water call; LavaMeetingWaterRaisesKind0 reads entries as kind * 10000000
		/// + cell index.
		/// </summary>
		readonly int[] m_events = new int[21];

		public PluginTests()
		{
			Game.Start();
			m_items = SItems.ItemsPluginData;
		}

		public void Dispose()
		{
			// Back to the game's size; forces of the shared grid are solved afresh from zero.
			Fn<ResetFn>("DllResetSimu")(G.m_gs);
			// Grid is null when no world has been generated yet.
			if (SWorld.Grid != null)
				for (int x = 0; x < SWorld.Grid.GetLength(0); x++)
					for (int y = 0; y < SWorld.Grid.GetLength(1); y++)
						SWorld.Grid[x, y].m_forceX = SWorld.Grid[x, y].m_forceY = 0;
		}

		void NewGrid(int w, int h)
		{
			// Fresh default cells: empty, dry and unlit.
			m_g = new CCell[w, h];
			// Must follow each new grid, since the native state is kept per grid size.
			Fn<ResetFn>("DllResetSimu")(new int2(w, h));
		}

		void Set(int x, int y, CItemCell item)
		{
			m_g[x, y].m_contentId = item.m_id;
			m_g[x, y].m_contentHP = item.m_hpMax;
		}

		void Fill(int x0, int y0, int x1, int y1, CItemCell item)
		{
			for (int x = x0; x <= x1; x++)
				for (int y = y0; y <= y1; y++)
					Set(x, y, item);
		}

		/// <summary>
		/// Runs frames of 1/60 s with simulated time i/60, so 1200 steps are 20 s; only the last
		/// call's count is returned.
		/// </summary>
		int Water(int steps, int isRaining = 0, int yRain = 0, float cloudCenter = -1, int cloudRadius = 0, float lava = 0)
		{
			int n = 0;
			for (int i = 0; i < steps; i++)
				n = Fn<WaterFn>("DllProcessWaterMT")(ref m_g[0, 0], ref m_items[0], i / 60.0, 1 / 60.0, isRaining, yRain, cloudCenter, cloudRadius, lava, ref m_events[0]);
			return n;
		}

		/// <summary>
		/// Lights the rectangle from (1,1) to (w-1,h-1); repeated passes let light spread further
		/// from its sources.
		/// </summary>
		void Light(float sun, int passes = 10)
		{
			for (int i = 0; i < passes; i++)
				Fn<LightFn>("DllProcessLightingSquare")(ref m_g[0, 0], ref m_items[0], Vector2.one, new Vector2(m_g.GetLength(0) - 1, m_g.GetLength(1) - 1), sun);
		}

		[Fact]
		public void WaterFallsAndLevels()
		{
			NewGrid(16, 24);
			// A basin: floor row 1 from x 1 to 14, walls at x 1 and x 14 up to row 22, open
			// interior x 2..13.
			Fill(1, 1, 14, 1, GItems.rock);
			Fill(1, 1, 1, 22, GItems.rock);
			Fill(14, 1, 14, 22, GItems.rock);
			for (int y = 16; y < 20; y++)
				m_g[7, y].m_water = 1;
			Water(1200);
			// Four full cells over twelve floor cells settle at about 1/3 each, summing to 4.
			float[] floor = Enumerable.Range(2, 12).Select(x => m_g[x, 2].m_water).ToArray();
			Assert.Equal(4f, floor.Sum(), 1);
			Assert.True(floor.Max() - floor.Min() < 0.05f, string.Join(" ", floor));
			for (int y = 4; y < 22; y++)
				Assert.True(m_g[7, y].m_water < 0.01f, "water left at " + y);
		}

		[Fact]
		public void RainFillsUnderTheCloudOnly()
		{
			NewGrid(48, 80);
			// Rain at row 76 from a cloud centred at x 24 with radius 5, so columns 19..29; the
			// checks leave a margin of a few columns on each side.
			Water(60, 1, 76, 24, 5);
			Func<int, float> column = x => Enumerable.Range(1, 78).Sum(y => m_g[x, y].m_water);
			for (int x = 20; x <= 28; x++)
				Assert.True(column(x) > 0, "no rain at " + x);
			for (int x = 2; x < 46; x++)
				if (x < 17 || x > 31)
					Assert.Equal(0f, column(x));
		}

		[Fact]
		public void LavaMeetingWaterRaisesKind0()
		{
			NewGrid(16, 16);
			Fill(1, 1, 14, 1, GItems.rock);
			m_g[6, 2].m_water = 1;
			m_g[6, 2].SetFlag(CCell.Flag_IsLava, true);
			m_g[7, 2].m_water = 1;
			Assert.True(Water(1) > 0);
			// For kind 0 at (6,2) on a grid 16 high: 0 * 10000000 + 6 * 16 + 2 = 98.
			Assert.Contains(0 * 10000000 + 6 * 16 + 2, m_events);
			Assert.DoesNotContain(m_events, e => e >= 10000000);
		}

		[Fact]
		public void SunLightsOpenCellsAndLightItemsTheirNeighbours()
		{
			NewGrid(32, 32);
			// Ground fills rows 1..16; the rock at rows 26..28, x 4..12 is the overhang above
			// (8,20).
			Fill(1, 1, 30, 16, GItems.rock);
			Fill(4, 26, 12, 28, GItems.rock);
			for (int x = 14; x <= 16; x++)
			{
				// A sealed pocket at row 8, x 14..16, with a back surface but no path to the sky.
				m_g[x, 8].m_contentId = 0;
				m_g[x, 8].SetBgSurface(GSurfaces.bgDirt);
			}
			Light(1);
			Assert.Equal(255, m_g[20, 24].m_light);
			Assert.Equal(255, m_g[8, 20].m_light);		// open to the sky behind, under an overhang
			Assert.Equal(0, m_g[15, 8].m_light);
			Assert.Equal(0, m_g[14, 8].m_light);

			Set(15, 8, GItems.light);
			Light(0.1f);
			// A sun of 0.1 should give about 255 × 0.1 ≈ 25 in open sky.
			Assert.True(m_g[20, 24].m_light is > 20 and < 30, "night sky " + m_g[20, 24].m_light);
			Assert.True(m_g[14, 8].m_light > 150 && m_g[16, 8].m_light > 150);
		}

		[Fact]
		public void GeneratorPowersConsumerOnlyThroughWire()
		{
			NewGrid(16, 16);
			Set(5, 5, GItems.generatorSun);
			Set(9, 5, GItems.waterPump);
			ElecFn elec = Fn<ElecFn>("DllProcessElectricity");
			elec(ref m_g[0, 0], ref m_items[0], 0, 1 / 60.0);
			// Only the low four bits are checked here; no wire yet, so the pump gets nothing.
			Assert.Equal(0, m_g[9, 5].m_electricity & 15);

			// Outlets are the bottom-right corners (6,5) and (10,5): top edges of cells 6..9 of row 4.
			for (int x = 6; x <= 9; x++)
				m_g[x, 4].SetFlag(CCell.Flag_HasWireTop, true);
			elec(ref m_g[0, 0], ref m_items[0], 1 / 60.0, 1 / 60.0);
			Assert.Equal(2, m_g[9, 5].m_electricity & 15);
			Assert.Equal(2, m_g[5, 5].m_electricity & 15);
			// The wire cell's value sits in the bits above the low four.
			Assert.Equal(2, m_g[7, 4].m_electricity >> 4);
		}

		[Fact]
		public void WallOverGapCarriesForceOntoSupports()
		{
			NewGrid(16, 16);
			Set(4, 6, GItems.rock);
			Set(8, 6, GItems.rock);
			int[] walls = new int[3];
			for (int x = 5; x <= 7; x++)
			{
				Set(x, 6, GItems.wallConcrete);
				// Cell indices for the native call, x * 16 + 6 on this 16-high grid.
				walls[x - 5] = x * 16 + 6;
			}
			Fn<ForcesFn>("DllProcessForces")(ref m_g[0, 0], ref m_items[0], ref walls[0], walls.Length);
			float weight = 3 * GItems.wallConcrete.m_weight;
			// Three walls of weight w each, split between the two ends: 1.5w on each side, and
			// less in the middle.
			Assert.Equal(weight / 2, Math.Abs(m_g[5, 6].m_forceX), 3);
			Assert.Equal(weight / 2, Math.Abs(m_g[8, 6].m_forceX), 3);
			Assert.True(Math.Abs(m_g[6, 6].m_forceX) < weight / 2);
		}
	}
}
