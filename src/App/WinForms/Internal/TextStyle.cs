/*
 * Holds the font, text color, format spec and render method used to draw text. Each Get method
 * reads one member of Format, and each Set method passes the Format field by reference to a
 * TextFormatSpec helper, which can change or replace it in place. Because the fields are open,
 * derived styles such as ThemedTextStyle overwrite Font and TextColor directly.
 */
using System.Drawing;
using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
	internal class TextStyle
	{
		internal Font Font;
		internal Color TextColor;
		/// <summary>
		/// Every setter passes this by ref, which C# allows for a field but not for a property.
		/// </summary>
		internal TextFormatSpec Format;
		internal TextRenderMethod RenderMethod;
		internal TextStyle(Font font, Color textColor, TextFormatSpec format, TextRenderMethod renderMethod)
		{
			Font = font;
			TextColor = textColor;
			Format = format;
			RenderMethod = renderMethod;
		}
		internal StringAlignment GetLineAlignment()
		{
			return Format.LineAlignment;
		}
		internal void SetLineAlignment(StringAlignment value)
		{
			TextFormatSpec.TrySetAlignment(ref Format, value);
		}
		internal StringFormatFlags GetFormatFlags()
		{
			return Format.FormatFlags;
		}
		internal void SetFormatFlags(StringFormatFlags value)
		{
			TextFormatSpec.TrySetFormatFlags(ref Format, value);
		}
		internal StringAlignment GetAlignment()
		{
			return Format.Alignment;
		}
		internal void SetAlignment(StringAlignment value)
		{
			TextFormatSpec.TrySetLineAlignment(ref Format, value);
		}
		internal string GetFormatText()
		{
			return Format.TabStops;
		}
		internal void SetFormatText(string value)
		{
			TextFormatSpec.TrySetTabStops(ref Format, value);
		}
		internal StringTrimming GetTrimming()
		{
			return Format.Trimming;
		}
		internal void SetTrimming(StringTrimming value)
		{
			TextFormatSpec.TrySetTrimming(ref Format, value);
		}
	}
}
