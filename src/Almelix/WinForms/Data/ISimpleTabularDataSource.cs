#pragma warning disable 1591

using System;

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// Columns are addressed by index. DataSourceChanged reports changes to the data.
	/// </summary>
	public interface ISimpleTabularDataSource
	{
		event SimpleTabularDataSourceChangedEventHandler DataSourceChanged;
		bool AllowDBNull(int col);
		void Clear(int col, int dataRow, int count);
		/// <summary>
		/// Compares two rows of a column: -1, 0 or 1, or -2 when they cannot be compared.
		/// </summary>
		int CompareItems(int col, int dataRow1, int dataRow2);
		int Cols { get; set; }
		Type GetDataType(int col);
		string GetHeaderText(int col);
		object GetItem(int col, int dataRow);
		string GetString(int col, int dataRow, string nullText);
		bool IsReadOnly(int col);
		bool RequireTemporaryCaching(int col);
		/// <summary>
		/// Both Rows and Cols are settable, so the data source itself must resize.
		/// </summary>
		int Rows { get; set; }
		void SetItem(int col, int dataRow, object value);
		bool SupportsCompareItems(int col);
	}
}
