// Stand-in for the Steam client API (Steamworks.NET Callback<T>): a stats-received handler is called at once when signed in.
namespace Steamworks
{
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		/// <summary>
		/// For UserStatsReceived_t the signed-in stand-in client already holds the user's stats, so
		/// func is called at once with them.
		/// </summary>
		public static Callback<T> Create(DispatchDelegate func)
		{
			if (typeof(T) == typeof(UserStatsReceived_t) && SteamAPI.ClientSignedIn)
				func(default(T));
			return new Callback<T>();
		}
	}
}
