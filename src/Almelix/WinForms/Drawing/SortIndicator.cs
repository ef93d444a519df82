/*
 * Sort indicator to draw: none, ascending or descending.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum SortIndicator
	{
		None = 0,
		Ascending = 1,
		Descending = 2,
	}
}
