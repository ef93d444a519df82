using System;
using System.Resources;

namespace App.WinForms.Internal
{
	internal interface IRowBuffer
	{
		void Reset();
		/// <summary>
		/// Counts rows within a range given by start and count.
		/// </summary>
		int CountRows(int start, int count);
		void Add(Object item);
		/// <summary>
		/// Compares the search value given to Add with the row: -1, 0 or 1 as the value is below,
		/// equal to or above it, and -2 when the two cannot be ordered.
		/// </summary>
		int d(int row);
		/// <summary>
		/// Moves a cursor that searches a list of values on to the value after the given index.
		/// </summary>
		void MoveToKeyAfter(int index);
	}
}
