#pragma warning disable 1591

using Almelix.WinForms.Design;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// Filter flags combine with bitwise OR. None uses only the visible rows.
	/// </summary>
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum CalculateScalarOptions
	{
		/// <summary>
		/// Nothing special. Uses only the data in the visible rows.
		/// </summary>
		None = 0x00,
		/// <summary>
		/// Process checked rows.
		/// </summary>
		CheckedRowsOnly = 0x01,
		/// <summary>
		/// If a <see cref="DBNull.Value"/> is encountered, skip it instead of throwing an exception.
		/// </summary>
		IgnoreDBNull = 0x02,
		/// <summary>
		/// If a filter is present, pretend that excluded rows do not exist.
		/// </summary>
		IgnoreFilteredRows = 0x04,
		/// <summary>
		/// Process rows in the indeterminate check state.
		/// </summary>
		IndeterminateRowsOnly = 0x08,
		/// <summary>
		/// Process selected rows.
		/// </summary>
		SelectedRowsOnly = 0x10,
		/// <summary>
		/// Process unchecked rows.
		/// </summary>
		UncheckedRowsOnly = 0x20,
	}
}
