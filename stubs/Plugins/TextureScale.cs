// Stand-in for the community script TextureScale: resizes a texture in place with bilinear filtering.
using UnityEngine;

public class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		int w = tex.width, h = tex.height;
		Color[] src = tex.GetPixels();
		Color[] dst = new Color[newWidth * newHeight];
		float rx = newWidth > 1 ? (w - 1f) / (newWidth - 1) : 0, ry = newHeight > 1 ? (h - 1f) / (newHeight - 1) : 0;
		for (int y = 0; y < newHeight; y++) {
			int y0 = (int)(y * ry), y1 = y0 + 1 < h ? y0 + 1 : y0;
			float fy = y * ry - y0;
			for (int x = 0; x < newWidth; x++) {
				int x0 = (int)(x * rx), x1 = x0 + 1 < w ? x0 + 1 : x0;
				float fx = x * rx - x0;
				dst[y * newWidth + x] = Color.Lerp(Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], fx), Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], fx), fy);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
