using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// Inventory, item bar, item texts, placement rules and the item tables the simulation and crafting read.
	/// Each test gives the inventory, the bar and the cells it touched back.
	/// </summary>
	[Collection("2 Items")]
	public class ItemTests : IDisposable
	{
		static SItems Items => SSingleton<SItems>.Inst;

		readonly KeptInventory m_inventory;
		readonly int m_nbPickups;

		public ItemTests()
		{
			Game.Playing();
			m_inventory = new KeptInventory();
			m_nbPickups = G.m_pickups.Count;
		}

		public void Dispose()
		{
			m_inventory.Dispose();
			if (G.m_pickups.Count > m_nbPickups)
				G.m_pickups.RemoveRange(m_nbPickups, G.m_pickups.Count - m_nbPickups);
		}

		[Fact]
		public void PickupNearPlayerEntersInventoryAndBar()
		{
			G.m_inventoryItems.RemoveAll(s => s.m_item == GItems.lightGem);
			Array.Clear(G.m_itemsBarStacks, 0, G.m_itemsBarStacks.Length);
			Items.CreatePickup(GItems.lightGem, 1, G.m_player.PosFire + Vector2.right, false);
			Game.Step(30);
			Assert.Equal(1, Items.GetNbItemInInventory(GItems.lightGem));
			Assert.True(Items.IsItemInBar(GItems.lightGem));
			Game.AssertNoException();
		}

		[Fact]
		public void InventoryStacksStaysOrderedAndFillsBar()
		{
			Array.Clear(G.m_itemsBarStacks, 0, G.m_itemsBarStacks.Length);
			CStack gem = Items.AddToInventory(GItems.darkGem, 3, true);
			Assert.Same(gem, Items.AddToInventory(GItems.darkGem, 2));
			Assert.Equal(5, gem.m_nb);
			Assert.Equal(0, Items.GetItemBarSlot(gem));
			Assert.Same(gem, G.m_itemSelected);
			Items.AddToInventory(GItems.wood, 1, false, false);
			Assert.False(Items.IsItemInBar(GItems.wood));
			Assert.Equal(G.m_inventoryItems.OrderBy(s => s.m_item.m_inventoryPos).ToList(), G.m_inventoryItems);
			Assert.Single(G.m_inventoryItems, s => s.m_item == GItems.darkGem);

			// All or nothing; an emptied stack stays unless asked to go, and then leaves bar and selection.
			Assert.False(Items.RemoveFromInventory(GItems.darkGem, 6));
			Assert.True(Items.RemoveFromInventory(GItems.darkGem, 5));
			Assert.Same(gem, Items.GetStack(GItems.darkGem));
			Assert.Equal(0, Items.GetItemBarSlot(gem));
			Items.AddToInventory(GItems.darkGem);
			Assert.True(Items.RemoveFromInventory(GItems.darkGem, 1, true));
			Assert.Null(Items.GetStack(GItems.darkGem));
			Assert.Equal(-1, Items.GetItemBarSlot(gem));
			Assert.Null(G.m_itemSelected);

			for (int i = 0; i < G.m_itemsBarStacks.Length; i++)
				Assert.True(Items.AddItemToBarIFP(new CStack(GItems.wood)));
			Assert.False(Items.AddItemToBarIFP(new CStack(GItems.wood)));
		}

		[Fact]
		public void EveryItemHasTextAfterReprocessStrings()
		{
			Items.ReprocessStrings();
			foreach (CItem item in GItems.m_itemsList)
			{
				Assert.False(string.IsNullOrEmpty(item.Name) || item.Name == "-", "no name for " + item.m_locTextId);
				Assert.False(string.IsNullOrEmpty(item.Desc), "no description for " + item.m_locTextId);
			}
			Assert.Equal("I_gunRifle", GItems.gunRifle.m_locTextId);
			Assert.EndsWith("\nDamage: 8, 3.3 shots per second.", GItems.gunRifle.Desc);
			Assert.DoesNotContain("Error in item", Game.Errors.ToString());
		}

		[Fact]
		public void ItemTablesForSimulationAndCrafting()
		{
			CItem_PluginData[] data = SItems.ItemsPluginData;
			Assert.Equal(GItems.m_itemsById.Count, data.Length);
			foreach (CItemCell c in GItems.m_itemsList.OfType<CItemCell>())
			{
				CItem_PluginData d = data[c.m_id];
				Assert.Equal(c is CItem_Wall w ? w.m_weight : 0f, d.m_weight);
				Assert.Equal(c.m_electricValue, d.m_electricValue);
				Assert.Equal(c.m_electricityOutletTop ? 1 : 0, d.m_electricOutlet);
				Assert.Equal((int)c.m_anchor, d.m_anchor);
				Assert.Equal(c.m_lightIntensity, d.m_lightIntensity);
				Assert.Equal(c.IsBlock() ? 1 : 0, d.m_isBlock);
				Assert.Equal(c.IsBlockDoor() ? 1 : 0, d.m_isBlockDoor);
				Assert.Equal(c.IsReceivingForces() ? 1 : 0, d.m_isReceivingForces);
				Assert.Equal(c is CItem_Mineral ? 1 : 0, d.m_isMineral);
				Assert.Equal(c is CItem_MineralDirt ? 1 : 0, d.m_isDirt);
				Assert.Equal(c is CItem_Plant ? 1 : 0, d.m_isPlant);
			}
			Assert.Equal(1, data[GItems.bushGranit.m_id].m_isPlant);
			Assert.Equal(0, data[GItems.wood.m_id].m_isBlock);

			Assert.Equal(new[] { "MK I", "MK II", "MK III", "MK IV", "MK V" },
				GRecipeGroups.RecipesGroups.Select(g => g.m_recipes.First().m_groupId));
			Assert.Equal(GRecipeGroups.RecipesGroups.Sum(g => g.m_recipes.Length), GItems.autoBuilderMK5.m_recipes.Count);
			Assert.Equal(GRecipeGroups.recipesMK1.m_recipes.Length, GItems.autoBuilderMK1.m_recipes.Count);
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
