/*
 * Stores sizing and layout settings in the shared Properties bag, each with a default, and
 * computes auto-sized column widths and row heights from measured content. Setters check their
 * input, write through Properties and call owner.UpdateMetrics only when the stored value changed
 * and the change can affect layout. Column auto-sizing runs through ApplyColumnAutoSize, which
 * combines a header measurement with a row measurement and clamps the result to a min/max pair; a
 * maximum of -1 leaves the width unbounded. Row auto-sizing measures each chosen column into one
 * shared array of heights, keeping the largest value per row, then stores that array in
 * rowHeights. The measuring helpers share one Graphics through a ref parameter, which is obtained
 * on first need and disposed by the caller only when it is not the owner's own.
 */
#pragma warning disable 1591


namespace App.WinForms.Internal
{
	partial class ListRowManager
	{
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetAutoSizeColsMaxWidth()
		{
			// Defaults to 400 when no value has been stored.
			return Properties.GetInt( ComponentKey.AutoSizeColsMaxWidth, 400 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAutoSizeColsMaxWidth( int value )
		{
			// A value of -1 is accepted as no upper bound; any other value must not be below the
			// current minimum, so with a minimum of 3, setting 2 throws while 3 or -1 is accepted.
			if ( value < -1 || (value != -1 && this.GetAutoSizeColsMinWidth() > value) )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.AutoSizeColsMaxWidthMsg ) );

			Properties.SetInt( ComponentKey.AutoSizeColsMaxWidth, value, 400 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int GetAutoSizeColsMinWidth()
		{
			return Properties.GetInt( ComponentKey.AutoSizeColsMinWidth, 3 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAutoSizeColsMinWidth( int value )
		{
			// The minimum is checked against the current maximum, so raising both limits needs the
			// maximum set first; with a maximum of 400, setting a minimum of 500 throws unless the
			// maximum is -1.
			int maxWidth = this.GetAutoSizeColsMaxWidth();

			if ( value < 0 || (value > maxWidth && maxWidth != -1) )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.AutoSizeColsMinWidthMsg ) );

			Properties.SetInt( ComponentKey.AutoSizeColsMinWidth, value, 3 );
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetAutoSizeRowsMaxHeight()
		{
			return Properties.GetInt( ComponentKey.AutoSizeRowsMaxHeight, 400 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAutoSizeRowsMaxHeight( int value )
		{
			// Same rule as the column maximum: either -1 or a value not below the current minimum
			// height.
			if ( value < -1 || (value != -1 && this.GetAutoSizeRowsMinHeight() > value) )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.AutoSizeRowsMaxHeightMsg ) );

			Properties.SetInt( ComponentKey.AutoSizeRowsMaxHeight, value, 400 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int GetAutoSizeRowsMinHeight()
		{
			// Unlike the column minimum, the default here is -1.
			return Properties.GetInt( ComponentKey.AutoSizeRowsMinHeight, -1 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAutoSizeRowsMinHeight( int value )
		{
			int maxHeight = this.GetAutoSizeRowsMaxHeight();

			// The row minimum may be -1, while the column minimum setter rejects anything below 0.
			if ( value < -1 || (maxHeight != -1 && value > maxHeight) )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.AutoSizeRowsMinHeightMsg ) );

			Properties.SetInt( ComponentKey.AutoSizeRowsMinHeight, value, -1 );
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal bool GetColumnHeaders()
		{
			// Bit 16 of Flags holds whether column headers are shown.
			return ((Flags & 16) != 0);
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetColumnHeaders( bool value )
		{
			// An unchanged value returns at once, so no layout pass is requested.
			if ( this.GetColumnHeaders() != value )
			{
				if ( value )
					Flags |= 16;
				else 
					Flags &= ~16;

				// Showing the headers affects layout only when the header or group header height is
				// non-zero, so layout is requested only in that case.
				if ( this.GetHeaderHeight() != 0 || this.GetGroupHeaderHeight() != 0 )
					owner.UpdateMetrics();
			}
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetColumnSetRows()
		{
			return ColumnSetRows;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetColumnSetRows( int value )
		{
			if ( ColumnSetRows != value )
			{
				// Validation runs only when the value differs, so assigning the current value
				// again never throws.
				ArgumentGuard.CheckPositive( value, "value" );
				ColumnSetRows = value;

				// With no columns there is no column layout to rebuild.
				if ( columnCollection.count > 0 )
					owner.UpdateMetrics();
			}
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal Almelix.WinForms.Drawing.ColumnSetWidth GetColumnSetWidth()
		{
			// Stored as an int with default 1 and cast back to the enum.
			return (Almelix.WinForms.Drawing.ColumnSetWidth) Properties.GetInt( ComponentKey.ColumnSetWidth, 1 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetColumnSetWidth( Almelix.WinForms.Drawing.ColumnSetWidth value )
		{
			// SetEnum returns true only when the value changed. Layout is requested only when it
			// changed, ColumnSetRows is greater than 1 and columns exist.
			if ( Properties.SetEnum( ComponentKey.ColumnSetWidth, value, 1 ) && ColumnSetRows > 1 && columnCollection.count > 0 )
				owner.UpdateMetrics();
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetPreferredColumnWidth()
		{
			// Read from the ComponentKey.HeaderHeight entry with default 75.
			return Properties.GetInt( ComponentKey.HeaderHeight, 75 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetPreferredColumnWidth( int value )
		{
			// Negative widths are rejected; 0 is allowed.
			if ( value < 0 )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.ArgGreaterThanOrEqual0Msg ) );

			// Layout is refreshed only when SetInt returns true and at least one column exists.
			if ( Properties.SetInt( ComponentKey.HeaderHeight, value, 75 ) && columnCollection.count > 0 )
				owner.UpdateMetrics();
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetPreferredRowHeight()
		{
			// Defaults to -1 when nothing has been stored.
			return Properties.GetInt( ComponentKey.ScrollOffset, -1 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetPreferredRowHeight( int value )
		{
			// Any value from -10 upward is accepted.
			if ( value < -10 )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.ArgGreaterThanOrEqualMinus10Msg ) );

			// Unlike the column width setter, this refreshes layout on any change, even when there
			// are no columns.
			if ( Properties.SetInt( ComponentKey.ScrollOffset, value, -1 ) )
				owner.UpdateMetrics();
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetFrozenColumnCount()
		{
			return Properties.GetInt( ComponentKey.FrozenColumnCount, -1 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetFrozenColumnCount( int value )
		{
			// The value is validated only when it differs from the stored one; -1 is both the
			// default and the lowest value the guard accepts.
			if ( this.GetFrozenColumnCount() != value )
			{
				ArgumentGuard.CheckNotLessThanMinusOne( value, "value" );

				Properties.SetInt( ComponentKey.FrozenColumnCount, value, -1 );

				if ( columnCollection.count > 0 )
					owner.UpdateMetrics();
			}
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetGroupHeaderHeight()
		{
			return Properties.GetInt( ComponentKey.IndentLevel, 0 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetGroupHeaderHeight( int value )
		{
			// Same lower bound of -10 as the other height setters.
			if ( value < -10 )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.ArgGreaterThanOrEqualMinus10Msg ) );

			// The group header height changes layout only while the column headers are shown.
			if ( Properties.SetInt( ComponentKey.IndentLevel, value, 0 ) && this.GetColumnHeaders() )
				owner.UpdateMetrics();
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetHeaderHeight()
		{
			return Properties.GetInt( ComponentKey.ItemPadding, 28 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetHeaderHeight( int value )
		{
			if ( value < -10 )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.ArgGreaterThanOrEqualMinus10Msg ) );

			// The header height changes layout only while the column headers are shown.
			if ( Properties.SetInt( ComponentKey.ItemPadding, value, 28 ) && this.GetColumnHeaders() )
				owner.UpdateMetrics();
		}


		internal Almelix.WinForms.ListControls.ListLayoutInfo LayoutInfo
		{
			get
			{
				// The first read builds a ListLayoutInfo for the owner and stores it in
				// Properties, so later reads return that same instance.
				Almelix.WinForms.ListControls.ListLayoutInfo info = Properties.GetObject( ComponentKey.LayoutInfo ) as Almelix.WinForms.ListControls.ListLayoutInfo;

				if ( info == null )
				{
					info = new Almelix.WinForms.ListControls.ListLayoutInfo( owner );

					Properties.SetObject( ComponentKey.LayoutInfo, info );
				}

				return info;
			}
		}


		[System.Runtime.CompilerServices.SpecialName]
		internal int GetListRows()
		{
			return Properties.GetInt( ComponentKey.ListRows, 8 );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetListRows( int value )
		{
			// At least one row is required; the default is 8.
			if ( value < 1 )
				throw new System.ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.ListRowsMsg ) );

			if ( Properties.SetInt( ComponentKey.ListRows, value, 8 ) )
				owner.UpdateMetrics();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal Almelix.WinForms.Drawing.ScrollBarVisibility GetScrollBarVisibility()
		{
			// No default is passed here, unlike the other getters.
			return (Almelix.WinForms.Drawing.ScrollBarVisibility) Properties.GetInt( ComponentKey.ScrollBarVisibility );
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void SetScrollBarVisibility( Almelix.WinForms.Drawing.ScrollBarVisibility value )
		{
			if ( Properties.SetEnum( ComponentKey.ScrollBarVisibility, value ) )
				owner.UpdateMetrics();
		}


		internal void AutoSizeColumn( Almelix.WinForms.ListControls.ListColumn column, Almelix.WinForms.Common.AutoSizeColMethod method, bool internalUpdate )
		{
			// Uses the limits stored through the AutoSizeCols minimum and maximum settings.
			this.ApplyColumnAutoSize( column, method, this.GetAutoSizeColsMinWidth(), this.GetAutoSizeColsMaxWidth(), internalUpdate );
		}

		internal void AutoSizeColumnInRange( Almelix.WinForms.ListControls.ListColumn column, Almelix.WinForms.Common.AutoSizeColMethod method, int min, int max, bool internalUpdate )
		{
			// The checks follow the property rules: min at least 0, max either -1 or at least min.
			// For example min 50 with max 20 throws, while min 50 with max -1 passes.
			ArgumentGuard.CheckNotNegative( min, "min" );
			ArgumentGuard.CheckNotLessThanMinusOne( max, "max" );

			if ( min > max && max > -1 )
				throw new System.ArgumentOutOfRangeException( "max", max, ImageResources.GetString( ResourceKeys.AutoSizeColsMaxParameterMsg ) );

			this.ApplyColumnAutoSize( column, method, min, max, internalUpdate );
		}

		private void ApplyColumnAutoSize( Almelix.WinForms.ListControls.ListColumn column, Almelix.WinForms.Common.AutoSizeColMethod method, int min, int max, bool internalUpdate )
		{
			// When the range holds one value, or max is 0, nothing is measured and the width is
			// set straight to max through the Width setter, whatever internalUpdate says.
			if ( min == max || max == 0 )
			{
				column.Width = max;
				return;
			}

			// contentWidth ends as the larger of the header and row measurements, each already
			// including its padding.
			int					contentWidth = 0;
			System.Drawing.Graphics	graphics = null;
			Almelix.WinForms.Drawing.ThemeManager thmMgr = owner.GetThemeManager();

			try
			{
				// Only the three header methods measure the header; AllRows and VisibleRowsOnly
				// start from 0.
				switch ( method )
				{
					case Almelix.WinForms.Common.AutoSizeColMethod.HeaderOnly:
					case Almelix.WinForms.Common.AutoSizeColMethod.HeaderPlusAllRows:
					case Almelix.WinForms.Common.AutoSizeColMethod.HeaderPlusVisibleRows:
						contentWidth = this.MeasureHeaderWidth( column, max, thmMgr, ref graphics );
						break;
				}

				if ( rowCount > 0 )
				{
					// Row measuring is skipped once the header alone reaches a bounded maximum,
					// since clamping would give max anyway.
					if ( max == -1 || contentWidth < max )
					{
						switch ( method )
						{
							case Almelix.WinForms.Common.AutoSizeColMethod.AllRows:
							case Almelix.WinForms.Common.AutoSizeColMethod.HeaderPlusAllRows:
								// The all-rows methods pass allRows as true; the visible-row
								// methods pass false and measure only the visible range.
								contentWidth = System.Math.Max( contentWidth, this.MeasureItemColumnWidth( column, max, true, thmMgr, ref graphics ) );
								break;
					
							case Almelix.WinForms.Common.AutoSizeColMethod.HeaderPlusVisibleRows:
							case Almelix.WinForms.Common.AutoSizeColMethod.VisibleRowsOnly:
								contentWidth = System.Math.Max( contentWidth, this.MeasureItemColumnWidth( column, max, false, thmMgr, ref graphics ) );
								break;
						}
					}
				}
			}
			finally
			{
				// A helper may have taken the owner's own Graphics or created a new one; only a
				// created one is disposed here.
				if ( graphics != null && graphics != owner.GetGraphics() )
					graphics.Dispose();
			}

			int width;

			// With no upper bound the width is only raised to min; otherwise it is clamped, so
			// with min 3 and max 400 a contentWidth of 520 gives 400 and a contentWidth of 1 gives
			// 3.
			if ( max == -1 )
				width = System.Math.Max( min, contentWidth );
			else 
				width = ArgumentGuard.Clamp( min, max, contentWidth );

			// internalUpdate routes the result through SetAutoSizedWidth instead of the Width
			// setter.
			if ( internalUpdate )
				column.SetAutoSizedWidth( width );
			else
				column.Width = width;
		}

		private int MeasureHeaderWidth( Almelix.WinForms.ListControls.ListColumn column, int maxWidth, Almelix.WinForms.Drawing.ThemeManager themeManager, ref System.Drawing.Graphics graphics )
		{
			// The header layout reserves room for each element flagged here, so the flags follow
			// which header parts the column actually has.
			Almelix.WinForms.ListControls.ListHeaderElements elements = Almelix.WinForms.ListControls.ListHeaderElements.None;
		
			if ( column.HeaderBehavior == Almelix.WinForms.ListControls.ListHeaderBehavior.SortColumn )
				elements = Almelix.WinForms.ListControls.ListHeaderElements.SortIndicator;

			// Every header button also adds Separator and ToolBar; OR-ing those bits in more than
			// once has no further effect.
			if ( column.HeaderButton1 != null )
				elements |= Almelix.WinForms.ListControls.ListHeaderElements.HeaderButton1 |
					Almelix.WinForms.ListControls.ListHeaderElements.Separator |
					Almelix.WinForms.ListControls.ListHeaderElements.ToolBar;

			if ( column.HeaderButton2 != null )
				elements |= Almelix.WinForms.ListControls.ListHeaderElements.HeaderButton2 |
					Almelix.WinForms.ListControls.ListHeaderElements.Separator |
					Almelix.WinForms.ListControls.ListHeaderElements.ToolBar;

			if ( column.HeaderFilterButton != null )
				elements |= Almelix.WinForms.ListControls.ListHeaderElements.FilterMenuButton | 
					Almelix.WinForms.ListControls.ListHeaderElements.Separator |
					Almelix.WinForms.ListControls.ListHeaderElements.ToggleFilterButton | 
					Almelix.WinForms.ListControls.ListHeaderElements.ToolBar;

			if ( column.HeaderFilterBySelectionButton != null )
				elements |= Almelix.WinForms.ListControls.ListHeaderElements.FilterBySelectionButton | 
					Almelix.WinForms.ListControls.ListHeaderElements.Separator |
					Almelix.WinForms.ListControls.ListHeaderElements.ToolBar;

			Almelix.WinForms.Common.ShowHideButton shb = column.ShowHideButton;

			// A show/hide button marked settingsOnlyFlag is given no space.
			if ( shb != null && !shb.settingsOnlyFlag )
				elements |= Almelix.WinForms.ListControls.ListHeaderElements.ShowHideButton;

			// The layout is computed in a 10000 by 10000 box, so the content rectangle is what
			// remains once the header elements are placed.
			Almelix.WinForms.ListControls.ListHeaderLayout hl = new Almelix.WinForms.ListControls.ListHeaderLayout( themeManager, new System.Drawing.Rectangle( 0, 0, 10000, 10000 ), this.IsRightToLeft(), column.Index, elements );

			Almelix.WinForms.ListControls.IListColumnLayoutProvider lclp = column.CustomLayoutProvider;
			
			// A custom layout provider replaces the default arrangement, so its element sizes feed
			// into padding.
			if ( lclp == null )
				hl.SetDefaultLayout();
			else
				lclp.SetHeaderLayout( hl );

			// padding is the width the non-content elements take; a content rectangle 9970 wide
			// gives 30, and Math.Max keeps the result from going negative.
			int padding = System.Math.Max( 0, 10000 - hl.contentRectangle.Width );

			// If the elements alone exceed the limit, measuring the content could not change the
			// clamped result.
			if ( maxWidth != -1 && padding > maxWidth )
				return maxWidth;

			// Checkbox and image headers are sized from the glyph or image width, not from text.
			switch ( column.HeaderContentType )
			{
				case Almelix.WinForms.Drawing.ContentType.CheckBox:
					return padding + themeManager.CheckBoxSize.Width;

				case Almelix.WinForms.Drawing.ContentType.Image:
					return padding + PaintHelpers.GetImageWidth( column.HeaderImage );

				case Almelix.WinForms.Drawing.ContentType.ImageTranslationList:
					return padding + PaintHelpers.GetImageWidth( column.GetHeaderTranslatedImage() );
			}

			// A null text, an empty text, or formatted text that converts to null leaves only the
			// padding.
			string text = this.GetHeaderText( column.Index, column );

			if ( text == null )
				return padding;

			// Formatted text is reduced to plain text before measuring, and only when it contains
			// '<', so plain strings skip the conversion.
			if ( column.HeaderTextRenderMethod == Almelix.WinForms.Drawing.TextRenderMethod.FormattedText && text.IndexOf( '<' ) != -1 )
			{
				text = FormattedTextHelper.ToPlainText( text );

				if ( text == null )
					return padding;
			}

			int length = text.Length;

			if ( length == 0 )
				return padding;

			// The Graphics is fetched once and handed back through the ref parameter, so later
			// measuring in the same run reuses it.
			if ( graphics == null )
			{
				graphics = owner.GetGraphics();

				if ( graphics == null )
					graphics = owner.CreateGraphics();
			}

			TextFormatSpec cli = column.GetHeaderTextFormat();
			// The header measurement uses ItemFont and falls back to the owner's Font when that is
			// null.
			System.Drawing.Font fnt = this.ItemFont;

			if ( fnt == null )
				fnt = owner.Font;

			int textWidth;

			// The measurer gets 10000 as its width argument, the same bound used for the layout
			// box.
			using ( TextMetrics metrics = cli.CreateMeasurer( graphics, fnt, this.IsRightToLeft(), owner.UseCompatibleTextRendering, 10000 ) )
				textWidth = metrics.MeasureWidth( text, length );

			return padding + textWidth;
		}

		private int MeasureItemColumnWidth( Almelix.WinForms.ListControls.ListColumn column, int maxWidth, bool allRows, Almelix.WinForms.Drawing.ThemeManager themeManager, ref System.Drawing.Graphics graphics )
		{
			// These locals hold the row order, the per-row state set and the active filter set
			// that are used to skip hidden rows.
			ISpanLayout				layout	= displayOrder;
			CellStateSet			rowStates	= rowHeights;
			BitSet					filters	= ActiveFilters;
			int						first;
			int						last;
			int						filteredCount	= 0;
			bool					hasHidden		= false;

			// The all-rows path covers the whole list and does no hidden-row counting.
			if ( allRows )
			{
				first = 0;
				last = rowCount - 1;
			}
			else
			{
				// When firstVisibleRow is -1, the visible path falls back to every row.
				if ( firstVisibleRow == -1 )
				{
					first = 0;
					last = rowCount - 1;
				}
				else
				{
					first = firstVisibleRow;
					last = lastVisibleRow;
				}

				filteredCount = filters.Count();

				// When every row is filtered out there is nothing to measure, so 0 is returned and
				// the caller keeps the header width.
				if ( filteredCount == rowCount )
					return 0;

				int hiddenCount = filteredCount;

				// hiddenCount starts as the total filtered count and is narrowed to the range:
				// without rowStates, filters are recounted only for a strict subrange; with
				// rowStates, free rows are counted, and filtered rows are excluded as well when
				// there are any.
				if ( rowStates == null )
				{
					if ( hiddenCount > 0 && (first > 0 || last < rowCount - 1) )
						hiddenCount = filters.CountInRange( first, last, layout );
				}
				else if ( hiddenCount == 0 )
					hiddenCount = rowStates.CountFree( first, last, false, layout );
				else
					hiddenCount = rowStates.CountFreeOrExcluded( first, last, false, layout, filters );

				// If every row in first..last is hidden, for example range 10..19 with hiddenCount
				// 10, the rows add nothing.
				if ( last - first + 1 == hiddenCount )
					return 0;

				// hasHidden switches the loop below into skipping mode; otherwise every row in
				// range is measured directly.
				if ( hiddenCount > 0 )
					hasHidden = true;
			}

			int columnIndex = column.Index;
			Almelix.WinForms.ListControls.ListItemElements elements = Almelix.WinForms.ListControls.ListItemElements.None;

			// Item elements mirror the header case: the cell button and, in the checked-list
			// column, its checkbox take space from the content area.
			if ( column.CellButton != null )
				elements = Almelix.WinForms.ListControls.ListItemElements.CellButton;

			if ( this.CheckedList && columnIndex == this.CheckedListCol )
				elements |= Almelix.WinForms.ListControls.ListItemElements.CheckedListCheckBox;

			Almelix.WinForms.ListControls.ListItemLayout itemLayout = new Almelix.WinForms.ListControls.ListItemLayout( themeManager, new System.Drawing.Rectangle( 0, 0, 10000, 10000 ), this.IsRightToLeft(), columnIndex, elements, -1, this.GetMaxBorderWidth(), column.ItemLineThickness() );

			Almelix.WinForms.ListControls.IListColumnLayoutProvider provider = column.CustomLayoutProvider;
			
			if ( provider == null )
				itemLayout.SetDefaultLayout();
			else
				provider.SetItemLayout( itemLayout );

			// Same 10000-box method as the header: padding is the horizontal space the cell's own
			// elements use.
			int padding = System.Math.Max( 0, 10000 - itemLayout.contentRectangle.Width );

			if ( maxWidth != -1 && padding > maxWidth )
				return maxWidth;

			Almelix.WinForms.Drawing.ContentType contentType = column.ItemContentType;

			// Checkbox cells all have the same width, so no rows are read.
			if ( contentType == Almelix.WinForms.Drawing.ContentType.CheckBox )
				return padding + themeManager.CheckBoxSize.Width;

			int width = 0;

			// Text columns first try the min/max shortcut; a result of -1 means it does not apply,
			// and the per-row loop runs.
			if ( contentType == Almelix.WinForms.Drawing.ContentType.Text )
			{
				width = this.MeasureDataColumnWidth( columnIndex, column, first, last, ref graphics );
				
				if ( width != -1 )
					return padding + width;

				width = 0;
			}
			
			DefaultItemSource source;
			
			// With no ItemIndexes, the source is looked up with index 0 and no collection.
			if ( ItemIndexes == null )
				source = column.GetItemSource( 0, null );
			else
				source = column.GetItemSource( ItemIndexes[columnIndex], columnCollection );

			if ( source == null )
				return padding;

			TextMetrics metrics = null;

			try
			{
				// A text measurer is built only for text and string-translation content; for other
				// content, metrics stays null and is passed to MeasureWidth as null.
				if ( contentType == Almelix.WinForms.Drawing.ContentType.Text || contentType == Almelix.WinForms.Drawing.ContentType.StringTranslationList )
				{
					if ( graphics == null )
					{
						graphics = owner.GetGraphics();
						if ( graphics == null )
							graphics = owner.CreateGraphics();
					}

					TextFormatSpec cli = column.GetItemTextFormat();
					System.Drawing.Font fnt = owner.Font;

					metrics = cli.CreateMeasurer( graphics, fnt, this.IsRightToLeft(), owner.UseCompatibleTextRendering, 10000 );
				}

				// first is advanced inside the loop as well as by the increment, so it serves as
				// the cursor.
				for ( ; first <= last; first++ )
				{
					if ( hasHidden ) 
					{
						// In skipping mode the cursor jumps to the next row that is not hidden,
						// choosing among the same sets as the count above; -1 ends the loop.
						if ( rowStates == null )
							first = filters.FindNthClear( first, 1, layout );
						else if ( filteredCount == 0 )
							first = rowStates.FindUsed( first, 1, false, layout );
						else
							first = rowStates.FindUsedExcluding( first, 1, false, layout, filters );

						if ( first == -1 )
							break;
					}

					// Rows are measured at their offset in the display order.
					width = System.Math.Max( width, source.MeasureWidth( ((IOffsetProvider) layout).GetOffset( first ), metrics ) );

					// Measuring stops early once padding plus width passes the limit, since the
					// result would be clamped to maxWidth anyway.
					if ( maxWidth != -1 && padding + width > maxWidth )
						return maxWidth;
				}
			}
			finally
			{
				// Only the measurer is disposed here; the Graphics is left to the caller.
				if ( metrics != null )
					metrics.Dispose();
			}

			return padding + width;
		}
		
		private int MeasureDataColumnWidth( int columnIndex, Almelix.WinForms.ListControls.ListColumn column, int firstRow, int lastRow, ref System.Drawing.Graphics graphics )
		{
			// Finds the column's data type; an Empty type code falls back to the element type.
			ColumnBase data = column.GetColumnData();

			System.TypeCode typeCode = data.GetTypeCode();

			if ( typeCode == System.TypeCode.Empty )
				typeCode = System.Type.GetTypeCode( data.elementType );

			bool isBoolean;

			// Only booleans and numeric types use the shortcut; any other type returns -1, so the
			// caller measures each row.
			switch ( typeCode )
			{
				case System.TypeCode.Boolean:
					isBoolean = true;
					break;
				
				case System.TypeCode.SByte:
				case System.TypeCode.Byte:
				case System.TypeCode.Int16:
				case System.TypeCode.UInt16:
				case System.TypeCode.Int32:
				case System.TypeCode.UInt32:
				case System.TypeCode.Int64:
				case System.TypeCode.UInt64:
				case System.TypeCode.Single:
				case System.TypeCode.Double:
				case System.TypeCode.Decimal:
					isBoolean = false;
					break;
				
				default:
					return -1;
			}

			// A non-default text render method, or a merge format on an item index above 0, also
			// returns -1.
			if ( column.ItemTextRenderMethod != Almelix.WinForms.Drawing.TextRenderMethod.Default )
				return -1;

			if ( ItemIndexes != null && ItemIndexes[columnIndex] > 0 )
			{
				if ( ArgumentGuard.HasText( column.ShowHideButton.ItemMergeFormat ) )
					return -1;
			}

			// texts holds two candidates: true and false for booleans, or the range's min and max
			// for numbers.
			string[] texts = new string[2];

			object[] formatArgs = null;
			string format = column.TextFormat;
			System.IFormatProvider provider = null;

			// When a format string is set, values go through string.Format with the column's
			// provider, or the invariant culture when it has none.
			if ( ArgumentGuard.HasText( format ) )	// TextFormat property is not null or empty
			{
				provider = column.TextFormatProvider;

				if ( provider == null )
					provider = ArgumentGuard.InvariantCulture;

				formatArgs = new object[1];
			}

			// Booleans measure both possible texts, for example True and False when there is no
			// format.
			if ( isBoolean )
			{
				if ( provider != null )
				{
					formatArgs[0] = true;
					texts[0] = string.Format( provider, format, formatArgs );

					formatArgs[0] = false;
					texts[1] = string.Format( provider, format, formatArgs );
				}
				else
				{
					texts[0] = System.Boolean.TrueString;
					texts[1] = System.Boolean.FalseString;
				}
			}
			else
			{
				decimal min;
				decimal max;
				// The data is switched to indexed for the Min and Max queries, and its earlier
				// state is restored in finally even if a query throws.
				bool wasIndexed = data.IsIndexed();

				try
				{
					data.SetIndexed( true );

					// Min and max over the row range ignore DBNull and are converted to decimal,
					// so values 5, -120 and 42 yield the texts -120 and 42.
					min = System.Convert.ToDecimal( this.CalculateScalar( data, Almelix.WinForms.Data.ScalarFunction.Min, firstRow, lastRow, Almelix.WinForms.Data.CalculateScalarOptions.IgnoreDBNull, null ), ArgumentGuard.InvariantCulture );
					max = System.Convert.ToDecimal( this.CalculateScalar( data, Almelix.WinForms.Data.ScalarFunction.Max, firstRow, lastRow, Almelix.WinForms.Data.CalculateScalarOptions.IgnoreDBNull, null ), ArgumentGuard.InvariantCulture );
				}
				finally
				{
					data.SetIndexed( wasIndexed );
				}

				if ( provider != null )
				{
					formatArgs[0] = min;
					texts[0] = string.Format( provider, format, formatArgs );

					formatArgs[0] = max;
					texts[1] = string.Format( provider, format, formatArgs );
				}
				else
				{
					texts[0] = min.ToString( ArgumentGuard.InvariantCulture );
					texts[1] = max.ToString( ArgumentGuard.InvariantCulture );
				}
			}

			if ( texts != null )
			{
				if ( graphics == null )
				{
					graphics = owner.GetGraphics();
					if ( graphics == null )
						graphics = owner.CreateGraphics();
				}

				TextFormatSpec cli = column.GetItemTextFormat();
				System.Drawing.Font fnt = owner.Font;
				int textWidth = 0;

				using ( TextMetrics metrics = cli.CreateMeasurer( graphics, fnt, this.IsRightToLeft(), owner.UseCompatibleTextRendering, 10000 ) )
				{
					// The wider of the texts is kept; null or empty texts are skipped.
					foreach ( string text in texts )
					{
						if ( text != null )
						{
							int length = text.Length;
							if ( length > 0 )
								textWidth = System.Math.Max( textWidth, metrics.MeasureWidth( text, length ) );
						}
					}

					// For nullable data, NullText is also measured, but only when it is non-empty
					// and FindValue returns a positive result for DBNull in the range.
					if ( data.IsNullable() )
					{
						string nullText = column.NullText;

						if ( nullText != null )
						{
							int nullLength = nullText.Length;

							if ( nullLength > 0 && data.FindValue( System.DBNull.Value, firstRow, lastRow - firstRow + 1, displayOrder, false ) > 0 )
								textWidth = System.Math.Max( textWidth, metrics.MeasureWidth( nullText, nullLength ) );
						}
					}
				}

				// The width excludes padding; MeasureItemColumnWidth adds it.
				return textWidth;
			}

			return -1;
		}

			
		internal void AutoSizeRows( Almelix.WinForms.Common.AutoSizeRowsOptions options, int firstColumn, int lastColumn, int firstRow, int lastRow )
		{
			// Rows and columns are made valid before the ranges are checked, and ValidateRange and
			// ValidateRowRange may adjust lastColumn and lastRow.
			this.EnsureRows();

			columnCollection.EnsureValid();

			columnCollection.ValidateRange( firstColumn, ref lastColumn );
			this.ValidateRowRange( firstRow, ref lastRow );

			ArgumentGuard.CheckEnum( options, "options" );

			int minHeight = this.GetAutoSizeRowsMinHeight();	
			int maxHeight = this.GetAutoSizeRowsMaxHeight();	

			// When both limits are equal and not -1, or max is 0, every row in range is set to
			// maxHeight without measuring.
			if ( (minHeight == maxHeight && maxHeight != -1) || maxHeight == 0 )
			{
				// Simple value set; don't need all the loops..

				if ( rowHeights == null )
					rowHeights = new CellStateSet( rowCount );

				rowHeights.SetRange( firstRow, lastRow, displayOrder, maxHeight );

				owner.UpdateMetrics();
				return;
			}

			Almelix.WinForms.ListControls.ListColumn column;
			// heights has one slot per row in range, with slot 0 for firstRow; the array is rented
			// and later returned.
			int[] heights = ArgumentGuard.RentIntArray( lastRow - firstRow + 1 );
			System.Drawing.Graphics graphics = null;

			try
			{
				for ( int index = firstColumn; index <= lastColumn; index++ )
				{
					column = columnCollection.items[index];

					// Columns with an ActualWidth of 0 are skipped unless IncludeHiddenCols is
					// set, and SkipImageCols drops image columns.
					if ( (options & Almelix.WinForms.Common.AutoSizeRowsOptions.IncludeHiddenCols) != 0 || column.ActualWidth != 0 )
					{
						if ( (options & Almelix.WinForms.Common.AutoSizeRowsOptions.SkipImageCols) != 0 )
						{
							switch ( column.ItemContentType )
							{
								case Almelix.WinForms.Drawing.ContentType.Image:
								case Almelix.WinForms.Drawing.ContentType.ImageTranslationList:
									continue;
							}
						}

						// Each column can only raise the slots, so heights ends as the tallest
						// value per row across the columns.
						this.MeasureRowHeights( index, column, minHeight, maxHeight, firstRow, lastRow, ref graphics, heights );
					}
				}
			}
			finally
			{
				if ( graphics != null && graphics != owner.GetGraphics() )
					graphics.Dispose();
			}

			// With ResetZero, slots that stayed 0 are stored as -11 instead.
			if ( (options & Almelix.WinForms.Common.AutoSizeRowsOptions.ResetZero) != 0 )
			{
				for ( int row = firstRow, slot = 0 ; row <= lastRow ; row++, slot++ )
				{
					if ( heights[slot] == 0 )
						heights[slot] = -11;
				}
			}

			if ( rowHeights == null )
				rowHeights = new CellStateSet( rowCount );

			// Values are written in display order starting at firstRow, and then the rented array
			// is given back.
			rowHeights.SetValues( firstRow, lastRow - firstRow + 1, displayOrder, heights );
			ArgumentGuard.ReturnArray( heights );

			owner.UpdateMetrics();
		}

		private void MeasureRowHeights( int columnIndex, Almelix.WinForms.ListControls.ListColumn column, int minHeight, int maxHeight, int firstRow, int lastRow, ref System.Drawing.Graphics graphics, int[] heights )
		{
			Almelix.WinForms.ListControls.ListItemElements elements = Almelix.WinForms.ListControls.ListItemElements.None;

			if ( column.CellButton != null )
				elements = Almelix.WinForms.ListControls.ListItemElements.CellButton;

			if ( this.CheckedList && columnIndex == this.CheckedListCol )
				elements |= Almelix.WinForms.ListControls.ListItemElements.CheckedListCheckBox;

            // A column with an ActualWidth of 0 is laid out in a 10000-wide box instead.
            int width = column.ActualWidth;

			if ( width == 0 )
				width = 10000;

			Almelix.WinForms.Drawing.ThemeManager themeManager = owner.GetThemeManager();
			Almelix.WinForms.ListControls.ListItemLayout itemLayout = new Almelix.WinForms.ListControls.ListItemLayout( themeManager, new System.Drawing.Rectangle( 0, 0, width, 10000 ), this.IsRightToLeft(), columnIndex, elements, -1, this.GetMaxBorderWidth(), column.ItemLineThickness() );

			Almelix.WinForms.ListControls.IListColumnLayoutProvider provider = column.CustomLayoutProvider;
			
			if ( provider == null )
				itemLayout.SetDefaultLayout();
			else
				provider.SetItemLayout( itemLayout );

			// Vertical padding comes from the same box method; the content width is read later for
			// the text measurer.
			int padding = System.Math.Max( 0, 10000 - itemLayout.contentRectangle.Height );

			// If vertical padding alone exceeds maxHeight, every slot is set to maxHeight, the
			// value clamping would reach anyway.
			if ( maxHeight != -1 && padding > maxHeight )
			{
				for ( int slot = 0, row = firstRow ; row <= lastRow ; row++, slot++ )
				{
					heights[slot] = maxHeight;
				}
				return;
			}

			// The text measurer below gets this content width, so the measured heights depend on
			// the column's current width.
			width = itemLayout.contentRectangle.Width;

			switch ( column.ItemContentType )
			{
				// Checkbox cells have a fixed height: padding plus the theme's checkbox height.
				case Almelix.WinForms.Drawing.ContentType.CheckBox:
				{
					int height = padding + themeManager.CheckBoxSize.Height;
					
					for ( int slot = 0, row = firstRow ; row <= lastRow ; row++, slot++ )
					{
						// Each slot keeps the larger of its stored and new height, then applies
						// the limits; with min -1 and max 400, stored 20 and new 35 give 35, and
						// new 500 gives 400.
						if ( maxHeight == -1 )
							heights[slot] = System.Math.Max( minHeight, System.Math.Max( heights[slot], height ) );
						else 
							heights[slot] = ArgumentGuard.Clamp( minHeight, maxHeight, System.Math.Max( heights[slot], height ) );
					}

					return;
				}
			}

			DefaultItemSource source;

			if ( ItemIndexes == null )
				source = column.GetItemSource( 0, null );
			else 
				source = column.GetItemSource( ItemIndexes[columnIndex], columnCollection );

			// With no item source, every row gets at least the padding height.
			if ( source == null )
			{
				int height = padding;
				
				for ( int slot = 0, row = firstRow ; row <= lastRow ; row++, slot++ )
				{
					if ( maxHeight == -1 )
						heights[slot] = System.Math.Max( minHeight, System.Math.Max( heights[slot], height ) );
					else 
						heights[slot] = ArgumentGuard.Clamp( minHeight, maxHeight, System.Math.Max( heights[slot], height ) );
				}
				return;
			}

			TextMetrics ciMeasureInfo = null;

			if ( column.ItemContentType == Almelix.WinForms.Drawing.ContentType.Text || column.ItemContentType == Almelix.WinForms.Drawing.ContentType.StringTranslationList )
			{
				if ( graphics == null )
				{
					graphics = owner.GetGraphics();
					
					if ( graphics == null )
						graphics = owner.CreateGraphics();
				}

				TextFormatSpec cli = column.GetItemTextFormat();
				System.Drawing.Font fnt = owner.Font;

				ciMeasureInfo = cli.CreateMeasurer( graphics, fnt, this.IsRightToLeft(), owner.UseCompatibleTextRendering, width );
			}

			try
			{
				for ( int slot = 0, row = firstRow ; row <= lastRow ; row++, slot++ )
				{
					// Rows are read at their display-order offset, so slot i is display position
					// firstRow + i.
					int height = padding + source.MeasureHeight( ((IOffsetProvider) displayOrder).GetOffset( row ), ciMeasureInfo );

					if ( maxHeight == -1 )
						heights[slot] = System.Math.Max( minHeight, System.Math.Max( heights[slot], height ) );
					else 
						heights[slot] = ArgumentGuard.Clamp( minHeight, maxHeight, System.Math.Max( heights[slot], height ) );
				}
			}
			finally
			{
				// Only the measurer is disposed; the Graphics belongs to AutoSizeRows.
				if ( ciMeasureInfo != null )
					ciMeasureInfo.Dispose();
			}
		}

		/// <summary>
		/// This returns the thicker of the two grid lines. Each line counts only when its matching
		/// color has a non-zero alpha.
		/// </summary>
		private int GetMaxBorderWidth()
		{
			// The cell line style counts through SelectionBackColor and the header line style
			// through HighlightColor.
			int left = 0;
			int right = 0;
			System.Drawing.Color clr = this.SelectionBackColor;
			
			if ( clr.A > 0 )
				left = PaintHelpers.GetLineThickness( this.CellLineStyle );

			if ( this.HighlightColor.A > 0 )
				right = PaintHelpers.GetLineThickness( this.HeaderLineStyle );

			return System.Math.Max( left, right );
		}
	}
}

#pragma warning restore 1591
