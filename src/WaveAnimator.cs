/*
 * Animates a wave shader on a UI Image. Start gives the Image its own material from _shader and
 * seeds the colour, amplitudes, frequency and two offset pairs, with the second pair shifted at
 * random. Update scrolls both horizontal offsets and sweeps the frequency.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class WaveAnimator : MonoBehaviour {

    [SerializeField]
    private Shader _shader;

    [SerializeField]
    private float _speed = 5f;
    [SerializeField]
    private float _x, _y;

    [SerializeField]
    private Color _color = Color.white;

    private float _xOffset1, _xOffset2, _yOffset1, _yOffset2;
    private Image _img;

    [SerializeField]
    private float _amp1 = 0.01f, _amp2 = 0.1f;
    
    float PI2 = 2.0f * Mathf.PI;

    void Start()
    {
        _img = GetComponent<Image>();
        _img.material = new Material(_shader);
        _img.material.SetColor("_waveCol", _color);
        float freq = Random.Range(2f, 7f);
        _img.material.SetFloat("_waveFreq1", freq);
        _img.material.SetFloat("_waveFreq2", freq);
        _img.material.SetFloat("_waveAmp1", _amp1);
        _img.material.SetFloat("_waveAmp2", _amp2);

        _xOffset1 = _x % PI2;
        // Integer Random.Range excludes its maximum, so this shift is a whole number from -5 to 4.
        _xOffset2 = _x % PI2 + Random.Range(-5, 5);
        _img.material.SetFloat("_waveOffX1", _xOffset1);
        _img.material.SetFloat("_waveOffX2", _xOffset2);
		
        _yOffset1 = _y % PI2;
        _yOffset2 = _y % PI2 + Random.Range(-0.05f, 0.05f);
        _img.material.SetFloat("_waveOffY1", _yOffset1);
        _img.material.SetFloat("_waveOffY2", _yOffset2);
    }

    void Update()
    {
        float diff = _speed * Time.deltaTime;

        _xOffset1 += diff;
        // Subtracting one 2π per frame keeps the offset in range while diff stays below 2π.
        if (_xOffset1 > PI2)
        {
            _xOffset1 -= PI2;
        }
        _img.material.SetFloat("_waveOffX1", _xOffset1);

        _xOffset2 += diff;
        if (_xOffset2 > PI2)
        {
            _xOffset2 -= PI2;
        }

        _img.material.SetFloat("_waveOffX2", _xOffset2);

        // Frequency runs from 2 to 7 and back over 100 s; at Time.time 10 it is PingPong(1, 5) + 2
        // = 3, which replaces Start's random value.
        float freq = Mathf.PingPong(Time.time * 0.1f, 5) + 2;
        _img.material.SetFloat("_waveFreq1", freq);
        _img.material.SetFloat("_waveFreq2", freq);
    }
}
