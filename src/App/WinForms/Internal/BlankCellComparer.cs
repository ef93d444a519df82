/*
 * Search comparer with a fixed DBNull target. DBNull rows match, null rows report 1 and any other
 * value reports -1, so the order is null, then DBNull, then values.
 */
using System;
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal sealed class BlankCellComparer : CellComparerBase
		{
		internal BlankCellComparer (IRowSource source) : base (source)
			{
			}


		public override int CompareToNull (int row)
			{
			object value = this.Source.GetRowValue (row);

			if (value == null)
				{
				return 1;
				}

			if (Convert.IsDBNull (value))
				{
				return 0;
				}

			return -1;
			}
		}
	}
