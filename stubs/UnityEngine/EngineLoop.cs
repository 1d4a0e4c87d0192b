// Stand-in for the engine: the frame loop (EngineLoop, host/test-facing) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<Object> s_toDestroy = new List<Object>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static bool s_focusSent;

		public static bool QuitRequested { get; internal set; }

		public static void Run()
		{
			Stopwatch sw = Stopwatch.StartNew();
			double next = 0.0;
			while (!QuitRequested)
			{
				Step();
				next += Time.RawFrameTime;
				double wait = next - sw.Elapsed.TotalSeconds;
				if (wait > 0.0)
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
				else if (wait < -1.0)
					next = sw.Elapsed.TotalSeconds;
			}
		}

		public static void Step()
		{
			Time.Advance();
			Input.NextFrame();
			List<MonoBehaviour> all = Behaviours();
			if (!s_focusSent)
			{
				s_focusSent = true;
				Send(all, "OnApplicationFocus", false, true);
			}
			foreach (MonoBehaviour mb in all)
				if (!mb.m_started && Runnable(mb))
				{
					mb.m_started = true;
					mb.SendMessageNow("Start");
				}
			Send(all, "Update", true, null);
			ParticleSystem.SimulateAll(Time.deltaTime);
			RunCoroutines();
			Send(all, "LateUpdate", true, null);
			Send(all, "OnGUI", true, null);
			ProcessDestroy();
		}

		static bool Runnable(MonoBehaviour mb) => !mb.m_destroyed && mb.m_awoken && mb.m_go.activeInHierarchy;

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> res = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.s_all)
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour mb)
						res.Add(mb);
			return res;
		}

		static void Send(List<MonoBehaviour> all, string method, bool startedOnly, object arg)
		{
			foreach (MonoBehaviour mb in all)
				if (Runnable(mb) && (!startedOnly || mb.m_started) && Messages.Has(mb, method))
					mb.SendMessageNow(method, arg);
		}

		internal static void SendQuit()
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.m_destroyed)
					mb.SendMessageNow("OnApplicationQuit");
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_lastFrame == Time.frameCount)
					continue;
				if (co.m_owner.m_destroyed || !co.m_owner.m_go.activeInHierarchy)
				{
					Finish(co);
					continue;
				}
				object w = co.m_wait;
				if (w is WaitForSeconds && Time.time < co.m_waitUntil)
					continue;
				if (w is Coroutine inner && !inner.m_done)
					continue;
				Advance(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void Advance(Coroutine co)
		{
			co.m_lastFrame = Time.frameCount;
			while (!co.m_done)
			{
				IEnumerator e = co.m_stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					Finish(co);
					return;
				}
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested)
				{
					co.m_stack.Push(nested);
					continue;
				}
				co.m_wait = y;
				if (y is WaitForSeconds ws)
					co.m_waitUntil = Time.time + ws.m_seconds;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			co.m_owner.m_coroutines.Remove(co);
			foreach (Coroutine waiting in s_coroutines.ToArray())
				if (waiting.m_wait == co && !waiting.m_done && waiting.m_lastFrame != Time.frameCount)
					Advance(waiting);
		}

		static void ProcessDestroy()
		{
			while (s_toDestroy.Count > 0)
			{
				Object[] list = s_toDestroy.ToArray();
				s_toDestroy.Clear();
				foreach (Object o in list)
				{
					if (o.m_destroyed)
						continue;
					if (o is GameObject go)
						go.DestroyNow();
					else if (o is Transform t)
						t.m_go.DestroyNow();
					else if (o is Component c)
					{
						if (c is MonoBehaviour mb)
							mb.OnDestroyed(c.m_go.activeInHierarchy);
						c.m_go.m_components.Remove(c);
						c.m_destroyed = true;
					}
					else
						o.m_destroyed = true;
				}
			}
		}
	}

	public static class Time
	{
		const float MaximumDeltaTime = 0.3333333f;
		static float s_timeScale = 1f;

		public static int frameCount { get; private set; }
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale
		{
			get => s_timeScale;
			set => s_timeScale = Math.Max(0f, value);
		}

		internal static float RawFrameTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

		internal static void Advance()
		{
			float dt = RawFrameTime;
			frameCount++;
			realtimeSinceStartup += dt;
			deltaTime = Math.Min(dt, MaximumDeltaTime) * s_timeScale;
			time += deltaTime;
		}
	}
}
