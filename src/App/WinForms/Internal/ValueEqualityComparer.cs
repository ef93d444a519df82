/*
 * Matches rows whose value Equals the expected object and returns -2 for all others. A sorted
 * search through this comparer therefore falls back to a linear scan.
 */
using System;
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal sealed class ValueEqualityComparer : CellComparerBase
		{
		private readonly object Expected;

		internal ValueEqualityComparer (IRowSource source, object expected) : base (source)
			{
			this.Expected = expected;
			}


		public override int CompareToNull (int row)
			{
			return this.Expected.Equals (this.Source.GetRowValue (row)) ? 0 : -2;
			}
		}
	}
