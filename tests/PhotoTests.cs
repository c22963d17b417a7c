/*
 * Checks taking, saving and sharing a photo of a scanned page, and the reset wipe. Tests scan the
 * sample page through the Host and tap scanner buttons. They then look at active objects, the
 * audio sources, and the gallery and facebook folders in the data folder, or step single frames
 * with Player.Frame to watch the wipe.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PhotoTests
{
	/// <summary>
	/// An absent gallery folder counts as empty.
	/// </summary>
	private static string[] Gallery(Host host) { string g = Path.Combine(host.Data, "gallery"); return Directory.Exists(g) ? Directory.GetFiles(g) : new string[0]; }

	[Fact]
	public void PhotoOfATrackedPageFlashesPreviewsAndLandsInTheGallery()
	{
		using (Host host = new Host())
		{
			host.Scan();
			host.Do("tap Scanner PhotoButtonEvent");
			// Right after the tap the flash shows and the capture sound plays.
			Assert.True(Host.Active("Canvas/Scanner/Flash"));
			Assert.True(Host.Field<AudioSource>(Host.Find("Audio").GetComponent<AudioController>(), "_cameraCaptureSource").isPlaying);
			host.Do("wait 1");
			// One second later both the flash and the preview are gone; the preview opens by 1.3
			// seconds.
			Assert.False(Host.Active("Canvas/Scanner/Flash") || Host.Active("Canvas/Scanner/PreviewDialog"));
			host.Do("wait 0.3");
			Assert.True(Host.Active("Canvas/Scanner/PreviewDialog"));
			Texture2D shot = Host.Find("Canvas").GetComponent<UIController>().ScreenShot;
			// The preview shows the very texture the controller captured, not a copy.
			Assert.Same(shot, Host.Find("Canvas/Scanner/PreviewDialog/PreviewImage").GetComponent<RawImage>().texture);

			string photo = Assert.Single(Gallery(host));
			Assert.Matches(@"IMG_\d{8}_\d{6}\.jpg$", photo);
			Texture2D saved = new Texture2D(1, 1);
			Assert.True(saved.LoadImage(File.ReadAllBytes(photo)));
			// The saved photo has the 640 by 480 screen size that Player.Reset sets.
			Assert.Equal(640, saved.width);
			Assert.Equal(480, saved.height);
			Color32 red = saved.GetPixel(280, 300);
			Assert.True(red.r > 200 && red.g < 80 && red.b < 80);
		}
	}

	[Fact]
	public void PhotoWithNoPageTrackedDoesNothing()
	{
		using (Host host = new Host())
		{
			host.Do("wait 2", "tap Tutorial PlayButtonEvent", "tap Scanner PhotoButtonEvent", "wait 2");
			Assert.Empty(Gallery(host));
			Assert.False(Host.Active("Canvas/Scanner/Flash") || Host.Active("Canvas/Scanner/PreviewDialog"));
		}
	}

	[Fact]
	public void ShareFailsOfflineAndKeepsShareOpenThenPostsCaptionAndPhoto()
	{
		using (Host host = new Host())
		{
			host.Scan();
			// Waiting 1.5 seconds lets the preview open before the network drops and share is
			// tapped.
			host.Do("tap Scanner PhotoButtonEvent", "wait 1.5", "network none", "tap Scanner ShareButtonEvent");
			Assert.Contains("Share failed", host.Log);
			Assert.True(Host.Active("Canvas/Scanner/PreviewDialog/PreviewShare"));
			Assert.False(Host.Active("Canvas/Scanner/PreviewDialog/PreviewShareOk"));

			host.Do("network wifi", "tap Scanner ShareButtonEvent");
			string posts = Path.Combine(host.Data, "facebook");
			// The first post is written as 1.txt, holding the caption and ending in the page name,
			// and 1-photo.jpg, holding the gallery photo's bytes.
			Assert.Contains("message: ", File.ReadAllText(Path.Combine(posts, "1.txt")));
			Assert.EndsWith(" page1", File.ReadAllText(Path.Combine(posts, "1.txt")));
			Assert.Equal(File.ReadAllBytes(Assert.Single(Gallery(host))), File.ReadAllBytes(Path.Combine(posts, "1-photo.jpg")));
			Assert.False(Host.Active("Canvas/Scanner/PreviewDialog/PreviewShare"));
			Assert.True(Host.Active("Canvas/Scanner/PreviewDialog/PreviewShareOk"));
		}
	}

	[Fact]
	public void ResetWipesThePanelsInOrderAndResetsEveryTarget()
	{
		using (Host host = new Host())
		{
			host.Scan();
			// Reset is tapped twice; the expected list below has each panel once on and once off,
			// so the second tap must not start another wipe within these frames.
			host.Do("lose page1", "tap Scanner ResetButtonEvent", "tap Scanner ResetButtonEvent");
			Assert.True(Host.Field<AudioSource>(Host.Find("Audio").GetComponent<AudioController>(), "_wipeSource").isPlaying);
			Transform wipe = Host.Find("Canvas/Scanner/Wipe").transform;
			List<string> changes = new List<string>();
			HashSet<string> on = new HashSet<string>();
			for (int frame = 0; frame < 60; frame++)
			{
				foreach (Transform panel in wipe)
					if (panel.gameObject.activeSelf != on.Contains(panel.name))
					{
						changes.Add((on.Contains(panel.name) ? "-" : "+") + panel.name);
						// Remove fails only when the panel was off, so this toggles the set to
						// match the panel.
						if (!on.Remove(panel.name)) on.Add(panel.name);
					}
				// While all seven panels cover the view, the scene under page1 must already be
				// hidden.
				if (on.Count == 7) Assert.False(Host.Find("ImageTargets").transform.FindChild("page1/page1").gameObject.activeSelf);
				Player.Frame();
			}
			string[] colours = { "Purple", "Blue", "LightBlue", "Green", "Yellow", "Orange", "Red" };
			Assert.Equal(colours.Select(c => "+" + c).Concat(colours.Select(c => "-" + c)), changes);

			host.Do("track page1");
			// Right after the reset, tracking alone does not show the scene; a new four-second
			// scan does.
			Assert.False(Host.Find("ImageTargets").transform.FindChild("page1/page1").gameObject.activeSelf);
			host.Do("wait 4");
			Assert.True(Host.Active("ImageTargets/page1/page1"));
		}
	}
}
