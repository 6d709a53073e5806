// Stand-in for Unity's services and small engine types: Application, Resources, TextAsset, PlayerPrefs,
// Debug, Time, Input, Camera, audio, particles, animation, fonts, 3D colliders, Social, CrashReport,
// the Android Java bridge and the attributes. Only the members the scripts call, plus host-side state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum SystemLanguage { English, Korean }
	public enum KeyCode { Escape }

	public static class Application
	{
		public static string persistentDataPath { get; set; } = ".";
		public static int targetFrameRate { get; set; }
		public static int loadedLevel { get; internal set; } = -1;

		public static SystemLanguage systemLanguage
		{
			// Any UI language but Korean reports English here, unlike Unity, which reports many
			// more languages.
			get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English; }
		}

		// The scene loads at the end of the frame.
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

		/// <summary>Host-side: a prefab that Load&lt;GameObject&gt; builds once as a template.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> builder) { prefabs[path] = builder; }

		internal static void Clear() { prefabs.Clear(); built.Clear(); }

		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject))
			{
				GameObject template;
				if (!built.TryGetValue(path, out template) && prefabs.ContainsKey(path))
					built[path] = template = Engine.Template(prefabs[path]);
				return template;
			}
			foreach (string ext in new[] { ".xml", ".txt" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file));
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Kept in a file in persistentDataPath: read at start, written on Save.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		internal static void Load()
		{
			values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		static string Get(string key, char type)
		{
			string v;
			return values.TryGetValue(key, out v) && v[0] == type ? v.Substring(2) : null;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void SetInt(string key, int value) { values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { values[key] = "s:" + value; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; } = 1f / 60f;
		/// <summary>
		/// Fixed at 0.02 and read-only here, whereas Unity lets scripts set fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	/// <summary>The host sets a touch or the back key for one frame.</summary>
	public static class Input
	{
		public static int touchCount { get; set; }
		public static bool escape { get; set; }
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Escape && escape; }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	/// <summary>The host's screen is 720x1280.</summary>
	public class Camera : Behaviour
	{
		public float aspect = 720f / 1280f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop is called, because no clip ever ends, unlike Unity,
		/// where it turns false when playback finishes.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		/// <summary>
		/// Play and Stop do nothing here, so no particles are ever emitted.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	/// <summary>No clips: a played animation ends at once.</summary>
	public class Animation : Behaviour
	{
		public bool isPlaying { get { return false; } }
		public bool Play(string animation) { return true; }
	}

	public class Font : Object { }

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only UI and Default are known here, and any other name, including Unity's other built-in
		/// layers, gives -1.
		/// </summary>
		public static int NameToLayer(string layerName) { return layerName == "UI" ? 5 : layerName == "Default" ? 0 : -1; }
	}

	/// <summary>The platform's leaderboards and achievements: each report is logged, kept and succeeds.</summary>
	public static class Social
	{
		public static readonly List<string> reports = new List<string>();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Report("score " + board + " " + score, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Report("achievement " + achievementID, callback);
		}

		static void Report(string what, Action<bool> callback)
		{
			reports.Add(what);
			Debug.Log("Social: " + what);
			if (callback != null) callback(true);
		}
	}

	/// <summary>No crash reports are ever collected here.</summary>
	public class CrashReport
	{
		public string text;
		public DateTime time;
		public static CrashReport[] reports { get; internal set; } = new CrashReport[0];
		public static void RemoveAll() { reports = new CrashReport[0]; }
	}

	/// <summary>The device's notification plug-in: each call is logged and kept.</summary>
	public class AndroidJavaClass : IDisposable
	{
		public static readonly List<string> calls = new List<string>();
		readonly string className;

		public AndroidJavaClass(string className) { this.className = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			string call = className + "." + methodName + "(" + string.Join(", ", args) + ")";
			calls.Add(call);
			Debug.Log("Android: " + call);
		}

		public void Dispose() { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
