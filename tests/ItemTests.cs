using System;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Placement rules of each kind of item; the test gives the cells it touched back.
	/// </summary>
	[Collection("2 Items")]
	public class ItemTests
	{
		public ItemTests()
		{
			Game.Playing();
		}

		[Fact]
		public void AnchorRulesForEachKind()
		{
			int2 p = FindSky();
			CCell[,] g = SWorld.Grid;
			CCell[,] saved = new CCell[5, 5];
			for (int i = 0; i < 5; i++)
				for (int j = 0; j < 5; j++)
					saved[i, j] = g[p.x - 2 + i, p.y - 2 + j];
			try
			{
				Func<CItemCell, bool> at = item => item.CanItemBeAncheredAt(p, true);
				// In the open air.
				Assert.False(at(GItems.wood));				// NotPlacable
				Assert.True(at(GItems.wallConcrete));		// Any
				Assert.True(at(GItems.dirt));				// Replacable
				Assert.True(at(GItems.electricWire));		// Special (wire)
				Assert.False(at(GItems.treePine));			// Special (tree)
				Assert.False(at(GItems.flowerBlue));		// Everywhere
				Assert.False(at(GItems.turret360));			// Bottom_Small
				Assert.False(at(GItems.platform));			// LeftRightBack_Big
				Assert.False(at(GItems.lightSticky));		// Everywhere_Small
				Assert.False(at(GItems.light));				// Everyside_Small

				// Rock below.
				g[p.x, p.y - 1].m_contentId = GItems.rock.m_id;
				Assert.True(at(GItems.treePine) && at(GItems.flowerBlue) && at(GItems.turret360) && at(GItems.light) && at(GItems.lightSticky));
				Assert.False(at(GItems.platform));

				// A platform below holds only what stands on it, not a tree.
				g[p.x, p.y - 1].m_contentId = GItems.platform.m_id;
				Assert.True(at(GItems.flowerBlue) && at(GItems.turret360));
				Assert.False(at(GItems.treePine));

				// A wall on the side.
				g[p.x, p.y - 1].m_contentId = 0;
				g[p.x + 1, p.y].m_contentId = GItems.wallConcrete.m_id;
				Assert.True(at(GItems.platform) && at(GItems.flowerBlue) && at(GItems.light));
				Assert.False(at(GItems.turret360));

				// A backwall behind.
				g[p.x + 1, p.y].m_contentId = 0;
				g[p.x, p.y].m_backwallId = GItems.backwall.m_id;
				Assert.True(at(GItems.platform) && at(GItems.flowerBlue) && at(GItems.lightSticky));
				Assert.False(at(GItems.light) || at(GItems.turret360) || at(GItems.backwall));

				// The cell must be free: dirt gives way, rock does not; a wall replaces a wall.
				g[p.x, p.y].m_contentId = GItems.dirt.m_id;
				Assert.True(at(GItems.flowerBlue));
				g[p.x, p.y].m_contentId = GItems.rock.m_id;
				Assert.False(at(GItems.flowerBlue) || at(GItems.wallConcrete));
				Assert.True(GItems.flowerBlue.CanItemBeAncheredAt(p, false));
				g[p.x, p.y].m_contentId = GItems.wallWood.m_id;
				Assert.True(at(GItems.wallConcrete));
				Assert.False(at(GItems.flowerBlue));
				Assert.False(GItems.wallConcrete.CanItemBeAncheredAt(new int2(1, p.y), false));
			}
			finally
			{
				for (int i = 0; i < 5; i++)
					for (int j = 0; j < 5; j++)
						g[p.x - 2 + i, p.y - 2 + j] = saved[i, j];
			}
		}

		/// <summary>An open cell with open cells around it: no content, background or backwall.</summary>
		internal static int2 FindSky(int w = 5, int h = 5)
		{
			CCell[,] g = SWorld.Grid;
			for (int y = G.m_gs.y - 10 - h; y > 10; y -= h)
				for (int x = 10; x < G.m_gs.x - 10 - w; x += w)
				{
					bool open = true;
					for (int i = 0; i < w && open; i++)
						for (int j = 0; j < h && open; j++)
							open = g[x + i, y + j].m_contentId == 0 && !g[x + i, y + j].HasBgSurfaceOrBackwall();
					if (open)
						return new int2(x + w / 2, y + h / 2);
				}
			throw new Exception("no open sky");
		}
	}
}
