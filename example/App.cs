// The host's part of the start: settings, the static file server, the scenes and the typed commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>Settings from arguments (--data DIR) or the environment (DATA_DIR); defaults below.</summary>
public class Settings
{
	/// <summary>
	/// Field initializers read App.Root, so making the first Settings runs FindRoot. Data, Server
	/// and StreamingAssets all start from the folder FindRoot returns.
	/// </summary>
	public string Data = Path.Combine(App.Root, "example", "data");
	public string Server = Path.Combine(App.Root, "stubs", "server");
	/// <summary>
	/// From never changes this path, so streaming assets always come from src/StreamingAssets under
	/// the root.
	/// </summary>
	public string StreamingAssets = Path.Combine(App.Root, "src", "StreamingAssets");
	public int Port = 8642;
	public SystemLanguage Language = SystemLanguage.English;
	public NetworkReachability Network = NetworkReachability.ReachableViaLocalAreaNetwork;

	public static Settings From(string[] args)
	{
		Settings s = new Settings();
		// Reads the value that follows "--name" in the arguments, or else the environment
		// variable, or else gives null. For example, {"--port", "9000"} gives "9000". A "--port"
		// with nothing after it falls back to SERVER_PORT.
		Func<string, string, string> get = (arg, env) =>
		{
			int i = Array.IndexOf(args, "--" + arg);
			return i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(env);
		};
		s.Data = get("data", "DATA_DIR") ?? s.Data;
		s.Server = get("server", "SERVER_DIR") ?? s.Server;
		// A value that is not a number makes int.Parse throw here. That happens in Main before the
		// server starts, outside its per-command catch.
		s.Port = int.Parse(get("port", "SERVER_PORT") ?? s.Port.ToString());
		// The parse ignores case, so "dutch" works. A missing value is null, which fails TryParse
		// and keeps English.
		s.Language = Enum.TryParse(get("language", "SYSTEM_LANGUAGE"), true, out SystemLanguage l) ? l : s.Language;
		// The fallback here is the name "wifi", not s.Network. An unknown name throws in Network.
		s.Network = App.Network(get("network", "NETWORK") ?? "wifi");
		return s;
	}
}

public static class App
{
	public static readonly string Root = FindRoot();

	private static string FindRoot()
	{
		DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(d.FullName, "src", "Assembly-CSharp.csproj"))) d = d.Parent;
		return d.FullName;
	}

	/// <summary>
	/// Matches only these three lower-case names. Settings.From and the "network" command both use
	/// it.
	/// </summary>
	public static NetworkReachability Network(string name)
	{
		switch (name)
		{
			case "none": return NetworkReachability.NotReachable;
			case "mobile": return NetworkReachability.ReachableViaCarrierDataNetwork;
			case "wifi": return NetworkReachability.ReachableViaLocalAreaNetwork;
			default: throw new ArgumentException("network none|mobile|wifi, not " + name);
		}
	}

	/// <summary>Applies the settings, starts the file server, registers the scenes and loads scene 0.</summary>
	public static IDisposable Start(Settings s)
	{
		// The data folder must exist before anything writes under persistentDataPath.
		// CreateDirectory does nothing when the folder is already there.
		Directory.CreateDirectory(s.Data);
		Application.persistentDataPath = s.Data;
		Application.dataPath = s.Data;
		Application.streamingAssetsPath = s.StreamingAssets;
		Application.systemLanguage = s.Language;
		Application.internetReachability = s.Network;
		Player.ResourcesPath = Path.Combine(Root, "src", "Resources");
		// The server starts before any scene loads, so scene 1 can fetch its URLs. It is returned
		// so the caller's using disposes it on exit.
		StaticFileServer server = new StaticFileServer(s.Server, s.Port);
		string url = "http://127.0.0.1:" + s.Port + "/";
		Player.RegisterScene(0, Scenes.Splash);
		// version.txt and bundles.xml are read from the Server folder through this URL. The lambda
		// delays building scene 1 until it is loaded.
		Player.RegisterScene(1, () => Scenes.App(url + "version.txt", url + "bundles.xml"));
		Player.Reset();
		Player.LoadScene(0);
		return server;
	}

	/// <summary>Runs one typed command, then frames; false for quit.</summary>
	public static bool Command(string line)
	{
		// Runs of spaces give no empty words. A blank line returns true without running a frame.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		string arg = w.Length > 1 ? w[1] : "";
		switch (w[0])
		{
			// "wait" returns before the single Frame below. It parses with the invariant culture,
			// so "1.5" means one and a half seconds everywhere. A missing argument makes
			// float.Parse("") throw, and Main prints the error.
			case "wait": Player.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return true;
			case "quit": return false;
			case "screen":
				GameObject canvas = GameObject.Find("Canvas");
				if (canvas == null) Console.WriteLine("No Canvas yet");
				else Print(canvas.transform, 0);
				return true;
			case "tap":
				GameObject target = GameObject.Find(arg);
				if (target == null) Console.WriteLine("No active object " + arg);
				else target.SendMessage(w[2], w.Length > 3 ? w[3] : null);
				break;
			// Any key other than "escape" presses KeyCode.None.
			case "key": Input.PressKey(arg == "escape" ? KeyCode.Escape : KeyCode.None); break;
			case "network": Application.internetReachability = Network(arg); break;
			case "frame":
				Texture2D picture = new Texture2D(1, 1);
				// A decoded image sets the screen's size and pixels. A missing file throws in
				// ReadAllBytes instead of reaching the message.
				if (picture.LoadImage(File.ReadAllBytes(arg))) Screen.SetPicture(picture.width, picture.height, picture.GetPixels32());
				else Console.WriteLine(arg + " is no picture");
				break;
			case "track":
			case "lose":
				if (!TrackerManager.SetStatus(arg, w[0] == "track" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND))
					Console.WriteLine("The camera is off or there is no target " + arg);
				break;
			default: Console.WriteLine("Unknown command " + w[0]); return true;
		}
		// Every command that reaches break advances exactly one frame. It then reports false if
		// that frame asked to quit.
		Player.Frame();
		return !Player.Quitting;
	}

	private static void Print(Transform t, int depth)
	{
		Text text = t.GetComponent<Text>();
		Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null ? " \"" + text.text + "\"" : ""));
		// Indents two spaces per level and quotes a Text's contents. Only children with activeSelf
		// are printed, together with their active subtrees.
		foreach (Transform child in t.Cast<Transform>().Where(c => c.gameObject.activeSelf)) Print(child, depth + 1);
	}
}
