/*
 * Computes the list's screen geometry and finds what lies under a point. LayoutScrollBars splits
 * ClientArea into group header, header, row area and scroll bars, and stores them in the *Bounds
 * fields. ArrangeColumns reads ItemBounds or ColumnHeaderBounds to fill ColumnSpans, so it depends
 * on those bounds being set first. LayoutGroupHeader, LayoutHeader and LayoutItem turn these spans
 * into per-cell layout objects, and HitTestInternal asks those layouts, or the scroll bars, which
 * element is under a point. UpdateHotTracking compares each new hit test with the stored HitTest
 * to choose what to repaint and which sizing cursor to show, and the key handlers turn keys into
 * scrolling, focus and selection.
 */
using System;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;
using System.Windows.Forms;
using System.Drawing;

namespace App.WinForms.Internal
{
	internal partial class ListRowManager
	{
		/// <summary>
		/// Builds or reuses the layout for the group header whose group id is columnIndex; the same
		/// value also indexes the column that supplies settings and provider. With
		/// GroupColumnIndexes set, X moves right past every visible column of a lower group and
		/// Width sums the columns of this group. For example, with widths 50, 60, 70 and group ids
		/// 0, 1, 1, group 1 gets X + 50 and width 130.
		/// </summary>
		private void LayoutGroupHeader(ThemeManager theme, ref ListGroupHeaderLayout layout, int columnIndex)
		{
			Rectangle layoutBounds = GroupHeaderBounds;
			if (GroupColumnIndexes != null)
			{
				// Width is rebuilt from this group's columns only, while X still starts at
				// GroupHeaderBounds.X and only grows.
				layoutBounds.Width = 0;
				for (int i = leftColumn; i <= lastVisibleColumn; i++)
				{
					// The walk stops at the first column with a higher group id, so group ids must
					// never decrease from leftColumn to lastVisibleColumn.
					if (GroupColumnIndexes[i] < columnIndex)
					{
						// Columns of width -1 share space with another column and add no width of
						// their own.
						if (ColumnWidths[i] != -1)
						{
							layoutBounds.X += ColumnWidths[i];
						}
					}
					else if (GroupColumnIndexes[i] == columnIndex)
					{
						if (ColumnWidths[i] != -1)
						{
							layoutBounds.Width = checked(layoutBounds.Width + ColumnWidths[i]);
						}
					}
					else
					{
						break;
					}
				}

				// The group that owns the last visible column is stretched to the band's right
				// edge. For example, a computed Right of 380 in a band ending at 400 adds 20 to
				// the width.
				if (columnIndex == GroupColumnIndexes[lastVisibleColumn])
				{
					layoutBounds.Width = checked(layoutBounds.Width + (GroupHeaderBounds.Right - layoutBounds.Right));
				}

				// Mirroring within the group header band only happens with more than one visible
				// column, the same test ArrangeColumns uses.
				if (lastVisibleColumn > leftColumn && IsRightToLeft())
				{
					PaintHelpers.MirrorRectangleInPlace(ref layoutBounds, GroupHeaderBounds.X, GroupHeaderBounds.Right);
				}
			}

			ListColumn column = columnCollection.InternalItem[columnIndex];
			ListGroupHeaderSettings settings = column.GroupHeaderSettings;
			IListColumnLayoutProvider provider = column.CustomLayoutProvider;
			ListGroupHeaderElements elements = ListGroupHeaderElements.None;

			// A missing settings object is replaced by a new default one, so the button checks
			// below read that instead of null.
			if (settings == null)
			{
				settings = new ListGroupHeaderSettings();
			}

			// Each button adds itself plus Separator and ToolBar, so any single button is enough
			// to turn on the separator and the toolbar.
			if (settings.Button1 != null) elements = ListGroupHeaderElements.HeaderButton1 | ListGroupHeaderElements.Separator | ListGroupHeaderElements.ToolBar;
			if (settings.Button2 != null) elements |= ListGroupHeaderElements.HeaderButton2 | ListGroupHeaderElements.Separator | ListGroupHeaderElements.ToolBar;
			if (settings.Button3 != null) elements |= ListGroupHeaderElements.HeaderButton3 | ListGroupHeaderElements.Separator | ListGroupHeaderElements.ToolBar;
			if (settings.Button4 != null) elements |= ListGroupHeaderElements.HeaderButton4 | ListGroupHeaderElements.Separator | ListGroupHeaderElements.ToolBar;
			ShowHideButton showHideButton = settings.ShowHideButton;
			// A show/hide button whose settingsOnlyFlag is set adds no element.
			if ((showHideButton != null) && !showHideButton.settingsOnlyFlag) elements |= ListGroupHeaderElements.ShowHideButton;

			// Passing layout by ref lets the caller keep one object across passes: null creates
			// it, otherwise ResetLayout reuses it with the new bounds and elements.
			if (layout == null)
			{
				layout = new ListGroupHeaderLayout(theme, layoutBounds, IsRightToLeft(), columnIndex, elements);
			}
			else
			{
				layout.ResetLayout(layoutBounds, columnIndex, elements);
			}

			// Without a provider the layout arranges itself; with one, the provider fills it in
			// first and ApplyLayout then applies the result.
			if (provider == null)
			{
				layout.SetDefaultLayout();
			}
			else
			{
				provider.SetGroupHeaderLayout(layout);
				layout.ApplyLayout();
			}
		}

		/// <summary>
		/// Builds or reuses the layout of one column header cell, taking its horizontal range from
		/// ColumnSpans filled by ArrangeColumns and its vertical extent from the header row
		/// metrics.
		/// </summary>
		private void LayoutHeader(ThemeManager theme, ref ListHeaderLayout layout, int columnIndex, ListColumn column)
		{

			Rectangle layoutBounds;

			// A column with its own width (not -1) starts at the top of the header band. A column
			// with width -1 sits in the column at SetStartColumns, RowOffsets header rows
			// down.
			if (ColumnWidths[columnIndex] != -1)
			{
				layoutBounds = ColumnSpans[columnIndex].ToRectangle(ColumnHeaderBounds.Y);

				// With a single header row the cell is one HeaderRowHeight tall whatever its span.
				// Otherwise it is HeaderRowHeight times RowSpans, for example 20 * 2 = 40.
				if (ColumnSetRows == 1)
				{
					layoutBounds.Height = HeaderRowHeight;
				}
				else
				{
					layoutBounds.Height = checked(HeaderRowHeight * RowSpans[columnIndex]);
				}
			}
			else
			{
				// A width -1 column borrows the horizontal span of the column at SetStartColumns.
				// For example, with HeaderRowHeight 20, RowOffsets 1 and RowSpans 1, the cell
				// starts 20 below the header top and is 20 tall.
				layoutBounds = ColumnSpans[SetStartColumns[columnIndex]].ToRectangle(ColumnHeaderBounds.Y);
				layoutBounds.Y = checked(layoutBounds.Y + HeaderRowHeight * RowOffsets[columnIndex]);
				layoutBounds.Height = checked(HeaderRowHeight * RowSpans[columnIndex]);
			}

			IListColumnLayoutProvider provider = column.CustomLayoutProvider;
			ListHeaderElements elements = ListHeaderElements.None;
			// The sort indicator is the first element, so plain assignment is used here and later
			// elements are OR-ed in.
			if ((column.SortIndicator != SortIndicator.None)) elements = ListHeaderElements.SortIndicator;
			if (column.HeaderButton1 != null) elements |= ListHeaderElements.HeaderButton1 | ListHeaderElements.Separator | ListHeaderElements.ToolBar;
			if (column.HeaderButton2 != null) elements |= ListHeaderElements.HeaderButton2 | ListHeaderElements.Separator | ListHeaderElements.ToolBar;
			// A filter button brings in the toggle filter button together with the filter menu
			// button.
			if (column.HeaderFilterButton != null) elements |= ListHeaderElements.FilterMenuButton | ListHeaderElements.Separator | ListHeaderElements.ToggleFilterButton | ListHeaderElements.ToolBar;
			if (column.HeaderFilterBySelectionButton != null) elements |= ListHeaderElements.FilterBySelectionButton | ListHeaderElements.Separator | ListHeaderElements.ToolBar;
			ShowHideButton showHideButton = column.ShowHideButton;
			if ((showHideButton != null) && !showHideButton.settingsOnlyFlag) elements |= ListHeaderElements.ShowHideButton;

			if (layout == null)
			{
				layout = new ListHeaderLayout(theme, layoutBounds, IsRightToLeft(), columnIndex, elements);
			}
			else
			{
				layout.ResetLayout(layoutBounds, columnIndex, elements);
			}

			if (provider == null)
			{
				layout.SetDefaultLayout();
			}
			else
			{
				provider.SetHeaderLayout(layout);
				layout.ApplyLayout();
			}
		}

		/// <summary>
		/// Builds or reuses the layout of one row cell. Only a cell button and the checked-list
		/// check box can be requested as elements here.
		/// </summary>
		private void LayoutItem(ThemeManager theme, Rectangle cellBounds, ref ListItemLayout layout, IListColumnLayoutProvider provider, int columnIndex, int rowIndex, int rowSpan, int columnSpan, bool hasCellButton, bool hasCheckedListCheckBox)
		{
			ListItemElements elements = ListItemElements.None;

			if (hasCellButton) elements = ListItemElements.CellButton;

			if (hasCheckedListCheckBox) elements |= ListItemElements.CheckedListCheckBox;


			if (layout == null)
			{
				layout = new ListItemLayout(theme, cellBounds, IsRightToLeft(), columnIndex, elements, rowIndex, rowSpan, columnSpan);
			}
			else
			{
				// When the element set, column, cell height and the other stored values match, and
				// the provider is absent or reports a constant layout, the old layout is only
				// moved vertically. For example, old Y 100 and new Y 140 give an offset of 40,
				// with no full relayout.
				if ((elements == layout.VisibleElements) && (columnIndex == layout.ColumnIndex)
					&& ((provider == null) || (provider.ConstantItemLayout)) && ((cellBounds.Height == layout.bounds.Height) && rowSpan == layout.HorzLineThickness))
				{
					layout.OffsetLayout(rowIndex, rowSpan, checked(cellBounds.Y - layout.bounds.Y));
					return;
				}
				layout.ResetLayout(cellBounds, columnIndex, elements, rowIndex, rowSpan, columnSpan);
			}


			if (provider == null)
			{
				layout.SetDefaultLayout();
			}
			else
			{
				provider.SetItemLayout(layout);
				layout.ApplyLayout();
			}
		}

		/// <summary>
		/// Without group indexes every column reports group 0.
		/// </summary>
		internal int GetGroupId(int columnIndex)
		{
			if (GroupColumnIndexes == null)
			{
				return 0;
			}
			return GroupColumnIndexes[columnIndex];
		}

		/// <summary>
		/// Caches the owner's right-to-left setting in stateFlags: bit 0x80 marks the value as read
		/// and bit 0x100 holds the answer, and -257 is the mask that clears 0x100. Only
		/// RightToLeft.Yes counts as right-to-left. Once 0x80 is set, the owner is not read again
		/// until that bit is cleared.
		/// </summary>
		internal bool IsRightToLeft()
		{
			if ((stateFlags & 0x80) == 0)
			{
				if (owner.RightToLeft == RightToLeft.Yes)
				{
					stateFlags |= 0x100;
				}
				else
				{
					stateFlags &= -257;
				}
				stateFlags |= 0x80;
			}
			return ((stateFlags & 0x100) != 0);
		}

		/// <summary>
		/// Assigns horizontal ranges in ColumnSpans to the visible columns from leftColumn to
		/// lastVisibleColumn, left to right, then fills any blank space at the end and mirrors the
		/// ranges for right-to-left.
		/// </summary>
		private void ArrangeColumns()
		{
			int viewportContentStart, viewportContentEnd;

			// The row area is used when it exists; otherwise the header band gives the horizontal
			// extent.
			if (ItemBounds.Width > 0)
			{
				viewportContentStart = ItemBounds.X;
				viewportContentEnd = ItemBounds.Right;
			}
			else
			{
				viewportContentStart = ColumnHeaderBounds.X;
				viewportContentEnd = ColumnHeaderBounds.Right;
			}

			// leftColumnOffset is the scroll offset, so the first column may start left of
			// the viewport.
			int columnX = checked(viewportContentStart - leftColumnOffset);

			// Width -1 columns get no range here and take no space.
			for (int i = leftColumn; i <= lastVisibleColumn; i++)
			{
				if (ColumnWidths[i] != -1)
				{
					ColumnSpans[i].SetRange(columnX, ColumnWidths[i]);
					columnX = checked(columnX + ColumnWidths[i]);
				}
			}

			// Leftover space is handed to the column at GetFrozenColumnCount when that column is
			// visible, not the last one, and has its own width; the columns after it shift right
			// by the same amount. For example, a viewport end of 500 and a last column ending at
			// 440 give blankWidth 60. The widened width is also written back into ColumnWidths.
			if (columnX < viewportContentEnd)
			{
				int firstMovableColumn = GetFrozenColumnCount();

				// The last column is excluded here (the check is < lastVisibleColumn), so it never
				// counts as the firstMovableColumn to widen. That case falls through to simply
				// extending its end.
				if (firstMovableColumn != -1 
						&& firstMovableColumn >= leftColumn && firstMovableColumn < lastVisibleColumn 
						&& ColumnWidths[firstMovableColumn] != -1)
				{
					// This reads ColumnSpans[lastVisibleColumn].end, so the last column must be
					// visible. A -1 width leaves its range unset by the loop above.
					int blankWidth = checked(viewportContentEnd - ColumnSpans[lastVisibleColumn].end);
					ColumnWidths[firstMovableColumn] = checked(ColumnWidths[firstMovableColumn] + blankWidth);

					ColumnSpans[firstMovableColumn].end = checked(ColumnSpans[firstMovableColumn].end + blankWidth);

					for (int i = checked(firstMovableColumn + 1); i <= lastVisibleColumn; i = checked(i + 1))
					{
						if (ColumnWidths[i] != -1)
						{
							ColumnSpans[i].Shift(blankWidth);
						}
					}
				}
				else
				{
					// Otherwise the last visible column's end is pulled out to the viewport end.
					ColumnSpans[lastVisibleColumn].end = viewportContentEnd;
				}
			}

			// Each range is mirrored within the viewport, and only when more than one column is
			// visible.
			if (lastVisibleColumn > leftColumn && IsRightToLeft())
			{
				for (int i = leftColumn; i <= lastVisibleColumn; i++)
				{
					if (ColumnWidths[i] != -1)
					{
						ColumnSpans[i].Mirror(viewportContentStart, viewportContentEnd);
					}
				}
			}
		}

		/// <summary>
		/// Splits ClientArea into the group header, the header, the scroll bars and the row area,
		/// then stores the pieces (mirrored when right-to-left) in GroupHeaderBounds,
		/// ColumnHeaderBounds, HorizontalScrollBounds, ItemBounds and VerticalScrollBounds.
		/// </summary>
		private void LayoutScrollBars(bool causedByColumns, bool causedByRows)
		{
			// Headers and the horizontal bar need columns with a slot; the vertical bar needs
			// shown rows.
			bool hasContent = columnCollection.Count > 0 && HasAnySlottedColumn();
			bool hasRows = HasShownRows();
			Rectangle groupheader = Rectangle.Empty;
			Rectangle header = Rectangle.Empty;
			Rectangle availablespace = ClientArea;
			Rectangle hscroll = Rectangle.Empty;
			Rectangle vscroll = Rectangle.Empty;

			// The group header is cut from the top first and the column header below it, each
			// limited to the height that is left.
			if (hasContent && (GroupHeaderHeight > 0 || HeaderRowHeight > 0))
			{
				if (GroupHeaderHeight > 0 && availablespace.Height > 0)
				{
					groupheader = availablespace;
					groupheader.Height = Math.Min(GroupHeaderHeight, availablespace.Height);
					availablespace.Y = checked(availablespace.Y + groupheader.Height);
					availablespace.Height = checked(availablespace.Height - groupheader.Height);
				}
				if (HeaderRowHeight > 0 && availablespace.Height > 0)
				{
					header = availablespace;
					// The header height is HeaderRowHeight per header row, for example 20 * 3 = 60.
					header.Height = Math.Min(checked(HeaderRowHeight * ColumnSetRows), availablespace.Height);
					availablespace.Y = checked(availablespace.Y + header.Height);
					availablespace.Height = checked(availablespace.Height - header.Height);
				}
			}

			// Scroll bars set to always visible are reserved before measuring whether bars are
			// needed.
			ScrollBarVisibility visibility = GetScrollBarVisibility();
			bool horizontal = visibility == ScrollBarVisibility.BothAlwaysVisible || visibility == ScrollBarVisibility.HorzAlwaysVisible;
			bool vertical = visibility == ScrollBarVisibility.BothAlwaysVisible || visibility == ScrollBarVisibility.VertAlwaysVisible;
			ThemeManager theme = owner.GetThemeManager();
			int scrollBarHeight = theme.HorizontalScrollBarHeight;
			int scrollBarWidth = theme.VerticalScrollBarWidth;

			// When the layout is caused by columns, ListBounds and ClientArea grow by the bar
			// width instead of the content shrinking, so the bar lands just past the content in
			// the wider client area. causedByRows does the same for height.
			if (vertical)
			{
				if (causedByColumns)
				{
					ListBounds.Width = checked(ListBounds.Width + scrollBarWidth);
					ClientArea.Width = checked(ClientArea.Width + scrollBarWidth);
				}
				else
				{
					availablespace.Width = checked(availablespace.Width - scrollBarWidth);
				}
			}

			if (horizontal)
			{
				if (causedByRows)
				{
					ListBounds.Height = checked(ListBounds.Height + scrollBarHeight);
					ClientArea.Height = checked(ClientArea.Height + scrollBarHeight);
				}
				else
				{
					availablespace.Height = checked(availablespace.Height - scrollBarHeight);
				}
			}

			// Whether a vertical bar is needed is judged from the height left after headers and
			// any horizontal bar.
			if (hasRows && !vertical && availablespace.Height > 0)
			{
				vertical = NeedsScrollbar(availablespace.Height);
				if (vertical)
				{
					if (causedByColumns)
					{
						ListBounds.Width = checked(ListBounds.Width + scrollBarWidth);
						ClientArea.Width = checked(ClientArea.Width + scrollBarWidth);
					}
					else
					{
						availablespace.Width = checked(availablespace.Width - scrollBarWidth);
					}
				}
			}

			// Adding a horizontal bar takes scrollBarHeight from the rows, so rows that just fit
			// may no longer fit; that is why the vertical check runs again.
			if (hasContent && !horizontal && availablespace.Width > 0)
			{
				horizontal = ExceedsWidth(availablespace.Width);
				if (horizontal)
				{
					if (causedByRows)
					{
						ListBounds.Height = checked(ListBounds.Height + scrollBarHeight);
						ClientArea.Height = checked(ClientArea.Height + scrollBarHeight);
					}
					else
					{
						availablespace.Height = checked(availablespace.Height - scrollBarHeight);
					}

					if (hasRows && !vertical && availablespace.Height > 0)
					{
						vertical = NeedsScrollbar(availablespace.Height);
						if (vertical)
						{
							if (causedByColumns)
							{
								ListBounds.Width = checked(ListBounds.Width + scrollBarWidth);
								ClientArea.Width = checked(ClientArea.Width + scrollBarWidth);
							}
							else
							{
								availablespace.Width = checked(availablespace.Width - scrollBarWidth);
							}
						}
					}
				}
			}

			// If the bars took more space than there was, all bars and the row area are dropped.
			if (availablespace.Width < 0 || availablespace.Height < 0)
			{
				vertical = false;
				horizontal = false;
				hasRows = false;
				availablespace = Rectangle.Empty;
			}

			// With both bars, the vertical bar is shortened by scrollBarHeight, which leaves an
			// empty corner; the horizontal bar spans only the content width, so it stops at the
			// vertical bar.
			if (vertical && horizontal)
			{
				vscroll = ClientArea;
				vscroll.X = checked(vscroll.X + availablespace.Width);
				vscroll.Width = scrollBarWidth;
				vscroll.Height = checked(vscroll.Height - scrollBarHeight);
				hscroll = availablespace;
				hscroll.Y = checked(hscroll.Y + availablespace.Height);
				hscroll.Height = scrollBarHeight;
			}
			else if (vertical)
			{
				vscroll = ClientArea;
				vscroll.X = checked(vscroll.X + availablespace.Width);
				vscroll.Width = scrollBarWidth;
			}
			else if (horizontal)
			{
				hscroll = availablespace;
				hscroll.Y = checked(hscroll.Y + availablespace.Height);
				hscroll.Height = scrollBarHeight;
			}

			// Headers are narrowed to the content width so they do not extend over the vertical
			// bar's column.
			if (vertical)
			{
				if (groupheader.Width > 0)
				{
					groupheader.Width = availablespace.Width;
				}
				if (header.Width > 0)
				{
					header.Width = availablespace.Width;
				}
			}

			// ContentWidth keeps the usable content width, taken from the first area that exists.
			if (hasContent && hasRows)
			{
				ContentWidth = availablespace.Width;
			}
			else if (groupheader.Width > 0)
			{
				ContentWidth = groupheader.Width;
			}
			else if (header.Width > 0)
			{
				ContentWidth = header.Width;
			}

			// All bounds are cleared first, so any area not produced in this pass stays empty.
			GroupHeaderBounds = Rectangle.Empty;
			ColumnHeaderBounds = Rectangle.Empty;
			HorizontalScrollBounds = Rectangle.Empty;
			ItemBounds = Rectangle.Empty;
			VerticalScrollBounds = Rectangle.Empty;

			// The pieces are laid out left to right and then mirrored across ClientArea.
			if (IsRightToLeft())
			{
				int l = ClientArea.X;
				int r = ClientArea.Right;

				if (groupheader.Width > 0)
				{
					GroupHeaderBounds = PaintHelpers.MirroredRectangle(groupheader, l, r);
				}
				if (header.Width > 0)
				{
					ColumnHeaderBounds = PaintHelpers.MirroredRectangle(header, l, r);
				}
				if (hscroll.Width > 0)
				{
					HorizontalScrollBounds = PaintHelpers.MirroredRectangle(hscroll, l, r);
				}
				if (hasContent && hasRows)
				{
					ItemBounds = PaintHelpers.MirroredRectangle(availablespace, l, r);
				}
				if (vscroll.Width > 0)
				{
					VerticalScrollBounds = PaintHelpers.MirroredRectangle(vscroll, l, r);
				}
			}
			else
			{
				if (groupheader.Width > 0)
				{
					GroupHeaderBounds = groupheader;
				}
				if (header.Width > 0)
				{
					ColumnHeaderBounds = header;
				}
				if (hscroll.Width > 0)
				{
					HorizontalScrollBounds = hscroll;
				}
				if (hasContent && hasRows)
				{
					ItemBounds = availablespace;
				}
				if (vscroll.Width > 0)
				{
					VerticalScrollBounds = vscroll;
				}
			}
		}

		/// <summary>
		/// Takes a screen point and converts it to client coordinates; until layout has run, it
		/// reports None.
		/// </summary>
		internal virtual ListHitTest HitTestScreenPoint(Point p)
		{
			if (!IsLaidOut())
			{
				return new ListHitTest(ListRegion.None);
			}
			return HitTestInternal(owner.PointToClient(p));
		}

		/// <summary>
		/// Like HitTestScreenPoint, but gated on the owner being able to repaint rather than on
		/// layout.
		/// </summary>
		internal virtual ListHitTest HitTestAtPoint(Point p)
		{
			if (!((ThemedControlBase)owner).CanRepaint())
			{
				return new ListHitTest(ListRegion.None);
			}
			return HitTestInternal(owner.PointToClient(p));
		}

		/// <summary>
		/// Hit-tests the current mouse position, so the result follows the pointer and not any
		/// event point.
		/// </summary>
		protected virtual ListHitTest GetCurrentHitTestInfo()
		{
			if (!((ThemedControlBase)owner).CanRepaint())
			{
				return new ListHitTest(ListRegion.None);
			}

			return HitTestInternal(owner.PointToClient(Control.MousePosition));
		}

		/// <summary>
		/// Tests areas in a fixed order: header, rows, vertical bar, horizontal bar, group header,
		/// then the rest of the client area and the border. The first area that contains the point
		/// decides the result.
		/// </summary>
		protected ListHitTest HitTestInternal(Point point)
		{
			int columnIndex;
			ListLayout layout;
			ListElement element;
			Rectangle bounds;
			UserResizing userResizing;
			ListColumnCollection columns = columnCollection;
			if (ColumnHeaderBounds.Contains(point))
			{
				columnIndex = HitTestItem(point, -1);
				layout = GetHeaderLayout(columnIndex);
				bounds = layout.bounds;
				// The 3 pixels at the trailing edge of a header cell (the left edge in
				// right-to-left) act as a column size grip when the column allows column resizing.
				// For example, with bounds.Right 200, X from 197 to 199 hits the grip.
				if (IsRightToLeft() ? point.X < checked(bounds.X + 3) : point.X >= checked(bounds.Right - 3))
				{
					userResizing = columns.InternalItem[columnIndex].GetUserResizing();
					if (userResizing == UserResizing.Cols || userResizing == UserResizing.Both)
					{
						return new ListHitTest(ListRegion.HeaderRow, ListElement.HSizeGrip, columnIndex, -1, bounds, Rectangle.Empty);
					}
				}
				IListColumnLayoutProvider provider = columns.InternalItem[columnIndex].CustomLayoutProvider;
				element = layout.ElementFromPoint(point, provider);
				return new ListHitTest(ListRegion.HeaderRow, element, columnIndex, -1, bounds, layout.ElementToRectangle(element));
			}
			if (ItemBounds.Contains(point))
			{
				int rowIndex = HitTestRow(point);
				// A point in the row area but below the last row counts as unused list space.
				if (rowIndex == -1)
				{
					return new ListHitTest(ListRegion.ListUnused);
				}
				columnIndex = HitTestItem(point, rowIndex);
				layout = GetItemLayout(columnIndex, rowIndex);
				bounds = layout.bounds;
				// The bottom 3 pixels of a cell act as a row size grip when the column allows row
				// resizing.
				if (point.Y >= checked(bounds.Bottom - 3))
				{
					userResizing = columns.InternalItem[columnIndex].GetUserResizing();
					if (userResizing == UserResizing.Rows || userResizing == UserResizing.Both)
					{
						return new ListHitTest(ListRegion.HeaderRow, ListElement.VSizeGrip, columnIndex, rowIndex, bounds, Rectangle.Empty);
					}
				}
				IListColumnLayoutProvider provider = columns.InternalItem[columnIndex].CustomLayoutProvider;
				element = layout.ElementFromPoint(point, provider);
				return new ListHitTest(ListRegion.ListRows, element, columnIndex, rowIndex, layout.bounds, layout.ElementToRectangle(element));
			}
			if (VerticalScrollBounds.Contains(point))
			{
				element = VerticalScrollBar.ElementFromPoint(point);
				return new ListHitTest(ListRegion.VScroll, element, VerticalScrollBounds, VerticalScrollBar.ElementToRectangle(element));
			}
			if (HorizontalScrollBounds.Contains(point))
			{
				element = HorizontalScrollBar.ElementFromPoint(point);
				return new ListHitTest(ListRegion.HScroll, element, HorizontalScrollBounds, HorizontalScrollBar.ElementToRectangle(element));
			}
			if (GroupHeaderBounds.Contains(point))
			{
				// The group header is ignored when there is neither a header band nor a row area.
				if (ColumnHeaderBounds.Width == 0 && ItemBounds.Width == 0)
				{
					return new ListHitTest(ListRegion.None);
				}
				columnIndex = HitTestItem(point, -1);
				layout = GetGroupHeaderLayout(columnIndex);
				IListColumnLayoutProvider provider = columns.InternalItem[columnIndex].CustomLayoutProvider;
				element = layout.ElementFromPoint(point, provider);
				return new ListHitTest(ListRegion.GroupHeaderRow, element, columnIndex, -1, layout.bounds, layout.ElementToRectangle(element));
			}
			// A point inside the client area that no part claimed is unused space; a point outside
			// it but inside ListBounds is on the border.
			if (ClientArea.Contains(point))
			{
				return new ListHitTest(ListRegion.ListUnused);
			}
			if (ListBounds.Contains(point))
			{
				return new ListHitTest(ListRegion.ListBorder);
			}
			return new ListHitTest(ListRegion.None);
		}

		internal ListHitTest GetHitTest()
		{
			return HitTest;
		}

		/// <summary>
		/// Only hits in the row region can count; the Content element always counts, and without a
		/// custom provider a cell button or checked-list check box does not.
		/// </summary>
		protected bool IsInteractiveHit(ref ListHitTest hitTest)
		{
			if (hitTest.Region != ListRegion.ListRows)
			{
				return false;
			}
			if (hitTest.Element == ListElement.Content)
			{
				return true;
			}
			ListColumn column = columnCollection.InternalItem[hitTest.ColumnIndex];
			IListColumnLayoutProvider listControlCustomContent = column.CustomLayoutProvider;
			if (listControlCustomContent != null)
			{
				return !listControlCustomContent.ElementIsInteractive(hitTest.Element);
			}
			switch (hitTest.Element)
			{
				case ListElement.CellButton:
				case ListElement.CheckedListCheckBox:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Same test as IsInteractiveHit, but from a column index and element, with no region
		/// check.
		/// </summary>
		private bool IsInteractiveElement(int columnIndex, ListElement element)
		{
			if (element == ListElement.Content)
			{
				return true;
			}

			ListColumn column = columnCollection.InternalItem[columnIndex];
			IListColumnLayoutProvider customLayoutProvider = column.CustomLayoutProvider;

			if (customLayoutProvider != null)
			{
				return !customLayoutProvider.ElementIsInteractive(element);
			}

			switch (element)
			{
				case ListElement.CellButton:
				case ListElement.CheckedListCheckBox:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Recomputes the hit under the mouse and repaints what changed. The change value selects
		/// how much to repaint: Third repaints the whole control, Fourth the union of the old and
		/// new hot areas, Fifth the row area and vertical bar, and First the client area. In design
		/// mode both hit tests are cleared and the control is repainted.
		/// </summary>
		internal virtual void UpdateHotTracking(SortOrder change)
		{
			if (owner.IsDesignMode())
			{
				HitTest = new ListHitTest(ListRegion.None);
				CurrentHitTest = HitTest;
				((ThemedControlBase) owner).InvalidateInternal();
				return;
			}

			ListHitTest hitTestInfo = HitTest;
			ListHitTest currentHitTestInfo = GetCurrentHitTestInfo();
			bool flag = false;
			bool hotTrackEnabled = FocusRectEnabled();
			bool oldIsInert = false;
			bool newIsInert = false;
			bool oldIsItem = false;
			bool newIsItem = false;
			bool oldIsGroupHeader = false;
			bool newIsGroupHeader = false;

			if (hitTestInfo != currentHitTestInfo)
			{
				HitTest = currentHitTestInfo;
				flag = true;

				if (hotTrackEnabled && change == SortOrder.None)
				{
					ComputeHotStates(ref hitTestInfo, ref currentHitTestInfo, ref oldIsInert, ref oldIsItem, ref oldIsGroupHeader, ref newIsInert, ref newIsItem, ref newIsGroupHeader);

					// When ComputeHotStates marks both the old and the new hit as inert, only the
					// hit test and tooltip are updated, with no repaint.
					if (oldIsInert && newIsInert)
					{
						UpdateHitTestAndTooltip();
						return;
					}
				}
			}

			// Second copies the current hit into CurrentHitTest and forces a full repaint.
			if (change == SortOrder.Second)
			{
				flag = true;
				CurrentHitTest = currentHitTestInfo;
				change = SortOrder.Third;
			}
			else if (CurrentHitTest.Region != ListRegion.None && Control.MouseButtons != MouseButtons.Left)
			{
				stateFlags &= -2;
				if (RefreshTimer != null && RefreshTimer.Enabled)
				{
					RefreshTimer.Enabled = false;
				}

				ClearResizeState();
				flag = true;
				CurrentHitTest = new ListHitTest(ListRegion.None);
				change = SortOrder.Third;
			}

			// The sizing cursor follows the active grip, or the grip under the mouse when nothing
			// is active.
			if (CurrentHitTest.Element == ListElement.HSizeGrip || (currentHitTestInfo.Element == ListElement.HSizeGrip && CurrentHitTest.Region == ListRegion.None))
			{
				Cursor.Current = Cursors.SizeWE;
			}
			else if (CurrentHitTest.Element == ListElement.VSizeGrip || (currentHitTestInfo.Element == ListElement.VSizeGrip && CurrentHitTest.Region == ListRegion.None))
			{
				Cursor.Current = Cursors.SizeNS;
			}

			// While bit 512 is set, no invalidation happens here; bit 1024 is set instead and only
			// the hit test and tooltip are refreshed.
			if ((stateFlags & 512) != 0)
			{
				stateFlags |= 1024;
				if (flag)
				{
					UpdateHitTestAndTooltip();
				}
				return;
			}

			// With no requested change, an unchanged hit returns early and a changed hit repaints
			// only the old and new hot areas.
			if (change == SortOrder.None)
			{
				if (!flag)
				{
					return;
				}
				change = SortOrder.Fourth;
			}

			// Without hot tracking there are no hot states to limit the repaint, so the whole
			// control is repainted.
			if (!hotTrackEnabled)
			{
				change = SortOrder.Third;
			}

			Rectangle dirtyRegion, newRegion;
			switch (change)
			{
				case SortOrder.Third:
					((ThemedControlBase) owner).InvalidateInternal();
					break;
				case SortOrder.Fourth:
					// The old area is the whole row for a group header, nothing for an inert hit,
					// the item layout bounds for an item, and otherwise the bounds stored in the
					// hit.
					if (oldIsGroupHeader)
					{
						dirtyRegion = GetRowBounds(hitTestInfo.RowIndex);
					}
					else if (oldIsInert)
					{
						dirtyRegion = Rectangle.Empty;
					}
					else if (oldIsItem)
					{
						dirtyRegion = GetItemLayout(hitTestInfo.ColumnIndex, hitTestInfo.RowIndex).Bounds;
					}
					else
					{
						dirtyRegion = hitTestInfo.Bounds;
					}

					if (newIsGroupHeader)
					{
						// Staying on the same row or cell reuses the old area instead of measuring
						// it again.
						if (oldIsGroupHeader && currentHitTestInfo.RowIndex == hitTestInfo.RowIndex)
						{
							newRegion = dirtyRegion;
						}
						else
						{
							newRegion = GetRowBounds(currentHitTestInfo.RowIndex);
						}
					}
					else if (newIsInert)
					{
						newRegion = Rectangle.Empty;
					}
					else if (newIsItem)
					{
						if (oldIsItem && currentHitTestInfo.ColumnIndex == hitTestInfo.ColumnIndex && currentHitTestInfo.RowIndex == hitTestInfo.RowIndex)
						{
							newRegion = dirtyRegion;
						}
						else
						{
							newRegion = GetItemLayout(currentHitTestInfo.ColumnIndex, currentHitTestInfo.RowIndex).Bounds;
						}
					}
					else
					{
						newRegion = currentHitTestInfo.Bounds;
					}

					// The two areas are merged. For example, (0,20,100,20) and (0,40,100,20) give
					// (0,20,100,40); an empty side leaves the other unchanged.
					if (dirtyRegion.IsEmpty)
					{
						dirtyRegion = newRegion;
					}
					else if (!newRegion.IsEmpty)
					{
						dirtyRegion = Rectangle.Union(dirtyRegion, newRegion);
					}
					if (!dirtyRegion.IsEmpty)
					{
						((ThemedControlBase) owner).InvalidateRegion(dirtyRegion);
					}
					break;
				case SortOrder.Fifth:
					if (ItemBounds.Width > 0)
					{
						if (VerticalScrollBounds.Width > 0)
						{
							((ThemedControlBase) owner).InvalidateRegion(Rectangle.Union(ItemBounds, VerticalScrollBounds));
						}
						else
						{
							((ThemedControlBase) owner).InvalidateRegion(ItemBounds);
						}
					}
					else if (VerticalScrollBounds.Width > 0)
					{
						((ThemedControlBase) owner).InvalidateRegion(VerticalScrollBounds);
					}
					break;
				case SortOrder.First:
					if (ClientArea.Width > 0)
					{
						((ThemedControlBase) owner).InvalidateRegion(ClientArea);
					}
					break;
			}

			if (flag)
			{
				UpdateHitTestAndTooltip();
			}
		}

		/// <summary>
		/// Ctrl+A counts as select-all only without Alt (Shift does not matter) and only in the
		/// multi-select modes.
		/// </summary>
		internal virtual bool IsSelectAllKey(Keys keyData)
		{
			Keys keyCode = keyData & Keys.KeyCode;
			if (keyCode == System.Windows.Forms.Keys.A)
			{
				if ((keyData & (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt)) == System.Windows.Forms.Keys.Control)
				{
					if (selectionMode == System.Windows.Forms.SelectionMode.MultiSimple || selectionMode == System.Windows.Forms.SelectionMode.MultiExtended)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Any Alt combination is excluded. Prior and Next are Page Up and Page Down, and Delete
		/// counts only with type-ahead find.
		/// </summary>
		internal virtual bool IsNavigationKey(Keys keyData)
		{
			if ((keyData & System.Windows.Forms.Keys.Alt) == System.Windows.Forms.Keys.None)
			{
				Keys keyCode = keyData & Keys.KeyCode;
				switch (keyCode)
				{

					case Keys.Prior:
					case Keys.Next:
					case Keys.End:
					case Keys.Home:
					case Keys.Left:
					case Keys.Up:
					case Keys.Right:
					case Keys.Down:
						return true;

					case Keys.Delete:
						return this.AutoFindMethod == ListAutoFindMethod.TypeAhead;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true on every path. Key A, with any modifiers, selects all rows unless the list
		/// is read-only, and nothing happens while there are no rows or columns or an interaction
		/// is active.
		/// </summary>
		internal virtual bool HandleKeyUp(Keys keyData)
		{
			if (rowCount == 0 || columnCollection.Count == 0 || CurrentHitTest.Region != ListRegion.None)
			{
				return true;
			}

			Keys keyCode = keyData & Keys.KeyCode;
			if (keyCode == System.Windows.Forms.Keys.A)
			{
				if (!ReadOnly)
				{
					owner.ReportChange((ListContentChangedEventArgs)null, SetRangeSelected(0, -1, true), false, false);
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// Nothing happens while there are no rows or columns or an interaction is active, and true
		/// is returned on every path.
		/// </summary>
		internal virtual bool HandleNavigationKey(Keys keyData)
		{
			if (rowCount == 0 || columnCollection.Count == 0 || CurrentHitTest.Region != ListRegion.None)
			{
				return true;
			}

			Keys keyCode = keyData & Keys.KeyCode;

			switch (keyCode)
			{
				case System.Windows.Forms.Keys.Left:
					// Left/Right scroll sideways when editing is allowed and firstScrollableColumn
					// differs from lastScrollableColumn. Otherwise they act as Up and Down.
					if (firstScrollableColumn != lastScrollableColumn && CanEditContent())
					{
						ScrollByEvent(HorizontalScrollBar, System.Windows.Forms.ScrollEventType.SmallDecrement, 1);
						return true;
					}
					keyCode = System.Windows.Forms.Keys.Up;
					break;

				case System.Windows.Forms.Keys.Right:
					if (firstScrollableColumn != lastScrollableColumn && CanEditContent())
					{
						ScrollByEvent(HorizontalScrollBar, System.Windows.Forms.ScrollEventType.SmallIncrement, 1);
						return true;
					}
					keyCode = System.Windows.Forms.Keys.Down;
					break;

				case System.Windows.Forms.Keys.Delete:
					int pendingRow = Properties.GetInt(ComponentKey.TypeAheadRow, -1);
					// Delete only clears a pending type-ahead when its row is the focused row,
					// within the visible rows and not hidden.
					if (pendingRow != GetFocusedRow() || pendingRow < firstVisibleRow || pendingRow > lastVisibleRow || IsRowHidden(pendingRow))
					{
						return true;
					}
					ResetIfPending();
					return true;
			}

			// lastRowIndex is the last row that is not hidden. Paging results are clamped between
			// firstShownRow and this row.
			int lastRowIndex = FindNthVisibleRowBackward(checked(rowCount - 1), 1);
			int currentRow = GetFocusedRow();
			int newRow = currentRow;
			int scrollRow = firstVisibleRow;
			switch (keyCode)
			{

				case System.Windows.Forms.Keys.Prior:
				case System.Windows.Forms.Keys.Home:
				case System.Windows.Forms.Keys.Up:
					// Home, or any upward key at or above the first shown row, goes to the first
					// shown row and scrolls it to the top.
					if (keyCode == System.Windows.Forms.Keys.Home || currentRow <= firstShownRow)
					{
						newRow = firstShownRow;
						scrollRow = newRow;
					}
					else if (keyCode == System.Windows.Forms.Keys.Up)
					{
						newRow = FindNthVisibleRowBackward(checked(currentRow - 1), 1);
						scrollRow = GetScrollTargetRow(newRow);
					}
					else
					{
						// Page Up uses the row found from the top, clamped so it stays within the
						// shown rows.
						newRow = ArgumentGuard.Clamp(firstShownRow, lastRowIndex, FindPreviousRowFromTop(currentRow));
						scrollRow = GetScrollTargetRow(newRow);
					}
					break;

				case System.Windows.Forms.Keys.Next:
				case System.Windows.Forms.Keys.End:
				case System.Windows.Forms.Keys.Down:
					// End, or any downward key already at the last row, goes to the last row and
					// scrolls to lastTopRow.
					if (keyCode == System.Windows.Forms.Keys.End || currentRow >= lastRowIndex)
					{
						newRow = lastRowIndex;
						scrollRow = lastTopRow;
					}
					else if (keyCode == System.Windows.Forms.Keys.Down)
					{
						// Down moves to the next row that is not hidden, and GetScrollTargetRow
						// then chooses the top row so that it can be seen.
						newRow = FindNthVisibleRow(checked(currentRow + 1), 1);
						scrollRow = GetScrollTargetRow(newRow);
					}
					else
					{
						newRow = ArgumentGuard.Clamp(firstShownRow, lastRowIndex, FindNextRow(currentRow));
						scrollRow = GetScrollTargetRow(newRow);
					}
					break;
			}
			// The current row is set before scrolling, and selection is updated after it. When
			// ReadOnly is true, only focus and a current-row notification are sent.
			bool currentChanged = SetCurrentRowCore(newRow);
			ApplyTopRow(scrollRow);
			if (!ReadOnly)
			{
				ChangeRowSelection(newRow, false, false, ListUserAction.KeyDown, '\0', keyData, false, currentChanged);
			}
			else if (currentChanged)
			{
				FocusRectVisible();
				owner.ReportChange((ListContentChangedEventArgs)null, ListRowStateChangedFlags.CurrentRow, false, false);
			}
			return true;
		}
	}
}
