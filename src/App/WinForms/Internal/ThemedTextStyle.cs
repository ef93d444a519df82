/*
 * Starts a text style from a paint manager's font, fore color and control back color, then lets a
 * display style override them.
 */
using System.Drawing;
using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
	internal sealed class ThemedTextStyle : TextStyle
	{
		internal Color BackColor;
		internal ThemedTextStyle(PaintManager paintManager, TextFormatSpec format, TextRenderMethod renderMethod)
			: base(paintManager.Font, paintManager.foreColorValue, format, renderMethod)
		{
			BackColor = paintManager.controlBackColor;
		}
		/// <summary>
		/// A null style changes nothing; only non-empty colors and a non-null font replace the
		/// current values, and the fore color only when applyForeColor is true, so repeated calls
		/// layer styles on top of each other.
		/// </summary>
		internal void ApplyDisplayStyle(DisplayStyle style, bool applyForeColor)
		{
			if (style != null)
			{
				if (!style.backColorValue.IsEmpty)
				{
					BackColor = style.backColorValue;
				}
				if (style.fontValue != null)
				{
					Font = style.fontValue;
				}
				if (applyForeColor && !style.foreColorValue.IsEmpty)
				{
					TextColor = style.foreColorValue;
				}
			}
		}
	}
}
