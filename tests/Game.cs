using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("GameTests.ByName", "Tests")]

namespace GameTests
{
	/// <summary>Test collections run in the order of their names (the game keeps its state in statics).</summary>
	public class ByName : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
		}
	}

	/// <summary>Runs a class's tests in the order they are written.</summary>
	public class ByDeclaration : ITestCaseOrderer
	{
		public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
		{
			return testCases.OrderBy(t => t.TestMethod.Method.ToRuntimeMethod().MetadataToken);
		}
	}

	/// <summary>
	/// Starts the game once per test run through host's scene, behind the Steam check (signed in by
	/// this call), and drives it as a player would through the stand-in input.
	/// </summary>
	public static class Game
	{
		public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		static bool s_started;
		/// <summary>What the game wrote to the error stream (warnings, errors and exceptions the frame loop caught).</summary>
		public static readonly StringWriter Errors = new StringWriter();

		public static void Start()
		{
			if (s_started)
				return;
			s_started = true;
			Console.SetError(Errors);
			Directory.CreateDirectory(DataPath);
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
			Steamworks.SteamAPI.ClientSignedIn = true;
			Scene.Build();
			Step(12);
			WaitFor(() => SScreenLauncher.Inst.IsActive(true) || SScreenHome.Inst.IsActive(true));
		}

		/// <summary>Fails on an exception that the frame loop caught since the last call.</summary>
		public static void AssertNoException()
		{
			string errors = Errors.ToString();
			Errors.GetStringBuilder().Clear();
			Assert.DoesNotContain("Exception: ", errors);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				EngineLoop.Step();
		}

		/// <summary>Steps frames at about real pace (screens fade in real time) until the condition holds.</summary>
		public static void WaitFor(Func<bool> condition, float seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out waiting");
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
		}

		/// <summary>Steps frames for this much real time.</summary>
		public static void StepFor(float seconds)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end)
			{
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
		}

		public static void MouseAtGui(Vector2 guiPos)
		{
			Input.SetMousePosition(guiPos * G.m_guiToScreen);
		}

		public static void MouseAtWorld(Vector2 worldPos)
		{
			Input.SetMousePosition(G.m_cameraWorld.WorldToScreenPoint(worldPos));
		}

		static readonly Dictionary<CGui, int> s_spots = new Dictionary<CGui, int>();

		/// <summary>
		/// Widgets keep their default layout (the scene held it), so many overlap: the widget pressed
		/// is first moved to a spot of its own, as the scene would have placed it (one of 24, none
		/// held by another widget of its screen).
		/// </summary>
		public static void Place(CGui widget)
		{
			if (!s_spots.TryGetValue(widget, out int spot))
			{
				spot = s_spots.Count % 24;
				while (s_spots.Any(kv => kv.Value == spot && kv.Key.GetScreen() == widget.GetScreen()))
					spot = (spot + 1) % 24;
				s_spots[widget] = spot;
			}
			Vector2 size = new Vector2(Screen.width, Screen.height) / G.m_guiToScreen;
			widget.CalculateGuiRect();
			widget.SetGuiPos(new Vector2(size.x * (spot % 4 * 2 + 1) / 8, size.y * (spot / 4 * 2 + 1) / 12));
		}

		/// <summary>
		/// Hovers the widget, then presses and releases the left button over it; first moved to a
		/// spot of its own unless its screen lays it out apart (as the lines of a list).
		/// </summary>
		public static void Click(CGui widget, bool place = true)
		{
			WaitFor(() => !widget.GetScreen().IsInputLocked() && widget.GetScreen().IsActive(true));
			if (place)
				Place(widget);
			ClickAt(widget.GetRect().center);
		}

		/// <summary>Hovers the gui point, then presses and releases the left button there.</summary>
		public static void ClickAt(Vector2 guiPos)
		{
			MouseAtGui(guiPos);
			Step(2);
			Input.SetMouseButton(0, true);
			Step();
			Input.SetMouseButton(0, false);
			Step();
		}

		/// <summary>Opens a drop-down list and clicks the line of that text.</summary>
		public static void Choose(CGuiDropDownList list, string text)
		{
			Click(list);
			Rect r = list.GetRect();
			ClickAt(new Vector2(r.center.x, r.y - (list.m_texts.IndexOf(text) + 0.5f) * list.m_textListSize));
			Step();
		}

		/// <summary>Holds a mouse button over world points, some frames on each.</summary>
		public static void Hold(int button, int frames, params Vector2[] world)
		{
			MouseAtWorld(world[0]);
			Step();
			Input.SetMouseButton(button, true);
			foreach (Vector2 w in world)
			{
				for (int i = 0; i < frames; i++)
				{
					MouseAtWorld(w);
					Step();
				}
			}
			Input.SetMouseButton(button, false);
			Step(2);
		}

		/// <summary>Presses a key for one frame, then releases it.</summary>
		public static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			Step();
			Input.SetKey(key, false);
			Step();
		}

		/// <summary>Selects the bar slot of an item with its number key.</summary>
		public static void Select(CItem item)
		{
			CStack stack = SItems.Inst.GetStack(item);
			int slot = SItems.Inst.GetItemBarSlot(stack);
			if (slot < 0 || slot > 9)
			{
				// Slots past 9 have no key: the stack goes to the last keyed slot.
				SItems.Inst.RemoveItemFromBar(stack);
				SItems.Inst.SetItemToBar(stack, slot = 9);
			}
			Press(slot == 9 ? KeyCode.Alpha0 : KeyCode.Alpha1 + slot);
			Assert.Same(item, SItems.Inst.GetItemSelected());
		}

		/// <summary>A field of the object, of any access, read by reflection.</summary>
		public static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		public static AudioSource Music => Field<AudioSource>(SSingletonMono<SAudio>.Inst, "m_music");

		public static string SavePath(string name) => Path.Combine(DataPath, name + ".save");

		/// <summary>Brings the game to Home from the launcher or a game in progress.</summary>
		public static void ToHome()
		{
			Start();
			if (SScreenLauncher.Inst.IsActive(false))
				Click(SScreenLauncher.Inst.m_btPlay);
			if (SGame.Playing)
			{
				SSingleton<SGame>.Inst.QuitGame();
				SScreenHome.Inst.Activate();
			}
			WaitFor(() => SScreenHome.Inst.IsActive(true));
		}

		/// <summary>A game in progress: without one, a new game (Normal) is started from Home.</summary>
		public static void Playing()
		{
			Start();
			if (SGame.Playing)
				return;
			ToHome();
			Click(SScreenHome.Inst.m_btNew);
			WaitFor(() => SScreenChooseDifficulty.Inst.IsActive(true));
			Click(SScreenChooseDifficulty.Inst.m_btNormal);
			WaitFor(() => SGame.Playing && !SScreenLoading.Inst.IsActive(false), 300);
		}

		/// <summary>A game in progress, past its intro.</summary>
		public static void PastIntro()
		{
			Playing();
			Step(2);
			if (SGame.Cinematic)
				Press(KeyCode.Escape);
			WaitFor(() => !SGame.Cinematic);
		}

		/// <summary>
		/// Lays out the widgets as the scene did, away from the cells around the player: the bar
		/// along the bottom, the stock at the upper left, the recipes to the left, the buttons in
		/// the corners.
		/// </summary>
		public static void Layout()
		{
			SScreenInventory inv = SScreenInventory.Inst;
			inv.m_btOpenInventory.m_parentAnchor = inv.m_btOpenInventory.m_coordsOrigin = EAnchor.LowerRight;
			inv.m_btOpenInventory.SetXY(0, 0);
			SScreenHud.Inst.m_btMenu.m_parentAnchor = SScreenHud.Inst.m_btMenu.m_coordsOrigin = EAnchor.UpperRight;
			SScreenHud.Inst.m_btMenu.SetXY(0, 0);
			inv.m_guiItemsBar.m_parentAnchor = EAnchor.LowerLeft;
			inv.m_guiItemsBar.SetXY(0, 0);
			inv.m_panelStock.m_parentAnchor = inv.m_panelStock.m_coordsOrigin = EAnchor.UpperLeft;
			inv.m_stockScroll.m_parentAnchor = inv.m_stockScroll.m_coordsOrigin = EAnchor.UpperLeft;
			inv.m_panelStock.m_width = 760;
			inv.m_stockScroll.m_size.x = 740;
			inv.m_stockScroll.SetXY(10, -60);
			SScreenCrafting.Inst.m_panelCraft.m_x = SScreenCrafting.Inst.m_panelScroll.m_x = -700;
		}
	}

	/// <summary>The inventory, the bar and the selection, put back on Dispose.</summary>
	public class KeptInventory : IDisposable
	{
		readonly (CStack stack, int nb)[] m_inventory = G.m_inventoryItems.Select(s => (s, s.m_nb)).ToArray();
		readonly CStack[] m_bar = (CStack[])G.m_itemsBarStacks.Clone();
		readonly CStack m_selected = G.m_itemSelected;

		public virtual void Dispose()
		{
			G.m_inventoryItems.Clear();
			foreach ((CStack stack, int nb) in m_inventory)
			{
				stack.m_nb = nb;
				G.m_inventoryItems.Add(stack);
			}
			Array.Copy(m_bar, G.m_itemsBarStacks, m_bar.Length);
			G.m_itemSelected = m_selected;
		}
	}
}
