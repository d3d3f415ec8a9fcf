/*
 * Stores a color as hue in degrees, saturation, value and alpha, and converts it from or to a
 * Unity Color. Black and grays get hue -1 and saturation 0, and ToColor turns them back into gray.
 */
using UnityEngine;

internal class ColorHSV
{
	private float h;
	private float s;
	private float v;
	private float a;

	public ColorHSV (float h, float s, float v)
	{
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = 1f;
	}

	public ColorHSV (float h, float s, float v, float a)
	{
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = a;
	}

	public ColorHSV (Color color)
	{
		float min = Mathf.Min (Mathf.Min (color.r, color.g), color.b);
		float max = Mathf.Max (Mathf.Max (color.r, color.g), color.b);
		float delta = max - min;

		a = color.a;
		v = max;

		// Black has no saturation or hue, and returning here also avoids dividing by a zero max.
		if (!Mathf.Approximately (max, 0f)) {
			s = delta / max;
		} else {
			s = 0f;
			h = -1f;
			return;
		}

		if (Mathf.Approximately (min, max)) {
			v = max;
			s = 0f;
			h = -1f;
			return;
		}

		// Example: (1, 0.5, 0) has max 1 and delta 1, so h is 0.5, which becomes 30 degrees.
		if (color.r == max) {
			h = (color.g - color.b) / delta;
		} else if (color.g == max) {
			h = 2f + (color.b - color.r) / delta;
		} else {
			h = 4f + (color.r - color.g) / delta;
		}

		h *= 60f;
		if (h < 0f) {
			h += 360f;
		}
	}

	public Color ToColor ()
	{
		if (s == 0f) {
			return new Color (v, v, v, a);
		}

		// A hue of 30 gives sector 0 with fraction 0.5, so green becomes t, halfway between p and
		// v.
		float sectorPos = h / 60f;
		int sector = (int)Mathf.Floor (sectorPos);
		float fraction = sectorPos - sector;
		float p = v * (1f - s);
		float q = v * (1f - s * fraction);
		float t = v * (1f - s * (1f - fraction));

		Color result = new Color (0f, 0f, 0f, a);

		switch (sector) {
		case 0:
			result.r = v;
			result.g = t;
			result.b = p;
			break;
		case 1:
			result.r = q;
			result.g = v;
			result.b = p;
			break;
		case 2:
			result.r = p;
			result.g = v;
			result.b = t;
			break;
		case 3:
			result.r = p;
			result.g = q;
			result.b = v;
			break;
		case 4:
			result.r = t;
			result.g = p;
			result.b = v;
			break;
		// Sector 5 covers hues from 300 up to 360.
		default:
			result.r = v;
			result.g = p;
			result.b = q;
			break;
		}

		return result;
	}

	/// <summary>
	/// Builds the color from the given HSV values.
	/// </summary>
	public static Color GetRandomColor (float h, float s, float v)
	{
		ColorHSV color = new ColorHSV (h, s, v);
		return color.ToColor ();
	}
}
