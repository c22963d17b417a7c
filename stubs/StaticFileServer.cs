// Stand-in for the app's web server: serves a folder's files over HTTP on 127.0.0.1, 404 for a missing one.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public sealed class StaticFileServer : IDisposable
{
	private readonly HttpListener _listener = new HttpListener();
	private readonly string _root;

	public StaticFileServer(string folder, int port)
	{
		_root = Path.GetFullPath(folder) + Path.DirectorySeparatorChar;
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		Task.Run(Serve);
	}

	private async Task Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await _listener.GetContextAsync(); }
			catch (Exception) { return; }
			string file = Path.GetFullPath(Path.Combine(_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'))));
			if (file.StartsWith(_root) && File.Exists(file))
			{
				byte[] data = File.ReadAllBytes(file);
				context.Response.ContentLength64 = data.Length;
				context.Response.OutputStream.Write(data, 0, data.Length);
			}
			else context.Response.StatusCode = 404;
			context.Response.Close();
		}
	}

	public void Dispose() { _listener.Close(); }
}
