// Stand-in for the engine: object model (Object, GameObject, Component, Transform, MonoBehaviour, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get => m_name; set => m_name = value ?? ""; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.m_destroyed, bn = b is null || b.m_destroyed;
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && m_destroyed);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj)
		{
			if (obj is null || obj.m_destroyed)
				return;
			EngineLoop.s_toDestroy.Add(obj);
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		static Object Instantiate(Object original)
		{
			if (original is null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return go.Clone(null);
			if (original is Component c)
			{
				GameObject clone = c.gameObject.Clone(null);
				int idx = c.gameObject.m_components.IndexOf(c);
				return clone.m_components[idx];
			}
			Object o = (Object)original.MemberwiseClone();
			o.name = original.name + "(Clone)";
			return o;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> res = new List<T>();
			// Only components of active GameObjects are gathered, so
			// FindObjectsOfType<GameObject>() and other non-component types give an empty array in
			// this stub, unlike Unity, which also returns active GameObjects.
			foreach (GameObject go in GameObject.s_all)
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
					if (c is T t)
						res.Add(t);
			}
			return res.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_all = new List<GameObject>();
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		Transform m_transform;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_transform = new Transform();
			m_transform.m_go = this;
			m_components.Add(m_transform);
			if (!asset)
				s_all.Add(this);
		}

		public Transform transform => m_transform;
		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which logs an error for a layer outside
		/// 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset)
					return false;
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_go.m_activeSelf)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (value == m_activeSelf)
				return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive)
				m_transform.PropagateActive(isActive);
		}

		/// <summary>
		/// Matches the whole name only, so a name containing '/' is not walked as a hierarchy path
		/// here, unlike Unity's GameObject.Find, which treats '/' as a path separator.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in s_all)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
				return m_transform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
				throw new ArgumentException("AddComponent: invalid type " + type);
			if (typeof(Renderer).IsAssignableFrom(type) && GetComponent(type) is Component existing && existing.GetType() == type)
				return existing;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			if (c is MonoBehaviour)
				Serializer.FillFields(c);
			m_components.Add(c);
			c.OnAdded();
			if (c is MonoBehaviour mb && activeInHierarchy)
				mb.Activate();
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> res = new List<T>();
			m_transform.Collect(res, includeInactive);
			return res.ToArray();
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject clone = new GameObject(parent == null ? name + "(Clone)" : name, false);
			clone.m_activeSelf = m_activeSelf;
			clone.layer = layer;
			Transform t = clone.m_transform;
			t.m_localPosition = m_transform.m_localPosition;
			t.m_localRotation = m_transform.m_localRotation;
			t.m_localScale = m_transform.m_localScale;
			if (parent != null)
				t.SetParentNoActivate(parent);
			for (int i = 1; i < m_components.Count; i++)
			{
				Component c = m_components[i].CloneComponent();
				c.m_go = clone;
				clone.m_components.Add(c);
			}
			foreach (Transform child in m_transform.m_children)
				child.m_go.Clone(t);
			if (parent == null && clone.activeInHierarchy)
				t.PropagateActive(true);
			return clone;
		}

		internal void DestroyNow()
		{
			if (m_destroyed)
				return;
			foreach (Transform child in m_transform.m_children.ToArray())
				child.m_go.DestroyNow();
			bool active = activeInHierarchy;
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour mb)
					mb.OnDestroyed(active);
				c.m_destroyed = true;
			}
			if (m_transform.m_parent != null)
				m_transform.m_parent.m_children.Remove(m_transform);
			m_destroyed = true;
			s_all.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject => m_go;
		public Transform transform => m_go.transform;
		public override string name { get => m_go.name; set => m_go.name = value; }

		public T GetComponent<T>() => m_go.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);

		internal virtual void OnAdded() { }
		internal virtual Component CloneComponent()
		{
			Component c = (Component)MemberwiseClone();
			c.OnCloned();
			return c;
		}
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		// Nothing here turns a behaviour off.
		public bool enabled => true;
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];

		internal Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
		public Vector3 position
		{
			// World position is built from parent positions and scales only, and parent rotation
			// is ignored in this stub, unlike Unity, where a rotated parent also turns its
			// children's offsets.
			get => m_parent == null ? m_localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_localPosition);
			set => m_localPosition = m_parent == null ? value : Unscale(value - m_parent.position, m_parent.lossyScale);
		}
		public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
		public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
		/// <summary>
		/// Sets the local rotation and has no getter here, unlike Unity, whose eulerAngles is the
		/// world rotation and can be read.
		/// </summary>
		public Vector3 eulerAngles { set => m_localRotation = Quaternion.Euler(value); }

		static Vector3 Unscale(Vector3 v, Vector3 s) => new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			bool wasActive = m_go.activeInHierarchy;
			Vector3 world = position;
			SetParentNoActivate(p);
			if (worldPositionStays)
				position = world;
			bool isActive = m_go.activeInHierarchy;
			if (wasActive != isActive)
				PropagateActive(isActive);
		}
		internal void SetParentNoActivate(Transform p)
		{
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null)
				p.m_children.Add(this);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_children)
					if (c.m_go.name == part) { found = c; break; }
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);

		internal void PropagateActive(bool active)
		{
			foreach (Component c in m_go.m_components.ToArray())
				if (c is MonoBehaviour mb)
				{
					if (active)
						mb.Activate();
					else
					{
						mb.StopAllCoroutines();
						if (mb.m_awoken)
							mb.SendMessageNow("OnDisable");
					}
				}
			foreach (Transform child in m_children.ToArray())
				if (child.m_go.m_activeSelf)
					child.PropagateActive(active);
		}

		internal void Collect<T>(List<T> res, bool includeInactive)
		{
			if (!includeInactive && !m_go.activeInHierarchy && !m_go.m_isAsset)
				return;
			foreach (Component c in m_go.m_components)
				if (c is T t)
					res.Add(t);
			foreach (Transform child in m_children)
				child.Collect(res, includeInactive);
		}

		internal override Component CloneComponent() => throw new InvalidOperationException();
	}

	public sealed class WaitForSeconds
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_waitUntil;
		internal bool m_done;
		internal int m_lastFrame;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;
		internal List<Coroutine> m_coroutines = new List<Coroutine>();

		internal void Activate()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				SendMessageNow("Awake");
				if (m_destroyed || !m_go.activeInHierarchy)
					return;
			}
			SendMessageNow("OnEnable");
		}

		internal void OnDestroyed(bool active)
		{
			if (active && m_awoken)
				SendMessageNow("OnDisable");
			if (m_awoken)
				SendMessageNow("OnDestroy");
			StopAllCoroutines();
		}

		internal override void OnCloned()
		{
			m_awoken = false;
			m_started = false;
			m_coroutines = new List<Coroutine>();
		}

		internal void SendMessageNow(string method, params object[] args) => Messages.Send(this, method, args);

		/// <summary>
		/// Starts the routine and runs its first step even when the GameObject is inactive, unlike
		/// Unity, which logs an error and does not start a coroutine on an inactive object.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_owner = this };
			co.m_stack.Push(routine);
			m_coroutines.Add(co);
			EngineLoop.s_coroutines.Add(co);
			EngineLoop.Advance(co);
			return co;
		}
		internal void StopAllCoroutines()
		{
			foreach (Coroutine co in m_coroutines)
				co.m_done = true;
			m_coroutines.Clear();
		}
	}

	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string method)
		{
			if (s_cache.TryGetValue((type, method), out MethodInfo mi))
				return mi;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == method && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (method == "OnApplicationFocus" ? 1 : 0))
					{
						mi = m;
						break;
					}
				if (mi != null)
					break;
			}
			s_cache[(type, method)] = mi;
			return mi;
		}

		internal static bool Has(MonoBehaviour mb, string method) => Find(mb.GetType(), method) != null;

		internal static void Send(MonoBehaviour mb, string method, object[] args)
		{
			MethodInfo mi = Find(mb.GetType(), method);
			if (mi == null)
				return;
			int n = mi.GetParameters().Length;
			object[] a = n == 0 ? null : (args != null && args.Length >= 1 ? new[] { args[0] } : new object[] { null });
			try
			{
				object r = mi.Invoke(mb, a);
				if (r is IEnumerator e && mi.ReturnType == typeof(IEnumerator))
					mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException ?? ex);
			}
		}
	}

#pragma warning disable SYSLIB0050
	static class Serializer
	{
		internal static void FillFields(object obj) => Fill(obj, 0);

		static void Fill(object obj, int depth)
		{
			if (depth > 8)
				return;
			foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = f.FieldType;
				if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(obj) != null)
					continue;
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(obj, Activator.CreateInstance(t));
					continue;
				}
				if (!t.IsClass || t.IsArray || t.IsAbstract || t.IsGenericType || (t.Namespace ?? "").StartsWith("System")
					|| typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
					|| (t.Attributes & TypeAttributes.Serializable) == 0)
					continue;
				if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
					continue;
				object v = Activator.CreateInstance(t, true);
				f.SetValue(obj, v);
				Fill(v, depth + 1);
			}
		}
	}
}
