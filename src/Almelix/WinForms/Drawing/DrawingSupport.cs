using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.WinForms.Internal;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Colour arithmetic in the units of <see cref="HslColor"/> (hue in degrees, saturation and
	/// luminance 0..359), and the display text of keys.
	/// </summary>
	internal static class DrawingSupport
	{
		/// <summary>
		/// Adds to the hue, saturation and luminance, for example 10 to the luminance for a
		/// lighter colour. The alpha stays.
		/// </summary>
		internal static Color AdjustColorHsl(Color color, int hue, int saturation, int luminance)
		{
			HslColor hsl = new HslColor(color);
			return FromHsl(color.A, hsl.GetHue() + hue, hsl.GetSaturation() + saturation, hsl.GetLuminance() + luminance);
		}

		/// <summary>
		/// Multiplies the hue, saturation and luminance, for example the luminance by .95 for a
		/// slightly darker colour. The alpha stays.
		/// </summary>
		internal static Color AdjustColorHsl(Color color, float hue, float saturation, float luminance)
		{
			HslColor hsl = new HslColor(color);
			return FromHsl(color.A, hsl.GetHue() * hue, hsl.GetSaturation() * saturation, hsl.GetLuminance() * luminance);
		}

		/// <summary>
		/// Starts with startColor and steps each next colour by the increments, as
		/// <see cref="AdjustColorHsl(Color, int, int, int)"/> adds them.
		/// </summary>
		internal static Color[] GetColors(Color startColor, int length, int hueIncrement, int saturationIncrement, int lightIncrement)
		{
			Color[] colors = new Color[length];
			for (int i = 0; i < length; i++)
				colors[i] = AdjustColorHsl(startColor, i * hueIncrement, i * saturationIncrement, i * lightIncrement);
			return colors;
		}

		internal static Color[] GetColors(int length, Color contrast)
		{
			return GetColors(length, contrast, 0);
		}

		/// <summary>
		/// Full colours with hues spread evenly from red, light against a dark contrast colour and
		/// dark against a light one. A negative seed steps the hue down, any other seed up.
		/// </summary>
		internal static Color[] GetColors(int length, Color contrast, int seed)
		{
			Color[] colors = new Color[length];
			int luminance = new HslColor(contrast).GetLuminance() < 180 ? 270 : 126;
			for (int i = 0; i < length; i++)
				colors[i] = FromHsl(255, (seed < 0 ? -360f : 360f) * i / length, 359, luminance);
			return colors;
		}

		/// <summary>
		/// The hue wraps into 0..359, and saturation and luminance are held there.
		/// </summary>
		private static Color FromHsl(int alpha, float hue, float saturation, float luminance)
		{
			HslColor hsl = new HslColor(((int)hue % 360 + 360) % 360, (int)Math.Max(0f, Math.Min(359f, saturation)), (int)Math.Max(0f, Math.Min(359f, luminance)));
			return Color.FromArgb(alpha, HslColor.ToColor(hsl));
		}

		/// <summary>
		/// The key combination as Windows Forms names it for the current culture, such as
		/// "Alt+Down", with separator between the parts.
		/// </summary>
		internal static string GetLocalizedString(Keys keys, char separator)
		{
			string text = TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString(keys);
			return separator == '+' ? text : text.Replace('+', separator);
		}

		internal static string GetLocalizedString(Shortcut shortcut)
		{
			return GetLocalizedString((Keys)shortcut, '+');
		}
	}
}
