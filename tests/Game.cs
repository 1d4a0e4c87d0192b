using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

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
		/// is first moved to a spot of its own, as the scene would have placed it.
		/// </summary>
		public static void Place(CGui widget)
		{
			if (!s_spots.TryGetValue(widget, out int spot))
				s_spots[widget] = spot = s_spots.Count % 24;
			Vector2 size = new Vector2(Screen.width, Screen.height) / G.m_guiToScreen;
			widget.CalculateGuiRect();
			widget.SetGuiPos(new Vector2(size.x * (spot % 4 * 2 + 1) / 8, size.y * (spot / 4 * 2 + 1) / 12));
		}

		/// <summary>Hovers the widget, then presses and releases the left button over it.</summary>
		public static void Click(CGui widget)
		{
			WaitFor(() => !widget.GetScreen().IsInputLocked() && widget.GetScreen().IsActive(true));
			Place(widget);
			MouseAtGui(widget.GetRect().center);
			Step(2);
			Input.SetMouseButton(0, true);
			Step();
			Input.SetMouseButton(0, false);
			Step();
		}

		/// <summary>Presses a key for one frame, then releases it.</summary>
		public static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			Step();
			Input.SetKey(key, false);
			Step();
		}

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
	}
}
