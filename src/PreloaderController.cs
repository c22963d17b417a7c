/*
 * Draws a ring of dots as an animated loading indicator and shows a percentage in the attached
 * Text. Start creates the dots under this transform, spaces them evenly on a circle and colours
 * each one from the list. Update then, at a fixed interval, moves the smallest dot one place round
 * the ring and regrows the rest from it. Progress only changes the label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PreloaderController : MonoBehaviour
{
    [Range(0, 100)]
    [SerializeField]
    private int _progress;
    public int Progress
    {
        get
        {
            return _progress;
        }
        set
        {
            _progress = value;

            // Fetched lazily so Progress can be set before Start has run.
            if (_progressText == null)
            {
                _progressText = GetComponent<Text>();
            }

            _progressText.text = _progress + "%";
        }
    }

    [SerializeField]
    private float _size = 0.5F;
    [SerializeField]
    private int _numberOfDots = 8;
    [SerializeField]
    private float _offset = 2F;
    [SerializeField]
    private Sprite _dotSprite;
    [SerializeField]
    private List<Color> _dotColors = new List<Color>();
    [SerializeField]
    private bool _clockwise = true;
    [SerializeField]
    private float _scaleSpeed = 2F;
    [SerializeField]
    private float _minimumSize = 0.2F;

    private List<RectTransform> _dots = new List<RectTransform>();
    private Text _progressText;
    private float _calculatedSpeed;
    private int _startIndex;
    private float _stepScale;

    private float time = 0;

    // Use this for initialization
    void Start()
    {
        // Size difference between neighbouring dots. Example: size 0.5, minimum 0.2 and 8 dots
        // give 0.0375, so the animated sizes run from 0.2 to 0.4625.
        _stepScale = (_size - _minimumSize) / _numberOfDots;

        // Seconds per step; a _scaleSpeed of 2 gives one step every 0.5 s.
        _calculatedSpeed = 1f / _scaleSpeed;

        for (int i = 0; i < _numberOfDots; i++)
        {
            // Even spacing on a circle of radius _offset: 8 dots sit 45 degrees apart.
            float angle = 2 * Mathf.PI / _numberOfDots * i;
            Vector2 position = new Vector2(_offset * Mathf.Cos(angle), _offset * Mathf.Sin(angle));

            GameObject dot = new GameObject("Dot (" + i + ")");
            RectTransform rectTransform = dot.AddComponent<RectTransform>();

            rectTransform.SetParent(transform, false);
            rectTransform.localPosition = position;
            rectTransform.sizeDelta = new Vector2(_size - _stepScale * i + _minimumSize, _size - _stepScale * i + _minimumSize);

            _dots.Add(rectTransform);

            Image image = dot.AddComponent<Image>();
            image.sprite = _dotSprite;
            // _dotColors needs at least _numberOfDots entries, or this index throws.
            image.color = _dotColors[i];
        }
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;

        if (time > _calculatedSpeed)
        {
            // Subtracting instead of resetting keeps the leftover time; at most one step happens
            // per frame.
            time -= _calculatedSpeed;

            if (_clockwise)
            {
                _startIndex -= 1;
            }
            else
            {
                _startIndex += 1;
            }

            if (_startIndex >= _numberOfDots)
            {
                _startIndex = 0;
            }

            if (_startIndex < 0)
            {
                _startIndex = _numberOfDots - 1;
            }

            // Walks the ring from the new start in the same direction, so the dot at _startIndex
            // gets _minimumSize and the last dot visited gets the largest size.
            int startIndex = _startIndex;
            float size = _minimumSize;
            for (int i = 0; i < _numberOfDots; i++)
            {
                _dots[startIndex].sizeDelta = new Vector2(size, size);
                size += _stepScale;

                if (_clockwise)
                {
                    startIndex -= 1;
                }
                else
                {
                    startIndex += 1;
                }

                if (startIndex >= _numberOfDots)
                {
                    startIndex = 0;
                }

                if (startIndex < 0)
                {
                    startIndex = _numberOfDots - 1;
                }
            }
        }
    }
}
