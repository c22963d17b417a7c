/*
 * Does the same one-time layout as PanelScaler, but for a RawImage, and adds a scale-to-fit mode.
 * Start finds "Canvas" and reads its sizeDelta as the screen size. It takes the RawImage texture's
 * size as the native size, derives the aspect and calls the method for the chosen mode. Each mode
 * method writes anchors, position and size on the RectTransform.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class RawPanelScaler : MonoBehaviour
{
    /// <summary>
    /// Unity stores enum fields by their integer value, so reordering these members changes the
    /// mode of components already saved. This order also differs from PanelScaler's enum.
    /// </summary>
    public enum PanelScaling
    {
        SCALE_TO_FIT,
        CENTER,
        CROP,
        NONE,
        SCALE_DOWN,
        STRECH
    }
    [SerializeField]
    private PanelScaling _scaling = PanelScaling.NONE;

    private RawImage _image;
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
        _image = GetComponent<RawImage>();

        _panelTransform = GetComponent<RectTransform>();

        _screenSize = canvas.GetComponent<RectTransform>().sizeDelta;
        // A texture must be assigned before Start; a null texture throws here.
        _panelSize = new Vector2(_image.texture.width, _image.texture.height);
        _aspect = _panelSize.x / _panelSize.y;

        switch (_scaling)
        {
            case (PanelScaling.SCALE_TO_FIT):
                {
                    PanelScaleToFit();
                    break;
                }
            case (PanelScaling.CENTER):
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

    private void PanelCrop()
    {
        _panelTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _panelTransform.anchorMax = new Vector2(0.5f, 0.5f);
        // Fits the height first and falls back to fitting the width when the height-fitted panel
        // is narrower than the screen. Either branch leaves the panel at least as large as the
        // screen on both axes.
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

    private void PanelScaleDown()
    {
        _panelTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _panelTransform.anchorMax = new Vector2(0.5f, 0.5f);
        // Each check only shrinks and keeps the aspect; a texture smaller than the canvas keeps
        // its native size.
        if (_panelSize.y > _screenSize.y)
        {
            _panelSize = new Vector2(_screenSize.y * _aspect, _screenSize.y);
        }
        if (_panelSize.x > _screenSize.x)
        {
            _panelSize = new Vector2(_screenSize.x, _screenSize.x / _aspect);
        }

        _panelTransform.anchoredPosition = Vector2.zero;
        _panelTransform.sizeDelta = _panelSize;
    }

    private void PanelScaleToFit()
    {
        _panelTransform.anchorMin = new Vector2(0.5f, 0.5f);
        _panelTransform.anchorMax = new Vector2(0.5f, 0.5f);

        // One factor is used for both axes to keep the aspect: the height ratio on a landscape or
        // square canvas, the width ratio on a portrait one. Example: a 640x480 texture becomes
        // 800x600 on a 1000x600 canvas and 600x450 on a 600x1000 canvas.
        float scaleDif = (_screenSize.y / _panelSize.y);
        if (_screenSize.y > _screenSize.x)
        {
            scaleDif = (_screenSize.x / _panelSize.x);
        }

        _panelTransform.anchoredPosition = Vector2.zero;
        _panelTransform.sizeDelta = new Vector2(_panelSize.x * scaleDif, _panelSize.y * scaleDif);
    }

    private void PanelStretch()
    {
        // Corner anchors and a zero sizeDelta make the rect match its parent exactly.
        _panelTransform.anchorMin = new Vector2(0, 0);
        _panelTransform.anchorMax = new Vector2(1, 1);

        _panelTransform.anchoredPosition = Vector2.zero;
        _panelTransform.sizeDelta = Vector2.zero;
    }
}
