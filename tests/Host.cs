using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the app as the example does, on a fresh data folder and a copy of the sample server on a free port, and keeps its log.</summary>
public sealed class Host : IDisposable
{
	public readonly string Data = Temp(), Server = Temp(), Streaming = Temp();
	public readonly Settings Settings;
	private readonly StringWriter _log = new StringWriter();
	private readonly TextWriter _console = Console.Out;
	private IDisposable _app;

	public Host(Action<Host> prepare = null)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		Settings = new Settings { Data = Data, Server = Server, StreamingAssets = Streaming, Port = ((IPEndPoint)free.LocalEndpoint).Port };
		free.Stop();
		foreach (string f in Directory.GetFiles(Path.Combine(App.Root, "stubs", "server")))
			File.Copy(f, Path.Combine(Server, Path.GetFileName(f)), true);
		Directory.CreateDirectory(Path.Combine(Streaming, "languages"));
		File.Copy(Path.Combine(App.Root, "src", "StreamingAssets", "languages", "languages.xml"), LanguageFile);
		ServerFile("bundles.xml", s => s.Replace(":8642/", ":" + Settings.Port + "/"));
		Globals.APP_VERSION_ID = 1001;
		prepare?.Invoke(this);
		Console.SetOut(_log);
		_app = App.Start(Settings);
	}

	private static string Temp() { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"))).FullName; }

	public void ServerFile(string name, Func<string, string> change)
	{
		string file = Path.Combine(Server, name);
		if (File.Exists(file)) File.WriteAllText(file, change(File.ReadAllText(file)));
	}

	/// <summary>Starts again on the same data folder.</summary>
	public void Restart()
	{
		_app.Dispose();
		_app = App.Start(Settings);
	}

	public string LanguageFile { get { return Path.Combine(Streaming, "languages", "languages.xml"); } }
	public string Log { get { return _log.ToString(); } }
	public void Do(params string[] commands) { foreach (string c in commands) App.Command(c); }
	/// <summary>Loads, opens the scanner, shows the sample page to the camera and tracks it until scanned.</summary>
	public void Scan()
	{
		Do("wait 2", "tap Tutorial PlayButtonEvent", PageFrame, "track page1", "wait 4");
	}

	public LoadAssetBundle Loader() { return GameObject.Find("Loader").GetComponent<LoadAssetBundle>(); }
	/// <summary>The command that shows the sample page to the camera.</summary>
	public static readonly string PageFrame = "frame " + Path.Combine(App.Root, "example", "page.png");
	public static GameObject Find(string path) { return GameObject.Find(path); }
	public static bool Active(string path) { return GameObject.Find(path) != null; }
	public static T Field<T>(object target, string name) { return (T)Scenes.Field(target, name).GetValue(target); }

	/// <summary>The names of the active screens under Canvas.</summary>
	public static string[] Screens()
	{
		return GameObject.Find("Canvas").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && new[] { "Splash", "Tutorial", "Scanner" }.Contains(t.name)).Select(t => t.name).ToArray();
	}

	public void Dispose()
	{
		Console.SetOut(_console);
		_app.Dispose();
		Globals.APP_VERSION_ID = 1001;
		foreach (string d in new[] { Data, Server, Streaming }) Directory.Delete(d, true);
	}
}
