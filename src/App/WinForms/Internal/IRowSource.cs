using System;

namespace App.WinForms.Internal
{
	internal interface IRowSource
	{
		/// <summary>
		/// Returns the value of the row.
		/// </summary>
		Object a(Int32 row);
	}
}
