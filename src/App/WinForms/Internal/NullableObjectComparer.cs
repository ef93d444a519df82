/*
 * Adds DBNull handling to the object comparer, giving the order null, then DBNull, then all other
 * values. Searches and row comparisons check null first and DBNull second, then apply the base
 * rules. Two values of the same comparable type go through CompareTo. Any other pair goes through
 * Equals and yields -2 when the values are unequal.
 */
using System;
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal sealed class NullableObjectComparer : ObjectCellComparer
		{
		private bool	ValueIsDBNull;


		internal NullableObjectComparer (IRowSource source) : base (source)
			{
			}


		public override int CompareToValue (int row)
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

			// Reached only when both the search value and the row value are non-null. A DBNull
			// target matches DBNull rows and sorts before every remaining value.
			if (this.ValueIsDBNull)
				{
				if (Convert.IsDBNull (value))
					{
					return 0;
					}

				return -1;
				}
			else
				{
				if (Convert.IsDBNull (value))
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


				if (this.Value.Equals (value))
					{
					return 0;
					}

				// -2 tells RowSearch that the values have no order. FindSortedBoundary then drops
				// the binary search and scans linearly.
				return -2;
				}
			}


		public override int CompareRows (int leftRow, int rightRow)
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

			if (Convert.IsDBNull (left))
				{
				if (Convert.IsDBNull (right))
					{
					return 0;
					}

				return -1;
				}

			if (Convert.IsDBNull (right))
				{
				return 1;
				}


			System.IComparable leftComparable = left as System.IComparable;

			if (leftComparable != null && left.GetType() == right.GetType())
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


		public override void SetSearchValue (object value)
			{
			// The base fills Value, ValueComparable and ValueType first, and the DBNull flag is
			// then derived from the same value.
			base.SetSearchValue (value);
			this.ValueIsDBNull = Convert.IsDBNull (value);
			}
		}
	}
