namespace App.WinForms.Internal
{
	using System;
	using Almelix.WinForms.Data;
	using App.WinForms.Internal;
	using Almelix.WinForms.ListControls;
	using System.IO;
	using SysWF = System.Windows.Forms;
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// The base logic of the <see cref="ListControlBase"/> class.
	/// </summary>
	internal partial class ListRowManager
	{
		/// <summary>
		/// For toggling selection of list rows.
		/// </summary>
		internal ListRowStateChangedFlags SetRowsSelected( int[] rows, bool selected )
		{
			// Several rows can only be set in a multi-select mode, and every index is checked
			// before any bit changes, so a bad index leaves the selection untouched.
			EnsureMultiSelect();

			// validate all rows first to make sure none are outside
			// the range of the row count

			ValidateRows( rows );

			// then change the selection state of the rows

			int count = rows.Length, index;
			ISpanLayout order = displayOrder;
			bool changed = false;

			// There are 2 types of orders upon which we can index the selection
			// vector; the original order and the order that exists
			// after applying a sort.

			if ( order.GetCount() == 0 )
			{
				for ( index = 0; index < count; index++ )
				{
					changed |= Selection.SetBit( rows[ index ], selected );
				}
			}
			else
			{
				for ( index = 0; index < count; index++ )
				{
					changed |= Selection.SetBit( ( (IOffsetProvider)order ).GetOffset( rows[ index ] ), selected );
				}
			}

			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			if ( changed )
			{
				_changes |= ListRowStateChangedFlags.SelectedRows;

				// The selected index always follows the first selected row in display order, so it
				// is recomputed whenever any bit changed.
				index = Selection.FindFirst( displayOrder );
				if ( selectedIndex != index )
				{
					selectedIndex = index;
					_changes |= ListRowStateChangedFlags.SelectedIndex;
				}
			}

			return _changes;
		}

		/// <summary>
		/// Changes the selected row on behalf of the user.
		/// </summary>
		internal void SelectRowFromUser( int row, ListUserAction action )
		{
			this.SelectRowWithKeys( row, action, '\0', SysWF.Keys.None, false );
		}

		/// <summary>
		/// Changes the selected row on behalf of the user and notifies the owner.
		/// </summary>
		internal void SelectRowWithKeys( int row, ListUserAction action, char keyChar, SysWF.Keys keyData, bool scrollToRow )
		{
			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			// A row of -1 clears the selection instead of selecting a row.
			if ( row == -1 )
			{
				if ( selectedIndex != -1 )
				{
					_changes |= SetRowSelected( selectedIndex, false );
				}
			}
			else
			{
				_changes |= SetRowSelected( row, true );
			}

			// After the selection changes, the current row follows the selected index.
			if ( selectedIndex != -1 && SetCurrentRowCore( selectedIndex ) )
			{
				// (re-)enforce current item to be inside current item view

				this.FocusRectVisible();

				_changes |= ListRowStateChangedFlags.CurrentRow;
			}

			// The owner is notified only when some state changed.
			if ( _changes != ListRowStateChangedFlags.None )
			{
				// Scrolling happens only when asked for and only when the selected index actually
				// moved.
				if (
					scrollToRow &&
					( _changes & ListRowStateChangedFlags.SelectedIndex ) != 0
					)
				{
					ScrollToFocusedRow();
				}

				owner.ReportChange( null, _changes, action, keyChar, keyData, false, false );
			}
		}

		/// <summary>
		/// Selects the row, validating it first, and notifies the owner when necessary.
		/// </summary>
		internal void SelectRow( int row )
		{
			EnsureSelectable();

			ValidateRowIndex( row );

			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			if ( selectedIndex != row )
			{
				selectedIndex = row;
				_changes |=
					ListRowStateChangedFlags.SelectedIndex |
					ListRowStateChangedFlags.SelectedRows;

				if ( Selection != null )
				{
					// first reset the vector from the previous operation

					Selection.TryClear();

					// and then apply the new selection

					Selection.SetBit( ( (IOffsetProvider)displayOrder ).GetOffset( row ), true );
				}
			}
			else
			{
				// Picking the already selected row still collapses a multi-row selection down to
				// that single row.
				if ( this.GetSelectedCount() > 1 )
				{
					_changes |= ListRowStateChangedFlags.SelectedRows;

					Selection.TryClear();
					Selection.SetBit( ( (IOffsetProvider)displayOrder ).GetOffset( row ), true );
				}
			}

			if ( _changes != ListRowStateChangedFlags.None )
			{
				owner.ReportChange( null, _changes, false, false );
			}
		}

		/// <summary>
		/// The number of checked rows.
		/// </summary>
		internal int CheckedRowCount2
		{
			get
			{
				EnsureCheckStates();
				return checkStates.Count();
			}
		}

		internal void ValidateColumnIndex( int column )
		{
			if ( column < 0 || column >= columnCollection.columnCount )
			{
				throw new ArgumentOutOfRangeException( "anyColInGroup" );
			}
		}

		private void EnsureCheckStates()
		{
			// Check states are only kept when the list control is
			// set up to show them.

			if ( checkStates == null )
			{
				throw new InvalidOperationException( ImageResources.GetString( ResourceKeys.CheckedListFalseMsg ) );
			}
		}

		private void ValidateColumnInfos( ColInfo[] info )
		{
			int count;
			try
			{
				count = info.Length;
				if ( count == 0 )
				{
					throw new ArgumentOutOfRangeException(
						"info",
						ImageResources.GetString( ResourceKeys.ArrayContainsNoMembersMsg )
						);
				}
			}
			catch ( NullReferenceException )
			{
				throw new ArgumentNullException( "info" );
			}

			// Each element must be non-null and name an existing column. The '#' in the message is
			// replaced with the position of the bad element.
			for ( int index = 0; index < count; index++ )
			{
				if ( info[ index ] == null )
				{
					string message = ImageResources.GetString( ResourceKeys.InfoElementNullMsg );
					message = message.Replace(
						"#",
						ArgumentGuard.ToInvariantString( index )
						);
					throw new ArgumentNullException( "info", message );
				}
				else if ( info[ index ].colIndex >= columnCollection.columnCount )
				{
					string message = ImageResources.GetString( ResourceKeys.InfoElementOutOfRangeMsg );
					message = message.Replace(
						"#",
						ArgumentGuard.ToInvariantString( index )
						);
					throw new ArgumentOutOfRangeException( "info", info[ index ].colIndex, message );
				}
			}
		}

		internal void EnsureReady()
		{
			if ( !IsLaidOut() )
			{
				throw new InvalidOperationException(
					ImageResources.GetString( ResourceKeys.ControlNotReadyMsg )
					);
			}
		}

		/// <summary>
		/// Validates 'firstRow' and 'lastRow' against the row count.
		/// </summary>
		private void ValidateRowRange( int firstRow, ref int lastRow )
		{
			if ( firstRow < 0 || firstRow >= rowCount )
			{
				throw new ArgumentOutOfRangeException( "row1" );
			}

			// A lastRow of -1 means up to the last row; with 10 rows and firstRow 3 it becomes 9.
			if ( lastRow == -1 )
			{
				lastRow = rowCount - 1;
			}

			if ( lastRow < firstRow || lastRow >= rowCount )
			{
				throw new ArgumentOutOfRangeException( "row2" );
			}
		}

		private bool CheckRowHeight( int height )
		{
			if ( height < -11 )
			{
				throw new ArgumentOutOfRangeException(
					"rowHeights",
					height,
					ImageResources.GetString( ResourceKeys.ArgGreaterThanOrEqualMinus11Msg )
					);
			}

			// Heights below -11 are rejected. The result is false only for exactly -11 when no
			// row-height store exists.
			return height != -11 || rowHeights != null;
		}

		private void ValidateRows( int[] rows )
		{
			if ( rowCount == 0 )
			{
				throw new InvalidOperationException(
					ImageResources.GetString( ResourceKeys.NoRowsMsg )
					);
			}

			// ArgumentOutOfRangeException is thrown when the array contains a number 
			// that does not represent a zero-based index to a row in the control.
			int count;
			try
			{
				count = rows.Length;
				if ( count == 0 )
				{
					throw new ArgumentOutOfRangeException(
						"rows",
						ImageResources.GetString( ResourceKeys.ArrayContainsNoMembersMsg )
						);
				}
			}
			catch ( NullReferenceException )
			{
				throw new ArgumentNullException( "rows" );
			}

			// The whole array is checked before the caller changes anything; the '#' in the
			// message becomes the position of the bad element.
			for ( int index = 0; index < count; index++ )
			{
				if ( rows[ index ] < 0 || rows[ index ] >= rowCount )
				{
					string message = ImageResources.GetString( ResourceKeys.RowsElementOutOfRangeMsg );
					message = message.Replace(
						"#",
						ArgumentGuard.ToInvariantString( index )
						);
					throw new ArgumentOutOfRangeException( "rows", rows[ index ], message );
				}
			}
		}

		/// <summary>
		/// Checks if there are any rows in the current view.
		/// </summary>
		internal void EnsureRows()
		{
			if ( rowCount == 0 )
			{
				throw new InvalidOperationException(
					ImageResources.GetString( ResourceKeys.NoRowsMsg )
					);
			}
		}

		internal void ValidateColumnBounds( int column )
		{
			if ( column < 0 || column >= columnCollection.columnCount )
			{
				throw new ArgumentOutOfRangeException( "col" );
			}
		}

		/// <summary>
		/// Validates 'row' against the row count.
		/// </summary>
		internal void ValidateRowIndex( int row )
		{
			if ( row < 0 || row >= rowCount )
			{
				throw new ArgumentOutOfRangeException( "row" );
			}
		}

		internal void EnsureSelectable()
		{
			if ( selectionMode == SysWF.SelectionMode.None )
			{
				throw new InvalidOperationException(
					ImageResources.GetString( ResourceKeys.SelectionModeNoneMsg )
					);
			}
		}

		private void EnsureMultiSelect()
		{
			if ( selectionMode == SysWF.SelectionMode.None )
			{
				throw new InvalidOperationException(
					ImageResources.GetString( ResourceKeys.SelectionModeNoneMsg )
					);
			}

			if ( selectionMode == SysWF.SelectionMode.One )
			{
				throw new InvalidOperationException(
					ImageResources.GetString( ResourceKeys.SelectionModeOneMsg )
					);
			}
		}

		/// <summary>
		/// Validates 'startIndex' and 'count'.
		/// </summary>
		private void ValidateRowsRange( int startIndex, ref int count )
		{
			if ( rowCount == 0 )
			{
				throw new InvalidOperationException( ImageResources.GetString( ResourceKeys.NoRowsMsg ) );
			}

			// ArgumentOutOfRangeException is thrown if startIndex does not denote a
			// valid index to a row in the control.
			if ( startIndex < 0 || startIndex >= rowCount )
			{
				throw new ArgumentOutOfRangeException( "startIndex" );
			}

			// ArgumentOutOfRangeException is thrown if count is less than zero or if
			// count plus startIndex identifies a position that is beyond the last
			// row in the control.
			if ( count == -1 )
			{
				count = rowCount - startIndex;
			}
			ArgumentGuard.CheckNotNegative( count, "count" );

			if ( ( startIndex + count ) > rowCount )
			{
				throw new ArgumentOutOfRangeException( "count" );
			}
		}

		/// <summary>
		/// Resets the row collection to the given number of rows.
		/// </summary>
		internal void ResetRows( int count, bool keepColumns )
		{
			// ArgumentOutOfRangeException is thrown when the value is less than zero.
			if ( count < 0 )
			{
				throw new ArgumentOutOfRangeException(
					"rows",
					count,
					ImageResources.GetString( ResourceKeys.ArgGreaterThanOrEqual0Msg )
					);
			}

			// Pending work is cancelled and the data source detached before the columns are
			// released, so nothing reaches the released column collection.
			ResetScrollState();

			DetachSource( true );

			columnCollection.Release();
			columnCollection = null;

			if ( count > 0 && owner.Focused )
			{
				anchorIndex = 0;
			}
			else
			{
				anchorIndex = -1;
			}

			BoundMemberColumn = null;
			BoundMemberInfo = new SysWF.BindingMemberInfo( null );
			BoundColumn = null;
			BindingInfo = new SysWF.BindingMemberInfo( null );

			Properties.Remove( ComponentKey.BoundColumnIndex );
			Properties.Remove( ComponentKey.ActiveColumnIndex );

			ISpanLayout previous = displayOrder;

			// The empty order is installed before the previous one is released, so displayOrder
			// never refers to a released order.
			displayOrder = Defaults.EmptyRowOrder;
			( (IOffsetProvider)previous ).Release();

			if ( Properties.Count > 0 )
			{
				ClearTypeAhead();
				this.ResetPendingState();
			}

			selectedIndex = -1;

			// While the list is being filled we only save the new row count;
			// otherwise the internal structures are reset or re-created.

			if ( owner.IsFilling() )
			{
				Properties.SetInt( ComponentKey.PendingRowCount, count );
			}
			else
			{
				if ( checkStates != null )
				{
					// resize or recreate check-state vector,
					// depending of the number of rows in the new data set

					if ( count == rowCount )
					{
						checkStates.Clear();
					}
					else
					{
						checkStates.Release();
						checkStates = new CheckStateStore( count );
					}
				}

				// resize or recreate filter-vector,
				// depending of the number of rows in the new data set

				if ( count == rowCount )
				{
					ActiveFilters.TryClear();
				}
				else
				{
					ActiveFilters.Release();
					ActiveFilters = new BitSet( count );
				}

				if ( rowHeights != null )
				{
					rowHeights.Release();
					rowHeights = null;
				}

				// resize or recreate selection-vector,
				// depending of the number of rows in the new data set

				if ( Selection != null )
				{
					if ( count == rowCount )
					{
						Selection.TryClear();
					}
					else
					{
						Selection.Release();
						Selection = new BitSet( count );
					}
				}

				objectCache = null;
				rowCache = null;
				// rowCount is assigned last because the vector branches above compare against the
				// old count.
				rowCount = count;
			}

			// If the caller asked to keep the columns, the column structure
			// is rebuilt for the new rows. If not, we just create an empty one.

			if ( keepColumns )
			{
				// When filling, rowCount still holds the old count here, not the pending one.
				columnCollection = new ListColumnCollection(
					owner,
					rowCount,
					displayOrder,
					true
					);
			}
			else
			{
				columnCollection = new ListColumnCollection( owner );
			}
		}

		/// <summary>
		/// Returns the column collection contained in the current view.
		/// </summary>
		internal ListColumnCollection Columns
		{
			get
			{
				return columnCollection;
			}
		}

		/// <summary>
		/// The index of the row that contains the current item
		/// in the current row view.
		/// </summary>
		internal int CurrentRow()
		{
			return anchorIndex;
		}

		/// <summary>
		/// Sets the index of the row that contains the current item
		/// in the current row view.
		/// </summary>
		internal void SetCurrentItemRow( int value )
		{
			if ( value < -1 || ( value != -1 && value >= rowCount ) )
			{
				throw new ArgumentOutOfRangeException( "value" );
			}

			if ( SetCurrentRowCore( value ) )
			{
				// (re-)enforce current item to be inside current item view

				this.FocusRectVisible();

				value = anchorIndex;
				if ( value != -1 && firstShownRow != -1 )
				{
					this.ApplyTopRow(
						this.GetScrollTargetRow( value )
						);
				}

				owner.ReportChange( null, ListRowStateChangedFlags.CurrentRow, false, false );
			}
		}

		protected virtual int GetFocusedRow()
		{
			return anchorIndex;
		}

		/// <summary>
		/// Returns the number of rows in the current row view.
		/// </summary>
		internal int RowCount
		{
			get
			{
				// While filling, the pending count is reported instead of the stored count.
				if ( owner.IsFilling() )
				{
					// we are currently in the process of filling the list

					return Properties.GetInt( ComponentKey.PendingRowCount );
				}

				return rowCount;
			}
		}

		/// <summary>
		/// Returns the row order of the current view.
		/// </summary>
		internal ISpanLayout RowOrder
		{
			get
			{
				return displayOrder;
			}
		}

		/// <summary>
		/// Converts a row index from the data store order to the presented order.
		/// </summary>
		internal int ToDisplayRow( int dataRow )
		{
			return displayOrder.IndexOf( dataRow );
		}

		/// <summary>
		/// To perform insertion of rows.
		/// </summary>
		internal ListRowStateChangedFlags InsertRows( int row, int count )
		{
			if ( row < 0 || row > rowCount )
			{
				throw new ArgumentOutOfRangeException( "row" );
			}

			ArgumentGuard.CheckNotNegative( count, "count" );

			// While the list is being filled we merely store the row count
			// to be added, and leave the function at that.

			if ( owner.IsFilling() )
			{
				// While filling, insertions add to the pending count and nothing else changes.
				Properties.SetInt(
					ComponentKey.PendingRowCount,
					Properties.GetInt( ComponentKey.PendingRowCount ) + count
					);

				return ListRowStateChangedFlags.None;
			}

			// Appending at the end is handled as growing the row count.
			if ( row == rowCount )
			{
				return TruncateRows( rowCount + count );
			}

			this.ResetLayout();

			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			// update all row vectors to make room for the new rows
			if ( checkStates != null ) checkStates.InsertRange( row, count );

			ActiveFilters.InsertGap( row, count );

			if ( rowHeights != null ) rowHeights.Extend( row, count );
			if ( Selection != null ) Selection.InsertGap( row, count );
			if ( objectCache != null ) objectCache.SetPair( row, count );

			if ( rowCache != null ) rowCache.SetPair( row, count );

			// insert the new rows into the row order

			if ( row < displayOrder.GetCount() )
			{
				IdentityRowIndex _identity = displayOrder as IdentityRowIndex;
				if ( _identity != null )
				{
					displayOrder = new ExplicitRowIndex( _identity );
					columnCollection.SetRowOrder( displayOrder );
				}

				displayOrder.InsertRows( row, count );
			}

			columnCollection.InsertRows( row, count );
			rowCount += count;
			this.OnColumnResized( row, count );

			// the current and selected rows will have their index values
			// updated to reflect the new order 
			if ( anchorIndex >= row )
			{
				anchorIndex += count;
				_changes |= ListRowStateChangedFlags.CurrentRow;
			}

			if ( Properties.Count > 0 )
			{
				ClearTypeAhead();
				this.ResetPendingState();
			}

			// The selected index shifts the same way as the current row.
			if ( selectedIndex >= row )
			{
				selectedIndex += count;
				_changes |= ListRowStateChangedFlags.SelectedIndex;
			}

			return _changes;
		}

		/// <summary>
		/// Returns the <see cref="ListColumn"/> at position 'column' in the current 
		/// column collection.
		/// </summary>
		internal ListColumn GetColumn( int column )
		{
			return columnCollection[ column ];
		}

		/// <summary>
		/// Returns the value of the cell at position 'row' in the <see cref="ListColumn"/> at
		/// position 'column' of the current column collection.
		/// </summary>
		internal object this[ int column, int row ]
		{
			get
			{
				return columnCollection[ column ][ row ];
			}
		}

		/// <summary>
		/// Returns the cached <see cref="ListRow"/> for a row.
		/// </summary>
		internal ListRow GetRow( int row )
		{
			ValidateRowIndex( row );

			// The row cache is created on first use, and each ListRow is built once per index and
			// reused.
			if ( rowCache == null )
			{
				rowCache = new ColumnViewCache(
					typeof( ListRow ),
					rowCount,
					null
					);
			}

			ListRow _row = rowCache.GetValue( row ) as ListRow;
			if ( _row == null )
			{
				_row = new ListRow(
					owner,
					row
					);
				rowCache.SetValue( row, _row );
			}
			return _row;
		}

		/// <summary>
		/// Returns a <see cref="ListRowRange"/> containing all of the rows in the
		/// current row view.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// Current row collection is empty
		/// </exception>
		internal ListRowRange GetAllRows()
		{
			EnsureRows();
			return new ListRowRange(
				owner,
				0,
				rowCount - 1
				);
		}

		/// <summary>
		/// Returns a <see cref="ListRowRange"/> containing all or part of the rows in the
		/// current row view.
		/// </summary>
		internal ListRowRange GetRowRange( int firstRow, int lastRow )
		{
			ValidateRowRange( firstRow, ref lastRow );

			return new ListRowRange( owner, firstRow, lastRow );
		}

		/// <summary>
		/// To perform moving of a row.
		/// </summary>
		internal ListRowStateChangedFlags MoveRows( int target, int source )
		{
			// Both offsets are read before the row order is changed below, because the vectors and
			// columns are addressed by physical offset.
			int targetOffset = ( (IOffsetProvider)displayOrder ).GetOffset( target );
			int sourceOffset = ( (IOffsetProvider)displayOrder ).GetOffset( source );

			if ( checkStates != null ) checkStates.MoveItem( targetOffset, sourceOffset );

			ActiveFilters.MoveBit( targetOffset, sourceOffset );

			if ( rowHeights != null ) rowHeights.MoveItem( targetOffset, sourceOffset );
			if ( Selection != null ) Selection.MoveBit( targetOffset, sourceOffset );
			if ( objectCache != null ) objectCache.OnRangeChanged( target, source );

			if ( rowCache != null ) rowCache.OnRangeChanged( target, source );

			// update the row order

			if ( target < displayOrder.GetCount() || source < displayOrder.GetCount() )
			{
				IdentityRowIndex _identity = displayOrder as IdentityRowIndex;
				if ( _identity != null )
				{
					displayOrder = new ExplicitRowIndex( _identity );
					columnCollection.SetRowOrder( displayOrder );
				}

				displayOrder.MoveRow( rowCount, target, source );
			}

			columnCollection.MoveRow( targetOffset, sourceOffset );

			return ApplyRowMove( target, source );
		}

		/// <summary>
		/// Updates the current and selected row after a row was moved
		/// from 'source' to 'target'.
		/// </summary>
		private ListRowStateChangedFlags ApplyRowMove( int target, int source )
		{
			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			this.OnIndexChanged( target, source );

			// the current row updates its position

			int _index = anchorIndex;
			if ( _index != -1 )
			{
				if ( _index == source )
				{
					_index = target;
					_changes |= ListRowStateChangedFlags.CurrentRow;
				}
				else if ( target < source )
				{
					if ( _index >= target && _index < source )
					{
						_index++;
						_changes |= ListRowStateChangedFlags.CurrentRow;
					}
				}
				else
				{
					if ( _index > source && _index <= target )
					{
						_index--;
						_changes |= ListRowStateChangedFlags.CurrentRow;
					}
				}

				anchorIndex = _index;
			}

			if ( Properties.Count > 0 )
			{
				ClearTypeAhead();
				this.ResetPendingState();
			}

			// the selected row updates its position

			_index = selectedIndex;
			if ( _index != -1 )
			{
				if ( _index == source )
				{
					_index = target;
					_changes |= ListRowStateChangedFlags.SelectedIndex;
				}
				else if ( target < source )
				{
					if ( _index >= target && _index < source )
					{
						_index++;
						_changes |= ListRowStateChangedFlags.SelectedIndex;
					}
				}
				else
				{
					if ( _index > source && _index <= target )
					{
						_index--;
						_changes |= ListRowStateChangedFlags.SelectedIndex;
					}
				}
				selectedIndex = _index;
			}

			return _changes;
		}

		/// <summary>
		/// To perform moving of a row in the row order.
		/// </summary>
		internal ListRowStateChangedFlags FillRows( int target, int source )
		{
			// With no order yet, an explicit order over all rows is created so the move can be
			// recorded in it.
			if ( displayOrder.GetCount() == 0 )
			{
				displayOrder = new ExplicitRowIndex( rowCount );
				columnCollection.SetRowOrder( displayOrder );
			}
			else
			{
				IdentityRowIndex _identity;

				_identity = displayOrder as IdentityRowIndex;
				if ( _identity != null )
				{
					displayOrder = new ExplicitRowIndex( _identity );
					columnCollection.SetRowOrder( displayOrder );
				}
			}

			displayOrder.MoveDisplayPosition(
				rowCount,
				target,
				source
				);

			return this.ApplyRowMove( target, source );
		}

		/// <summary>
		/// To perform deletion of rows.
		/// </summary>
		internal ListRowStateChangedFlags RemoveRows( int start, int count )
		{
			this.ValidateRowIndex( start );
			ArgumentGuard.CheckNotNegative( count, "count" );

			if ( start + count > rowCount )
			{
				throw new ArgumentOutOfRangeException( "count" );
			}

			if ( owner.IsFilling() )
			{
				// While the list is being filled we merely store the row count
				// to be removed, and leave the function at that.

				Properties.SetInt(
					ComponentKey.PendingRowCount,
					Properties.GetInt( ComponentKey.PendingRowCount ) - count
					);

				return ListRowStateChangedFlags.None;
			}

			// Removing every row, or only rows past the explicit order up to the end, is a plain
			// truncation.
			if ( count == rowCount || ( start >= displayOrder.GetCount() && start + count == rowCount ) )
			{
				return TruncateRows( rowCount - count );
			}

			this.ResetLayout();

			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			this.OnRangeChanged( start, count );

			// the current and selected rows will have their index values
			// updated to reflect the new order 
			int _index = anchorIndex;
			// A current row inside the removed range moves to start; one after it moves back by
			// count. With start 4 and count 3, row 6 becomes 4 and row 9 becomes 6.
			if ( _index != -1 )
			{
				if ( _index >= start && _index < ( start + count ) )
				{
					_index = start;
					_changes |= ListRowStateChangedFlags.CurrentRow;
				}
				else if ( _index >= ( start + count ) )
				{
					_index -= count;
					_changes |= ListRowStateChangedFlags.CurrentRow;
				}

				anchorIndex = _index;
			}

			_index = selectedIndex;
			if ( _index != -1 )
			{
				// A selected row inside the removed range is no longer selected, so the selected
				// index becomes -1 and the selected rows count as changed.
				if ( _index >= start && _index < ( start + count ) )
				{
					_index = -1;

					_changes |=
						ListRowStateChangedFlags.SelectedIndex |
						ListRowStateChangedFlags.SelectedRows;
				}
				else if ( _index >= ( start + count ) )
				{
					_index -= count;
					_changes |= ListRowStateChangedFlags.SelectedIndex;
				}

				selectedIndex = _index;
			}

			if ( objectCache != null )
			{
				objectCache.RemoveRange(
					rowCount,
					start,
					count
					);
			}

			if ( rowCache != null )
			{
				rowCache.RemoveRange(
					rowCount,
					start,
					count
					);
			}

			bool _ordered = displayOrder.GetCount() > 0;
			bool _dropOrder = false;

			if ( _ordered )
			{
				// The rows in the range to be deleted that are part of the row order
				// are removed through the order vector.

				int _orderedCount = ArgumentGuard.Clamp( 0, count, displayOrder.GetCount() - start );

				// When all but at most one ordered row go, the order is dropped as a whole further
				// down instead of being edited.
				if ( _orderedCount >= ( displayOrder.GetCount() - 1 ) )
				{
					// the row order is dropped as a whole below
					_dropOrder = _ordered;
				}
				else
				{
					if ( _orderedCount == 1 )
					{
						_changes |= this.RemoveRow( start );
					}
					else
					{
						_changes |= RemoveRowsIndexed( start, _orderedCount );
					}

					// The ordered rows are already removed here, so only the rest is left for the
					// physical removal below.
					count -= _orderedCount;
					rowCount -= _orderedCount;
				}
			}

			if ( count > 0 )
			{
				if ( checkStates != null && checkStates.RemoveRange( rowCount, start, count ) ) _changes |= ListRowStateChangedFlags.CheckState;

				if ( ActiveFilters.RemoveRange( rowCount, start, count ) ) _changes |= ListRowStateChangedFlags.FilteredRows;
				if ( rowHeights != null ) rowHeights.RemoveRange( rowCount, start, count );
				if ( Selection != null && Selection.RemoveRange( rowCount, start, count ) ) _changes |= ListRowStateChangedFlags.SelectedRows;

				// finally, remove the rows from the column collection

				columnCollection.RemoveRows( rowCount, start, count );
				rowCount -= count;
			}

			// shrink the vectors to the new row count

			if ( checkStates != null ) checkStates.SetLength( rowCount );
			ActiveFilters.SetLength( rowCount );
			if ( rowHeights != null ) rowHeights.Resize( rowCount );
			if ( Selection != null ) Selection.SetLength( rowCount );
			if ( objectCache != null ) objectCache.SetLength( rowCount );
			if ( rowCache != null ) rowCache.SetLength( rowCount );

			// The empty order is set on the columns before the old order is released.
			if ( _dropOrder )
			{
				ISpanLayout _previous = displayOrder;
				displayOrder = Defaults.EmptyRowOrder;
				columnCollection.SetRowOrder( displayOrder );
				( (IOffsetProvider)_previous ).Release();
			}

			if ( rowCount == 1 )
			{
				columnCollection.ResetSingleRow();
			}

			columnCollection.SetRowCount( rowCount );

			if ( Properties.Count > 0 )
			{
				ClearTypeAhead();
				this.ResetPendingState();
			}

			// if the selected row is deleted, the first remaining
			// selected row becomes the selected index

			if ( ( _changes & ListRowStateChangedFlags.SelectedRows ) != 0 )
			{
				// In multi-select modes, when the selected row was deleted, the first remaining
				// selected row in display order becomes the selected index.
				if ( selectionMode == SysWF.SelectionMode.MultiExtended || selectionMode == SysWF.SelectionMode.MultiSimple )
				{
					if ( selectedIndex == -1 && Selection.Count() > 0 ) selectedIndex = Selection.FindFirst( displayOrder );
				}
			}

			return _changes;
		}

		/// <summary>
		/// Removes a single row that is part of the row order.
		/// </summary>
		private ListRowStateChangedFlags RemoveRow( int row )
		{
			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			// The display row is mapped to its physical offset once, and every vector and the
			// columns are cut at that offset.
			int offset = ( (IOffsetProvider)displayOrder ).GetOffset( row );

			if ( checkStates != null && checkStates.RemoveRange( rowCount, offset, 1 ) ) _changes |= ListRowStateChangedFlags.CheckState;

			if ( ActiveFilters.RemoveRange( rowCount, offset, 1 ) ) _changes |= ListRowStateChangedFlags.FilteredRows;

			if ( rowHeights != null ) rowHeights.RemoveRange( rowCount, offset, 1 );

			if ( Selection != null && Selection.RemoveRange( rowCount, offset, 1 ) ) _changes |= ListRowStateChangedFlags.SelectedRows;

			IdentityRowIndex _identity = displayOrder as IdentityRowIndex;
			if ( _identity == null )
			{
				displayOrder.RemoveRows(
					row,
					1
					);
			}
			else
			{
				// An identity order is replaced by a smaller identity order rather than edited.
				displayOrder = new IdentityRowIndex( rowCount - 1 );
				columnCollection.SetRowOrder( displayOrder );
			}

			columnCollection.RemoveRows( rowCount, offset, 1 );

			return _changes;
		}

		/// <summary>
		/// Removes several rows that are part of the row order.
		/// </summary>
		private ListRowStateChangedFlags RemoveRowsIndexed(
			int start,
			int count
			)
		{
			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			int[] _offsets = ArgumentGuard.RentBuffer( count, false );
			int index;

			for ( index = 0; index < count; index++ )
			{
				_offsets[ index ] = ( (IOffsetProvider)displayOrder ).GetOffset( start + index );
			}

			// The offsets are sorted so every vector and the columns receive the same ascending
			// list; the rented buffer may be longer than count, so only the first count entries
			// are sorted.
			if ( count > 1 ) Array.Sort( _offsets, 0, count );

			if ( checkStates != null && checkStates.RemoveIndices( rowCount, _offsets, count ) ) _changes |= ListRowStateChangedFlags.CheckState;

			if ( ActiveFilters.RemoveIndices( rowCount, _offsets, count ) ) _changes |= ListRowStateChangedFlags.FilteredRows;

			if ( rowHeights != null ) rowHeights.RemoveIndices( rowCount, _offsets, count );

			if ( Selection != null && Selection.RemoveIndices( rowCount, _offsets, count ) ) _changes |= ListRowStateChangedFlags.SelectedRows;

			IdentityRowIndex _identity = displayOrder as IdentityRowIndex;
			if ( _identity == null )
			{
				displayOrder.RemoveRows( start, count );
			}
			else
			{
				displayOrder = new IdentityRowIndex( rowCount - count );
				columnCollection.SetRowOrder( displayOrder );
			}

			columnCollection.RemoveRows( rowCount, _offsets, count );

			// The rented buffer goes back after the columns are done with it.
			ArgumentGuard.ReturnBuffer( _offsets );

			return _changes;
		}

		/// <summary>
		/// The number of rows in the full, physical row collection.
		/// </summary>
		internal int TotalRows()
		{
			return rowCount;
		}

		/// <summary>
		/// Sets the number of rows, shrinking or growing the row structures.
		/// </summary>
		private ListRowStateChangedFlags TruncateRows( int count )
		{
			this.ResetLayout();

			ListRowStateChangedFlags _changes = ListRowStateChangedFlags.None;

			if ( checkStates != null && checkStates.Truncate( count ) ) _changes |= ListRowStateChangedFlags.CheckState;

			if ( ActiveFilters.Truncate( count ) ) _changes |= ListRowStateChangedFlags.FilteredRows;

			if ( rowHeights != null )
			{
				if ( count == 0 )
				{
					rowHeights.Release();
					rowHeights = null;
				}
				else
				{
					rowHeights.Resize( count );
				}
			}

			if ( Selection != null && Selection.Truncate( count ) ) _changes |= ListRowStateChangedFlags.SelectedRows;

			if ( objectCache != null )
			{
				if ( count == 0 )
				{
					objectCache = null;
				}
				else
				{
					objectCache.SetLength( count );
				}
			}

			if ( rowCache != null )
			{
				if ( count == 0 )
				{
					rowCache = null;
				}
				else
				{
					rowCache.SetLength( count );
				}
			}

			if ( displayOrder.GetCount() > count )
			{
				// With fewer than two rows any order is trivial, so the order is dropped; an
				// identity order is rebuilt at the new size, and an explicit one is cut.
				if ( count < 2 )
				{
					ISpanLayout _previous = displayOrder;
					displayOrder = Defaults.EmptyRowOrder;
					columnCollection.SetRowOrder( displayOrder );
					( (IOffsetProvider)_previous ).Release();
				}
				else if ( displayOrder is IdentityRowIndex )
				{
					displayOrder = new IdentityRowIndex( count );
					columnCollection.SetRowOrder( displayOrder );
				}
				else
				{
					displayOrder.Truncate( count );
				}
			}

			rowCount = count;

			if ( count < 2 )
			{
				columnCollection.ResetSingleRow();
				if ( count == 0 )
				{
					columnCollection.ClearRows();
				}
			}
			columnCollection.SetRowCount( count );

			this.OnColumnChanged( count );

			// then, we must move the current item and clear the selected
			// row if they are past the end.

			if ( anchorIndex >= count )
			{
				anchorIndex = count - 1;
				_changes |= ListRowStateChangedFlags.CurrentRow;
			}

			if ( Properties.Count > 0 )
			{
				ClearTypeAhead();
				this.ResetPendingState();
			}

			// A selected index past the end is cleared; in multi-select modes the first remaining
			// selected row in display order takes its place.
			if ( selectedIndex >= count )
			{
				selectedIndex = -1;
				_changes |=
					ListRowStateChangedFlags.SelectedIndex |
					ListRowStateChangedFlags.SelectedRows;

				if ( selectionMode == SysWF.SelectionMode.MultiExtended || selectionMode == SysWF.SelectionMode.MultiSimple )
				{
					// Only the first selected row is reflected by the selected index.

					if ( Selection.Count() > 0 ) selectedIndex = Selection.FindFirst( displayOrder );
				}
			}

			return _changes;
		}

		internal virtual void ReleaseTransientState()
		{
			DisposeTimer();

			if ( Properties.Count > 0 )
			{
				ClearResizeState();
			}
		}

		internal void SelectFirstRow()
		{
			// A current row is set only when none exists. The selected row is preferred.
			if ( this.anchorIndex == -1 && GetShownRowCount() > 0 )
			{
				int row = selectedIndex;
				if ( row == -1 )
				{
					row = FindNthVisibleRow( 0, 1 );
				}

				if ( SetCurrentRowCore( row ) )
				{
					// (re-)enforce current item to be inside current item view

					this.FocusRectVisible();

					row = anchorIndex;
					if ( row != -1 && firstShownRow != -1 )
					{
						this.ApplyTopRow(
							this.GetScrollTargetRow( row )
							);
					}

					owner.ReportChange( null, ListRowStateChangedFlags.CurrentRow, false, false );
				}
			}
		}

		/// <summary>
		/// Sets &quot;current row&quot; to the position specified.
		/// </summary>
		/// <remarks>
		/// Note that we don't validate against the row count here.
		/// </remarks>
		/// <returns>
		/// True if the current row ended up representing a new position.
		/// </returns>
		protected bool SetCurrentRowCore( int row )
		{
			int previous = anchorIndex;

			if ( row != previous )
			{
				// The field is updated before the position is assigned, so any code that runs
				// during the assignment already reads the new row.
				anchorIndex = row;
				SysWF.CurrencyManager manager = this.GetCurrencyManager();
				if ( manager != null )
				{
					try
					{
						// The flag is set only while Position is assigned, and the finally block
						// clears it even if the setter throws.
						stateFlags |= 4;

						if ( row == -1 )
						{
							manager.Position = -1;
						}
						else
						{
							// The currency manager works on physical positions, so the display row
							// is turned into its offset in the row order first; its final position
							// is turned back into a display row through IndexOf below.
							manager.Position = ( (IOffsetProvider)displayOrder ).GetOffset( row );
						}
					}
					finally
					{
						stateFlags &= ~4;
					}

					// take over the position the currency manager ended up at
					row = manager.Position;
					if ( row != -1 )
					{
						row = displayOrder.IndexOf( row );
					}
				}

				anchorIndex = row;
			}

			return anchorIndex != previous;
		}

		private void ValidateExportRange(
			int startColumn,
			int startRow,
			ref int endColumn,
			ref int endRow,
			ExportOptions options
			)
		{
			columnCollection.EnsureValid();
			EnsureRows();

			columnCollection.ValidateRange(
				startColumn,
				ref endColumn
				);

			this.ValidateRowRange( startRow, ref endRow );

			ArgumentGuard.CheckEnum( options, "options" );
			// Exporting only selected rows requires a multi-select mode.
			if ( ( options & ExportOptions.SelectedRowsOnly ) != 0 )
			{
				this.EnsureMultiSelect();
			}

			// At most one check-state filter may be given. With none, check states are not needed;
			// a single filter requires them; any combination throws.
			switch ( options & ( ExportOptions.CheckedRowsOnly | ExportOptions.IndeterminateRowsOnly | ExportOptions.UncheckedRowsOnly ) )
			{
				case ExportOptions.CheckedRowsOnly:
					break;

				case ExportOptions.IndeterminateRowsOnly:
					break;

				case ExportOptions.None:
					return;

				case ExportOptions.UncheckedRowsOnly:
					break;

				default:
					EnsureCheckStates();
					throw new ArgumentOutOfRangeException(
						"options",
						options,
						ImageResources.GetString( ResourceKeys.CheckStateOptionsMsg )
						);
			}
			EnsureCheckStates();
		}

		/// <remarks>
		/// If 'autoBuildRowFormat' is 'true', the row format will be overwritten
		/// with a default row format based on the exported columns.
		/// </remarks>
		internal void ExportText( TextWriter writer, int startColumn, int startRow, int endColumn, int endRow,
			ExportOptions options,
			string headerFormat,
			string columnFormat,
			string rowFormat,
			string footerFormat,
			string nullText,
			bool autoBuildRowFormat,
			string textQualifier,
			string separator
			)
		{
			// endColumn is the index of the *last* exported column.
			this.ValidateExportRange(
				startColumn,
				startRow,
				ref endColumn,
				ref endRow,
				options
				);

			if ( !autoBuildRowFormat ) ArgumentGuard.NotNull( rowFormat, "rowFormat" );

			ListColumnCollection columns = columnCollection;

			if ( autoBuildRowFormat )
			{
				// construct a row format string from the exported columns;
				// numeric columns are qualified only if the caller asked for it.

				StringBuilder builder = new StringBuilder( 256 );

				// Placeholders are numbered from startColumn. For columns 2..4 where only column 2
				// is an integer, with qualifier " and separator , this gives {0},"{1}","{2}".
				for ( int column = startColumn; column <= endColumn; column++ )
				{
					// Integer columns stay unqualified unless QualifyNumericFields is set; every
					// other type is qualified.
					bool qualify = ( ( options & ExportOptions.QualifyNumericFields ) != 0 );
					if ( !qualify )
					{
						ColumnBase data = columns.columnData[ column ].GetData();

						TypeCode typeCode = data.GetTypeCode();
						// When the data reports no type code, the type code of its element type is
						// used.
						if ( typeCode == TypeCode.Empty )
						{
							typeCode = Type.GetTypeCode( data.elementType );
						}

						switch ( typeCode )
						{
							case TypeCode.SByte:
							case TypeCode.Byte:
							case TypeCode.Int16:
							case TypeCode.UInt16:
							case TypeCode.Int32:
							case TypeCode.UInt32:
							case TypeCode.Int64:
							case TypeCode.UInt64:
								break;

							default:
								qualify = true;
								break;
						}
					}

					if ( qualify )
					{
						builder.Append( textQualifier );
					}

					builder.Append( '{' );
					builder.Append( ArgumentGuard.ToInvariantString( column - startColumn ) );
					builder.Append( '}' );

					if ( qualify )
					{
						builder.Append( textQualifier );
					}

					if ( column < endColumn )
					{
						builder.Append( separator );
					}
				}

				rowFormat = builder.ToString();
				builder = null;
			}

			// The column range is inclusive, so columns 2..4 give 3.
			int columnCount = endColumn - startColumn + 1;

			RowWriter export =
				new RowWriter(
					columnCount,
					headerFormat,
					columnFormat,
					footerFormat,
					rowFormat
					);

			this.ExportRows(
				writer,
				startColumn,
				startRow,
				endColumn,
				endRow,
				options,
				nullText,
				export
				);
			export.WriteFooter( writer );
		}

		/// <summary>
		/// Exports the list through the given export object.
		/// </summary>
		internal void ExportRows(
			TextWriter writer,
			int startColumn,
			int startRow,
			int endColumn,
			int endRow,
			ExportOptions options,
			IListExport export,
			string nullText
			)
		{
			// endColumn is the index of the *last* exported column.
			this.ValidateExportRange(
				startColumn,
				startRow,
				ref endColumn,
				ref endRow,
				options
				);

			ArgumentGuard.NotNull( writer, "textWriter" );
			this.ExportRows(
				writer,
				startColumn,
				startRow,
				endColumn,
				endRow,
				options,
				nullText,
				export
				);
		}
	}
}
