using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace App.WinForms.Internal
{
/// <summary>
/// Paints a focus-rectangle mark in the property grid swatch when the value is true, and leaves it
/// blank when false.
/// </summary>
internal sealed class BooleanPaintEditor: UITypeEditor
{
	/// <summary>
	/// Initializes a new instance of the <see cref="BooleanPaintEditor"/> class.
	/// </summary>
	public BooleanPaintEditor()
	{
	}
	/// <summary>
	/// Indicates whether the specified context supports painting a representation of an object's value
	/// within the specified context.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
	/// <returns><b>true</b> if <see cref="PaintValue"/> is implemented; otherwise, <b>false</b>.</returns>
	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return true;
	}
	/// <summary>
	/// Paints a representation of the value of the specified object to the specified
	/// canvas.
	/// </summary>
	/// <param name="e">A <see cref="PaintValueEventArgs"/> that indicates what to paint and where to paint it.</param>
	public override void PaintValue(PaintValueEventArgs e)
	{
		// Convert.ToBoolean turns a null value into false, so nothing is drawn. A string value
		// that is not "True" or "False" throws.
		if (e != null && Convert.ToBoolean(e.Value, ArgumentGuard.Culture))
		{
			// The rectangle is shrunk by 2 pixels on each side; for example a 20x14 swatch becomes
			// 16x10. If that leaves no area, nothing is drawn.
			Rectangle rectangle = Rectangle.Inflate(e.Bounds, -2, -2);
			if (rectangle.Width > 0 && rectangle.Height > 0)
			{
				ControlPaint.DrawFocusRectangle(e.Graphics, rectangle);
			}
		}
	}
}
}
