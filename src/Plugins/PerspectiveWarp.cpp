// Cuts a quadrilateral out of an image and maps it onto a rectangle through the homography of its four corners.
#include <cmath>
#include <vector>

static std::vector<unsigned char> output;

extern "C" int GetBytesPerPixel()
{
	return 3;
}

// input: inW x inH pixels of B,G,R bytes, rows bottom-up. corners: topLeft, topRight, bottomRight, bottomLeft
// as x from the left, y from the top. Returns outW x outH B,G,R pixels, rows bottom-up, the page upright;
// what falls outside the input is black. The buffer stays the library's until the next call.
extern "C" unsigned char* Warp(const unsigned char* input, int inW, int inH, const float* corners, int numCorners, int outW, int outH)
{
	output.assign((size_t)outW * outH * 3, 0);
	if (numCorners != 4) return output.data();

	double x0 = corners[0], y0 = corners[1], x1 = corners[2], y1 = corners[3];
	double x2 = corners[4], y2 = corners[5], x3 = corners[6], y3 = corners[7];

	// Unit square (u right, v down) to the quadrilateral.
	double dx1 = x1 - x2, dx2 = x3 - x2, dx3 = x0 - x1 + x2 - x3;
	double dy1 = y1 - y2, dy2 = y3 - y2, dy3 = y0 - y1 + y2 - y3;
	double den = dx1 * dy2 - dx2 * dy1;
	double g = den != 0 ? (dx3 * dy2 - dx2 * dy3) / den : 0;
	double h = den != 0 ? (dx1 * dy3 - dx3 * dy1) / den : 0;
	double a = x1 - x0 + g * x1, b = x3 - x0 + h * x3, c = x0;
	double d = y1 - y0 + g * y1, e = y3 - y0 + h * y3, f = y0;

	for (int oy = 0; oy < outH; oy++)
	{
		double v = (outH - oy - 0.5) / outH;
		for (int ox = 0; ox < outW; ox++)
		{
			double u = (ox + 0.5) / outW;
			double w = g * u + h * v + 1;
			int ix = (int)std::floor((a * u + b * v + c) / w);
			int iy = inH - 1 - (int)std::floor((d * u + e * v + f) / w);
			if (ix < 0 || iy < 0 || ix >= inW || iy >= inH) continue;
			const unsigned char* src = input + ((size_t)iy * inW + ix) * 3;
			unsigned char* dst = output.data() + ((size_t)oy * outW + ox) * 3;
			dst[0] = src[0];
			dst[1] = src[1];
			dst[2] = src[2];
		}
	}
	return output.data();
}
