// Stand-in for the Unity engine: Time, Debug, Application, Screen, Input, PlayerPrefs, Resources, WWW.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static float levelStart;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
		public static float timeSinceLevelLoad => time - levelStart;
		internal static void Advance(float dt) { deltaTime = dt * timeScale; time += deltaTime; }
		internal static void Reset() { deltaTime = time = levelStart = 0f; timeScale = 1f; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		internal static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
	}

	public static class Application
	{
		public static bool isEditor => false;
		/// <summary>
		/// Read from GAME_DATA_PATH, else .game/data under the working directory, and created on
		/// each read; Unity picks this path by platform.
		/// </summary>
		public static string persistentDataPath => Dir(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, ".game", "data"));
		public static string temporaryCachePath => Dir(Path.Combine(persistentDataPath, "cache"));
		static string Dir(string path) { Directory.CreateDirectory(path); return path; }

		/// <summary>
		/// Only records and prints the URL; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Host.Quitted = Engine.quitting = true; Console.WriteLine("Application.Quit"); }
		public static void ExternalCall(string functionName, params object[] args) => Console.WriteLine("ExternalCall: " + functionName);
		/// <summary>
		/// Saves a blank 1×1 PNG, not the screen.
		/// </summary>
		public static void CaptureScreenshot(string filename) =>
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new Texture2D(1, 1).EncodeToPNG());
	}

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum KeyCode
	{
		None, A, B, C, D, E, F, N, P, R, S, X, Z, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8,
		UpArrow, DownArrow, LeftArrow, RightArrow, Escape, Menu
	}

	// Nothing is pressed; the host's taps move the pointer.
	public static class Input
	{
		public static Vector3 mousePosition { get; internal set; }
		public static string inputString => "";
		// The key the host pressed: down (and held) for one frame.
		internal static KeyCode down;
		/// <summary>
		/// Only the one key the host set counts; GetKeyDown here answers the same as GetKey.
		/// </summary>
		public static bool GetKey(KeyCode key) => key != KeyCode.None && key == down;
		public static bool GetKeyDown(KeyCode key) => GetKey(key);
		public static float GetAxis(string axisName) => 0f;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		/// <summary>
		/// Kept in a tab-separated file under persistentDataPath that each set or delete rewrites
		/// whole; Unity writes at Save or on quit.
		/// </summary>
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string k = Unescape(p[0]), v = Unescape(p[2]);
						prefs[k] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return prefs;
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		static T Get<T>(string key, T def) => Prefs.TryGetValue(key, out var v) && v is T t ? t : def;

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void Save() =>
			File.WriteAllLines(FilePath, Prefs.Select(kv => Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
	}

	// Art and prefabs are missing: each load gives a blank of the asked type (one per path and type).
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		// Untyped loads: what the callers cast the result to, by path.
		static readonly KeyValuePair<string, Type>[] byPath =
		{
			Entry<AudioClip>("Sound/"), Entry<Texture2D>("Chat/Balloon/"), Entry<Texture2D>("Gear/avatar_default"), Entry<Texture2D>("load"),
			Entry<TMPro.TextMeshProFont>("Font/"),
		};
		static KeyValuePair<string, Type> Entry<T>(string path) => new KeyValuePair<string, Type>(path, typeof(T));

		public static Object Load(string path)
		{
			var hit = byPath.FirstOrDefault(p => p.Key.EndsWith("/") ? path.StartsWith(p.Key) : path == p.Key);
			return Load(path, hit.Value ?? typeof(GameObject));
		}
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			if (type == typeof(Object)) return Load(path);
			string key = type.FullName + ":" + path;
			// A missing asset never gives null: a blank is cached per type and path, where Unity
			// returns null.
			if (!cache.TryGetValue(key, out var o) || o == null) cache[key] = o = Blank(type, path.Split('/').Last());
			return o;
		}
		// What the prefab table made at path, else null (no blank is made).
		internal static Object Held(string path, Type type) => cache.TryGetValue(type.FullName + ":" + path, out var o) ? o : null;
		/// <summary>
		/// One blank for the path, not every asset in the folder as in Unity.
		/// </summary>
		public static Object[] LoadAll(string path) => new[] { Load(path.TrimEnd('/')) };

		internal static Object Blank(Type type, string name)
		{
			Object o;
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type == typeof(GameObject))
			{
				var g = new GameObject(name, true) { asset = true };
				Engine.roots.Remove(g);
				o = g;
			}
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	// An HTTP GET in the background. Every URL goes to GAME_WEB_HOST on this machine (scheme and host replaced).
	public class WWW
	{
		volatile bool done;
		byte[] data;
		string err;
		Texture2D tex;

		public WWW(string url)
		{
			string host = Environment.GetEnvironmentVariable("GAME_WEB_HOST");
			if (string.IsNullOrEmpty(host)) { err = "GAME_WEB_HOST is not set"; done = true; return; }
			// A malformed URL is reported in error, as Unity's WWW does.
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) { err = "Malformed URL: " + url; done = true; return; }
			var target = "http://" + host + uri.PathAndQuery;
			ThreadPool.QueueUserWorkItem(_ => Fetch(target));
		}
		void Fetch(string target)
		{
			try
			{
				var req = (HttpWebRequest)WebRequest.Create(target);
				req.Proxy = null;
				using (var res = req.GetResponse())
				using (var s = res.GetResponseStream())
				using (var m = new MemoryStream()) { s.CopyTo(m); data = m.ToArray(); }
			}
			catch (WebException e) when (e.Response is HttpWebResponse r) { err = (int)r.StatusCode + " " + r.StatusDescription; }
			catch (Exception e) { err = e.Message; }
			done = true;
		}

		public bool isDone => done;
		public string error => done ? err : null;
		public byte[] bytes => done ? data ?? new byte[0] : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		public Texture2D texture
		{
			get
			{
				if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); }
				return tex;
			}
		}
	}
}
