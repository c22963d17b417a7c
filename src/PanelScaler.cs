/*
 * Sizes and positions this object's Image once, in Start, using the mode picked in the inspector.
 * Start finds the object named "Canvas" and takes its sizeDelta as the screen size. It takes the
 * sprite's texture size as the panel's native size, derives the aspect ratio and calls one mode
 * method. Each mode method writes anchors, anchoredPosition and sizeDelta on the RectTransform.
 * Nothing runs after Start, so later canvas or sprite changes are not followed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PanelScaler : MonoBehaviour
{
    public enum PanelScaling
    {
        CENTER,
        CROP,
        NONE,
        SCALE_DOWN,
        STRECH
    }
    /// <summary>
    /// Read only in Start; NONE, and any value not handled by the switch, leaves the RectTransform
    /// as it was laid out.
    /// </summary>
    [SerializeField]
    private PanelScaling _scaling = PanelScaling.NONE;
    
    private Image _image;
    private RectTransform _panelTransform;
    private Vector2 _screenSize;
    private Vector2 _panelSize;
    private float _aspect;

    // Use this for initialization
    void Start()
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas == null)
        {
            Debug.LogError("Canvas could not be found");
            this.enabled = false;
            return;
        }
        _image = GetComponent<Image>();
        // Turned off so the Image fills whatever rect the mode methods compute instead of fitting
        // inside it.
        _image.preserveAspect = false;

        _panelTransform = GetComponent<RectTransform>();

        _screenSize = canvas.GetComponent<RectTransform>().sizeDelta;
        _panelSize = new Vector2(_image.sprite.texture.width, _image.sprite.texture.height);
        _aspect = _panelSize.x / _panelSize.y;

        switch (_scaling)
        {
            case(PanelScaling.CENTER):
                {
                    PanelCenter();
                    break;
                }
            case (PanelScaling.CROP):
                {
                    PanelCrop();
                    break;
                }
            case (PanelScaling.SCALE_DOWN):
                {
                    PanelScaleDown();
                    break;
                }
            case (PanelScaling.STRECH):
                {
                    PanelStretch();
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    private void PanelCenter()
    {
        _panelTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _panelTransform.anchorMax = new Vector2(0.5f, 0.5f);
        _panelTransform.anchoredPosition = Vector2.zero;
        _panelTransform.sizeDelta = _panelSize;
    }

    /// <summary>
    /// Covers the screen while keeping aspect: it fits the height first, then fits the width
    /// instead if the width falls short. Example: a 400x800 texture (aspect 0.5) on an 800x600
    /// canvas becomes 300x600, then 800x1600, centred and overflowing vertically.
    /// </summary>
    private void PanelCrop()
    {
        _panelTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _panelTransform.anchorMax = new Vector2(0.5f, 0.5f);
        if (_panelSize.y != _screenSize.y)
        {
            _panelSize = new Vector2(_screenSize.y * _aspect, _screenSize.y);
        }
        if (_panelSize.x < _screenSize.x)
        {
            _panelSize = new Vector2(_screenSize.x, _screenSize.x / _aspect);
        }

        _panelTransform.anchoredPosition = Vector2.zero;
        _panelTransform.sizeDelta = _panelSize;
    }

    /// <summary>
    /// Only shrinks and never enlarges: a 2000x1000 texture on an 800x600 canvas becomes 1200x600
    /// by height, then 800x400 by width; a texture already within the canvas keeps its native size.
    /// </summary>
    private void PanelScaleDown()
    {
        _panelTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _panelTransform.anchorMax = new Vector2(0.5f, 0.5f);
        if(_panelSize.y > _screenSize.y)
        {
            _panelSize = new Vector2(_screenSize.y * _aspect, _screenSize.y);
        }
        if(_panelSize.x > _screenSize.x)
        {
            _panelSize = new Vector2(_screenSize.x, _screenSize.x / _aspect);
        }

        _panelTransform.anchoredPosition = Vector2.zero;
        _panelTransform.sizeDelta = _panelSize;
    }

    private void PanelStretch()
    {
        // Anchors at the parent's corners with a zero sizeDelta make the rect match the parent
        // exactly.
        _panelTransform.anchorMin = new Vector2(0, 0);
        _panelTransform.anchorMax = new Vector2(1, 1);

        _panelTransform.anchoredPosition = Vector2.zero;
        _panelTransform.sizeDelta = Vector2.zero;
    }
}
