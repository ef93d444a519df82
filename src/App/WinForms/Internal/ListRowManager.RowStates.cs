using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Almelix.WinForms.ListControls;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
    internal partial class ListRowManager
    {
        #region Event handling members

        /// <summary>
        /// Hooks events from dataSource.
        /// </summary>
        /// <param name="dataSource">data source that's getting set.</param>
        /// <param name="currencyManager">the data source's currency manager, or
        /// null if there is no data member for this control yet.</param>
        private void AttachSource(object dataSource, CurrencyManager currencyManager)
        {
            // If the data source is still initializing, rebind once it has
            // finished its init phase.
            ISupportInitializeNotification sin =
                dataSource as ISupportInitializeNotification;
            // Subscribe only while the source is still initializing; once it fires,
            // OnSourceInitialized rebinds with the finished source.
            if (sin != null && !sin.IsInitialized)
            {
                sin.Initialized += this.OnSourceInitialized;
            }

            // A disposed source unbinds the control through OnSourceDisposed, so the list never
            // keeps reading a dead source.
            IComponent component = dataSource as IComponent;
            if (component != null)
            {
                component.Disposed += this.OnSourceDisposed;
            }

            if ( currencyManager != null )
            {
                // The currency manager is stored under its key so DetachSource can remove it when
                // asked to unregister.
                this.Properties.SetObject(ComponentKey.CurrencyManager, currencyManager);
                currencyManager.ListChanged += this.OnListChanged;
                currencyManager.PositionChanged += this.OnPositionChanged;

                BindingsCollection bc = currencyManager.Bindings;
                int count = bc.Count;
                if ( count > 0 )
                {
                    // The bound controls are copied into an array because DetachSource must unhook
                    // exactly these controls, even if the Bindings collection has changed since.
                    // Entries stay null where a binding has no control.
                    Control[] controls = new Control[count];

                    // One delegate instance serves every control. Detaching with a new delegate on
                    // the same method and target still removes it, because delegates compare by
                    // target and method.
                    CancelEventHandler controlValidatingEvent = new CancelEventHandler(this.OnValidating);
                    for (int i = 0; i < count; ++i)
                    {
                        Control control = bc[i].Control;
                        if (control != null)
                        {
                            controls[i] = control;
                            control.Validating += controlValidatingEvent;
                        }
                    }
                    // Stored only when there was at least one binding. DetachSource treats a
                    // missing array as nothing to unhook.
                    this.Properties.SetObject(ComponentKey.BoundControls, controls);
                }
            }

            if (dataSource is ISimpleTabularDataSource)
            {
                ((ISimpleTabularDataSource)dataSource).DataSourceChanged += new SimpleTabularDataSourceChangedEventHandler(this.OnTabularDataChanged);
            }
        }

        /// <summary>
        /// Remove events from the underlying data source.
        /// </summary>
        /// <param name="unregisterListIndexProvider">true to also drop the stored
        /// currency manager.</param>
        private void DetachSource(bool unregisterListIndexProvider)
        {
            // With no stored source nothing was attached, so there is nothing to detach.
            object dataSource = this.Properties.GetObject(ComponentKey.DataSource);
            if (dataSource == null)
            {
                return;
            }

            CurrencyManager currencyManager = this.GetCurrencyManager();

            // Removing the Initialized handler even when it was never added is harmless, so no
            // IsInitialized check is needed here.
            ISupportInitializeNotification sin = dataSource as ISupportInitializeNotification;
            if (sin != null)
            {
                sin.Initialized -= this.OnSourceInitialized;
            }

            IComponent component = dataSource as IComponent;
            if (component != null)
            {
                component.Disposed -= this.OnSourceDisposed;
            }

            if (currencyManager != null)
            {
                // Callers that are about to rebind to the same manager pass false and keep it
                // stored.
                if (unregisterListIndexProvider)
                {
                    this.Properties.Remove(ComponentKey.CurrencyManager);
                }

                currencyManager.ListChanged -= this.OnListChanged;
                currencyManager.PositionChanged -= this.OnPositionChanged;
                // The array may hold null entries for bindings without a control; those are
                // skipped below.
                Control[] arr = this.Properties.GetObject(ComponentKey.BoundControls) as Control[];
                if (arr != null)
                {
                    this.Properties.Remove(ComponentKey.BoundControls);
                    CancelEventHandler controlValidatingEvent = new CancelEventHandler(this.OnValidating);
                    int count = arr.Length;
                    for (int i = 0; i < count; ++i)
                    {
                        Control control = arr[i];
                        if (control != null)
                        {
                            control.Validating -= controlValidatingEvent;
                        }
                    }
                }
            }

            if (dataSource is ISimpleTabularDataSource)
            {
                ((ISimpleTabularDataSource)dataSource).DataSourceChanged -= new SimpleTabularDataSourceChangedEventHandler(this.OnTabularDataChanged);
            }
        }

        /// <summary>
        /// Handle events from the currency manager's list.
        /// </summary>
        /// <param name="sender">The currency manager reporting changes.</param>
        /// <param name="e">Reports the type of change and the affected indexes.</param>
        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
            default:
                return;

            // A new item inside the current row range may be the completion of a row already
            // shown, not an extra row.
            case ListChangedType.ItemAdded:
            {
                // Items at or past rowCount, or items that are not DataRowViews, are always
                // treated as new rows.
                bool ownsARow = true; // default value
                if (e.NewIndex < rowCount)
                {
                    CurrencyManager cm = this.GetCurrencyManager();
                    if (cm != null)
                    {
                        DataRowView item = cm.List[e.NewIndex] as DataRowView;
                        // A DataRowView that is no longer IsNew has been committed. Its row
                        // already exists, so only AddItemComplete is reported and the row count
                        // does not grow.
                        if (item != null)
                            ownsARow = item.IsNew;
                    }
                }

                if (ownsARow)
                {
                    // add rows
                    owner.OnSourceRowsInserted(displayOrder.IndexOf(e.NewIndex), 1);
                }
                else
                {
                    ListContentChangedEventArgs lc =
                        new ListContentChangedEventArgs(ContentChangedType.AddItemComplete,
                            displayOrder.IndexOf(e.NewIndex), -1, 1);
                    owner.ReportChange(lc, ListRowStateChangedFlags.None, false, false);
                }
            }
            break;

            case ListChangedType.ItemDeleted://delete rows
                owner.OnSourceRowsRemoved(displayOrder.IndexOf(e.NewIndex), 1);
                break;

            case ListChangedType.ItemMoved:
                // The new and old indexes are mapped through displayOrder, so the owner receives
                // display positions, not list positions.
                owner.OnSourceRowMoved(displayOrder.IndexOf(e.NewIndex), displayOrder.IndexOf(e.OldIndex));
                break;

            case ListChangedType.ItemChanged:
            {
                // item was changed
                ListContentChangedEventArgs lc =
                    new ListContentChangedEventArgs(ContentChangedType.BoundItemChanged,
                        displayOrder.IndexOf(e.NewIndex), -1, 1);
                owner.ReportChange(lc, ListRowStateChangedFlags.None, false, false);
            }
            break;

            case ListChangedType.Reset:
                // A reset keeps the current column shape. The third flag stays false here, unlike
                // the property-descriptor cases below.
                this.ApplyDataSource(this.GetDataMember(), this.GetDataSource(), true, true, false, false, false);
                break;

            case ListChangedType.PropertyDescriptorAdded:
            case ListChangedType.PropertyDescriptorDeleted:
            case ListChangedType.PropertyDescriptorChanged:
                // The shape of the list has changed, we need to reset it all.
                this.ApplyDataSource(this.GetDataMember(), this.GetDataSource(), true, true, true, false, false);
                break;
            }
        }

        /// <summary>
        /// Follows the position of the currency manager.
        /// </summary>
        private void OnPositionChanged(object sender, EventArgs e)
        {
            // Position changes are ignored when there are no rows, or while bit 4 of stateFlags is
            // set.
            if (rowCount == 0 || (stateFlags & 4) != 0)
                return;

            CurrencyManager currencyManager = sender as CurrencyManager;
            // Position -1 means no current item. It is kept as -1 instead of being mapped through
            // displayOrder.
            int cp = currencyManager.Position;
            if (cp != -1)
                cp = displayOrder.IndexOf(cp);

            // Only a real move of the anchor raises a CurrentRow notification. The branch below
            // just resynchronises the focus without notifying.
            if (anchorIndex != cp)
            {
                anchorIndex = cp;
                this.FocusRectVisible();

                // Scrolling is only done when there is both a current row and a shown row.
                if (cp != -1 && firstShownRow != -1)
                {
                    ApplyTopRow(GetScrollTargetRow(cp));
                }

                // Fire the list content change event even though the content hasn't changed.
                owner.ReportChange((ListContentChangedEventArgs)null, ListRowStateChangedFlags.CurrentRow, false, false);
                return;
            }

            // The anchor is already in step, but the control's current row may differ, for example
            // after a rebind, so the focus is corrected without firing an event.
            if (this.GetFocusedRow() != cp)
            {
                this.FocusRectVisible();
                if (cp != -1 && firstShownRow != -1)
                {
                    ApplyTopRow(GetScrollTargetRow(cp));
                }
            }
        }

        /// <summary>
        /// Unbinds when the data source is disposed.
        /// </summary>
        private void OnSourceDisposed(object sender, EventArgs e)
        {
            // Passing null for both the member and the source unbinds the control completely.
            this.ApplyDataSource(null, null, false, false, true, false, false);
        }

        /// <summary>
        /// Rebinds once the data source has finished initializing.
        /// </summary>
        private void OnSourceInitialized(object sender, EventArgs e)
        {
            this.ApplyDataSource(this.GetDataMember(), this.GetDataSource(), true, true, true, false, false);
        }

        private void OnValidating(object sender, CancelEventArgs e)
        {
            ((ThemedControlBase)owner).Repaint();
        }

        /// <summary>
        /// Rebinds to the current source without changing the column shape. Nothing happens while
        /// the header is visible or when there is no source.
        /// </summary>
        internal void RefreshBinding()
        {
            if (!this.IsHeaderVisible())
            {
                object dataSource = this.GetDataSource();
                if (dataSource != null)
                {
                    this.ApplyDataSource(this.GetDataMember(), dataSource, true, true, false, false, false);
                }
            }
        }

        /// <summary>
        /// Handle change notifications from a simple tabular data source.
        /// </summary>
        private void OnTabularDataChanged(object sender, SimpleTabularDataSourceChangedEventArgs e)
        {
            switch (e.changeType)
            {
            default:
                return;

            case SimpleTabularDataSourceChangedType.ItemChanged:
            {
                ListContentChangedEventArgs lc =
                    new ListContentChangedEventArgs(ContentChangedType.BoundItemChanged,
                        displayOrder.IndexOf(e.newIndex), -1, e.changedCount);
                owner.ReportChange(lc, ListRowStateChangedFlags.None, false, false);
            }
            break;

            case SimpleTabularDataSourceChangedType.Reset:
                this.ApplyDataSource(this.GetDataMember(), this.GetDataSource(), true, true, false, false, false);
                break;

            case SimpleTabularDataSourceChangedType.RowMoved:
                owner.OnSourceRowMoved(displayOrder.IndexOf(e.newIndex), displayOrder.IndexOf(e.oldIndex));
                break;

            case SimpleTabularDataSourceChangedType.RowsInserted:
                owner.OnSourceRowsInserted(displayOrder.IndexOf(e.newIndex), e.changedCount);
                break;

            case SimpleTabularDataSourceChangedType.RowsRemoved:
                owner.OnSourceRowsRemoved(displayOrder.IndexOf(e.newIndex), e.changedCount);
                break;
            }
        }
        #endregion // Event handling members

        #region AggregateCalculation

		/// <summary> 
		/// Calculates the specified aggregate function on the specified range of rows.
		/// </summary>
		/// <param name="column">Column whose values are aggregated.</param>
		/// <param name="function">Scalar function to calculate.</param>
		/// <param name="rowIndex">Index of the first row to calculate the function
		/// on.</param>
		/// <param name="count">Number of rows to calculate the function on.</param>
		/// <param name="options">Flags that affect how calculation is done.</param>
		/// <param name="infos">Contains information which rows to include in the calculation.</param>
		/// <returns>The calculated value of the aggregate.</returns>
		internal object CalculateScalar(ColumnBase column, ScalarFunction function, int rowIndex, int count,
            CalculateScalarOptions options, MatchInfo[] infos)
        {
            // Rows must exist before the range is checked against them.
            this.EnsureRows();

            // ValidateRowRange may adjust count through the ref argument, so the adjusted value is
            // what gets aggregated.
            this.ValidateRowRange(rowIndex, ref count);
            ArgumentGuard.CheckEnum(function, "function");

            if ( options != CalculateScalarOptions.None )
            {
                ArgumentGuard.CheckEnum(options, "options");

                // Selected-only totals need the multi-select bit set, so selection support must be
                // ensured first.
                if ( ( options & CalculateScalarOptions.SelectedRowsOnly ) != 0 )
                    this.EnsureMultiSelect();

                // At most one of the check state options may be given.
                CalculateScalarOptions checkOptions = options & ( CalculateScalarOptions.CheckedRowsOnly
                                                                | CalculateScalarOptions.IndeterminateRowsOnly
                                                                | CalculateScalarOptions.UncheckedRowsOnly );
                if ( checkOptions != CalculateScalarOptions.None )
                {
                    this.EnsureCheckStates();

                    // After masking, exactly one check-state flag must remain. For example,
                    // Checked plus Unchecked throws ArgumentOutOfRangeException.
                    if ( checkOptions != CalculateScalarOptions.CheckedRowsOnly &&
                         checkOptions != CalculateScalarOptions.IndeterminateRowsOnly &&
                         checkOptions != CalculateScalarOptions.UncheckedRowsOnly )
                        throw new ArgumentOutOfRangeException( "options", options, ImageResources.GetString( ResourceKeys.CheckStateOptionsMsg ) );
                }
            }

            // Match infos are optional. When given, they narrow the rows further, after the option
            // filters.
            if ( infos != null )
                this.ValidateColumnInfos( infos );

            bool ignoreDbNull;

            // For counting and positional functions, nulls (DB_Nulls) are only ignored
            // if the options parameter includes CalculateScalarOptions.IgnoreDBNull.
            //
            switch (function)
            {
                case ScalarFunction.Count:
                case ScalarFunction.Max:
                case ScalarFunction.MaxPosition:
                case ScalarFunction.Min:
                case ScalarFunction.MinPosition:
                case ScalarFunction.Mode:
                case ScalarFunction.UniqueCount:
                    // Counting and positional functions keep DBNull rows unless IgnoreDBNull is
                    // set. Even then, nulls are only skipped for nullable columns.
                    ignoreDbNull = ( options & CalculateScalarOptions.IgnoreDBNull ) != 0 && column.IsNullable();
                    break;
                default:
                    // All other functions, such as sums and averages, always skip DBNull in
                    // nullable columns.
                    ignoreDbNull = column.IsNullable();
                    break;
            }

            IVisibilityTest filterer = null;
            // A filter chain is built only when some row exclusion is in effect. Otherwise
            // filterer stays null and every row in the range is aggregated.
            if ( ignoreDbNull ||
                 0 != ( options & (
                                CalculateScalarOptions.CheckedRowsOnly
                                | CalculateScalarOptions.IgnoreFilteredRows
                                | CalculateScalarOptions.IndeterminateRowsOnly
                                | CalculateScalarOptions.SelectedRowsOnly
                                | CalculateScalarOptions.UncheckedRowsOnly
                              ) ) )
            {
                if ( RowSearch.BuildFilterChain( this.rowCount, ignoreDbNull,
                        ( options & CalculateScalarOptions.IgnoreFilteredRows ) != 0,
                        ( options & CalculateScalarOptions.SelectedRowsOnly ) != 0,
                        ( options & CalculateScalarOptions.CheckedRowsOnly ) != 0,
                        ( options & CalculateScalarOptions.IndeterminateRowsOnly ) != 0,
                        ( options & CalculateScalarOptions.UncheckedRowsOnly ) != 0,
                        (IRowSource)column, this.ActiveFilters, this.Selection, this.checkStates, ref filterer ) )
                {
                    // When BuildFilterChain returns true, no aggregation is run. Instead an empty
                    // result of the function's own type is returned.
                    switch (function)
                    {
                        case ScalarFunction.Max:
                        case ScalarFunction.Min:
                        case ScalarFunction.Mode:
                            // Value functions return null, because they have no value to report.
                            return null;

                        case ScalarFunction.Count:
                        case ScalarFunction.UniqueCount:
                        case ScalarFunction.MaxPosition:
                        case ScalarFunction.MinPosition:
                            // Count and position functions return a boxed int 0. Callers that
                            // unbox must expect int here, not double.
                            return 0;

                        default:
                            // All remaining functions return a boxed double 0.0.
                            return 0.0;
                    }
                }
            }

			if (infos != null)
			{
				if (null != filterer)
				{
					// Both the option filter and the match filter must accept a row for it to be
					// aggregated.
					IVisibilityTest[] filters = new IVisibilityTest[2];
					filters[ 0 ] = filterer;
					filters[ 1 ] = this.BuildFindMatchers( infos );
					filterer = new CompositeRowMatcher( 2, filters );
				}
				else
					filterer = this.BuildFindMatchers( infos );
			}

            return column.Aggregate(function, rowIndex, count, this.displayOrder, filterer);
        }


        #endregion // AggregateCalculation

		#region Row properties that depend on checkStates and Selection

		/// <summary>
		/// Number of checked rows.
		/// </summary>
        internal int CheckedRowCount( )
        {
            this.EnsureCheckStates( );

            return this.checkStates.Count();
        }

		internal void ResetIfPending( )
		{
			// The type-ahead text is only cleared, and sorting only re-enabled, when a type-ahead
			// row was really present.
			if ( this.Properties.TryRemove( ComponentKey.TypeAheadRow ) )
			{
				this.Properties.Remove( ComponentKey.TypeAheadText );
				this.InvalidateItems();
			}
		}

		#endregion // Row properties that depend on checkStates and Selection


		/// <summary>
		/// Restore the filters to their default state.
		/// All rows will be included in the public list.
		/// </summary>
		internal void ClearFilter( )
        {
			// The columns' visible flags are reset before the filters are cleared.
			this.columnCollection.ClearFiltersInUse( );

			// Listeners are told only when clearing actually removed a filter. Otherwise a repaint
			// is enough.
			if ( this.ActiveFilters.TryClear( ) )
				this.owner.ReportChange( null, ListRowStateChangedFlags.FilteredRows, true, false );
			else
				((ThemedControlBase)owner).Repaint();

		}

		/// <summary>
		/// Set all checked rows to the indeterminate state.
		/// </summary>
		internal void RefreshCheckState( )
		{
			this.EnsureCheckStates( );

			// The owner is notified only when at least one checked row actually changed state.
			if ( this.checkStates.MakeCheckedIndeterminate() )
			{
				this.owner.ReportChange(null, ListRowStateChangedFlags.CheckState, false, true);
			}
		}
		#region Selected Properties and Methods

		/// <summary>
		/// Deselect all selected rows.
		/// </summary>
		internal void ClearSelection( )
		{
			if ( this.selectionMode == SelectionMode.None )
				return;

			// When nothing is selected, no state changes and no event fires.
			if ( this.selectedIndex != -1 )
			{
				this.selectedIndex = -1;

				if ( this.Selection != null )
					this.Selection.TryClear();

				this.owner.ReportChange( null, 
					ListRowStateChangedFlags.SelectedIndex | ListRowStateChangedFlags.SelectedRows, 
					false, false);
			}
		}

		#endregion // Selected Properties and Methods

		#region Row Filters

        /// <summary> 
        /// Filter the public list.
        /// </summary>
        /// <param name="options">Whether existing filters are cleared or
        /// new filters are appended.</param>
        /// <param name="callback">Decides for each row whether it matches.</param>
        /// <remarks>
        /// <para class="body"> 
        /// After the match list is created, the list 
        /// is repopulated with the rows from the public list.
        /// </para>
        /// </remarks>
		internal void Filter(FilterOptions options, MatchRowCallback callback)
		{
			this.EnsureRows( );

			ArgumentGuard.CheckEnum( options, "options" );
			ArgumentGuard.NotNull( callback, "callback" );

			// The adapter is given displayOrder so the callback sees rows by their display
			// position.
			IVisibilityTest filterer = new MatchRowCallbackAdapter( callback, this.displayOrder );

			// The row list counts as changed if rows were filtered before or after. For example, a
			// filter that removes a previous filter of 3 rows and hides none still forces a
			// refresh.
			bool rowListChanged = this.FilteredCount() > 0;

			// first, reset the column's visible flags in case this is
			// being called more than once
			//
			this.columnCollection.ClearFiltersInUse();
			// ApplyFilter must follow the column reset above; reversing the order would leave
			// stale visible flags from an earlier call.
			this.ActiveFilters.ApplyFilter( filterer, options );

			rowListChanged = rowListChanged || this.FilteredCount() > 0;

			// update the list to display the new row set
			this.owner.ReportChange( null, ListRowStateChangedFlags.FilteredRows, rowListChanged, false );
		}

		/// <summary>
		/// Refilter the public list.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// After the match list is created, the list is repopulated with the 
		/// rows from the public list.
		/// </para>
		/// <para class="body"> 
		/// You must pass a list of column index/value pairs to use as filter 
		/// criteria.
		/// </para>
		/// </remarks>
		internal void FilterByMatches(FilterOptions options, params MatchInfo[] infos)
		{
			this.EnsureRows();

			ArgumentGuard.CheckEnum(options, "options");

			// Do a basic validity check of the passed in match infos.
			//
			this.ValidateColumnInfos( infos );

			// Matchers are built only after the infos pass validation.
			IVisibilityTest filterer = this.BuildFindMatchers( infos );

			bool rowListChanged = this.FilteredCount() > 0;
			// first, reset the column's visible flags in case this is
			// being called more than once
			//
			this.columnCollection.ClearFiltersInUse();
			this.ActiveFilters.ApplyFilter( filterer, options );

			rowListChanged = rowListChanged || this.FilteredCount() > 0;

			// update the list to display the new row set
			this.owner.ReportChange( null, ListRowStateChangedFlags.FilteredRows, 
				rowListChanged, false );
		}

		/// <summary>
		/// Set whether a single row is filtered out.
		/// </summary>
		internal bool SetFiltered( int rowIndex, bool filtered )
		{
			this.ValidateRowIndex( rowIndex );
			this.columnCollection.ClearFiltersInUse();
			// A single row is passed as a range from rowIndex to rowIndex.
			return this.ActiveFilters.SetRange( rowIndex, rowIndex, this.displayOrder, filtered );
		}

		/// <summary>
		/// Set whether a range of rows is filtered out.
		/// </summary>
		internal bool SetRangeFiltered( int rowIndex, int count, bool filtered )
		{
			this.ValidateRowRange( rowIndex, ref count );
			this.columnCollection.ClearFiltersInUse();
			return this.ActiveFilters.SetRange( rowIndex, count, this.displayOrder, filtered );
		}

		/// <summary>
		/// Set the filtered state of a range of rows from an array of flags.
		/// </summary>
		internal bool SetFilteredFlags( int rowIndex, int count, bool[] filtered )
		{
			// Here ValidateRowsRange is used, and count is then used as a length: the loop covers
			// rowIndex to rowIndex + count - 1.
			this.ValidateRowsRange( rowIndex, ref count );

			// A null array shows up as a NullReferenceException on Length and is reported as an
			// ArgumentNullException for filtered.
			try
			{
				if ( filtered.Length < count )
					throw new ArgumentOutOfRangeException( "count" );
			}
			catch ( NullReferenceException )
			{
				throw new ArgumentNullException( "filtered" );
			}

			this.columnCollection.ClearFiltersInUse();

			ISpanLayout format = this.displayOrder;
			bool anyChanged = false;
			// When format.GetMappedCount() is 0, display positions equal list positions, so no offset mapping
			// is needed.
			if ( 0 == format.GetMappedCount() )
			{
				for ( int in_i = 0; in_i < count; in_i++ )
					anyChanged |= this.ActiveFilters.SetBit( rowIndex + in_i, filtered[in_i] );
			}
			else
			{
				for ( int in_i = 0; in_i < count; in_i++ )
					anyChanged |= this.ActiveFilters.SetBit( ((IOffsetProvider)format).GetOffset( rowIndex + in_i ), filtered[in_i] );
			}
			return anyChanged;
		}

		/// <summary>
		/// Set the filtered state of the given rows.
		/// </summary>
		internal bool SetFilteredRows( int[] rowIndexes, bool filtered )
		{
			// The indexes are validated before any bit is set, so an invalid index leaves the
			// filter unchanged.
			this.ValidateRows( rowIndexes );
			this.columnCollection.ClearFiltersInUse();

			int count = rowIndexes.Length;

			ISpanLayout format = this.displayOrder;
			bool anyChanged = false;
			if ( 0 == format.GetMappedCount() )
			{
				for ( int n = 0; n < count; n++ )
					anyChanged |= this.ActiveFilters.SetBit( rowIndexes[n], filtered );
			}
			else
			{
				for ( int n = 0; n < count; n++ )
					anyChanged |= this.ActiveFilters.SetBit( ((IOffsetProvider)format).GetOffset( rowIndexes[n] ), filtered );
			}
			return anyChanged;
		}

		/// <summary>
		/// Number of filtered rows.
		/// </summary>
		internal int FilteredCount( )
		{
			return this.ActiveFilters.Count();
		}

		/// <summary>
		/// Rebuilds the row filter from the filters set on the columns.
		/// </summary>
		internal void ApplyColumnFilters( ListUserAction action, char keyChar, Keys keyData )
		{
			ListColumnCollection columns = this.columnCollection;
			int matchCount = 0;
			MatchInfo[] matches = null;

			// The match infos of all columns are collected and combined, so a row must satisfy
			// every active column filter.
			for ( int columnIndex = 0; columnIndex < columns.count; columnIndex++ )
			{
				ListColumn column = columns.items[columnIndex];
				if ( !column.ColumnFiltersInUse )
					continue;

				ColumnFilterCollection filters = column.InternalColumnFilters;
				if ( filters == null || filters.Count == 0 )
					continue;

				ColumnFilter[] filterArray = filters.ToArray();
				// matchCount counts infos across all columns, while i only counts within the
				// current column.
				for ( int i = 0; i < filterArray.Length; matchCount++, i++ )
				{
					// The array grows by one slot per filter, so its length always equals
					// matchCount + 1 while a slot is being filled.
					if ( matchCount == 0 )
					{
						matches = new MatchInfo[1];
					}
					else
					{
						MatchInfo[] grown = new MatchInfo[matchCount + 1];
						Array.Copy( matches, 0, grown, 0, matchCount );
						matches = grown;
					}

					ColumnFilter filter = filterArray[i];
					switch ( filter.filterType )
					{
						case FindMatchInfoType.Compare:
							matches[matchCount] = new MatchInfo( columnIndex, filter.CompareTo, filter.CompareMethod );
							break;
						case FindMatchInfoType.CompareString:
							matches[matchCount] = new MatchInfo( columnIndex, filter.CompareToString, filter.CompareMethod, filter.CompareUIText );
							break;
						case FindMatchInfoType.Regex:
							matches[matchCount] = new MatchInfo( columnIndex, filter.Regex, filter.CompareUIText );
							break;
						case FindMatchInfoType.RegularExpression:
							matches[matchCount] = new MatchInfo( columnIndex, filter.RegularExpression, filter.CompareUIText );
							break;
						case FindMatchInfoType.MatchItemCallback:
							matches[matchCount] = new MatchInfo( columnIndex, filter.MatchItemCallback );
							break;
					}
				}
			}

			// With no column filters left, the filter is cleared. Listeners are told only if that
			// hid rows before.
			if ( matchCount == 0 )
			{
				if ( this.ActiveFilters.TryClear() )
				{
					this.owner.ReportChange( null, ListRowStateChangedFlags.FilteredRows, action, keyChar, keyData, true, false );
					return;
				}
				((ThemedControlBase)owner).Repaint();
				return;
			}

			bool rowListChanged = this.FilteredCount() > 0;
			IVisibilityTest filterer = this.BuildFindMatchers( matches );
			// ClearExistingFilter replaces earlier filters, because the column filters describe
			// the whole filter state.
			this.ActiveFilters.ApplyFilter( filterer, FilterOptions.ClearExistingFilter );
			rowListChanged = rowListChanged || this.FilteredCount() > 0;

			this.owner.ReportChange( null, ListRowStateChangedFlags.FilteredRows, action, keyChar, keyData, rowListChanged, false );
		}

        #endregion // Row Filters



		#region Row Properties that depend on checkStates



		/// <summary>
		/// Create an array of indexes into the primary list of the
		/// rows in the checkmark list.
		/// </summary>
		internal int[] GetCheckedIndices( )
		{
			this.EnsureCheckStates();

			return this.checkStates.GetCheckedPositions( this.displayOrder );
		}


		/// <summary>
		/// Count the rows within a range that meet the given conditions.
        /// </summary>
        /// <param name="rowIndex">Index of the first row.</param>
        /// <param name="count">Number of rows.</param>
        /// <param name="unfilteredOnly">Skip rows that are filtered out.</param>
        /// <param name="selectedOnly">Count only selected rows.</param>
        /// <param name="checkStateOnly">Count only rows in the tracked check state.</param>
		internal int CountRange( int rowIndex, int count, bool unfilteredOnly, bool selectedOnly, bool checkStateOnly)
		{
			// After this call the loop and the shortcut below treat count as the last row index,
			// inclusive. For example, rowIndex 2 with count 5 covers rows 2 to 5, which is 4 rows.
			this.ValidateRowRange( rowIndex, ref count );

			if ( selectedOnly )
				this.EnsureMultiSelect();

			if ( checkStateOnly )
				this.EnsureCheckStates();

			// With no condition given, every row in the range counts, so no per-row test is
			// needed.
			if ( ! ( unfilteredOnly || selectedOnly || checkStateOnly ) )
				return count - rowIndex + 1;

			int retVal = 0;

			for ( int in_i = rowIndex; in_i <= count; in_i++ )
			{
				// Filter, selection and check bits are kept by list position, so each display row
				// is mapped first.
				int primaryIndex = ((IOffsetProvider)this.displayOrder).GetOffset( in_i );

				// proceed if we aren't only interested in those that
				// aren't filtered or if the row isn't filtered
				if ( ! unfilteredOnly || ! this.ActiveFilters.IsSet( primaryIndex ) )
				{
					// only proceed if Selected isn't being checked or 
					// if the row is selected
					if ( selectedOnly && 
						( this.selectionMode == SelectionMode.One ? in_i != selectedIndex : 
						! this.Selection.IsSet( primaryIndex ) ) )
						continue;
                
					// checkStates.c tests the row's tracked state, which IsRowUnchecked also uses.
					if ( ! checkStateOnly || this.checkStates.IsUnchecked( primaryIndex )  )
						retVal++;
				}
			}

			return retVal;
		}

		internal CheckState GetCheckState( int index )
		{
			this.EnsureCheckStates();
			// Check states are ensured before validation, so GetCheckState prepares them even when
			// the index then throws.
			this.ValidateRowIndex( index );
			return this.checkStates.GetState( ((IOffsetProvider)this.displayOrder).GetOffset( index ) );
		}

		/// <summary>
		/// Get an array of indexes that represent all filtered rows.
		/// </summary>
		internal int[] GetFilteredIndices( )
		{
			return this.ActiveFilters.GetSetIndices(this.displayOrder);
		}

		/// <summary>
		/// Get an array of row indexes that have been marked as indeterminate.
		/// </summary>
		internal int[] GetIndeterminateIndices( )
		{
			this.EnsureCheckStates();

			return this.checkStates.GetIndeterminatePositions(this.displayOrder);
		}

		/// <summary>
		/// Retrieve an array of indexes that represent the current selection.
		/// </summary>
		/// <returns>An integer array containing the indexes of the selected items. 
		/// The array of integers is the same size as the number of selected items.
        /// </returns>
		internal int[] GetSelectedIndices( )
		{
			this.EnsureMultiSelect();

			return this.Selection.GetSetIndices(this.displayOrder);
		}

		/// <summary>
		/// Get the number of unchecked rows.
		/// </summary>
		internal int UncheckedRowCount( )
		{
			this.EnsureCheckStates( );

			return this.checkStates.CountUnchecked( );
		}

		/// <summary>
		/// Determine if the specified row is unchecked.
		/// </summary>
		/// <param name="index">Row index of interest</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if the 'index' 
		/// parameter is out of bounds.</exception>
		internal bool IsRowUnchecked( int index )
		{
			this.EnsureCheckStates();

			this.ValidateRowIndex( index );
			return this.checkStates.IsUnchecked( ((IOffsetProvider)this.displayOrder).GetOffset( index ) );
		}

		/// <summary>
		/// Determine if the row identified by the 'index', index is
		/// hidden because of the filter criteria.
		/// </summary>
		/// <param name="index">Index of row of interest.</param>
		/// <returns>true if the specified row has been filtered out.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the 'index' 
		/// parameter is out of bounds.</exception>
		/// <remarks>
		/// <para class="note"><b>Note</b>&nbsp;&nbsp; Index is in relation to the 
		/// public list, not the primary list.</para>
		/// </remarks>
		internal bool IsRowFiltered( int index )
		{
			this.ValidateRowIndex( index );
			return this.ActiveFilters.IsSet( ((IOffsetProvider)this.displayOrder).GetOffset( index ) );
		}

		/// <summary>
		/// Determine whether the specified row is checked.
		/// </summary>
		/// <param name="index">Row of interest.</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when the 'index' 
		/// parameter is out of bounds.</exception>
		internal bool IsRowChecked( int index )
		{
			this.EnsureCheckStates();
			this.ValidateRowIndex( index );
			return this.checkStates.IsChecked( ((IOffsetProvider)this.displayOrder).GetOffset( index ) );
		}

		/// <summary>
		/// Get whether a row is selected.
		/// </summary>
		/// <param name="index">Row of interest.</param>
		/// <returns>true if row is selected.</returns>
		internal bool IsRowSelected( int index )
		{
			this.ValidateRowIndex( index );
			// With selection disabled, no row is ever selected, whatever the bits hold.
			if ( this.selectionMode == SelectionMode.None )
				return false;

			// selectedIndex is tested first because in single-select mode it is the only record of
			// the selection.
			if ( index == this.selectedIndex )
				return true;

			if ( this.selectionMode == SelectionMode.One )
				return false;

			// In multi-select mode the bits are authoritative, keyed by list position.
			return this.Selection.IsSet( ((IOffsetProvider)this.displayOrder).GetOffset( index ) );
		}

		/// <summary>
		/// Determine whether the specified row is indeterminate.
		/// </summary>
		/// <param name="index">Index of interest.</param>
		internal bool IsRowIndeterminate( int index )
		{
			this.EnsureCheckStates();

			this.ValidateRowIndex( index );

			return this.checkStates.IsIndeterminate( ((IOffsetProvider)this.displayOrder).GetOffset( index ) );
		}

		#endregion // Row Properties that depend on checkStates

		#region Internal Row Property Methods

        /// <summary>
        /// Returns the number of selected items.
        /// </summary>
        /// <returns>The number of selected items</returns>
        internal int GetSelectedCount( )
        {
            // Returns the number of selected rows for the current selection mode.
            switch ( this.selectionMode )
				{
                case SelectionMode.None:
                    return 0;

                case SelectionMode.One:
                    // Single-select mode has one selected row or none, depending on selectedIndex.
                    if ( this.selectedIndex == -1 )
                        return 0;
                    return 1;
				
                default:
                    return this.Selection.Count();
				}
        }

        internal int SelectedIndex()
		{
			return this.selectedIndex;
		}

		#region CheckState Methods

		/// <summary>
		/// Set the checkstate for rows matching the match condition(s).
        /// </summary>
        /// <param name="infos">Set of columns and values to use as filter criteria.</param>  
        /// <param name="state">The check state to apply.</param>
        /// <param name="filtered">Whether filtered rows are left out.</param>
		internal bool SetCheckStateByMatch( MatchInfo[] infos, CheckState state, bool filtered )
		{
			this.EnsureCheckStates();
			this.EnsureRows();
			this.ValidateColumnInfos( infos );
            ArgumentGuard.CheckEnum(state, "state");
            IVisibilityTest filterer = this.BuildFindMatchers(infos);
			// The filtered argument decides whether rows that are filtered out are changed as
			// well.
			return this.checkStates.SetStateWhere(filterer, state, filtered);
		}

        /// <summary>
        /// Set the row to the new checkmark state.
        /// </summary>
        /// <param name="rowIndex">Row to apply new checkmark state.</param>
        /// <param name="state">One of the CheckState values.</param>
        internal bool SetCheckState( int rowIndex, System.Windows.Forms.CheckState state )
		{
			this.EnsureCheckStates();

			this.ValidateRowIndex( rowIndex );
			ArgumentGuard.CheckEnum( state, "state" );

			// The row is mapped to its list position before its check state is stored.
			return this.checkStates.SetState( ((IOffsetProvider)this.displayOrder).GetOffset( rowIndex ), state );
		}

		/// <summary> 
		/// Set or clear checkmarks on rows within a range of rows. 
        /// </summary> 
        /// <param name="rowIndex">Index of the first row to process.</param> 
		/// <param name="count">Number of rows to process.</param> 
		/// <param name="state">Flag specifying what state the checkmarks 
		/// should be in.</param> 
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the 'rowIndex' 
        /// parameter does not reference an existing row. </exception> 
		internal bool SetCheckStateRange( int rowIndex, int count, System.Windows.Forms.CheckState state )
		{
			this.EnsureCheckStates();

			this.ValidateRowRange( rowIndex, ref count );

			ArgumentGuard.CheckEnum( state, "state" );

			return this.checkStates.SetStateRange( rowIndex, count, this.displayOrder, state );
		}

        /// <summary> 
        /// Set or clear checkmarks on rows within a range of rows. 
        /// </summary> 
        /// <param name="rowIndex">Index of the first row to process.</param> 
        /// <param name="count">Number of rows to process.</param> 
        /// <param name="state">Flags specifying what state the checkmarks  
        /// should be in.</param> 
        /// <returns>True if any rows were changed.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the 'count' 
        /// parameter is greater than the number of elements in the 
        /// 'state' parameter. </exception> 
		internal bool SetCheckStates( int rowIndex, int count, System.Windows.Forms.CheckState[] state )
		{
			this.EnsureCheckStates();

			// As in SetFilteredFlags, count is a length here and must not exceed state.Length.
			this.ValidateRowsRange( rowIndex, ref count );

			try
			{
				if ( state.Length < count )
					throw new ArgumentOutOfRangeException( "count" );
			}
			catch ( NullReferenceException )
			{
				throw new ArgumentNullException( "state" );
			}
			
			bool anyChanged = false;

			ISpanLayout format = this.displayOrder;
			// When format.GetMappedCount() is 0, display and list positions coincide and rows are used
			// directly.
			if ( 0 == format.GetMappedCount() )
			{
				for ( int in_i = 0; in_i < count; in_i++ )
					anyChanged |= this.checkStates.SetState( rowIndex + in_i, state[in_i] );
			}
			else
			{
				for ( int in_i = 0; in_i < count; in_i++ )
					anyChanged |= this.checkStates.SetState( ((IOffsetProvider)format).GetOffset( rowIndex + in_i ), state[in_i] );
			}

			return anyChanged;
		}

		/// <summary>
		/// Set or clear checkmarks on the given rows. 
		/// </summary>
		/// <param name="rowIndexes">Indexes of the rows to process.</param>
		/// <param name="state">Flag specifying what state the checkmarks 
		/// should be placed in.</param>
		/// <returns>True if any rows were changed.</returns>
		internal bool SetCheckStatesAt( int[] rowIndexes, System.Windows.Forms.CheckState state )
		{
			this.EnsureCheckStates();

			this.ValidateRows( rowIndexes );

			ArgumentGuard.CheckEnum( state, "state" );

			int count = rowIndexes.Length;

			ISpanLayout format = this.displayOrder;
            if (0 == format.GetMappedCount())
            {
				bool anyChanged = false;
                for (int n = 0; n < count; n++)
                    anyChanged |= this.checkStates.SetState( rowIndexes[n], state );
				return anyChanged;
            }
			else
			{
				bool anyChanged = false;
                for (int n = 0; n < count; n++)
                    anyChanged |= this.checkStates.SetState( ((IOffsetProvider)format).GetOffset( rowIndexes[n] ), state );
				return anyChanged;
			}
		}
		#endregion // CheckState Methods

		#region Selection Methods

		/// <summary>
		/// Set rows that match the match condition as selected or 
		/// unselected.
		/// </summary>
		/// <param name="infos">Match object containing info about which
		/// columns and values to act on.</param>
		/// <param name="selected">True for selected and false for deselect 
		/// rows.</param>
		/// <param name="filtered">Whether filtered rows are left out.</param>
		/// <returns>Returns flags indicating which changes were made.</returns>
		internal Almelix.WinForms.ListControls.ListRowStateChangedFlags SelectByMatch( MatchInfo[] infos, bool selected, bool filtered)
		{
			this.EnsureMultiSelect();
			this.EnsureRows();
			this.ValidateColumnInfos( infos );
			Almelix.WinForms.ListControls.ListRowStateChangedFlags cf = Almelix.WinForms.ListControls.ListRowStateChangedFlags.None;

            IVisibilityTest filterer = this.BuildFindMatchers(infos);
            // selectedIndex is recomputed only when some selection bit actually changed.
            if (this.Selection.UpdateByFilter(filterer, selected, filtered))
			{
				cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedRows;
				// After a bulk change, selectedIndex becomes the first selected row, or whatever
				// FindFirst returns when no row is selected.
				int nc = this.Selection.FindFirst( this.displayOrder );
				if ( this.selectedIndex != nc )
				{
					this.selectedIndex = nc;
					cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedIndex;
				}
			}
			return cf;
		}

		/// <summary>
		/// Set rows that match the match callback as selected or unselected.
		/// </summary>
		/// <param name="callback">Decides for each row whether it matches.</param>
		/// <param name="selected">True for selected and false for deselect rows.</param>
		/// <param name="filtered">Whether filtered rows are left out.</param>
		/// <returns>The mask of the events to fire.</returns>
		internal Almelix.WinForms.ListControls.ListRowStateChangedFlags SelectByCallback( MatchRowCallback callback, bool selected, bool filtered)
		{
			this.EnsureMultiSelect();
			this.EnsureRows();

			Almelix.WinForms.ListControls.ListRowStateChangedFlags cf = Almelix.WinForms.ListControls.ListRowStateChangedFlags.None;

			// synthesize a matcher that wraps the callback
			//
			IVisibilityTest bm = new MatchRowCallbackAdapter(callback, this.displayOrder);

            if (this.Selection.UpdateByFilter(bm, selected, filtered))
			{
				cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedRows;
				int nc = this.Selection.FindFirst( this.displayOrder );
				if ( this.selectedIndex != nc )
				{
					this.selectedIndex = nc;
					cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedIndex;
				}
			}
			return cf;
		}

		/// <summary>
		/// Set a row as selected or not.
		/// </summary>
		/// <param name="index">Index of row to be set.</param>
		/// <param name="selected">True to select the row.</param>
		internal Almelix.WinForms.ListControls.ListRowStateChangedFlags SetRowSelected( int index, bool selected)
		{
			this.EnsureSelectable();
			this.ValidateRowIndex( index );

			Almelix.WinForms.ListControls.ListRowStateChangedFlags cf = Almelix.WinForms.ListControls.ListRowStateChangedFlags.None;

			// Single-select mode keeps no bits; only selectedIndex is updated.
			if ( this.selectionMode == SelectionMode.One )
			{
				if ( selected )
				{
					if ( this.selectedIndex != index )
					{
						this.selectedIndex = index;
						cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedIndex | Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedRows;
					}
				}
				// If the item was already unselected then
				// we should not fire this event.
				else if (this.selectedIndex == index)
				{
					this.selectedIndex = -1;
					cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedIndex | Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedRows;
				}
			}
			else if (this.Selection.SetBit(((IOffsetProvider)this.displayOrder).GetOffset(index), selected))
			{
				cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedRows;
				int nc;
				if ( selected )
				{
					// selectedIndex stays the lowest selected index. For example, with row 7
					// selected, selecting row 3 makes it 3, while selecting row 9 keeps 7.
					if ( this.selectedIndex == -1 )
						nc = index;
					else
						nc = Math.Min( this.selectedIndex, index );
				}
				else
					nc = this.Selection.FindFirst( this.displayOrder );

				// The selected index changes only if the index is different.
				if ( this.selectedIndex != nc )
				{
					this.selectedIndex = nc;
					cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedIndex;
				}
			}
			return cf;
		}

		/// <summary>
		/// Set the rows first to last in the public list as 
		/// selected or unselected.
		/// </summary>
		/// <param name="first">Index of first row to be set as selected or 
		/// unselected.</param>
		/// <param name="last">Index of last row to be set as selected or 
		/// unselected, or -1 for the last row of the list.</param>
		/// <param name="selected">Global flag to set values to true or false.</param>
		/// <returns>The mask of the events to fire.</returns>
		internal Almelix.WinForms.ListControls.ListRowStateChangedFlags SetRangeSelected( int first, int last, bool selected)
		{
			this.EnsureMultiSelect();
			this.ValidateRowRange( first, ref last );

			Almelix.WinForms.ListControls.ListRowStateChangedFlags cf = Almelix.WinForms.ListControls.ListRowStateChangedFlags.None;

            if (this.Selection.SetRange(first, last, this.displayOrder, selected))
			{
				cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedRows;

				// We need to set the selected index properly
				// on a select/deselect range
				int nc;
				// Selecting a range can only lower selectedIndex to the range's first row.
				if ( selected )
				{
					if ( this.selectedIndex == -1 )
						nc = first;
						// we want the lowest index.
					else
						nc = Math.Min( this.selectedIndex, first );
				}
				else
					nc = this.Selection.FindFirst( this.displayOrder );

				if ( this.selectedIndex != nc )
				{
					this.selectedIndex = nc;
					cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedIndex;
				}
			}

			return cf;
		}



		/// <summary> 
		/// Set a range of rows to selected or unselected.
		/// </summary> 
		/// <param name="rowIndex">Index of first row to process relative to the public list.</param> 
		/// <param name="count">Number of rows in the public list to set selected 
		/// or deselected.</param> 
		/// <param name="selected">Array of boolean flags specifying if row should 
		/// be selected or not</param> 
		/// <returns>The mask of the events to fire.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if the 'count' 
		/// parameter is too great.</exception>
		internal Almelix.WinForms.ListControls.ListRowStateChangedFlags SetSelectedFlags( int rowIndex, int count, bool[] selected )
		{
			this.EnsureMultiSelect();
			// count is a length here, checked against selected.Length below.
			this.ValidateRowsRange( rowIndex, ref count );

			try
			{
				if ( selected.Length < count )
					throw new ArgumentOutOfRangeException( "count" );
			}
			catch ( NullReferenceException )
			{
				throw new ArgumentNullException( "selected" );
			}

			ISpanLayout format = this.displayOrder;
			bool anyChanged = false;
			if ( 0 == format.GetMappedCount() )
			{
				for ( int in_i = 0; in_i < count; in_i++ )
					anyChanged |= this.Selection.SetBit( rowIndex + in_i, selected[in_i] );
			}
			else
			{
				for ( int in_i = 0; in_i < count; in_i++ )
					anyChanged |= this.Selection.SetBit( ((IOffsetProvider)format).GetOffset( rowIndex + in_i ), selected[in_i] );
			}
			Almelix.WinForms.ListControls.ListRowStateChangedFlags cf = Almelix.WinForms.ListControls.ListRowStateChangedFlags.None;
			if ( anyChanged )
			{
				cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedRows;

				// Individual flags can both add and remove rows, so the lowest selected row is
				// always searched again, never derived with Math.Min.
				int nc = this.Selection.FindFirst( this.displayOrder );

				if ( this.selectedIndex != nc )
				{
					this.selectedIndex = nc;
					cf |= Almelix.WinForms.ListControls.ListRowStateChangedFlags.SelectedIndex;
				}
			}
			return cf;
		}

		#endregion // Selection Methods

		#endregion // Internal Row Property Methods
    }
}
