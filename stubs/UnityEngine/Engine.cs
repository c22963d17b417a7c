// Stand-in for Unity's engine services: application, time, input, logging, player prefs, resources, WWW, the cache and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) {} }
	/// <summary>
	/// This attribute keeps no types, so it adds nothing. Unity adds the required components along
	/// with the one that asks for them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type a, Type b = null) {} }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menu, int order = 0) {} }

	public enum KeyCode { None = 0, Escape = 27 }
	public enum RuntimePlatform { Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34, Unknown = 42 }
	public enum PrimitiveType { Quad = 5 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public class YieldInstruction {}
	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// isDone is true at once here, while Unity's becomes true only when the operation
		/// finishes.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public static class Application
	{
		public static string persistentDataPath { get; set; } = "data";
		public static string streamingAssetsPath { get; set; } = "StreamingAssets";
		public static string dataPath { get; set; } = "data";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Quit here logs and sets Player.Quitting instead of closing the application as Unity does
		/// on a device.
		/// </summary>
		public static void Quit() { Debug.Log("[Application] Quit"); Player.Quitting = true; }
		/// <summary>
		/// OpenURL only logs here, while Unity opens the link in the device's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
		public static void LoadLevel(int index) { Player.LoadLevel(index); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// deltaTime is a fixed thirtieth of a second here, while Unity's varies from frame to
		/// frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 30; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static int frameCount { get; internal set; }
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Keys and touches that the host gives count for the one frame after.</summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _pressed = new HashSet<KeyCode>();
		private static readonly List<Touch> _touches = new List<Touch>(), _given = new List<Touch>();

		public static bool GetKeyUp(KeyCode key) { return _keys.Contains(key); }
		public static int touchCount { get { return _touches.Count; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		public static void PressKey(KeyCode key) { _pressed.Add(key); }
		public static void AddTouch(Vector2 position, TouchPhase phase) { _given.Add(new Touch { position = position, phase = phase }); }
		internal static void Clear() { _pressed.Clear(); _given.Clear(); NextFrame(); }
		internal static void NextFrame()
		{
			_keys.Clear(); _keys.UnionWith(_pressed); _pressed.Clear();
			_touches.Clear(); _touches.AddRange(_given); _given.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		private static string _file;
		private static Dictionary<string, string> _values;

		private static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (_file != file)
				{
					_file = file;
					_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return _values;
			}
		}
		private static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			// Each set writes the file at once here. Unity keeps changes in memory until
			// PlayerPrefs.Save or the application quits.
			File.WriteAllText(_file, JsonSerializer.Serialize(_values));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		/// <summary>
		/// All values are kept as strings here, so GetInt also reads a number stored with
		/// SetString. Unity keeps each key's type and gives the default for a string key.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
	}

	public static class Resources
	{
		/// <summary>Reads Player.ResourcesPath/path.*: a .prefab as a GameObject, a .mat as a Material, a .png as a Texture2D.</summary>
		public static Object Load(string path)
		{
			string dir = Path.Combine(Player.ResourcesPath, Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
			return file == null ? null : LoadFile(file);
		}

		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Player.ResourcesPath, path);
			return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(LoadFile).Where(o => o != null).ToArray() : new Object[0];
		}

		private static Object LoadFile(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file))
			{
				case ".prefab": return Prefab.Parse(name, File.ReadAllText(file));
				case ".mat": return new Material(Shader.Find(File.ReadAllText(file).Trim())) { name = name };
				case ".png":
					Texture2D t = new Texture2D(1, 1) { name = name };
					return t.LoadImage(File.ReadAllBytes(file)) ? t : null;
				default: return null;
			}
		}

		/// <summary>Scene objects of the type, inactive ones too, in an array of that type.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return Player.ArrayOf(type, Player.Find(type, true)); }
	}

	/// <summary>Placeholder prefabs: one line per component, "path component [material]", "." being the root.</summary>
	internal static class Prefab
	{
		internal static GameObject Parse(string name, string text)
		{
			Player.loadingAsset = true;
			try
			{
				GameObject root = new GameObject(name);
				foreach (string[] f in text.Split('\n').Select(l => l.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(f => f.Length >= 2))
				{
					Transform t = root.transform;
					foreach (string part in f[0].Split('/').Where(p => p != "."))
					{
						Transform child = t.FindChild(part);
						if (child == null) { child = new GameObject(part).transform; child.SetParent(t, false); }
						t = child;
					}
					Component c = t.gameObject.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + f[1], true));
					if (c is Renderer r && f.Length > 2) r.sharedMaterials = new[] { new Material(Shader.Find("Diffuse")) { name = f[2] } };
				}
				return root;
			}
			finally { Player.loadingAsset = false; }
		}
	}

	public sealed class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		internal readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
		/// <summary>
		/// The file is keyed by fileName and fieldName is ignored here. Unity sends fieldName as
		/// the form field and fileName as its file name.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { files[fileName] = contents; }
	}

	/// <summary>Loads file:// URLs, plain paths and http:// URLs at once; error is set on a failure.</summary>
	public class WWW : YieldInstruction, IDisposable
	{
		private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private AssetBundle _bundle;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle { get { return _bundle ?? (error == null && bytes != null ? _bundle = AssetBundle.Open(bytes) : null); } }

		private WWW() {}
		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("http://") || url.StartsWith("https://"))
				{
					if (Application.internetReachability == NetworkReachability.NotReachable) { error = "Could not resolve host: no network"; return; }
					HttpResponseMessage response = _http.GetAsync(url).Result;
					if (!response.IsSuccessStatusCode) { error = (int)response.StatusCode + " " + response.ReasonPhrase; return; }
					bytes = response.Content.ReadAsByteArrayAsync().Result;
				}
				else bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
			}
			catch (Exception e) { error = (e.InnerException ?? e).Message; }
		}

		public void Dispose() { bytes = null; _bundle = null; }

		/// <summary>Keeps the bytes in a cache folder, keyed by url and version; a non-zero crc must be the CRC-32 of the bytes.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			string file = Caching.FileOf(url, version);
			if (File.Exists(file)) return new WWW { bytes = File.ReadAllBytes(file) };
			WWW www = new WWW(url);
			if (www.error != null) return www;
			uint actual = System.IO.Hashing.Crc32.HashToUInt32(www.bytes);
			if (crc != 0 && actual != crc)
				return new WWW { error = "CRC Mismatch. Provided " + crc + ", calculated " + actual + " from data. Will not load AssetBundle '" + url + "'" };
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, www.bytes);
			return www;
		}
	}

	public static class Caching
	{
		public static bool enabled { get; set; } = true;
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return File.Exists(FileOf(url, version)); }
		internal static string FileOf(string url, int version)
		{
			string key = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(url)));
			return Path.Combine(Application.persistentDataPath, "Cache", key + "_" + version);
		}
	}

	/// <summary>A zip archive: an entry NAME.prefab is a GameObject, any other entry NAME a TextAsset.</summary>
	public class AssetBundle : Object
	{
		private Dictionary<string, byte[]> _entries;

		internal static AssetBundle Open(byte[] data)
		{
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data)))
					return new AssetBundle { _entries = zip.Entries.ToDictionary(e => e.FullName, e => { MemoryStream m = new MemoryStream(); using (Stream s = e.Open()) s.CopyTo(m); return m.ToArray(); }) };
			}
			catch (InvalidDataException e) { Debug.LogError("Failed to decompress data for the AssetBundle: " + e.Message); return null; }
		}

		public bool Contains(string name) { return _entries.ContainsKey(name) || _entries.ContainsKey(name + ".prefab"); }

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			Object asset = null;
			if (type == typeof(GameObject) && _entries.TryGetValue(name + ".prefab", out byte[] prefab)) asset = Prefab.Parse(name, Encoding.UTF8.GetString(prefab));
			else if (type == typeof(TextAsset) && _entries.TryGetValue(name, out byte[] data)) asset = new TextAsset { name = name, bytes = data };
			return new AssetBundleRequest { asset = asset };
		}

		/// <summary>
		/// Unload only marks the bundle destroyed here and ignores the argument. With true, Unity
		/// also destroys the objects loaded from the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
