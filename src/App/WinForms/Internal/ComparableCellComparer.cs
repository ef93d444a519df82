/*
 * Compares row values through IComparable, both against a stored search value and between two
 * rows. The search compare calls CompareTo on the stored value, so SetSearchValue comes first.
 * During CompareRows the value fetched for each side is cached with its row index. This pays off
 * in the merge, where one side stays fixed across many comparisons.
 */
using System;
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal class ComparableCellComparer : IRowBuffer
		{
		protected System.IComparable	ComparableValue;

		protected readonly IRowSource	Source;

		/// <summary>
		/// Values fetched for the last left and right row indices. An index of -1 means nothing has
		/// been cached yet.
		/// </summary>
		private System.IComparable	CachedLeft;
		private System.IComparable	CachedRight;

		protected int	CachedLeftIndex = -1;
		protected int	CachedRightIndex = -1;


		internal ComparableCellComparer (IRowSource source)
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


		public virtual int CompareToComparable (int row)
			{
			System.IComparable	value = this.Source.GetRowValue (row) as System.IComparable;

			int	result = this.ComparableValue.CompareTo (value);

			// Clamped to -1, 0 or 1 because RowSearch switches on those exact values. A raw
			// CompareTo result such as 5 would match no case.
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


		int IRowBuffer.CompareToSearchValue (int row)
			{
			return this.CompareToComparable (row);
			}


		public virtual int CompareRows (int leftRow, int rightRow)
			{
			System.IComparable	left;

			if (leftRow == this.CachedLeftIndex)
				{
				left = this.CachedLeft;
				}
			else
				{
				this.CachedLeftIndex = leftRow;

				left = this.Source.GetRowValue (leftRow) as System.IComparable;
				this.CachedLeft = left;
				}


			System.IComparable	right;

			if (rightRow == this.CachedRightIndex)
				{
				right = this.CachedRight;
				}
			else
				{
				this.CachedRightIndex = rightRow;

				right = this.Source.GetRowValue (rightRow) as System.IComparable;
				this.CachedRight = right;
				}


			int	result = left.CompareTo (right);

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


		public virtual void SetSearchValue (object value)
			{
			this.ComparableValue = value as System.IComparable;
			}


		void IRowBuffer.MoveToKeyAfter (int row)
			{
			}
		}
	}
