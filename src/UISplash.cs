/*
 * Decides at startup whether the app may run and how its content loads. Start fetches a version
 * string. A newer major or minor version, or a failed request with no saved "bundles" key, stops
 * at a dialog; otherwise the asset bundle loader starts downloading. Update polls the loader each
 * frame until its state is known, loads at once when it is Latest and checks the network when it
 * is New. It then feeds progress to the preloader and switches to the tutorial when loading
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Vuforia;

public class UISplash : MonoBehaviour {
    [SerializeField]
    private UIController _controller;
    [SerializeField]
    private PreloaderController _preloader;
    [SerializeField]
    private LoadAssetBundle _assetBundleLoader;
    [SerializeField]
    private Text _versionLabel;

    [SerializeField]
    private GameObject _updateBox;
    [SerializeField]
    private GameObject _internetBox;
    [SerializeField]
    private GameObject _downloadBox;
    [SerializeField]
    private GameObject _noDataBox;

    [SerializeField]
    private string _versionUrl;
    [SerializeField]
    private string _playStoreUrl;
    [SerializeField]
    private string _appStoreUrl;

    /// <summary>
    /// _stateFound ends the per-frame polling; _starting marks a load begun from it, so the
    /// tutorial switch happens once.
    /// </summary>
    private bool _stateFound = false;
    private bool _starting = false;

    [SerializeField]
    private Animation _xanderAnimation;
    private bool _xanderVisible = false;
    /// Event listeners

    private void OnEnable()
    {
        AnalyticsController.Instance.LogScreen("Home");
        // Start runs once per object, so re-enabling this screen polls the loader again but does
        // not refetch the version.
        _assetBundleLoader.Reset();
        _stateFound = false;
        
        _preloader.Progress = 0;
        _updateBox.SetActive(false);
        _internetBox.SetActive(false);
        _downloadBox.SetActive(false);
        _noDataBox.SetActive(false);
    }

    private void Start()
    {
        StartCoroutine (CheckAppVersion ());
    }

    private void Update()
    {
        // The loader state is polled each frame until it reports something other than
        // Unknown, and is acted on only once.
        if(!_stateFound)
        {
            LoadAssetBundle.UpdateState state = _assetBundleLoader.DownloadAvailable();
            if(state != LoadAssetBundle.UpdateState.Unknown)
            {
                _stateFound = true;
                // A known state other than Latest or New still ends the polling without starting a
                // load.
                if(state == LoadAssetBundle.UpdateState.Latest)
                {
                    _starting = true;
                    StartLoading(false);
                } 
                else if(state == LoadAssetBundle.UpdateState.New)
                {
                    _starting = true;
                    CheckConnection();
                }
            }
            _versionLabel.text = _assetBundleLoader.Version;
        }

        if(_assetBundleLoader.Downloading)
        {
            // Progress shows as a whole percent: 0.456 becomes 46.
            _preloader.Progress = Mathf.RoundToInt(_assetBundleLoader.DownloadProgress * 100);
        }
        else if(_assetBundleLoader.LoadComplete && _starting)
        {
            _starting = false;
            _downloadBox.SetActive(false);
            _controller.ToTutorial();
        }

        // Exit application if home screen
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Quitting is ignored while a download runs.
            if (!_assetBundleLoader.Downloading)
            {
                Application.Quit();
            }
        }
    }
    IEnumerator CheckAppVersion()
    {
        WWW www = new WWW(_versionUrl);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            // A failed request still falls through to downloading when the "bundles" key is saved,
            // or when the animation is already showing.
            if (!PlayerPrefs.HasKey ("bundles")) 
            {
                if(!_xanderVisible)
                {
                    StartCoroutine(ShowXander(_noDataBox));
                    www.Dispose();
                    yield break;
                }
            }
        }
        else if (www.text != null)
        {
            Version external = new Version (www.text);
            // With the local version 1.8.10564, "1.9" or "2.0" stops at the update box, but
            // "1.8.20000" does not, since MinorUpdate ignores the build.
            if (VersionController.MinorUpdate (external)) 
            {
                if(!_xanderVisible)
                {
                    StartCoroutine(ShowXander(_updateBox));
                }
                else
                {
                    _updateBox.SetActive(true);
                }
                
                www.Dispose();
                yield break;
            }  
        }

        Debug.Log("Start loading asset bundle! : " + www.text);
        www.Dispose();
        _assetBundleLoader.StartDownloading ();
    }
    
    private void CheckConnection()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                Debug.Log("Internet: None");
                StartLoading(false); // Load from device
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                Debug.Log("Internet: Mobile Carrier");
                // On a mobile connection nothing loads here; only _internetBox is shown.
                if(!_xanderVisible)
                {
                    StartCoroutine(ShowXander(_internetBox));
                }
                else
                {
                    _internetBox.SetActive(true);
                }
                break;   
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                Debug.Log("Internet: WiFi");
                StartLoading(true);
                break;
        }
    }

    public void StartLoading(bool showPreloader)
    {
        _internetBox.SetActive(false);
        // The first box shown plays the animation via ShowXander; after that, boxes are switched
        // directly.
        if(showPreloader && !_xanderVisible)
        {
            StartCoroutine(ShowXander(_downloadBox));
        }
        else
        {
            _downloadBox.SetActive(showPreloader);
        }

        StartCoroutine(_assetBundleLoader.DownloadAssetBundle());
    }

    public void OpenStorePage()
    {
        Application.OpenURL(_playStoreUrl);
    }

    public void RetryConnection()
    {
        _noDataBox.SetActive(false);
        // Clearing the flag lets the next dialog play the animation again.
        _xanderVisible = false;
        StartCoroutine (CheckAppVersion ());
    }

    IEnumerator ShowXander(GameObject obj)
    {
        // The flag is set before the wait, so callers that check it skip the animation even during
        // the 0.4 s.
        _xanderVisible = true;
        _xanderAnimation.Play();
        yield return new WaitForSeconds (0.4f);
        obj.SetActive(true);
    }
}
