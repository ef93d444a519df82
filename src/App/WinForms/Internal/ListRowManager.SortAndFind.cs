/*
 * Finds rows by key values, by find options or by a regular expression, and tracks per-row heights
 * and which rows are hidden. It also sorts the rows, resolves the columns named by the two binding
 * infos, and measures the layout. Most row work goes through displayOrder, which maps a display
 * position to a data position with GetOffset. Per-row heights in rowHeights and the ActiveFilters
 * set are keyed by data position, while anchorIndex, selectedIndex and the type-ahead row hold
 * display positions. A sort therefore swaps displayOrder and remaps those three indices.
 * MeasureLayout fills DefaultRowHeight and RowHeight, and the height getters fall back on them.
 */
namespace App.WinForms.Internal {
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using Almelix.WinForms.Common;
	using Almelix.WinForms.Data;
	using Almelix.WinForms.Drawing;
	using Almelix.WinForms.ListControls;

	internal partial class ListRowManager {
		/// <summary>
		/// Tests one bit (65536) of Flags; SetPendingSort sets or clears that same bit and leaves
		/// the other bits alone.
		/// </summary>
		internal bool IsPendingSort() {
			return (Flags & 65536) != 0;
		}

		internal void SetPendingSort(bool value) {
			if (value) {
				Flags |= 65536;
			}
			else {
				Flags &= ~65536;
			}
		}

		/// <summary>
		/// Detaches a column being removed from either binding role. The two checks are
		/// independent, so a column that is both BoundMemberColumn and BoundColumn loses both roles
		/// and both binding infos are reset.
		/// </summary>
		internal void ClearBoundColumn(ListColumn column) {
			if (BoundMemberColumn == column) {
				Properties.SetInt(ComponentKey.ActiveColumnIndex, column.Index, -1);
				BoundMemberColumn = null;
				BoundMemberInfo = new BindingMemberInfo(null);
			}

			if (BoundColumn == column) {
				Properties.SetInt(ComponentKey.BoundColumnIndex, column.Index);
				BoundColumn = null;
				BindingInfo = new BindingMemberInfo(null);
			}

			return;
		}

		/// <summary>
		/// Re-resolves both bound columns from their binding infos, after first clearing them so
		/// that a failed lookup leaves them null.
		/// </summary>
		internal void RebindBoundColumns() {
			ListColumn previous = BoundMemberColumn;

			BoundMemberColumn = null;
			BoundColumn = null;

			try {
				ListColumnCollection columns = columnCollection;
				string dataMember = this.GetDataMember();
				string field;
				string path;

				field = BoundMemberInfo.BindingField;
				if (ArgumentGuard.HasText(field) && this.GetDataSource() != null) {
					path = BoundMemberInfo.BindingPath;
					// Empty strings become null so that an empty data member and an empty binding
					// path compare equal in the test below.
					if (!ArgumentGuard.HasText(dataMember)) {
						dataMember = null;
					}
					if (!ArgumentGuard.HasText(path)) {
						path = null;
					}
					// A column is looked up only when the binding path names the same data member
					// as this list; otherwise the bound column stays null.
					if (dataMember == path) {
						for (int i = 0; i < columns.count; i++) {
							ListColumn column = columns[i];
							// Ordinal, case-sensitive match on BoundName, and the first matching
							// column wins.
							if (string.CompareOrdinal(column.BoundName, field) == 0) {
								BoundMemberColumn = column;
								break;
							}
						}
					}
				}

				// BindingInfo is resolved the same way into BoundColumn, but a change to
				// BoundColumn does not raise the changed event.
				field = BindingInfo.BindingField;
				if (ArgumentGuard.HasText(field) && this.GetDataSource() != null) {
					path = BindingInfo.BindingPath;
					if (!ArgumentGuard.HasText(dataMember)) {
						dataMember = null;
					}
					if (!ArgumentGuard.HasText(path)) {
						path = null;
					}
					if (dataMember == path) {
						for (int i = 0; i < columns.count; i++) {
							ListColumn column = columns[i];
							if (string.CompareOrdinal(column.BoundName, field) == 0) {
								BoundColumn = column;
								break;
							}
						}
					}
				}
			}
			finally {
				// The changed event fires from finally, so it is raised even if matching throws.
				// It fires only when BoundMemberColumn differs from its value before the call.
				if (BoundMemberColumn != previous) {
					owner.OnBoundItemChanged(EventArgs.Empty);
				}
			}

			return;
		}

		/// <summary>
		/// True when bit 2048 of stateFlags is set.
		/// </summary>
		internal bool IsHeaderVisible() {
			return (stateFlags & 2048) != 0;
		}

		/// <summary>
		/// Returns one bit per value set: bit i is set when FindSortedRow finds a row whose key
		/// columns hold values[*][i]. index supplies the row order searched, through
		/// RowPermutation, and must have exactly rowCount entries.
		/// </summary>
		internal BitArray GetRowMatches(int[] index, int[] colIndexes, Array[] values) {
			int valueCount = 0;
			IRowBuffer buffer = this.BuildSearchValues(index, colIndexes, values, ref valueCount);
			IOffsetProvider offsets = new RowPermutation(rowCount, index);
			BitArray matches = new BitArray(valueCount);
			for (int i = 0; i < valueCount; i++) {
				// Each pass searches the whole range for the buffer's current value set.
				// buffer.MoveToKeyAfter(i) then moves it to the next set, so bit i matches values[*][i].
				int row = RowSearch.FindSortedRow(rowCount, 0, rowCount, displayOrder, offsets, buffer, false);
				// Only a non-negative result counts as found; -2 and any other negative value
				// leave the bit clear.
				if (row >= 0) {
					matches.Set(i, true);
				}
				if (i < valueCount) {
					buffer.MoveToKeyAfter(i);
				}
			}
			// The buffer is reset once every value set has been searched.
			buffer.Reset();
			return matches;
		}

		/// <summary>
		/// Returns the first row in [startIndex, startIndex + count) that satisfies every FindInfo
		/// and the filters requested in options, as decided by RowSearch.FindRowIndex.
		/// </summary>
		internal int FindRow(FindOptions options, int startIndex, int count, params FindInfo[] findInfos) {
			EnsureRows();
			this.ValidateColumnInfos(findInfos);
			if (options != FindOptions.None) {
				this.ValidateFindOptions(options);
			}
			// ValidateRowRange takes count by reference, so the count passed on below may differ
			// from the caller's.
			this.ValidateRowRange(startIndex, ref count);
			IVisibilityTest matcher = this.BuildFindMatchers(findInfos);
			return RowSearch.FindRowIndex(rowCount, startIndex, count, options, matcher, ActiveFilters, Selection, checkStates, displayOrder);
		}

		/// <summary>
		/// Rejects option combinations that cannot be served before any search starts.
		/// </summary>
		private void ValidateFindOptions(FindOptions options) {
			// Casting -64 gives a mask of every bit from 64 upward. The enum check runs only when
			// one of those bits is set, so any mix of the low six bits passes this test.
			if ((options & (FindOptions)(-64)) != 0) {
				ArgumentGuard.CheckEnum(options, "options");
			}

			// Searching among selected rows only needs multi-select.
			if ((options & FindOptions.SelectedRowsOnly) != 0) {
				this.EnsureMultiSelect();
			}

			// At most one of the three check-state filters may be given. Each single filter needs
			// check states, and any combination of two or three reaches the default case.
			switch (options & (FindOptions.CheckedRowsOnly | FindOptions.IndeterminateRowsOnly | FindOptions.UncheckedRowsOnly)) {
				case FindOptions.None:
					break;
				case FindOptions.CheckedRowsOnly:
				case FindOptions.IndeterminateRowsOnly:
				case FindOptions.UncheckedRowsOnly:
					EnsureCheckStates();
					break;
				// EnsureCheckStates runs before the throw, so its own requirement is applied
				// first.
				default:
					EnsureCheckStates();
					throw new ArgumentOutOfRangeException("options", options, ImageResources.GetString(ResourceKeys.CheckStateOptionsMsg));
			}

			return;
		}

		/// <summary>
		/// Returns every row that satisfies the FindInfos and the filter options, as display
		/// positions mapped through displayOrder.
		/// </summary>
		internal int[] FindAllRows(FindOptions options, FindInfo[] findInfos) {
			EnsureRows();
			this.ValidateColumnInfos(findInfos);
			if (options != FindOptions.None) {
				this.ValidateFindOptions(options);
			}
			IVisibilityTest matcher = this.BuildFindMatchers(findInfos);
			IVisibilityTest filter = null;
			// The filter chain is built only when a filtering option is set. A true result from
			// BuildFilterChain ends the search with an empty array.
			if ((options & (FindOptions.CheckedRowsOnly | FindOptions.IgnoreFilteredRows | FindOptions.IndeterminateRowsOnly | FindOptions.SelectedRowsOnly | FindOptions.UncheckedRowsOnly)) != FindOptions.None && RowSearch.BuildFilterChain(rowCount, false, (options & FindOptions.IgnoreFilteredRows) != 0, (options & FindOptions.SelectedRowsOnly) != 0, (options & FindOptions.CheckedRowsOnly) != 0, (options & FindOptions.IndeterminateRowsOnly) != 0, (options & FindOptions.UncheckedRowsOnly) != 0, null, ActiveFilters, Selection, checkStates, ref filter)) {
				return new int[0];
			}

			// When a filter was built, it and the value matcher are joined in one
			// CompositeRowMatcher that holds both tests.
			if (filter != null) {
				matcher = new CompositeRowMatcher(2, new IVisibilityTest[] {
					filter,
					matcher
				});
			}

			BitSet found = new BitSet(rowCount);
			found.ApplyFilter(matcher, FilterOptions.None);
			// The result is the set of indices that GetClearIndices reports through displayOrder
			// after the matcher is applied to a BitSet of rowCount bits.
			int[] rows = found.GetClearIndices(displayOrder);
			found.Count();
			return rows;
		}

		/// <summary>
		/// Searches cells for text or a regex match, starting from colIndex and rowIndex. Both
		/// positions are validated first and passed on by reference, so FindMatchingCell can move
		/// them.
		/// </summary>
		internal bool FindByRegex(Regex regex, string text, bool displayText, FindOptions options, ref int colIndex, ref int rowIndex) {
			if (options != FindOptions.None) {
				this.ValidateFindOptions(options);
			}

			this.ValidateColumnBounds(colIndex);
			this.ValidateRowIndex(rowIndex);

			ListColumnCollection columns = columnCollection;

			// One string source per column; displayText picks what GetStringSource yields for each
			// one, and it is passed unchanged to the search.
			IDumpWriter[] writers = new IDumpWriter[columns.count];
			for (int i = 0; i < columns.count; i++) {
				writers[i] = columns.items[i].GetStringSource(displayText);
			}

			return RowSearch.FindMatchingCell(regex, text, columns.count, rowCount, ref colIndex, ref rowIndex, options, writers, ActiveFilters, Selection, checkStates, displayOrder);
		}

		/// <summary>
		/// Despite its name, finds and returns the row whose key columns hold one given value each,
		/// using the row order in index; nothing is written. It returns -1 when no row is found or
		/// when a value does not suit its column.
		/// </summary>
		internal int SetValues(int[] index, int[] colIndexes, object[] values) {
			EnsureRows();

			ListColumnCollection columns = columnCollection;

			// A null array is detected by catching the NullReferenceException from reading its
			// Length and is reported as ArgumentNullException.
			try {
				if (index.Length != rowCount) {
					throw new ArgumentOutOfRangeException("index", ImageResources.GetString(ResourceKeys.ArrayLengthMsg));
				}
			}
			catch (NullReferenceException) {
				throw new ArgumentNullException("index");
			}

			int count;
			try {
				count = colIndexes.Length;
				if (count == 0) {
					throw new ArgumentOutOfRangeException("colIndexes", ImageResources.GetString(ResourceKeys.ArrayContainsNoMembersMsg));
				}
			}
			catch (NullReferenceException) {
				throw new ArgumentNullException("colIndexes");
			}

			int i;
			for (i = 0; i < count; i++) {
				// Each column index must be below the column count. The "#" in the message becomes
				// the position in colIndexes, so a bad third element reports "2".
				if (colIndexes[i] >= columns.count) {
					string message = ImageResources.GetString(ResourceKeys.ColIndexesElementOutOfRangeMsg);
					message = message.Replace("#", ArgumentGuard.FormatInt32(i));

					throw new ArgumentOutOfRangeException("colIndexes", colIndexes[i], message);
				}
			}

			try {
				if (values.Length != count) {
					throw new ArgumentOutOfRangeException("values", ImageResources.GetString(ResourceKeys.ArrayLengthMsg));
				}
			}
			catch (NullReferenceException) {
				throw new ArgumentNullException("values");
			}

			IRowBuffer buffer = null;
			IRowBuffer[] buffers = null;
			if (count > 1) {
				buffers = new IRowBuffer[count];
			}

			for (i = 0; i < count; i++) {
				ColumnBase column = columns.items[colIndexes[i]].GetColumnData();

				// A value whose type does not fit its column ends the search with -1 instead of an
				// exception.
				if (!ArgumentGuard.IsInstanceOf(values[i], column)) {
					return -1;
				}

				buffer = column.GetCursorForValue(CursorOptions.ValueSearch, values[i]);

				if (count > 1) {
					buffers[i] = buffer;
				}
			}

			// With two or more key columns, the per-column cursors are combined into one
			// MultiKeyCursor; a single key uses its cursor directly.
			if (count > 1) {
				buffer = new MultiKeyCursor(count, buffers);
			}

			IOffsetProvider offsets = new RowPermutation(rowCount, index);

			int row = RowSearch.FindSortedRow(rowCount, 0, rowCount, displayOrder, offsets, buffer, false);

			// -2 from the search is folded into -1, so callers only see a row index or -1.
			if (row == -2) {
				row = -1;
			}

			buffer.Reset();

			return row;
		}

		/// <summary>
		/// Despite its name, returns row indices rather than heights: for each value set i, the row
		/// FindSortedRow finds for values[*][i], or -1 when the search returns -1 or -2.
		/// </summary>
		internal int[] GetRowHeightsForValues(int[] index, int[] colIndexes, Array[] values) {
			int valueCount = 0;
			IRowBuffer buffer = this.BuildSearchValues(index, colIndexes, values, ref valueCount);
			IOffsetProvider offsets = new RowPermutation(rowCount, index);
			int[] rows = new int[valueCount];
			for (int i = 0; i < valueCount; i++) {
				int row = RowSearch.FindSortedRow(rowCount, 0, rowCount, displayOrder, offsets, buffer, false);
				if (row == -2) {
					row = -1;
				}
				rows[i] = row;
				if (i < valueCount) {
					buffer.MoveToKeyAfter(i);
				}
			}
			buffer.Reset();
			return rows;
		}

		/// <summary>
		/// Validates the parallel arrays and builds one cursor that walks value sets in step. For
		/// values = { int[3], string[3] }, valueCount is 3, and each step pairs one int with one
		/// string.
		/// </summary>
		private IRowBuffer BuildSearchValues(int[] index, int[] colIndexes, Array[] values, ref int valueCount) {
			EnsureRows();

			try {
				if (index.Length != rowCount) {
					throw new ArgumentOutOfRangeException("index", ImageResources.GetString(ResourceKeys.ArrayLengthMsg));
				}
			}
			catch (NullReferenceException) {
				throw new ArgumentNullException("index");
			}

			int count;
			try {
				count = colIndexes.Length;
				if (count == 0) {
					throw new ArgumentOutOfRangeException("colIndexes", ImageResources.GetString(ResourceKeys.ArrayContainsNoMembersMsg));
				}
			}
			catch (NullReferenceException) {
				throw new ArgumentNullException("colIndexes");
			}

			try {
				if (values.Length != count) {
					throw new ArgumentOutOfRangeException("values", ImageResources.GetString(ResourceKeys.ArrayLengthMsg));
				}
			}
			catch (NullReferenceException) {
				throw new ArgumentNullException("values");
			}

			// The number of value sets comes from values[0]; every other array must have this same
			// length.
			valueCount = values[0].Length;
			if (valueCount == 0) {
				throw new ArgumentOutOfRangeException("values", ImageResources.GetString(ResourceKeys.ArrayContainsNoMembersMsg));
			}

			for (int i = 0; i < count; i++) {
				if (colIndexes[i] >= columnCollection.count) {
					string message = ImageResources.GetString(ResourceKeys.ColIndexesElementOutOfRangeMsg);
					message = message.Replace("#", ArgumentGuard.FormatInt32(i));

					throw new ArgumentOutOfRangeException("colIndexes", colIndexes[i], message);
				}

				if (values[i].Rank != 1) {
					throw new RankException(ImageResources.GetString(ResourceKeys.RankExceptionMsg));
				}

				// A length mismatch names the offending array, for example "values(1)".
				if (i > 0 && values[i].Length != valueCount) {
					throw new ArgumentOutOfRangeException("values(" + ArgumentGuard.FormatInt32(i) + ")", ImageResources.GetString(ResourceKeys.ArrayLengthMsg));
				}
			}

			IRowBuffer buffer = null;
			IRowBuffer[] buffers = null;
			if (count > 1) {
				buffers = new IRowBuffer[count];
			}

			for (int i = 0; i < count; i = checked(i + 1)) {
				ColumnBase column = columnCollection.items[colIndexes[i]].GetColumnData();

				// The element type of each value array is passed along with it, so
				// CreateSortedView can read the values as that type.
				buffer = column.CreateSortedView(values[i], values[i].GetType().GetElementType());

				if (count > 1) {
					buffers[i] = buffer;
				}
			}

			if (count > 1) {
				return new MultiKeyCursor(count, buffers);
			}

			return buffer;
		}

		/// <summary>
		/// Returns the height that rows without a stored height use, computed once and cached in
		/// RowHeight. A RowHeight of 0 is treated as not yet computed, and the calculation runs
		/// again on every call.
		/// </summary>
		internal int GetSharedRowHeight() {
			int height = RowHeight;
			if (height == 0) {
				height = this.GetPreferredRowHeight();
				// A negative preferred height is a line count. The height becomes lines × line
				// spacing + 4 + the widest border, so -2 with 15-pixel lines and a 1-pixel border
				// gives 2 × 15 + 4 + 1 = 35.
				if (height < 0) {
					int lineHeight = DefaultRowHeight;
					if (lineHeight == 0) {
						lineHeight = owner.GetFontLineSpacing();
						DefaultRowHeight = lineHeight;
					}
					height = checked((0 - height) * lineHeight + 4 + this.GetMaxBorderWidth());
				}
				RowHeight = height;
			}
			return height;
		}

		/// <summary>
		/// Drops every per-row height so that all rows fall back to the shared height, then has the
		/// owner update its metrics.
		/// </summary>
		internal void ClearRowHeights() {
			if (rowHeights != null) {
				rowHeights.Release();
				rowHeights = null;
				((ThemedControlBase)owner).UpdateMetrics();
			}
			return;
		}

		/// <summary>
		/// Returns the effective pixel height of a display row. Stored heights are read at the
		/// row's data position, so they follow the row through sorts.
		/// </summary>
		internal int GetRowHeight(int row) {
			this.ValidateRowIndex(row);
			if (rowHeights == null) {
				return this.GetSharedRowHeight();
			}
			int height = rowHeights.GetState(((IOffsetProvider)displayOrder).GetOffset(row));
			// A stored -11 means the row uses the shared height.
			if (height == -11) {
				return this.GetSharedRowHeight();
			}
			// Other negative values are line counts, converted with the same formula as
			// GetSharedRowHeight.
			if (height < 0) {
				int lineHeight = DefaultRowHeight;
				if (lineHeight == 0) {
					lineHeight = owner.GetFontLineSpacing();
					DefaultRowHeight = lineHeight;
				}
				return checked((0 - height) * lineHeight + 4 + this.GetMaxBorderWidth());
			}
			return height;
		}

		/// <summary>
		/// Returns the raw stored value without conversion: -11 when no per-row heights exist or
		/// the row has none, a negative line count, or a pixel height.
		/// </summary>
		internal int GetStoredRowHeight(int row) {
			this.ValidateRowIndex(row);
			if (rowHeights != null) {
				return rowHeights.GetState(((IOffsetProvider)displayOrder).GetOffset(row));
			}
			return -11;
		}

		/// <summary>
		/// Any active filter counts as a hidden row. Without filters or per-row heights, rows are
		/// hidden exactly when the shared height is 0.
		/// </summary>
		private bool HasHiddenRows() {
			if (ActiveFilters.Count() == 0) {
				if (rowHeights == null) {
					return RowHeight == 0;
				}
				return rowHeights.AnyFree(RowHeight == 0);
			}
			return true;
		}

		/// <summary>
		/// True when per-row heights exist or HasHiddenRows reports a hidden row.
		/// </summary>
		internal bool HasRowHeights() {
			if (rowHeights != null) {
				return true;
			}
			return HasHiddenRows();
		}

		/// <summary>
		/// An empty list, or one where every row is filtered, shows nothing. Otherwise the shared
		/// height and any per-row heights decide.
		/// </summary>
		private bool HasShownRows() {
			if (rowCount == 0) {
				return false;
			}
			int filteredCount = ActiveFilters.Count();
			if (filteredCount == rowCount) {
				return false;
			}
			if (rowHeights == null) {
				return RowHeight != 0;
			}
			if (filteredCount == 0) {
				return rowHeights.AnyUsed(RowHeight == 0);
			}
			return rowHeights.AnyUsedExcluding(RowHeight == 0, ActiveFilters);
		}

		/// <summary>
		/// Counts hidden rows in the inclusive display range [firstRow, lastRow]. When all rows are
		/// filtered or the shared height is 0 with no per-row heights, every row counts, so 2..5
		/// gives 4.
		/// </summary>
		private int CountHiddenRows(int firstRow, int lastRow) {
			int filteredCount = ActiveFilters.Count();
			if (filteredCount == rowCount) {
				return checked(lastRow - firstRow + 1);
			}
			if (rowHeights == null) {
				if (RowHeight == 0) {
					return checked(lastRow - firstRow + 1);
				}
				if (filteredCount == 0) {
					return 0;
				}
				return ActiveFilters.CountInRange(firstRow, lastRow, displayOrder);
			}
			if (filteredCount == 0) {
				return rowHeights.CountFree(firstRow, lastRow, RowHeight == 0, displayOrder);
			}
			return rowHeights.CountFreeOrExcluded(firstRow, lastRow, RowHeight == 0, displayOrder, ActiveFilters);
		}

		/// <summary>
		/// Hidden means filtered out, a stored height of 0, or the shared height when that is 0 and
		/// the row has no stored height (-11). The row is first mapped to its data position because
		/// the filter set and the heights are stored that way.
		/// </summary>
		protected bool IsRowHidden(int row) {
			row = ((IOffsetProvider)displayOrder).GetOffset(row);
			if (ActiveFilters.IsSet(row)) {
				return true;
			}
			if (rowHeights == null) {
				return RowHeight == 0;
			}
			int height = rowHeights.GetState(row);
			if (height == 0 || (height == -11 && RowHeight == 0)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the display row reached by counting count visible rows forward from startRow.
		/// </summary>
		internal int FindNthVisibleRow(int startRow, int count) {
			int filteredCount = ActiveFilters.Count();
			if (rowHeights == null) {
				if (filteredCount == 0) {
					// With no filters and no per-row heights every row is visible, so this is
					// plain arithmetic clamped to the last row: start 10, count 5 and 12 rows give
					// min(11, 14) = 11.
					return checked(Math.Min(rowCount - 1, startRow + (count - 1)));
				}
				return ActiveFilters.FindNthClear(startRow, count, displayOrder);
			}
			if (filteredCount == 0) {
				return rowHeights.FindUsed(startRow, count, RowHeight == 0, displayOrder);
			}
			return rowHeights.FindUsedExcluding(startRow, count, RowHeight == 0, displayOrder, ActiveFilters);
		}

		/// <summary>
		/// Same as FindNthVisibleRow but counting toward row 0.
		/// </summary>
		internal int FindNthVisibleRowBackward(int startRow, int count) {
			int filteredCount = ActiveFilters.Count();
			if (rowHeights == null) {
				if (filteredCount == 0) {
					// Clamped at 0, so start 3 with count 5 gives max(0, -1) = 0.
					return Math.Max(0, checked(startRow - (count - 1)));
				}
				return ActiveFilters.FindNthClearBackward(startRow, count, displayOrder);
			}
			if (filteredCount == 0) {
				return rowHeights.FindUsedBackward(startRow, count, RowHeight == 0, displayOrder);
			}
			return rowHeights.FindUsedBackwardExcluding(startRow, count, RowHeight == 0, displayOrder, ActiveFilters);
		}

		/// <summary>
		/// With no rows, 0 is returned directly instead of counting over the range 0..-1.
		/// </summary>
		protected int GetShownRowCount() {
			if (rowCount > 0) {
				return checked(rowCount - CountHiddenRows(0, rowCount - 1));
			}
			return 0;
		}

		/// <summary>
		/// Sets one row's height and returns whether its effective height changed. A height that
		/// CheckRowHeight rejects returns false and leaves everything as it was.
		/// </summary>
		internal bool HideRow(int row, int height) {
			this.ValidateRowIndex(row);
			if (!CheckRowHeight(height)) {
				return false;
			}
			// The per-row table is created on first use and then sized for all rows. This path
			// reports true without comparing heights.
			if (rowHeights == null) {
				rowHeights = new CellStateSet(rowCount);
				rowHeights.SetRange(row, row, displayOrder, height);
				return true;
			}
			// The effective height is read before and after, so a line-count value that converts
			// to the same pixels reports no change.
			int oldHeight = GetRowHeight(row);
			rowHeights.SetRange(row, row, displayOrder, height);
			return oldHeight != GetRowHeight(row);
		}

		/// <summary>
		/// Gives one height to count rows from startIndex. ValidateRowRange may adjust count, and a
		/// rejected height returns false.
		/// </summary>
		internal bool SetRowHeight(int startIndex, int count, int height) {
			this.ValidateRowRange(startIndex, ref count);
			if (!CheckRowHeight(height)) {
				return false;
			}
			if (rowHeights == null) {
				rowHeights = new CellStateSet(rowCount);
			}
			rowHeights.SetRange(startIndex, count, displayOrder, height);
			return true;
		}

		/// <summary>
		/// Copies heights[0..count) to the rows starting at startIndex. heights may be longer than
		/// count but not shorter.
		/// </summary>
		internal void SetRowHeights(int startIndex, int count, int[] heights) {
			this.ValidateRowsRange(startIndex, ref count);
			try {
				if (heights.Length < count) {
					throw new ArgumentOutOfRangeException("count");
				}
			}
			catch (NullReferenceException) {
				throw new ArgumentNullException("rowHeights");
			}
			for (int i = 0; i < count; i++) {
				// -11, which means the shared height, is the lowest value accepted; -12 at
				// position i fails with "#" replaced by i.
				if (heights[i] < -11) {
					string message = ImageResources.GetString(ResourceKeys.RowHeightsElementOutOfRangeMsg);
					message = message.Replace("#", ArgumentGuard.FormatInt32(i));
					throw new ArgumentOutOfRangeException("rowHeights", heights[i], message);
				}
			}
			if (rowHeights == null) {
				rowHeights = new CellStateSet(rowCount);
			}
			rowHeights.SetValues(startIndex, count, displayOrder, heights);
			return;
		}

		/// <summary>
		/// Gives the same height to each listed row, creating the per-row table when needed.
		/// </summary>
		internal bool HideRows(int[] rows, int height) {
			this.ValidateRows(rows);
			if (!CheckRowHeight(height)) {
				return false;
			}
			if (rowHeights == null) {
				rowHeights = new CellStateSet(rowCount);
			}
			rowHeights.SetAt(rows, displayOrder, height);
			return true;
		}

		/// <summary>
		/// Removes any sort so that display order equals data order again, and returns which of the
		/// current row and the selected index moved.
		/// </summary>
		internal ListRowStateChangedFlags ApplySortState() {
			ListRowStateChangedFlags changed = ListRowStateChangedFlags.None;
			// Nothing is done when the layout maps no rows.
			if (displayOrder.GetMappedCount() > 0) {
				changed |= ListRowStateChangedFlags.SortCleared;
				int row;
				if (anchorIndex != -1) {
					// Under an identity layout a display position equals its data position, so
					// each index becomes its current data position. If anchor 0 showed data row 7,
					// anchorIndex becomes 7 and CurrentRow is flagged.
					row = ((IOffsetProvider)displayOrder).GetOffset(anchorIndex);
					if (anchorIndex != row) {
						anchorIndex = row;
						changed |= ListRowStateChangedFlags.CurrentRow;
					}
				}
				row = Properties.GetInt(ComponentKey.TypeAheadRow, -1);
				if (row != -1) {
					row = ((IOffsetProvider)displayOrder).GetOffset(row);
					Properties.SetInt(ComponentKey.TypeAheadRow, row, -1);
				}
				this.ResetPendingState();
				if (selectedIndex != -1) {
					row = ((IOffsetProvider)displayOrder).GetOffset(selectedIndex);
					if (selectedIndex != row) {
						selectedIndex = row;
						changed |= ListRowStateChangedFlags.SelectedIndex;
					}
				}
				// The new layout is installed, then columns and selection are told about it; the
				// old layout is released last because OnSelectionChanged still gets it.
				columnCollection.ClearSortIndicators();
				ISpanLayout previous = displayOrder;
				displayOrder = Defaults.IdentityLayout;
				columnCollection.SetRowOrder(displayOrder);
				this.OnSelectionChanged(displayOrder, previous);
				((IOffsetProvider)previous).Release();
			}
			return changed;
		}

		/// <summary>
		/// Computes a sorted row order from the given keys and returns it without changing
		/// displayOrder or any index.
		/// </summary>
		internal int[] SortByIndexes(IndexInfo[] indexInfos) {
			EnsureRows();
			this.ValidateColumnInfos(indexInfos);
			// A single row returns { 0 } without building cursors.
			if (rowCount == 1) {
				return new int[1];
			}
			int count = indexInfos.Length;
			IRowBuffer buffer = null;
			IRowBuffer[] buffers = null;
			if (count > 1) {
				buffers = new IRowBuffer[count];
			}
			for (int i = 0; i < count; i++) {
				ListColumn column = columnCollection.items[indexInfos[i].colIndex];
				if (indexInfos[i].Type == 0) {
					// The first key preloads its values; every key compares dates as ticks, the same
					// as in SortByColumns.
					buffer = column.CreateRowBuffer(indexInfos[i].SortUIText, i == 0 ? CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues : CursorOptions.DateTimeAsTicks);
				}
				else {
					// A non-zero Type sorts the key with the caller's item comparison callback
					// instead of the column's own buffer.
					buffer = new ItemCallbackCursor(column.GetColumnData(), indexInfos[i].CompareItemsCallback);
				}
				if (count > 1) {
					buffers[i] = buffer;
				}
			}
			if (count > 1) {
				buffer = new MultiKeyCursor(count, buffers);
			}
			int[] order = RowSearch.GetSortedOrder(rowCount, buffer);
			buffer.Reset();
			return order;
		}

		/// <summary>
		/// Sorts by a caller's whole-row comparison. With zero or one row no cursor is built, and
		/// ApplySort restores the identity order.
		/// </summary>
		internal ListRowStateChangedFlags SortByCallback(CompareRowsCallback callback, bool ascending) {
			EnsureRows();
			ArgumentGuard.NotNull((object)callback, "callback");
			IRowBuffer buffer = null;
			if (rowCount > 1) {
				buffer = new RowCallbackCursor(callback, displayOrder);
			}
			return this.ApplySort(buffer, ascending);
		}

		/// <summary>
		/// Sorts by one or more columns and shows each key's direction on its column. The first key
		/// sets the overall direction.
		/// </summary>
		internal ListRowStateChangedFlags SortByColumns(SortInfo[] sortInfos) {
			EnsureRows();
			this.ValidateColumnInfos(sortInfos);
			int count = sortInfos.Length;
			IRowBuffer buffer = null;
			ListColumnCollection columns = columnCollection;
			// With zero or one row no cursor is built, so ApplySort restores the identity order
			// and no sort indicators are set.
			if (rowCount > 1) {
				IRowBuffer[] buffers = null;
				bool[] reversed = null;
				if (count > 1) {
					buffers = new IRowBuffer[count];
					reversed = new bool[count];
				}
				for (int i = 0; i < count; i++) {
					ListColumn column = columns.items[sortInfos[i].colIndex];
					if (sortInfos[i].Type == 0) {
						// First key: PreloadValues and DateTimeAsTicks; later keys: DateTimeAsTicks.
						buffer = column.CreateRowBuffer(sortInfos[i].SortUIText, i == 0 ? CursorOptions.DateTimeAsTicks | CursorOptions.PreloadValues : CursorOptions.DateTimeAsTicks);
					}
					else {
						buffer = new ItemCallbackCursor(column.GetColumnData(), sortInfos[i].CompareItemsCallback);
					}
					if (count > 1) {
						buffers[i] = buffer;
						// A key whose direction differs from the first key's compares the other way round.
						reversed[i] = sortInfos[i].Ascending != sortInfos[0].Ascending;
					}
				}
				// For keys (A ascending, B descending), reversed is { false, true } and ApplySort
				// sorts ascending.
				if (count > 1) {
					buffer = new MultiKeyCursor(count, buffers, reversed);
				}
			}
			ListRowStateChangedFlags changed = this.ApplySort(buffer, sortInfos[0].Ascending);
			// ApplySort clears every indicator first, so the indicators are set again here for
			// exactly the key columns.
			if (rowCount > 1) {
				buffer.Reset();
				for (int i = 0; i < count; i++) {
					if (sortInfos[i].Ascending) {
						columns.items[sortInfos[i].colIndex].InternalSetSortIndicator(SortIndicator.Ascending);
					}
					else {
						columns.items[sortInfos[i].colIndex].InternalSetSortIndicator(SortIndicator.Descending);
					}
				}
			}
			return changed;
		}

		/// <summary>
		/// Replaces displayOrder with a layout built from buffer, or with the identity layout when
		/// buffer is null. It keeps the current, type-ahead and selected rows on the same data rows
		/// and always reports SortCompleted.
		/// </summary>
		private ListRowStateChangedFlags ApplySort(IRowBuffer buffer, bool ascending) {
			ISpanLayout sorted;
			ISpanLayout previous = displayOrder;
			bool reversed = false;
			if (buffer == null) {
				sorted = Defaults.IdentityLayout;
			}
			else {
				sorted = ExplicitRowIndex.BuildSortedOrder(previous, rowCount, ascending, buffer, ref reversed);
			}
			// Indicators and pending state are cleared whichever branch follows.
			columnCollection.ClearSortIndicators();
			this.ResetPendingState();
			ListRowStateChangedFlags changed = ListRowStateChangedFlags.SortCompleted;
			int row;
			// BuildSortedOrder can report that the result is the previous order reversed. That
			// case goes to OnRowsReversed, displayOrder is not reassigned here, and each position
			// is mirrored.
			if (reversed) {
				this.OnRowsReversed();
				row = anchorIndex;
				if (row != -1) {
					// With 10 rows, anchor 2 becomes 10 - 1 - 2 = 7.
					row = checked(rowCount - 1 - row);
					if (row != anchorIndex) {
						anchorIndex = row;
						changed |= ListRowStateChangedFlags.CurrentRow;
					}
				}
				row = Properties.GetInt(ComponentKey.TypeAheadRow, -1);
				if (row != -1) {
					Properties.SetInt(ComponentKey.TypeAheadRow, checked(rowCount - 1 - row), -1);
				}
				row = selectedIndex;
				if (row != -1) {
					row = checked(rowCount - 1 - row);
					if (row != selectedIndex) {
						selectedIndex = row;
						changed |= ListRowStateChangedFlags.SelectedIndex;
					}
				}
			}
			else if (sorted != previous) {
				// The anchor, the type-ahead row and the selected index are each
				// mapped to a data position through the previous layout, then back to a display
				// position through the sorted one. This keeps the same rows current and selected
				// after the order changes.
				row = anchorIndex;
				if (row != -1) {
					row = sorted.IndexOf(((IOffsetProvider)previous).GetOffset(row));
					if (anchorIndex != row) {
						anchorIndex = row;
						changed |= ListRowStateChangedFlags.CurrentRow;
					}
				}
				row = Properties.GetInt(ComponentKey.TypeAheadRow, -1);
				if (row != -1) {
					row = sorted.IndexOf(((IOffsetProvider)previous).GetOffset(row));
					Properties.SetInt(ComponentKey.TypeAheadRow, row, -1);
				}
				row = selectedIndex;
				if (row != -1) {
					row = sorted.IndexOf(((IOffsetProvider)previous).GetOffset(row));
					if (selectedIndex != row) {
						selectedIndex = row;
						changed |= ListRowStateChangedFlags.SelectedIndex;
					}
				}
				// If the new layout equals the previous one, this block is skipped and no index
				// moves.
				displayOrder = sorted;
				columnCollection.SetRowOrder(sorted);
				this.OnSelectionChanged(displayOrder, previous);
				((IOffsetProvider)previous).Release();
			}
			return changed;
		}

		/// <summary>
		/// Returns the XML that ColumnsXmlWriter produces for the current columns.
		/// </summary>
		internal string GetColumnsXml() {
			ColumnsXmlWriter serializer = new ColumnsXmlWriter();
			return serializer.Write(columnCollection);
		}

		/// <summary>
		/// Always writes the columns' XML to xml. Returns false only for one unbound string column
		/// whose XML equals the default text below.
		/// </summary>
		internal bool HasCustomColumns(ref string xml) {
			ColumnsXmlWriter serializer = new ColumnsXmlWriter();
			xml = serializer.Write(columnCollection);
			if (columnCollection.count != 1) {
				return true;
			}
			if (columnCollection.count == 1) {
				if (columnCollection.items[0].BoundIndex != -1 || columnCollection.items[0].DataType != ArgumentGuard.StringType) {
					return true;
				}
			}
			string defaultXml = "<Columns><Column Index=\"0\" DataType=\"System.String\" /></Columns>";
			return !string.Equals(xml, defaultXml);
		}

		/// <summary>
		/// Clears bit 1 of stateFlags and the layout, stops the refresh timer, and puts every
		/// scroll offset at 0 and every row and column position at -1.
		/// </summary>
		protected virtual void ResetScrollState() {
			stateFlags &= ~1;
			if (RefreshTimer != null && RefreshTimer.Enabled) {
				RefreshTimer.Enabled = false;
			}
			this.ResetLayout();
			requestedLeftOffset = 0;
			leftColumnOffset = 0;
			requestedLeftColumn = -1;
			leftColumn = -1;
			requestedTopRow = -1;
			firstVisibleRow = -1;
			lastVisibleColumn = -1;
			lastVisibleRow = -1;
			// Type-ahead, resize and pending state are cleared only when Properties holds entries.
			if (Properties.Count > 0) {
				ClearTypeAhead();
				ClearResizeState();
				this.ResetPendingState();
			}
			return;
		}

		/// <summary>
		/// Recomputes column widths, the default line height, header heights and the shared row
		/// height. Later height lookups depend on DefaultRowHeight and RowHeight set here.
		/// </summary>
		protected void MeasureLayout() {
			this.ResetLayout();
			if (columnCollection.count > 0) {
				ComputeColumnWidths();
			}
			// The owner's own Graphics is used when it has one; otherwise one is created and
			// disposed in the finally block.
			Graphics graphics = owner.GetGraphics();
			if (graphics == null) {
				graphics = owner.CreateGraphics();
			}
			try {
				DefaultRowHeight = FontMeasure.LineSpacing(owner.Font, graphics);
				if (this.GetColumnHeaders()) {
					GroupHeaderHeight = this.GetGroupHeaderHeight();
					HeaderRowHeight = this.GetHeaderHeight();
					Font font;
					int lineHeight;
					// Negative header heights are line counts: lines × the font's line spacing +
					// 4, without the border term used for rows. Each falls back to
					// DefaultRowHeight when its font is null.
					if (GroupHeaderHeight < 0) {
						font = this.HeaderFont;
						if (font == null) {
							lineHeight = DefaultRowHeight;
						}
						else {
							lineHeight = FontMeasure.LineSpacing(font, graphics);
						}
						GroupHeaderHeight = checked((0 - GroupHeaderHeight) * lineHeight + 4);
					}
					if (HeaderRowHeight < 0) {
						font = this.ItemFont;
						if (font == null) {
							lineHeight = DefaultRowHeight;
						}
						else {
							lineHeight = FontMeasure.LineSpacing(font, graphics);
						}
						HeaderRowHeight = checked((0 - HeaderRowHeight) * lineHeight + 4);
					}
				}
			}
			finally {
				// Only a Graphics created above is disposed, never the owner's.
				if (graphics != null && graphics != owner.GetGraphics()) {
					graphics.Dispose();
				}
			}
			RowHeight = this.GetPreferredRowHeight();
			// A preferred row height of -1 with 13-pixel lines becomes 13 + 4 + the widest border.
			if (RowHeight < 0) {
				RowHeight = checked((0 - RowHeight) * DefaultRowHeight + 4 + this.GetMaxBorderWidth());
			}
			return;
		}

		/// <summary>
		/// Fills ColumnWidths from each column's actual width. A width of -1 marks a column that
		/// zero width, a collapsed group or a show/hide button hides.
		/// </summary>
		private void ComputeColumnWidths() {
			ListColumnCollection columns = columnCollection;
			int count = columns.count;
			int last = checked(count - 1);
			ColumnWidths = ArgumentGuard.RentIntArray(count);
			int groupStart = 0;
			// Group indexes are recorded only when column headers are shown and the group header
			// height is non-zero.
			bool grouped = this.GetColumnHeaders() && this.GetGroupHeaderHeight() != 0;
			for (int i = 0; i <= last; i++) {
				ListColumn column = columns.items[i];
				ColumnWidths[i] = column.ActualWidth;
				if (ColumnWidths[i] == 0) {
					ColumnWidths[i] = -1;
				}
				if (grouped) {
					if (column.GroupHeaderSettings != null) {
						groupStart = i;
					}
					// GroupColumnIndexes[i] holds the index of the latest column at or before i
					// that has group header settings. Entries are written only once that index is
					// above zero.
					if (groupStart > 0) {
						if (GroupColumnIndexes == null) {
							GroupColumnIndexes = ArgumentGuard.RentIntArray(count);
						}
						GroupColumnIndexes[i] = groupStart;
					}
				}
			}

			// Each active group show/hide button hides the columns of the next itemCount groups,
			// while its own group's columns are not compared and stay. With itemCount 1, meeting
			// the next group start takes remaining to 0 and hides that group, and the group after
			// it takes remaining to -1 and stops.
			if (GroupColumnIndexes != null) {
				for (int i = 0; i <= last; i++) {
					if (i == GroupColumnIndexes[i]) {
						ListGroupHeaderSettings settings = columns.items[i].GroupHeaderSettings;
						if (settings != null) {
							ShowHideButton button = settings.ShowHideButton;
							if (button != null && button.Active) {
								int remaining = button.itemCount;
								for (int j = i + 1; j <= last; j++) {
									if (i < GroupColumnIndexes[j]) {
										if (j == GroupColumnIndexes[j]) {
											remaining--;
											if (remaining == -1) {
												break;
											}
										}
										ColumnWidths[j] = -1;
									}
								}
							}
						}
					}
				}
			}

			int[] spans = null;
			for (int i = 0; i <= last; i++) {
				ShowHideButton button = columns.items[i].ShowHideButton;
				if (button != null) {
					if (spans == null) {
						spans = ArgumentGuard.RentIntArray(count);
					}
					// A column button spans at most the columns left after it: with last 5, i 4
					// and itemCount 3, the span is 1.
					spans[i] = Math.Min(button.itemCount, last - i);
					// A hidden button records its span in ItemIndexes and marks the spanned
					// columns after it as -1.
					if (spans[i] != 0 && button.hiddenFlag) {
						if (ItemIndexes == null) {
							ItemIndexes = ArgumentGuard.RentIntArray(count);
						}
						ItemIndexes[i] = spans[i];
						for (int j = i + 1; j <= i + spans[i]; j++) {
							ColumnWidths[j] = -1;
						}
					}
				}
			}

			// Column sets are assigned only for more than one column-set row, using the spans just
			// computed.
			if (ColumnSetRows > 1) {
				this.AssignColumnSets(count, last, spans);
			}
			ArgumentGuard.ReturnArray(spans);
			return;
		}
	}
}
