/*
 * Compares the text an IDumpWriter gives for each row in ordinal order, against a stored search
 * string or between two rows. The last text fetched for each side is kept with its row index, so a
 * fixed row is not fetched again. CompareStrings is the override point for other string orders.
 */
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal class StringCellComparer : IRowBuffer
		{
		private string			Value;

		private readonly IDumpWriter	Source;


		private string	CachedLeft;
		private string	CachedRight;



		private int		CachedLeftIndex = -1;
		private int		CachedRightIndex = -1;


		internal StringCellComparer (IDumpWriter source)
			{
			this.Source = source;
			}


		void IRowBuffer.Reset()
			{
			BaseStateSet	state = this.Source as BaseStateSet;

			if (state != null)
				{
				state.ReleaseCache();
				}
			}


		int IRowBuffer.CompareToSearchValue (int row)
			{
			string	value = this.Source.GetText (row);


			return this.CompareStrings (this.Value, value);
			}


		int IRowBuffer.CompareRows (int leftRow, int rightRow)
			{
			string	left;

			if (leftRow == this.CachedLeftIndex)
				{
				left = this.CachedLeft;
				}
			else
				{
				this.CachedLeftIndex = leftRow;

				left = this.Source.GetText (leftRow);
				this.CachedLeft = left;
				}


			string	right;

			if (rightRow == this.CachedRightIndex)
				{
				right = this.CachedRight;
				}
			else
				{
				this.CachedRightIndex = rightRow;

				right = this.Source.GetText (rightRow);
				this.CachedRight = right;
				}


			return this.CompareStrings (left, right);
			}


		protected virtual int CompareStrings (string left, string right)
			{
			if (object.ReferenceEquals (left, right))
				{
				return 0;
				}


			// Clamped to -1, 0 or 1 because RowSearch switches on exact values.
			int result = string.CompareOrdinal (left, right);

			if (result < 0)
				{
				return -1;
				}
			else if (result > 0)
				{
				return 1;
				}

			return 0;
			}


		void IRowBuffer.SetSearchValue (object value)
			{
			// A non-string search value is stored as null, and ordinal comparison sorts null below
			// every string.
			this.Value = value as string;
			}


		void IRowBuffer.MoveToKeyAfter (int row)
			{
			}
		}
	}
