// Stand-in for the HSBColor colour utility: hue/saturation/brightness colour with real conversion to and from Color.
using UnityEngine;

public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public static HSBColor FromColor(Color color)
	{
		float max = System.Math.Max(color.r, System.Math.Max(color.g, color.b));
		float min = System.Math.Min(color.r, System.Math.Min(color.g, color.b));
		float d = max - min;
		float h = 0f;
		if (d > 0f) {
			if (max == color.r) h = (color.g - color.b) / d;
			else if (max == color.g) h = 2f + (color.b - color.r) / d;
			else h = 4f + (color.r - color.g) / d;
			h /= 6f;
			if (h < 0f) h += 1f;
		}
		return new HSBColor(h, max > 0f ? d / max : 0f, max, color.a);
	}

	public static Color ToColor(HSBColor hsb)
	{
		float v = hsb.b;
		if (hsb.s <= 0f) return new Color(v, v, v, hsb.a);
		float h = (hsb.h - (float)System.Math.Floor(hsb.h)) * 6f;
		int sector = (int)h;
		float f = h - sector;
		float p = v * (1f - hsb.s);
		float q = v * (1f - hsb.s * f);
		float t = v * (1f - hsb.s * (1f - f));
		switch (sector) {
		case 0: return new Color(v, t, p, hsb.a);
		case 1: return new Color(q, v, p, hsb.a);
		case 2: return new Color(p, v, t, hsb.a);
		case 3: return new Color(p, q, v, hsb.a);
		case 4: return new Color(t, p, v, hsb.a);
		default: return new Color(v, p, q, hsb.a);
		}
	}
}
