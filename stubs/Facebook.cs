// Stand-in for the Facebook SDK: a post writes its fields and files into persistentDataPath/facebook and answers at once; with no network it answers with an error.
using System.IO;
using System.Linq;
using UnityEngine;

public enum HttpMethod { POST }

public class FBResult
{
	public string Error { get; internal set; }
	public string Text { get; internal set; }
}

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			callback(new FBResult { Error = "Network unreachable" });
			return;
		}
		string folder = Path.Combine(Application.persistentDataPath, "facebook");
		Directory.CreateDirectory(folder);
		string id = (Directory.GetFiles(folder, "*.txt").Length + 1).ToString();
		File.WriteAllText(Path.Combine(folder, id + ".txt"), method + " " + query + "\n" + string.Join("\n", formData.fields.Select(f => f.Key + ": " + f.Value)));
		foreach (var file in formData.files) File.WriteAllBytes(Path.Combine(folder, id + "-" + file.Key), file.Value);
		Debug.Log("[FB] " + method + " " + query + " posted as " + id);
		callback(new FBResult { Text = "{\"id\":\"" + id + "\"}" });
	}
}
