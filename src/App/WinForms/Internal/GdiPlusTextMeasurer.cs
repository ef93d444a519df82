/*
 * Measures text with GDI+ MeasureString in a box as wide as the item and 10000 units tall, so the
 * height follows wrapping at that width; the length argument is unused.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

internal sealed class GdiPlusTextMeasurer : TextMetrics
{
	// Methods
	internal GdiPlusTextMeasurer(Graphics graphics, Font font, StringFormat stringFormat, int itemWidth)
	{
		this.font = font;
		this.graphics = graphics;
		this.layoutArea = new SizeF((float)itemWidth, 10000f);
		this.sf = stringFormat;
	}

	/// <summary>
	/// Disposes only the StringFormat, which this object owns; the Graphics and the Font stay with
	/// the caller.
	/// </summary>
	void IDisposable.Dispose()
	{
		if (this.sf != null)
		{
			this.sf.Dispose();
			this.sf = null;
		}
		GC.SuppressFinalize(this);
	}

	int TextMetrics.MeasureHeight(string text, int length)
	{
		SizeF size = this.graphics.MeasureString(text, this.font, this.layoutArea, this.sf);
		return checked((int)size.Height);
	}

	int TextMetrics.MeasureWidth(string text, int length)
	{
		SizeF size = this.graphics.MeasureString(text, this.font, this.layoutArea, this.sf);
		// The width is truncated to an int and then padded by 1.
		return checked((int)size.Width + 1);
	}

	// Fields
	private readonly Font font;
	private readonly Graphics graphics;
	private readonly SizeF layoutArea;
	private StringFormat sf;
}
}
