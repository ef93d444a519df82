using System;
using System.Resources;

namespace App.WinForms.Internal
{
	internal interface IRowBuffer
	{
		void Reset();
		/// <summary>
		/// Compares two rows: below 0, 0 or above 0 as the left row sorts before, with or after
		/// the right row.
		/// </summary>
		int CompareRows(int leftRow, int rightRow);
		void SetSearchValue(Object item);
		/// <summary>
		/// Compares the search value given to SetSearchValue with the row: -1, 0 or 1 as the value
		/// is below, equal to or above it, and -2 when the two cannot be ordered.
		/// </summary>
		int CompareToSearchValue(int row);
		/// <summary>
		/// Moves a cursor that searches a list of values on to the value after the given index.
		/// </summary>
		void MoveToKeyAfter(int index);
	}
}
