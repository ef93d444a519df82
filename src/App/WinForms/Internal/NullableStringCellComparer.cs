/*
 * Compares string cells taken from an IRowSource in the order null, then DBNull, then strings in
 * ordinal order. SetSearchValue stores the target and a DBNull flag. Both search and row
 * comparisons settle null and DBNull first and pass two strings on to CompareStrings, which
 * subclasses can override. Row values are cached per side by row index for repeated comparisons.
 */
using System;
using Almelix.WinForms.Data;
using System.Windows.Forms;


namespace App.WinForms.Internal
	{
	internal class NullableStringCellComparer : IRowBuffer
		{
		private string			Value;

		private bool			ValueIsDBNull;

		private readonly IRowSource	Source;

		private object			CachedLeft;
		private object			CachedRight;


		private int				CachedLeftIndex = -1;
		private int				CachedRightIndex = -1;


		internal NullableStringCellComparer (IRowSource source)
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
			object	value = this.Source.GetRowValue (row);


			// SetSearchValue turns a non-string search value into null, so such a target is
			// handled here like null and matches only null rows.
			if (!this.ValueIsDBNull && this.Value == null)
				{
				if (value == null)
					{
					return 0;
					}
				else
					{
					return -1;
					}
				}
			else
				{
				if (value == null)
					{
					return 1;
					}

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


					// A row value that is not a string reaches CompareStrings as null.
					return this.CompareStrings (this.Value, value as string);
					}
				}
			}


		int IRowBuffer.CompareRows (int leftRow, int rightRow)
			{
			object	left;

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


			object	right;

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


			return this.CompareStrings (left as string, right as string);
			}


		protected virtual int CompareStrings (string left, string right)
			{
			if (object.ReferenceEquals (left, right))
				{
				return 0;
				}


			// CompareOrdinal may return any negative or positive number, and a raw -2 would read
			// as "no order" to RowSearch, so the result is clamped. A null argument sorts below
			// any string.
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
			this.ValueIsDBNull = Convert.IsDBNull (value);

			this.Value = this.ValueIsDBNull ? null : value as string;
			}


		void IRowBuffer.MoveToKeyAfter (int row)
			{
			}
		}
	}
