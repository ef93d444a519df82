/*
 * Takes paint data for an index: a start, a count, and arrays of positions and sizes.
 */
using System;

namespace App.WinForms.Internal
{
	internal interface IPaintDataSink
	{
		void ReceivePaintData(Int32 index, Int32 start, Int32 count, Int32[] positions, Int32[] sizes);
	}
}
