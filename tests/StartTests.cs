using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace GameTests
{
	/// <summary>Runs a class's tests in the order they are written.</summary>
	public class ByDeclaration : ITestCaseOrderer
	{
		public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
		{
			return testCases.OrderBy(t => t.TestMethod.Method.ToRuntimeMethod().MetadataToken);
		}
	}

	[Collection("1 Start")]
	[TestCaseOrderer("GameTests.ByDeclaration", "Tests")]
	public class StartTests
	{
		[Fact]
		public async Task WithoutSteamStartStopsAtMessage()
		{
			string dir = Path.Combine(Game.DataPath, "nosteam");
			Directory.CreateDirectory(dir);
			ProcessStartInfo psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "host.dll"));
			psi.Environment["GAME_PERSISTENT_DATA_PATH"] = dir;
			using Process p = Process.Start(psi);
			Task<string> errors = p.StandardError.ReadToEndAsync();
			string output = await p.StandardOutput.ReadToEndAsync();
			Assert.True(p.WaitForExit(60000));
			Assert.Contains("- Application launched", output);
			Assert.Contains("Steam initialized: False", output);
			Assert.Contains("Steam not initialized.\n\nPlease launch the game from your Steam client.", output.Replace("\r", ""));
			Assert.DoesNotContain("- Init application", output);
			Assert.DoesNotContain("Exception", await errors);
		}

		[Fact]
		public void LauncherOptionsThenPlayOpensHome()
		{
			Game.Start();
			SScreenLauncher launcher = SScreenLauncher.Inst;
			FieldInfo frame = typeof(SScreen).GetField("m_activationFrame", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.Equal(11, (int)frame.GetValue(launcher));
			Assert.True(SSingleton<SInputs>.IsAnchored && SSingleton<SWorldDll>.IsAnchored && SSingleton<SWorld>.IsAnchored);
			Assert.Equal("1920x1080", launcher.m_btResolution.m_texts[0]);

			// Opens the list, then picks its fifth line: 1280x720
			Game.Click(launcher.m_btResolution);
			Rect box = launcher.m_btResolution.GetRect();
			Game.MouseAtGui(box.center - Vector2.up * (4.5f * launcher.m_btResolution.m_textListSize + 0.5f * box.height));
			Game.Step(2);
			Input.SetMouseButton(0, true);
			Game.Step();
			Input.SetMouseButton(0, false);
			Game.Step();
			SDataOptions options = SSingleton<SDataOptions>.Inst;
			Assert.Equal(1280, options.ResX);
			Assert.Equal(720, options.ResY);
			Assert.Equal("1280x720", launcher.m_btResolution.m_text);

			bool full = options.FullScreen;
			Game.Click(launcher.m_btFullscreen);
			Assert.Equal(!full, options.FullScreen);
			string prefs = File.ReadAllText(Path.Combine(Game.DataPath, "prefs.txt"));
			Assert.Contains("ResX\t1280", prefs);
			Assert.Contains("FullScreen\t" + (full ? 0 : 1), prefs);

			Game.Click(launcher.m_btPlay);
			Assert.Equal((1280, 720, !full), (Screen.width, Screen.height, Screen.fullScreen));
			Game.WaitFor(() => SScreenHome.Inst.IsActive(true));
			int build = int.Parse(Resources.Load<TextAsset>("build_version").text) + 1;
			Assert.Contains("(build " + build + ")", SScreenHome.Inst.m_txtVersion.m_str.Str);
			AudioSource music = SSingletonMono<SAudio>.Inst.transform.Find("Music").GetComponent<AudioSource>();
			Assert.Equal("Menu", music.clip.name);
			Assert.True(music.isPlaying);
			Game.AssertNoException();
		}

		[Fact]
		public void HelpCreditsAndBack()
		{
			Game.ToHome();
			Game.Click(SScreenHome.Inst.m_btHelp);
			Game.WaitFor(() => SScreenHelp.Inst.IsActive(true));
			Assert.True(G.m_isPaused);
			Assert.StartsWith("Move left and right with", SScreenHelp.Inst.m_txtHelp.m_str.Str);

			Game.Click(SScreenHelp.Inst.m_btCredits);
			Game.WaitFor(() => SScreenCredits.Inst.IsActive(true));
			Assert.Contains("CREDITS", SScreenCredits.Inst.m_txtCredits.m_str.Str);
			Game.Press(KeyCode.Escape);
			Assert.False(SScreenCredits.Inst.IsActive(false));
			Assert.True(SScreenHelp.Inst.IsActive(false));

			Game.Click(SScreenHelp.Inst.m_btBack);
			Assert.False(SScreenHelp.Inst.IsActive(false));
			Assert.False(G.m_isPaused);
			Assert.True(SScreenHome.Inst.IsActive(true));
			Game.AssertNoException();
		}

		[Fact]
		public void SoundOptionsAndLoopFade()
		{
			Game.ToHome();
			SDataOptions options = SSingleton<SDataOptions>.Inst;
			AudioSource music = SSingletonMono<SAudio>.Inst.transform.Find("Music").GetComponent<AudioSource>();
			options.SoundVolume = 0.5f;
			Game.WaitFor(() => music.volume == SAudio.MusicVolume * 0.5f, 5);
			options.Sound = false;
			Game.WaitFor(() => music.volume == 0, 5);
			options.Sound = true;
			options.SoundVolume = 1;

			// A loop is kept up by PlayLoop each frame, then fades out and stops once not called
			for (int i = 0; i < 20; i++)
			{
				GSounds.laser.PlayLoop(Vector2.zero);
				Game.Step();
			}
			AudioSource loop = GSounds.laser.m_loopAudioSource;
			Assert.True(loop.isPlaying && loop.volume > 0.9f);
			Game.StepFor(1f);
			Assert.False(loop.isPlaying || loop.gameObject.activeSelf);
			Game.AssertNoException();
		}
	}
}
