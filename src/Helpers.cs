/*
 * Converts raw pixel buffers between layouts: row flips, channel swaps, RGB, RGBA, BGR and
 * grayscale. It also answers two scene questions: whether a touch ended on a collider, and whether
 * a rotated box lies fully inside the camera frustum. Several conversions store their output in
 * the static subColorArray and colorByteArray fields, so each such call replaces what those fields
 * held before. ColorToByteArraySlow and ByteToColorArraySlow pack and unpack the BGR bytes passed
 * to and returned by the native warp.
 */
using UnityEngine;

public class Helpers {

	public static Color32[] subColorArray;
	public static byte[] colorByteArray;

	/// <summary>
	/// Flips rows top to bottom and swaps the first and third byte of each 3-byte pixel; with
	/// height 2, row 0 lands in row 1. tex must hold width*height*3 bytes.
	/// </summary>
	public static byte[] MirrorYRGB(byte[] tex, int width, int height)
	{
		byte[] flippedSubTex = new byte[tex.Length];
		for(int i = 0; i < height; i ++) {
			for(int j = 0; j < width*3; j+=3) {
					
				flippedSubTex[(height-1-i)*(width*3) + j+2]=tex[i*(width*3) + j];
				flippedSubTex[(height-1-i)*(width*3) + j+1]=tex[i*(width*3) + j+1];
				flippedSubTex[(height-1-i)*(width*3) + j]=tex[i*(width*3) + j+2];
				
			}
		}
		return flippedSubTex;
	}
	
	/// <summary>
	/// Same row flip for one byte per pixel, with no channel swap.
	/// </summary>
	public static byte[] MirrorY( byte[] tex, int width, int height){
		byte[] flippedSubTex = new byte[tex.Length];
		for(int i = 0; i < height; i ++) {
			for(int j = 0; j < width; j++) {
				flippedSubTex[(height-1-i)*(width ) + j]=tex[i*(width ) + j];
			}
		}
		return flippedSubTex;
	}
	
	
	public static bool TouchEndedOnCollider(Camera camera, Collider collider)
	{
		bool touched = false;
		// Only a touch that ended this frame counts, where its ray through the camera hits the collider.
		for(int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			RaycastHit hit;
			if(touch.phase == TouchPhase.Ended && collider.Raycast(camera.ScreenPointToRay(touch.position), out hit, Mathf.Infinity))
			{
				touched = true;
			}
		}
		return touched;
	}
	
	/// <summary>
	/// Flips rows so the last source row comes first, then packs RGBA with alpha forced to 255;
	/// colors must hold width*height entries.
	/// </summary>
	public static byte[] ColorToByteArraySlowXCode(Color32[] colors, int width, int height)
	{
		subColorArray = new Color32[colors.Length];
		for(int i = 0; i < height; i ++) 
		{
			for(int j = 0; j < width; j++) 
			{
				subColorArray[i * (width ) + j] = colors[(height-1 - i)*(width) + j];
			}
		}
		
		int index = 0;
		colorByteArray = new byte[colors.Length * 4];
		foreach(Color32 pixel in subColorArray)
		{
			colorByteArray[index] 		= pixel.r;
			colorByteArray[index + 1] 	= pixel.g;
			colorByteArray[index + 2] 	= pixel.b;
			colorByteArray[index + 3]	= 255;/*Alpha*/
			index+=4;
		}
		return colorByteArray;
	}
	
	/// <summary>
	/// Same row flip as the RGBA variant, but packs 3 bytes per pixel with no alpha.
	/// </summary>
	public static byte[] ColorToByteArraySlowAndroid(Color32[] colors, int width, int height)
	{
		subColorArray = new Color32[colors.Length];
		for(int i = 0; i < height; i ++) 
		{
			for(int j = 0; j < width; j++) 
			{
				subColorArray[i * (width ) + j] = colors[(height-1 - i)*(width) + j];
			}
		}
		
		int index = 0;
		colorByteArray = new byte[colors.Length * 3];
		foreach(Color32 pixel in subColorArray)
		{
			colorByteArray[index] 		= pixel.r;
			colorByteArray[index + 1] 	= pixel.g;
			colorByteArray[index + 2] 	= pixel.b;
			index+=3;
		}
		return colorByteArray;
	}
	
	/// <summary>
	/// Repeats each gray byte three times, so 2 bytes in give 6 out.
	/// </summary>
	public static byte[] GrayscaleToColorByteArray(byte[] gray)
	{
		byte[] result = new byte[gray.Length*3];
		for(int i = 0; i < gray.Length; i ++)
		{
			int index = (i * 3);
			result[index] 		= gray[i];
			result[index + 1] 	= gray[i];
			result[index + 2] 	= gray[i];
		}
		return result;
	}
	
	/// <summary>
	/// Packs pixels in BGR order without flipping rows, giving the 3 bytes per pixel that the
	/// native warp checks for.
	/// </summary>
	public static byte[] ColorToByteArraySlow(Color32[] colors)
	{		
		int index = 0;

		colorByteArray = new byte[colors.Length * 3];
		foreach(Color32 pixel in colors)
		{
			colorByteArray[index] 		= pixel.b;
			colorByteArray[index + 1] 	= pixel.g;
			colorByteArray[index + 2] 	= pixel.r;
			index+=3;
		}
		return colorByteArray;
	}
	
	/// <summary>
	/// Reads BGR triples back into Colors scaled to 0–1. Returns null when the length isn't a
	/// multiple of 3, and leaves alpha at the struct default of 0.
	/// </summary>
	public static Color[] ByteToColorArraySlow(byte[] bytes)
	{
		Color[] tex = null;
		int bytesLength = bytes.Length;
		
		if(bytesLength % 3 == 0)
		{
			tex = new Color[bytesLength/3];
			
			int index = 0;
			int texIndex = 0;
			while(index < bytesLength)
			{
				tex[texIndex].b = bytes[index] / 255.0f;
				tex[texIndex].g = bytes[index + 1] / 255.0f;
				tex[texIndex].r = bytes[index + 2] / 255.0f;
				
				index+=3;
				texIndex++;
			}
		}
		
		return tex;
	}

	/// <summary>
	/// Builds the 8 corners of the bounds turned by rotation, with the z extent along rotation's
	/// forward, x along its right and y along its up. Returns false as soon as any corner lies
	/// outside any frustum plane.
	/// </summary>
	public static bool IsCompletelyInCameraFrustum(Camera camera, Bounds bounds, Quaternion rotation)
	{
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		Vector3[] points = new Vector3[8];	
		Vector3 xAxis = rotation * Vector3.forward;
		Vector3 yAxis = rotation * Vector3.right;
		Vector3 zAxis = rotation * Vector3.up;
	
		points[0] = bounds.center - (bounds.extents.z * xAxis) - (bounds.extents.x * yAxis) - (bounds.extents.y * zAxis);
		points[1] = bounds.center + (bounds.extents.z * xAxis) - (bounds.extents.x * yAxis) - (bounds.extents.y * zAxis);
		points[2] = bounds.center + (bounds.extents.z * xAxis) + (bounds.extents.x * yAxis) - (bounds.extents.y * zAxis);
		points[3] = bounds.center - (bounds.extents.z * xAxis) + (bounds.extents.x * yAxis) - (bounds.extents.y * zAxis);
		// The top four corners are the bottom ones raised by the full height.
		points[4] = points[0] + (bounds.size.y * zAxis);
		points[5] = points[1] + (bounds.size.y * zAxis);
		points[6] = points[2] + (bounds.size.y * zAxis);
		points[7] = points[3] + (bounds.size.y * zAxis);
			
		foreach(Plane pl in planes) 
		{
	    	foreach(var point in points) 
			{
		    	if (!pl.GetSide(point)) 
				{
					return false;
				}
			}	
		}
		return true;
	}
}
