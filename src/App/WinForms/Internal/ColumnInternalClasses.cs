/*
 * Column storage for a grid: typed array columns for decimal, double, short, int, float and
 * string, a null-aware wrapper over such a column, and columns that read and write through a bound
 * IList. Each typed ArrayStorage subclass keeps its own typed reference to the base Values array
 * and re-reads it in OnValuesChanged, so that reference goes stale if it is not refreshed after
 * Values is replaced. UnboundColumnData pairs one ArrayStorage with a BitSet whose set bits mark
 * DBNull rows, and it applies every insert, move, removal and resize to both in step so a row
 * index means the same row in each. BoundColumnBase and BoundListColumn hold no values of their
 * own and go to the list for each read and write.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Decimal column. Every value that compares equal to DecimalZero comes back from GetValue as
	/// the one shared BoxedZero and is written as a single '0', so zero reads do not box a new
	/// object each time.
	/// </summary>
	internal sealed class DecimalColumn : ArrayStorage {
		private decimal[]		values;

		/// <summary>
		/// With no data and a positive count, the typed field is taken from Values. With count 0 it
		/// stays null until OnValuesChanged runs, and any read or write before that throws
		/// NullReferenceException.
		/// </summary>
		internal DecimalColumn(Type type, int count, Array data) : base(type, count, data) {
			if (data == null) {
				if (count > 0)
					OnValuesChanged();
				return;
			}
			// The cast uses `as`, so if the base Values is not a decimal[] the field is null and
			// the first access throws rather than this constructor.
			values = Values as decimal[];
		}

		internal override decimal GetDecimal(int index) {
			return values[index];
		}

		public override double GetDouble(int index) {
			return (double)values[index];
		}

		public override object GetValue(int index) {
			// Comparison is by value, so any decimal equal to DecimalZero takes this branch and
			// returns the shared box, not a new one.
			if (values[index] == ArgumentGuard.DecimalZero) return BoxedZero;
			return values[index];
		}

		internal override float GetSingle(int index) {
			return (float)values[index];
		}

		public override string GetString(int index, string nullText) {
			// nullText is not used here because a decimal[] slot cannot be null. Zero takes the
			// int formatter's text for 0, and other values use InvariantFormat with no format
			// string.
			if (values[index] == ArgumentGuard.DecimalZero) return ArgumentGuard.FormatInt32(0);
			return values[index].ToString(null, ArgumentGuard.InvariantFormat);
		}

		/// <summary>
		/// The format argument is ignored. Zero is written as one char, and everything else goes
		/// through the same invariant ToString as GetString.
		/// </summary>
		public override void WriteValue(int index, string format, TextWriter writer) {
			if (values[index] == ArgumentGuard.DecimalZero) {
				writer.Write('0');
				return;
			}
			writer.Write(values[index].ToString(null, ArgumentGuard.InvariantFormat));
		}

		internal override void SetDecimal(int index, decimal value) {
			values[index] = value;
		}

		internal override void OnValuesChanged() {
			values = Values as decimal[];
		}

		/// <summary>
		/// Boxed once when the type is initialised and handed out for every zero read.
		/// </summary>
		private static readonly IConvertible BoxedZero = ArgumentGuard.DecimalZero;
	}

	/// <summary>
	/// Double column with the same zero handling as DecimalColumn. Since -0.0 == 0 is true, a
	/// negative zero comes back as the positive BoxedZero and is written as '0'. NaN is not equal
	/// to 0, so it is formatted normally.
	/// </summary>
	internal sealed class DoubleColumn : ArrayStorage {
		private double[]		values;

		internal DoubleColumn(Type type, int count, Array data) : base(type, count, data) {
			if (data == null) {
				if (count > 0)
					OnValuesChanged();
				return;
			}
			values = Values as double[];
		}

		internal override decimal GetDecimal(int index) {
			// An explicit double-to-decimal cast throws OverflowException for NaN, infinities, or
			// magnitudes beyond decimal's range, e.g. 1e30.
			return (decimal)values[index];
		}

		public override double GetDouble(int index) {
			return values[index];
		}

		public override object GetValue(int index) {
			if (values[index] == 0) return BoxedZero;
			return values[index];
		}

		internal override float GetSingle(int index) {
			return (float)values[index];
		}

		public override string GetString(int index, string nullText) {
			if (values[index] == 0) return ArgumentGuard.FormatInt32(0);
			return values[index].ToString(null, ArgumentGuard.InvariantFormat);
		}

		public override void WriteValue(int index, string format, TextWriter writer) {
			if (values[index] == 0) {
				writer.Write('0');
				return;
			}
			writer.Write(values[index].ToString(null, ArgumentGuard.InvariantFormat));
		}

		internal override void SetDouble(int index, double value) {
			values[index] = value;
		}

		internal override void OnValuesChanged() {
			values = Values as double[];
		}

		private static readonly IConvertible BoxedZero = 0d;
	}

	/// <summary>
	/// Short column. Every getter widens the short without loss, and only GetValue special-cases
	/// zero, to reuse BoxedZero.
	/// </summary>
	internal sealed class ShortColumn : ArrayStorage {
		private short[]		values;

		internal ShortColumn(Type type, int count, Array data) : base(type, count, data) {
			if (data == null) {
				if (count > 0)
					OnValuesChanged();
				return;
			}
			values = Values as short[];
		}

		internal override decimal GetDecimal(int index) {
			return values[index];
		}

		public override double GetDouble(int index) {
			return values[index];
		}

		internal override short GetInt16(int index) {
			return values[index];
		}

		internal override int GetInt32(int index) {
			return values[index];
		}

		public override object GetValue(int index) {
			if (values[index] == 0) return BoxedZero;
			return values[index];
		}

		internal override float GetSingle(int index) {
			// The result is widened to float on return, which is exact for every short value.
			return (short)values[index];
		}

		public override string GetString(int index, string nullText) {
			// The short widens to int for the int formatter, so zero needs no separate branch
			// here.
			return ArgumentGuard.FormatInt32(values[index]);
		}

		public override void WriteValue(int index, string format, TextWriter writer) {
			ArgumentGuard.WriteInt32(writer, values[index]);
		}

		internal override void SetInt16(int index, short value) {
			values[index] = value;
		}

		internal override void OnValuesChanged() {
			values = Values as short[];
		}

		private static readonly IConvertible BoxedZero = (short)0;
	}

	/// <summary>
	/// Int column. Unlike the other numeric columns it has no shared zero, so GetValue boxes on
	/// every read.
	/// </summary>
	internal sealed class IntColumn : ArrayStorage {
		private int[]		values;

		internal IntColumn(Type type, int count, Array data) : base(type, count, data) {
			if (data == null) {
				if (count > 0)
					OnValuesChanged();
				return;
			}
			values = Values as int[];
		}

		internal override decimal GetDecimal(int index) {
			return values[index];
		}

		public override double GetDouble(int index) {
			return values[index];
		}

		internal override int GetInt32(int index) {
			return values[index];
		}

		public override object GetValue(int index) {
			return values[index];
		}

		/// <summary>
		/// The implicit int-to-float conversion rounds above 2^24, e.g. 16777217 is returned as
		/// 16777216f.
		/// </summary>
		internal override float GetSingle(int index) {
			return values[index];
		}

		public override string GetString(int index, string nullText) {
			return ArgumentGuard.FormatInt32(values[index]);
		}

		public override void WriteValue(int index, string format, TextWriter writer) {
			ArgumentGuard.WriteInt32(writer, values[index]);
		}

		internal override void SetInt32(int index, int value) {
			values[index] = value;
		}

		internal override void OnValuesChanged() {
			values = Values as int[];
		}

	}

	/// <summary>
	/// Array storage with no typed cache. The constructor sets flag bit 1 when a DBNull can be
	/// assigned to the element type, for example object; BoundListColumn applies the same test.
	/// </summary>
	internal sealed class ColumnViewCache : ArrayStorage {
		internal ColumnViewCache(Type type, int count, Array data) : base(type, count, data) {
			if (type.IsAssignableFrom(typeof(DBNull))) flags |= 1;
		}

		/// <summary>
		/// Left empty because no typed reference exists to refresh.
		/// </summary>
		internal override void OnValuesChanged()  {
		}
	}

	/// <summary>
	/// Float column with the same zero handling as DoubleColumn, so -0f also maps to the positive
	/// BoxedZero.
	/// </summary>
	internal sealed class FloatColumn : ArrayStorage {
		private float[]		values;

		internal FloatColumn(Type type, int count, Array data) : base(type, count, data) {
			if (data == null) {
				if (count > 0)
					OnValuesChanged();
				return;
			}
			values = Values as float[];
		}

		internal override decimal GetDecimal(int index) {
			// An explicit float-to-decimal cast throws OverflowException for NaN, infinities, or
			// values outside decimal's range.
			return (decimal)values[index];
		}

		public override double GetDouble(int index) {
			return values[index];
		}

		public override object GetValue(int index) {
			if (values[index] == 0) return BoxedZero;
			return values[index];
		}

		internal override float GetSingle(int index) {
			return values[index];
		}

		public override string GetString(int index, string nullText) {
			if (values[index] == 0) return ArgumentGuard.FormatInt32(0);
			return values[index].ToString(null, ArgumentGuard.InvariantFormat);
		}

		public override void WriteValue(int index, string format, TextWriter writer) {
			if (values[index] == 0) {
				writer.Write('0');
				return;
			}
			writer.Write(values[index].ToString(null, ArgumentGuard.InvariantFormat));
		}

		internal override void SetSingle(int index, float value) {
			values[index] = value;
		}

		internal override void OnValuesChanged() {
			values = Values as float[];
		}

		private static readonly IConvertible BoxedZero = 0F;
	}

	/// <summary>
	/// String column. It has no zero or null special cases: stored references, including null, are
	/// returned as they are.
	/// </summary>
	internal sealed class StringColumn : ArrayStorage {
		private string[]		values;

		internal StringColumn(Type type, int count, Array data) : base(type, count, data) {
			if (data == null) {
				if (count > 0)
					OnValuesChanged();
				return;
			}
			values = Values as string[];
		}

		internal override IRowBuffer GetCursorForValue(CursorOptions options, object value) {
			// Without ForceColumnCursor, a null value gets a CellComparerBase and EqualityOnly an
			// equality comparer. Other cases get a comparer over the array, seeded with the value.
			if ((options & CursorOptions.ForceColumnCursor) == 0) {
				if (value == null) {
					return new CellComparerBase(this);
				}
				else if ((options & CursorOptions.EqualityOnly) != 0) {
					return new ValueEqualityComparer(this, value);
				}
			}
			// With ForceColumnCursor set, even a null value reaches this path and becomes the
			// comparer's search value.
			IRowBuffer buffer = base.CreateComparer(values, null);
			buffer.SetSearchValue(value);
			return buffer;
		}
	
		/// <summary>
		/// Options are ignored: the cursor is always a comparer over the current values array.
		/// </summary>
		internal override IRowBuffer CreateCursor(CursorOptions options) {
			return base.CreateComparer(values, null);
		}
	
		internal override IRowBuffer CreateSortedView(Array array, Type type) {
			// Only an exact match of the requested type to elementType gets the direct comparer
			// over Values paired with the caller's array. Any other type goes to the base
			// implementation.
			if (type == elementType) return CreateComparer(Values, array);
			return base.CreateSortedView(array, type);
		}

		public override object GetValue(int index) {
			return values[index];
		}

		public override string GetString(int index, string nullText) {
			// nullText is ignored, so a null slot returns null, not the caller's placeholder.
			return values[index];
		}

		public override void WriteValue(int index, string format, TextWriter writer) {
			// TextWriter.Write with a null string writes nothing.
			writer.Write(values[index]);
		}

		internal override void SetString(int index, string value) {
			values[index] = value;
		}

		internal override void OnValuesChanged() {
			values = Values as string[];
		}
	}

	/// <summary>
	/// Nullable wrapper over an ArrayStorage. A set bit in nullMask means the row is DBNull
	/// whatever its storage slot holds. Structural operations go to storage first and then the
	/// mask, with the same arguments, which keeps the two aligned row for row.
	/// </summary>
	internal sealed class UnboundColumnData : ColumnBase {
		private readonly		ArrayStorage	valueStorage;
		private readonly		BitSet	nullMask;

		internal UnboundColumnData(Type type, int count, ArrayStorage storage) : base(type, count) {
			valueStorage = storage;
			// Mask bits start clear. This constructor leaves the storage length as passed in,
			// unlike the copying constructor.
			nullMask = new BitSet(count);
			flags |= 1;
		}

		/// <summary>
		/// Storage is sized to count before any row is copied. Values come over only when the
		/// source has rows. DBNull rows set their bit and leave the slot untouched, and otherwise
		/// the mask starts all clear.
		/// </summary>
		internal UnboundColumnData(Type type, int count, ArrayStorage storage, ColumnBase source) : base(type, count) {
			valueStorage = storage;
			BitSet mask = new BitSet(count);
			nullMask = mask;
			flags |= 1;
			if (count > 0) {
				((ColumnBase)storage).SetLength(count);
				// The loop reads rows 0 to count-1 from source, so whenever source has any rows it
				// must expose at least count of them.
				if (source.GetRowCount() > 0) {
					for (int row = 0; row < count; ++row) {
						object value = source.GetValue(row);
						if (Convert.IsDBNull(value)) {
							mask.SetBit(row, true);
						} else {
							storage.SetValue(row, value);
						}
					}
				}
			}
		}

		internal override void AssignRows(int start, int count, ISpanLayout layout) {
			valueStorage.AssignRows(start, count, layout);
			// The end index is inclusive: start 4 and count 3 clear bits 4 to 6. The checked
			// addition throws OverflowException instead of wrapping near int.MaxValue.
			nullMask.SetRange(start, checked(start + count - 1), layout, false);
		}

		internal override void CopyValuesOut(Array array, Type type, int arrayIndex, int start, int count, ISpanLayout layout) {
			// The direct storage copy applies only when the target element type equals this
			// column's and cannot hold DBNull, for example int into int[]. Other targets, such as
			// object[], go to the base implementation.
			if ((type == elementType) && (!type.IsAssignableFrom(typeof(DBNull)))) {
				valueStorage.CopyValuesOut(array, type, arrayIndex, start, count, layout);
				nullMask.SetRange(start, checked(start + count - 1), layout, false);
			}
			else {
				base.CopyValuesOut(array, type, arrayIndex, start, count, layout);
			}
		}
		
		internal override void CopyValuesIn(int start, Array array, Type type, int arrayIndex, int count, ISpanLayout layout, bool overwrite) {
			// Values are copied straight into storage only while the mask reports a count of zero.
			// Otherwise the base implementation receives the copy.
			if ((type == elementType) && (nullMask.Count() == 0)) {
				valueStorage.CopyValuesIn(start, array, type, arrayIndex, count, layout, overwrite);
			}
			else {
				base.CopyValuesIn(start, array, type, arrayIndex, count, layout, overwrite);
			}
		}

		internal override DataMode GetDataMode() {
			return ((ColumnBase)valueStorage).GetDataMode();
		}

		internal override byte GetByte(int index) {
			// Typed getters throw on a null row. GetValue gives DBNull.Value, GetString gives
			// nullText and WriteValue writes the format text instead.
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetByte(index);
		}
	
		internal override DateTime GetDateTime(int index) {
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetDateTime(index);
		}
	
		internal override long GetTicks(int index) {
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetTicks(index);
		}
	
		internal override decimal GetDecimal(int index) {
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetDecimal(index);
		}
	
		public override double GetDouble(int index) {
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetDouble(index);
		}
	
		internal override short GetInt16(int index) {
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetInt16(index);
		}
	
		internal override int GetInt32(int index) {
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetInt32(index);
		}

		public override object GetValue(int index) {
			// A null row returns DBNull.Value without reading storage, so the content of a null
			// slot does not matter.
			if (nullMask.IsSet(index)) return DBNull.Value;
			return ((ColumnBase)valueStorage).GetValue(index);
		}
	
		internal override IRowBuffer GetCursorForValue(CursorOptions options, object value) {
			IRowBuffer cursor = valueStorage.GetCursorForValue(options, value);
			// The storage cursor is wrapped in NullMaskCursor only when the mask reports set bits.
			// A column with no nulls gets the storage cursor unchanged.
			if (nullMask.Count() > 0) cursor = new NullMaskCursor(cursor, nullMask, value);
			return cursor;
		}
	
		internal override IRowBuffer CreateCursor(CursorOptions options) {
			IRowBuffer cursor = ((ColumnBase)valueStorage).CreateCursor(options);
			if (nullMask.Count() > 0) cursor = new NullMaskCursor(cursor, nullMask);
			return cursor;
		}
	
		internal override IRowBuffer CreateSortedView(Array array, Type type) {
			// Sorted views come straight from storage only when no row is null.
			if (nullMask.Count() == 0) return valueStorage.CreateSortedView(array, type);
			return base.CreateSortedView(array, type);
		}
	
		internal override float GetSingle(int index) {
			if (nullMask.IsSet(index)) throw new InvalidCastException();
			return ((ColumnBase)valueStorage).GetSingle(index);
		}

		public override string GetString(int index, string nullText) {
			if (nullMask.IsSet(index)) return nullText;
			return ((ColumnBase)valueStorage).GetString(index, nullText);
		}

		internal override int FindValue(object value, int start, int count, ISpanLayout layout, bool fromEnd) {
			// Indexed columns and starts inside the layout's mapped count go to base. Otherwise
			// DBNull is found by scanning mask bits over start to start+count-1: start 10, count 5
			// with fromEnd looks for the last set bit in 10 to 14. Any other value is searched in
			// storage.
			if (this.IsIndexed() || (start < layout.GetMappedCount())) {
				return base.FindValue(value, start, count, layout, fromEnd);
			} else if (Convert.IsDBNull(value)) {
				if (fromEnd) {
					return nullMask.FindLastInRange(start, checked(start + count - 1), layout);
				} else {
					return nullMask.FindFirstInRange(start, checked(start + count - 1), layout);
				}
			} else {
				return valueStorage.FindValue(value, start, count, layout, fromEnd);
			}
		}
	
		internal override void SetPair(int index, int count) {
			// Storage grows first, and then the mask opens a gap of count bits at index so that
			// bits of later rows shift with their values.
			valueStorage.SetPair(index, count);
			nullMask.InsertGap(index, count);
		}
	
		internal override bool IsDBNull(int index) {
			return nullMask.IsSet(index);
		}
	
		internal override void OnRangeChanged(int from, int to) {
			valueStorage.OnRangeChanged(from, to);
			// Moves the row's null bit to match the storage move, so a DBNull row stays DBNull at
			// its new position.
			nullMask.MoveBit(from, to);
		}
	
		internal override void RemoveRange(int totalLength, int start, int count) {
			valueStorage.RemoveRange(totalLength, start, count);
			nullMask.RemoveRange(totalLength, start, count);
		}
	
		internal override void RemoveIndices(int totalLength, int[] indices, int count) {
			valueStorage.RemoveIndices(totalLength, indices, count);
			nullMask.RemoveIndices(totalLength, indices, count);
		}

		/// <summary>
		/// Always false, whatever the options.
		/// </summary>
		internal override bool HasCursor(CursorOptions options) {
			return false;
		}
	
		/// <summary>
		/// The typed setters below write storage only and leave the null bit as it is. Only
		/// SetValue changes a bit, so a row set to DBNull and then given SetDouble still reads as
		/// DBNull.
		/// </summary>
		internal override void SetBoolean(int index, bool value) {
			((ColumnBase)valueStorage).SetBoolean(index, value);
		}
	
		internal override void SetByte(int index, byte value) {
			((ColumnBase)valueStorage).SetByte(index, value);
		}
	
		internal override void SetDateTime(int index, DateTime value) {
			((ColumnBase)valueStorage).SetDateTime(index, value);
		}

		internal override void SetDecimal(int index, decimal value) {
			((ColumnBase)valueStorage).SetDecimal(index, value);
		}

		internal override void SetDouble(int index, double value) {
			((ColumnBase)valueStorage).SetDouble(index, value);
		}
	
		internal override void SetSingle(int index, float value) {
			((ColumnBase)valueStorage).SetSingle(index, value);
		}
	
		internal override void SetInt32(int index, int value) {
			valueStorage.SetInt32(index, value);
		}
	
		internal override void SetInt16(int index, short value) {
			((ColumnBase)valueStorage).SetInt16(index, value);
		}
	
		internal override void SetString(int index, string value) {
			((ColumnBase)valueStorage).SetString(index, value);
		}
	
		internal override void SetValue(int index, object value) {
			// A DBNull write clears the storage slot before setting the bit. A non-null write
			// stores the value and then clears the bit.
			if (Convert.IsDBNull(value)) {
				valueStorage.ClearSlot(index);
				nullMask.SetBit(index, true);
			} else {
				valueStorage.SetValue(index, value);
				nullMask.SetBit(index, false);
			}
		}

		internal override void SetLength(int length) {
			((ColumnBase)valueStorage).SetLength(length);
			nullMask.Truncate(length);
			// Storage and mask are resized before the base length, so the recorded length does not
			// change until both hold that many rows.
			base.SetLength(length);
		}

		internal override void LoadArray(int start, Array array, Type type, ISpanLayout layout) {
		}

		public override void WriteValue(int index, string format, TextWriter writer) {
			if (nullMask.IsSet(index)) {
				// For a null row the format argument itself is written as the placeholder text.
				writer.Write(format);
				return;
			}
			valueStorage.WriteValue(index, format, writer);
		}
	}

	/// <summary>
	/// Base for columns whose data lives outside the column. It keeps the source index and name,
	/// always reports Bound, grows only its length on SetPair, and leaves removals to the source by
	/// doing nothing.
	/// </summary>
	internal abstract class BoundColumnBase : ColumnBase {
		protected int	sourceIndex;
		private string	sourceName;

		internal BoundColumnBase(Type type, int count, int sourceIndex, string sourceName) : base(type, count) {
			this.sourceIndex = sourceIndex;
			this.sourceName = sourceName;
		}

		internal override int GetBoundIndex() {
			return sourceIndex;
		}

		internal override string GetBoundName() {
			return sourceName;
		}

		internal override DataMode GetDataMode() {
			return DataMode.Bound;
		}

		internal override void SetPair(int index, int count) {
			// Only the length grows by count; no values are stored here.
			base.SetLength(length + count);
		}

		internal override void RemoveRange(int totalLength, int start, int count) {
		}

		internal override void RemoveIndices(int totalLength, int[] indices, int count) {
		}
	}

	/// <summary>
	/// Column that reads and writes an IList directly by row index. Flag bit 1 is set when DBNull
	/// can be assigned to the type, and bit 1024 when the list is read-only.
	/// </summary>
	internal sealed class BoundListColumn : BoundColumnBase {
		private IList	list;

		internal BoundListColumn(Type type, int count, IList list) : base(type, count, 0, null) {
			if (type.IsAssignableFrom(typeof(DBNull))) {
				flags |= 1;
			}
			if (list.IsReadOnly) {
				flags |= 1024;
			}
			this.list = list;
		}

		internal override void AssignRows(int start, int count, ISpanLayout layout) {
			// When count equals the column length, the whole list is cleared, ignoring start, and
			// the list's own count drops to zero. Otherwise each row in the span is set to null:
			// start 2 and count 3 null rows 2, 3 and 4.
			if (count == length) {
				list.Clear();
			}
			else {
				int index = start;
				int end = start + count;
				if (start >= layout.GetMappedCount()) {
					while (index < end) {
						list[index] = null;
						++index;
					}
				}
				else {
					while (index < end) {
						// Inside the mapped region each row goes through
						// IOffsetProvider.GetOffset, so the layout must implement that interface,
						// or the cast throws InvalidCastException.
						list[((IOffsetProvider)layout).GetOffset(index)] = null;
						++index;
					}
				}
			}
		}

		public override object GetValue(int index) {
			// Reads use the index as given, with no layout mapping, unlike AssignRows.
			return list[index];
		}

		internal override void SetValue(int index, object value) {
			list[index] = value;
		}
	}
}
