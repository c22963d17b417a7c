/*
 * Runs the app in a Host and checks its start-up. The splash video must show twelve distinct
 * frames, ending on frame11, while no screen is active. One frame later only Splash is active,
 * with its preloader at 0%, and each To tap must leave only that screen active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartTests
{
	[Fact]
	public void SplashPlaysItsFramesThenLoadsTheAppWithTheHomeScreen()
	{
		using (Host host = new Host())
		{
			RawImage video = Host.Find("Splashscreen/Video").GetComponent<RawImage>();
			List<string> shown = new List<string>();
			// The loop stops after 30 frames or once the video object is destroyed, and a frame is
			// recorded only when the texture name changes.
			for (int i = 0; i < 30 && video; i++)
			{
				Player.Frame();
				if (video && (shown.Count == 0 || shown[shown.Count - 1] != video.texture.name)) shown.Add(video.texture.name);
			}
			Assert.Equal(12, shown.Count);
			Assert.Equal("frame11", shown[11]);
			Assert.Empty(Host.Screens());
			Player.Frame();
			Assert.Equal(new[] { "Splash" }, Host.Screens());
			Assert.Equal("0%", Host.Find("Canvas/Splash/Preloader").GetComponent<Text>().text);
		}
	}

	[Fact]
	public void EachToLeavesExactlyOneScreenActive()
	{
		using (Host host = new Host())
		{
			host.Do("wait 1");
			foreach (string screen in new[] { "Tutorial", "Scanner", "Splash", "Scanner", "Tutorial" })
			{
				host.Do("tap Canvas To" + screen);
				Assert.Equal(new[] { screen }, Host.Screens());
			}
			Assert.Contains("[UI Event] To tutorial", host.Log);
		}
	}
}
