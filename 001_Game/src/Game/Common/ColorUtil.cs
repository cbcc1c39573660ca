/*
 * Packs a Color into an ARGB int with one byte per channel, and unpacks it again.
 */
using UnityEngine;

namespace Game.Common
{
  public class ColorUtil
  {
    public static int ColorToInt(Color c)
    {
      int num = 0;
      // Each 0..1 channel is scaled to 0..255 and rounded. Opaque red gives 0xFFFF0000, which
      // reads as -65536 because alpha fills the sign bit.
      return ((num | Mathf.RoundToInt(c.a * byte.MaxValue) << 24) | Mathf.RoundToInt(c.r * byte.MaxValue) << 16) | Mathf.RoundToInt(c.g * byte.MaxValue) << 8 | Mathf.RoundToInt(c.b * byte.MaxValue);
    }

    public static string RgbToHex(int value)
    {
      // The mask drops alpha, and X6 pads to six uppercase digits. For example, 0xFF00FF00 gives
      // 00FF00.
      return (value & 16777215).ToString("X6");
    }

    public static Color ArgbToColor(int argb)
    {
      float num = 0.003921569f;
      Color black = Color.black;
      black.a = num * (argb >> 24 & (int) byte.MaxValue);
      black.r = num * (argb >> 16 & (int) byte.MaxValue);
      black.g = num * (argb >> 8 & (int) byte.MaxValue);
      black.b = num * (argb & (int) byte.MaxValue);
      return black;
    }
  }
}
