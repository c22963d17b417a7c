// The start: builds the app's two scenes on the stand-in player and runs the typed commands, one a line.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		using (App.Start(Settings.From(args)))
		{
			string line;
			while (!UnityEngine.Player.Quitting && (line = Console.ReadLine()) != null)
			{
				try
				{
					if (!App.Command(line)) break;
				}
				catch (Exception e)
				{
					Console.WriteLine(line + ": " + e.Message);
				}
			}
		}
		return 0;
	}
}
