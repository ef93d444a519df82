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
	}
}
