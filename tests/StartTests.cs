/*
 * Covers start-up: a child host run without Steam must stop at its message, the launcher's
 * resolution and fullscreen choices must reach the screen when Play is pressed, and help and
 * credits must open and close with pausing. The child process gets its own persistent data folder
 * through an environment variable, so it does not use this run's data. The tests are ordered by
 * ByDeclaration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace GameTests
{
	[Collection("1 Start")]
	[TestCaseOrderer("GameTests.ByDeclaration", "Tests")]
	public class StartTests
	{
		[Fact]
		public async Task WithoutSteamStartStopsAtMessage()
		{
			string dir = Path.Combine(Game.DataPath, "nosteam");
			Directory.CreateDirectory(dir);
			// Falls back to "dotnet" on the path when the host path variable is not set.
			ProcessStartInfo psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "host.dll"));
			psi.Environment["GAME_PERSISTENT_DATA_PATH"] = dir;
			using Process p = Process.Start(psi);
			// Stderr is read concurrently with stdout so neither pipe fills and blocks the child.
			Task<string> errors = p.StandardError.ReadToEndAsync();
			string output = await p.StandardOutput.ReadToEndAsync();
			// A child still running after 60 s fails the test.
			Assert.True(p.WaitForExit(60000));
			Assert.Contains("- Application launched", output);
			Assert.Contains("Steam initialized: False", output);
			// Carriage returns are removed so the check also holds with Windows line endings.
			Assert.Contains("Steam not initialized.\n\nPlease launch the game from your Steam client.", output.Replace("\r", ""));
			Assert.DoesNotContain("- Init application", output);
			Assert.DoesNotContain("Exception", await errors);
		}

		[Fact]
		public void LauncherOptionsThenPlayOpensHome()
		{
			Game.Start();
			SScreenLauncher launcher = SScreenLauncher.Inst;
			Assert.Equal("1920x1080", launcher.m_btResolution.m_texts[0]);

			Game.Choose(launcher.m_btResolution, "1280x720");
			SDataOptions options = SSingleton<SDataOptions>.Inst;
			Assert.Equal(1280, options.ResX);
			Assert.Equal(720, options.ResY);
			Assert.Equal("1280x720", launcher.m_btResolution.m_text);

			bool full = options.FullScreen;
			Game.Click(launcher.m_btFullscreen);
			Assert.Equal(!full, options.FullScreen);

			Game.Click(launcher.m_btPlay);
			Assert.Equal((1280, 720, !full), (Screen.width, Screen.height, Screen.fullScreen));
			Game.WaitFor(() => SScreenHome.Inst.IsActive(true));
			// The shown build is one above the stored number: a file holding 41 gives "(build
			// 42)".
			int build = int.Parse(Resources.Load<TextAsset>("build_version").text) + 1;
			Assert.Contains("(build " + build + ")", SScreenHome.Inst.m_txtVersion.m_str.Str);
			// A button given only a literal text, as the scene gives one, draws it at its text size.
			CGuiButton link = SScreenHome.Inst.m_txtInfosLink1;
			link.m_text = "Forum";
			// Init is run again after the text change so the button picks up the literal text.
			link.Init(SScreenHome.Inst, Game.Field<CGui>(SScreenHome.Inst, "m_guiRoot"));
			Game.Step();
			Assert.Contains(CMesh<CMeshText>.m_dicoMeshLists[SScreenHome.Inst.GetName()].m_meshes, m => m.m_lastFrameDisplayed == Time.frameCount && m.m_textMesh.text == "Forum" && m.m_textMesh.characterSize > 0);
			// Puts the button's text back to empty once the check is done.
			link.m_text = string.Empty;
			Assert.Equal("Menu", Game.Music.clip.name);
			Assert.True(Game.Music.isPlaying);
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
	}
}
