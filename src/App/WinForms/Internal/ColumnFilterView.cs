using System;
using System.IO;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Text view of a column's values; nullText stands for a DBNull value.
	/// </summary>
	internal interface ColumnFilterView
	{
		String GetValue(Int32 row, String nullText);
		void GetValue(Int32 row, String nullText, TextWriter writer);
	}
}
