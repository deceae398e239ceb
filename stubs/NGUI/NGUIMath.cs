// Stand-in for NGUI's NGUIMath: colour from a 0xRRGGBBAA value.
using UnityEngine;

public static class NGUIMath
{
	public static Color HexToColor(uint val)
	{
		return new Color(((val >> 24) & 0xFF) / 255f, ((val >> 16) & 0xFF) / 255f, ((val >> 8) & 0xFF) / 255f, (val & 0xFF) / 255f);
	}
}
