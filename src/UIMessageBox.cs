/*
 * Shows or hides one shared message panel and switches which buttons appear to suit each message.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMessageBox : MonoBehaviour
{
    [SerializeField]
    private GameObject _okeButton1;
    [SerializeField]
    private GameObject _cancelButton;
    [SerializeField]
    private GameObject _okeButton0;
    [SerializeField]
    private Text _messageBoxLabel;
    [SerializeField]
    private GameObject _messageBoxPanel;

    /// <summary>
    /// The WiFi message shows cancel and _okeButton1, while the internet message shows only
    /// _okeButton0. Both set all three buttons, so buttons from the previous message never stay
    /// visible.
    /// </summary>
    public void ShowNoWifiBox()
    {
        _messageBoxPanel.SetActive(true);
        _cancelButton.SetActive(true);
        _okeButton1.SetActive(true);
        _okeButton0.SetActive(false);
        _messageBoxLabel.text = "No WiFi connection!";
    }

    public void ShowNoInternetBox()
    {
        _messageBoxPanel.SetActive(true);
        _cancelButton.SetActive(false);
        _okeButton1.SetActive(false);
        _okeButton0.SetActive(true);
        _messageBoxLabel.text = "No internet connection!";
    }

    /// <summary>
    /// Hides the panel; the ShowNo… methods show it again.
    /// </summary>
    public void ShowNoMessage()
    {
        _messageBoxPanel.SetActive(false);
    }
}
