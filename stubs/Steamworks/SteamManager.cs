// Stand-in for the SteamManager component of the Steamworks.NET sample: reports whether the Steam client started.
public static class SteamManager
{
	/// <summary>True only when the Steam stand-in is signed in (set by tests only).</summary>
	public static bool Initialized
	{
		get { return Steamworks.SteamAPI.Init(); }
	}
}
