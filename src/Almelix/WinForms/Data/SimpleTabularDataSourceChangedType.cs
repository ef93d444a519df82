/*
 * Kinds of change a tabular data source reports: item change, reset, row move, insertion or
 * removal.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	public enum SimpleTabularDataSourceChangedType
	{
		ItemChanged = 0,
		Reset = 1,
		RowMoved = 2,
		RowsInserted = 3,
		RowsRemoved = 4,
	}
}
