/*
 * Compares cell values of any type, both against a stored search value and between two rows. Null
 * sorts first. Two values of the same type are ordered by the IComparable of the search value or
 * of the left row. Any other pair is only tested with Equals and reports -2 when unequal, which
 * RowSearch reads as values without an order. Row values are cached per side by row index, and the
 * protected fields are shared with the nullable subclass.
 */
using System;
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal class ObjectCellComparer : IRowBuffer
		{
		protected object	Value;
		protected System.IComparable	ValueComparable;
		/// <summary>
		/// Set only when the search value is IComparable. The exact-type check keeps CompareTo from
		/// receiving a value of another type.
		/// </summary>
		protected System.Type	ValueType;

		protected readonly IRowSource	Source;

		protected object	CachedLeft;
		protected object	CachedRight;

		protected int		CachedLeftIndex = -1;
		protected int		CachedRightIndex = -1;


		internal ObjectCellComparer (IRowSource source)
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


		public virtual int CompareToValue (int row)
			{
			object value = this.Source.GetRowValue (row);

			if (this.Value == null)
				{
				if (value == null)
					{
					return 0;
					}

				return -1;
				}

			if (value == null)
				{
				return 1;
				}

			if (this.ValueComparable != null && value.GetType() == this.ValueType)
				{
				int	result = this.ValueComparable.CompareTo (value);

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


			// Example: a search value of 5 as an int against a row holding 5 as a long fails the
			// type check. int.Equals returns false for a long, so the result is -2.
			if (this.Value.Equals (value))
				{
				return 0;
				}

			return -2;
			}


		int IRowBuffer.CompareToSearchValue (int row)
			{
			return this.CompareToValue (row);
			}


		public virtual int CompareRows (int leftRow, int rightRow)
			{
			object left;

			if (leftRow == this.CachedLeftIndex)
				{
				left = this.CachedLeft;
				}
			else
				{
				this.CachedLeftIndex = leftRow;

				left = this.Source.GetRowValue (leftRow);
				this.CachedLeft = left;
				}


			object right;

			if (rightRow == this.CachedRightIndex)
				{
				right = this.CachedRight;
				}
			else
				{
				this.CachedRightIndex = rightRow;

				right = this.Source.GetRowValue (rightRow);
				this.CachedRight = right;
				}

			if (left == null)
				{
				if (right == null)
					{
					return 0;
					}

				return -1;
				}
			
			if (right == null)
				{
				return 1;
				}

			System.IComparable leftComparable = left as System.IComparable;

			if (leftComparable != null && right.GetType() == left.GetType())
				{
				int	result = leftComparable.CompareTo (right);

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
			
			if (left.Equals (right))
				{
				return 0;
				}

			return -2;
			}


		public virtual void SetSearchValue (object value)
			{
			this.Value = value;
			this.ValueComparable = value as System.IComparable;
			this.ValueType = this.ValueComparable == null ? null : value.GetType();
			}


		void IRowBuffer.MoveToKeyAfter (int row)
			{
			}
		}
	}
