/*
 * Extends the IComparable comparer so that DBNull sorts before every other value. A DBNull search
 * value matches only DBNull rows, and a DBNull row sorts below any other search value. Values
 * other than DBNull are still compared with CompareTo and clamped to -1, 0 or 1.
 */
using System;
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal sealed class NullableComparableComparer : ComparableCellComparer
		{
		private bool	ValueIsDBNull;

		/// <summary>
		/// Raw row objects are cached here, not in the base's IComparable caches, so that DBNull
		/// can still be recognised. The cached row indices are the base's protected fields.
		/// </summary>
		private object	CachedLeftValue;
		private object	CachedRightValue;



		internal NullableComparableComparer (IRowSource source) : base (source)
			{
			}


		public override int CompareToComparable (int row)
			{
			object value = this.Source.GetRowValue (row);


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


				int	result = this.ComparableValue.CompareTo (value);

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
			}


		public override int CompareRows (int leftRow, int rightRow)
			{
			object left;

			if (leftRow == this.CachedLeftIndex)
				{
				left = this.CachedLeftValue;
				}
			else
				{
				this.CachedLeftIndex = leftRow;

				left = this.Source.GetRowValue (leftRow);
				this.CachedLeftValue = left;
				}

				
			object right;

			if (rightRow == this.CachedRightIndex)
				{
				right = this.CachedRightValue;
				}
			else
				{
				this.CachedRightIndex = rightRow;

				right = this.Source.GetRowValue (rightRow);
				this.CachedRightValue = right;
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


			int	result = (left as System.IComparable).CompareTo (right);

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


		public override void SetSearchValue (object value)
			{
			this.ValueIsDBNull = Convert.IsDBNull (value);
			// ComparableValue is cleared for DBNull so that the flag, not CompareTo, decides those
			// searches.
			this.ComparableValue = this.ValueIsDBNull ? null : value as System.IComparable;
			}
		}
	}
