/*
 * Crops a 4:3 texture horizontally so it fills a wider canvas.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class PreviewScaler : MonoBehaviour {

    // Use this for initialization
    void Start () {
        float x = 0;
        float width = 1f;
        float texAspect = 4f / 3f; 
        Vector2 screenSize = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta;
        float screenAspect = screenSize.x / screenSize.y;

        // On a wider canvas only the centred band is sampled; for example, 16:9 gives width 0.75
        // starting at 0.125. Otherwise the full texture is used.
        if (texAspect < screenAspect)
        {
            texAspect /= screenAspect;
            x = (1f - texAspect) * 0.5f;
            width = texAspect;
        }
        RawImage image = GetComponent<RawImage>();
        image.uvRect = new Rect(x, 0, width, 1f);       
    }
}
