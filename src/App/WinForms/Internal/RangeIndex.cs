using System;

namespace App.WinForms.Internal
{
	internal interface RangeIndex
	{
		/// <summary>
		/// Lets a cursor report itself whether the first count rows are already in order.
		/// </summary>
		Boolean IsSorted(Int32 count);
	}
}
