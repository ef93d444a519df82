using System;

namespace App.WinForms.Internal
{
	internal interface RangeIndex
	{
		/// <summary>
		/// Lets a cursor report itself whether the first count rows are already in order.
		/// </summary>
		Boolean a(Int32 count);
	}
}
