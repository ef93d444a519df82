#pragma warning disable 1591

using Almelix.WinForms.Design;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// Values are powers of two, so they combine freely. None writes every column of every row.
	/// </summary>
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum ExportOptions
	{
		/// <summary>
		/// Nothing special. Writes the data to the stream in columns, rows order.
		/// </summary>
		None = 0x00,
		/// <summary>
		/// Process checked rows.
		/// </summary>
		CheckedRowsOnly = 0x01,
		/// <summary>
		/// Escape the xml content before writing it to the stream.
		/// </summary>
		EscapeXml = 0x02,
		/// <summary>
		/// If a filter is present, pretend that excluded rows do not exist.
		/// </summary>
		IgnoreFilteredRows = 0x04,
		/// <summary>
		/// Write headers to the stream.
		/// </summary>
		IncludeHeaders = 0x08,
		/// <summary>
		/// Process rows in the indeterminate check state.
		/// </summary>
		IndeterminateRowsOnly = 0x10,
		/// <summary>
		/// Qualify numeric fields so that numbers are not interpreted as dates.
		/// </summary>
		QualifyNumericFields = 0x20,
		/// <summary>
		/// Process selected rows.
		/// </summary>
		SelectedRowsOnly = 0x40,
		/// <summary>
		/// If the table is indexed, then index translation can be performed to ensure the
		/// output contains the same data as the UI.
		/// </summary>
		UIText = 0x80,
		/// <summary>
		/// Process unchecked rows.
		/// </summary>
		UncheckedRowsOnly = 0x100,
	}
}
