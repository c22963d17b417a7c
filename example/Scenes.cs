// The app's two scenes, built with the fields a Unity scene would set.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using QCARBehaviour = Vuforia.QCARBehaviour;

/// <summary>
/// Each builder creates the scene's objects by hand and fills their private serialized fields
/// through Set. App.Start registers Splash as scene 0 and App as scene 1.
/// </summary>
public static class Scenes
{
	/// <summary>Scene 0: the splash video, then scene 1.</summary>
	public static void Splash()
	{
		GameObject splash = UI("Splashscreen", null, true, typeof(Canvas));
		// Set takes name and value pairs. _sceneId 1 names the scene that follows the video, and
		// the music clip lasts two seconds.
		Set(splash.AddComponent<SplashscreenVideoDeluxe>(),
			"_videoImage", UI("Video", splash.transform, true, typeof(RawImage)).GetComponent<RawImage>(),
			"_backgroundImage", UI("Background", splash.transform, true, typeof(Image)).GetComponent<Image>(),
			"_music", Sound(splash, "Music", 2), "_sceneId", 1);
	}

	/// <summary>Scene 1: the app.</summary>
	public static void App(string versionUrl, string xmlUrl)
	{
		new GameObject("Analytics", typeof(GoogleAnalyticsV3));
		GameObject arCamera = new GameObject("ARCamera", typeof(Camera)) { tag = "MainCamera" };
		arCamera.transform.position = new Vector3(0, 200, 0);
		// The camera sits 200 units up. Turning 90 degrees about x points its forward axis down
		// the negative y axis, so it looks straight down.
		arCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
		QCARBehaviour qcar = arCamera.AddComponent<QCARBehaviour>();
		// The same disabled QCARBehaviour is handed to the loader and the scanner as their
		// qcarBehaviour and _behaviour fields.
		qcar.enabled = false;
		new GameObject("ImageTargets", typeof(ClearTargets));
		// Set returns its target with its own type, so the component can be kept for later wiring.
		LoadAssetBundle loader = Set(new GameObject("Loader").AddComponent<LoadAssetBundle>(), "qcarBehaviour", qcar, "xmlUrl", xmlUrl);
		Set(new GameObject("Language").AddComponent<LanguageController>(),
			"_languages", new[] { "English", "Dutch" }, "_loadSystemLanguage", true, "_fallbackLanguage", "English");
		FBholder facebook = new GameObject("Facebook").AddComponent<FBholder>();
		GameObject audio = new GameObject("Audio");
		AudioController audioController = Set(audio.AddComponent<AudioController>(),
			"_cameraCaptureSource", Sound(audio, "CameraCapture", 1), "_wipeSource", Sound(audio, "Wipe", 1.5f));

		GameObject canvas = UI("Canvas", null, true, typeof(Canvas));
		canvas.tag = "UI";
		((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		// The click source is added to the canvas but kept in no field here.
		Sound(canvas, "Click", 0.2f);
		UIController ui = canvas.AddComponent<UIController>();

		// Home screen
		GameObject splash = UI("Splash", canvas.transform, false);
		Text preloaderText = Label("Preloader", splash.transform, "");
		// The preloader is given eight white dot colours.
		PreloaderController preloader = Set(preloaderText.gameObject.AddComponent<PreloaderController>(), "_dotColors", Enumerable.Repeat(Color.white, 8).ToList());
		// Each Box below is an inactive child of the home screen holding one label. For example,
		// "UpdateBox" gets the child "UpdateText".
		Set(splash.AddComponent<UISplash>(), "_controller", ui, "_preloader", preloader, "_assetBundleLoader", loader,
			"_versionLabel", Label("VersionLabel", splash.transform, ""),
			"_updateBox", Box("UpdateBox", splash, "A new version is available, please update the app."),
			"_internetBox", Box("InternetBox", splash, "No WiFi: download the pages over mobile data?"),
			"_downloadBox", Box("DownloadBox", splash, "Downloading the colouring pages..."),
			"_noDataBox", Box("NoDataBox", splash, "No internet connection, please try again."),
			"_versionUrl", versionUrl, "_playStoreUrl", "https://play.google.com/store/apps/details?id=com.example.colouring",
			"_appStoreUrl", "https://itunes.apple.com/app/id000000000",
			"_xanderAnimation", UI("Xander", splash.transform, true, typeof(Animation)).GetComponent<Animation>());

		// Tutorial
		GameObject tutorial = UI("Tutorial", canvas.transform, false);
		string[] slideTexts = { "Colour in a page.", "Point the camera at your page.", "Watch your drawing come to life!" };
		GameObject[] slides = new GameObject[3], slideButtons = new GameObject[3];
		// Builds Slide1 to Slide3, each with its SlideNText label, and SlideButton1 to
		// SlideButton3 as siblings under the tutorial.
		for (int i = 0; i < 3; i++)
		{
			slides[i] = UI("Slide" + (i + 1), tutorial.transform);
			Label("Slide" + (i + 1) + "Text", slides[i].transform, slideTexts[i]);
			slideButtons[i] = UI("SlideButton" + (i + 1), tutorial.transform);
		}
		Set(tutorial.AddComponent<UITutorial>(), "_controller", ui, "_slides", slides, "_slideButtons", slideButtons,
			"_prevButton", UI("PrevButton", tutorial.transform), "_nextButton", UI("NextButton", tutorial.transform),
			"_playButton", UI("PlayButton", tutorial.transform));

		// Scanner
		GameObject scanner = UI("Scanner", canvas.transform, false);
		Transform s = scanner.transform;
		GameObject homeButton = UI("HomeButton", s), resetButton = UI("ResetButton", s);
		GameObject photoButton = UI("PhotoButton", s), photoButtonIdle = UI("PhotoButtonIdle", s);
		GameObject viewfinder = UI("Viewfinder", s, true, typeof(Image));
		Text viewfinderText = Label("ViewfinderText", viewfinder.transform, "Point the camera at a colouring page.");
		// "HintDialog" loses "Dialog", so its label is named "HintText".
		GameObject hint = Box("HintDialog", scanner, "Hold the phone so that the whole page is in view.");
		GameObject preview = UI("PreviewDialog", s, false);
		// The share button starts active and its "Shared!" counterpart starts hidden.
		GameObject share = UI("PreviewShare", preview.transform), shareOk = UI("PreviewShareOk", preview.transform, false);
		Label("ShareText", share.transform, "Share on Facebook");
		Label("ShareOkText", shareOk.transform, "Shared!");
		RawImage previewImage = UI("PreviewImage", preview.transform, true, typeof(RawImage), typeof(PreviewScaler)).GetComponent<RawImage>();
		UIScanner uiScanner = Set(scanner.AddComponent<UIScanner>(), "_controller", ui, "_behaviour", qcar,
			"_photoButton", photoButton, "_photoButtonIdle", photoButtonIdle, "_guiElements", new[] { homeButton, resetButton, viewfinder },
			"_hintDialog", hint, "_previewDialog", preview, "_previewShare", share, "_previewShareOk", shareOk,
			"_previewImage", previewImage, "_watermark", UI("Watermark", s, false),
			"_xanderHint", UI("XanderHint", s, false), "_xanderPreview", UI("XanderPreview", s, false));
		UIViewfinder uiViewfinder = Set(scanner.AddComponent<UIViewfinder>(), "_scanner", uiScanner,
			"_viewfinderImage", viewfinder.GetComponent<Image>(), "_viewfinderText", viewfinderText,
			"_noTrackingColor", Color.white, "_badTrackingColor", new Color(1, 0.5f, 0), "_goodTrackingColor", Color.green);
		GameObject wipe = UI("Wipe", s);
		string[] colours = { "Purple", "Blue", "LightBlue", "Green", "Yellow", "Orange", "Red" };
		UIWipe uiWipe = wipe.AddComponent<UIWipe>();
		// Builds each field name from its colour, such as "Purple" giving "_purplePanel" and
		// "LightBlue" giving "_lightBluePanel". Each panel is an inactive GameObject with an
		// Image.
		foreach (string colour in colours) Set(uiWipe, "_" + char.ToLower(colour[0]) + colour.Substring(1) + "Panel", UI(colour, wipe.transform, false, typeof(Image)));
		GameObject flash = UI("Flash", s, false, typeof(Image));

		// The Facebook holder was made before the scanner existed, so its _scanner is filled only
		// now.
		Set(facebook, "_scanner", uiScanner);
		// The controller is wired last because it refers to nearly every object above. The splash
		// screen is both the active screen and _splashScreen.
		Set(ui, "_facebook", facebook, "_audioController", audioController, "_activeScreen", splash,
			"_splashScreen", splash, "_tutorialScreen", tutorial, "_scannerScreen", scanner, "_scanner", uiScanner,
			"_viewfinder", uiViewfinder, "_flashUI", flash, "_flashDuration", 0.3f, "_wipeUI", uiWipe, "_wipingTime", 1.5f);
	}

	private static GameObject UI(string name, Transform parent, bool active = true, params Type[] components)
	{
		// RectTransform always comes first, followed by any extra component types.
		GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
		// With worldPositionStays false the child keeps its local values. A null parent leaves the
		// object at the scene's root.
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	private static Text Label(string name, Transform parent, string text)
	{
		Text t = UI(name, parent, true, typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>An inactive dialog holding one Text, named as the dialog with "Text" for "Box" or "Dialog".</summary>
	private static GameObject Box(string name, GameObject parent, string text)
	{
		GameObject box = UI(name, parent.transform, false);
		// Replace removes every "Box" and "Dialog" in the name before "Text" is appended.
		Label(name.Replace("Box", "").Replace("Dialog", "") + "Text", box.transform, text);
		return box;
	}

	private static AudioSource Sound(GameObject go, string clip, float seconds)
	{
		AudioSource a = go.AddComponent<AudioSource>();
		// The sample count is the seconds times 44100, truncated. For example, 0.2 seconds gives
		// 8820 mono samples, which reads back as a length of 0.2 s.
		a.clip = AudioClip.Create(clip, (int)(seconds * 44100), 1, 44100, false);
		return a;
	}

	/// <summary>A serialized field of the object's class or a base class.</summary>
	public static System.Reflection.FieldInfo Field(object target, string name)
	{
		System.Reflection.FieldInfo f = null;
		// DeclaredOnly searches one class at a time, walking down through the base types, so
		// private fields declared in a base class are found too. If no class declares the name, t
		// reaches null after object and the next GetField throws.
		for (Type t = target.GetType(); f == null; t = t.BaseType)
			f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
		return f;
	}

	/// <summary>Sets serialized fields, given as name and value pairs, as the scene file would.</summary>
	public static T Set<T>(T target, params object[] fields)
	{
		// The arguments must come in pairs with a string name first. An odd count throws at
		// fields[i + 1], and a value of the wrong type makes SetValue throw ArgumentException.
		for (int i = 0; i < fields.Length; i += 2) Field(target, (string)fields[i]).SetValue(target, fields[i + 1]);
		return target;
	}
}
