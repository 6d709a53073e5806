// Stand-in for the Unity player loop (host-side, not a Unity API): the scene and prefab registry, the
// lifecycle calls found by name, coroutines, Instantiate and the frame loop that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int resumeFrame;
		internal double resumeAt;
		internal Coroutine waitFor;
	}

	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>New objects are prefab templates: outside the scene, no lifecycle.</summary>
		internal static bool templates;
		/// <summary>Awake and OnEnable wait until the scene being built is complete.</summary>
		internal static bool deferring;
		/// <summary>Exceptions thrown by the scripts; logged and kept, as the player goes on.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		static int frame;
		internal static double time;
		static double fixedTime;
		static object pendingLevel;

		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		/// <summary>Empties the scene and the player state; the prefs are read again from persistentDataPath.</summary>
		public static void Reset(string persistentDataPath, int seed)
		{
			foreach (GameObject root in roots.ToArray()) Destroy(root);
			objects.Clear(); roots.Clear(); behaviours.Clear(); coroutines.Clear(); scenes.Clear();
			exceptions.Clear();
			frame = 0; time = 0; fixedTime = 0; pendingLevel = null; templates = false; deferring = false;
			Application.persistentDataPath = persistentDataPath;
			Application.loadedLevel = -1;
			PlayerPrefs.Load();
			Random.InitState(seed);
			Input.touchCount = 0; Input.escape = false;
			Resources.Clear();
			Social.reports.Clear();
			CrashReport.reports = new CrashReport[0];
			AndroidJavaClass.calls.Clear();
			UnityEngine.Advertisements.Advertisement.Clear();
			InAppAndroidMng.Clear();
			GoogleMobileAds.Api.BannerView.last = null;
			GoogleMobileAds.Api.InterstitialAd.last = null;
		}

		public static void RegisterScene(string name, Action builder) { scenes.Add(new KeyValuePair<string, Action>(name, builder)); }

		internal static void Register(GameObject go)
		{
			if (!go.live) return;
			objects.Add(go);
			roots.Add(go);
		}

		internal static void RequestLoad(object level) { pendingLevel = level; }

		public static string SceneName(int index) { return scenes[index].Key; }

		/// <summary>Loads a scene at once: roots not kept are destroyed and the scene's builder runs.</summary>
		public static void LoadNow(object level)
		{
			pendingLevel = null;
			int index = level is int i ? i : scenes.FindIndex(s => s.Key == (string)level);
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene not in the build: " + level); return; }
			foreach (GameObject root in roots.ToArray())
				if (!root.keep) Destroy(root);
			objects.RemoveAll(o => o.destroyed);
			bool first = Application.loadedLevel < 0;
			Application.loadedLevel = index;
			Build(scenes[index].Value);
			if (first) return;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy)
					Invoke(b, "OnLevelWasLoaded", index);
		}

		/// <summary>Runs a builder as a scene load does: Awake and OnEnable once every object is made.</summary>
		public static void Build(Action builder)
		{
			int first = objects.Count;
			bool was = deferring;
			deferring = true;
			try { builder(); }
			finally { deferring = was; }
			if (was) return;
			for (int i = first; i < objects.Count; i++)
				if (objects[i].transform.parent == null) WakeHierarchy(objects[i]);
		}

		/// <summary>Builds a prefab template: outside the scene, no lifecycle.</summary>
		public static GameObject Template(Func<GameObject> builder)
		{
			bool was = templates;
			templates = true;
			try { return builder(); }
			finally { templates = was; }
		}

		public static void Frame()
		{
			frame++;
			// Every frame lasts exactly 1/60 s here, so Time.deltaTime never varies and keeps that
			// value even inside FixedUpdate, whereas Unity measures each frame's real duration and
			// gives Time.fixedDeltaTime when read during FixedUpdate.
			Time.deltaTime = 1f / 60f;
			time += 1.0 / 60.0;
			RunStarts();
			while (fixedTime + Time.fixedDeltaTime <= time + 1e-9)
			{
				fixedTime += Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics2D.Step();
			}
			Each("Update");
			RunCoroutines();
			Each("OnGUI");
			Input.touchCount = 0;
			Input.escape = false;
			if (pendingLevel != null) LoadNow(pendingLevel);
			behaviours.RemoveAll(b => b.destroyed);
			objects.RemoveAll(o => o.destroyed);
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60f);
			for (int i = 0; i < frames; i++) Frame();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.destroyed || b.started || !b.awoken || !b.enabled || !b.gameObject.activeInHierarchy) continue;
				b.started = true;
				if (Invoke(b, "Start") is IEnumerator routine) StartCoroutine(b, routine, null);
			}
		}

		static void Each(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy)
					Invoke(b, method);
		}

		// ---- lifecycle ----

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			Dictionary<string, MethodInfo> cache;
			if (!methods.TryGetValue(type, out cache)) methods[type] = cache = new Dictionary<string, MethodInfo>();
			string key = name + "/" + args;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && (args < 0 || m.GetParameters().Length == args)) { found = m; break; }
			cache[key] = found;
			return found;
		}

		static object Invoke(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			return m == null ? null : Call(b, m, args);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
		}

		static void Fail(Exception e)
		{
			exceptions.Add(e);
			Debug.LogError("Exception: " + e);
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = hasValue ? FindMethod(c.GetType(), name, 1) : null;
				if (m != null) { Call(c, m, new object[] { value }); received = true; continue; }
				m = FindMethod(c.GetType(), name, 0);
				if (m != null) { Call(c, m, null); received = true; }
			}
			if (!received) Debug.LogError("SendMessage " + name + " has no receiver on " + go.name + "!");
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Invoke(b, "Awake");
			}
			if (!b.destroyed && b.enabled && !b.onEnableCalled && b.gameObject.activeInHierarchy)
			{
				b.onEnableCalled = true;
				Invoke(b, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			if (!b.onEnableCalled) return;
			b.onEnableCalled = false;
			Invoke(b, "OnDisable");
		}

		static void WakeHierarchy(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) Wake(b);
			foreach (Transform child in go.transform.children.ToArray()) WakeHierarchy(child.gameObject);
		}

		static void SleepHierarchy(GameObject go)
		{
			if (!go.activeSelf) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b) Sleep(b);
			foreach (Coroutine co in coroutines)
				if (co.owner.gameObject == go) co.done = true;
			foreach (Transform child in go.transform.children.ToArray()) SleepHierarchy(child.gameObject);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (!go.live || deferring || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (was == now) return;
			if (now) WakeHierarchy(go);
			else
			{
				bool self = go.activeField;
				go.activeField = true;
				SleepHierarchy(go);
				go.activeField = self;
			}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.gameObject.live || deferring || !b.awoken || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Wake(b);
			else Sleep(b);
		}

		/// <summary>
		/// Destruction happens within this call, whereas Unity's Object.Destroy defers it to the
		/// end of the frame. A Transform passed here also destroys its whole object, whereas Unity
		/// refuses to destroy a Transform and logs an error.
		/// </summary>
		internal static void Destroy(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.transform.SetParentRaw(null);
				roots.Remove(go);
				go.destroyed = true;
				go.transform.destroyed = true;
			}
			else if (obj is Transform t) Destroy(t.gameObject);
			else DestroyComponent((Component)obj);
		}

		static void DestroyComponent(Component c)
		{
			if (c is Transform || c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b.gameObject.activeInHierarchy) Sleep(b);
				if (b.awoken) Invoke(b, "OnDestroy");
				foreach (Coroutine co in coroutines)
					if (co.owner == b) co.done = true;
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		/// <summary>The owner's coroutines started by that name, or all of them when the name is null.</summary>
		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner && (methodName == null || co.methodName == methodName)) co.done = true;
		}

		static void Step(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e)
			{
				co.done = true;
				Fail(e is TargetInvocationException ? e.InnerException : e);
				return;
			}
			object current = co.routine.Current;
			co.waitFor = null;
			co.resumeAt = 0;
			co.resumeFrame = frame + 1;
			// Only WaitForSeconds, a Coroutine and a nested IEnumerator are waited on. Anything
			// else, whether null, WaitForEndOfFrame or WaitForFixedUpdate, resumes on the next
			// frame's coroutine pass, whereas Unity resumes the last two at the end of the frame
			// or after the next FixedUpdate.
			if (current is WaitForSeconds w) co.resumeAt = time + w.seconds;
			else if (current is Coroutine c) co.waitFor = c;
			else if (current is IEnumerator nested) co.waitFor = StartCoroutine(co.owner, nested, null);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if ((co.waitFor == null || co.waitFor.done) && frame >= co.resumeFrame && time >= co.resumeAt - 1e-9) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasTemplates = templates, wasDeferring = deferring;
			templates = false;
			deferring = true;
			GameObject copy;
			try
			{
				copy = CloneTree(source, null, map);
				copy.name = source.name + "(Clone)";
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
				copy.transform.localScale = source.transform.localScale;
				foreach (KeyValuePair<object, object> pair in map)
					if (pair.Key is Component from && !(from is Transform))
					{
						CopyFields(from, pair.Value, from.GetType(), map);
						((Component)pair.Value).CopyHostState(from);
					}
			}
			finally { templates = wasTemplates; deferring = wasDeferring; }
			if (!deferring) WakeHierarchy(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.activeField = source.activeField;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) go.transform.SetParentRaw(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		// Serialized fields as Unity copies them: public or [SerializeField], not [NonSerialized].
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = CopyValue(f.GetValue(from), f.FieldType, map);
					if (value != Skip) f.SetValue(to, value);
				}
		}

		static readonly object Skip = new object();

		static object CopyValue(object value, Type type, Dictionary<object, object> map)
		{
			// A null stays null in the copy; Unity's serializer cannot keep null in a field of a
			// [Serializable] class type and gives the copy a new default instance there.
			if (value == null) return null;
			if (value is Object o) { object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			if (value is Array array)
			{
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object v = CopyValue(array.GetValue(i), element, map);
					copy.SetValue(v == Skip ? null : v, i);
				}
				return copy;
			}
			Type vt = value.GetType();
			if (vt.IsValueType || value is string) return value;
			if ((vt.Attributes & TypeAttributes.Serializable) != 0)
			{
				// The copy is made as the value's runtime type, so a subclass instance stays a
				// subclass; Unity, without SerializeReference, serializes such a field only as its
				// declared type.
				object copy = Activator.CreateInstance(vt, true);
				CopyFields(value, copy, vt, map);
				return copy;
			}
			return Skip;
		}
	}
}
