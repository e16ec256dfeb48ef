// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour and the plain components and assets the game names
// (renderers, camera, canvas, animator, particles, colliders, materials, sprites, textures).
// Nothing is drawn: a sprite is a name and a renderer keeps its values. The life cycle
// (Awake, OnEnable, Start, updates, OnDisable, OnDestroy) is run by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get => objectName; set => objectName = value; }
		public int GetInstanceID() => id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static Object Instantiate(Object original) => Engine.Clone(original, null);
		public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Engine.Clone(original, null, position, rotation);
			return o;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
			Engine.Clone(original, parent, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
		public static void Destroy(Object o, float t = 0) => Engine.Destroy(o, t);
		public static void DontDestroyOnLoad(Object o) => Engine.KeepOnLoad(o);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type t)
		{
			foreach (Component c in Engine.LiveComponents())
				if (t.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) return c;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (Component c in Engine.LiveComponents())
				if (c is T t && c.gameObject.activeInHierarchy) list.Add(t);
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep;
		bool active = true;
		readonly RectTransform rect;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Engine.Created(this);
			// Unity gives a GameObject built this way a plain Transform; here every object gets a
			// RectTransform, so GetComponent<RectTransform>() finds one where Unity would return
			// null.
			rect = new RectTransform { go = this };
			components.Add(rect);
			Engine.Added(rect);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform => rect;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (rect.parent == null || rect.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.SyncHierarchy(this);
		}

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type t)
		{
			foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components) if (!c.destroyed && c is T t) list.Add(t);
			foreach (Transform child in g.rect.children) Collect(child.gameObject, list, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			// The object and its parents are searched whether active or not, unlike Unity, whose
			// GetComponentInParent returns by default only components on active objects.
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// options is never passed on; under RequireReceiver, Unity logs an error when no
			// component on the object has the method.
			foreach (Component c in components.ToArray()) if (!c.destroyed) Engine.CallMessage(c, method, value);
		}
		public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			SendMessage(method, value, options);
			foreach (Transform child in rect.children.ToArray()) child.gameObject.BroadcastMessage(method, value, options);
		}
		public void BroadcastMessage(string method, SendMessageOptions options) => BroadcastMessage(method, null, options);
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, enabledCalled, started;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public Component GetComponent(Type t) => go.GetComponent(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			go.SendMessage(method, value, options);
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
			go.BroadcastMessage(method, value, options);
		internal virtual bool Enabled => true;
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get => on;
			set { if (on == value) return; on = value; Engine.Sync(this); }
		}
		public bool isActiveAndEnabled => on && !destroyed && go.activeInHierarchy;
		internal override bool Enabled => on;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName, object value = null) => Engine.StartCoroutine(this, methodName, value);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);
		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, routine);
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos, localEuler, scale = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Vector3 localScale { get => scale; set => scale = value; }
		public Vector3 localEulerAngles { get => localEuler; set => localEuler = Normalize(value); }
		public Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);
		public Vector3 eulerAngles
		{
			// Parent angles are summed, which matches Unity only for rotation about one axis;
			// Unity composes the rotations.
			get => parentTransform == null ? localEuler : Normalize(parentTransform.eulerAngles + localEuler);
			set => localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles;
		}
		public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
		public Vector3 position
		{
			// Parent rotation is left out: only the parent's position and scale apply, whereas
			// Unity also turns the local position by the parent's rotation. Example: a root parent
			// at (10, 0, 0) with scale 2 and local (1, 1, 0) gives (12, 2, 0), whatever the
			// parent's angles.
			get => parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos);
			set => localPos = parentTransform == null ? value : ToLocal(value - parentTransform.position, parentTransform.lossyScale, localPos);
		}

		static Vector3 Normalize(Vector3 e) => new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
		static float Wrap(float a) { a %= 360; return a < 0 ? a + 360 : a; }
		// A zero scale cannot be inverted: that axis keeps its local value.
		static Vector3 ToLocal(Vector3 d, Vector3 s, Vector3 old) =>
			new Vector3(s.x == 0 ? old.x : d.x / s.x, s.y == 0 ? old.y : d.y / s.y, s.z == 0 ? old.z : d.z / s.z);

		public void SetParent(Transform newParent) => SetParent(newParent, true);
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform) return;
			Vector3 world = position, worldScale = lossyScale, worldEuler = eulerAngles;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				position = world;
				scale = new Vector3(ps.x == 0 ? scale.x : worldScale.x / ps.x, ps.y == 0 ? scale.y : worldScale.y / ps.y, ps.z == 0 ? scale.z : worldScale.z / ps.z);
				eulerAngles = worldEuler;
			}
			Engine.Reparented(this);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}
		public void SetAsLastSibling() => MoveSibling(int.MaxValue);
		public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
		public void SetSiblingIndex(int index) => MoveSibling(index);
		void MoveSibling(int index)
		{
			if (parentTransform == null) return;
			var list = parentTransform.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void Translate(float x, float y, float z = 0) => Translate(new Vector3(x, y, z));
		public void Translate(Vector3 v) => position += v;
		/// <summary>
		/// Adds to the local angles; Unity's Rotate turns about the object's own axes, which gives
		/// a different result once more than one axis is involved.
		/// </summary>
		public void Rotate(float x, float y, float z) => localEulerAngles += new Vector3(x, y, z);
	}

	/// <summary>Every object's transform: the anchored position is the local x and y.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material material { get => mat ??= new Material(); set => mat = value; }
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>No projection: world and screen coordinates are the same.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
	}

	/// <summary>Keeps the parameters and triggers it is given; there is no animation.</summary>
	public class Animator : Behaviour
	{
		public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
		public void SetTrigger(string name) => Parameters[name] = true;
		public void SetBool(string name, bool value) => Parameters[name] = value;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>No particles are simulated: a playing system counts one.</summary>
		public int particleCount => isPlaying ? 1 : 0;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Collider2D : Behaviour { }
	/// <summary>Unity's default box: one unit square about the object's position, scaled with it.</summary>
	public sealed class BoxCollider2D : Collider2D
	{
		internal bool Holds(Vector2 p)
		{
			Vector3 at = transform.position, s = transform.lossyScale;
			return Math.Abs(p.x - at.x) <= Math.Abs(s.x) / 2 && Math.Abs(p.y - at.y) <= Math.Abs(s.y) / 2;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string property, Color value) => colors[property] = value;
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>No image is decoded.</summary>
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
	}

	/// <summary>Art is a blank placeholder: a sprite is its name.</summary>
	public sealed class Sprite : Object
	{
		public Sprite() { }
		public Sprite(string name) { this.name = name; }
		public Rect rect { get; private set; }
		/// <summary>
		/// pivot and pixelsPerUnit are ignored, and the texture gives only the name; Unity builds
		/// the sprite from the texture's pixels, and its pivot and size in units follow those
		/// arguments.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
			new Sprite(texture.name) { rect = rect };
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; } = new byte[0];
		internal static TextAsset FromFile(string path) => new TextAsset { bytes = File.ReadAllBytes(path), name = Path.GetFileNameWithoutExtension(path) };
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}
}
