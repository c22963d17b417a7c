/*
 * Switches coloured panel objects on or off one at a time, chosen by a PanelColor value; the
 * panels are set in the inspector and no state is kept between calls.
 */
using UnityEngine;

public class UIWipe : MonoBehaviour {
    public enum PanelColor
    {
        Purple,
        Blue,
        LightBlue,
        Green,
        Yellow,
        Orange,
        Red,
    }

    [SerializeField]
    private GameObject _purplePanel;
    [SerializeField]
    private GameObject _bluePanel;
    [SerializeField]
    private GameObject _lightBluePanel;
    [SerializeField]
    private GameObject _greenPanel;
    [SerializeField]
    private GameObject _yellowPanel;
    [SerializeField]
    private GameObject _orangePanel;
    [SerializeField]
    private GameObject _redPanel;

    /// <summary>
    /// Each of the seven colours maps to its own panel and only that panel changes, so several
    /// panels can be active together until each is turned off by its own call.
    /// </summary>
    public void SetPanelActive(PanelColor color, bool active)
    {
        switch (color)
        {
            case PanelColor.Blue:
                _bluePanel.SetActive(active);
                break;
            case PanelColor.Green:
                _greenPanel.SetActive(active);
                break;
            case PanelColor.LightBlue:
                _lightBluePanel.SetActive(active);
                break;
            case PanelColor.Orange:
                _orangePanel.SetActive(active);
                break;
            case PanelColor.Purple:
                _purplePanel.SetActive(active);
                break;
            case PanelColor.Red:
                _redPanel.SetActive(active);
                break;
            case PanelColor.Yellow:
                _yellowPanel.SetActive(active);
                break;
        }
    }
 }
