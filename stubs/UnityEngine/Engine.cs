// Stand-in for the Unity player loop. Engine is this stand-in's own control surface, used by the
// start program (host/): it builds scenes and prefabs, wires serialized fields the way a scene file
// would, runs frames of simulated time (life cycle, FixedUpdate, Update, coroutines, Invoke,
// tweens, LateUpdate), loads scenes, clones objects for Instantiate and feeds the input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances exactly this much unscaled time, so runs repeat alike; in Unity a
		/// frame's length depends on the machine and its load.
		/// </summary>
		public const float FrameTime = 0.02f;

		static readonly List<Component> live = new List<Component>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static List<GameObject> building;
		static bool buildingAsset;
		static string activeScene = string.Empty;
		static string pendingScene;
		static AsyncOperation pendingAsync;
		static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Action action, float at, int frame)> later = new List<(Action, float, int)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static float fixedAccumulator;
		static GameObject hovered;

		/// <summary>Exceptions thrown by the game's callbacks, caught and logged as Unity does.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static string DataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "data");
		public static string StreamingAssetsPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string ResourcesPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string ActiveScene => activeScene;
		public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

		// ---- scenes and prefabs -------------------------------------------------------------

		public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;
		public static void RegisterPrefab(string path, Object prefab) => prefabs[path] = prefab;
		internal static Object Prefab(string path) => prefabs.TryGetValue(path, out Object o) ? o : null;

		/// <summary>Builds a prefab: an asset object that gets no life cycle, wired within itself.</summary>
		public static GameObject BuildPrefab(string name, Action<GameObject> build, bool active = true)
		{
			var outer = building; bool outerAsset = buildingAsset;
			building = new List<GameObject>(); buildingAsset = true;
			var root = new GameObject(name);
			build(root);
			Wire(building);
			foreach (GameObject g in building) g.asset = true;
			root.SetActive(active);
			building = outer; buildingAsset = outerAsset;
			return root;
		}

		/// <summary>Loads a scene at once (the first scene); later loads come through SceneManager.</summary>
		public static void LoadSceneNow(string name)
		{
			pendingScene = null;
			DestroyObjects(objects.Where(g => !g.destroyed && !g.asset && !RootOf(g).keep && g.transform.parent == null).ToList());
			activeScene = name;
			if (!sceneBuilders.TryGetValue(name, out Action build))
				throw new InvalidOperationException("No scene named '" + name + "' was registered.");
			building = new List<GameObject>();
			try { build(); }
			finally
			{
				var built = building;
				building = null;
				Wire(built);
				foreach (GameObject g in built) Sync(g);
			}
			// The index passed to OnLevelWasLoaded is the scene's place in registration order,
			// where Unity passes its build index from the build settings.
			int index = sceneBuilders.Keys.ToList().IndexOf(name);
			foreach (Component c in live.ToArray())
				if (!c.destroyed && !c.gameObject.asset && c.gameObject.activeInHierarchy) CallMessage(c, "OnLevelWasLoaded", index);
		}

		internal static void RequestScene(string name, AsyncOperation op)
		{
			if (op == null) { pendingScene = name; return; }
			pendingAsync = op;
			op.scene = name;
		}

		static GameObject RootOf(GameObject g) => g.transform.root.gameObject;

		// ---- wiring serialized fields -------------------------------------------------------

		/// <summary>Fills the null serialized fields of the game's components in these objects: an
		/// engine object gets a new blank child named after the field, a game component the one the
		/// set (or the kept objects) holds when there is exactly one, a list an empty list, a
		/// [Serializable] class a new instance.</summary>
		public static void Wire(IEnumerable<GameObject> set)
		{
			var list = set.Where(g => !g.destroyed).ToList();
			var pool = list.SelectMany(g => g.components).Concat(buildingAsset ? Enumerable.Empty<Component>() :
				live.Where(c => !c.gameObject.asset && RootOf(c.gameObject).keep)).Where(c => !c.destroyed).Distinct().ToList();
			foreach (GameObject g in list)
				foreach (Component c in g.components.ToArray())
					if (!IsEngineType(c.GetType())) WireObject(c, c.gameObject, pool, 0);
		}

		/// <summary>Wires the whole set being built now (a builder may call it, then set fields by hand).</summary>
		public static void Wire() { if (building != null) Wire(building); }

		static void WireObject(object target, GameObject owner, List<Component> pool, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) is object v && !(v is Object o && !o)) continue;
				Type t = f.FieldType;
				object value = null;
				// Unity leaves an unassigned GameObject or engine component reference null; here a
				// blank child named after the field is made, with the component added to it, so
				// the game code never meets that null.
				if (t == typeof(GameObject)) value = Child(owner, f.Name).gameObject;
				else if (typeof(Component).IsAssignableFrom(t) && IsEngineType(t))
				{
					var child = Child(owner, f.Name);
					value = typeof(Transform).IsAssignableFrom(t) ? child : child.GetComponent(t) ?? child.gameObject.AddComponent(t);
				}
				else if (typeof(Component).IsAssignableFrom(t))
				{
					// Unity never fills an unassigned game component reference; here it gets the
					// only other component of that type in the set or the kept objects, and stays
					// null when there are none or several.
					var found = pool.Where(c => t.IsInstanceOfType(c) && c != target).ToList();
					if (found.Count == 1) value = found[0];
				}
				else if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) { var a = (Object)Activator.CreateInstance(t); a.name = f.Name; value = a; }
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (t.IsClass && t != typeof(string) && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && depth < 4 && t.GetConstructor(Type.EmptyTypes) != null)
				{
					value = Activator.CreateInstance(t);
					WireObject(value, owner, pool, depth + 1);
				}
				else if (t == typeof(string)) value = string.Empty;
				if (value != null) f.SetValue(target, value);
			}
		}

		static Transform Child(GameObject owner, string name)
		{
			var g = new GameObject(name);
			g.transform.SetParent(owner.transform, false);
			return g.transform;
		}

		static readonly Assembly engineAssembly = typeof(Engine).Assembly;
		internal static bool IsEngineType(Type t) => t.Assembly == engineAssembly;

		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		/// <summary>The fields a scene file holds: public or [SerializeField], not static, not
		/// [NonSerialized], not [HideInInspector] (those are never set in a scene), declared in game types.</summary>
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			if (serialized.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly
						&& !f.IsDefined(typeof(HideInInspector))) list.Add(f);
			return serialized[type] = list.ToArray();
		}

		// ---- creating, cloning and destroying -----------------------------------------------

		internal static void Created(GameObject g)
		{
			if (building != null) building.Add(g);
			if (buildingAsset) return;
			objects.Add(g);
		}

		internal static void Added(Component c)
		{
			if (building != null && buildingAsset) return;
			live.Add(c);
			if (building == null && !c.gameObject.asset) Sync(c);
		}

		internal static IEnumerable<Component> LiveComponents() => live.Where(c => !c.destroyed && !c.gameObject.asset);

		internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				// An asset without a game object is copied field by field, private and
				// non-serialized fields included, where Unity's Instantiate copies only its
				// serialized data.
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var outer = building; building = new List<GameObject>();
			GameObject clone = CloneTree(source, map);
			var made = building; building = outer;
			if (outer != null) outer.AddRange(made);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, pair.Value, map, IsEngineType(from.GetType()));
			clone.name = source.name + "(Clone)";
			if (parent != null) clone.transform.SetParent(parent, false);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			if (outer == null) foreach (GameObject g in made) Sync(g);
			return original is Component ? (Object)map[original] : clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var g = new GameObject(source.name);
			map[source] = g;
			g.layer = source.layer; g.tag = source.tag;
			g.SetActive(source.activeSelf);
			Transform st = source.transform, gt = g.transform;
			map[st] = gt;
			gt.localPosition = st.localPosition; gt.localEulerAngles = st.localEulerAngles; gt.localScale = st.localScale;
			((RectTransform)gt).sizeDelta = ((RectTransform)st).sizeDelta;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = g;
				g.components.Add(copy);
				map[c] = copy;
				if (!buildingAsset) live.Add(copy);
			}
			foreach (Transform child in st.children)
				((GameObject)CloneTree(child.gameObject, map)).transform.SetParent(gt, false);
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> allFields = new Dictionary<Type, FieldInfo[]>();
		static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
		{
			Type type = from.GetType();
			if (!allFields.TryGetValue(type, out FieldInfo[] fields))
			{
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				allFields[type] = fields = list.ToArray();
			}
			foreach (FieldInfo f in fields)
			{
				if (f.IsInitOnly) continue;
				bool engineField = IsEngineType(f.DeclaringType);
				if (!all && !engineField && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)) continue;
				f.SetValue(to, CloneValue(f.GetValue(from), map, all || engineField));
			}
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool engine)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out object known)) return known;
			if (v is Object) return v;
			if (v is Delegate d)
			{
				// A listener on a cloned component, or a closure holding one, is pointed at the copy.
				Delegate result = null;
				// Unity copies no delegate held in a field, so its clones start without listeners
				// added at run time; here each listener is carried over, retargeted when its
				// target was cloned.
				foreach (Delegate part in d.GetInvocationList())
				{
					object target = part.Target == null ? null : CloneValue(part.Target, map, engine);
					result = Delegate.Combine(result, target != part.Target ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part);
				}
				return result;
			}
			if (v is Array arr)
			{
				var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				map[v] = copy;
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map, engine), i);
				return copy;
			}
			Type t = v.GetType();
			if (v is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (object item in list) copy.Add(CloneValue(item, map, engine));
				return copy;
			}
			// Dictionaries and objects of non-serializable types are shared with the original
			// rather than copied; Unity does not serialize them, so its clone keeps whatever its
			// constructor made.
			if (!(t.IsSerializable || IsEngineType(t) || t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) || v is IDictionary) return v;
			object clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map[v] = clone;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(clone, CloneValue(f.GetValue(v), map, engine));
			return clone;
		}

		internal static void Destroy(Object o, float t)
		{
			if (!o) return;
			// Destroying a prefab or part of one only marks it destroyed here; Unity refuses to
			// destroy assets this way and logs an error.
			if (o is GameObject g && g.asset || o is Component c && c.gameObject.asset) { o.destroyed = true; return; }
			toDestroy.Add((o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is Transform tr) o = tr.gameObject;
			if (o is GameObject g) DestroyObjects(new[] { g });
			else if (o is Component c) { DestroyComponents(new[] { c }); c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}

		/// <summary>As Unity does: OnDisable on everything going, then OnDestroy, then gone.</summary>
		static void DestroyObjects(IEnumerable<GameObject> roots)
		{
			var all = new List<GameObject>();
			void Collect(GameObject g) { all.Add(g); foreach (Transform child in g.transform.children) Collect(child.gameObject); }
			foreach (GameObject g in roots) Collect(g);
			DestroyComponents(all.SelectMany(g => g.components).ToList());
			foreach (GameObject g in roots) g.transform.parent?.children.Remove(g.transform);
			foreach (GameObject g in all) { g.destroyed = true; objects.Remove(g); }
		}

		static void DestroyComponents(IList<Component> list)
		{
			foreach (Component c in list)
				if (!c.destroyed && c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
			foreach (Component c in list)
				if (!c.destroyed && c.awoken) Call(c, "OnDestroy");
			foreach (Component c in list)
			{
				c.destroyed = true;
				hooks.Remove(c);
				coroutines.RemoveAll(r => r.owner == c);
				invokes.RemoveAll(i => i.owner == c);
			}
		}

		internal static void KeepOnLoad(Object o)
		{
			GameObject g = o is Component c ? c.gameObject : o as GameObject;
			if (g != null) RootOf(g).keep = true;
		}

		// ---- life cycle --------------------------------------------------------------------

		internal static void SyncHierarchy(GameObject g)
		{
			if (g.asset || building != null) return;
			Sync(g);
		}

		static void Sync(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) Sync(c);
			foreach (Transform child in g.transform.children.ToArray()) Sync(child.gameObject);
			if (!g.activeInHierarchy)
			{
				coroutines.RemoveAll(r => r.owner.gameObject == g);
			}
		}

		internal static void Reparented(Transform t) { if (!t.gameObject.asset && building == null) Sync(t.gameObject); }

		/// <summary>Calls Awake the first time the object is active, then OnEnable / OnDisable as
		/// the component's enabled state and its object's activity change.</summary>
		internal static void Sync(Component c)
		{
			if (c.destroyed || c.gameObject.asset || building != null) return;
			bool active = c.gameObject.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				active = c.gameObject.activeInHierarchy;
			}
			bool on = active && c.Enabled && !c.destroyed;
			if (on && !c.enabledCalled) { c.enabledCalled = true; Call(c, "OnEnable"); }
			else if (!on && c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
			return methods[(type, name)] = m;
		}

		static void Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null || m.GetParameters().Length != 0) return;
			Invoke(c, m, null);
		}

		/// <summary>Calls a message method by name; a one-parameter method gets the value.</summary>
		internal static object CallMessage(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return null;
			return Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
		}

		static object Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(c, args);
				// A message method returning an enumerator is started as a coroutine, Awake and
				// OnEnable included, which Unity does not run as coroutines.
				if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
				return result;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		// ---- per-frame method delegates ----------------------------------------------------

		sealed class Hooks { public Action Start, FixedUpdate, Update, LateUpdate; }
		static readonly Dictionary<Component, Hooks> hooks = new Dictionary<Component, Hooks>();
		static Hooks HooksOf(Component c)
		{
			if (hooks.TryGetValue(c, out Hooks h)) return h;
			h = new Hooks { Start = Bind(c, "Start"), FixedUpdate = Bind(c, "FixedUpdate"), Update = Bind(c, "Update"), LateUpdate = Bind(c, "LateUpdate") };
			return hooks[c] = h;
		}
		static Action Bind(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null || m.GetParameters().Length != 0) return null;
			if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), c, m);
			return () => Invoke(c, m, null);
		}
		static void Run(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- the frame ---------------------------------------------------------------------

		/// <summary>Runs frames for this much simulated (real, unscaled) time.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.realtimeSinceStartup += FrameTime;
			float dt = FrameTime * Time.timeScale;

			if (pendingAsync != null && pendingAsync.allowSceneActivation)
			{
				var op = pendingAsync; pendingAsync = null;
				LoadSceneNow(op.scene);
				op.Finish();
			}
			else if (pendingScene != null) LoadSceneNow(pendingScene);
			// A pending asynchronous load reports 0.9 from its first frame, the value Unity holds
			// while activation is held back; nothing loads gradually here, and once activation is
			// allowed the whole scene is built at the start of the next frame.
			if (pendingAsync != null) pendingAsync.progress = 0.9f;

			Component[] snapshot = live.Where(c => !c.destroyed && !c.gameObject.asset).ToArray();
			if (snapshot.Length < live.Count) live.RemoveAll(c => c.destroyed);
			foreach (Component c in snapshot)
				if (!c.started && Runs(c)) { c.started = true; var h = HooksOf(c); if (h.Start != null) Run(h.Start); }

			Time.deltaTime = Time.fixedDeltaTime;
			fixedAccumulator += dt;
			// Fixed steps catch up on all the scaled time gathered, with no cap such as Unity's
			// Time.maximumDeltaTime: at timeScale 2 a frame adds 0.04, so with a fixed step of
			// 0.02 FixedUpdate runs twice.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				foreach (Component c in snapshot)
					if (c.started && Runs(c)) { var h = HooksOf(c); if (h.FixedUpdate != null) Run(h.FixedUpdate); }
			}
			Time.deltaTime = dt;
			Time.time += dt;

			MouseEvents();
			foreach (Action input in inputs.ToArray()) { inputs.Remove(input); Run(input); }
			foreach (Component c in snapshot)
				if (c.started && Runs(c)) { var h = HooksOf(c); if (h.Update != null) Run(h.Update); }

			ResumeCoroutines(false);
			RunTimers();
			Run(() => DG.Tweening.DOTween.ManualUpdate(dt, FrameTime));
			foreach (Component c in snapshot)
				if (c.started && Runs(c)) { var h = HooksOf(c); if (h.LateUpdate != null) Run(h.LateUpdate); }
			ResumeCoroutines(true);

			foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToArray()) { toDestroy.Remove(d); DestroyNow(d.obj); }
			Input.EndFrame();
		}

		static bool Runs(Component c) => !c.destroyed && c.Enabled && c.gameObject.activeInHierarchy && (c is Behaviour);

		// ---- coroutines --------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine, name = name };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = FindMethod(owner.GetType(), methodName);
			int given = value == null ? 0 : 1;
			if (m == null || m.GetParameters().Length != given)
			{
				Debug.LogError("Failed to call function " + methodName + " of class " + owner.GetType().Name + (m == null ? ": no such method" :
					": calling function " + methodName + " with " + given + " parameter but the function requires " + m.GetParameters().Length + "."));
				return null;
			}
			var routine = (IEnumerator)m.Invoke(owner, given == 0 ? null : new[] { value });
			return StartCoroutine(owner, routine, methodName);
		}

		internal static void StopCoroutines(MonoBehaviour owner, object which)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && (which == c || which == c.root
				|| which is string s && s == c.name)).ToArray())
			{ co.done = true; coroutines.Remove(co); }
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (co.Ready(endOfFrame)) Step(co);
			}
		}

		static void Step(Coroutine co)
		{
			while (true)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); }
				if (!moved)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.Wait(y);
				return;
			}
		}

		// ---- Invoke and later actions ------------------------------------------------------

		sealed class Invocation { public MonoBehaviour owner; public string name; public float at; }

		internal static void AddInvoke(MonoBehaviour owner, string name, float time) =>
			invokes.Add(new Invocation { owner = owner, name = name, at = Time.time + time });

		/// <summary>Runs an action after this many seconds of real time, on a later frame.</summary>
		public static void RunLater(Action action, float seconds = 0) => later.Add((action, Time.realtimeSinceStartup + seconds, Time.frameCount));

		static void RunTimers()
		{
			foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToArray())
			{
				invokes.Remove(i);
				if (i.owner) CallMessage(i.owner, i.name, null);
			}
			foreach (var l in later.Where(l => l.at <= Time.realtimeSinceStartup && l.frame < Time.frameCount).ToArray()) { later.Remove(l); Run(l.action); }
		}

		// ---- input -------------------------------------------------------------------------

		static readonly List<Action> inputs = new List<Action>();
		/// <summary>Delivers a click or other interface input on the next frame, before Update, as Unity does.</summary>
		public static void Deliver(Action input) => inputs.Add(input);

		/// <summary>Moves the mouse to a point on the screen.</summary>
		public static void PointAt(Vector3 screen) => Input.mousePosition = screen;

		/// <summary>OnMouseEnter/Over/Exit go to the object whose enabled collider is under the mouse
		/// (the cameras have no projection: the screen point is the world point).</summary>
		static void MouseEvents()
		{
			// Only a 2D collider at the mouse point counts; Unity's mouse events also reach 3D
			// colliders through a camera ray.
			Collider2D under = Physics2D.OverlapPoint(Input.mousePosition);
			GameObject target = under ? under.gameObject : null;
			if (target != hovered)
			{
				if (hovered) foreach (Component c in hovered.components.ToArray()) CallMessage(c, "OnMouseExit", null);
				hovered = target;
				if (hovered) foreach (Component c in hovered.components.ToArray()) CallMessage(c, "OnMouseEnter", null);
			}
			if (hovered && hovered.activeInHierarchy) foreach (Component c in hovered.components.ToArray()) CallMessage(c, "OnMouseOver", null);
		}

		/// <summary>Sends a message to every live behaviour, as Unity does for application events.</summary>
		public static void Broadcast(string message, object value = null)
		{
			foreach (Component c in live.ToArray()) if (!c.destroyed && !c.gameObject.asset) CallMessage(c, message, value);
		}
	}

	// ---- yield instructions ------------------------------------------------------------------

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object waitFor;
		int notBeforeFrame;
		float until;
		bool endOfFrame;

		internal void Wait(object y)
		{
			waitFor = y;
			notBeforeFrame = Time.frameCount + 1;
			endOfFrame = y is WaitForEndOfFrame;
			if (endOfFrame) notBeforeFrame = Time.frameCount;
			if (y is WaitForSeconds w) until = Time.time + w.seconds;
		}

		internal bool Ready(bool atEndOfFrame)
		{
			if (Time.frameCount < notBeforeFrame || endOfFrame != atEndOfFrame) return false;
			switch (waitFor)
			{
				case WaitForSeconds _: return Time.time >= until - 1e-5f;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>Yielded, it is run as a nested step until it stops waiting.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		internal void Finish() { progress = 1; isDone = true; }
	}
}
