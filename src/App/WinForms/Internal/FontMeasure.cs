using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Font metrics in whole pixels, rounded up, and the facts about the system's look that the
	/// renderers choose by. The line spacing includes the font's leading; the height is the cell
	/// from ascent to descent.
	/// </summary>
	internal static class FontMeasure
	{
		internal static int LineSpacing(Font font, Graphics graphics) => (int)Math.Ceiling(font.GetHeight(graphics));
		internal static int LineSpacing(Font font) => (int)Math.Ceiling(font.GetHeight());
		internal static int Height(Font font, Graphics graphics) => CellHeight(font, font.GetHeight(graphics));
		internal static int Height(Font font) => CellHeight(font, font.GetHeight());
		internal static int GetHeight(Font font, Graphics graphics) => Height(font, graphics);

		private static int CellHeight(Font font, float lineSpacing)
		{
			FontFamily family = font.FontFamily;
			FontStyle style = font.Style;
			return (int)Math.Ceiling(lineSpacing * (family.GetCellAscent(style) + family.GetCellDescent(style)) / family.GetLineSpacing(style));
		}

		/// <summary>
		/// Returns the font's ascent on the surface and sets lineSpacing.
		/// </summary>
		internal static int GetAscent(Font font, Graphics graphics, ref int lineSpacing)
		{
			float spacing = font.GetHeight(graphics);
			FontFamily family = font.FontFamily;
			FontStyle style = font.Style;
			lineSpacing = (int)Math.Ceiling(spacing);
			return (int)Math.Ceiling(spacing * family.GetCellAscent(style) / family.GetLineSpacing(style));
		}

		/// <summary>
		/// Where the word that holds the character at length - 1 begins: just past the last white
		/// space before it, or 0 when the text has none.
		/// </summary>
		internal static int FindWordStart(string text, int length)
		{
			int index = length - 1;
			while (index >= 0 && !char.IsWhiteSpace(text[index]))
				index--;
			return index + 1;
		}

		/// <summary>
		/// Whether formatted text may be laid out run by run; false only on the Windows 9x family,
		/// where it is drawn plainly instead.
		/// </summary>
		internal static bool CanLayoutRuns() => Environment.OSVersion.Platform != PlatformID.Win32Windows;

		internal static bool IsVisualStylesEnabled() => Application.RenderWithVisualStyles;

		/// <summary>
		/// The colour scheme of the visual style, or Invalid when the renderers know none for it.
		/// </summary>
		internal static ThemeColorScheme GetThemeRegion()
		{
			ThemeColorScheme region = NativeMethods.QueryHeaderRegion();
			return region == ThemeColorScheme.Default ? ThemeColorScheme.Invalid : region;
		}
	}
}
