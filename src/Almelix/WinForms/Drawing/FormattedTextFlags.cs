#pragma warning disable 1591

using Almelix.WinForms.Design;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Each flag permits one formatting style per cell; the flags combine with bitwise OR.
	/// </summary>
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum FormattedTextFlags
	{
		None = 0x00,
		/// <summary>
		/// when set, bold font style is allowed to be applied to a cell.
		/// </summary>
		Bold = 0x01,
		/// <summary>
		/// when set, the font face is allowed to be applied to a cell.
		/// </summary>
		Font = 0x02,
		/// <summary>
		/// when set, changing the fore color is allowed to be applied to a cell.
		/// </summary>
		ForeColor = 0x04,
		/// <summary>
		/// when set, a highlight back color is allowed to be applied to a cell.
		/// </summary>
		Highlight = 0x08,
		/// <summary>
		/// when set, the italic style is allowed to be applied to a cell.
		/// </summary>
		Italic = 0x10,
		/// <summary>
		/// when set, style strikeout is allowed to be applied to a cell.
		/// </summary>
		Strikeout = 0x20,
		/// <summary>
		/// when set, subscript style is allowed. See also <see cref="Superscript"/>.
		/// </summary>
		Subscript = 0x40,
		/// <summary>
		/// when set, superscript style is allowed. See also <see cref="Subscript"/>.
		/// </summary>
		Superscript = 0x80,
		/// <summary>
		/// when set, style underline is allowed to be applied to a cell.
		/// </summary>
		Underline = 0x100,
	}
}
