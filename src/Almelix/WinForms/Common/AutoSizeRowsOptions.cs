/*
 * Flags adjusting row auto-sizing, combinable with OR; IncludeHiddenCols, ResetZero and
 * SkipImageCols take the separate bits 0x01, 0x02 and 0x04.
 */
#pragma warning disable 1591

using Almelix.WinForms.Design;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Common
{
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum AutoSizeRowsOptions
	{
		None = 0x00,
		IncludeHiddenCols = 0x01,
		ResetZero = 0x02,
		SkipImageCols = 0x04,
	}
}
