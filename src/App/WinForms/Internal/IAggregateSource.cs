using System;

namespace App.WinForms.Internal
{
	internal interface IAggregateSource : IRowSource
	{
		/// <summary>
		/// Returns the value of the row as a number for sums, means and spreads.
		/// </summary>
		Double GetValue(Int32 row);
	}
}
