/*
 * Formats a column's row value as text through one composite format string and format provider,
 * either returning the string or writing it to a TextWriter. Both overloads fill the same one-slot
 * formatArgs array before each call to string.Format.
 */
using System;
using System.IO;

namespace App.WinForms.Internal
{
	internal sealed class ColumnFormatter : ColumnFilterView
	{
		private readonly bool isNullable;
		private readonly IRowSource rowSource;
		private readonly string format;
		private readonly IFormatProvider formatProvider;
		private readonly object[] formatArgs = new object[1];
		internal ColumnFormatter(ColumnBase column, string format, IFormatProvider formatProvider)
		{
			isNullable = column.IsNullable();
			rowSource = column;
			this.format = format;
			this.formatProvider = formatProvider;
		}
		public string GetValue(int row, string nullText)
		{
			object obj = rowSource.GetRowValue(row);
			// The null text replaces the value only when the column is nullable and the value is
			// DBNull; otherwise, for example, format "{0:N2}" with 1234.5 under the invariant
			// culture gives "1,234.50".
			if (isNullable && Convert.IsDBNull(obj))
			{
				return nullText;
			}
			formatArgs[0] = obj;
			return string.Format(formatProvider, format, formatArgs);
		}
		public void GetValue(int row, string nullText, TextWriter writer)
		{
			object obj = rowSource.GetRowValue(row);
			if (isNullable && Convert.IsDBNull(obj))
			{
				// Writes the same text the other GetValue would return, straight to the writer.
				writer.Write(nullText);
				return;
			}
			formatArgs[0] = obj;
			writer.Write(string.Format(formatProvider, format, formatArgs));
		}
	}
}
