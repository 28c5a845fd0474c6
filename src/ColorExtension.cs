/*
 * Writes a colour's red, green and blue bytes as six uppercase hex digits, dropping alpha.
 */
using UnityEngine;

public class ColorExtension
{
	public ColorExtension()
	{
	}

	public static string ColorToHex(Color32 color)
	{
		string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return hex;
	}
}
