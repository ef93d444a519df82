using System;
using System.Windows.Forms;

namespace App.WinForms.Internal
{
	internal interface IDumpWriter
	{
		/// <summary>
		/// The indent is a parameter.
		/// </summary>
		void WriteDump(Int32 indent, System.IO.TextWriter writer);
		/// <summary>
		/// Returns the text of the row.
		/// </summary>
		String GetText(Int32 row);
	}
}
