#pragma warning disable 1591


namespace Almelix.WinForms.Data
{
	/// <summary>
	/// Columns are addressed by index. DataSourceChanged reports changes to the data.
	/// </summary>
	public interface ISimpleTabularDataSource
	{
		event SimpleTabularDataSourceChangedEventHandler DataSourceChanged;
		bool AllowDBNull(int col);
		int Cols { get; set; }
		object GetItem(int col, int dataRow);
		string GetString(int col, int dataRow, string nullText);
		bool IsReadOnly(int col);
		bool RequireTemporaryCaching(int col);
		/// <summary>
		/// Both Rows and Cols are settable, so the data source itself must resize.
		/// </summary>
		int Rows { get; set; }
		void SetItem(int col, int dataRow, object value);
	}
}
