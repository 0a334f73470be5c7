/*
 * Converts between colours and RGB hex strings without a leading '#'.
 */
using UnityEngine;
using System.Globalization;

public class CColor 
{
	public static string ColorToHex(Color32 color)
    {
		string tR = color.r.ToString("X2");
		string tG = color.g.ToString("X2");
		string tB = color.b.ToString("X2");
		// Alpha is dropped, so the result is six digits, e.g. (255, 128, 0) gives "FF8000".
		return tR + tG + tB;
    }

	public static Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		// Alpha stays 255 unless at least eight digits are given.
		byte a = 255;
		if (hex.Length >= 8)
		{
			a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		}
		
		return new Color32(r, g, b, a);
	}
}
