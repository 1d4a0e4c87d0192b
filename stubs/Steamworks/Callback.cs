// Stand-in for the Steam client API (Steamworks.NET Callback<T>): registered handlers kept alive and called in process.
using System.Collections.Generic;

namespace Steamworks
{
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private static readonly List<Callback<T>>	s_registered	= new List<Callback<T>>();
		private DispatchDelegate					m_func;

		/// <summary>
		/// Registers func. For UserStatsReceived_t the signed-in stand-in client already holds the
		/// user's stats, so func is called at once with them.
		/// </summary>
		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> cb = new Callback<T>();
			cb.m_func = func;
			s_registered.Add(cb);
			if (typeof(T) == typeof(UserStatsReceived_t) && SteamAPI.ClientSignedIn)
				func(default(T));
			return cb;
		}

		internal static void Dispatch(T param)
		{
			foreach (Callback<T> cb in s_registered.ToArray())
			{
				cb.m_func(param);
			}
		}
	}
}
