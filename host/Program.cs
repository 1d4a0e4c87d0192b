using UnityEngine;

/// <summary>
/// The start: builds the scene and runs frames until Application.Quit. Without Steam the launch
/// stops at the Steam message, so only a few dozen frames run before the program ends.
/// </summary>
internal static class Program
{
	private const int FramesWithoutSteam = 30;

	private static int Main()
	{
		Scene.Build();
		if (SteamManager.Initialized || G.m_skipSteam)
		{
			EngineLoop.Run();
		}
		else
		{
			for (int i = 0; i < FramesWithoutSteam && !EngineLoop.QuitRequested; i++)
				EngineLoop.Step();
		}
		return 0;
	}
}
