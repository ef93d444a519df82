using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace App.WinForms.Internal
{
	/// <summary>
	/// A half-open pixel range [start, end). Every arithmetic step is checked, so overflow throws
	/// OverflowException instead of wrapping.
	/// </summary>
	internal struct PixelSpan
	{
		///
		/// FIELDS
		///

		internal int start; // min value, inclusive
		internal int end; // exclusive max value

		///
		/// METHODS
		///

		// return true if value is in range, otherwise false
		internal bool Contains(int value)
		{
			// The end is excluded, so adjacent spans such as [0,10) and [10,20) never both contain
			// 10.
			return (value >= start && value < end);
		}

		// set the range to start at the specified origin and span the specified length
		internal void SetRange(int origin, int length)
		{
			start = origin;
			// For example, origin 5 and length 3 give [5,8). A negative length leaves end below
			// start, and Contains then returns false for every value.
			end = checked(origin + length);
		}

		// returns true if the range overlaps the horizontal extent of the
		// specified rectangle, otherwise false
		internal bool Overlaps(ref Rectangle rect)
		{
			// Only the horizontal extent is tested. Touching edges do not overlap: span [0,10) and
			// a rectangle with X = 10 give false.
			return start < rect.Right && rect.X < end;
		}

		// shift min and max by the specified offset
		internal void Shift(int offset)
		{
			start = checked(start + offset);
			end = checked(end + offset);
		}

		// mirror the range between the specified low and high bounds
		internal void Mirror(int low, int high)
		{
			// Reflects the span within [low, high) and keeps its width. For example, [2,5)
			// mirrored in [0,10) becomes [5,8).
			int width = checked(end - start); // width
			start = checked(high - (start - low) - width);
			end = checked(start + width);
		}

		// return rectangle with left and right set to the range, and top and bottom set to y
		internal Rectangle ToRectangle(int y)
		{
			// The rectangle has zero height, since top and bottom are both y.
			return Rectangle.FromLTRB(start, y, end, y);
		}
	}

	/// <summary>
	/// Hue is stored in degrees. Saturation and luminance are scaled to 0..359 rather than 0..1, so
	/// all three share one integer range.
	/// </summary>
	internal struct HslColor
	{
		private int hue;
		private int saturation;
		private int luminance;

		///
		/// CONSTRUCTORS
		///

		internal HslColor(int hueValue, int saturationValue, int luminanceValue)
		{
			// The % operator keeps the sign, so negative input stays negative. For example, -30
			// stays -30 rather than becoming 330.
			hue = hueValue % 360;
			saturation = saturationValue % 360;
			luminance = luminanceValue % 360;
		}

		internal HslColor(float hueValue, float saturationValue, float luminanceValue)
		{
			hue = (int)hueValue % 360;
			// Saturation and luminance floats are expected in 0..1. Here 1.0 maps to 359, and 0.5
			// maps to 179.
			saturation = (int)(saturationValue * 359) % 360;
			luminance = (int)(luminanceValue * 359) % 360;
		}

		// convert a Color to an HslColor
		internal HslColor(Color color)
		{
			float red = color.R / 255f;
			float green = color.G / 255f;
			float blue = color.B / 255f;

			float min = Math.Min(Math.Min(red, green), blue); // min
			float max = Math.Max(Math.Max(red, green), blue); // max

			// Lightness is (max + min) / 2, scaled by 359. For white, (1 + 1) * 179.5 = 359.
			luminance = (int)(((max + min) * 179.5f)) % 360; // lightness

			// When max equals min, the colour has no chroma, and the hue formulas below would
			// divide by zero.
			if (max == min)
			{
				// grayscale, or black or white
				hue = 0;
				saturation = 0;
				return;
			}

			// saturation
			if (luminance < 180)
			{
				saturation = (int)(((max - min) / (max + min) * 359)) % 360;
			}
			else
			{
				saturation = (int)(((max - min) / (2f - max - min) * 359)) % 360;
			}

			// hue
			float h;
			// Each branch places the hue within the 60-degree sector of the dominant channel. Red
			// is sector 0, green is offset by 2 and blue by 4.
			if (red == max)
			{
				h = (green - blue) / (max - min);
			}
			else if (green == max)
			{
				h = 2f + ((blue - red) / (max - min));
			}
			else
			{
				h = 4f + ((red - green) / (max - min));
			}

			h *= 60;
			// A result from the red sector can be negative. For example, magenta gives -60, which
			// wraps to 300.
			if (h < 0)
			{
				h += 360;
			}

			hue = (int)h % 360;
		}

		///
		/// PROPERTIES
		///

		[SpecialName]
		internal int GetHue()
		{
			return hue;
		}

		[SpecialName]
		internal void SetHue(int value)
		{
			hue = value % 360;
		}

		[SpecialName]
		internal int GetLuminance()
		{
			return luminance;
		}

		[SpecialName]
		internal void SetLuminance(int value)
		{
			luminance = value % 360;
		}

		[SpecialName]
		internal int GetSaturation()
		{
			return saturation;
		}

		[SpecialName]
		internal void SetSaturation(int value)
		{
			saturation = value % 360;
		}

		///
		/// METHODS
		///

		// convert an HslColor to a Color
		[SpecialName]
		public static Color ToColor(HslColor hsl)
		{
			byte red, green, blue;
			// With no saturation, every channel takes the same grey value. Luminance 359 gives
			// 255.
			if (hsl.saturation == 0)
			{
				// grayscale
				byte gray = (byte)(hsl.luminance * 255 / 359);
				blue = gray;
				green = gray;
				red = gray;
			}
			else
			{
				float h = hsl.hue / 359f;
				float s = hsl.saturation / 359f;
				float l = hsl.luminance / 359f;

				float temp1, temp2;
				// The 180 threshold matches the one the Color constructor uses, so a round trip
				// picks the same formula.
				if (hsl.luminance < 180)
				{
					temp2 = l * (1f + s);
				}
				else
				{
					temp2 = l + s - (l * s);
				}

				temp1 = 2f * l - temp2;
				// Red and blue sample the hue a third of a turn ahead and behind. HueToRgb wraps
				// values outside 0..1 back into range.
				red = HueToRgb(temp1, temp2, h + 0.33333334f);
				green = HueToRgb(temp1, temp2, h);
				blue = HueToRgb(temp1, temp2, h - 0.33333334f);
			}

			return Color.FromArgb(red, green, blue);
		}

		// support for "public static Color ToColor(HslColor hsl)"
		private static byte HueToRgb(float temp1, float temp2, float hueValue)
		{
			// Only one wrap is applied, which is enough for inputs within one unit outside 0..1.
			if (hueValue < 0)
			{
				hueValue += 1;
			}
			else if (hueValue > 1)
			{
				hueValue -= 1;
			}

			// The hue circle is split into four segments: a rising ramp up to 1/6, flat at temp2
			// up to 1/2, a falling ramp up to 2/3, then temp1 for the rest.
			if (hueValue * 6 < 1)
			{
				return (byte)((temp1 + (temp2 - temp1) * 6 * hueValue) * 255);
			}

			if (hueValue * 2 < 1)
			{
				return (byte)(temp2 * 255);
			}

			if (hueValue * 3 < 2)
			{
				return (byte)((temp1 + (temp2 - temp1) * (0.6666667f - hueValue) * 6) * 255);
			}

			return (byte)(temp1 * 255);
		}
	}
}
