/*
 * Animates a loading bar. A progress image slides right and changes colour as Progress goes from 0
 * to 100, and the label changes at the start, middle and end of loading. The whole bar fades in or
 * out through Show. Start caches the full and empty positions and sets every alpha from _show.
 * FixedUpdate places the bar and writes the label, while Update advances any fade and pushes the
 * border and background colours to their images.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingBar : MonoBehaviour
{
    [SerializeField]
    private GameObject _barBorder;
    [SerializeField]
    private GameObject _barBackground;
    [SerializeField]
    private GameObject _barProgress;
    [SerializeField]
    private Text _loadingText;

    [SerializeField]
    private Color _barBorderColor;
    [SerializeField]
    private Color _barBackgroundColor;
    [SerializeField]
    private Color _barProgressStartColor;
    [SerializeField]
    private Color _barProgressEndColor;
    [SerializeField]
    private Color _barLabelColor;

    /// <summary>
    /// Any "[%]" in these labels is replaced with the rounded progress; the defaults contain none,
    /// so they show unchanged.
    /// </summary>
    [SerializeField]
    private string _loadingInitLabel = "Initializing...";
    [SerializeField]
    private string _loadingLabel = "Loading: ";
    [SerializeField]
    private string _loadingCompleteLabel = "Complete Loading!";

    [Range(0, 100f)]
    [SerializeField]
    private float _currentLoadingValue;

    private float _cachedY;
    private float _currentXValue;
    private float _minXValue;
    private float _maxXValue;
    /// <summary>
    /// Stored as an int, but dividing the float progress by it stays floating-point.
    /// </summary>
    private int _maxLoadingValue = 100;
    private float timer = 0f;
    private Image _barBorderImage;
    private Image _barBackgroundImage;
    private Image _barProgressImage;
    private RectTransform _barProgressRectTransform;

    [SerializeField]
    private bool _show;
    private bool _fading;
    [SerializeField]
    private float _appearSeconds = 0.8f;
    private float _startTime;

    public float Progress
    {
        get
        {
            return _currentLoadingValue;
        }
        set
        {
            // Clamped to 0..100 so the bar stays between its empty and full positions.
            _currentLoadingValue = Mathf.Clamp(value, 0, _maxLoadingValue);
        }
    }

    private Color BarBorderColor
    {
        get
        {
            return _barBorderColor;
        }
        set
        {
            _barBorderColor = value;
            HandleBarBorder();
        }
    }
    private Color BarBackgroundColor
    {
        get
        {
            return _barBackgroundColor;
        }
        set
        {
            _barBackgroundColor = value;
            HandleBarBackground();
        }
    }

    // Use this for initialization

    void Start()
    {
        _barBorderImage = _barBorder.GetComponent<Image>();
        _barProgressRectTransform = _barProgress.GetComponent<RectTransform>();
        _barProgressImage = _barProgress.GetComponent<Image>();
        _barBackgroundImage = _barBackground.GetComponent<Image>();
        _cachedY = _barProgressRectTransform.localPosition.y;
        _maxXValue = _barProgressRectTransform.localPosition.x;
        // The empty position lies one bar-width left of the laid-out position, so 0% shifts the
        // bar its whole width left and 100% leaves it where it was placed.
        _minXValue = (_barProgressRectTransform.localPosition.x - _barProgressRectTransform.rect.width);
        _currentLoadingValue = 0;
        _loadingText.color = _barLabelColor;

        // Every colour starts fully opaque or fully transparent to match _show. Only the
        // background is pushed to its image here; the border follows in the first Update.
        float opacity = _show ? 1f : 0f;

        BarBackgroundColor = new Color(_barBackgroundColor.r, _barBackgroundColor.g, _barBackgroundColor.b, opacity);
        _barProgressStartColor = new Color(_barProgressStartColor.r, _barProgressStartColor.g, _barProgressStartColor.b, opacity);
        _barProgressEndColor = new Color(_barProgressEndColor.r, _barProgressEndColor.g, _barProgressEndColor.b, opacity);
        _barBorderColor = new Color(_barBorderColor.r, _barBorderColor.g, _barBorderColor.b, opacity);
        _loadingText.color = new Color(_loadingText.color.r, _loadingText.color.g, _loadingText.color.b, opacity);
    }

    void FixedUpdate()
    {
        HandleBarValue();
    }

    void Update()
    {
        if (_fading)
        {
            Fade();
        }

        // Re-applied every frame so that alpha changes from Start or Fade reach the images; the
        // progress colours are applied in HandleBarValue instead.
        BarBackgroundColor = _barBackgroundColor;
        BarBorderColor = _barBorderColor;
    }

    private void HandleBarValue()
    {
        if (_currentLoadingValue <= 0)
        {
            // Progress of 0 or less uses the initial label, 100 or more uses the complete label,
            // and anything between uses the loading label.
            _loadingText.text = _loadingInitLabel.Replace("[%]", Mathf.Round(_currentLoadingValue).ToString());
        }
        else if (_currentLoadingValue >= _maxLoadingValue)
        {
            _loadingText.text = _loadingCompleteLabel.Replace("[%]", Mathf.Round(_currentLoadingValue).ToString());
        }
        else
        {
            _loadingText.text = _loadingLabel.Replace("[%]", Mathf.Round(_currentLoadingValue).ToString());
        }

        // Example: a full x of 0 and a bar width of 300 give an empty x of -300; 25% maps to -225.
        _currentXValue = MapValues(_currentLoadingValue, 0, _maxLoadingValue, _minXValue, _maxXValue);
        _barProgressRectTransform.localPosition = new Vector3(_currentXValue, _cachedY);
        // The colour blends from the start colour to the end colour by the fraction done, 0.25 at
        // 25%.
        _barProgressImage.color = Color.Lerp(_barProgressStartColor, _barProgressEndColor, _currentLoadingValue / _maxLoadingValue);
    }

    private void HandleBarBackground()
    {
        _barBackgroundImage.color = _barBackgroundColor;
    }

    private void HandleBarBorder()
    {
        _barBorderImage.color = _barBorderColor;
    }

    public float MapValues(float x, float in_Min, float in_Max, float out_Min, float out_Max)
    {
        // A linear remap with no clamping; in_Min and in_Max must differ.
        return (x - in_Min) * (out_Max - out_Min) / (in_Max - in_Min) + out_Min;
    }

    public void Show(bool show)
    {
        // Asking for the current state does nothing, so a fade already running toward it is not
        // restarted.
        if (show == _show)
            return;

        _fading = true;
        _startTime = Time.time;
        _show = show;
    }

    private void Fade()
    {
        // Fraction of _appearSeconds elapsed since Show. Color.Lerp clamps it, so the last frame
        // lands exactly on full or zero alpha.
        float stepMultiplier = (Time.time - _startTime) / _appearSeconds;

        if (stepMultiplier >= 1f)
            _fading = false;

        // Hiding runs the same ramp backwards: 0.2 s into a 0.8 s fade-out gives alpha 0.75.
        if (!_show)
            stepMultiplier = 1f - stepMultiplier;

        // Each colour keeps its RGB and takes an alpha equal to the step, so only the alpha fades.
        BarBackgroundColor = Color.Lerp(new Color(_barBackgroundColor.r, _barBackgroundColor.g, _barBackgroundColor.b, 0), new Color(_barBackgroundColor.r, _barBackgroundColor.g, _barBackgroundColor.b, 1), stepMultiplier);
        _barProgressStartColor = Color.Lerp(new Color(_barProgressStartColor.r, _barProgressStartColor.g, _barProgressStartColor.b, 0), new Color(_barProgressStartColor.r, _barProgressStartColor.g, _barProgressStartColor.b, 1), stepMultiplier);
        _barProgressEndColor = Color.Lerp(new Color(_barProgressEndColor.r, _barProgressEndColor.g, _barProgressEndColor.b, 0), new Color(_barProgressEndColor.r, _barProgressEndColor.g, _barProgressEndColor.b, 1), stepMultiplier);
        _barBorderColor = Color.Lerp(new Color(_barBorderColor.r, _barBorderColor.g, _barBorderColor.b, 0), new Color(_barBorderColor.r, _barBorderColor.g, _barBorderColor.b, 1), stepMultiplier);
        _loadingText.color = Color.Lerp(new Color(_loadingText.color.r, _loadingText.color.g, _loadingText.color.b, 0), new Color(_loadingText.color.r, _loadingText.color.g, _loadingText.color.b, 1), stepMultiplier);
    }
}
