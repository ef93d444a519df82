/*
 * Stores one column of typed values in a plain array. A shared base handles copying, clearing,
 * searching and resizing, and sealed subclasses for bool, byte and DateTime read and write through
 * a typed alias of the same array. Rows below the layout's mapped count are routed through
 * IOffsetProvider.GetOffset, while rows at or past it are addressed directly. Bulk operations
 * therefore split a range into a per-row mapped part and one contiguous tail. Whenever Values is
 * replaced, OnValuesChanged must run so the subclass alias points at the new array instead of the
 * old one.
 */
namespace App.WinForms.Internal
{
	using System;
	using Almelix.WinForms.Data;

	/// <summary>
	/// Base for array-backed columns; only columns built without a supplied array (boundIndex -1)
	/// grow, shrink or rearrange their own storage.
	/// </summary>
	internal abstract class ArrayStorage : ColumnBase
	{
		/// <summary>
		/// Backing array seen by the subclass aliases; it is null after SetLength(0) or when an
		/// unbound column is created with zero capacity.
		/// </summary>
		protected System.Array Values;
		/// <summary>
		/// Set to -1 only when the constructor gets no array; otherwise it keeps its default 0, so
		/// GetDataMode reports Bound for columns wrapping a caller-supplied array.
		/// </summary>
		private readonly int boundIndex;

		/// <summary>
		/// With no array, one of the given capacity is allocated unless capacity is zero, which
		/// leaves Values null; a supplied array is stored as the reference itself.
		/// </summary>
		internal ArrayStorage(System.Type type, int capacity, System.Array values) : base(type, capacity)
		{
			if (values == null)
			{
				this.boundIndex = -1;
				if (capacity > 0)
				{
					this.Values = ArrayHelper.CreateArray(type, capacity);
				}
			}
			else
			{
				this.Values = values;
			}
		}

		internal override int GetBoundIndex()
		{
			return this.boundIndex;
		}

		internal override DataMode GetDataMode()
		{
			if (this.boundIndex == -1)
			{
				return DataMode.Unbound;
			}
			return DataMode.Bound;
		}

		/// <summary>
		/// Rebinds a subclass's typed array field after Values has been replaced.
		/// </summary>
		internal virtual void OnValuesChanged()
		{
		}

		/// <summary>
		/// Resets one element to the element type's default value.
		/// </summary>
		internal void ClearSlot(int index)
		{
			System.Array.Clear(this.Values, index, 1);
		}

		/// <summary>
		/// Example: start 3, count 5 and mapped count 5 give mapped = min(5, 2) = 2, so rows 3 and
		/// 4 are cleared at their translated offsets and the remaining 3 slots are cleared directly
		/// from index 5. When count equals the column length, or the range starts past the mapped
		/// rows, a single contiguous clear from start is used instead.
		/// </summary>
		internal override void AssignRows(int start, int count, ISpanLayout layout)
		{
			if (count == this.length || start >= layout.GetMappedCount())
			{
				System.Array.Clear(this.Values, start, count);
				return;
			}
			int index = 0;
			int mapped = Math.Min(count, layout.GetMappedCount() - start);
			while (index < mapped)
			{
				System.Array.Clear(this.Values, ((IOffsetProvider)layout).GetOffset(start + index), 1);
				index++;
			}
			if (count > mapped)
			{
				count -= mapped;
				System.Array.Clear(this.Values, start + mapped, count);
			}
		}

		/// <summary>
		/// Writes count values from source; up to mapped rows go one by one to their translated
		/// offsets, and any remainder is copied as one block starting at the offset of the first
		/// unmapped row.
		/// </summary>
		internal override void CopyValuesOut(System.Array source, System.Type sourceType, int sourceIndex, int targetIndex, int count, ISpanLayout layout)
		{
			if (targetIndex >= layout.GetMappedCount())
			{
				System.Array.Copy(source, sourceIndex, this.Values, targetIndex, count);
				return;
			}
			int index = 0;
			int mapped = Math.Min(count, layout.GetMappedCount() - targetIndex);
			while (index < mapped)
			{
				System.Array.Copy(source, sourceIndex + index, this.Values, ((IOffsetProvider)layout).GetOffset(targetIndex + index), 1);
				index++;
			}
			if (count > mapped)
			{
				count -= mapped;
				System.Array.Copy(source, sourceIndex + mapped, this.Values, ((IOffsetProvider)layout).GetOffset(targetIndex + mapped), count);
			}
		}

		internal override void CopyValuesIn(int sourceIndex, System.Array target, System.Type targetType, int targetIndex, int count, ISpanLayout layout, bool clearTarget)
		{
			int index;
			// Slow path taken when flag bit 1 is set and the target element type cannot hold
			// DBNull: values move one at a time through indexed collections and DBNull entries are
			// skipped, so those target slots keep their previous contents, or their cleared
			// defaults when clearTarget is true.
			if ((this.flags & 1) != 0 && !targetType.IsAssignableFrom(typeof(DBNull)))
			{
				if (clearTarget)
				{
					System.Array.Clear(target, targetIndex, count);
				}
				IIndexedCollection sourceItems = ArrayHelper.CreateIndexedCollection(this.Values, this.elementType);
				IIndexedCollection targetItems = ArrayHelper.CreateIndexedCollection(target, targetType);
				index = 0;
				// If the start row is inside the mapped range, every row of the range is read
				// through its translated offset; otherwise rows are read at their direct indices.
				if (sourceIndex < layout.GetMappedCount())
				{
					while (index < count)
					{
						object value = sourceItems.GetValue(((IOffsetProvider)layout).GetOffset(sourceIndex + index));
						if (!System.Convert.IsDBNull(value))
						{
							targetItems.SetValue(targetIndex + index, value);
						}
						index++;
					}
				}
				else
				{
					while (index < count)
					{
						object value = sourceItems.GetValue(sourceIndex + index);
						if (!System.Convert.IsDBNull(value))
						{
							targetItems.SetValue(targetIndex + index, value);
						}
						index++;
					}
				}
				return;
			}
			// Without the DBNull filter this mirrors CopyValuesOut in the other direction: a
			// direct block copy when the range starts past the mapped rows, else per-row copies
			// from translated offsets followed by one block for the rest.
			if (sourceIndex >= layout.GetMappedCount())
			{
				System.Array.Copy(this.Values, sourceIndex, target, targetIndex, count);
				return;
			}
			index = 0;
			int mapped = Math.Min(count, layout.GetMappedCount() - sourceIndex);
			while (index < mapped)
			{
				System.Array.Copy(this.Values, ((IOffsetProvider)layout).GetOffset(sourceIndex + index), target, targetIndex + index, 1);
				index++;
			}
			if (count > mapped)
			{
				count -= mapped;
				System.Array.Copy(this.Values, ((IOffsetProvider)layout).GetOffset(sourceIndex + mapped), target, targetIndex + mapped, count);
			}
		}

		internal override IRowBuffer GetCursorForValue(CursorOptions hitFlags, object value)
		{
			// Columns whose flags match the 8702 mask search and create cursors through a comparer
			// built directly over Values; the others use the base implementation.
			if ((this.flags & 8702) != 0)
			{
				IRowBuffer buffer = base.CreateComparer(this.Values, null);
				buffer.SetSearchValue(value);
				return buffer;
			}
			return base.GetCursorForValue(hitFlags, value);
		}

		internal override IRowBuffer CreateCursor(CursorOptions hitFlags)
		{
			if ((this.flags & 8702) != 0)
			{
				return base.CreateComparer(this.Values, null);
			}
			return base.CreateCursor(hitFlags);
		}

		internal override IRowBuffer CreateSortedView(System.Array keys, System.Type keyType)
		{
			// A sorted view over the raw array is built only when the key type equals the column's
			// element type; otherwise the base handles it.
			if ((this.flags & 8702) != 0 && keyType == this.elementType)
			{
				return this.CreateComparer(this.Values, keys);
			}
			return base.CreateSortedView(keys, keyType);
		}

		public override object GetValue(int index)
		{
			return this.Values.GetValue(index);
		}

		internal override int FindValue(object value, int start, int count, ISpanLayout layout, bool searchBackward)
		{
			// Indexed columns and searches starting inside the mapped rows go to the base search;
			// only unindexed ranges past the mapped rows use Array.IndexOf or LastIndexOf, where
			// the backward search runs from start toward lower indices for count elements.
			if (this.IsIndexed() || start < layout.GetMappedCount())
			{
				return base.FindValue(value, start, count, layout, searchBackward);
			}
			if (searchBackward)
			{
				return System.Array.LastIndexOf(this.Values, value, start, count);
			}
			return System.Array.IndexOf(this.Values, value, start, count);
		}

		/// <summary>
		/// For an unbound column the array returned by ArrayHelper.Insert, with count slots opened
		/// at index, replaces Values before the alias is refreshed; bound columns only have their
		/// length raised by count.
		/// </summary>
		internal override void SetPair(int index, int count)
		{
			if (this.boundIndex == -1)
			{
				this.Values = ArrayHelper.Insert(this.Values, this.length, index, count);
				this.OnValuesChanged();
			}
			base.SetLength(this.length + count);
		}

		internal override void OnRangeChanged(int index, int count)
		{
			if (this.boundIndex == -1)
			{
				ArrayHelper.MoveItem(this.Values, index, count);
			}
			base.OnRangeChanged(index, count);
		}

		internal override void RemoveRange(int totalLength, int start, int count)
		{
			// Bound columns leave their array untouched; only unbound storage is compacted here
			// and in RemoveIndices.
			if (this.boundIndex == -1)
			{
				ArrayHelper.RemoveRange(this.Values, totalLength, start, count);
			}
		}

		internal override void RemoveIndices(int totalLength, int[] indices, int count)
		{
			if (this.boundIndex == -1)
			{
				ArrayHelper.RemoveIndices(this.Values, totalLength, indices, count);
			}
		}

		internal override bool HasCursor(CursorOptions hitFlags)
		{
			return false;
		}

		internal override void SetValue(int index, object value)
		{
			this.Values.SetValue(value, index);
		}

		internal override void SetLength(int newLength)
		{
			// Bound columns skip reallocation and only record the new length.
			if (this.boundIndex == -1)
			{
				// Zero length drops the array: Values is nulled before the old array goes to
				// ArrayHelper.Release, and OnValuesChanged then nulls the alias. Growing from
				// length zero allocates a fresh array, which also covers a null Values.
				if (newLength == 0)
				{
					System.Array oldValues = this.Values;
					this.Values = null;
					ArrayHelper.Release(oldValues);
				}
				else
				{
					this.Values = ((this.length == 0) ? ArrayHelper.CreateArray(this.elementType, newLength) : ArrayHelper.Resize(this.Values, newLength));
				}
				this.OnValuesChanged();
			}
			base.SetLength(newLength);
		}

		/// <summary>
		/// Adopts the given array and sets length directly to count, bypassing SetLength, so no
		/// resize or release happens even when count differs from the array's size.
		/// </summary>
		internal override void LoadArray(int count, System.Array values, System.Type type, ISpanLayout layout)
		{
			this.Values = values;
			this.OnValuesChanged();
			this.length = count;
			if (this.IsIndexed())
			{
				// Masking with -513 clears only the 512 bit before the indexed state is set again
				// through SetIndexed(true).
				this.flags &= -513;
				base.SetIndexed(true);
			}
		}

		/// <summary>
		/// Takes the new buffer's full Length as the column length through the base SetLength, so
		/// the override's reallocation is not triggered.
		/// </summary>
		internal void ReplaceBuffer(System.Array values)
		{
			this.Values = values;
			this.OnValuesChanged();
			base.SetLength(values.Length);
		}
	}

	/// <summary>
	/// Boolean column; every numeric getter reports true as 1 and false as 0, and strings are
	/// bool.TrueString or bool.FalseString whatever the format argument.
	/// </summary>
	internal sealed class BoolStorage : ArrayStorage
	{
		private static object falseValue = false;
		private static object trueValue = true;
		private static decimal decimalOne = new decimal(1);
		private bool[] bools;

		internal BoolStorage(System.Type type, int capacity, System.Array values) : base(type, capacity, values)
		{
			if (values == null)
			{
				if (capacity > 0)
				{
					this.OnValuesChanged();
				}
			}
			else
			{
				this.bools = (this.Values as bool[]);
			}
		}

		internal override bool GetBoolean(int index)
		{
			return this.bools[index];
		}

		internal override byte GetByte(int index)
		{
			if (this.bools[index])
			{
				return 1;
			}
			return 0;
		}

		internal override decimal GetDecimal(int index)
		{
			if (this.bools[index])
			{
				return BoolStorage.decimalOne;
			}
			return ArrayHelper.DecimalZero;
		}

		public override double GetDouble(int index)
		{
			if (this.bools[index])
			{
				return 1.0;
			}
			return 0.0;
		}

		internal override short GetInt16(int index)
		{
			if (this.bools[index])
			{
				return 1;
			}
			return 0;
		}

		internal override int GetInt32(int index)
		{
			if (this.bools[index])
			{
				return 1;
			}
			return 0;
		}

		public override object GetValue(int index)
		{
			// Returns shared boxed true and false objects, so reading a value does not box a new
			// object each call.
			if (this.bools[index])
			{
				return BoolStorage.trueValue;
			}
			return BoolStorage.falseValue;
		}

		internal override float GetSingle(int index)
		{
			if (this.bools[index])
			{
				return 1f;
			}
			return 0f;
		}

		public override string GetString(int index, string format)
		{
			if (this.bools[index])
			{
				return bool.TrueString;
			}
			return bool.FalseString;
		}

		public override void WriteValue(int index, string format, System.IO.TextWriter writer)
		{
			if (this.bools[index])
			{
				writer.Write(bool.TrueString);
				return;
			}
			writer.Write(bool.FalseString);
		}

		internal override void SetBoolean(int index, bool value)
		{
			this.bools[index] = value;
		}

		/// <summary>
		/// The as-cast leaves the alias null when Values is null or not a bool array.
		/// </summary>
		internal override void OnValuesChanged()
		{
			this.bools = (this.Values as bool[]);
		}
	}

	/// <summary>
	/// Byte column whose numeric getters widen the stored byte; string output goes through the
	/// ArrayHelper Int32 formatting without passing format.
	/// </summary>
	internal sealed class ByteStorage : ArrayStorage
	{
		private static System.IConvertible zeroValue = (byte)0;
		private byte[] bytes;

		internal ByteStorage(System.Type type, int capacity, System.Array values) : base(type, capacity, values)
		{
			if (values == null)
			{
				if (capacity > 0)
				{
					this.OnValuesChanged();
				}
			}
			else
			{
				this.bytes = (this.Values as byte[]);
			}
		}

		internal override byte GetByte(int index)
		{
			return this.bytes[index];
		}

		internal override decimal GetDecimal(int index)
		{
			return this.bytes[index];
		}

		public override double GetDouble(int index)
		{
			return this.bytes[index];
		}

		internal override short GetInt16(int index)
		{
			return this.bytes[index];
		}

		internal override int GetInt32(int index)
		{
			return this.bytes[index];
		}

		public override object GetValue(int index)
		{
			// Zero returns one shared boxed byte; other values are boxed on each call.
			if (this.bytes[index] == 0)
			{
				return ByteStorage.zeroValue;
			}
			return this.bytes[index];
		}

		internal override float GetSingle(int index)
		{
			return this.bytes[index];
		}

		public override string GetString(int index, string format)
		{
			return ArrayHelper.FormatInt32(this.bytes[index]);
		}

		public override void WriteValue(int index, string format, System.IO.TextWriter writer)
		{
			ArrayHelper.WriteInt32(writer, this.bytes[index]);
		}

		internal override void SetByte(int index, byte value)
		{
			this.bytes[index] = value;
		}

		internal override void OnValuesChanged()
		{
			this.bytes = (this.Values as byte[]);
		}
	}

	/// <summary>
	/// DateTime column; GetTicks exposes the stored tick count, and string output uses
	/// DateTimeFormatter without passing format.
	/// </summary>
	internal sealed class DateTimeStorage : ArrayStorage
	{
		private System.DateTime[] dates;

		internal DateTimeStorage(System.Type type, int capacity, System.Array values) : base(type, capacity, values)
		{
			if (values == null)
			{
				if (capacity > 0)
				{
					this.OnValuesChanged();
				}
			}
			else
			{
				this.dates = (this.Values as System.DateTime[]);
			}
		}

		internal override System.DateTime GetDateTime(int index)
		{
			return this.dates[index];
		}

		internal override long GetTicks(int index)
		{
			return this.dates[index].Ticks;
		}

		public override object GetValue(int index)
		{
			return this.dates[index];
		}

		public override string GetString(int index, string format)
		{
			return DateTimeFormatter.Format(this.dates[index]);
		}

		public override void WriteValue(int index, string format, System.IO.TextWriter writer)
		{
			DateTimeFormatter.Write(writer, this.dates[index]);
		}

		internal override void SetDateTime(int index, System.DateTime value)
		{
			this.dates[index] = value;
		}

		/// <summary>
		/// Runs after each replacement of Values so GetDateTime and SetDateTime address the current
		/// array.
		/// </summary>
		internal override void OnValuesChanged()
		{
			this.dates = (this.Values as System.DateTime[]);
		}
	}
}
