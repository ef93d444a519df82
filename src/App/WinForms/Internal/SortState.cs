/*
 * Sort direction: unsorted, ascending or descending.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum SortState
	{
		Unsorted = 0,
		Ascending = 1,
		Descending = 2,
	}
}
