/*
 * Checks UI and helper components in small scenes built for each test, mostly against exact sizes,
 * positions and strings. Scene resets the player and loads an empty scene, adding a sized Canvas
 * when dimensions are given, and UI makes RectTransform objects with extra components. Scenes.Set
 * fills named fields before the first Player.Frame, and Player.Frame or Player.Run then advances
 * time. The touch test runs the app in a Host instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WidgetTests
{
	/// <summary>An empty scene holding a Canvas of that size, when given one.</summary>
	private static void Scene(float width = 0, float height = 0)
	{
		// Reset comes before loading so objects from earlier tests are gone, and without a size no
		// Canvas exists, which the last block of the scaler test needs.
		Player.RegisterScene(99, () => {});
		Player.Reset();
		Player.LoadScene(99);
		if (width > 0) new GameObject("Canvas", typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
	}

	private static GameObject UI(params System.Type[] components) { return new GameObject("Panel", new[] { typeof(RectTransform) }.Concat(components).ToArray()); }

	/// <summary>
	/// The panel gets both an Image sprite and a RawImage texture of one size, so either scaler
	/// finds a source. Mode must name a member of T's nested PanelScaling enum or Enum.Parse
	/// throws, and one frame applies the scaling.
	/// </summary>
	private static RectTransform Scaled<T>(string mode, int width, int height) where T : MonoBehaviour
	{
		Texture2D texture = new Texture2D(width, height);
		GameObject panel = UI(typeof(Image), typeof(RawImage));
		panel.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, width, height), Vector2.zero);
		panel.GetComponent<RawImage>().texture = texture;
		Scenes.Set(panel.AddComponent<T>(), "_scaling", System.Enum.Parse(typeof(T).GetNestedType("PanelScaling"), mode));
		Player.Frame();
		return panel.GetComponent<RectTransform>();
	}

	[Fact]
	public void ScalersSizePanelsToTheCanvasAsTheirCommentsSay()
	{
		Scene(1080, 1920);
		// CROP takes the larger factor, max(1080/1024, 1920/768) = 2.5, so 1024x768 becomes
		// 2560x1920.
		Assert.Equal(new Vector2(2560, 1920), Scaled<PanelScaler>("CROP", 1024, 768).sizeDelta);
		// SCALE_DOWN takes the smaller factor, min(1080/2000, 1920/1000) = 0.54, giving 1080x540,
		// while an image already inside the canvas keeps its size.
		Assert.Equal(new Vector2(1080, 540), Scaled<PanelScaler>("SCALE_DOWN", 2000, 1000).sizeDelta);
		Assert.Equal(new Vector2(500, 400), Scaled<PanelScaler>("SCALE_DOWN", 500, 400).sizeDelta);
		// CENTER keeps the texture size, NONE leaves sizeDelta at zero, and STRECH anchors to the
		// whole parent.
		Assert.Equal(new Vector2(1024, 768), Scaled<PanelScaler>("CENTER", 1024, 768).sizeDelta);
		Assert.Equal(Vector2.zero, Scaled<PanelScaler>("NONE", 1024, 768).sizeDelta);
		RectTransform stretched = Scaled<PanelScaler>("STRECH", 1024, 768);
		Assert.Equal(new Vector2(1, 1), stretched.anchorMax);
		Assert.Equal(Vector2.zero, stretched.sizeDelta);
		Assert.Equal(new Vector2(1080, 540), Scaled<RawPanelScaler>("SCALE_TO_FIT", 1000, 500).sizeDelta);
		Assert.Equal(new Vector2(2560, 1920), Scaled<RawPanelScaler>("CROP", 1024, 768).sizeDelta);
		Assert.Equal(new Vector2(1080, 540), Scaled<RawPanelScaler>("SCALE_DOWN", 2000, 1000).sizeDelta);

		Scene(1920, 1080);
		// On the landscape canvas the factor is 1080/500 = 2.16, so the height fills the canvas
		// and the width overflows.
		Assert.Equal(new Vector2(2160, 1080), Scaled<RawPanelScaler>("SCALE_TO_FIT", 1000, 500).sizeDelta);
		// With no texture set, the preview gets a centred UV window three quarters wide, 0.125 in
		// from each side.
		RawImage preview = UI(typeof(RawImage), typeof(PreviewScaler)).GetComponent<RawImage>();
		Player.Frame();
		Assert.Equal(0.125f, preview.uvRect.x, 4);
		Assert.Equal(0.75f, preview.uvRect.width, 4);

		Scene();
		// Output is captured only while the scaler is created, and without a Canvas the scaler
		// must log the failure and disable itself.
		System.IO.TextWriter console = System.Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		PanelScaler lost = Scaled<PanelScaler>("CROP", 1024, 768).GetComponent<PanelScaler>();
		System.Console.SetOut(console);
		Assert.False(lost.enabled);
		Assert.Contains("Canvas could not be found", log.ToString());
	}

	[Fact]
	public void PreloaderShowsItsPercentageAndStepsItsDots()
	{
		Scene();
		// Eight colours give eight dots, and Progress sets the text at once, before any frame
		// runs.
		PreloaderController preloader = Scenes.Set(UI(typeof(Text)).AddComponent<PreloaderController>(), "_dotColors", Enumerable.Repeat(Color.white, 8).ToList());
		preloader.Progress = 46;
		Assert.Equal("46%", preloader.GetComponent<Text>().text);
		Player.Frame();
		RectTransform[] dots = preloader.transform.Cast<RectTransform>().ToArray();
		Assert.Equal(8, dots.Length);
		Assert.Equal(0.7f, dots[0].sizeDelta.x, 4);
		Player.Run(0.5f);
		// Clockwise, the head moved to the last dot: the smallest, each one before it a step larger.
		Assert.Equal(0.2f, dots[7].sizeDelta.x, 4);
		Assert.Equal(0.2375f, dots[6].sizeDelta.x, 4);
		Assert.Equal(0.2f + 7 * 0.0375f, dots[0].sizeDelta.x, 4);
	}

	[Fact]
	public void LoadingBarLabelsMovesAndFades()
	{
		Scene();
		GameObject bar = UI();
		GameObject border = UI(typeof(Image)), background = UI(typeof(Image)), progress = UI(typeof(Image));
		progress.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
		Text label = UI(typeof(Text)).GetComponent<Text>();
		// The progress image is 200 wide, and the label puts the rounded percentage in place of
		// [%].
		UILoadingBar loading = Scenes.Set(bar.AddComponent<UILoadingBar>(), "_barBorder", border, "_barBackground", background, "_barProgress", progress,
			"_loadingText", label, "_barBorderColor", Color.white, "_barLabelColor", Color.white, "_loadingLabel", "Loading [%]%");
		Player.Frame();
		Assert.Equal("Initializing...", label.text);
		Assert.Equal(-200, progress.transform.localPosition.x);
		Assert.Equal(0, border.GetComponent<Image>().color.a);
		loading.Progress = 45.6f;
		Player.Frame();
		Assert.Equal("Loading 46%", label.text);
		// A progress of 45.6 shows as 46 and moves the bar from -200 to -200 + 200 × 0.456 =
		// -108.8.
		Assert.Equal(-108.8f, progress.transform.localPosition.x, 3);
		// Above 100 the complete text shows and the bar stops at 0, not 40. The border fades in to
		// about half after 0.4 s and fully by 0.9 s.
		loading.Progress = 120;
		loading.Show(true);
		Player.Run(0.4f);
		Assert.Equal("Complete Loading!", label.text);
		Assert.Equal(0, progress.transform.localPosition.x);
		Assert.InRange(border.GetComponent<Image>().color.a, 0.4f, 0.6f);
		Player.Run(0.5f);
		Assert.Equal(1, border.GetComponent<Image>().color.a);
		loading.Show(false);
		Player.Run(0.9f);
		Assert.Equal(0, border.GetComponent<Image>().color.a);
	}

	[Fact]
	public void MessageBoxShowsEachLayout()
	{
		Scene();
		GameObject ok1 = UI(), cancel = UI(), ok0 = UI(), panel = UI();
		Text label = UI(typeof(Text)).GetComponent<Text>();
		UIMessageBox box = Scenes.Set(UI().AddComponent<UIMessageBox>(), "_okeButton1", ok1, "_cancelButton", cancel, "_okeButton0", ok0, "_messageBoxLabel", label, "_messageBoxPanel", panel);
		// WiFi shows the first OK and Cancel buttons and internet only the other OK. ShowNoMessage
		// hides the panel, and the next Show brings it back.
		box.ShowNoWifiBox();
		Assert.True(ok1.activeSelf && cancel.activeSelf && !ok0.activeSelf);
		Assert.Equal("No WiFi connection!", label.text);
		box.ShowNoInternetBox();
		Assert.True(!ok1.activeSelf && !cancel.activeSelf && ok0.activeSelf);
		Assert.Equal("No internet connection!", label.text);
		box.ShowNoMessage();
		Assert.False(panel.activeSelf);
		box.ShowNoWifiBox();
		Assert.True(panel.activeSelf);
	}

	[Fact]
	public void WaveAnimatorSetsItsMaterialAndAdvancesItsOffsets()
	{
		Scene();
		Image image = UI(typeof(Image)).GetComponent<Image>();
		// The value 7 given for _x is wrapped into [0, 2π), and the first frame adds 5 × deltaTime
		// to it.
		Scenes.Set(image.gameObject.AddComponent<WaveAnimator>(), "_shader", Shader.Find("Custom/Wave"), "_x", 7f, "_color", Color.red);
		Player.Frame();
		Material m = image.material;
		Assert.Equal("Custom/Wave", m.shader.name);
		Assert.Equal(1, m.GetColor("_waveCol").r);
		Assert.Equal(0.1f, m.GetFloat("_waveAmp2"));
		Assert.Equal(7 % (2 * Mathf.PI) + 5 * Time.deltaTime, m.GetFloat("_waveOffX1"), 4);
		// That frame and the frames of Run(2) make 61 steps in all, again wrapped, and the
		// frequency need only lie between 2 and 7.
		Player.Run(2);
		Assert.Equal(Mathf.Repeat(7 + 61 * 5 * Time.deltaTime, 2 * Mathf.PI), m.GetFloat("_waveOffX1"), 3);
		Assert.InRange(m.GetFloat("_waveFreq1"), 2, 7);
	}

	[Fact]
	public void LetterSpacingShiftsEachLetterAndKeepsCentredLinesCentred()
	{
		Scene();
		Text text = UI(typeof(Text)).GetComponent<Text>();
		text.fontSize = 20;
		text.alignment = TextAnchor.MiddleCenter;
		text.text = "abc\nde";
		List<UIVertex> plain = text.vertices;
		text.gameObject.AddComponent<LetterSpacing>().spacing = 10;
		// Distance 10 * 20 / 100 = 2 per letter, less half of the line's added width.
		float[] shifts = { -2, 0, 2, 0, -1, 1 };
		// Each character, the newline too, is a four-vertex quad. In abc the raw offsets 0, 2 and
		// 4 lose half of the added 4, giving -2, 0 and 2, the newline quad stays put, and de goes
		// from 0 and 2 to -1 and 1.
		for (int quad = 0; quad < 6; quad++)
			for (int v = 0; v < 4; v++)
				Assert.Equal(plain[quad * 4 + v].position.x + shifts[quad], text.vertices[quad * 4 + v].position.x, 4);
	}

	[Fact]
	public void ReapplyShadersGivesEachMaterialTheShaderOfItsName()
	{
		Scene();
		GameObject root = new GameObject("Model");
		GameObject child = new GameObject("Child");
		child.transform.parent = root.transform;
		root.SetActive(false);
		// These shaders are new instances that only share names with those Shader.Find returns, so
		// Assert.Same passes only if both materials, the child's too, got the found shader.
		Material own = new Material(new Shader { name = "Unlit/Texture" }), childs = new Material(new Shader { name = "Diffuse" });
		root.AddComponent<MeshRenderer>().material = own;
		child.AddComponent<MeshRenderer>().material = childs;
		root.AddComponent<ReapplyShaders>();
		root.SetActive(true);
		Assert.Same(Shader.Find("Unlit/Texture"), own.shader);
		Assert.Same(Shader.Find("Diffuse"), childs.shader);
	}

	[Fact]
	public void TouchCountsOnlyWhenItEndsOnTheCollider()
	{
		using (Host host = new Host())
		{
			host.Do("wait 2");
			Collider page = Host.Find("ImageTargets/page1").GetComponent<Collider>();
			Vector3 centre = Globals.ARCamera.WorldToScreenPoint(page.transform.position);
			// An ended touch at the page's screen centre counts, but one ended 120 pixels off plus
			// a moved one at the centre does not.
			Input.AddTouch(centre, TouchPhase.Ended);
			Player.Frame();
			Assert.True(Helpers.TouchEndedOnCollider(Globals.ARCamera, page));
			Input.AddTouch(centre + new Vector3(120, 0, 0), TouchPhase.Ended);
			Input.AddTouch(centre, TouchPhase.Moved);
			Player.Frame();
			Assert.False(Helpers.TouchEndedOnCollider(Globals.ARCamera, page));

			host.Do("tap ImageTargets RemoveAllTrackers");
			Assert.Equal(0, Host.Find("ImageTargets").transform.childCount);
			Assert.Empty(Object.FindObjectsOfType<TargetSceneController>());
			Assert.DoesNotContain("Exception", host.Log);
		}
	}

	[Fact]
	public void VersionParsesAndComparesWithTheLocalOne()
	{
		// One or two parts give build 00001, builds print as five digits, and a fourth part is
		// dropped.
		Assert.Equal("2.0.00001", new Version("2").ToString());
		Assert.Equal("2.3.00001", new Version("2.3").ToString());
		Assert.Equal("1.8.00042", new Version("1.8.42.7").ToString());
		// Versions 1.9 and 2.0 are minor updates but 1.8.99999 and 0.9 are not, and 2.0 is also a
		// major update while 1.9 is not.
		Assert.True(VersionController.MinorUpdate(new Version("1.9")));
		Assert.True(VersionController.MinorUpdate(new Version("2.0")));
		Assert.False(VersionController.MinorUpdate(new Version("1.8.99999")));
		Assert.False(VersionController.MinorUpdate(new Version("0.9")));
		Assert.True(VersionController.MajorUpdate(new Version("2.0")));
		Assert.False(VersionController.MajorUpdate(new Version("1.9")));
		Version local = VersionContainer.LocalVersion;
		// IncreaseBuild changes the shared local version, so finally writes 1.8.10564 back, and
		// the expected result is one build above that.
		try { Assert.Equal("1.8.10565", VersionController.IncreaseBuild().ToString()); }
		finally { VersionContainer.LocalVersion = new Version(1, 8, 10564); }
	}
}
