/*
 * Rotates a texture by inverse mapping: each pixel of a new texture of the same size reads the
 * source pixel found by turning its position about the centre, so no destination pixel is left
 * unset.
 */
using UnityEngine;

public class RotateTexture
{
    public Texture2D Rotate(Texture2D tex, float angle)
    {
		// The angle is turned by a quarter turn, and only one wrap is applied, so input 300 gives
		// 30.
		angle += 90.0f;
		if(angle >= 360.0f) angle -= 360.0f;
        Texture2D rotImage = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, false);
        int x, y;
        float new_x, new_y;
        float ox, oy, dx, dy, yx, yy;

        int width = tex.width;
        int height = tex.height;

        // For input 270 (0 after the shift), ox and oy start at 0, so destination (x, y) reads
        // source (width - (y + 1), x).
        ox = rot_x(angle, -width * 0.5f, -height * 0.5f) + width * 0.5f;
	    oy = rot_y(angle, -width * 0.5f, -height * 0.5f) + height * 0.5f;
        dx = rot_x(angle, 1, 0);
        dy = rot_y(angle, 1, 0);
        yx = rot_x(angle, 0, 1);
        yy = rot_y(angle, 0, 1);

        for (x = 0; x < tex.width; ++x)
        {
            new_x = ox;
            new_y = oy;
            for (y = 0; y < tex.height; ++y)
            {
                new_x += dx;
                new_y += dy;
                rotImage.SetPixel(x, y, getPixel(tex, width - new_x, new_y));
            }
            ox += yx;
            oy += yy;

        }

        rotImage.Apply();

        return rotImage;
    }

    /// <summary>
    /// Floor picks the lower pixel with no blending, and a position outside the source gives a
    /// transparent pixel.
    /// </summary>
    private Color getPixel(Texture2D tex, float x, float y)
    {
        Color pix;

        int nx = (int)Mathf.Floor(x);
        int ny = (int)Mathf.Floor(y);

        if (nx >= tex.width || nx < 0 || ny >= tex.height || ny < 0) 
			pix = Color.clear;
        else pix = tex.GetPixel(nx, ny);

        return pix;
    }

    /// <summary>
    /// Both helpers rotate the point (x, y) by an angle in degrees, counter-clockwise.
    /// </summary>
    private float rot_x(float angle, float x, float y)
    {

        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * cos + y * (-sin));

    }

    private float rot_y(float angle, float x, float y)
    {
        float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
        float sin = Mathf.Sin(angle / 180.0f * Mathf.PI);
        return (x * sin + y * cos);
    }
}
