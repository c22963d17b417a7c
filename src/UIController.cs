/*
 * Switches between the splash, tutorial and scanner screens, showing one at a time through
 * _activeScreen. The photo button captures the frame into _screenshotTexture and names it after
 * the first tracked target; save, share and delete then work on that texture. Reset plays a
 * coloured wipe: the panels appear one by one, every target is reset, and the panels are removed
 * again.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

public class UIController : MonoBehaviour
{

    [SerializeField]
    private FBholder _facebook;
    [SerializeField]
    private AudioController _audioController;

    [SerializeField]
    private GameObject _activeScreen;
    [SerializeField]
    private GameObject _splashScreen;
    [SerializeField]
    private GameObject _tutorialScreen;
    [SerializeField]
    private GameObject _scannerScreen;
    [SerializeField]
    private UIScanner _scanner;
    [SerializeField]
    private UIViewfinder _viewfinder;

    [SerializeField]
    private GameObject _flashUI;
    [SerializeField]
    private float _flashDuration;

    [SerializeField]
    private UIWipe _wipeUI;
    [SerializeField]
    private float _wipingTime;

    /// <summary>
    /// Stays true for the whole wipe coroutine, so ResetButtonListener ignores presses until the
    /// wipe ends.
    /// </summary>
    private bool _wiping = false;

    private Texture2D _screenshotTexture;
    private string _screenshotName;

    private AudioSource _buttonClickSource;

    [DllImport("__Internal", EntryPoint = "TakePhotoFromByteArray")]
    public static extern void TakePhotoFromByteArray(string filename, byte[] bytes, int width, int height);

    public Texture2D ScreenShot
    {
        get
        {
            return _screenshotTexture;
        }
    }

    // Use this for initialization
    void Start()
    {
        _buttonClickSource = GetComponent<AudioSource>();

        _splashScreen.SetActive(false);
        _tutorialScreen.SetActive(false);
        _scannerScreen.SetActive(false);

        // Runs after all three screens are hidden, so the starting screen stays visible even if it
        // is one of them.
        _activeScreen.SetActive(true);
    }

    public UIScanner GetScanner()
    {
        return _scanner;
    }
    public UIViewfinder GetViewfinder()
    {
        return _viewfinder;
    }

    public void ToSplash()
    {
        Debug.Log("[UI Event] To splash");

        // The null check lets the first switch work when no active screen was assigned.
        if (_activeScreen != null)
        {
            _activeScreen.SetActive(false);
        }
        _splashScreen.SetActive(true);
        _activeScreen = _splashScreen;
    }
    public void ToTutorial()
    {
        Debug.Log("[UI Event] To tutorial");

        if (_activeScreen != null)
        {
            _activeScreen.SetActive(false);
        }
        _tutorialScreen.SetActive(true);
        _activeScreen = _tutorialScreen;
    }
    public void ToScanner()
    {
        Debug.Log("[UI Event] To scanner");

        if (_activeScreen != null)
        {
            _activeScreen.SetActive(false);
        }
        _scannerScreen.SetActive(true);
        _activeScreen = _scannerScreen;
    }

    public void PhotoButton()
    {
        StartCoroutine(CaptureScreenshot());
    }

    IEnumerator CaptureScreenshot()
    {
        bool hasTracking = false;
        GameObject targets =  GameObject.Find("ImageTargets");
        // Only the first tracked target counts; its GameObject name becomes _screenshotName.
        foreach(TargetSceneController targetController in targets.GetComponentsInChildren<TargetSceneController>())
        {
            if (targetController.HasTracking)
            {
                _screenshotName = targetController.name;
                hasTracking = true;
                break;
            }
        }

        // With no tracked target, no photo is taken at all.
        if (!hasTracking)
            yield break;

        _scanner.ShowGUI(false);
        
        _screenshotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // ReadPixels reads the screen, so it has to wait until the frame has finished rendering.
        yield return new WaitForEndOfFrame();
        _screenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // Apply uploads the read pixels so the texture can be shown in the preview.
        _screenshotTexture.Apply();

        StartCoroutine(FlashEffect());

        _scanner.ShowGUI(true);
        _scanner.OpenPreview();
        _audioController.PlayCameraCapture();
        SaveScreenshot();
    }

    public void SaveScreenshot()
    {
        // "HH" is the 24-hour clock, so morning and afternoon times give different filenames.
        string hours = System.DateTime.Now.ToString("HHmmss");
        string dateStr = System.DateTime.Now.ToString("MMddyyyy");
        // The name is "IMG_" plus month, day and four-digit year, an underscore, then hours,
        // minutes and seconds.
        string filename = "IMG_" + dateStr + "_" + hours;

        StartCoroutine(SaveAndroidPhoto(filename));
    }

    public IEnumerator SaveAndroidPhoto(string filename)
    {
        // This reads _screenshotTexture, so a capture must have run and DeleteScreenshot must not
        // have run since; ShareScreenshot has the same requirement.
        byte[] bytes = _screenshotTexture.EncodeToJPG();

        AndroidJavaClass unityPlayerObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayerObject.GetStatic<AndroidJavaObject>("currentActivity");

        // Passed to the Java bridge's TakeNativePicture as activity, file name and JPEG bytes, in
        // that order.
        object[] parameters = new object[3]
        {
            unityActivity,
            filename,
            bytes,
        };

        AndroidJavaObject ajo = new AndroidJavaObject("nl.braretra.camlib.Bridge");
        ajo.Call("TakeNativePicture", parameters);
        // The Java object references are released right after the call.
        ajo.Dispose();
        unityActivity.Dispose();
        unityPlayerObject.Dispose();

        bytes = null;

        yield break;

    }

    public void ShareScreenshot()
    {
        byte[] bytes = _screenshotTexture.EncodeToJPG();
        _facebook.SharePhoto("Prismar " + _screenshotName, bytes, true);
        bytes = null;
    }

    public void DeleteScreenshot()
    {
        // The field keeps pointing at the destroyed texture until the next capture replaces it.
        Destroy(_screenshotTexture);
    }

    IEnumerator FlashEffect()
    {
        _flashUI.SetActive(true);
        yield return new WaitForSeconds(_flashDuration);
        _flashUI.SetActive(false);
    }

    public void ResetButtonListener()
    {
        if (!_wiping)
        {
            StartCoroutine(ResetAllScannables());
        }
    }

    IEnumerator ResetAllScannables()
    {
        _wiping = true;

        _audioController.PlayWipe();

        // The coroutine waits delay thirteen times, so the wipe lasts about 13/15 of _wipingTime;
        // 1.5 s gives 0.1 s steps and 1.3 s in all.
        float delay = _wipingTime / 15;

        _wipeUI.SetPanelActive(UIWipe.PanelColor.Purple, true);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Blue, true);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.LightBlue, true);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Green, true);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Yellow, true);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Orange, true);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Red, true);

        // Targets are reset only while all seven panels are showing.
        GameObject targets = GameObject.Find("ImageTargets");

        foreach (TargetSceneController targetController in targets.GetComponentsInChildren<TargetSceneController>())
        {
            targetController.Reset();
        }

        yield return new WaitForSeconds(delay);
        // The panels are removed in the same order they appeared.
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Purple, false);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Blue, false);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.LightBlue, false);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Green, false);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Yellow, false);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Orange, false);
        yield return new WaitForSeconds(delay);
        _wipeUI.SetPanelActive(UIWipe.PanelColor.Red, false);

        _wiping = false;
    }

    public void PlayButtonClick()
    {
        if (_buttonClickSource == null)
            return;

        // A click that is already playing is not restarted, so rapid presses don't cut it off.
        if (!_buttonClickSource.isPlaying)
            _buttonClickSource.Play();
    }

}
