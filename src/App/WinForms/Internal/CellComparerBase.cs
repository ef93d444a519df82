/*
 * Base for comparers whose search target is set by the class itself, so SetSearchValue is ignored.
 * A search matches only rows whose value is null. CompareRows calls every pair equal, which means
 * a sort through this comparer never reorders rows.
 */
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal class CellComparerBase : IRowBuffer
		{
		#region Data Members

		protected readonly IRowSource Source;

		#endregion

		#region Methods

		internal CellComparerBase (IRowSource source)
			{
			this.Source = source;
			}

		#endregion

		#region IRowBuffer Interface

		void IRowBuffer.Reset()
			{
			}

		/// <summary>
		/// Subclasses override this to change what counts as a match. 0 is a match and -1 means the
		/// target sorts before the row.
		/// </summary>
		public virtual int CompareToNull (int row)
			{
			object	value = this.Source.GetRowValue (row);

			if (value == null)
				{
				return 0;
				}

			return -1;
			}

		int IRowBuffer.CompareToSearchValue (int row)
			{
			return this.CompareToNull (row);
			}

		int IRowBuffer.CompareRows (int leftRow, int rightRow)
			{
			return 0;
			}

		void IRowBuffer.SetSearchValue (object value)
			{
			}

		void IRowBuffer.MoveToKeyAfter (int row)
			{
			}
		#endregion
		}
	}
