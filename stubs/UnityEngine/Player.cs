// Stand-in for the Unity player loop: scenes, the script lifecycle, coroutines, game time and the host's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;        // resumes in this frame's coroutine pass, or at its end
		internal float until = -1; // WaitForSeconds
		internal bool endOfFrame;
	}

	/// <summary>The host's side of the stand-in player.</summary>
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> _destroyQueue = new List<Object>();
		private static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
		private static int _pendingLevel = -1;
		private static bool _pastEnd = true;
		private static float _fixedTime;
		internal static bool building, loadingAsset;

		/// <summary>Folder that Resources.Load reads.</summary>
		public static string ResourcesPath = "Resources";
		public static bool Quitting { get; internal set; }

		public static void RegisterScene(int index, Action build) { _scenes[index] = build; }

		/// <summary>Destroys the current scene and builds scene <paramref name="index"/>; then its active objects wake in creation order.</summary>
		public static void LoadScene(int index)
		{
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToArray()) Destroy(go);
			DestroyQueued();
			objects.Clear(); components.Clear(); coroutines.Clear();
			_pendingLevel = -1;
			building = true;
			try { _scenes[index](); }
			finally { building = false; }
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) if (!c.awoken) Wake(c);
		}

		/// <summary>Resets time, input, the screen and the quit flag, as a new start of the player.</summary>
		public static void Reset()
		{
			Time.time = 0; Time.frameCount = 0; _fixedTime = 0; Quitting = false;
			Input.Clear();
			Screen.SetPicture(640, 480, null);
		}

		/// <summary>
		/// Unlike Unity, this frame has no LateUpdate and no rendering step: Start runs for
		/// behaviours not yet started, fixed steps catch up with game time, then come Update, the
		/// coroutine pass, end-of-frame coroutines, queued destroys and any level asked for through
		/// LoadLevel.
		/// </summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			_pastEnd = false;
			Input.NextFrame();
			for (int i = 0; i < components.Count; i++)
				if (Live(components[i]) && !components[i].started) { components[i].started = true; Call(components[i], "Start"); }
			while (_fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				_fixedTime += Time.fixedDeltaTime;
				ForLive("FixedUpdate");
			}
			ForLive("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.endOfFrame && c.frame <= Time.frameCount && Time.time >= c.until && coroutines.Contains(c)) Step(c);
			_pastEnd = true;
			foreach (Coroutine c in coroutines.ToArray())
				if (c.endOfFrame && c.frame <= Time.frameCount && coroutines.Contains(c)) Step(c);
			DestroyQueued();
			if (_pendingLevel >= 0) LoadScene(_pendingLevel);
		}

		/// <summary>Runs frames for that much game time.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f && !Quitting; t += Time.deltaTime) Frame();
		}

		private static void ForLive(string method)
		{
			for (int i = 0; i < components.Count; i++)
				if (Live(components[i]) && components[i].started) Call(components[i], method);
		}

		private static bool Live(Component c)
		{
			return c is Behaviour b && !c.destroyed && c.awoken && b.enabled && c.gameObject.activeInHierarchy;
		}

		internal static void LoadLevel(int index) { _pendingLevel = index; }

		// Lifecycle

		internal static void Wake(Component c)
		{
			if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
			if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
		}

		/// <summary>Wakes or puts to sleep the tree below an object whose activeInHierarchy may have changed.</summary>
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || building || go.asset) return;
			foreach (Component c in go.components.ToArray())
			{
				if (now) Wake(c);
				else if (c.awoken)
				{
					if (c is Behaviour b && b.enabled) Call(c, "OnDisable");
					coroutines.RemoveAll(r => r.owner == c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, was);
		}

		internal static void Destroy(Object o) { if (!_destroyQueue.Contains(o)) _destroyQueue.Add(o); }

		private static void DestroyQueued()
		{
			while (_destroyQueue.Count > 0)
			{
				Object o = _destroyQueue[0];
				_destroyQueue.RemoveAt(0);
				if (o.destroyed) continue;
				if (o is GameObject go)
				{
					if (go.activeInHierarchy) { go.SetActive(false); }
					if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
					DestroyTree(go);
				}
				else if (o is Component c)
				{
					if (c is Behaviour b && b.enabled && c.awoken && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
				}
				else o.destroyed = true;
			}
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
		}

		private static void DestroyComponent(Component c)
		{
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
			components.Remove(c);
			coroutines.RemoveAll(r => r.owner == c);
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		private static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { coroutines.Remove(c); return; }
			object y = c.routine.Current;
			c.endOfFrame = y is WaitForEndOfFrame;
			c.frame = Time.frameCount + (c.endOfFrame && !_pastEnd ? 0 : 1);
			c.until = y is WaitForSeconds w ? Time.time + w.seconds : -1;
			if (c.until >= 0) c.frame = 0;
		}

		// Reflection

		private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls a script callback such as Awake or Update; an exception is logged and the player goes on.</summary>
		internal static void Call(Component c, string method)
		{
			Type type = c.GetType();
			if (!_methods.TryGetValue((type, method), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				_methods[(type, method)] = m;
			}
			if (m != null) Invoke(c, m, null);
		}

		internal static void Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				if (m.Invoke(target, args) is IEnumerator e && target is MonoBehaviour b) StartCoroutine(b, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		/// <summary>Scene objects and components of a type; active ones only unless asked.</summary>
		internal static IEnumerable<Object> Find(Type type, bool includeInactive)
		{
			IEnumerable<Object> all = typeof(GameObject).IsAssignableFrom(type) ? objects : (IEnumerable<Object>)components;
			return all.Where(o => type.IsInstanceOfType(o) && !o.destroyed &&
				(includeInactive || (o is GameObject g ? g : ((Component)o).gameObject).activeInHierarchy)).ToList();
		}

		internal static Object[] ArrayOf(Type type, IEnumerable<Object> items)
		{
			Object[] list = items.ToArray();
			Array a = Array.CreateInstance(type, list.Length);
			Array.Copy(list, a, list.Length);
			return (Object[])a;
		}
	}
}
