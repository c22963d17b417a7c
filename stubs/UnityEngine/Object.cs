// Stand-in for the Unity engine's object model: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		private string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		// A destroyed object compares equal to null and converts to false, as in Unity.
		internal static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && Dead(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { if (!Dead(o)) Player.Destroy(o); }

		public static Object Instantiate(Object original)
		{
			// A component passed here gets a shallow copy that still points at the same game
			// object but is not attached to it, unlike Unity, which clones the whole game object
			// and returns the copied component.
			return original is GameObject go ? GameObject.Clone(go, null, new Dictionary<Object, Object>()) : (Object)original.MemberwiseClone();
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Player.Find(typeof(T), false).Cast<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset = Player.loadingAsset;
		private bool _active = true;
		public string tag = "Untagged";
		public Transform transform { get; internal set; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			if (!asset) Player.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			bool was = activeInHierarchy;
			_active = value;
			Player.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			// A RectTransform takes the place of the plain Transform.
			if (c is Transform t)
			{
				t.Take(transform);
				components.Remove(transform);
				transform = t;
			}
			Attach(c);
			if (!Player.building && !asset && activeInHierarchy) Player.Wake(c);
			return c;
		}

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (!asset) Player.components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}
		private void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(components.Where(c => !c.destroyed).OfType<T>());
			foreach (Transform child in transform.children) child.gameObject.Collect(found, includeInactive);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in Player.objects.ToArray())
			{
				if (go.name != path[0] || !go.activeInHierarchy || (path.Length > 1 && go.transform.parent != null)) continue;
				Transform t = go.transform.FindChild(string.Join("/", path.Skip(1)));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that no active object carries gives null, and undefined tags are not checked,
			// unlike Unity, which throws for a tag that is not defined.
			return Player.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only a MeshRenderer is added here, unlike Unity, which also adds a MeshFilter and a
			// matching collider.
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = "Default-Material" };
			return go;
		}

		/// <summary>Calls the method on every MonoBehaviour of this object, converting the argument to its parameter's type.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
			{
				var m = b.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (m == null) continue;
				received = true;
				var ps = m.GetParameters();
				// A string argument is converted to the parameter's type with the invariant
				// culture, unlike Unity, which passes the value without converting it.
				object[] args = ps.Length == 0 ? null : new[] { value is string s && ps[0].ParameterType != typeof(string) ? Convert.ChangeType(s, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : value };
				Player.Invoke(b, m, args);
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			// The copy keeps the source's name, unlike Unity, which appends (Clone) to the name of
			// the instantiated root.
			GameObject copy = new GameObject(source.name) { tag = source.tag, _active = source._active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.Take(source.transform, false);
			copy.transform.SetParent(parent, false);
			// A RectTransform on the source becomes a plain Transform, since the copy starts with
			// one and transforms are skipped here, so sizeDelta and anchors are lost, unlike
			// Unity, which clones the RectTransform.
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				Component cc = c.Copy();
				map[c] = cc;
				copy.Attach(cc);
			}
			foreach (Transform child in source.transform.children.ToArray()) Clone(child.gameObject, copy.transform, map);
			if (parent != null) return copy;
			// Fields pointing inside the copied tree point at the copies, as Unity remaps them.
			foreach (Component cc in map.Values.OfType<Component>())
				foreach (var f in Player.Fields(cc.GetType()))
					if (f.GetValue(cc) is Object o && map.TryGetValue(o, out Object to)) f.SetValue(cc, to);
			if (copy.activeInHierarchy) Player.ActiveChanged(copy, false);
			return copy;
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }

		internal virtual Component Copy()
		{
			Component c = (Component)MemberwiseClone();
			c.awoken = c.started = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) Player.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void Take(Transform from, bool links = true)
		{
			localPosition = from.localPosition; localRotation = from.localRotation; localScale = from.localScale;
			if (!links) return;
			_parent = from._parent;
			if (_parent != null) _parent.children[_parent.children.IndexOf(from)] = this;
			children = from.children;
			foreach (Transform c in children) c._parent = this;
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 p = position;
			Quaternion r = rotation;
			if (_parent != null) _parent.children.Remove(this);
			_parent = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays) { position = p; rotation = r; }
			if (was != gameObject.activeInHierarchy) Player.ActiveChanged(gameObject, was);
		}

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(lossyScale, p) + position; }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, q = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>Finds a child, active or not, by name or by path.</summary>
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/').Where(s => s.Length > 0))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		internal override Component Copy() { return new Transform(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta, anchoredPosition;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);

		/// <summary>The size: sizeDelta plus the part of the parent's rect between the anchors.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				if (parent is RectTransform p) size += Vector2.Scale(anchorMax - anchorMin, new Vector2(p.rect.width, p.rect.height));
				// There is no pivot here, so the rect is always centred, as with Unity's default
				// pivot of (0.5, 0.5).
				return new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
			}
		}
	}
}
