/*
 * Tints and shows the scanner viewfinder according to tracking quality, and asks UIScanner for a
 * hint when tracking stays poor. ChangeViewfinderState picks a target colour for Update to fade
 * to, hides the viewfinder a while after full tracking and rearms the hint timer. Update counts
 * time spent with no or partial tracking and opens a hint after _firstHintDelay the first time and
 * after _hintDelay afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIViewfinder : MonoBehaviour {
    [SerializeField]
    private UIScanner _scanner;
    [SerializeField]
    private Image _viewfinderImage;
    [SerializeField]
    private Text _viewfinderText;

    [SerializeField]
    private Color _noTrackingColor;
    [SerializeField]
    private Color _badTrackingColor;
    [SerializeField]
    private Color _goodTrackingColor;
    [SerializeField]
    private float _duration = 0.2f;
    [SerializeField]
    private float _showFullDuration = 1.0f;
    [SerializeField]
    private float _firstHintDelay = 5.0f;
    [SerializeField]
    private float _hintDelay = 15.0f;
    private bool _firstHint = true;
    private bool _showHint = true;

    [SerializeField]
    private TargetQuality _viewfinderStatus;
    private bool _lerping;
    private float _progress;

    private Color _startColor;
    private Color _targetColor;

    private bool _showFullWait = false;
    private float _showFullProgress = 0f;

    private float _hintProgress;
    // Use this for initialization
    void Start () {
        // If the serialized status is already None, this call returns at once and no fade starts.
        ChangeViewfinderState(TargetQuality.None);
    }

    private void OnEnable()
    {
        _hintProgress = 0f;
        _showHint = true;
    }

    // Update is called once per frame
    void Update () {
        if (_lerping)
        {
            _progress += Time.deltaTime;
            // With a 0.2 s duration and 0.05 s frames, progress reaches 0.2, runs one more frame
            // to 0.25 and stops; Color.Lerp clamps the 1.25 ratio to the target colour.
            if (_progress > _duration)
            { 
                _lerping = false;
            }

            _viewfinderImage.color = Color.Lerp(_startColor, _targetColor, _progress/_duration);
        }

        if (_viewfinderStatus == TargetQuality.Full && _showFullWait)
        {
            // After _showFullDuration of full tracking the viewfinder and its text hide; Partly or
            // None show them again.
            if (_showFullProgress > _showFullDuration)
            {
                _showFullWait = false;

                _viewfinderImage.enabled = false;
                _viewfinderText.enabled = false;
            }

            _showFullProgress += Time.deltaTime;
        }

        if (_showHint)
        {
            if (_viewfinderStatus == TargetQuality.None || _viewfinderStatus == TargetQuality.Partly)
            {
                // The first, shorter delay applies until a Partly or Full state calls CloseHint,
                // which clears _firstHint.
                if (_hintProgress > _hintDelay || (_firstHint && _hintProgress > _firstHintDelay))
                {

                    _scanner.OpenHint();
                    _showHint = false; // Stop the hint from starting untill the state is changed
                }
                _hintProgress += Time.deltaTime;
            }
        }
    }

    public void ChangeViewfinderState(TargetQuality status)
    {
        // Repeated reports of the same quality are ignored, so the fade and the hint timer aren't
        // restarted each frame.
        if (_viewfinderStatus == status) return;

        _viewfinderStatus = status;
        _showHint = true;

        switch(status)
        {
            case TargetQuality.Full:
                _targetColor = _goodTrackingColor;
                _showFullWait = true;
                _showFullProgress = 0f;
                CloseHint();
                break;
            case TargetQuality.Partly:
                _targetColor = _badTrackingColor;
                _viewfinderImage.enabled = true;
                _viewfinderText.enabled = true;
                CloseHint();
                break;
            case TargetQuality.None:
                _targetColor = _noTrackingColor;

                _viewfinderImage.enabled = true;
                _viewfinderText.enabled = true;
                break;
        } 
        _startColor = _viewfinderImage.color;
        _progress = 0;
        _lerping = true;
    }

    private void CloseHint()
    {
        _scanner.CloseHint();
        _hintProgress = 0;
        _firstHint = false;
    }
}
