using System;
using System.Windows.Forms;

namespace App.WinForms.Internal
{
	internal interface IOffsetProvider
	{
		/// <summary>
		/// Returns the offset at the given index.
		/// </summary>
		Int32 GetOffset(Int32 index);
	}
}
