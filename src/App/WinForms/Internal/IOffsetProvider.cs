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
		/// <summary>
		/// Lets the storage go once the provider is no longer used.
		/// </summary>
		void Release();
	}
}
