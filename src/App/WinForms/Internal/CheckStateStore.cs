using System;
using System.Windows.Forms;

namespace App.WinForms.Internal
	{
	/// <summary>
	/// Check state of each data row, kept as two bit sets: CheckedRows and IndeterminateRows. A row
	/// in neither is unchecked. Every change to the rows applies to both sets the same way.
	/// </summary>
	internal sealed class CheckStateStore
		{
		internal BitSet		CheckedRows;
		internal BitSet		IndeterminateRows;

		private int		Length;


		internal CheckStateStore (int length)
			{
			this.CheckedRows = new BitSet (length);
			this.IndeterminateRows = new BitSet (length);
			this.Length = length;
			}


		#region Counts

		/// <summary>
		/// Number of indeterminate rows.
		/// </summary>
		internal int CountIndeterminate()
			{
			return this.IndeterminateRows.Count();
			}


		/// <summary>
		/// Number of checked rows.
		/// </summary>
		internal int Count()
			{
			return this.CheckedRows.Count();
			}


		/// <summary>
		/// Number of unchecked rows.
		/// </summary>
		internal int CountUnchecked()
			{
			return this.Length - this.CheckedRows.Count() - this.IndeterminateRows.Count();
			}

		#endregion


		#region Rows

		/// <summary>
		/// State of a data row.
		/// </summary>
		internal CheckState GetState (int row)
			{
			if (this.CheckedRows.IsSet (row))
				{
				return CheckState.Checked;
				}

			if (this.IndeterminateRows.IsSet (row))
				{
				return CheckState.Indeterminate;
				}

			return CheckState.Unchecked;
			}


		/// <summary>
		/// Whether a data row is checked.
		/// </summary>
		internal bool IsChecked (int row)
			{
			return this.CheckedRows.IsSet (row);
			}


		/// <summary>
		/// Whether a data row is unchecked.
		/// </summary>
		internal bool IsUnchecked (int row)
			{
			return !this.CheckedRows.IsSet (row) && !this.IndeterminateRows.IsSet (row);
			}


		/// <summary>
		/// Whether a data row is indeterminate.
		/// </summary>
		internal bool IsIndeterminate (int row)
			{
			return this.IndeterminateRows.IsSet (row);
			}


		/// <summary>
		/// Display positions of the checked rows.
		/// </summary>
		internal int[] GetCheckedPositions (ISpanLayout layout)
			{
			return this.CheckedRows.GetSetIndices (layout);
			}


		/// <summary>
		/// Display positions of the indeterminate rows.
		/// </summary>
		internal int[] GetIndeterminatePositions (ISpanLayout layout)
			{
			return this.IndeterminateRows.GetSetIndices (layout);
			}

		#endregion


		#region Setting states

		/// <summary>
		/// Sets the state of a data row. Returns whether it changed.
		/// </summary>
		internal bool SetState (int row, CheckState state)
			{
			bool	changed = this.CheckedRows.SetBit (row, state == CheckState.Checked);

			changed |= this.IndeterminateRows.SetBit (row, state == CheckState.Indeterminate);

			return changed;
			}


		/// <summary>
		/// Sets the state of the display positions first..last.
		/// </summary>
		internal bool SetStateRange (int first, int last, ISpanLayout layout, CheckState state)
			{
			bool	changed = this.CheckedRows.SetRange (first, last, layout, state == CheckState.Checked);

			changed |= this.IndeterminateRows.SetRange (first, last, layout, state == CheckState.Indeterminate);

			return changed;
			}


		/// <summary>
		/// Sets the state of the rows the test passes. With clearFirst every row is unchecked
		/// first.
		/// </summary>
		internal bool SetStateWhere (IVisibilityTest test, CheckState state, bool clearFirst)
			{
			bool	changed = this.CheckedRows.UpdateByFilter (test, state == CheckState.Checked, clearFirst);

			changed |= this.IndeterminateRows.UpdateByFilter (test, state == CheckState.Indeterminate, clearFirst);

			return changed;
			}


		/// <summary>
		/// Makes every checked row indeterminate. Returns whether any row changed.
		/// </summary>
		internal bool MakeCheckedIndeterminate()
			{
			int		count = this.CheckedRows.Count();

			if (count == 0)
				{
				return false;
				}

			// The rows come back in a pooled array, which may be longer than count.
			int[]	rows = this.CheckedRows.GetSetIndices (Defaults.IdentityLayout);

			for (int index = 0; index < count; ++index)
				{
				this.IndeterminateRows.SetBit (rows[index], true);
				}

			this.CheckedRows.TryClear();

			return true;
			}


		/// <summary>
		/// Makes every row unchecked.
		/// </summary>
		internal void Clear()
			{
			this.CheckedRows.TryClear();
			this.IndeterminateRows.TryClear();
			}

		#endregion


		#region Row changes

		internal void Release()
			{
			this.CheckedRows.Release();
			this.IndeterminateRows.Release();
			}


		internal void InsertRange (int row, int count)
			{
			this.CheckedRows.InsertGap (row, count);
			this.IndeterminateRows.InsertGap (row, count);
			this.Length += count;
			}


		internal void MoveItem (int target, int source)
			{
			this.CheckedRows.MoveBit (target, source);
			this.IndeterminateRows.MoveBit (target, source);
			}


		/// <summary>
		/// Drops count rows at start; SetLength then shortens the store.
		/// </summary>
		internal bool RemoveRange (int totalLength, int start, int count)
			{
			bool	changed = this.CheckedRows.RemoveRange (totalLength, start, count);

			changed |= this.IndeterminateRows.RemoveRange (totalLength, start, count);

			return changed;
			}


		internal bool RemoveIndices (int totalLength, int[] indices, int count)
			{
			bool	changed = this.CheckedRows.RemoveIndices (totalLength, indices, count);

			changed |= this.IndeterminateRows.RemoveIndices (totalLength, indices, count);

			return changed;
			}


		internal void SetLength (int length)
			{
			this.CheckedRows.SetLength (length);
			this.IndeterminateRows.SetLength (length);
			this.Length = length;
			}


		internal bool Truncate (int length)
			{
			bool	changed = this.CheckedRows.Truncate (length);

			changed |= this.IndeterminateRows.Truncate (length);
			this.Length = length;

			return changed;
			}

		#endregion
		}
	}
