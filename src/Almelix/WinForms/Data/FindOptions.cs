/*
 * Flags narrowing a find to checked, indeterminate, unchecked or selected rows, skipping filtered
 * rows, or searching for the last match.
 */
#pragma warning disable 1591

using Almelix.WinForms.Design;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Data
{
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum FindOptions
	{
		None = 0x00,
		CheckedRowsOnly = 0x01,
		FindLast = 0x02,
		IgnoreFilteredRows = 0x04,
		IndeterminateRowsOnly = 0x08,
		SelectedRowsOnly = 0x10,
		UncheckedRowsOnly = 0x20,
	}
}
