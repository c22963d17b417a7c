/*
 * Checks the scanner screen: the tutorial slides and play button, going back and quitting, the
 * hint timing, the viewfinder status, capturing and warping the tracked page onto its scene, and
 * the native warp on a tiny picture. Helpers reach the scene object under the page1 target, the
 * texture on its Model, and the camera behaviour. Timed steps rely on wait commands running that
 * much game time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using QCARBehaviour = Vuforia.QCARBehaviour;

public class ScannerTests
{
	/// <summary>
	/// The second page1 is the scene object under the target of that name.
	/// </summary>
	private static GameObject Prefab() { return Host.Find("ImageTargets").transform.FindChild("page1/page1").gameObject; }
	/// <summary>
	/// The first material's main texture on Model holds the captured page; it is null after a scan
	/// is discarded.
	/// </summary>
	private static Texture2D Page() { return (Texture2D)Prefab().transform.FindChild("Model").GetComponent<MeshRenderer>().materials[0].mainTexture; }
	private static QCARBehaviour Camera() { return Object.FindObjectOfType<QCARBehaviour>(); }

	[Fact]
	public void PlayButtonShowsAfterTheLastSlideAndOnLaterStarts()
	{
		using (Host host = new Host())
		{
			host.Do("wait 2");
			Assert.True(Host.Active("Canvas/Tutorial/Slide1"));
			Assert.False(Host.Active("Canvas/Tutorial/PrevButton") || Host.Active("Canvas/Tutorial/PlayButton"));
			host.Do("tap Tutorial NextSlide");
			Assert.True(Host.Active("Canvas/Tutorial/Slide2") && Host.Active("Canvas/Tutorial/PrevButton"));
			Assert.False(Host.Active("Canvas/Tutorial/PlayButton"));
			host.Do("tap Tutorial NextSlide");
			Assert.True(Host.Active("Canvas/Tutorial/PlayButton"));
			Assert.False(Host.Active("Canvas/Tutorial/NextButton"));

			host.Restart();
			host.Do("wait 2");
			// On later starts the play button already shows on the first slide.
			Assert.True(Host.Active("Canvas/Tutorial/Slide1") && Host.Active("Canvas/Tutorial/PlayButton"));
			host.Do("tap Tutorial PlayButtonEvent");
			Assert.Equal(new[] { "Scanner" }, Host.Screens());
			// Escape goes from Scanner back to Tutorial and turns the camera off; a second escape
			// quits.
			host.Do("key escape");
			Assert.Equal(new[] { "Tutorial" }, Host.Screens());
			Assert.False(Camera().enabled);
			host.Do("key escape");
			Assert.True(Player.Quitting);
		}
	}

	[Fact]
	public void FirstHintOpensAfterFiveSecondsAndClosesOnFullTracking()
	{
		using (Host host = new Host())
		{
			host.Do("wait 2", "tap Tutorial PlayButtonEvent");
			Assert.True(Camera().enabled);
			// The hint sign shows after five seconds and its dialog about half a second later.
			host.Do("wait 5.1");
			Assert.True(Host.Active("Canvas/Scanner/XanderHint"));
			Assert.False(Host.Active("Canvas/Scanner/HintDialog"));
			host.Do("wait 0.5");
			Assert.True(Host.Active("Canvas/Scanner/HintDialog"));

			host.Do(Host.PageFrame, "track page1", "wait 0.3");
			Assert.False(Host.Active("Canvas/Scanner/HintDialog") || Host.Active("Canvas/Scanner/XanderHint"));
			Assert.Equal(TargetQuality.Full, Host.Field<TargetQuality>(Host.Find("Canvas/Scanner").GetComponent<UIViewfinder>(), "_viewfinderStatus"));
			// Only the green channel is compared.
			Assert.Equal(Color.green.g, Host.Find("Canvas/Scanner/Viewfinder").GetComponent<Image>().color.g);

			host.Do("tap Scanner HomeButtonEvent");
			Assert.False(Camera().enabled);
			Assert.Equal(new[] { "Tutorial" }, Host.Screens());
		}
	}

	[Fact]
	public void TrackedPageIsCapturedWarpedAndShownUprightOnItsScene()
	{
		using (Host host = new Host())
		{
			host.Scan();
			Texture2D page = Page();
			Assert.Equal(1024, page.width);
			Assert.Equal(1024, page.height);
			// The picture's page: red top left, green top right, blue bottom left, yellow bottom right.
			Assert.Equal(new Color32(230, 40, 40, 255), (Color32)page.GetPixel(256, 768));
			Assert.Equal(new Color32(40, 200, 60, 255), (Color32)page.GetPixel(768, 768));
			Assert.Equal(new Color32(40, 60, 220, 255), (Color32)page.GetPixel(256, 256));
			Assert.Equal(new Color32(240, 220, 40, 255), (Color32)page.GetPixel(768, 256));
			Assert.True(Prefab().activeSelf);
			Assert.True(Host.Active("Canvas/Scanner/PhotoButton"));

			host.Do("lose page1");
			Assert.False(Prefab().activeSelf);
			Assert.True(Host.Active("Canvas/Scanner/PhotoButtonIdle"));
			Assert.False(Host.Active("Canvas/Scanner/PhotoButton"));
			host.Do("track page1");
			Assert.True(Prefab().activeSelf);
			// Tracking again reuses the captured texture instead of scanning once more.
			Assert.Same(page, Page());
		}
	}

	[Fact]
	public void PageLostDuringTheScanIsDiscardedAndScannedAgain()
	{
		using (Host host = new Host())
		{
			host.Do("wait 2", "tap Tutorial PlayButtonEvent", Host.PageFrame, "track page1", "wait 1.5");
			Assert.True(Host.Find("ImageTargets/page1/Rainbow Effect") != null);
			// Losing the page 1.5 seconds into the scan must drop it: three seconds later there is
			// no scene and no texture.
			host.Do("lose page1", "wait 3");
			Assert.False(Prefab().activeSelf);
			Assert.Null(Page());
			// A fresh four-second scan then succeeds.
			host.Do("track page1", "wait 4");
			Assert.True(Prefab().activeSelf);
			Assert.NotNull(Page());
		}
		using (Host host = new Host())
		{
			// Lost and found again mid-scan: only the scan begun after it, ending at about 4.7 s, shows the scene.
			host.Do("wait 2", "tap Tutorial PlayButtonEvent", Host.PageFrame, "track page1", "wait 1.5", "lose page1", "track page1", "wait 2.5");
			// The scene still hidden here shows the scan begun before the loss was dropped; one
			// more second lets the new scan end.
			Assert.False(Prefab().activeSelf);
			host.Do("wait 1");
			Assert.True(Prefab().activeSelf);
		}
	}

	[Fact]
	public void NativeWarpMapsTheCornersOntoTheRectangleRowsBottomUp()
	{
		// 4x2 picture, rows bottom-up: bottom row 1,2,3,4 and top row 5,6,7,8 (blue values).
		byte[] picture = Enumerable.Range(1, 8).SelectMany(i => new byte[] { (byte)i, 0, 0 }).ToArray();
		// Corner y runs down from the top while buffer rows run up, so these corners span the
		// whole picture and the warp returns it unchanged.
		PerspectiveWarpController.Corners whole = new PerspectiveWarpController.Corners
		{ topLeft = new Vector2(0, 0), topRight = new Vector2(4, 0), bottomRight = new Vector2(4, 2), bottomLeft = new Vector2(0, 2) };
		Assert.Equal(picture.Select(b => b / 255f), PerspectiveWarpController.Warp(picture, 4, 2, whole, 4, 2).GetPixels32().SelectMany(c => new[] { ((Color)c).b, ((Color)c).g, ((Color)c).r }));

		// The right half turned a quarter (its top edge on the right side), and a quad half outside the picture.
		PerspectiveWarpController.Corners turned = new PerspectiveWarpController.Corners
		{ topLeft = new Vector2(4, 0), topRight = new Vector2(4, 2), bottomRight = new Vector2(2, 2), bottomLeft = new Vector2(2, 0) };
		// Output rows come bottom-up: the top row 8, 4 starts at the picture's top right (pixel 8)
		// and runs down the right edge to pixel 4, and the bottom row 7, 3 follows the column at x
		// 2.
		Assert.Equal(new byte[] { 7, 3, 8, 4 }, PerspectiveWarpController.Warp(picture, 4, 2, turned, 2, 2).GetPixels32().Select(c => c.b).ToArray());
		PerspectiveWarpController.Corners outside = new PerspectiveWarpController.Corners
		{ topLeft = new Vector2(2, 0), topRight = new Vector2(6, 0), bottomRight = new Vector2(6, 2), bottomLeft = new Vector2(2, 2) };
		// Source x runs from 2 to 6, so the right half of each output row falls outside the
		// picture and reads 0.
		Assert.Equal(new byte[] { 3, 4, 0, 0, 7, 8, 0, 0 }, PerspectiveWarpController.Warp(picture, 4, 2, outside, 4, 2).GetPixels32().Select(c => c.b).ToArray());
	}
}
