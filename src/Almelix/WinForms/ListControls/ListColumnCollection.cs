using System;
using System.Collections;
using System.ComponentModel;
using Almelix.WinForms.Data;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// Represents the columns of a list control.
	/// </summary>
	public sealed class ListColumnCollection
	{
		/// <summary>
		/// The columns, in index order. The array can be longer than the number of columns; only
		/// the first <see cref="count"/> entries are used.
		/// </summary>
		internal ListColumn[] items;
		internal int count;
		readonly ListControlBase owner;

		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		internal ListColumnCollection(ListControlBase owner)
		{
			this.owner = owner;
			items = new ListColumn[0];
		}

		/// <summary>
		/// Creates the collection of an unbound list: with defaultColumn, one unbound string column
		/// of rowCount rows, the column a new list starts with; otherwise no column.
		/// </summary>
		internal ListColumnCollection(ListControlBase owner, int rowCount, ISpanLayout layout, bool defaultColumn)
			: this(owner)
		{
			if (defaultColumn)
			{
				Append(new ListColumn(owner, CreateDataSource(typeof(string), rowCount, null), 0, layout));
			}
		}

		/// <summary>
		/// Rebuilds the columns of a retained layout. Each existing column keeps its settings and
		/// takes the data of the generated column bound to the same name, or else to the same
		/// index; a column that finds none gets unbound storage of its type.
		/// </summary>
		internal ListColumnCollection(ListControlBase owner, int count, ColumnBinding[] bindings, ListColumnCollection generated, int rowCount, ISpanLayout layout)
			: this(owner)
		{
			for (int i = 0; i < count; i++)
			{
				ListColumn column = bindings[i].column;
				ListColumn source = generated.FindBound(column.BoundName, column.BoundIndex);
				column.Initialize(source != null ? source.InternalDataSource : CreateDataSource(column.DataType, rowCount, null), i, layout);
				Append(column);
			}
		}

		// The columns and their number under the names the row manager, the accessibles and the
		// settings dialog use.
		internal ListColumn[] columns { get { return items; } }
		internal ListColumn[] m_cols { get { return items; } }
		internal ListColumn[] columnData { get { return items; } }
		internal ListColumn[] Items { get { return items; } }
		internal ListColumn[] InternalItem { get { return items; } }
		internal ListColumn[] ItemArray { get { return items; } }
		internal int m_count { get { return count; } }
		internal int columnCount { get { return count; } }
		internal int ItemCount { get { return count; } }
		internal int GetCount() { return count; }
		internal ListColumn GetColumn(int index) { return items[index]; }
		internal ListColumn GetAt(int index) { return items[index]; }

		/// <summary>
		/// Gets the number of columns.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Gets the column at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the column.</param>
		public ListColumn this[int index]
		{
			get
			{
				if (index < 0 || index >= count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return items[index];
			}
		}

		/// <summary>
		/// Gets a range of all columns, to change their settings together.
		/// </summary>
		/// <returns>A <see cref="ListColumnRange"/> from the first to the last column.</returns>
		public ListColumnRange GetRange()
		{
			return new ListColumnRange(this, 0, count - 1);
		}

		/// <summary>
		/// Adds an unbound column of the specified data type.
		/// </summary>
		/// <param name="type">The data type of the column.</param>
		public void Add(Type type)
		{
			ArgumentGuard.NotNull(type, "type");
			ListRowManager rows = owner.GetRowManager();
			Append(new ListColumn(owner, CreateDataSource(type, rows.TotalRows(), null), count, rows.RowOrder));
			OnColumnsChanged();
		}

		/// <summary>
		/// Moves a column to another index.
		/// </summary>
		/// <param name="oldIndex">The index of the column to move.</param>
		/// <param name="newIndex">The index the column moves to.</param>
		public void Move(int oldIndex, int newIndex)
		{
			ListColumn column = this[oldIndex];
			if (newIndex < 0 || newIndex >= count)
			{
				throw new ArgumentOutOfRangeException("newIndex");
			}
			if (oldIndex < newIndex)
			{
				Array.Copy(items, oldIndex + 1, items, oldIndex, newIndex - oldIndex);
			}
			else
			{
				Array.Copy(items, newIndex, items, newIndex + 1, oldIndex - newIndex);
			}
			items[newIndex] = column;
			Reindex();
			OnColumnsChanged();
		}

		/// <summary>
		/// Removes the column at the specified index.
		/// </summary>
		/// <param name="index">The index of the column to remove.</param>
		public void RemoveAt(int index)
		{
			ListColumn column = this[index];
			count--;
			Array.Copy(items, index + 1, items, index, count - index);
			items[count] = null;
			column.Terminate();
			Reindex();
			OnColumnsChanged();
		}

		/// <summary>
		/// Creates the storage of an unbound column: the typed storage for the types that have
		/// one, object storage for any other type.
		/// </summary>
		internal static ColumnBase CreateDataSource(Type type, int rowCount, Array values)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return new BoolStorage(type, rowCount, values);
				case TypeCode.Byte: return new ByteStorage(type, rowCount, values);
				case TypeCode.Int16: return new ShortColumn(type, rowCount, values);
				case TypeCode.Int32: return new IntColumn(type, rowCount, values);
				case TypeCode.Single: return new FloatColumn(type, rowCount, values);
				case TypeCode.Double: return new DoubleColumn(type, rowCount, values);
				case TypeCode.Decimal: return new DecimalColumn(type, rowCount, values);
				case TypeCode.DateTime: return new DateTimeStorage(type, rowCount, values);
				case TypeCode.String: return new StringColumn(type, rowCount, values);
				default: return new ColumnViewCache(type, rowCount, values);
			}
		}

		#region Creating and binding columns

		/// <summary>
		/// Creates one column for each column of a tabular source.
		/// </summary>
		internal void CreateColumns(ISimpleTabularDataSource source, int rowCount, ISpanLayout layout, bool autoAlign, bool autoSize, bool live)
		{
			int cols = source.Cols;
			for (int i = 0; i < cols; i++)
			{
				BindColumn(source, count, rowCount, layout, i, autoAlign, autoSize, live);
			}
		}

		/// <summary>
		/// Creates the single column of an array of values.
		/// </summary>
		internal void CreateColumns(Array values, int rowCount, ISpanLayout layout, bool autoAlign, bool autoSize, bool live)
		{
			BindColumn(values, count, rowCount, layout, autoAlign, autoSize, live);
		}

		/// <summary>
		/// Creates the single column of a list of values.
		/// </summary>
		internal void CreateColumns(IList list, int rowCount, ISpanLayout layout, bool autoAlign, bool autoSize, bool live)
		{
			BindColumn(list, count, rowCount, layout, autoAlign, autoSize, live);
		}

		/// <summary>
		/// Creates one column for each bindable property of the items of a list. allBindable is
		/// cleared when a property is left out.
		/// </summary>
		internal void CreateColumns(IList list, int rowCount, ISpanLayout layout, PropertyDescriptorCollection properties, bool autoAlign, bool autoSize, bool live, ref bool allBindable)
		{
			for (int i = 0; i < properties.Count; i++)
			{
				PropertyDescriptor property = properties[i];
				if (ListRowManager.IsBindableProperty(property))
				{
					BindPropertyColumn(list, count, rowCount, layout, property, i, autoAlign, autoSize, live);
				}
				else
				{
					allBindable = false;
				}
			}
		}

		/// <summary>
		/// Binds the column at index, or a new column when index is the count, to an array of
		/// values.
		/// </summary>
		internal void BindColumn(Array values, int index, int rowCount, ISpanLayout layout, bool autoAlign, bool autoSize, bool live)
		{
			Type type = values.GetType().GetElementType();
			SetColumn(index, new BoundListColumn(type, rowCount, values), layout, autoAlign, autoSize, live);
		}

		/// <summary>
		/// Binds the column at index, or a new column when index is the count, to a list of values.
		/// </summary>
		internal void BindColumn(IList list, int index, int rowCount, ISpanLayout layout, bool autoAlign, bool autoSize, bool live)
		{
			SetColumn(index, new BoundListColumn(typeof(object), rowCount, list), layout, autoAlign, autoSize, live);
		}

		/// <summary>
		/// Binds the column at index, or a new column when index is the count, to a column of a
		/// tabular source.
		/// </summary>
		internal void BindColumn(ISimpleTabularDataSource source, int index, int rowCount, ISpanLayout layout, int boundIndex, bool autoAlign, bool autoSize, bool live)
		{
			bool added = index == count;
			SetColumn(index, new BoundItemColumn(source, boundIndex, rowCount), layout, autoAlign, autoSize, live);
			if (added)
			{
				items[index].InternalSetHeaderText(source.GetHeaderText(boundIndex));
			}
		}

		/// <summary>
		/// Binds the column at index, or a new column when index is the count, to a property of the
		/// items of a list.
		/// </summary>
		internal void BindPropertyColumn(IList list, int index, int rowCount, ISpanLayout layout, PropertyDescriptor property, int boundIndex, bool autoAlign, bool autoSize, bool live)
		{
			bool added = index == count;
			SetColumn(index, new BoundItemColumn(list, property, boundIndex, rowCount), layout, autoAlign, autoSize, live);
			if (added)
			{
				items[index].InternalSetHeaderText(property.DisplayName);
			}
		}

		/// <summary>
		/// A live column is re-initialized with the new data and its layout is redone; a column of
		/// a collection still being built only gets its data. Auto sizing needs the rows of a live
		/// list, so it only runs for live columns.
		/// </summary>
		void SetColumn(int index, ColumnBase data, ISpanLayout layout, bool autoAlign, bool autoSize, bool live)
		{
			ListColumn column;
			if (index == count)
			{
				column = new ListColumn(owner, data, index, layout);
				Append(column);
			}
			else
			{
				column = items[index];
				column.Initialize(data, index, layout);
			}
			if (autoAlign)
			{
				column.ResetFormatSettingsAlignment();
			}
			if (live)
			{
				if (autoSize)
				{
					ListRowManager rows = owner.GetRowManager();
					rows.AutoSizeColumn(column, rows.AutoSizeColumns, true);
				}
				OnColumnsChanged();
			}
		}

		#endregion

		#region Lifecycle

		/// <summary>
		/// Ends every column; the collection is empty afterwards.
		/// </summary>
		internal void Release()
		{
			for (int i = 0; i < count; i++)
			{
				items[i].Terminate();
			}
			DetachItems();
		}

		internal void Dispose()
		{
			Release();
		}

		/// <summary>
		/// Lets go of the columns without ending them, because another collection has taken them
		/// over.
		/// </summary>
		internal void DetachItems()
		{
			items = new ListColumn[0];
			count = 0;
		}

		/// <summary>
		/// Called when the collection becomes the list's collection; every column takes its
		/// position as its index.
		/// </summary>
		internal void Attach()
		{
			Reindex();
		}

		/// <summary>
		/// Unbinds every column, keeping its values in unbound storage.
		/// </summary>
		internal void UnbindAll()
		{
			for (int i = 0; i < count; i++)
			{
				items[i].MakeUnbound();
			}
		}

		/// <summary>
		/// Throws when a column is not unbound, since only unbound columns can take imported rows.
		/// </summary>
		internal void CheckUnbound()
		{
			for (int i = 0; i < count; i++)
			{
				if (items[i].DataMode != DataMode.Unbound)
				{
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NotWhenBoundMsg));
				}
			}
		}

		/// <summary>
		/// Throws when there is no column to work on.
		/// </summary>
		internal void EnsureValid()
		{
			if (count == 0)
			{
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ControlNotReadyMsg));
			}
		}

		/// <summary>
		/// Checks a column range the way row ranges are checked: a last column of -1 means the last
		/// column.
		/// </summary>
		internal void ValidateRange(int firstColumn, ref int lastColumn)
		{
			if (firstColumn < 0 || firstColumn >= count)
			{
				throw new ArgumentOutOfRangeException("col1");
			}
			if (lastColumn == -1)
			{
				lastColumn = count - 1;
			}
			else if (lastColumn < firstColumn || lastColumn >= count)
			{
				throw new ArgumentOutOfRangeException("col2");
			}
		}

		/// <summary>
		/// The column layout of the list is stale: the row manager lays out again on next use.
		/// </summary>
		internal void InvalidateLayout()
		{
			owner.GetRowManager().ResetLayout();
		}

		/// <summary>
		/// Drops what the columns cache per row, after their rows were replaced.
		/// </summary>
		internal void InvalidateCaches()
		{
			for (int i = 0; i < count; i++)
			{
				items[i].ReleaseCellAccessibles();
			}
		}

		internal int VisibleColumnCount()
		{
			int visible = 0;
			for (int i = 0; i < count; i++)
			{
				// A column whose actual width is zero is hidden.
				if (items[i].ActualWidth > 0)
				{
					visible++;
				}
			}
			return visible;
		}

		internal int VisibleCount
		{
			get { return VisibleColumnCount(); }
		}

		/// <summary>
		/// The number of columns that start a group, that is, have group header settings.
		/// </summary>
		internal int GroupColumnCount()
		{
			int groups = 0;
			for (int i = 0; i < count; i++)
			{
				if (items[i].GroupHeaderSettings != null)
				{
					groups++;
				}
			}
			return groups;
		}

		#endregion

		#region Rows

		/// <summary>
		/// Gives every column the row order of the list.
		/// </summary>
		internal void SetRowOrder(ISpanLayout layout)
		{
			for (int i = 0; i < count; i++)
			{
				items[i].InternalSetDisplayIndex(layout);
			}
		}

		internal void SetLayout(ISpanLayout layout)
		{
			SetRowOrder(layout);
		}

		/// <summary>
		/// Clears the sort indicators, when the sort order of the rows is dropped.
		/// </summary>
		internal void ClearSortIndicators()
		{
			for (int i = 0; i < count; i++)
			{
				items[i].InternalSetSortIndicator(Drawing.SortIndicator.None);
			}
		}

		/// <summary>
		/// With one row or none the rows have no order left, so the sort indicators go.
		/// </summary>
		internal void ResetSingleRow()
		{
			ClearSortIndicators();
		}

		/// <summary>
		/// Clears the columns' filters-in-use flags before the row filter is set again.
		/// </summary>
		internal void ClearFiltersInUse()
		{
			for (int i = 0; i < count; i++)
			{
				items[i].ColumnFiltersInUse = false;
			}
		}

		internal void InsertRows(int row, int count)
		{
			for (int i = 0; i < count; i++)
			{
				items[i].InsertRows(row, count);
			}
		}

		internal void RemoveRows(int rowCount, int start, int count)
		{
			for (int i = 0; i < count; i++)
			{
				items[i].RemoveRows(rowCount, start, count);
			}
		}

		internal void RemoveRows(int rowCount, int[] offsets, int count)
		{
			for (int i = 0; i < count; i++)
			{
				items[i].RemoveRows(rowCount, offsets, count);
			}
		}

		internal void MoveRow(int target, int source)
		{
			for (int i = 0; i < count; i++)
			{
				items[i].MoveRow(target, source);
			}
		}

		internal void SetRowCount(int rowCount)
		{
			for (int i = 0; i < count; i++)
			{
				items[i].SetRowCount(rowCount);
			}
		}

		/// <summary>
		/// All rows are gone, so nothing the columns cached per row is valid.
		/// </summary>
		internal void ClearRows()
		{
			InvalidateCaches();
		}

		#endregion

		void Append(ListColumn column)
		{
			if (count == items.Length)
			{
				ListColumn[] grown = new ListColumn[Math.Max(4, count * 2)];
				Array.Copy(items, grown, count);
				items = grown;
			}
			items[count++] = column;
		}

		void Reindex()
		{
			for (int i = 0; i < count; i++)
			{
				items[i].SetIndex(i);
			}
		}

		/// <summary>
		/// The column set of a live list changed, so it lays out again.
		/// </summary>
		void OnColumnsChanged()
		{
			InvalidateLayout();
			owner.UpdateMetrics();
		}

		ListColumn FindBound(string boundName, int boundIndex)
		{
			for (int i = 0; i < count; i++)
			{
				if (boundName != null ? string.Equals(items[i].BoundName, boundName) : items[i].BoundIndex == boundIndex)
				{
					return items[i];
				}
			}
			return null;
		}

		/// <summary>
		/// A bound column whose values are read through a column of a tabular source or through a
		/// property of the list items; the source owns the rows.
		/// </summary>
		sealed class BoundItemColumn : BoundColumnBase
		{
			readonly ISimpleTabularDataSource tabular;
			readonly IList list;
			readonly PropertyDescriptor property;

			internal BoundItemColumn(ISimpleTabularDataSource tabular, int col, int rowCount)
				: base(tabular.GetDataType(col), rowCount, col, null)
			{
				this.tabular = tabular;
				if (tabular.AllowDBNull(col))
				{
					flags |= 1;
				}
			}

			internal BoundItemColumn(IList list, PropertyDescriptor property, int boundIndex, int rowCount)
				: base(property.PropertyType, rowCount, boundIndex, property.Name)
			{
				this.list = list;
				this.property = property;
				// The items may answer DBNull whatever the property type (a DataRowView does), so
				// the column is nullable.
				flags |= 1;
			}

			public override object GetValue(int row)
			{
				return property == null ? tabular.GetItem(sourceIndex, row) : property.GetValue(list[row]);
			}

			/// <summary>
			/// A tabular source gives the text of its cells itself.
			/// </summary>
			public override string GetString(int row, string nullText)
			{
				return property == null ? tabular.GetString(sourceIndex, row, nullText) : base.GetString(row, nullText);
			}

			internal override void SetValue(int row, object value)
			{
				if (property == null)
				{
					tabular.SetItem(sourceIndex, row, value);
				}
				else
				{
					property.SetValue(list[row], value);
				}
			}

			/// <summary>
			/// Clears the values of the rows, mapping them through the layout where it holds them.
			/// </summary>
			internal override void AssignRows(int start, int count, ISpanLayout layout)
			{
				for (int row = start; row < start + count; row++)
				{
					SetValue(row < layout.GetMappedCount() ? ((IOffsetProvider)layout).GetOffset(row) : row, null);
				}
			}
		}
	}
}
