/*
 * Snapshots a texture's pixels and returns colors by coordinate, clamped to the image edges.
 */
using UnityEngine;

public class BitmapData
{
	public int height;
	public int width;
	private Color[] pixels;

	public BitmapData(Texture2D texture)
	{
		this.height = texture.height;
		this.width = texture.width;
		this.pixels = texture.GetPixels();
	}

	public Color getPixelColor(int x, int y)
	{
		if (x >= width)
			x = width - 1;
		if (y >= height)
			y = height - 1;
		if (x < 0)
			x = 0;
		if (y < 0)
			y = 0;

		// Pixels are stored row by row: x=2, y=1 in a 4-wide image reads pixels[6].
		return this.pixels[y * width + x];
	}
}
