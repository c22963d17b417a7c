using Vuforia;
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class PerspectiveWarpController
{
	[DllImport ("PerspectiveWarp")] private static extern int GetBytesPerPixel();
	[DllImport ("PerspectiveWarp")] private static extern IntPtr Warp(IntPtr inputImage, int inputImageWidth, int inputImageHeight, IntPtr cornersData, int numCorners, int outputImageWidth, int outputImageHeight);		
	
	/// <summary>
	/// Class that will hold the 4 corners of the image we want to warp
	/// </summary>
	public class Corners
	{
		internal const int numCorners = 4;
		internal const int numElements = 8;
		/// <summary>
		/// Laid out as x,y pairs clockwise from top-left; the native code reads them in this order.
		/// </summary>
		private float[] _data = new float[numElements];
		
		internal float[] data
		{ get { return _data; } }
		
		public Vector2 topLeft
		{ set { _data[0]= value.x; _data[1] = value.y;} }
		
		public Vector2 topRight
		{ set { _data[2]= value.x; _data[3] = value.y;} }
		
		public Vector2 bottomRight
		{ set { _data[4]= value.x; _data[5] = value.y;} }
		
		public Vector2 bottomLeft
		{ set { _data[6]= value.x; _data[7] = value.y;} }
		
		/// <summary>
		/// Convert for sending to C++ function that has byte array as parameters
		/// </summary>
		/// <returns>The byte array.</returns>
		internal byte[] ToByteArray()
		{
			// 8 floats of 4 bytes each give 32 bytes.
			byte[] retVal = new byte[numElements * sizeof(float)];
			Buffer.BlockCopy(_data, 0, retVal, 0, retVal.Length);
			return retVal;
		}
	};
	
	/// <summary>
	/// Warp the specified texture.
	/// </summary>
	/// <param name="texture">The texture who's pixels we want to warp.</param>
	/// <param name="corners">Corners of the image in the texture we want to warp</param>
	/// <param name="outputImageWidth">Output image width.</param>
	/// <param name="outputImageHeight">Output image height.</param>
	public static Texture2D Warp(Texture2D texture, Corners corners, int outputImageWidth, int outputImageHeight)
	{
		if(texture == null || corners == null || outputImageWidth <= 0 || outputImageHeight <= 0)
		{
			return null;
		}

		// Pixels are packed as BGR without flipping rows.
		byte[] pixels = Helpers.ColorToByteArraySlow(texture.GetPixels32());
		
		return Warp(pixels, texture.width, texture.height, corners, outputImageWidth, outputImageHeight);
	}
	
	/// <summary>
	/// Warp the specified image.
	/// </summary>
	/// <param name="inputImageData">Input image data.</param>
	/// <param name="inputImageWidth">Input image width.</param>
	/// <param name="inputImageHeight">Input image height.</param>
	/// <param name="corners">Corners.</param>
	/// <param name="outputImageWidth">Output image width.</param>
	/// <param name="outputImageHeight">Output image height.</param>
	public static Texture2D Warp(byte[] inputImageData, int inputImageWidth, int inputImageHeight, Corners corners, int outputImageWidth, int outputImageHeight)
	{
		if(	inputImageData == null || inputImageWidth <= 0 || inputImageHeight <= 0 ||
			corners == null ||
		   	outputImageWidth <= 0 || outputImageHeight <= 0)
		{
			return null;
		}

		// Only a native build producing 3 bytes per pixel matches the buffer sizes used below.
		int bytes = PerspectiveWarpController.GetBytesPerPixel();
		if(bytes != 3)
		{
			return null;
		}
		
		byte[] outputImageData = null;
		int outputImageSize = -1;		
		
		// Pinned so the native code can read the managed arrays without them moving; both handles
		// are freed in finally.
		GCHandle dataGCHandle = GCHandle.Alloc(inputImageData, GCHandleType.Pinned);
		byte[] cornersData = corners.ToByteArray();
		GCHandle cornersGCHandle = GCHandle.Alloc(cornersData, GCHandleType.Pinned);
	
		try
		{
			IntPtr outputImage = PerspectiveWarpController.Warp(dataGCHandle.AddrOfPinnedObject(), inputImageWidth, inputImageHeight, cornersGCHandle.AddrOfPinnedObject(), Corners.numCorners, outputImageWidth, outputImageHeight);	
			// For the 1024x1024 default this copies 3,145,728 bytes from native memory.
			outputImageSize = outputImageWidth * outputImageHeight * bytes;
			outputImageData = new byte[outputImageSize];
			Marshal.Copy(outputImage, outputImageData, 0, outputImageSize); 
		}
		finally
		{
			cornersGCHandle.Free();
			dataGCHandle.Free();
		}
		
		if(outputImageData == null || outputImageSize == -1)
		{
			return null;
		}
		else
		{
			Texture2D texture = new Texture2D(outputImageWidth, outputImageHeight, TextureFormat.RGB24, false);
			// ByteToColorArraySlow reads BGR, matching the packing used for input.
			texture.SetPixels(Helpers.ByteToColorArraySlow(outputImageData));
			texture.Apply(false);
			return texture;
		}
	}
};
