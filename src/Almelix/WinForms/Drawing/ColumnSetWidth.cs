/*
 * How a column set's width is chosen: the first column, or the widest, or the widest visible,
 * column in the set.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum ColumnSetWidth
	{
		FirstCol = 0,
		WidestColInSet = 1,
		WidestVisibleColInSet = 2,
	}
}
