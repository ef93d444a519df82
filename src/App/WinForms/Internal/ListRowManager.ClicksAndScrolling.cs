/*
 * Handles clicks, drags, wheel and scroll-bar input, context menus, selection and painting for the
 * list's row manager. DispatchHitTest routes a hit test to a group-header, header or cell handler,
 * and those handlers raise cancelable owner events before they sort, filter, toggle buttons or
 * change check state. Drag origins, resize markers, the Shift anchor and the selection snapshot
 * are kept as entries in Properties. Wheel and scroll-bar actions become a target top row or left
 * column, which ApplyTopRow and ApplyLeftColumn clamp, store and mirror onto the scroll bars.
 * Painting builds a PaintManager for the current interaction state and releases its cached
 * resources in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	internal partial class ListRowManager
	{
		/// <summary>
		/// Routes a hit test by its region to the group-header, header or cell handler; any other
		/// region is ignored.
		/// </summary>
		protected void DispatchHitTest(ListHitTest hitTest)
		{

			switch (hitTest.Region)
			{
				case ListRegion.GroupHeaderRow:
					HandleGroupHeaderClick(hitTest);
					break;

				case ListRegion.HeaderRow:
					HandleHeaderClick(hitTest);
					break;

				case ListRegion.ListRows:
					HandleCellClick(hitTest);
					break;
			}
		}


		/// <summary>
		/// Looks up the column from hitTest.MouseCol and returns early when it has no
		/// GroupHeaderSettings. Each of the four buttons raises HeaderButtonClick with its matching
		/// GroupHeader id, but only when that button exists and is not Disabled.
		/// </summary>
		private void HandleGroupHeaderClick(ListHitTest hitTest)
		{
			int col = hitTest.MouseCol;
			ListColumn column = columnCollection.items[col];
			ListGroupHeaderSettings gloptions = column.GroupHeaderSettings;
			if (gloptions == null)
			{
				return;
			}
			HeaderButton button;

			switch (hitTest.Element)
			{
				case ListElement.HeaderButton1:
					button = gloptions.Button1;
					if (button != null)
					{
						if (button.state != HeaderButtonState.Disabled)
						{
							RaiseHeaderButtonClick(col, hitTest.ElementRectangle, HeaderButtonId.GroupHeader1);
						}
					}
					break;

				case ListElement.HeaderButton2:
					button = gloptions.Button2;
					if (button != null)
					{
						if (button.state != HeaderButtonState.Disabled)
						{
							RaiseHeaderButtonClick(col, hitTest.ElementRectangle, HeaderButtonId.GroupHeader2);
						}
					}
					break;

				case ListElement.HeaderButton3:
					button = gloptions.Button3;
					if (button != null)
					{
						if (button.state != HeaderButtonState.Disabled)
						{
							RaiseHeaderButtonClick(col, hitTest.ElementRectangle, HeaderButtonId.GroupHeader3);
						}
					}
					break;

				case ListElement.HeaderButton4:
					button = gloptions.Button4;
					if (button != null)
					{
						if (button.state != HeaderButtonState.Disabled)
						{
							RaiseHeaderButtonClick(col, hitTest.ElementRectangle, HeaderButtonId.GroupHeader4);
						}
					}
					break;

				// The show/hide button has no disabled check; it only needs to exist, and it
				// reports the GroupHeader location.
				case ListElement.ShowHideButton:
					ShowHideButton btn = gloptions.ShowHideButton;
					if (btn != null)
					{
						RaiseShowHideButtonClick(col, btn, ShowHideButtonLocation.GroupHeader);
					}
					break;
			}
		}


		/// <summary>
		/// Handles a click on one column header by the element that was hit.
		/// </summary>
		private void HandleHeaderClick(ListHitTest hitTest)
		{
			int col = hitTest.MouseCol;
			ListColumn column = columnCollection.items[col];
			HeaderButton button;

			switch (hitTest.Element)
			{

				// A click on the header body, content or sort indicator sorts only when rows exist
				// and the column's HeaderBehavior is SortColumn.
				case ListElement.None:
				case ListElement.Content:
				case ListElement.SortIndicator:
					if (rowCount > 0)
					{
						if (column.HeaderBehavior == ListHeaderBehavior.SortColumn)
						{
							SortColumn(column);
						}
					}
					break;

				// Filter-by-selection needs a selected row because RaiseFilterBySelectionClick
				// reads its text from selectedIndex.
				case ListElement.FilterBySelectionButton:
					if (selectedIndex != -1)
					{
						if (column.HeaderFilterBySelectionButton != null)
						{
							RaiseFilterBySelectionClick(column, hitTest.ElementRectangle);
						}
					}
					break;

				// Both the filter menu and the toggle-filter button need at least one row and a
				// HeaderFilterButton on the column.
				case ListElement.FilterMenuButton:
					if (rowCount > 0)
					{
						if (column.HeaderFilterButton != null)
						{
							RaiseFilterMenuClick(col);
						}
					}
					break;

				case ListElement.HeaderButton1:
					button = column.HeaderButton1;
					if (button != null)
					{
						if (button.state != HeaderButtonState.Disabled)
						{
							RaiseHeaderButtonClick(col, hitTest.ElementRectangle, HeaderButtonId.Header1);
						}
					}
					break;

				case ListElement.HeaderButton2:
					button = column.HeaderButton2;
					if (button != null)
					{
						if (button.state != HeaderButtonState.Disabled)
						{
							RaiseHeaderButtonClick(col, hitTest.ElementRectangle, HeaderButtonId.Header2);
						}
					}
					break;

				case ListElement.ShowHideButton:
					ShowHideButton btn = column.ShowHideButton;
					if (btn != null)
					{
						RaiseShowHideButtonClick(col, btn, ShowHideButtonLocation.Header);
					}
					break;

				case ListElement.ToggleFilterButton:
					if (rowCount > 0)
					{
						if (column.HeaderFilterButton != null)
						{
							ToggleColumnFilter(column, hitTest.ElementRectangle);
						}
					}
					break;

				case ListElement.Analysis:
					break;
			}
		}


		/// <summary>
		/// Finishes a column-resize drag. The marker entry is removed in every case, and without a
		/// stored origin (-1) nothing else happens. The new width is ActualWidth moved by the
		/// cursor's X travel since the origin. For example, left=100, ActualWidth=80, start=300 and
		/// cursor X=320 give position 100+80+20=200 and a width of 100. The owner's resizing event
		/// may cancel or replace newColWidth before the width is set and the resized event follows.
		/// </summary>
		private void ResizeColumnFromDrag()
		{
			ListColumn col;
			int left, right, position, newWidth;
			Rectangle rect;
			bool rightToLeft;
			int start;
			this.Properties.Remove(ComponentKey.ColumnResizeMarker);
			start = this.Properties.GetInt(ComponentKey.ColumnResizeOrigin, -1);
			if (start == -1)
			{
				return;
			}
			this.Properties.Remove(ComponentKey.ColumnResizeOrigin);
			rect = this.ColumnHeaderBounds;
			// When the item area has width, the accepted vertical band reaches down past the
			// header by the item area's height, so a drop over the rows still counts.
			if (this.ItemBounds.Width > 0)
			{
				rect.Height += this.ItemBounds.Height;
			}

			Point p = GetCursorPosition();
			position = p.X;
			// A release at the same X as the origin changes nothing.
			if (position != start)
			{
				if (p.Y >= rect.Y)
				{
					if (p.Y < rect.Bottom)
					{
						col = columnCollection.items[CurrentHitTest.MouseCol];
						rightToLeft = IsRightToLeft();
						left = CurrentHitTest.ElementBounds.X;
						right = CurrentHitTest.ElementBounds.Right - 1;
						// In right-to-left layout the width is measured back from the right edge.
						// For example, right=199, ActualWidth=80, start=300 and cursor X=290 give
						// position 199-80-10=109 and a width of 90.
						if (rightToLeft)
						{
							position = right - col.ActualWidth + (position - start);
							position = Math.Min(position, right);
						}
						else
						{
							position = left + col.ActualWidth + (position - start);
							// Keeping position at or past left keeps the raw width non-negative;
							// the 3-pixel minimum is applied next.
							position = Math.Max(position, left);
						}
						if (rightToLeft)
						{
							newWidth = Math.Max(right - position, 3);
						}
						else
						{
							newWidth = Math.Max(position - left, 3);
						}
						UserResizingColEventArgs e = new UserResizingColEventArgs(col.Index, newWidth);
						this.owner.OnUserResizingCol(e);
						if (e.Cancel)
						{
							return;
						}
						else
						{
							col.Width = e.newColWidth;
							UserResizedColEventArgs e2 = new UserResizedColEventArgs(col.Index);
							this.owner.OnUserResizedCol(e2);
						}

					}
				}
			}
		}



		/// <summary>
		/// Finishes a row-resize drag the same way, using Y travel. When rows span several set
		/// rows, the drag covers the whole span and the height is divided back by it. For example,
		/// top=50, rowHeight=20, span=2, start=100 and cursor Y=110 give position 50+40+10=100 and
		/// (100-50)/2=25 per row.
		/// </summary>
		private void ResizeRowFromDrag()
		{
			this.Properties.Remove(ComponentKey.RowResizeMarker);
			int start = this.Properties.GetInt(ComponentKey.RowResizeOrigin, -1);
			if (start == -1)
			{
				return;
			}
			this.Properties.Remove(ComponentKey.RowResizeOrigin);
			int index = -1;
			Rectangle rect = this.ItemBounds;
			Point p = GetCursorPosition();
			int position = p.Y;
			if (position != start)
			{
				int newHeight;
				// The drop counts only when the cursor's X lies inside ItemBounds.
				if (p.X >= rect.X)
				{
					if (p.X < rect.Right)
					{
						index = this.CurrentHitTest.MouseRow;
						int rowHeight = this.GetRowHeight(index);
						int top = this.CurrentHitTest.ElementBounds.Y;
						int span = this.ColumnSetRows;
						// With more than one set row, the span is taken from the RowSpans entry
						// for the column under the mouse rather than from ColumnSetRows itself.
						if (span > 1)
						{
							span = this.RowSpans[this.CurrentHitTest.MouseCol];
						}
						position = top + (rowHeight * span) + (position - start);
						position = Math.Max(position, top);
						// Integer division truncates, so a span of 3 over 50 pixels gives 16.
						newHeight = checked(position - top) / span;
						// The smallest allowed height depends on ColumnSetRows: 3 pixels for one,
						// 2 for two, and 1 for more.
						switch (this.ColumnSetRows)
						{
							case 1:
								newHeight = Math.Max(newHeight, 3);
								break;

							case 2:
								newHeight = Math.Max(newHeight, 2);
								break;

							default:
								newHeight = Math.Max(newHeight, 1);
								break;
						}
						// The owner may cancel or replace newRowHeight; the height is then set on
						// the owner, not stored here.
						UserResizingRowEventArgs e = new UserResizingRowEventArgs(index, newHeight);
						this.owner.OnUserResizingRow(e);
						if (!e.Cancel)
						{
							this.owner.SetRowHeight(index, e.newRowHeight);
							UserResizedRowEventArgs e2 = new UserResizedRowEventArgs(index);
							this.owner.OnUserResizedRow(e2);
						}
					}
				}
			}
		}


		/// <summary>
		/// A cell button click raises CellButtonClick, and a checkbox click goes through
		/// SetRowCheckState, which does nothing when ReadOnly. Other elements are ignored.
		/// </summary>
		private void HandleCellClick(ListHitTest hitTest)
		{

			switch (hitTest.Element)
			{

				case ListElement.CellButton:
					RaiseCellButtonClick(hitTest.MouseCol, hitTest.MouseRow, hitTest.ElementRectangle);
					break;

				case ListElement.CheckedListCheckBox:
					SetRowCheckState(hitTest.MouseRow, ListUserAction.Mouse, '\0', Keys.None);
					break;
			}
		}


		/// <summary>
		/// Turns a wheel event into a scroll step. A zero Delta does nothing, and scrolling needs
		/// firstVisibleRow or leftColumn to be set (not -1).
		/// </summary>
		internal virtual void OnMouseWheelScroll(MouseEventArgs e)
		{
			// Without Ctrl the wheel scrolls rows through VerticalScrollBar; with Ctrl held it scrolls
			// HorizontalScrollBar one step per notch.
			if ((Control.ModifierKeys & Keys.Control) == 0)
			{
				if (this.firstVisibleRow != -1)
				{
					if (this.VerticalScrollBar != null)
					{
						// When PageSize is -1 the step comes from the wheel: |Delta| times the
						// system scroll lines over 120, one notch. For example, Delta=-240 with 3
						// lines gives 6, clamped between 1 and GetListRows(), and scrolls down.
						int lines = this.PageSize;
						if (lines == -1)
						{
							lines = checked(Math.Abs(e.Delta) * (SystemInformation.MouseWheelScrollLines)) / 120;
							lines = ArgumentGuard.Clamp(1, this.GetListRows(), lines);
						}
						// A positive Delta scrolls up (decrement); a negative one scrolls down.
						if (e.Delta > 0)
						{
							this.ScrollByEvent(this.VerticalScrollBar, ScrollEventType.SmallDecrement, lines);
						}
						else
						{
							if (e.Delta < 0)
							{
								this.ScrollByEvent(this.VerticalScrollBar, ScrollEventType.SmallIncrement, lines);
							}
						}
					}
				}
			}
			else
			{
				if (this.leftColumn != -1)
				{
					if (this.HorizontalScrollBar != null)
					{
						// Horizontal wheel scrolling moves one column step per event, whatever the
						// size of Delta.
						if (e.Delta > 0)
						{
							this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallDecrement, 1);
						}
						else
						{
							if (e.Delta < 0)
							{
								this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallIncrement, 1);
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Shows the context menu. An lParam of -1 marks a keyboard request, which centers the menu
		/// on the owner with an empty hit test. Otherwise lParam packs X in the low word and Y in
		/// the high word, and each is sign-extended through short so that negative screen
		/// coordinates survive.
		/// </summary>
		internal virtual void HandleContextMenu(ref Message m)
		{
			ShowListContextMenuEventArgs args;
			int lParam = (int)m.LParam;
			bool fromKeyboard;
			ListHitTest hitTest;
			Point point;

			if (lParam == -1)
			{
				fromKeyboard = true;
				point = new Point(owner.Width / 2, owner.Height / 2);
				hitTest = new ListHitTest(ListRegion.None);
			}
			else
			{
				point = new Point((short)(lParam & 0xffff), (short)((lParam >> 16) & 0xffff));
				hitTest = HitTestAtPoint(point);

				// Mouse requests outside these regions return without raising the event or showing
				// a menu.
				switch (hitTest.Region)
				{
					case ListRegion.GroupHeaderRow:
					case ListRegion.HeaderRow:
					case ListRegion.HScroll:
					case ListRegion.VScroll:
					case ListRegion.ListRows:
						break;

					default:
						return;
				}

				fromKeyboard = false;
				// The hit test uses the decoded point, and only afterwards is the point converted
				// to client coordinates for ShowMenu.
				point = owner.PointToClient(point);
			}

			args = new ShowListContextMenuEventArgs(owner, hitTest, fromKeyboard, owner.ContextMenu, owner.ContextMenuStrip);

			// The owner can cancel through args.Cancel, and ShowMenu then never runs.
			this.owner.OnShowContextMenu(args);

			if (args.Cancel == false)
			{
				args.ShowMenu(point);
			}
		}


		/// <summary>
		/// Computes the next check state. Three-state mode cycles Unchecked, Checked,
		/// Indeterminate, Unchecked through current+1 on the enum's 0, 1, 2 order. Two-state mode
		/// sends anything but Unchecked, Indeterminate included, to Unchecked. It returns true only
		/// when the owner does not cancel and SetCheckState succeeds; on cancel, &amp;&amp; skips
		/// SetCheckState entirely.
		/// </summary>
		private bool ToggleRowCheckState(int row, ListUserAction action, char keyChar, Keys keyData)
		{
			CheckState state, current;

			current = GetCheckState(row);
			if (CheckedListThreeState)
			{
				if (current == CheckState.Indeterminate)
				{
					state = CheckState.Unchecked;
				}
				else
				{
					state = current + 1;
				}
			}
			else
			{
				state = (current == CheckState.Unchecked) ? CheckState.Checked : CheckState.Unchecked;
			}

			ListRowCheckStateChangingEventArgs args = new ListRowCheckStateChangingEventArgs(row, state, current, action, keyChar, keyData);
			owner.OnRowCheckStateChanging(args);

			return (args.Cancel == false) && SetCheckState(row, state);
		}


		/// <summary>
		/// Applies a selection change for the current selectionMode, collects every change in one
		/// flags value and reports it once through owner.ReportChange. The CurrentRow flag is added
		/// whenever currentRowChanged is set, even if the selection itself is cancelled or
		/// unchanged.
		/// </summary>
		protected void ChangeRowSelection(int row, bool simpleToggle, bool extendedToggle, ListUserAction action, char keyChar, Keys keyData, bool changeCheckState, bool currentRowChanged)
		{
			ListRowStateChangedFlags flags = ListRowStateChangedFlags.None;
			if (currentRowChanged)
			{
				flags |= ListRowStateChangedFlags.CurrentRow;
			}
			switch (this.selectionMode)
			{
				case System.Windows.Forms.SelectionMode.One:
					{
						// In single mode, clicking the already selected row raises no event; for
						// any other row the owner may cancel the change.
						if (row != this.selectedIndex)
						{
							ListSelectedIndexChangingEventArgs args = new ListSelectedIndexChangingEventArgs(row, this.selectedIndex, action, keyChar, keyData);
							this.owner.OnSelectedIndexChanging(args);
							if (!args.Cancel)
							{
								flags |= this.SetRowSelected(row, true);
							}
						}
						break;
					}
				case System.Windows.Forms.SelectionMode.MultiSimple:
					if (simpleToggle)
					{
						flags |= SetRowSelected(row, !IsRowSelected(row));
					}
					break;

				case System.Windows.Forms.SelectionMode.MultiExtended:
					// Ctrl adds to the selection only when extendedToggle is also set; Shift alone
					// always selects a range.
					flags |= this.UpdateSelectionRange(row,
									extendedToggle && !((keyData & Keys.Control) == Keys.None),
									!((keyData & Keys.Shift) == Keys.None)
								);
					break;
			}
			// The check state toggles after the selection update, and its flag is added only if
			// the toggle succeeded.
			if (changeCheckState && this.ToggleRowCheckState(row, action, keyChar, keyData))
			{
				flags |= ListRowStateChangedFlags.CheckState;
			}
			this.owner.ReportChange((ListContentChangedEventArgs)null, flags, action, keyChar, keyData, false, false);
		}


		/// <summary>
		/// Updates a MultiExtended selection and returns what changed. Whenever previous holds a
		/// copy of the selection, the flags from individual set calls are ignored, and the change
		/// is found at the end by comparing Selection against previous.
		/// </summary>
		private ListRowStateChangedFlags UpdateSelectionRange(int row, bool addToSelection, bool selectRange)
		{
			BitSet previous = null;
			bool selected;
			int oldIndex = this.selectedIndex;
			ListRowStateChangedFlags result = ListRowStateChangedFlags.None;
			bool cleared = false;
			if (addToSelection)
			{
				if (selectRange)
				{
					// The snapshot stored under ShiftSelectionSnapshot is the selection as it was
					// before the first Shift-extend. Each later Shift-click restores it, so a range
					// that shrinks deselects what it no longer covers.
					previous = this.Properties.GetObject(ComponentKey.ShiftSelectionSnapshot) as BitSet;
					if (previous == null)
					{
						previous = this.Selection.Clone();
						this.Properties.SetObject(ComponentKey.ShiftSelectionSnapshot, previous);
					}
					else
					{
						this.Selection = previous.Clone();
					}
				}
				else
				{
					this.Properties.Remove(ComponentKey.ShiftSelectionSnapshot);
				}
			}
			else
			{
				// A plain click or plain Shift-click starts from an empty selection and drops the
				// Shift snapshot, after keeping the old selection for comparison.
				previous = this.Selection.Clone();
				cleared = true;
				this.Selection.TryClear();
				this.Properties.Remove(ComponentKey.ShiftSelectionSnapshot);
				this.selectedIndex = -1;
			}

			if (selectRange)
			{
				// The anchor falls back to the clicked row when none is stored or the stored row
				// is now hidden.
				int anchor = this.Properties.GetInt(ComponentKey.ShiftSelectionAnchor, -1);
				if (anchor == -1 || this.IsRowHidden(anchor))
				{
					anchor = row;
				}
				// In add mode the whole range copies the anchor's own state, so Ctrl+Shift from an
				// unselected anchor deselects the range.
				if (addToSelection)
				{
					selected = this.IsRowSelected(anchor);
				}
				else
				{
					selected = true;
				}
				int first;
				int last;
				// Orders the ends, so anchor 7 and row 3 give first=3 and last=7.
				if (anchor < row)
				{
					first = anchor;
					last = row;
				}
				else
				{
					first = row;
					last = anchor;
				}
				// When hidden rows fall inside the range, each visible row is set one by one
				// through its displayOrder offset and hidden rows are left alone; otherwise
				// SetRangeSelected covers the range in one call.
				if (this.CountHiddenRows(first, last) > 0)
				{
					anchor = first;
					while (anchor <= last)
					{
						if (!this.IsRowHidden(anchor) && this.Selection.SetBit(((IOffsetProvider)displayOrder).GetOffset(anchor), selected) && previous == null)
						{
							result |= ListRowStateChangedFlags.SelectedRows;
						}
						anchor = checked(anchor + 1);
					}
				}
				else
				{
					if (previous == null)
					{
						result |= this.SetRangeSelected(first, last, selected);
					}
					else
					{
						this.SetRangeSelected(first, last, selected);
					}
				}
			}
			else
			{
				// A single row is toggled in add mode and selected otherwise. Only this branch
				// moves the Shift anchor, so repeated Shift-clicks extend from the same anchor.
				if (addToSelection)
				{
					selected = !this.IsRowSelected(row);
				}
				else
				{
					selected = true;
				}
				if (previous == null)
				{
					result |= this.SetRowSelected(row, selected);
				}
				else
				{
					this.SetRowSelected(row, selected);
				}
				this.Properties.SetInt(ComponentKey.ShiftSelectionAnchor, row, -1);
			}

			// selectedIndex becomes the first selected row in display order, or -1 if none; a
			// change reports both SelectedIndex and SelectedRows.
			this.selectedIndex = this.Selection.FindFirst(this.displayOrder);
			if (this.selectedIndex != oldIndex)
			{
				result |= ListRowStateChangedFlags.SelectedIndex | ListRowStateChangedFlags.SelectedRows;
			}
			else
			{
				if (previous != null)
				{
					if (this.Selection.IsDifferent(previous))
					{
						result |= ListRowStateChangedFlags.SelectedRows;
					}
				}
			}
			if (cleared)
			{
				previous.Count();
			}
			return result;
		}


		internal void RaiseCellButtonClick(int column, int row, Rectangle bounds)
		{
			CellButtonClickEventArgs args = new CellButtonClickEventArgs(column, row, bounds);
			owner.OnCellButtonClick(args);
		}

		/// <summary>
		/// Reports a CheckState change only when the control is not ReadOnly and the toggle was
		/// applied.
		/// </summary>
		internal void SetRowCheckState(int row, ListUserAction action, char keyChar, Keys keyData)
		{
			if ((this.ReadOnly == false) && this.ToggleRowCheckState(row, action, keyChar, keyData))
			{
				owner.ReportChange((ListContentChangedEventArgs)null, ListRowStateChangedFlags.CheckState, action, keyChar, keyData, false, false);
			}
		}


		/// <summary>
		/// The owner's HeaderSort handler may cancel the sort or replace the UI text that Sort
		/// receives.
		/// </summary>
		internal void SortColumn(ListColumn column)
		{
			// Any state other than Ascending, including no sort yet, sorts ascending on this
			// click.
			bool ascending = !(column.SortIndicator == SortIndicator.Ascending);
			int index = column.Index;

			HeaderSortEventArgs args = new HeaderSortEventArgs(index, ascending, column.HeaderSortUIText);
			owner.OnHeaderSort(args);

			if (args.Cancel == false)
			{
				owner.Sort(index, ascending, args.sortUiText);
			}
		}


		internal void RaiseHeaderButtonClick(int column, Rectangle bounds, HeaderButtonId buttonId)
		{
			HeaderButtonClickEventArgs args = new HeaderButtonClickEventArgs(column, bounds, buttonId);
			owner.OnHeaderButtonClick(args);
		}


		
		/// <summary>
		/// The filter text is this column's string for the selected row. The owner's handler runs
		/// first, and this class's OnFilterButtonClick receives the same args only if the owner did
		/// not cancel.
		/// </summary>
		internal void RaiseFilterBySelectionClick(ListColumn column, Rectangle bounds)
		{
			string text = column.GetString(selectedIndex, true);
			FilterButtonClickEventArgs args = new FilterButtonClickEventArgs(column.Index, FilterButtonId.FilterBySelectionButton, bounds, text);
			owner.OnFilterButtonClick(args);

			if (args.Cancel == false)
			{
				OnFilterButtonClick(args);
			}
		}


		/// <summary>
		/// The bounds come from the column's header layout, and the menu opens only if the owner
		/// does not cancel.
		/// </summary>
		internal void RaiseFilterMenuClick(int column)
		{
			ListHeaderLayout layout = GetHeaderLayout(column);
			FilterButtonClickEventArgs args = new FilterButtonClickEventArgs(column, FilterButtonId.FilterMenuButton, layout.FilterMenuBounds);
			owner.OnFilterButtonClick(args);

			if (args.Cancel == false)
			{
				ShowFilterMenu(column, layout.ToggleFilterBounds, layout.FilterMenuBounds);
			}
		}


	

		/// <summary>
		/// Acts only when the column has at least one filter. It flips ColumnFiltersInUse and then
		/// reapplies the column filters with the FilterButton action.
		/// </summary>
		internal void ToggleColumnFilter(ListColumn column, Rectangle bounds)
		{
			ColumnFilterCollection filters = column.InternalColumnFilters;
			if (filters != null)
			{
				if (filters.Count > 0)
				{
					FilterButtonClickEventArgs args = new FilterButtonClickEventArgs(column.Index, FilterButtonId.ToggleFilterButton, bounds);
					owner.OnFilterButtonClick(args);
					if (args.Cancel == false)
					{
						column.ColumnFiltersInUse = !column.ColumnFiltersInUse;

						ApplyColumnFilters(ListUserAction.FilterButton, '\x0000', Keys.None);
					}
				}
			}
		}


		/// <summary>
		/// The event proposes the opposite of the button's current hidden flag, and the owner may
		/// change hideFlag before it is assigned to Hide.
		/// </summary>
		internal void RaiseShowHideButtonClick(int columnIndex, ShowHideButton button, ShowHideButtonLocation location)
		{
			ShowHideButtonClickEventArgs args = new ShowHideButtonClickEventArgs(columnIndex, location, !button.hiddenFlag);
			owner.OnShowHideButtonClick(args);

			if (args.Cancel == false)
			{
				button.Hide = args.hideFlag;
			}
		}


		internal int BottomRow()
		{
			return this.lastVisibleRow;
		}


		internal int LeftColumn()
		{
			return this.leftColumn;
		}

		internal void SetLeftColumn(int value)
		{
			// value must be a valid index below Columns.count; otherwise ArgumentOutOfRangeException
			// is thrown.
			if ((value < 0) || (value >= this.columnCollection.count))
			{
				throw new ArgumentOutOfRangeException("value");
			}
			// Offset 0 puts the column flush at the left edge; ApplyLeftColumn still clamps it to
			// the scrollable range.
			ApplyLeftColumn(value, 0);
		}


		/// <summary>
		/// Returns lastScrollableColumn.
		/// </summary>
		internal int LastColumn()
		{
			return this.lastScrollableColumn;
		}


		/// <summary>
		/// Returns lastTopRow.
		/// </summary>
		internal int LastRow()
		{
			return this.lastTopRow;
		}


		internal int RightColumn()
		{
			return this.lastVisibleColumn;
		}


		/// <summary>
		/// Maps a scroll-bar action to a target position; only VerticalScrollBar and HorizontalScrollBar
		/// are handled, and any other cache is ignored.
		/// </summary>
		internal void ScrollByEvent(ListScrollBar scrollBar, ScrollEventType scrollType, int value)
		{
			if (scrollBar != null)
			{
				int row;
				int offset;
				ScrollEventType type;
				if (scrollBar == this.VerticalScrollBar)
				{
					// row starts at the current top, so scroll types not listed below leave it
					// unchanged and skip ApplyTopRow.
					row = this.firstVisibleRow;
					type = scrollType;
					switch (type)
					{
						case ScrollEventType.First:
							row = this.firstShownRow;
							break;

						case ScrollEventType.Last:
							row = this.lastTopRow;
							break;

						case ScrollEventType.SmallDecrement:
							// Steps back only while the top row is past firstShownRow, so
							// scrolling stops at the top.
							if (this.firstVisibleRow > this.firstShownRow)
							{
								row = this.FindNthVisibleRowBackward(checked(this.firstVisibleRow - 1), value);
							}
							break;

						// A line step moves value visible rows forward from the row after the
						// current top, and only while the top is before lastTopRow.
						case ScrollEventType.SmallIncrement:
							if (this.firstVisibleRow < this.lastTopRow)
							{
								row = this.FindNthVisibleRow(checked(this.firstVisibleRow + 1), value);
							}
							break;

						case ScrollEventType.LargeDecrement:
							if (this.firstVisibleRow > this.firstShownRow)
							{
								// Page steps are clamped to firstShownRow..lastTopRow, because the
								// page helpers can return a row outside that span.
								row = ArgumentGuard.Clamp(this.firstShownRow, this.lastTopRow, this.FindPreviousRowFromTop(this.firstVisibleRow));
							}
							break;

						case ScrollEventType.LargeIncrement:
							if (this.firstVisibleRow < this.lastTopRow)
							{
								row = ArgumentGuard.Clamp(this.firstShownRow, this.lastTopRow, this.FindNextRow(this.firstVisibleRow));
							}
							break;

						// The thumb value counts visible rows. 0 maps to firstShownRow,
						// maxPosition maps to lastTopRow, and any other value selects the
						// (value+1)th visible row, so value 4 means four visible rows past the
						// first. This matches the position that ApplyTopRow writes back.
						case ScrollEventType.ThumbTrack:
							if (value == 0)
							{
								row = this.firstShownRow;
							}
							else
							{
								if (value == scrollBar.maxPosition)
								{
									row = this.lastTopRow;
								}
								else
								{
									row = this.FindNthVisibleRow(this.firstShownRow, checked(value + 1));
								}
							}
							break;
					}
					if (row != this.firstVisibleRow)
					{
						this.ApplyTopRow(row);
					}
				}
				else
				{
					if (scrollBar == this.HorizontalScrollBar)
					{
						// In this branch row holds a column index, and offset holds a pixel offset
						// within that column.
						row = this.leftColumn;
						offset = 0;
						type = scrollType;
						switch (type)
						{
							case ScrollEventType.First:
								row = this.firstScrollableColumn;
								break;

							case ScrollEventType.Last:
								// At the last position a further step can still move within the
								// current column's offset through FindColumnAtOffset.
								if (this.leftColumn < this.lastScrollableColumn)
								{
									row = this.lastScrollableColumn;
								}
								else
								{
									if ((this.firstScrollableColumn != -1) && (this.leftColumn == this.lastScrollableColumn))
									{
										this.FindColumnAtOffset(scrollBar.maxPosition, ref row, ref offset);
									}
								}
								break;

							case ScrollEventType.SmallDecrement:
								if (this.leftColumn > this.firstScrollableColumn)
								{
									row = this.FindPreviousSlottedColumn(checked(this.leftColumn - 1));
								}
								break;

							case ScrollEventType.SmallIncrement:
								if (this.leftColumn < this.lastScrollableColumn)
								{
									row = this.FindNthColumnFrom(checked(this.leftColumn + 1), 1);
								}
								else
								{
									if ((this.firstScrollableColumn != -1) && (this.leftColumn == this.lastScrollableColumn))
									{
										this.FindColumnAtOffset(scrollBar.maxPosition, ref row, ref offset);
									}
								}
								break;

							case ScrollEventType.LargeDecrement:
								if (this.leftColumn > this.firstScrollableColumn)
								{
									row = this.FindPageLeftColumn();
								}
								break;

							case ScrollEventType.LargeIncrement:
								if (this.leftColumn < this.lastScrollableColumn)
								{
									row = this.FindPageRightColumn();
								}
								else
								{
									if ((this.firstScrollableColumn != -1) && (this.leftColumn == this.lastScrollableColumn))
									{
										this.FindColumnAtOffset(scrollBar.maxPosition, ref row, ref offset);
									}
								}
								break;

							// FindColumnAtOffset converts the thumb position into a column and a
							// pixel offset inside it.
							case ScrollEventType.ThumbTrack:
								this.FindColumnAtOffset(value, ref row, ref offset);
								break;
						}
						// Layout is rebuilt only when the left column or the offset actually
						// changes.
						if ((row != this.leftColumn) || (offset != this.leftColumnOffset))
						{
							this.ApplyLeftColumn(row, offset);
						}
					}
				}
			}
		}


		/// <summary>
		/// Makes a column visible. A hidden column throws, and an off-screen column becomes the
		/// left column, clamped to the scrollable range. A visible column that is the cut-off last
		/// column is also scrolled to the left; with several set rows, the column's set start
		/// column is compared instead.
		/// </summary>
		internal void EnsureColumnVisible(int column)
		{
			switch (this.GetRowVisibility(column))
			{
				case Visibility.Hidden:
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ColHiddenMsg));

				case Visibility.OffScreen:
					column = ArgumentGuard.Clamp(this.firstScrollableColumn, this.lastScrollableColumn, column);
					this.ApplyLeftColumn(column, 0);
					break;

				case Visibility.Visible:
					if (this.ColumnSetRows == 1)
					{
						if ((column == this.lastVisibleColumn) && this.LastColLeftIsPartial())
						{
							column = ArgumentGuard.Clamp(this.firstScrollableColumn, this.lastScrollableColumn, column);
							this.ApplyLeftColumn(column, 0);
						}
					}
					else
					{
						if ((this.SetStartColumns[column] == this.lastVisibleColumn) && this.LastColLeftIsPartial())
						{
							column = ArgumentGuard.Clamp(this.firstScrollableColumn, this.lastScrollableColumn, column);
							this.ApplyLeftColumn(column, 0);
						}
					}
					break;
			}
		}


		/// <summary>
		/// A hidden row throws, and an off-screen row scrolls to GetScrollTargetRow. A visible row
		/// that is the last, possibly partial, visible row scrolls only if vertical scrolling is
		/// possible.
		/// </summary>
		internal void EnsureRowVisible(int row)
		{
			switch (this.GetGroupVisibility(row))
			{
				case Visibility.Hidden:
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.RowHiddenMsg));

				case Visibility.OffScreen:
					this.ApplyTopRow(this.GetScrollTargetRow(row));
					break;

				case Visibility.Visible:
					if ((row == this.lastVisibleRow) && this.CanScrollVertically())
					{
						this.ApplyTopRow(this.GetScrollTargetRow(row));
					}
					break;
			}
		}


		/// <summary>
		/// Scrolls to the selected row if it is visible, otherwise to the focused row; it does
		/// nothing when no rows are shown.
		/// </summary>
		internal void ScrollToFocusedRow()
		{
			if (this.firstShownRow != -1)
			{
				if ((this.selectedIndex != -1) && !this.IsRowHidden(this.selectedIndex))
				{
					this.ApplyTopRow(this.GetScrollTargetRow(this.selectedIndex));
				}
				else
				{
					if ((this.GetFocusedRow() != -1) && !this.IsRowHidden(this.GetFocusedRow()))
					{
						this.ApplyTopRow(this.GetScrollTargetRow(this.GetFocusedRow()));
					}
				}
			}
		}


		internal int GetTopRow()
		{
			return this.firstVisibleRow;
		}


		internal void SetTopRow(int value)
		{
			// Only the raw index is checked here; ApplyTopRow still moves past hidden rows and
			// clamps.
			if ((value < 0) || (value >= this.rowCount))
			{
				throw new ArgumentOutOfRangeException("value");
			}
			this.ApplyTopRow(value);
		}

		/// <summary>
		/// The requested column and offset are stored before clamping. When the offset is not
		/// smaller than the entry in ColumnWidths, it is reset to 0.
		/// </summary>
		private void ApplyLeftColumn(int column, int offset)
		{
			this.requestedLeftOffset = offset;
			this.requestedLeftColumn = column;
			// With no scrollable columns (-1) only the requested values are stored.
			if (this.firstScrollableColumn != -1)
			{
				column = ArgumentGuard.Clamp(this.firstScrollableColumn, this.lastScrollableColumn, column);
				// An entry of -1 means the column can't be used as a start, so the next one found
				// by FindNthColumnFrom is used.
				if (this.ColumnWidths[column] == -1)
				{
					column = this.FindNthColumnFrom(column, 1);
				}
				if (offset >= this.ColumnWidths[column])
				{
					offset = 0;
				}
				if ((column != this.leftColumn) || (offset != this.leftColumnOffset))
				{
					this.leftColumnOffset = offset;
					this.leftColumn = column;
					// lastVisibleColumn is recomputed from the new left column before
					// ArrangeColumns runs.
					this.lastVisibleColumn = this.FindVisibleEndColumn(this.leftColumn);
					// Cached column spans are cleared before ArrangeColumns so that no stale
					// positions from the old scroll are reused.
					Array.Clear(this.ColumnSpans, 0, this.columnCollection.count);
					this.ArrangeColumns();
					// The scroll bar is set to the summed widths before the scroll; hot tracking
					// is refreshed only once layout exists.
					this.HorizontalScrollBar.SetPosition(this.SumWidthsBeforeScroll());
					if (this.IsLaidOut())
					{
						this.UpdateHotTracking(SortOrder.First);
					}
				}
			}
		}


		/// <summary>
		/// requestedTopRow keeps the row as requested. The row actually used is moved past hidden
		/// rows and kept between firstShownRow and lastTopRow.
		/// </summary>
		protected void ApplyTopRow(int row)
		{
			this.requestedTopRow = row;
			if (this.firstShownRow != -1)
			{
				if (this.IsRowHidden(row))
				{
					row = this.FindNthVisibleRow(row, 1);
				}
				row = ArgumentGuard.Clamp(this.firstShownRow, this.lastTopRow, row);
				if (this.firstVisibleRow != row)
				{
					int position;
					this.firstVisibleRow = row;
					// lastVisibleRow is recomputed from the new top row before the scroll bar is
					// updated.
					this.lastVisibleRow = this.GetRowEndFrom(this.firstVisibleRow);
					// The ends map straight to 0 and maxPosition. For example, firstShownRow=0 and
					// a new top of 10 with 3 hidden rows in between give position 7.
					if (this.firstVisibleRow == this.firstShownRow)
					{
						position = 0;
					}
					else
					{
						if (this.firstVisibleRow == this.lastTopRow)
						{
							position = this.VerticalScrollBar.maxPosition;
						}
						else
						{
							// The scroll-bar position is the row distance minus the count returned
							// by CountHiddenRows in that span.
							position = checked((this.firstVisibleRow - this.firstShownRow) - this.CountHiddenRows(this.firstShownRow, this.firstVisibleRow));
						}
					}
					this.VerticalScrollBar.SetPosition(position);
					if (this.IsLaidOut())
					{
						this.UpdateHotTracking(SortOrder.Fifth);
					}
				}
			}
		}

		/// <summary>
		/// Picks the paint state: Disabled when the owner is disabled, Pressed while CurrentHitTest
		/// has a non-zero region, Hot when only the hover HitTest does, and Normal otherwise.
		/// </summary>
		internal PaintManager CreatePaintManager()
		{
			ElementState state;
			if (this.owner.Enabled == false)
			{
				state = ElementState.Disabled;
			}
			else
			{
				if (this.CurrentHitTest.Region != 0)
				{
					state = ElementState.Pressed;
				}
				else
				{
					if (this.HitTest.Region != 0)
					{
						state = ElementState.Hot;
					}
					else
					{
						state = ElementState.Normal;
					}
				}
			}
			return this.owner.CreatePaintManager(state);
		}



		internal virtual void PaintListRows(PaintEventArgs e)
		{
			this.PaintRowsArea(e);
		}


		internal virtual void PaintBackground(PaintEventArgs e)
		{
			this.PaintBackgroundImage(e);
		}


		/// <summary>
		/// Paints the background image over the client area minus both scroll bars. In
		/// right-to-left layout the vertical bar sits on the left, so X shifts past it. Nothing is
		/// drawn when the area is empty or lies outside the clip rectangle.
		/// </summary>
		internal void PaintBackgroundImage(PaintEventArgs e)
		{
			Image image;
			Rectangle bounds;

			if ((this.stateFlags & 0x200) == 0)
			{
				image = this.BackgroundImage;
				bounds = this.ClientArea;
				if ((bounds.Width > 0) && (bounds.Height > 0))
				{
					if (this.HorizontalScrollBounds.Height > 0)
					{
						bounds.Height -= this.HorizontalScrollBounds.Height;
					}
					if (this.VerticalScrollBounds.Width > 0)
					{
						bounds.Width -= this.VerticalScrollBounds.Width;
						if (this.IsRightToLeft())
						{
							bounds.X += this.VerticalScrollBounds.Width;
						}
					}
					if ((bounds.Width > 0) && (bounds.Height > 0))
					{
						if (e.ClipRectangle.IntersectsWith(bounds))
						{
							Graphics graphics = e.Graphics;
							PaintManager manager = CreatePaintManager();
							try
							{
								this.DrawBackgroundImage(graphics, manager, ref bounds, image);
							}
							finally
							{
								manager.ReleaseCachedResources();
							}
						}
					}
				}
			}
		}


		private void DrawBackgroundImage(Graphics graphics, PaintManager manager, ref Rectangle bounds, Image image)
		{
			// The back color is filled first, so parts the image leaves uncovered or transparent
			// show the control color.
			manager.FillBackground(graphics, ref bounds, manager.controlBackColor, false);
			if (image != null)
			{
				ImageAttributes attributes = null;
				// Disabled-image attributes apply only when the manager draws disabled images and
				// the element state is Disabled.
				if (manager.drawImagesDisabledValue)
				{
					if (manager.elementStateValue == ElementState.Disabled)
					{
						attributes = manager.GetDisabledImageAttributes();
					}
				}
				PaintHelpers.DrawImageWithRenderMethod(graphics, image, bounds, this.RenderMode, manager.rightToLeftValue, attributes);
			}
		}


		/// <summary>
		/// Repaints the list area when the clip touches ListBounds. During a size-grip drag, the
		/// stored marker entry is removed and the marker routine is then called with -1, after
		/// PaintArea, so it draws over the freshly painted rows.
		/// </summary>
		internal void PaintRowsArea(PaintEventArgs e)
		{
			Graphics graphics;
			Rectangle clip;
			Rectangle clipRect = clip = e.ClipRectangle;

			if ((this.stateFlags & 0x200) == 0)
			{
				Rectangle headerBounds = this.ListBounds;
				if ((headerBounds.Width > 0) && (headerBounds.Height > 0))
				{
					if (clipRect.IntersectsWith(headerBounds))
					{
						graphics = e.Graphics;
						PaintManager manager = CreatePaintManager();
						try
						{
							this.PaintArea(graphics, manager, ref clip, ref headerBounds);
						}
						finally
						{
							manager.ReleaseCachedResources();
						}
						if (this.CurrentHitTest.Element == ListElement.HSizeGrip)
						{
							this.Properties.Remove(ComponentKey.ColumnResizeMarker);
							this.PaintColumnMarker(graphics, -1);
						}
						else
						{
							if (this.CurrentHitTest.Element == ListElement.VSizeGrip)
							{
								this.Properties.Remove(ComponentKey.RowResizeMarker);
								this.PaintRowMarker(graphics, -1);
							}
						}
					}
				}
			}
		}
	}
}
