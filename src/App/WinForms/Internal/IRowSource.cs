using System;

namespace App.WinForms.Internal
{
	internal interface IRowSource
	{
		/// <summary>
		/// Returns the value of the row.
		/// </summary>
		Object GetRowValue(Int32 row);
	}
}
