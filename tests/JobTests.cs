using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>Helpers to play jobs in the world around the player.</summary>
	public static class Jobs
	{
		public static List<string> Messages()
		{
			return Game.Field<List<SScreenMessages.CGuiMessage>>(SScreenMessages.Inst, "m_guiMessages").Select(m => m.m_text).ToList();
		}

		/// <summary>A game in progress, past its intro, with no message showing.</summary>
		public static void Ready()
		{
			Game.PastIntro();
			Game.WaitFor(() => SScreenMessages.Inst.GetNbMessages() == 0);
		}

		public static Vector2 Center(int2 p)
		{
			return new Vector2(p.x + 0.5f, p.y + 0.5f);
		}

		/// <summary>Presses the left button at one gui point, moves and releases it at another.</summary>
		public static void Drag(Vector2 from, Vector2 to)
		{
			Game.MouseAtGui(from);
			Game.Step(2);
			Input.SetMouseButton(0, true);
			Game.Step();
			Game.MouseAtGui((from + to) / 2);
			Game.Step();
			Game.MouseAtGui(to);
			Game.Step(2);
			Input.SetMouseButton(0, false);
			Game.Step();
			// A press within 0.2 s of the last one is a double-click.
			Game.StepFor(0.3f);
		}

		public static CGuiItem StockGui(CItem item)
		{
			return Game.Field<List<CGuiItem>>(SScreenInventory.Inst, "m_guiStockItems").First(g => g.IsVisible() && g.m_stack != null && g.m_stack.m_item == item);
		}

		public static CGuiItem BarGui(int slot)
		{
			return Game.Field<List<CGuiItem>>(SScreenInventory.Inst, "m_guiBarItems")[slot];
		}

		/// <summary>Presses the use key facing the given cell.</summary>
		public static void Use(int2 facing, bool shift = false)
		{
			Game.MouseAtWorld(Center(facing));
			Input.SetKey(KeyCode.LeftShift, shift);
			Game.Step();
			Game.Press(KeyCode.E);
			Input.SetKey(KeyCode.LeftShift, false);
		}

		public static int Nb(CItem item)
		{
			return SItems.Inst.GetNbItemInInventory(item);
		}
	}

	/// <summary>
	/// A game ready for a job: the cells around the player made flat (dirt below the player's row,
	/// air above). The cells, the inventory and the bar are put back on Dispose.
	/// </summary>
	public sealed class Site : IDisposable
	{
		public readonly int2 P;
		readonly Dictionary<int2, CCell> m_cells = new Dictionary<int2, CCell>();
		readonly KeptInventory m_inventory;
		readonly List<CPickup> m_pickups = G.m_pickups.ToList();

		public Site()
		{
			Jobs.Ready();
			Game.Layout();
			P = G.m_player.PosCell;
			m_inventory = new KeptInventory();
			for (int x = -4; x <= 4; x++)
			{
				for (int y = -2; y <= 4; y++)
				{
					int2 c = this[x, y];
					m_cells[c] = SWorld.Grid[c.x, c.y];
					SWorld.Inst.SetContent(c, y < 0 ? GItems.dirt : null);
					SWorld.Grid[c.x, c.y] = new CCell { m_contentId = Cell(x, y).m_contentId, m_contentHP = Cell(x, y).m_contentHP,
						m_bgSurfaceId = (byte)(y < 0 ? GSurfaces.bgDirt.m_id : 0) };
				}
			}
			Game.Step();
		}

		public int2 this[int x, int y] { get { return P + new int2(x, y); } }

		public CCell Cell(int x, int y) { return SWorld.Grid[P.x + x, P.y + y]; }

		public void Set(int x, int y, CItemCell item, bool backwall = false)
		{
			SWorld.Inst.SetContent(this[x, y], item, backwall);
		}

		public void Dispose()
		{
			foreach (var kv in m_cells)
			{
				SWorld.Inst.SetContent(kv.Key, kv.Value.GetContent());
				SWorld.Grid[kv.Key.x, kv.Key.y] = kv.Value;
			}
			m_inventory.Dispose();
			G.m_itemSelected = null;
			G.m_pickups.RemoveAll(x => !m_pickups.Contains(x));
			Input.SetKey(KeyCode.LeftShift, false);
			Game.Step();
		}
	}

	[Collection("3 Game")]
	public class JobTests
	{
		[Fact]
		public void DigWithTheMiniaturizor()
		{
			using (var site = new Site())
			{
				// With the tool in the bar, a dirt cell beside the player wears down and breaks,
				// and its drop flies to the player; the backwall behind it stays.
				SItems.Inst.AddToInventory(GItems.miniaturizorMK1);
				site.Set(1, -1, GItems.backwall, true);
				Vector2 dirt = Jobs.Center(site[1, -1]);
				int nbDirt = Jobs.Nb(GItems.dirt);
				Game.Hold(1, 10, dirt);
				Assert.InRange(site.Cell(1, -1).m_contentHP, 1, GItems.dirt.m_hpMax - 1);
				Game.Hold(1, 30, dirt);
				Assert.Null(site.Cell(1, -1).GetContent());
				Assert.NotNull(site.Cell(1, -1).GetBackwall());
				Game.WaitFor(() => Jobs.Nb(GItems.dirt) == nbDirt + 1, 5);
				Assert.DoesNotContain(G.m_pickups, x => x.m_item == GItems.dirt);

				site.Set(1, -1, GItems.granit);
				Game.Hold(1, 10, dirt);
				Assert.Equal(GItems.granit.m_hpMax, site.Cell(1, -1).m_contentHP);
				Assert.Contains(SLoc.GetText("MESSAGE_CANNOT_DIG"), Jobs.Messages());

				// The backwall goes after half a second, once the cell is empty, and is given back.
				site.Set(1, -1, null);
				int nbBackwall = Jobs.Nb(GItems.backwall);
				Game.Hold(1, 20, dirt);
				Assert.NotNull(site.Cell(1, -1).GetBackwall());
				Game.Hold(1, 40, dirt);
				Assert.Null(site.Cell(1, -1).GetBackwall());
				Game.WaitFor(() => Jobs.Nb(GItems.backwall) == nbBackwall + 1, 5);
			}
			Game.AssertNoException();
		}

		[Fact]
		public void RepairWithTheMiniaturizor()
		{
			using (var site = new Site())
			{
				SItems.Inst.AddToInventory(GItems.miniaturizorMK1);
				site.Set(2, 0, GItems.wallWood);
				SWorld.Grid[site[2, 0].x, site[2, 0].y].m_contentHP = 30;
				Game.Select(GItems.miniaturizorMK1);
				Game.Hold(0, 120, Jobs.Center(site[2, 0]));
				Assert.Equal(GItems.wallWood.m_hpMax, site.Cell(2, 0).m_contentHP);
			}
			Game.AssertNoException();
		}

		[Fact]
		public void PlaceFromTheBarAndTheInventory()
		{
			using (var site = new Site())
			{
				foreach (CItem item in new CItem[] { GItems.wallWood, GItems.platform, GItems.backwall, GItems.generatorSun, GItems.wallConcrete })
					SItems.Inst.AddToInventory(item, 2);
				int nbWall = Jobs.Nb(GItems.wallWood);
				Game.Select(GItems.wallWood);
				Game.Hold(0, 3, Jobs.Center(site[0, 0]));
				Assert.Null(site.Cell(0, 0).GetContent());
				Game.Hold(0, 3, Jobs.Center(site[2, 0]));
				Assert.Same(GItems.wallWood, site.Cell(2, 0).GetContent());
				Assert.Equal(nbWall - 1, Jobs.Nb(GItems.wallWood));

				// A platform holds by its sides.
				Game.Select(GItems.platform);
				Game.Hold(0, 3, Jobs.Center(site[2, 1]));
				Assert.Null(site.Cell(2, 1).GetContent());
				Game.Hold(0, 3, Jobs.Center(site[1, 0]));
				Assert.Same(GItems.platform, site.Cell(1, 0).GetContent());

				Game.Select(GItems.backwall);
				Game.Hold(0, 3, Jobs.Center(site[1, 1]));
				Assert.Same(GItems.backwall, site.Cell(1, 1).GetBackwall());
				Assert.Null(site.Cell(1, 1).GetContent());

				int nbGenerator = Jobs.Nb(GItems.generatorSun);
				Game.Select(GItems.generatorSun);
				Game.Hold(0, 3, Jobs.Center(site[-2, 0]));
				Assert.Same(GItems.generatorSun, site.Cell(-2, 0).GetContent());
				Assert.Equal(nbGenerator - 1, Jobs.Nb(GItems.generatorSun));

				// Dragged from the open inventory onto the world.
				Game.Press(KeyCode.I);
				Jobs.Drag(Jobs.StockGui(GItems.wallWood).GetCenter(), SMisc.WorldToGuiPoint(Jobs.Center(site[2, 1])));
				Assert.Same(GItems.wallWood, site.Cell(2, 1).GetContent());
				Assert.Equal(nbWall - 2, Jobs.Nb(GItems.wallWood));
				Game.Press(KeyCode.I);
				Assert.False(SScreenInventory.Inst.IsOpen());

				// A wall placed over another one gives the old one back.
				Game.Select(GItems.wallConcrete);
				int nbPickups = G.m_pickups.Count(x => x.m_item == GItems.wallWood);
				Game.Hold(0, 3, Jobs.Center(site[2, 1]));
				Assert.Same(GItems.wallConcrete, site.Cell(2, 1).GetContent());
				Assert.Equal(nbPickups + 1, G.m_pickups.Count(x => x.m_item == GItems.wallWood));
			}
			Game.AssertNoException();
		}

		[Fact]
		public void WireAGeneratorToALight()
		{
			using (var site = new Site())
			{
				// The generator plugs at its lower right corner, the light at its upper right one.
				int nb = SItems.Inst.AddToInventory(GItems.electricWire, 5).m_nb;
				site.Set(-1, 0, GItems.generatorSun);
				site.Set(1, 0, GItems.lightSun);
				site.Set(2, 0, GItems.backwall, true);
				Game.Step(2);
				Assert.Equal(0, site.Cell(1, 0).m_electricity % 16);

				Vector2[] edges = {
					(Vector2)site[0, 0] + new Vector2(0.5f, 0.1f),		// lower edge of the player's cell
					(Vector2)site[1, -1] + new Vector2(0.5f, 0.8f),	// lower edge of the light's cell
					(Vector2)site[2, 0] + new Vector2(0.1f, 0.5f),		// right edge of the light's cell
				};
				Game.Select(GItems.electricWire);
				Game.Hold(0, 3, edges);
				Assert.Equal(nb - 3, Jobs.Nb(GItems.electricWire));
				Assert.True(site.Cell(0, -1).HasFlag(CCell.Flag_HasWireTop) && site.Cell(1, -1).HasFlag(CCell.Flag_HasWireTop)
					&& site.Cell(1, 0).HasFlag(CCell.Flag_HasWireRight));
				Assert.Equal(1, site.Cell(1, 0).m_electricity % 16);

				// A drag that starts on a wire takes the wires back.
				Game.Hold(0, 3, edges);
				Assert.Equal(nb, Jobs.Nb(GItems.electricWire));
				Assert.Equal(0, site.Cell(1, 0).m_electricity % 16);
			}
			Game.AssertNoException();
		}

		[Fact]
		public void InventoryAndItemBar()
		{
			using (new Site())
			{
				SScreenInventory inv = SScreenInventory.Inst;
				Game.Press(KeyCode.I);
				Assert.True(inv.IsOpen());
				Game.Press(KeyCode.I);
				Assert.False(inv.IsOpen());
				Game.Click(inv.m_btOpenInventory);
				Assert.True(inv.IsOpen());
				Game.Click(inv.m_btOpenInventory);
				Assert.False(inv.IsOpen());

				// A new stack goes to the bar, in inventory order; more of an item joins its stack.
				Array.Clear(G.m_itemsBarStacks, 0, G.m_itemsBarStacks.Length);
				SItems.Inst.AddToInventory(GItems.flashLight);
				CStack potions = SItems.Inst.AddToInventory(GItems.potionHp, 3);
				int nb = potions.m_nb;
				Assert.Same(potions, SItems.Inst.AddToInventory(GItems.potionHp, 2));
				Assert.Equal(nb + 2, potions.m_nb);
				Assert.True(SItems.Inst.IsItemInBar(GItems.potionHp));
				Assert.Equal(G.m_inventoryItems.OrderBy(s => s.m_item.m_inventoryPos).ToList(), G.m_inventoryItems);

				// Number keys, the last selection key and the wheel.
				Game.Select(GItems.flashLight);
				Game.Select(GItems.potionHp);
				Game.Press(KeyCode.X);
				Assert.Same(GItems.flashLight, SItems.Inst.GetItemSelected());
				Game.Press(KeyCode.X);
				Assert.Same(GItems.potionHp, SItems.Inst.GetItemSelected());
				int selected = SItems.GetSlotSelected();
				CStack previous = Enumerable.Range(1, 16).Select(i => G.m_itemsBarStacks[SMisc.Modulo(selected - i, G.m_itemsBarNb)]).First(s => s != null);
				foreach (float wheel in new[] { 0.1f, -0.1f })
				{
					Input.SetScrollWheel(wheel);
					Game.Step();
					Input.SetScrollWheel(0);
					Game.Step();
					Assert.Same(wheel > 0 ? previous : G.m_itemsBarStacks[selected], G.m_itemSelected);
				}

				// From the stock to an empty bar slot, and back.
				SItems.Inst.AddToInventory(GItems.waterDetector, 1, false, false);
				CStack stack = SItems.Inst.GetStack(GItems.waterDetector);
				G.m_itemsBarStacks[16] = null;
				Game.Press(KeyCode.I);
				Jobs.Drag(Jobs.StockGui(GItems.waterDetector).GetCenter(), Jobs.BarGui(16).GetCenter());
				Assert.Same(stack, G.m_itemsBarStacks[16]);
				Assert.Same(stack, G.m_itemSelected);
				Jobs.Drag(Jobs.BarGui(16).GetCenter(), inv.m_panelStock.GetRect().center);
				Assert.Null(G.m_itemsBarStacks[16]);
				Game.Press(KeyCode.I);
				Assert.False(inv.IsOpen());

				// A removal is all or nothing; an emptied stack stays unless asked to go, and then
				// leaves the bar and the selection. A full bar takes no more.
				Game.Select(GItems.potionHp);
				Assert.False(SItems.Inst.RemoveFromInventory(GItems.potionHp, potions.m_nb + 1));
				Assert.True(SItems.Inst.RemoveFromInventory(GItems.potionHp, potions.m_nb));
				Assert.Same(potions, SItems.Inst.GetStack(GItems.potionHp));
				Assert.True(SItems.Inst.RemoveFromInventory(GItems.potionHp, 0, true));
				Assert.Equal(-1, SItems.Inst.GetItemBarSlot(potions));
				Assert.Null(G.m_itemSelected);
				for (int free = G.m_itemsBarStacks.Count(s => s == null); free > 0; free--)
					Assert.True(SItems.Inst.AddItemToBarIFP(new CStack(GItems.wood)));
				Assert.False(SItems.Inst.AddItemToBarIFP(new CStack(GItems.wood)));
			}
			Game.AssertNoException();
		}

		static SScreenCrafting.GuiRecipe Recipe(CItem output)
		{
			return Game.Field<List<SScreenCrafting.GuiRecipe>>(SScreenCrafting.Inst, "m_guiRecipes").First(r => r.m_gui.IsVisible() && r.m_guiOut.m_stack.m_item == output);
		}

		[Fact]
		public void CraftAtTheAutobuilder()
		{
			SScreenCrafting craft = SScreenCrafting.Inst;
			using (var site = new Site())
			{
				site.Set(1, 0, GItems.autoBuilderMK1);
				Jobs.Use(site[1, 0]);
				Assert.True(craft.IsOpen());
				Assert.Same(GItems.autoBuilderMK1.m_recipes, Game.Field<List<CRecipe>>(craft, "m_recipesOpened"));

				SItems.Inst.AddToInventory(GItems.wood, 11);
				int nbWall = Jobs.Nb(GItems.wallWood);
				CGuiItem wallOut = Recipe(GItems.wallWood).m_guiOut;
				Game.Click(wallOut);
				Assert.Equal(10, Jobs.Nb(GItems.wood));
				Assert.Equal(nbWall + 2, Jobs.Nb(GItems.wallWood));
				Input.SetKey(KeyCode.LeftShift, true);
				Game.Click(wallOut);
				Input.SetKey(KeyCode.LeftShift, false);
				Assert.Equal(0, Jobs.Nb(GItems.wood));
				Assert.Equal(nbWall + 22, Jobs.Nb(GItems.wallWood));
				Game.Click(wallOut);
				Assert.Equal(nbWall + 22, Jobs.Nb(GItems.wallWood));

				// The upgrade turns the builder into the next one, whose list adds a group.
				SItems.Inst.AddToInventory(GItems.lightGem, 3);
				Game.Click(Recipe(GItems.autoBuilderMK2).m_guiOut);
				Assert.Same(GItems.autoBuilderMK2, site.Cell(1, 0).GetContent());
				Assert.Equal(0, Jobs.Nb(GItems.lightGem));
				Game.Step(2);
				Assert.True(craft.IsOpen());
				Assert.Same(GItems.autoBuilderMK2.m_recipes, Game.Field<List<CRecipe>>(craft, "m_recipesOpened"));
				Assert.Contains(Game.Field<List<CGuiText>>(craft, "m_txtGroups"), t => t.IsVisible());
				Jobs.Use(site[1, 0]);
				Assert.False(craft.IsOpen());
			}
			Game.AssertNoException();
		}

		[Fact]
		public void DoorsAndTeleporters()
		{
			Jobs.Ready();
			Vector2 start = G.m_player.Pos;
			using (var site = new Site())
			{
				// A hound shut in a box by a door, and water beside it.
				site.Set(1, 0, GItems.wallDoor);
				foreach (int2 c in new[] { site[1, 1], site[1, 2], site[2, 2], site[3, 2], site[4, 0], site[4, 1], site[4, 2] })
					SWorld.Inst.SetContent(c, GItems.wallConcrete);
				SWorld.Grid[site[3, 0].x, site[3, 0].y].m_water = 1;
				CUnitMonster hound = (CUnitMonster)SUnits.Inst.SpawnUnit(GUnits.hound1, Jobs.Center(site[3, 0]) - new Vector2(0, 0.5f));
				hound.SetAggressiveAndPropagate(true);
				Game.Step(120);
				Assert.True(hound.Pos.x > site[2, 0].x);
				Assert.Equal(0f, site.Cell(0, 0).m_water);

				Jobs.Use(site[1, 0]);
				Assert.True(site.Cell(1, 0).HasFlag(CCell.Flag_CustomData0));
				Game.Step(120);
				Assert.True(site.Cell(0, 0).m_water > 0);
				Assert.True(hound.Pos.x < site[2, 0].x);
				hound.Damage(hound.GetHp());
				G.m_player.m_hp = G.m_player.GetHpMax();

				// It stays open while someone stands in it.
				G.m_player.Pos = Jobs.Center(site[1, 0]) - new Vector2(0, 0.5f);
				Game.Step(2);
				Jobs.Use(site[1, 0]);
				Assert.True(site.Cell(1, 0).HasFlag(CCell.Flag_CustomData0));
				G.m_player.Pos = start;
				Game.Step(2);
				Jobs.Use(site[1, 0]);
				Assert.False(site.Cell(1, 0).HasFlag(CCell.Flag_CustomData0));
			}
			using (var site = new Site())
			{
				// A teleporter powered by a generator; the others need no power.
				site.Set(1, 0, GItems.teleport);
				site.Set(2, 0, GItems.generatorSun);
				SWorld.Grid[site[2, -1].x, site[2, -1].y].SetFlag(CCell.Flag_HasWireTop, true);
				site.Set(-2, 0, GItems.teleport);
				site.Set(1, 3, GItems.teleport);
				Game.Step(2);
				Jobs.Use(site[1, 0]);
				Assert.True((Jobs.Center(site[-2, 0]) - new Vector2(0, 0.25f) - G.m_player.Pos).magnitude < 0.1f);
				Jobs.Use(site[1, 0]);
				Assert.Contains(SLoc.GetText("MESSAGE_TELEPORTER_COOLING"), Jobs.Messages());

				G.m_player.Pos = start;
				Game.Step(10);
				Jobs.Use(site[1, 0], true);
				Assert.True((Jobs.Center(site[1, 3]) - new Vector2(0, 0.25f) - G.m_player.Pos).magnitude < 0.1f);

				G.m_player.Pos = start;
				site.Set(-2, 0, null);
				site.Set(1, 3, null);
				Game.Step(10);
				Jobs.Use(site[1, 0]);
				Assert.Contains(SLoc.GetText("MESSAGE_TELEPORT_NOT_FOUND"), Jobs.Messages());
				Assert.True((start - G.m_player.Pos).magnitude < 0.1f);
			}
			Game.AssertNoException();
		}
	}
}
