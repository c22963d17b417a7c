/*
 * Runs the scanner screen's overlays through the shared UIController. The hint and the photo
 * preview each show a companion object first and their dialog after a coroutine delay, and taking
 * a photo copies the controller's screenshot into the preview. Sharing goes through the
 * controller, with _sharing blocking repeats until ShareSucceded or ShareFailed is called back.
 * OnEnable returns the dialogs and buttons to their idle state each time the screen opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Vuforia;

/// <summary>
/// Scanner screen: owns the hint and photo preview dialogs and turns the Vuforia behaviour on when
/// shown and off when leaving through the home button or the back key.
/// </summary>
public class UIScanner : MonoBehaviour {
    [SerializeField]
    private UIController _controller;

    [SerializeField]
    private QCARBehaviour _behaviour;

    [SerializeField]
    private GameObject _photoButton;
    [SerializeField]
    private GameObject _photoButtonIdle;

    [SerializeField]
    private GameObject[] _guiElements;

    [SerializeField]
    private GameObject _hintDialog;
    /// <summary>
    /// ShowHint checks this after its delay, so a hint closed by CloseHint or OpenPreview within
    /// that half second never appears.
    /// </summary>
    private bool _showHintDialog = false;

    [SerializeField]
    private GameObject _previewDialog;
    [SerializeField]
    private GameObject _previewShare;
    [SerializeField]
    private GameObject _previewShareOk;
    [SerializeField]
    private RawImage _previewImage;
    [SerializeField]
    private GameObject _watermark;

    [SerializeField]
    private GameObject _xanderHint;
    [SerializeField]
    private GameObject _xanderPreview;

    private bool _sharing = false;

    /// Event listeners

    private void OnEnable()
    {
        AnalyticsController.Instance.LogScreen("Scanner");

        // The behaviour is switched on here and off when the scanner is left by the home button
        // or the back key.
        if (_behaviour != null && !_behaviour.enabled)
        {
            Debug.Log("Enabled Scanner");
            _behaviour.enabled = true;
        }

        // Reset variables
        _photoButton.SetActive(false);
        _photoButtonIdle.SetActive(true);
        _hintDialog.SetActive(false);
        _showHintDialog = false;
        _previewDialog.SetActive(false);
        _previewShare.SetActive(true);
        _previewShareOk.SetActive(false);
        _watermark.SetActive(false);
        _xanderHint.SetActive(false);
        _xanderPreview.SetActive(false);
    }

    private void StopQCAR()
    {
        if (_behaviour != null)
        {
            Debug.Log("Disable Scanner");
            _behaviour.enabled = false;
        }
    }

    /// <summary>
    /// The back key leaves the same way HomeButtonEvent does, minus the click sound, stopping the
    /// tracker before switching screens.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            StopQCAR();
            _controller.ToTutorial();
        }
    }
    
    /// Controll methods

    public void ShowGUI(bool value)
    {
        foreach (GameObject elem in _guiElements)
        {
            elem.SetActive(value);
        }
        // The watermark is the inverse of the GUI: hiding the elements shows it.
        _watermark.SetActive(!value);
    }

    /// Button events

    public void HomeButtonEvent()
    {
        StopQCAR();
        _controller.PlayButtonClick();
        _controller.ToTutorial();
    }

    public void PhotoButtonEvent()
    {
        _controller.PhotoButton();
        _previewImage.texture = _controller.ScreenShot;
    }

    public void ToggleCameraButton(bool tracking)
    {
        _photoButton.SetActive(tracking);
        _photoButtonIdle.SetActive(!tracking);
    }

    public void ResetButtonEvent()
    {
        _controller.ResetButtonListener();
    }

    public void OpenHint()
    {
        // No hint is shown while the photo preview is open.
        if (_previewDialog.activeSelf) return;

        _showHintDialog = true;
        // Until the 0.5 s delay ends the dialog is inactive, so a repeated call starts another
        // ShowHint that activates the same dialog.
        if (!_hintDialog.activeSelf)
        {
            StartCoroutine(ShowHint());
        }
    }

    private IEnumerator ShowHint()
    {
        _xanderHint.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        if (_showHintDialog)
        {
            _hintDialog.SetActive(true);
        }
    }

    public void CloseHint()
    {
        _showHintDialog = false;
        // The click sounds only when a visible dialog closes, not when a pending one is cancelled.
        if (_hintDialog.activeSelf)
        {
            _controller.PlayButtonClick();
        }
        _hintDialog.SetActive(false);
        _xanderHint.SetActive(false);
    }

    public void OpenPreview()
    {
        _showHintDialog = false;
        _hintDialog.SetActive(false);
        // Restoring the share button lets each new photo be shared even after the previous one
        // was.
        _previewShare.SetActive(true);
        _previewShareOk.SetActive(false);
        if (!_previewDialog.activeSelf)
        {
            StartCoroutine(ShowPreview());
        }
    }

    private IEnumerator ShowPreview()
    {
        // The _xanderPreview object appears 0.7 s after the call and the dialog 0.5 s later.
        yield return new WaitForSeconds(0.7f);
        _xanderPreview.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        _previewDialog.SetActive(true);
    }

    public void ClosePreview()
    {
        _controller.PlayButtonClick();
        _previewDialog.SetActive(false);
        _xanderPreview.SetActive(false);
    }

    public void ShareButtonEvent()
    {
        _controller.PlayButtonClick();
        // Shares only while the share button shows (that is, not after this preview's share
        // succeeded) and while no other share is running.
        if (!_previewShare.activeSelf || _sharing) return;
        _sharing = true;
        _controller.PlayButtonClick();
        _controller.ShareScreenshot();
    }

    public void ShareSucceded()
    {
        _sharing = false;
        _previewShare.SetActive(false);
        _previewShareOk.SetActive(true);
    }

    public void ShareFailed()
    {
        // The share button stays in place, so the user can try again.
        _sharing = false;
    }
}
