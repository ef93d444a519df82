using System.IO;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Writes exported rows as lines of text. A row line is rowFormat filled with the cell texts
	/// ({0} for the first exported column), and the header line is headerFormat filled with the
	/// header texts, each first put through columnFormat when there is one, or rowFormat when
	/// there is no headerFormat. footerFormat, when there is one, is the line written after the
	/// last row. Each line ends with the writer's NewLine.
	/// </summary>
	internal sealed class RowWriter : IListExport
	{
		private readonly string headerFormat;
		private readonly string columnFormat;
		private readonly string footerFormat;
		private readonly string rowFormat;
		private readonly string[] values;

		internal RowWriter(int columnCount, string headerFormat, string columnFormat, string footerFormat, string rowFormat)
		{
			this.headerFormat = headerFormat;
			this.columnFormat = columnFormat;
			this.footerFormat = footerFormat;
			this.rowFormat = rowFormat;
			this.values = new string[columnCount];
		}

		public void WriteHeaders(TextWriter writer, string[] values)
		{
			for (int column = 0; columnFormat != null && column < values.Length; column++)
			{
				values[column] = string.Format(ArgumentGuard.CurrentCulture, columnFormat, values[column]);
			}
			writer.WriteLine(string.Format(ArgumentGuard.CurrentCulture, headerFormat ?? rowFormat, values));
		}

		public void WriteRow(TextWriter writer, int row, string[] values)
		{
			writer.WriteLine(string.Format(ArgumentGuard.CurrentCulture, rowFormat, values));
		}

		/// <summary>
		/// Writes the footer line, when there is a footerFormat.
		/// </summary>
		internal void WriteFooter(TextWriter writer)
		{
			if (footerFormat != null)
			{
				writer.WriteLine(footerFormat);
			}
		}

		/// <summary>
		/// Writes the data row with each column's text read from its writer; a column without a
		/// writer is empty.
		/// </summary>
		internal void WriteRow(TextWriter writer, int row, IDumpWriter[] writers)
		{
			for (int column = 0; column < values.Length; column++)
			{
				values[column] = writers[column] == null ? null : writers[column].GetText(row);
			}
			WriteRow(writer, row, values);
		}
	}
}
