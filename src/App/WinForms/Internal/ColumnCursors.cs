using System;
using System.Globalization;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
	{
	/// <summary>
	/// Puts a column's null mask over a cursor on its values: a set bit marks a DBNull row, which
	/// sorts before every value, and only rows that hold values reach the inner cursor.
	/// </summary>
	internal sealed class NullMaskCursor : IRowBuffer
		{
		private readonly IRowBuffer	Inner;
		private readonly BitSet		Nulls;

		private bool		ValueIsDBNull;


		internal NullMaskCursor (IRowBuffer inner, BitSet nulls)
			{
			this.Inner = inner;
			this.Nulls = nulls;
			}


		/// <summary>
		/// The inner cursor already holds the search value; only whether it is DBNull is noted.
		/// </summary>
		internal NullMaskCursor (IRowBuffer inner, BitSet nulls, object value) : this (inner, nulls)
			{
			this.ValueIsDBNull = Convert.IsDBNull (value);
			}


		public void Reset()
			{
			this.Inner.Reset();
			}


		public int CompareRows (int leftRow, int rightRow)
			{
			if (this.Nulls.IsSet (leftRow))
				{
				return this.Nulls.IsSet (rightRow) ? 0 : -1;
				}

			if (this.Nulls.IsSet (rightRow))
				{
				return 1;
				}

			return this.Inner.CompareRows (leftRow, rightRow);
			}


		public int CompareToSearchValue (int row)
			{
			if (this.ValueIsDBNull)
				{
				return this.Nulls.IsSet (row) ? 0 : -1;
				}

			if (this.Nulls.IsSet (row))
				{
				return 1;
				}

			return this.Inner.CompareToSearchValue (row);
			}


		public void SetSearchValue (object value)
			{
			this.ValueIsDBNull = Convert.IsDBNull (value);

			if (!this.ValueIsDBNull)
				{
				this.Inner.SetSearchValue (value);
				}
			}


		public void MoveToKeyAfter (int index)
			{
			this.Inner.MoveToKeyAfter (index);
			}
		}


	/// <summary>
	/// Searches a column for the values of an array, one value at a time: d compares the current
	/// value with a row through the column's own cursor, and h moves on to the value after the
	/// given index. Values of another type than the column's are converted first.
	/// </summary>
	internal class ArrayColumnView : IRowBuffer
		{
		protected readonly ColumnBase	Column;

		private readonly Array		Values;
		private readonly bool		SameType;
		private readonly IRowBuffer	Cursor;

		private int		Current;
		private int		Loaded = -1;


		internal ArrayColumnView (ColumnBase column, Array values, bool sameType)
			{
			this.Column = column;
			this.Values = values;
			this.SameType = sameType;
			this.Cursor = column.CreateCursor (CursorOptions.None);
			}


		protected virtual object GetKey (int index)
			{
			object	value = this.Values.GetValue (index);

			if (!this.SameType)
				{
				bool	converted = false;

				value = ArgumentGuard.ChangeType (value, this.Column, false, ref converted);
				}

			return value;
			}


		public void Reset()
			{
			this.Cursor.Reset();
			}


		public int CompareRows (int leftRow, int rightRow)
			{
			return this.Cursor.CompareRows (leftRow, rightRow);
			}


		public int CompareToSearchValue (int row)
			{
			// The value is read only when it is first compared, so MoveToKeyAfter never reads past
			// the end.
			if (this.Loaded != this.Current)
				{
				this.Cursor.SetSearchValue (this.GetKey (this.Current));
				this.Loaded = this.Current;
				}

			return this.Cursor.CompareToSearchValue (row);
			}


		public void SetSearchValue (object value)
			{
			this.Cursor.SetSearchValue (value);
			this.Loaded = this.Current;
			}


		public void MoveToKeyAfter (int index)
			{
			this.Current = index + 1;
			}
		}


	/// <summary>
	/// ArrayColumnView over values read through a typed collection.
	/// </summary>
	internal sealed class TypedColumnView : ArrayColumnView
		{
		private readonly IIndexedCollection	Items;


		internal TypedColumnView (ColumnBase column, IIndexedCollection items) : base (column, null, true)
			{
			this.Items = items;
			}


		protected override object GetKey (int index)
			{
			return this.Items.GetValue (index);
			}
		}


	/// <summary>
	/// NullableStringCellComparer with the culture's rules and options instead of ordinal order.
	/// </summary>
	internal sealed class CultureNullableStringCellComparer : NullableStringCellComparer
		{
		private readonly CompareInfo		Comparer;
		private readonly CompareOptions	Options;


		internal CultureNullableStringCellComparer (IRowSource source, CompareOptions options, CultureInfo culture) : base (source)
			{
			if (culture == null)
				{
				culture = ArgumentGuard.InvariantCulture;
				}

			this.Comparer = culture.CompareInfo;
			this.Options = options;
			}


		protected override int CompareStrings (string left, string right)
			{
			if (object.ReferenceEquals (left, right))
				{
				return 0;
				}

			return Math.Sign (this.Comparer.Compare (left, right, this.Options));
			}
		}


	/// <summary>
	/// Sorts or searches by several keys: the first cursor that does not find two rows equal
	/// decides. A key marked in Reversed compares two rows the other way round.
	/// </summary>
	internal sealed class MultiKeyCursor : IRowBuffer
		{
		private readonly int			Count;
		private readonly IRowBuffer[]	Cursors;
		private readonly bool[]			Reversed;


		internal MultiKeyCursor (int count, IRowBuffer[] cursors, bool[] reversed = null)
			{
			this.Count = count;
			this.Cursors = cursors;
			this.Reversed = reversed;
			}


		public void Reset()
			{
			for (int index = 0; index < this.Count; ++index)
				{
				this.Cursors[index].Reset();
				}
			}


		public int CompareRows (int leftRow, int rightRow)
			{
			for (int index = 0; index < this.Count; ++index)
				{
				int	result = this.Cursors[index].CompareRows (leftRow, rightRow);

				if (result != 0)
					{
					return this.Reversed != null && this.Reversed[index] ? -result : result;
					}
				}

			return 0;
			}


		public int CompareToSearchValue (int row)
			{
			for (int index = 0; index < this.Count; ++index)
				{
				int	result = this.Cursors[index].CompareToSearchValue (row);

				if (result != 0)
					{
					return result;
					}
				}

			return 0;
			}


		/// <summary>
		/// Each key cursor is given its own search value before the cursors are combined.
		/// </summary>
		public void SetSearchValue (object value)
			{
			}


		public void MoveToKeyAfter (int index)
			{
			for (int cursor = 0; cursor < this.Count; ++cursor)
				{
				this.Cursors[cursor].MoveToKeyAfter (index);
				}
			}
		}


	/// <summary>
	/// Sorts rows by a CompareRowsCallback, which is given each data row with its display
	/// position. It has no search value, so CompareToSearchValue reports that rows cannot be
	/// ordered (-2).
	/// </summary>
	internal sealed class RowCallbackCursor : IRowBuffer
		{
		private readonly CompareRowsCallback	Callback;
		private readonly ISpanLayout			Layout;


		internal RowCallbackCursor (CompareRowsCallback callback, ISpanLayout layout)
			{
			this.Callback = callback;
			this.Layout = layout;
			}


		public void Reset()
			{
			}


		public int CompareRows (int leftRow, int rightRow)
			{
			return this.Callback (leftRow, this.Layout.IndexOf (leftRow), rightRow, this.Layout.IndexOf (rightRow));
			}


		public int CompareToSearchValue (int row)
			{
			return -2;
			}


		public void SetSearchValue (object value)
			{
			}


		public void MoveToKeyAfter (int index)
			{
			}
		}


	/// <summary>
	/// Sorts or searches a column by a CompareItemsCallback over the row values.
	/// </summary>
	internal sealed class ItemCallbackCursor : IRowBuffer
		{
		private readonly IRowSource				Source;
		private readonly CompareItemsCallback	Callback;

		private object	Value;


		internal ItemCallbackCursor (IRowSource source, CompareItemsCallback callback)
			{
			this.Source = source;
			this.Callback = callback;
			}


		public void Reset()
			{
			}


		public int CompareRows (int leftRow, int rightRow)
			{
			return this.Callback (this.Source.GetRowValue (leftRow), this.Source.GetRowValue (rightRow));
			}


		public int CompareToSearchValue (int row)
			{
			return this.Callback (this.Value, this.Source.GetRowValue (row));
			}


		public void SetSearchValue (object value)
			{
			this.Value = value;
			}


		public void MoveToKeyAfter (int index)
			{
			}
		}
	}
