/*
 * Measures text with native DrawText on a device context taken from a Graphics, with the font
 * converted to a native handle and selected into that context for the object's lifetime. The
 * constructor takes the handle and the context. Dispose, or failing that the finalizer, restores
 * the previous font and frees both, so the Graphics' context stays taken until disposal.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Security.Permissions;
	using System.Windows.Forms;

internal sealed class GdiTextMeasurer : TextMetrics
{
	// Methods
	internal GdiTextMeasurer(Graphics graphics, Font font, TextFormatFlags flags, int itemWidth)
	{
		this.font = font;
		this.graphics = graphics;
		// A fixed flag bit is always added to the caller's flags.
		this.flags = (int)flags | 1024;
		this.bounds.Right = itemWidth;
		this.bounds.Bottom = 10000;
		this.fontHandle = this.font.ToHfont();
		this.hDC = this.graphics.GetHdc();
		this.oldFont = NativeMethods.SelectObject(this.hDC, this.fontHandle);
	}

	void IDisposable.Dispose()
	{
		this.DisposeHelper(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The previous font is reselected before the font handle is deleted. The finally blocks make
	/// sure the handle is deleted and the context field cleared even if a step throws. From the
	/// finalizer, where disposing is false, ReleaseHdc is skipped and only the field is cleared.
	/// </summary>
	private void DisposeHelper(bool disposing)
	{
		try
		{
			if (this.hDC != IntPtr.Zero)
			{
				if (this.oldFont != IntPtr.Zero)
				{
					NativeMethods.SelectObject(this.hDC, this.oldFont);
					this.oldFont = IntPtr.Zero;
				}
				try
				{
					if (disposing)
					{
						this.graphics.ReleaseHdc(this.hDC);
					}
				}
				finally
				{
					this.hDC = IntPtr.Zero;
				}
			}
		}
		finally
		{
			if (this.fontHandle != IntPtr.Zero)
			{
				NativeMethods.DeleteObject(this.fontHandle);
				this.fontHandle = IntPtr.Zero;
			}
		}
	}

	~GdiTextMeasurer()
	{
		this.DisposeHelper(false);
	}

	int TextMetrics.MeasureHeight(string text, int length)
	{
		// The bounds are copied on each call because DrawText writes the measured rectangle back
		// through rect; every call starts from 0,0 with itemWidth wide and 10000 tall.
		NativeMethods.TextBounds rect = this.bounds;
		NativeMethods.DrawText(this.hDC, text, length, ref rect, this.flags);
		return checked(rect.Bottom - rect.Top);
	}

	int TextMetrics.MeasureWidth(string text, int length)
	{
		NativeMethods.TextBounds rect = this.bounds;
		NativeMethods.DrawText(this.hDC, text, length, ref rect, this.flags);
		return checked(rect.Right - rect.Left);
	}

	// Fields
	private IntPtr fontHandle;
	private IntPtr hDC;
	private readonly Font font;
	private readonly Graphics graphics;
	private IntPtr oldFont;
	private readonly int flags;
	private readonly NativeMethods.TextBounds bounds;
}
}
