/*
 * Data source for a single column, addressed by data row index: reads and writes items, formats
 * them as strings using a given null text, inserts, removes, moves and clears rows, and compares
 * two rows.
 */
#pragma warning disable 1591

using System;

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// interface-based data source
	/// </summary>
	public interface ISimpleColumnDataSource
	{
		bool AllowDBNull { get; }
		void Clear(int dataRow, int count);
		int CompareItems(int dataRow1, int dataRow2); // returns -1, 0, 1 (return -2 if not comparable)
		Type DataType { get; }
		object GetItem(int dataRow);
		string GetString(int dataRow, string nullText);
		void InsertRowsAt(int dataRow, int count);
		bool IsReadOnly { get; }
		void MoveRow(int newIndex, int oldIndex);
		bool RequireTemporaryCaching { get; }
		/// <summary>
		/// Takes the current row count as well as the first row and count to remove.
		/// </summary>
		void RemoveRowsAt(int currentRows, int dataRow, int count);
		void SetItem(int dataRow, object value);
		void SetRows(int rows);
		bool SupportsCompareItems { get; }
	}
}
