/*
 * Holds one column of rows and provides comparison cursors, sorting, value search, aggregates and
 * text conversion over it. The constructor packs the element type into the bit field flags. Later
 * methods read those bits to choose a typed array comparer, a string cursor or an object cursor,
 * and to decide between a direct cast and an IConvertible conversion. Cursors from CreateCursor
 * feed RowSearch to build a sorted offset map, which sortedIndex keeps while the column is
 * indexed. FindValue, Aggregate and the distinct-value lists share that map. SetLength or
 * OnRangeChanged must follow edits so that an indexed column rebuilds its map.
 */
namespace App.WinForms.Internal;

using System;
using System.IO;
using System.Globalization;
using Almelix.WinForms.Data;

internal abstract partial class ColumnBase : IAggregateSource, IRowSource, ColumnFilterView
{
   /// <summary>
   /// The type the column was built for. CreateCursor allocates its arrays with this type, and
   /// CreateSortedView compares a caller's array type against it.
   /// </summary>
   internal readonly Type elementType;

   /// <summary>
   /// Bits read throughout the class. 1 marks nullable. 2, 4, 8, 16, 32, 64, 128, 256 and 8192 are
   /// typed storage for Boolean, Byte, DateTime, Decimal, Double, Int16, Int32, Int64 and Single,
   /// as GetTypeCode maps them. 512 marks indexed, 1024 dirty and 2048 unsortable. 4096 marks
   /// object, 16384 string, 32768 value type, and 65536 selects comparable comparers.
   /// </summary>
   protected int flags;

   /// <summary>
   /// Sorted offset map over every row. It is held only while the indexed bit is set and the column
   /// has at least two rows, and SetIndexed releases it when it is replaced or dropped.
   /// </summary>
   private IOffsetProvider sortedIndex;

   /// <summary>
   /// Row count. Every cursor array, sorted map and distinct list spans rows 0 to length - 1.
   /// </summary>
   protected int length;

   /// <summary>
   /// Culture used with compareOptions by the culture-aware string comparers. It is ignored when
   /// compareOptions is Ordinal.
   /// </summary>
   internal CultureInfo culture;

   /// <summary>
   /// CompareOptions.Ordinal selects ordinal string comparers, and any other value selects culture
   /// comparers with these options. Reset sets it back to None.
   /// </summary>
   internal CompareOptions compareOptions;

   internal abstract void AssignRows(int start, int count, ISpanLayout layout);

   internal abstract void SetPair(int row, int value);

   internal abstract void RemoveRange(int totalLength, int start, int count);

   internal abstract void RemoveIndices(int totalLength, int[] indices, int count);

   internal abstract void SetValue(int row, object value);

   /// <summary>
   /// Returns the value of the row, DBNull for a null cell of a nullable column.
   /// </summary>
   public abstract object GetValue(int row);

   internal abstract DataMode GetDataMode();

   /// <summary>
   /// Index and name of the source field a bound column reads; -1 and null for other columns.
   /// </summary>
   internal virtual int GetBoundIndex()
   {
      return -1;
   }

   internal virtual string GetBoundName()
   {
      return null;
   }

   /// <summary>
   /// True when text cursors over the column should read through a cached text source. Columns
   /// that hold their values in memory answer false.
   /// </summary>
   internal virtual bool HasCursor(CursorOptions options)
   {
      return true;
   }

   object IRowSource.GetRowValue(int row)
   {
      return this.GetValue(row);
   }

   /// <summary>
   /// Aggregate statistics read numbers through GetDouble, so every column type reaches them as a
   /// double.
   /// </summary>
   double IAggregateSource.GetValue(int row)
   {
      return this.GetDouble(row);
   }

   /// <summary>
   /// Filter views read text through GetString and WriteValue, where a DBNull cell becomes nullText
   /// and a null cell gives null or writes nothing.
   /// </summary>
   string ColumnFilterView.GetValue(int row, string nullText)
   {
      return this.GetString(row, nullText);
   }

   void ColumnFilterView.GetValue(int row, string nullText, TextWriter writer)
   {
      this.WriteValue(row, nullText, writer);
   }

   internal ColumnBase(Type type, int length)
   {
      // String columns get only 16384. Int32 is tested before the switch and gets 98432, which is
      // 65536 comparable + 32768 value type + 128 Int32 storage.
      if (type == ArgumentGuard.StringType)
      {
         this.flags = 16384;
      }
      else if (type == ArgumentGuard.Int32Type)
      {
         this.flags = 98432;
      }
      else
      {
         if (type.IsValueType)
         {
            this.flags = 32768;
            // Each named case ORs in 65536 (comparable) together with one typed-storage bit. For
            // example, Boolean gives 65538 = 65536 + 2, and Single gives 73728 = 65536 + 8192.
            switch (Type.GetTypeCode(type))
            {
               case TypeCode.Boolean:
               {
                  this.flags |= 65538;
                  break;
               }
               case TypeCode.Byte:
               {
                  this.flags |= 65540;
                  break;
               }
               case TypeCode.DateTime:
               {
                  this.flags |= 65544;
                  break;
               }
               case TypeCode.Decimal:
               {
                  this.flags |= 65552;
                  break;
               }
               case TypeCode.Double:
               {
                  this.flags |= 65568;
                  break;
               }
               case TypeCode.Int16:
               {
                  this.flags |= 65600;
                  break;
               }
               case TypeCode.Int64:
               {
                  this.flags |= 65792;
                  break;
               }
               case TypeCode.Single:
               {
                  this.flags |= 73728;
                  break;
               }
               // These integer types get the comparable bit but no typed-storage bit. CreateCursor
               // therefore never builds a typed array for them and uses ComparableCellComparer
               // over a row source instead.
               case TypeCode.SByte:
               case TypeCode.UInt16:
               case TypeCode.UInt32:
               case TypeCode.UInt64:
               {
                  this.flags |= 65536;
                  break;
               }
               default:
               {
                  // Any other value type, such as Char or TimeSpan, is marked comparable only when
                  // it implements IComparable. Otherwise it keeps just the value-type bit and
                  // compares through ObjectCellComparer.
                  if (typeof(IComparable).IsAssignableFrom(type))
                  {
                     this.flags |= 65536;
                  }
                  break;
               }
            }
         }
         else if (type == typeof(object))
         {
            // Object columns get only 4096. Any other reference type leaves flags at 0, so it has
            // no typed, string or comparable bit and falls to the object comparers.
            this.flags = 4096;
         }
      }
      this.elementType = type;
      this.length = length;
   }

   protected ArrayComparer CreateComparer(Array values, Array other)
   {
      // 25086 is the typed-storage bits plus the string bit (8702 + 16384), and 8702 is the typed
      // bits alone. A typed column matches exactly one case, with Single (8192) reaching default.
      // A string column fails the 8702 test and gets a string comparer chosen by compareOptions.
      int typeFlags = this.flags & 25086;
      if (((typeFlags & 8702) != 0))
      {
         switch (typeFlags)
         {
            case 2:
            {
               return new BooleanComparer(values as bool[], other as bool[]);
            }
            case 4:
            {
               return new ByteComparer(values as byte[], other as byte[]);
            }
            case 8:
            {
               return new DateTimeComparer(values as DateTime[], other as DateTime[]);
            }
            case 16:
            {
               return new DecimalComparer(values as decimal[], other as decimal[]);
            }
            case 32:
            {
               return new DoubleComparer(values as double[], other as double[]);
            }
            case 64:
            {
               return new Int16Comparer(values as short[], other as short[]);
            }
            case 128:
            {
               return new Int32Comparer(values as int[], other as int[]);
            }
            case 256:
            {
               return new Int64Comparer(values as long[], other as long[]);
            }
            default:
            {
               return new SingleComparer(values as float[], other as float[]);
            }
         }
      }
      else
      {
         string[] strings = values as string[];
         string[] otherStrings = other as string[];
         if (this.compareOptions == CompareOptions.Ordinal)
         {
            return new OrdinalStringComparer(strings, otherStrings);
         }
         else
         {
            return new CultureStringComparer(strings, otherStrings, this.compareOptions, this.culture);
         }
      }
   }

   /// <summary>
   /// Returns a cursor positioned on one search value. ForceColumnCursor skips the null, blank
   /// and equality shortcuts and always compares by the column's own cursor.
   /// </summary>
   internal virtual IRowBuffer GetCursorForValue(CursorOptions options, object value)
   {
      if ((options & CursorOptions.ForceColumnCursor) == 0)
      {
         // A null search value gets CellComparerBase and a DBNull value gets BlankCellComparer, so
         // neither one builds a column cursor.
         if (value == null)
         {
            return new CellComparerBase(this);
         }
         if (Convert.IsDBNull(value))
         {
            return new BlankCellComparer(this);
         }
         if ((options & CursorOptions.EqualityOnly) != 0)
         {
            return new ValueEqualityComparer(this, value);
         }
      }
      // DateTimeAsTicks is removed so a DateTime search value is compared as a DateTime.
      IRowBuffer cursor = this.CreateCursor(options & ~CursorOptions.DateTimeAsTicks);
      cursor.SetSearchValue(value);
      return cursor;
   }

   internal virtual IRowBuffer CreateCursor(CursorOptions options)
   {
      // Typed and string columns copy their values into an array only when mapped, which in this
      // class needs PreloadValues and a sortable column. Unmapped columns go on to the string or
      // object cursors below.
      if (((this.flags & 25086) != 0 && this.IsMapped(options)))
      {
         ArrayComparer comparer;
         Array values;
         // Non-nullable columns fill the array in one CopyValuesIn pass with the identity layout,
         // because no cell needs masking.
         if ((this.flags & 1) == 0)
         {
            // With DateTimeAsTicks set, DateTime columns compare by ticks in a long array
            // instead of DateTime values.
            if (((this.flags & 8) == 0 || (options & CursorOptions.DateTimeAsTicks) == 0))
            {
               values = ArgumentGuard.CreateArray(this.elementType, this.length, false);
               this.CopyValuesIn(0, values, this.elementType, 0, this.length, Defaults.IdentityLayout, false);
               comparer = this.CreateComparer(values, (Array) null);
            }
            else
            {
               values = ArgumentGuard.CreateArray(typeof(long), this.length, false);
               long[] ticks = values as long[];
               for (int row = 0; row < this.length; row = checked(row + 1))
               {
                  // GetTicks turns each DateTime into its Ticks, so the long comparer orders rows
                  // the same way the dates do.
                  ticks[row] = this.GetTicks(row);
               }
               comparer = new Int64Comparer(ticks);
            }
            comparer.SetArray(values);
            return comparer;
         }
         // In a nullable column, DBNull cells keep the array default and are recorded in a BitSet
         // created at the first null. For example, with 5 rows and row 3 DBNull, a BitSet(5) gets
         // bit 3 set. When no null is met, the bare comparer is returned without NullMaskCursor.
         BitSet nulls = null;
         if (((this.flags & 8) == 0 || (options & CursorOptions.DateTimeAsTicks) == 0))
         {
            values = ArgumentGuard.CreateArray(this.elementType, this.length, false);
            IIndexedCollection items = ArgumentGuard.Wrap(values, this.elementType);
            for (int row = 0; row < this.length; row = checked(row + 1))
            {
               object value = this.GetValue(row);
               if (Convert.IsDBNull(value))
               {
                  if (nulls == null)
                  {
                     nulls = new BitSet(this.length);
                  }
                  nulls.SetBit(row, true);
               }
               else
               {
                  items.SetValue(row, value);
               }
            }
            comparer = this.CreateComparer(values, (Array) null);
         }
         else
         {
            values = ArgumentGuard.CreateArray(typeof(long), this.length, false);
            long[] ticks = values as long[];
            for (int row = 0; row < this.length; row = checked(row + 1))
            {
               object value = this.GetValue(row);
               if (Convert.IsDBNull(value))
               {
                  if (nulls == null)
                  {
                     nulls = new BitSet(this.length);
                  }
                  nulls.SetBit(row, true);
               }
               else
               {
                  // The cast is valid because this branch runs only for DateTime columns (bit 8)
                  // when DateTimeAsTicks is set.
                  ticks[row] = ((DateTime) value).Ticks;
               }
            }
            comparer = new Int64Comparer(ticks);
         }
         comparer.SetArray(values);
         if (nulls == null)
         {
            return comparer;
         }
         return new NullMaskCursor((IRowBuffer) comparer, nulls);
      }
      // An unmapped string column reads text in place; a nullable one goes through a row source so
      // that DBNull stays distinguishable.
      if ((this.flags & 16384) != 0)
      {
         if ((this.flags & 1) == 0)
         {
            return this.CreateStringCursor(options);
         }
         return this.CreateNullableStringCursor(options);
      }
      // Remaining columns compare boxed values from a row source. Bit 65536 picks the comparable
      // comparers and bit 1 picks the nullable variants.
      IRowSource source = this.GetRowSource(options);
      if ((this.flags & 1) == 0)
      {
         if ((this.flags & 65536) != 0)
         {
            return new ComparableCellComparer(source);
         }
         else
         {
            return new ObjectCellComparer(source);
         }
      }
      if ((this.flags & 65536) != 0)
      {
         return new NullableComparableComparer(source);
      }
      else
      {
         return new NullableObjectComparer(source);
      }
   }

   /// <summary>
   /// Unmapped options read the column directly. PreloadValues picks the preloaded
   /// OffsetRowSource over the lazily filled IndexedRowSource.
   /// </summary>
   private IRowSource GetRowSource(CursorOptions options)
   {
      if (!this.IsMapped(options))
      {
         return this;
      }
      if ((options & CursorOptions.PreloadValues) == 0)
      {
         return new IndexedRowSource(this, this.length);
      }
      return new OffsetRowSource(this, this.length);
   }

   private IRowBuffer CreateStringCursor(CursorOptions options)
   {
      IDumpWriter source;
      if (!this.IsMapped(options))
      {
         source = new NullTextValueSource(this);
      }
      else if ((options & CursorOptions.PreloadValues) == 0)
      {
         source = new FormattedNullTextSource(this, this.length, null);
      }
      else
      {
         source = new FormattedValueSource(this, this.length, null);
      }
      // Ordinal options compare the source text with StringCellComparer. Any other options use the
      // culture comparer with this column's culture.
      if (this.compareOptions == CompareOptions.Ordinal)
      {
         return new StringCellComparer(source);
      }
      return new CultureStringCellComparer(source, this.compareOptions, this.culture);
   }

   private IRowBuffer CreateNullableStringCursor(CursorOptions options)
   {
      IRowSource source = this.GetRowSource(options);
      if (this.compareOptions == CompareOptions.Ordinal)
      {
         return new NullableStringCellComparer(source);
      }
      return new CultureNullableStringCellComparer(source, this.compareOptions, this.culture);
   }

   internal virtual IRowBuffer CreateSortedView(Array values, Type type)
   {
      // Object columns and arrays of a different type get ArrayColumnView, which is passed false
      // only for the type mismatch. Typed columns whose array matches elementType are wrapped by
      // type code into a TypedColumnView.
      if (this.IsObjectType())
      {
         return new ArrayColumnView(this, values, true);
      }
      if (type != this.elementType)
      {
         return new ArrayColumnView(this, values, false);
      }
      if ((this.flags & 25086) != 0)
      {
         TypeCode typeCode = this.GetTypeCode();
         IIndexedCollection items = ArgumentGuard.Wrap(values, typeCode);
         return new TypedColumnView(this, items);
      }
      return new ArrayColumnView(this, values, true);
   }

   internal bool IsSortable()
   {
      return (this.flags & 2048) == 0;
   }

   internal void SetSortable(bool sortable)
   {
      if (sortable)
      {
         // -2049 is ~2048, so this clears only the unsortable bit.
         this.flags &= -2049;
         return;
      }
      this.flags |= 2048;
   }

   internal bool IsNullable()
   {
      return (this.flags & 1) != 0;
   }

   internal virtual int GetMaxLength()
   {
      return -1;
   }

   internal virtual string GetFormat()
   {
      return null;
   }

   internal bool IsDateTime()
   {
      return (this.flags & 8) != 0;
   }

   internal bool IsObjectType()
   {
      return (this.flags & 4096) != 0;
   }

   internal bool IsStringBacked()
   {
      return (this.flags & 16384) != 0;
   }

   internal bool IsValueType()
   {
      return (this.flags & 32768) != 0;
   }

   internal bool IsDirty()
   {
      return (this.flags & 1024) != 0;
   }

   /// <summary>
   /// Mapping needs PreloadValues and a sortable column; an unsortable one is read in place.
   /// </summary>
   internal virtual bool IsMapped(CursorOptions options)
   {
      return ((options & CursorOptions.PreloadValues) != 0 && (this.flags & 2048) == 0);
   }

   internal void Reset()
   {
      // 128511 is 131071 with 512 and 2048 removed. Reset therefore clears the indexed and
      // unsortable bits while keeping the type, nullable and dirty bits, and it drops the
      // sortedIndex reference.
      this.flags &= 128511;
      this.sortedIndex = null;
      this.culture = null;
      this.compareOptions = CompareOptions.None;
   }

   internal int GetRowCount()
   {
      return this.length;
   }

   internal TypeCode GetTypeCode()
   {
      // For example, an Int32 column gives 98432 & 25086 = 128, which maps to Int32. A string
      // column gives 16384, which passes the zero test but fails the 8702 test and returns String.
      // An object column gives 0 and returns Empty. The nullable bit 1 is outside the mask and
      // never affects the result.
      int typeFlags = this.flags & 25086;
      if (typeFlags == 0)
      {
         return TypeCode.Empty;
      }
      if (((typeFlags & 8702) != 0))
      {
         switch (typeFlags)
         {
            case 2:
            {
               return TypeCode.Boolean;
            }
            case 4:
            {
               return TypeCode.Byte;
            }
            case 8:
            {
               return TypeCode.DateTime;
            }
            case 16:
            {
               return TypeCode.Decimal;
            }
            case 32:
            {
               return TypeCode.Double;
            }
            case 64:
            {
               return TypeCode.Int16;
            }
            case 128:
            {
               return TypeCode.Int32;
            }
            case 256:
            {
               return TypeCode.Int64;
            }
            default:
            {
               return TypeCode.Single;
            }
         }
      }
      else
      {
         return TypeCode.String;
      }
   }

   internal object Aggregate(ScalarFunction function, int start, int count, ISpanLayout layout, IVisibilityTest filter)
   {
      switch (function)
      {
         case ScalarFunction.Count:
         {
            return BitSetStatistics.CountMatching(start, count, layout, filter);
         }
         case ScalarFunction.Mean:
         {
            // Mean divides the weighted sum by the total weight. When the weight is 0, as when no
            // row passes the filter, it returns 0 rather than dividing.
            int weight = 0;
            double sum = BitSetStatistics.SumWeights(start, count, layout, this, filter, ref weight);
            if (weight == 0)
            {
               return 0d;
            }
            return sum / weight;
         }
         case ScalarFunction.Median:
         {
            // The order-based functions receive sortedIndex, which is null unless the column is
            // indexed with at least two rows.
            return BitSetStatistics.WeightedMedian(this.length, start, count, layout, this.sortedIndex, this, this, filter);
         }
         case ScalarFunction.Mode:
         {
            return BitSetStatistics.ModeValue(this.length, start, count, layout, this.sortedIndex, this, (IRowSource) this, filter);
         }
         case ScalarFunction.Percent:
         {
            return BitSetStatistics.PercentOfTotal(this.length, start, count, layout, this, filter);
         }
         case ScalarFunction.Range:
         {
            return BitSetStatistics.WeightSpread(this.length, start, count, layout, this.sortedIndex, this, this, filter);
         }
         case ScalarFunction.StdDev:
         {
            // StdDev and StdDevP are the square roots of the sample and population variances
            // computed below.
            return System.Math.Sqrt(BitSetStatistics.SampleVariance(start, count, layout, this, filter));
         }
         case ScalarFunction.StdDevP:
         {
            return System.Math.Sqrt(BitSetStatistics.PopulationVariance(start, count, layout, this, filter));
         }
         case ScalarFunction.Sum:
         {
            int weight = 0;
            return BitSetStatistics.SumWeights(start, count, layout, this, filter, ref weight);
         }
         case ScalarFunction.UniqueCount:
         {
            return BitSetStatistics.CountUniqueRuns(this.length, start, count, layout, this.sortedIndex, this, filter);
         }
         case ScalarFunction.Var:
         {
            return BitSetStatistics.SampleVariance(start, count, layout, this, filter);
         }
         case ScalarFunction.VarP:
         {
            return BitSetStatistics.PopulationVariance(start, count, layout, this, filter);
         }
         default:
         {
            // Any other function is an edge search, with Max and MaxPosition searching for the
            // high end. Max and Min return the cell value, or null when nothing matched. Every
            // other function returns the row's position from layout.IndexOf, or -1 when nothing
            // matched.
            int row = BitSetStatistics.FindEdgeMatch(this.length, start, count, layout, this.sortedIndex, this, filter, function == ScalarFunction.Max || function == ScalarFunction.MaxPosition);
            if (function == ScalarFunction.Max || function == ScalarFunction.Min)
            {
               if (row != -1)
               {
                  return this.GetValue(row);
               }
               return null;
            }
            if (row != -1)
            {
               return layout.IndexOf(row);
            }
            return row;
         }
      }
   }

   internal virtual void CopyValuesOut(Array values, Type type, int sourceIndex, int row, int count, ISpanLayout layout)
   {
      IIndexedCollection items = ArgumentGuard.Wrap(values, type);
      // Only the first row is tested against layout.GetMappedCount(), so the whole run of count
      // rows is handled one way. Mapped rows are translated through the layout's GetOffset, and
      // rows at or past the mapped count are addressed directly.
      if (row >= layout.GetMappedCount())
      {
         for (int i = 0; i < count; i = i + 1)
         {
            this.SetValue(row + i, items.GetValue(sourceIndex + i));
         }
      }
      else
      {
         for (int i = 0; i < count; i = i + 1)
         {
            this.SetValue(((IOffsetProvider) layout).GetOffset(row + i), items.GetValue(sourceIndex + i));
         }
      }
   }

   internal virtual void CopyValuesIn(int row, Array values, Type type, int targetIndex, int count, ISpanLayout layout, bool clear)
   {
      IIndexedCollection items = ArgumentGuard.Wrap(values, type);
      // In a nullable column copied into an array that cannot hold DBNull, null cells are skipped.
      // With clear set, the range is zeroed first, so an int[] gets 0 for a DBNull row; without
      // it, the old element stays.
      if (((this.flags & 1) != 0 && !type.IsAssignableFrom(typeof(System.DBNull))))
      {
         if (clear)
         {
            Array.Clear(values, targetIndex, count);
         }
         if (row >= layout.GetMappedCount())
         {
            for (int i = 0; i < count; i = i + 1)
            {
               object value = this.GetValue(row + i);
               if (!Convert.IsDBNull(value))
               {
                  items.SetValue(targetIndex + i, value);
               }
            }
         }
         else
         {
            for (int i = 0; i < count; i = i + 1)
            {
               object value = this.GetValue(((IOffsetProvider) layout).GetOffset(row + i));
               if (!Convert.IsDBNull(value))
               {
                  items.SetValue(targetIndex + i, value);
               }
            }
         }
      }
      else if (row >= layout.GetMappedCount())
      {
         for (int i = 0; i < count; i = i + 1)
         {
            items.SetValue(targetIndex + i, this.GetValue(row + i));
         }
      }
      else
      {
         for (int i = 0; i < count; i = i + 1)
         {
            items.SetValue(targetIndex + i, this.GetValue(((IOffsetProvider) layout).GetOffset(row + i)));
         }
      }
   }

   internal virtual bool GetBoolean(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         // (flags & 3) == 2 holds only for a non-nullable Boolean column, whose boxed bool is cast
         // directly. Other columns convert through IConvertible with the invariant culture, and
         // the other typed getters below follow the same pattern.
         if ((this.flags & 3) == 2)
         {
            return (bool) value;
         }
         return ((System.IConvertible) value).ToBoolean(ArgumentGuard.InvariantCulture);
      }
      return false;
   }

   internal virtual byte GetByte(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         if ((this.flags & 5) == 4)
         {
            return (byte) value;
         }
         return ((System.IConvertible) value).ToByte(ArgumentGuard.InvariantCulture);
      }
      return 0;
   }

   internal virtual DateTime GetDateTime(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         if ((this.flags & 9) == 8)
         {
            return (DateTime) value;
         }
         return ((System.IConvertible) value).ToDateTime(ArgumentGuard.InvariantCulture);
      }
      return DateTime.MinValue;
   }

   internal virtual long GetTicks(int row)
   {
      // Returns the DateTime's ticks, converting non-DateTime values through IConvertible first. A
      // null cell gives 0.
      object value = this.GetValue(row);
      if (value != null)
      {
         if ((this.flags & 9) == 8)
         {
            DateTime date = (DateTime) value;
            return date.Ticks;
         }
         return ((System.IConvertible) value).ToDateTime(ArgumentGuard.InvariantCulture).Ticks;
      }
      return 0L;
   }

   internal virtual decimal GetDecimal(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         if ((this.flags & 17) == 16)
         {
            return (decimal) value;
         }
         return ((System.IConvertible) value).ToDecimal(ArgumentGuard.InvariantCulture);
      }
      return ArgumentGuard.DecimalZero;
   }

   public virtual double GetDouble(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         if ((this.flags & 33) == 32)
         {
            return (double) value;
         }
         return ((System.IConvertible) value).ToDouble(ArgumentGuard.InvariantCulture);
      }
      return 0d;
   }

   internal virtual short GetInt16(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         if ((this.flags & 65) == 64)
         {
            return (short) value;
         }
         return ((System.IConvertible) value).ToInt16(ArgumentGuard.InvariantCulture);
      }
      return 0;
   }

   internal virtual int GetInt32(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         if ((this.flags & 129) == 128)
         {
            return (int) value;
         }
         return ((System.IConvertible) value).ToInt32(ArgumentGuard.InvariantCulture);
      }
      return 0;
   }

   internal virtual float GetSingle(int row)
   {
      object value = this.GetValue(row);
      if (value != null)
      {
         // The 8193 mask combines the Single storage bit 8192 with the nullable bit 1.
         if ((this.flags & 8193) == 8192)
         {
            return (float) value;
         }
         return ((System.IConvertible) value).ToSingle(ArgumentGuard.InvariantCulture);
      }
      return 0f;
   }

   public virtual string GetString(int row, string nullText)
   {
      object value = this.GetValue(row);
      // A null cell returns null rather than nullText; only DBNull is replaced by nullText.
      if (value == null)
      {
         return null;
      }
      string text = (value as string);
      if (text != null)
      {
         return text;
      }
      IConvertible convertible = (value as IConvertible);
      if (convertible == null)
      {
         return value.ToString();
      }
      if (value is int)
      {
         return ArgumentGuard.FormatInt32((int) value);
      }
      if (value is DateTime)
      {
         return DateTimeFormatter.Format(convertible.ToDateTime(ArgumentGuard.InvariantCulture));
      }
      // Int16 and Byte values are widened to int, so all three integer types share FormatInt32.
      if (value is short || value is byte)
      {
         return ArgumentGuard.FormatInt32(convertible.ToInt32(ArgumentGuard.InvariantCulture));
      }
      // DBNull implements IConvertible, so it passes the check above and only reaches here after
      // the numeric and date tests.
      if (Convert.IsDBNull(value))
      {
         return nullText;
      }
      return convertible.ToString(ArgumentGuard.InvariantCulture);
   }

   internal virtual bool IsDBNull(int row)
   {
      // For non-nullable columns, this returns false without reading the cell.
      return ((this.flags & 1) != 0 && Convert.IsDBNull(this.GetValue(row)));
   }

   public virtual void WriteValue(int row, string nullText, TextWriter writer)
   {
      object value = this.GetValue(row);
      // WriteValue follows GetString step for step, but writes to the writer instead of returning,
      // and writes nothing for a null cell.
      if (value == null)
      {
         return;
      }
      string text = (value as string);
      if (text != null)
      {
         writer.Write(text);
         return;
      }
      IConvertible convertible = (value as IConvertible);
      if (convertible == null)
      {
         writer.Write(value.ToString());
         return;
      }
      if (value is int)
      {
         writer.Write(ArgumentGuard.FormatInt32((int) value));
         return;
      }
      if (value is DateTime)
      {
         DateTimeFormatter.Write(writer, (DateTime) value);
         return;
      }
      if (value is short || value is byte)
      {
         writer.Write(ArgumentGuard.FormatInt32(convertible.ToInt32(ArgumentGuard.InvariantCulture)));
         return;
      }
      if (Convert.IsDBNull(value))
      {
         writer.Write(nullText);
         return;
      }
      writer.Write(convertible.ToString(ArgumentGuard.InvariantCulture));
   }

   internal object[] GetSortedObjects(int maxCount)
   {
      IRowBuffer cursor;
      IOffsetProvider order;
      // Without a sorted index, a temporary sorted map is built from a preloaded cursor and
      // released at the end. With an index, an unmapped cursor compares rows in the existing
      // order.
      if (this.sortedIndex == null)
      {
         cursor = this.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
         order = RowSearch.CreateSortedMap(this.length, cursor);
      }
      else
      {
         cursor = this.CreateCursor(CursorOptions.DateTimeAsTicks);
         order = this.sortedIndex;
      }
      // The starting capacity is at most 8, the row count and maxCount. For example, with maxCount
      // 3 and 100 rows it is 3; with maxCount -1 and 5 rows it is 5.
      int capacity = maxCount == -1 ? 8 : System.Math.Min(8, maxCount);
      capacity = System.Math.Min(capacity, this.length);
      object[] result = new object[capacity];
      result[0] = this.GetValue(order.GetOffset(0));
      int found = 1;
      int previous = 0;
      for (int row = 0; row < this.length && found != maxCount; row++)
      {
         // Each row is compared with the last kept row in sorted order, so only the first row of
         // each run of equal values is added. Row 0 compares equal to itself and is skipped
         // because it is already stored.
         if (cursor.CompareRows(order.GetOffset(row), order.GetOffset(previous)) != 0)
         {
            if (found == capacity)
            {
               // Growth doubles the capacity but never beyond the rows left. For example, with 20
               // rows and capacity 8 full at row 15, this gives min(16, 8 + 5) = 13. The checked
               // arithmetic throws OverflowException rather than wrapping.
               capacity = checked(System.Math.Min(capacity * 2, capacity + (this.length - row)));
               if (maxCount != -1)
               {
                  capacity = System.Math.Min(capacity, maxCount);
               }
               result = (object[]) ArgumentGuard.ResizeArray(result, capacity);
            }
            result[found] = this.GetValue(order.GetOffset(row));
            found++;
            if (found == maxCount)
            {
               break;
            }
            previous = row;
         }
      }
      cursor.Reset();
      // Only a temporary map is released, because the shared sortedIndex stays owned by the
      // column.
      if (order != this.sortedIndex)
      {
         order.Release();
      }
      // A spare capacity is trimmed into an exact-size array, and the oversized buffer is handed
      // back through ReleaseArray.
      if (capacity > found)
      {
         object[] trimmed = (object[]) ArgumentGuard.CreateArray(typeof(object), found);
         Array.Copy(result, 0, trimmed, 0, found);
         ArgumentGuard.ReleaseArray(result);
         return trimmed;
      }
      return result;
   }

   internal string[] GetSortedStrings(int maxCount, IDumpWriter source, bool byText)
   {
      IRowBuffer cursor = null;
      IOffsetProvider order;
      if (byText)
      {
         // The byText path sorts by the source's text itself, so the list follows text order
         // rather than value order.
         if (this.compareOptions == CompareOptions.Ordinal)
         {
            cursor = new StringCellComparer(source);
         }
         else
         {
            cursor = new CultureStringCellComparer(source, this.compareOptions, this.culture);
         }
         order = RowSearch.CreateSortedMap(this.length, cursor);
      }
      else if (this.sortedIndex == null)
      {
         cursor = this.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
         order = RowSearch.CreateSortedMap(this.length, cursor);
      }
      else
      {
         // An indexed string column needs no cursor, because its distinct values are decided by
         // text in the loop below.
         if ((this.flags & 16384) == 0)
         {
            cursor = this.CreateCursor(CursorOptions.DateTimeAsTicks);
         }
         order = this.sortedIndex;
      }
      string text;
      string previousText = null;
      string[] result = null;
      int capacity = 0;
      int found = 0;
      if (byText || (this.flags & 16384) != 0)
      {
         for (int row = 0; row < this.length; row++)
         {
            // Null text is stored as an empty string, and duplicates are found by ordinal equality
            // with the last kept text.
            text = source.GetText(order.GetOffset(row));
            if (text == null)
            {
               text = string.Empty;
            }
            if (previousText == null)
            {
               capacity = maxCount == -1 ? 8 : System.Math.Min(8, maxCount);
               capacity = System.Math.Min(capacity, this.length);
               result = (string[]) ArgumentGuard.CreateArray(ArgumentGuard.StringType, capacity);
               result[0] = text;
               found = 1;
               // With maxCount 1, the first text is the whole answer.
               if (maxCount == 1)
               {
                  break;
               }
               previousText = text;
            }
            else if (string.CompareOrdinal(text, previousText) != 0)
            {
               if (found == capacity)
               {
                  capacity = checked(System.Math.Min(capacity * 2, capacity + (this.length - row)));
                  if (maxCount != -1)
                  {
                     capacity = System.Math.Min(capacity, maxCount);
                  }
                  result = (string[]) ArgumentGuard.ResizeArray(result, capacity);
               }
               result[found] = text;
               found++;
               if (found == maxCount)
               {
                  break;
               }
               previousText = text;
            }
         }
      }
      else
      {
         int previousRow = -1;
         // Rows are compared by value against the last kept row. A differing row is kept only if
         // its text is non-empty and differs ordinally from the last kept text, so two values that
         // format to the same text give one entry. The first row's text is kept even when it is
         // empty.
         for (int row = 0; row < this.length; row++)
         {
            if (previousRow == -1)
            {
               text = source.GetText(order.GetOffset(row));
               if (text == null)
               {
                  text = string.Empty;
               }
               capacity = maxCount == -1 ? 8 : System.Math.Min(8, maxCount);
               capacity = System.Math.Min(capacity, this.length);
               result = (string[]) ArgumentGuard.CreateArray(ArgumentGuard.StringType, capacity);
               result[0] = text;
               found = 1;
               if (maxCount == 1)
               {
                  break;
               }
               previousText = text;
               previousRow = row;
            }
            else if (cursor.CompareRows(order.GetOffset(row), order.GetOffset(previousRow)) != 0)
            {
               text = source.GetText(order.GetOffset(row));
               if (text != null && text.Length != 0 && string.CompareOrdinal(text, previousText) != 0)
               {
                  if (found == capacity)
                  {
                     capacity = checked(System.Math.Min(capacity * 2, capacity + (this.length - row)));
                     if (maxCount != -1)
                     {
                        capacity = System.Math.Min(capacity, maxCount);
                     }
                     result = (string[]) ArgumentGuard.ResizeArray(result, capacity);
                  }
                  result[found] = text;
                  found++;
                  if (found == maxCount)
                  {
                     break;
                  }
                  previousText = text;
                  previousRow = row;
               }
            }
         }
      }
      if (cursor != null)
      {
         cursor.Reset();
      }
      if (order != this.sortedIndex)
      {
         order.Release();
      }
      if (found == 0)
      {
         // With no rows, the result is an empty array instead of the shared buffer.
         return new string[0];
      }
      if (capacity > found)
      {
         string[] trimmed = (string[]) ArgumentGuard.CreateArray(ArgumentGuard.StringType, found);
         Array.Copy(result, 0, trimmed, 0, found);
         ArgumentGuard.ReleaseArray(result);
         return trimmed;
      }
      return result;
   }

   internal bool IsIndexed()
   {
      return (this.flags & 512) != 0;
   }

   internal void SetIndexed(bool indexed)
   {
      if (this.IsIndexed() != indexed)
      {
         if (indexed)
         {
            this.flags |= 512;
         }
         else
         {
            this.flags &= -513;
         }
         // The old map is released only after the new one is built, and nothing changes when the
         // requested state matches the current one.
         IOffsetProvider previous = this.sortedIndex;
         this.sortedIndex = null;
         // With fewer than two rows, the indexed bit stays set but sortedIndex stays null, so
         // searches run without a map.
         if (indexed && this.length >= 2)
         {
            IRowBuffer cursor = this.CreateCursor(CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues);
            this.sortedIndex = RowSearch.CreateSortedMap(this.length, cursor);
            cursor.Reset();
         }
         if (previous != null)
         {
            previous.Release();
         }
      }
   }

   /// <summary>
   /// ValueSearch is passed without ForceColumnCursor, so null and DBNull search values take the
   /// shortcut cursors; without EqualityOnly, other values get the ordered column cursor.
   /// </summary>
   internal virtual int FindValue(object value, int start, int count, ISpanLayout layout, bool last)
   {
      // sortedIndex is null for an unindexed column and is passed as it stands.
      IRowBuffer cursor = this.GetCursorForValue(CursorOptions.ValueSearch, value);
      return RowSearch.FindSortedBoundary(this.length, start, count, layout, this.sortedIndex, cursor, last);
   }

   internal virtual void OnRangeChanged(int start, int count)
   {
      if (this.IsIndexed())
      {
         // Clearing bit 512 first makes SetIndexed see a change, so it rebuilds the map over the
         // whole column whatever start and count were.
         this.flags &= -513;
         this.SetIndexed(true);
      }
   }

   internal virtual void SetLength(int length)
   {
      // The new length is stored before the rebuild, so the sorted map covers the new row count.
      this.length = length;
      if (this.IsIndexed())
      {
         this.flags &= -513;
         this.SetIndexed(true);
      }
   }

   /// <summary>
   /// The same as SetLength.
   /// </summary>
   internal void SetRowCount(int length)
   {
      this.SetLength(length);
   }

   internal virtual void LoadArray(int start, Array values, Type type, ISpanLayout layout)
   {
   }

   internal virtual void SetBoolean(int row, bool value)
   {
      // Each typed setter boxes its value and forwards it to SetValue, so a subclass that
      // overrides only SetValue handles every type.
      this.SetValue(row, (object) value);
   }

   internal virtual void SetByte(int row, byte value)
   {
      this.SetValue(row, (object) value);
   }

   internal virtual void SetDateTime(int row, DateTime value)
   {
      this.SetValue(row, (object) value);
   }

   internal virtual void SetDecimal(int row, decimal value)
   {
      this.SetValue(row, (object) value);
   }

   internal virtual void SetDouble(int row, double value)
   {
      this.SetValue(row, (object) value);
   }

   internal virtual void SetInt16(int row, short value)
   {
      this.SetValue(row, (object) value);
   }

   internal virtual void SetInt32(int row, int value)
   {
      this.SetValue(row, (object) value);
   }

   internal virtual void SetSingle(int row, float value)
   {
      this.SetValue(row, (object) value);
   }

   internal virtual void SetString(int row, string value)
   {
      this.SetValue(row, (object) value);
   }
}
