/*
 * Selects what is measured when a column is auto-sized: the header, the rows, or both, with all
 * rows or only visible ones.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Common
{
	public enum AutoSizeColMethod
	{
		AllRows = 0,
		HeaderOnly = 1,
		HeaderPlusAllRows = 2,
		HeaderPlusVisibleRows = 3,
		VisibleRowsOnly = 4
	}
}
