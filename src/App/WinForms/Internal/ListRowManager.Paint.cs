/*
 * Paints the list: PaintArea draws the border, then either a caption or the group headers, column
 * headers and data rows, and then the two scroll areas and the corner between them. PaintRows
 * first gets per-slot layouts from CreateColumnLayouts. It works out which rows and which column
 * range fall inside the clip, and for each cell it layers display styles, raises the drawing
 * events and draws whatever no handler took. Each rented array goes back through ArgumentGuard
 * before its method returns. The filter-click handlers turn a chosen value into an anchored regex
 * column filter. The marker methods draw dithered resize lines and keep the last drawn position in
 * Properties.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	internal partial class ListRowManager
	{
		#region CreateList

		/// <summary>
		/// Builds one layout per slot from leftColumn up to the trimmed count; slotCount is set
		/// to that count, so callers index it with (column - leftColumn). Slots that are not
		/// drawn stay null in the returned array.
		/// </summary>
		private ColumnLayout[] CreateColumnLayouts(ref int slotCount)
		{
			var listColumnCollection = this.columnCollection;
			// slotCount is only an output: whatever the caller passed is replaced by the full
			// column count and later trimmed.
			slotCount = listColumnCollection.ItemCount;
			var bandCount = this.ColumnSetRows;
			// stackedMode is 1 only when more than one band is stacked per data row (ColumnSetRows
			// above 1); that switches how visibility is decided below.
			var stackedMode = bandCount > 1 ? 1 : 0;
			var firstSlot = this.leftColumn;
			var lastGroupSlot = this.lastVisibleColumn;
			int slot;
			// ColumnWidths is read per slot as a column index, where -1 marks a slot with no
			// column of its own; the same array decides ownRow further down.
			var columnIndexes = this.ColumnWidths;
			// Both passes below only set entries to true. The array is handed back through
			// ArgumentGuard.ReturnArray before the method returns, so it must not be kept past
			// that point.
			var markedSlots = (bool[])ArgumentGuard.RentArray(typeof(bool), slotCount);
			if (stackedMode == 0)
			{
				slot = firstSlot;
				while (slot < slotCount)
				{
					// With a single band, a slot is drawn only if it lies at or before
					// lastVisibleColumn and has a column index other than -1.
					if (slot <= lastGroupSlot && columnIndexes[slot] != -1)
					{
						markedSlots[slot] = true;
					}
					checked { ++slot; }
				}
			}
			else
			{
				slot = firstSlot;
				while (slot < slotCount)
				{
					// With stacked bands, a slot is drawn when its set-start column lies at or
					// before lastVisibleColumn and it spans at least one band.
					if (this.SetStartColumns[slot] <= lastGroupSlot && this.RowSpans[slot] > 0)
					{
						markedSlots[slot] = true;
					}
					checked { ++slot; }
				}
			}
			// Trims trailing unmarked slots past lastVisibleColumn, so slotCount shrinks; for
			// example: 10 slots, lastVisibleColumn 6, only slot 8 marked past it, slotCount ends
			// at 9.
			slot = slotCount - 1;
			// If slotCount started above lastVisibleColumn and no slot after it is marked, the
			// loop ends with slotCount at lastVisibleColumn + 1. Slots at or before
			// lastVisibleColumn are never trimmed.
			while (slot > lastGroupSlot)
			{
				if (markedSlots[slot])
				{
					break;
				}
				slotCount--;
				checked { --slot; }
			}
			var selectThisRow = this.CheckedList;
			var mergedCount = 0;
			var stacked = stackedMode == 1;
			// In single-band mode these are Color.Empty and line style 0. Even so, they are chosen
			// only for innerBand slots, and innerBand can be true only when stacked.
			var innerLineColor = stacked ? this.HighlightColor : Color.Empty;
			var innerLineStyle = (LineStyle)(stacked ? (int)this.HeaderLineStyle : 0);
			var defaultLineColor = this.SelectionBackColor;
			var defaultLineStyle = this.CellLineStyle;
			// Sized slotCount - leftColumn once trimmed; leftColumn 2, slotCount 9 give 7 entries,
			// and slot j lands at j - 2.
			var layouts = (ColumnLayout[])ArgumentGuard.RentArray(typeof(ColumnLayout), checked(slotCount - firstSlot));
			slot = firstSlot;
			while (slot < slotCount)
			{
				if (markedSlots[slot])
				{
					// Without ItemIndexes every layout gets a merged count of 0; with it, each
					// marked slot takes its own entry.
					if (this.ItemIndexes != null)
					{
						mergedCount = this.ItemIndexes[slot];
					}
					var ownRow = columnIndexes[slot] != -1;
					// A slot takes the header colour and line style only in stacked mode when
					// bands remain below it; for example ColumnSetRows 3, span 1, offset 1 leaves
					// 1 band, so it qualifies.
					var innerBand = stacked && bandCount - this.RowSpans[slot] - this.RowOffsets[slot] > 0;
					PixelSpan listSubItemRectangles;
					Color slotLineColor;
					LineStyle slotLineStyle;
					if (innerBand)
					{
						slotLineColor = innerLineColor;
						slotLineStyle = innerLineStyle;
					}
					else
					{
						slotLineColor = defaultLineColor;
						slotLineStyle = defaultLineStyle;
					}
					if (ownRow)
					{
						// Slots with their own column index use their own span; the rest borrow
						// the span of the slot named in SetStartColumns.
						listSubItemRectangles = this.ColumnSpans[slot];
					}
					else
					{
						listSubItemRectangles = this.ColumnSpans[this.SetStartColumns[slot]];
					}
					// The layout takes the column and its collection, the merged count, whether
					// the column has a cell button, the chosen line colour and style, ownRow,
					// innerBand and the pixel span.
					var listDisplayInfo = new ColumnLayout(listColumnCollection.ItemArray[slot], listColumnCollection, mergedCount, listColumnCollection.ItemArray[slot].CellButton != null, slotLineColor, slotLineStyle, ownRow, innerBand, listSubItemRectangles);
					// Unmarked slots keep no layout, and PaintRows and the column scans test for
					// null before they use an entry.
					layouts[slot - firstSlot] = listDisplayInfo;
				}
				checked { ++slot; }
			}
			ArgumentGuard.ReturnArray(markedSlots);
			return layouts;
		}

		/// <summary>
		/// Paints the visible data rows inside clipRect, one row at a time and column by
		/// column, raising the draw-item and row-complete events as enabled.
		/// </summary>
		private void PaintRows(PaintManager paintManager, Graphics graphics, Rectangle clipRect)
		{
			var listControl = this.owner;
			var bandCount = this.ColumnSetRows;
			// oneRow is true when ColumnSetRows exceeds 1. A row is then bandHeight ×
			// ColumnSetRows tall, and each cell is as tall as its RowSpans entry in bands.
			var oneRow = bandCount > 1;
			var firstSlot = this.leftColumn;
			var firstRow = this.firstVisibleRow;
			var lastRow = this.lastVisibleRow;
			var slotCount = 0;
			var layouts = this.CreateColumnLayouts(ref slotCount);
			var alternateStyle = this.ErrorStyle;
			DisplayStyle rowHotStyle = null;
			var defaultStyle = this.SelectedStyle;
			DisplayStyle pressedStyle = null;
			// The auto-find mark is shown only while the list is focused and editable and
			// AutoFindMethod is not Standard. The steps below also need a current column and a
			// stored TypeAheadRow; if either is -1, it is switched off.
			var autoFindActive = paintManager.focusedValue && this.IsEditable && this.AutoFindMethod != ListAutoFindMethod.Standard;
			var autoFindColumn = -1;
			var autoFindRow = -1;
			if (autoFindActive)
			{
				autoFindColumn = this.CurrentIndex;
				if (autoFindColumn == -1)
				{
					autoFindActive = false;
				}
				else
				{
					autoFindRow = this.Properties.GetInt(ComponentKey.TypeAheadRow, -1);
					if (autoFindRow == -1)
					{
						autoFindColumn = -1;
						autoFindActive = false;
					}
				}
			}
			// paintRowCount is how many rows to paint: the visible range minus the count from
			// CountHiddenRows. When it differs from the full range, rows are skipped and their
			// indexes are collected in paintedRows.
			var paintRowCount = checked(lastRow - firstRow + 1 - this.CountHiddenRows(firstRow, lastRow));
			// This is true when at least one row in the visible range is hidden. Painting then
			// goes through paintedRows instead of counting from firstRow.
			var customSelectRowEvent = paintRowCount != checked(lastRow - firstRow + 1);
			int[] paintedRows = null;
			if (customSelectRowEvent)
			{
				// paintedRows holds the real row index for each painted position, starting with
				// firstRow and stepping with FindNthVisibleRow from the previous one.
				paintedRows = ArgumentGuard.RentIntArray(paintRowCount, false);
				paintedRows[0] = firstRow;
				var row = firstRow;
				var i = 1;
				while (i < paintRowCount)
				{
					// Each step searches from one past the previously found row, so paintedRows
					// rises strictly and holds exactly paintRowCount indexes.
					row = this.FindNthVisibleRow(row + 1, 1);
					paintedRows[i] = row;
					checked { ++i; }
				}
			}
			int focusableStyle;
			// Without focus the value stays -1, which never equals a row index, so no cell gets a
			// focus flag and no row gets the focus rectangle.
			if (paintManager.focusedValue)
			{
				focusableStyle = this.GetFocusedRow();
			}
			else
			{
				focusableStyle = -1;
			}
			// Uses the default index when one is set and ReadOnly is false; otherwise the
			// selected index marks the selected row.
			var markedRow = this.GetDefaultIndex() != -1 && !this.ReadOnly ? this.GetDefaultIndex() : this.selectedIndex;
			// Bit 64 of Flags turns on both DrawItem and RowPaintComplete. Each one is turned off
			// separately below when its handler is missing.
			var invokeDrawItem = (this.Flags & 64) != 0;
			var rowPaintComplete = invokeDrawItem;
			DrawListItemEventHandler drawListItemEventHandler = null;
			ListRowPaintCompleteEventHandler listRowPaintCompleteEventHandler = null;
			// While layout is deferred the handlers stay null but the flags stay set. The cells
			// then raise the events through the virtual OnDrawItem and OnRowPaintComplete, so a
			// derived control's overrides still run.
			if (invokeDrawItem && !listControl.IsLayoutDeferred())
			{
				drawListItemEventHandler = ((ThemedControlBase)listControl).GetHandler(HandlerKey.DrawItem) as DrawListItemEventHandler;
				if (drawListItemEventHandler == null)
				{
					invokeDrawItem = false;
				}
				listRowPaintCompleteEventHandler = ((ThemedControlBase)listControl).GetHandler(HandlerKey.RowPaintComplete) as ListRowPaintCompleteEventHandler;
				if (listRowPaintCompleteEventHandler == null)
				{
					rowPaintComplete = false;
				}
			}
			// With stored per-row heights, or with stacked bands, the height is worked out for
			// each row inside the loop; the 0 here is only a placeholder.
			var customMeasureItem = this.rowHeights != null;
			var bandHeight = this.RowHeight;
			var bounds = this.ItemBounds;
			if (!(customMeasureItem || oneRow))
			{
				bounds.Height = bandHeight;
			}
			else
			{
				bounds.Height = 0;
			}
			// When the clip holds the whole item area, nothing is tested against the clip and
			// every row and cell is painted.
			var intersectionTest = !clipRect.Contains(this.ItemBounds);
			ColumnLayout displayInfo2;
			int rowDataIndex;
			// Starts the alternate-row parity from the distance to firstShownRow; it flips before
			// each row, so the first row is alternate when that distance is odd.
			var evenFromAnchor = checked(firstRow - this.firstShownRow) % 2 == 0;
			var selectThisRow = false;
			var columnState = ElementState.Normal;
			var rowState = ElementState.Normal;
			var cellState = ElementState.Normal;
			var hotState = ElementState.Normal;
			var alternate = evenFromAnchor;
			var itemBottom = this.ItemBounds.Bottom;
			var firstColumn = firstSlot;
			// lastColumn is the last slot; two scans below shrink [firstColumn, lastColumn] to
			// the first and last layouts whose span overlaps the clip.
			var lastColumn = checked(slotCount - 1);
			Rectangle listRowBounds;
			// The scans run only when there is more than one column. Unmarked (null) slots are
			// passed over, so each end lands on a drawn slot whose span overlaps the clip.
			if (intersectionTest && lastColumn > firstColumn)
			{
				for (var j = firstColumn; j <= lastColumn; j++)
				{
					displayInfo2 = layouts[j - firstSlot];
					if (displayInfo2 != null)
					{
						var listFindItemCacheKey = displayInfo2.Span;
						if (listFindItemCacheKey.Overlaps(ref clipRect))
						{
							firstColumn = j;
							break;
						}
					}
				}
				if (lastColumn > firstColumn)
				{
					for (var j = lastColumn; j >= firstColumn; j--)
					{
						displayInfo2 = layouts[j - firstSlot];
						if (displayInfo2 != null)
						{
							var listFindItemCacheKey2 = displayInfo2.Span;
							if (listFindItemCacheKey2.Overlaps(ref clipRect))
							{
								lastColumn = j;
								break;
							}
						}
					}
				}
			}
			var paintIndex = 0;
			while (paintIndex < paintRowCount)
			{
				// The parity flips before the first row is painted, so evenFromAnchor true makes
				// the first painted row non-alternate. Rows skipped by the clip test still flip
				// it, which keeps the stripes in the same place whatever the clip.
				alternate = !alternate;
				if (customSelectRowEvent)
				{
					rowDataIndex = paintedRows[paintIndex];
				}
				else
				{
					rowDataIndex = checked(firstRow + paintIndex);
				}
				if (customMeasureItem)
				{
					bandHeight = this.GetRowHeight(rowDataIndex);
					bounds.Height = checked(bandHeight * bandCount);
				}
				else if (oneRow)
				{
					bounds.Height = checked(bandHeight * bandCount);
				}
				// Rows are laid out top-down. A row entirely below the clip therefore ends
				// painting, while a row above it only moves bounds.Y down by its height.
				if (intersectionTest && !clipRect.IntersectsWith(bounds))
				{
					if (bounds.Y >= clipRect.Bottom)
					{
						// The early exit returns the rented arrays too; paintedRows may be null
						// here.
						ArgumentGuard.ReturnArray(layouts);
						ArgumentGuard.ReturnArray(paintedRows);
						return;
					}
					bounds.Y = checked(bounds.Y + bounds.Height);
				}
				else
				{
					// dataOffset maps the shown row to its place in the data. The selection bit
					// set, the check states and the value sources are all keyed by it, not by
					// rowDataIndex.
					var dataOffset = ((IOffsetProvider)this.displayOrder).GetOffset(rowDataIndex);
					// In SelectionMode None selectThisRow is never set; it keeps its initial false
					// for every row.
					switch (this.selectionMode)
					{
					case System.Windows.Forms.SelectionMode.One:
						selectThisRow = rowDataIndex == markedRow;
						break;
					case System.Windows.Forms.SelectionMode.None:
						break;
					default:
						// Multi-selection modes mark a row that is the marked row or whose data
						// offset is set in Selection.
						selectThisRow = rowDataIndex == markedRow || this.Selection.IsSet(dataOffset);
						break;
					}
					int j = firstColumn;
					while (j <= lastColumn)
					{
						displayInfo2 = layouts[checked(j - firstSlot)];
						if (displayInfo2 != null)
						{
							listRowBounds = displayInfo2.Span.ToRectangle(bounds.Y);
							if (!displayInfo2.IsOwnRow())
							{
								// A slot without its own row sits lower by its RowOffsets bands.
								// For example, with a band height of 20 and an offset of 2 the
								// cell starts 40 pixels below the row top.
								listRowBounds.Y = checked(listRowBounds.Y + bandHeight * this.RowOffsets[j]);
							}
							if (!oneRow)
							{
								listRowBounds.Height = bandHeight;
							}
							else
							{
								// For example, with a band height of 20 and a RowSpans entry of 2
								// the cell is 40 pixels tall.
								listRowBounds.Height = checked(bandHeight * this.RowSpans[j]);
							}
							if (!intersectionTest || clipRect.IntersectsWith(listRowBounds))
							{
								var levelIndex = displayInfo2.IndentLevel;
								// For the last visible row, a non-group column whose cell reaches
								// the bottom of the item area is laid out with indent level 0.
								if (levelIndex > 0 && rowDataIndex == lastRow && !displayInfo2.IsGroupColumn() && listRowBounds.Bottom >= itemBottom)
								{
									levelIndex = 0;
								}
								// The focus flag passed to LayoutItem is set only when the column
								// shows focus and this row is the focused row.
								this.LayoutItem((ThemeManager)paintManager, listRowBounds, ref displayInfo2.ItemLayout, displayInfo2.LayoutProvider, j, rowDataIndex, levelIndex, displayInfo2.SubItemIndex, displayInfo2.ShowsFocus() && rowDataIndex == focusableStyle, displayInfo2.HasCheckBox());
								this.HitTest.GetElementStates(ListRegion.ListRows, paintManager.elementStateValue == ElementState.Disabled, j, rowDataIndex, this.CurrentHitTest, ref columnState, ref rowState, ref cellState, ref hotState);
								var logicalDrawInfo = new ThemedTextStyle(paintManager, displayInfo2.BaseTextStyle, displayInfo2.TextFormat);
								bool applyForeColor;
								// A disabled cell gets GrayText, and applyForeColor false keeps
								// every style applied below from changing that colour.
								if (cellState == ElementState.Disabled)
								{
									logicalDrawInfo.TextColor = SystemColors.GrayText;
									applyForeColor = false;
								}
								else
								{
									applyForeColor = true;
								}
								// Styles are applied in a fixed order: the list default, then the
								// column, then alternate, selected, row hot or pressed, and last
								// cell hot or pressed. Each one goes on over the ones before it.
								logicalDrawInfo.ApplyDisplayStyle(defaultStyle, applyForeColor);
								logicalDrawInfo.ApplyDisplayStyle(displayInfo2.ItemStyle, applyForeColor);
								if (alternate)
								{
									logicalDrawInfo.ApplyDisplayStyle(alternateStyle, applyForeColor);
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.AlternateStyle, applyForeColor);
								}
								if (selectThisRow)
								{
									logicalDrawInfo.ApplyDisplayStyle(this.SelectedRowStyle, applyForeColor);
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.SelectedStyle, applyForeColor);
								}
								if (rowState == ElementState.Hot)
								{
									// The row hot style and the pressed style are each read once
									// per paint, on first use, and reused for later cells.
									if (rowHotStyle == null)
									{
										rowHotStyle = this.Style;
									}
									logicalDrawInfo.ApplyDisplayStyle(rowHotStyle, applyForeColor);
								}
								else if (rowState == ElementState.Pressed)
								{
									if (pressedStyle == null)
									{
										pressedStyle = this.BaseStyle;
									}
									logicalDrawInfo.ApplyDisplayStyle(pressedStyle, applyForeColor);
								}
								if (cellState == ElementState.Hot)
								{
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.HotStyle, applyForeColor);
								}
								else if (cellState == ElementState.Pressed)
								{
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.PressedStyle, applyForeColor);
								}
								try
								{
									CheckState defaultCheckState;
									if (displayInfo2.HasCheckBox())
									{
										// Only columns with a check box read the row's stored
										// check state; other columns pass Indeterminate.
										defaultCheckState = this.checkStates.GetState(dataOffset);
									}
									else
									{
										defaultCheckState = CheckState.Indeterminate;
									}
									var matchOffset = -1;
									string value = null;
									var autoFindIndicator = AutoFindIndicator.None;
									// Only the single cell at the auto-find column and row reads
									// its text here. matchOffset is the index of the last matched
									// character, so a 3-character match gives 2.
									if (autoFindActive && j == autoFindColumn && rowDataIndex == autoFindRow && displayInfo2.GetValueSource() != null)
									{
										value = displayInfo2.GetValueSource().GetText(dataOffset);
										if (value != null)
										{
											var matchLength = 0;
											if (this.MatchPrefix(value, ref matchLength))
											{
												autoFindIndicator = this.AutoFindIndicator;
												matchOffset = checked(matchLength - 1);
											}
										}
									}
									var paintItem = new DrawListItemEventArgs(paintManager, graphics, logicalDrawInfo, displayInfo2, cellState, columnState, rowState, this.HitTest.Element, hotState, alternate, selectThisRow, defaultCheckState, autoFindIndicator, matchOffset, value);
									// When value is still null, the cell's content comes from its
									// value source according to the content type: a check state,
									// an image, or otherwise text.
									if (value == null && displayInfo2.GetValueSource() != null)
									{
										switch (displayInfo2.ContentType)
										{
										case ContentType.CheckBox:
											paintItem.CheckState = displayInfo2.GetValueSource().GetCheckState(dataOffset);
											break;
										case ContentType.Image:
										case ContentType.ImageTranslationList:
											paintItem.ItemImage = displayInfo2.GetValueSource().GetImage(dataOffset);
											break;
										default:
											paintItem.ItemText = displayInfo2.GetValueSource().GetText(dataOffset);
											break;
										}
									}
									// The column's custom paint provider runs first and then the
									// DrawItem event. The default Draw runs only if neither of
									// them set Handled.
									if (displayInfo2.CustomPaintProvider != null)
									{
										displayInfo2.CustomPaintProvider.DrawItem(paintItem);
									}
									if (invokeDrawItem)
									{
										if (drawListItemEventHandler == null)
										{
											listControl.OnDrawItem(paintItem);
										}
										else
										{
											drawListItemEventHandler(listControl, paintItem);
										}
									}
									if (!paintItem.Handled)
									{
										paintItem.Draw();
									}
								}
								finally
								{
									// The value source is released after every cell, even when
									// drawing throws.
									if (displayInfo2.GetValueSource() != null)
									{
										displayInfo2.GetValueSource().Release();
									}
								}
							}
						}
						checked { ++j; }
					}
					// The focus rectangle covers the whole row bounds, not a single cell.
					var drawFocusRect = rowDataIndex == focusableStyle && this.ShowsFocusRectangle;
					if (drawFocusRect && this.ShowKeyboardCues)
					{
						paintManager.DispatchDrawFocusRectangle(new DrawRectangleArgs(paintManager, graphics, bounds), false);
					}
					if (rowPaintComplete)
					{
						int previousIcon;
						// Neighbour indexes are -1 at the visible ends; with skipped rows they
						// come from paintedRows so they name the real adjacent painted rows.
						if (rowDataIndex == firstRow)
						{
							previousIcon = -1;
						}
						else if (paintedRows == null)
						{
							previousIcon = checked(rowDataIndex - 1);
						}
						else
						{
							previousIcon = paintedRows[checked(paintIndex - 1)];
						}
						int nextIcon;
						if (rowDataIndex == lastRow)
						{
							nextIcon = -1;
						}
						else if (paintedRows == null)
						{
							nextIcon = checked(rowDataIndex + 1);
						}
						else
						{
							nextIcon = paintedRows[checked(paintIndex + 1)];
						}
						var rowPaintComplete2 = new ListRowPaintCompleteEventArgs(paintManager, graphics, bounds, rowDataIndex, previousIcon, nextIcon, alternate, drawFocusRect, selectThisRow, rowState);
						if (listRowPaintCompleteEventHandler == null)
						{
							listControl.OnRowPaintComplete(rowPaintComplete2);
						}
						else
						{
							listRowPaintCompleteEventHandler(listControl, rowPaintComplete2);
						}
					}
					// Only the painted path and the skipped-above path move Y; the exit path does
					// not need to.
					bounds.Y = checked(bounds.Y + bounds.Height);
				}
				checked { ++paintIndex; }
			}
			ArgumentGuard.ReturnArray(layouts);
			ArgumentGuard.ReturnArray(paintedRows);
		}

		private void OnFilterButtonClick(FilterButtonClickEventArgs e)
		{
			// The selected text is escaped and anchored so the filter matches the whole value
			// exactly, not as a pattern or substring; an empty cell has no text and filters by
			// empty text.
			this.ApplyColumnFilter(e.ColumnIndex, "^" + Regex.Escape(e.SelectedText ?? string.Empty) + "$", ListUserAction.FilterBySelectionButton, '\0', Keys.None);
		}

		/// <summary>
		/// Invoked when the user clicks on a menu item in the filter menu that represents a unique row value.
		/// </summary>
		private void OnUniqueFilterMenuItemClick(object sender, EventArgs e)
		{
			// The column of the filter comes from the menu item's ResourceId, and its text is the
			// exact value to match.
			var menuItem = sender as IndexedMenuItem;
			var menuItemClickEventArgs = new MenuItemClickEventArgs(menuItem.itemId, menuItem.Text);
			// The UniqueFilterMenuItemClick event is raised first, and a handler that sets Cancel
			// stops the filter from being applied.
			this.owner.OnUniqueFilterMenuItemClick(menuItemClickEventArgs);
			if (!menuItemClickEventArgs.Cancel)
			{
				this.ApplyColumnFilter(menuItem.ResourceId, "^" + Regex.Escape(menuItem.Text) + "$", ListUserAction.UniqueFilterMenuItem, '\0', Keys.None);
			}
			// The parent menu is disposed whether or not the filter was applied.
			menuItem.Parent.Dispose();
		}
		#endregion


		#region Paint

		/// <summary>
		/// Draws the border first, then caption, or group area, headers and rows, then the two
		/// scroll areas and the corner between them. bounds is reused as a scratch rectangle.
		/// </summary>
		private void PaintArea(Graphics graphics, PaintManager paintManager, ref Rectangle clipRect, ref Rectangle bounds)
		{
			// The border is drawn before the client-area test, so a clip that touches only the
			// border still repaints it.
			var listBorderStyle = this.GetBorderStyle();
			if (listBorderStyle != System.Windows.Forms.BorderStyle.None)
			{
				paintManager.DispatchDrawBorder(new DrawBorderArgs(paintManager, graphics, bounds, listBorderStyle), false);
			}
			if (!this.ClientArea.IntersectsWith(clipRect))
			{
				return;
			}
			var designMode = this.owner.IsDesignMode();
			Region region = null;
			// A ContentWidth of -1 means the list shows no headers or rows, only the caption.
			if (this.ContentWidth == -1)
			{
				this.PaintCaption(paintManager, graphics, clipRect, designMode);
			}
			else
			{
				if (this.GroupHeaderBounds.Width > 0)
				{
					this.PaintGroupArea(paintManager, graphics, clipRect);
				}
				if (this.ColumnHeaderBounds.Width > 0)
				{
					this.PaintHeaderArea(paintManager, graphics, clipRect);
				}
				// In design mode the caption takes the place of the rows, while the group and
				// column headers are still drawn.
				if (designMode)
				{
					this.PaintCaption(paintManager, graphics, clipRect, true);
				}
				else if (this.firstVisibleRow != -1 && this.ItemBounds.Height > 0)
				{
					bounds = this.ItemBounds;
					if (bounds.IntersectsWith(clipRect))
					{
						// The clip is narrowed to the item area for the rows and put back in
						// finally. A null saved clip leads to ResetClip instead.
						region = graphics.Clip;
						graphics.SetClip(bounds, System.Drawing.Drawing2D.CombineMode.Replace);
						try
						{
							this.PaintRows(paintManager, graphics, clipRect);
						}
						finally
						{
							if (region == null)
							{
								graphics.ResetClip();
							}
							else
							{
								graphics.SetClip(region, System.Drawing.Drawing2D.CombineMode.Replace);
							}
							region = null;
						}
					}
				}
			}
			// bounds is reused for the vertical scroll area, which PaintFilterRow draws; the
			// corner test below also reads it.
			bounds = this.VerticalScrollBounds;
			if (bounds.Width > 0)
			{
				this.PaintFilterRow(paintManager, graphics, clipRect);
			}
			if (this.HorizontalScrollBounds.Width > 0)
			{
				this.PaintFooter(paintManager, graphics, clipRect);
			}
			if (bounds.Width > 0 && this.HorizontalScrollBounds.Height > 0)
			{
				// The corner spans the width of the vertical scroll area, from its bottom down to
				// the bottom of the horizontal scroll area, and is filled with the control colour.
				bounds = Rectangle.FromLTRB(bounds.X, bounds.Bottom, bounds.Right, this.HorizontalScrollBounds.Bottom);
				if (bounds.IntersectsWith(clipRect))
				{
					graphics.FillRectangle(SystemBrushes.Control, bounds);
				}
			}
		}
		private void PaintCaption(PaintManager paintManager, Graphics graphics, Rectangle clipRect, bool designMode)
		{
			// Outside design mode this method draws nothing.
			var headerTwoBounds = this.GetButtonBounds();
			if (!headerTwoBounds.IntersectsWith(clipRect))
			{
				return;
			}
			if (designMode)
			{
				var comboLayout = this as ComboLayoutHelper;
				// A combo whose DropDownStyle is value 0 shows no design-time caption.
				if (comboLayout != null && (int)comboLayout.DropDownStyle == 0)
				{
					return;
				}
				// The caption is inset by 4 pixels on each side only when both sides are larger
				// than 4. It is drawn only when at least 2 pixels remain in each direction.
				if (headerTwoBounds.Width > 4 && headerTwoBounds.Height > 4)
				{
					headerTwoBounds.Inflate(-4, -4);
				}
				if (headerTwoBounds.Width > 1 && headerTwoBounds.Height > 1)
				{
					paintManager.RenderText(graphics, ref headerTwoBounds, new TextStyle(paintManager.Font, paintManager.foreColorValue, TextFormatSpec.WordBreakTextFormat, TextRenderMethod.Default), this.owner.Name);
				}
			}
		}
		private void PaintFooter(PaintManager paintManager, Graphics graphics, Rectangle clipRect)
		{
			var vExtButtonRectangle = this.HorizontalScrollBounds;
			if (!vExtButtonRectangle.IntersectsWith(clipRect))
			{
				return;
			}
			// Drawing is clipped to the part of the horizontal scroll area inside the clip, and
			// the previous clip is put back in finally.
			vExtButtonRectangle.Intersect(clipRect);
			var clip = graphics.Clip;
			graphics.SetClip(vExtButtonRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				// HitTest and CurrentHitTest are passed by reference so the scroll bar can draw
				// its hot and pressed parts.
				paintManager.DispatchDrawScrollBar(this.HorizontalScrollBar.CreateDrawArgs(paintManager, graphics, ref vExtButtonRectangle, ref this.HitTest, ref this.CurrentHitTest));
			}
			finally
			{
				if (clip == null)
				{
					graphics.ResetClip();
				}
				else
				{
					graphics.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintFilterRow(PaintManager paintManager, Graphics graphics, Rectangle clipRect)
		{
			var hExtButtonRectangle = this.VerticalScrollBounds;
			if (!hExtButtonRectangle.IntersectsWith(clipRect))
			{
				return;
			}
			hExtButtonRectangle.Intersect(clipRect);
			var clip = graphics.Clip;
			graphics.SetClip(hExtButtonRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				// This draws the vertical scroll bar, clipped the same way as PaintFooter.
				paintManager.DispatchDrawScrollBar(this.VerticalScrollBar.CreateDrawArgs(paintManager, graphics, ref hExtButtonRectangle, ref this.HitTest, ref this.CurrentHitTest));
			}
			finally
			{
				if (clip == null)
				{
					graphics.ResetClip();
				}
				else
				{
					graphics.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintGroupArea(PaintManager paintManager, Graphics graphics, Rectangle clipRect)
		{
			var allHVExtRectangle = this.GroupHeaderBounds;
			if (!allHVExtRectangle.IntersectsWith(clipRect))
			{
				return;
			}
			allHVExtRectangle.Intersect(clipRect);
			var clip = graphics.Clip;
			graphics.SetClip(allHVExtRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				// Group headers are laid out and tested against the narrowed rectangle, not
				// against the original clip.
				this.PaintGroups(paintManager, graphics, allHVExtRectangle);
			}
			finally
			{
				if (clip == null)
				{
					graphics.ResetClip();
				}
				else
				{
					graphics.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintGroups(PaintManager paintManager, Graphics graphics, Rectangle clipRect)
		{
			var groupColumnIndex = 0;
			if (this.GroupColumnIndexes != null)
			{
				// A header is painted each time the group index changes at a slot that has a
				// column index, and the last group is painted after the loop. For example, indexes
				// 0,0,3,3,5 paint groups 0 and 3 in the loop and 5 at the end.
				groupColumnIndex = this.GroupColumnIndexes[this.leftColumn];
				for (var i = this.leftColumn; i <= this.lastVisibleColumn; i++)
				{
					if (this.GroupColumnIndexes[i] != groupColumnIndex && this.ColumnWidths[i] != -1)
					{
						this.PaintGroupHeader(paintManager, graphics, clipRect, groupColumnIndex);
						groupColumnIndex = this.GroupColumnIndexes[i];
					}
				}
			}
			// Without GroupColumnIndexes a single group header is painted, for column 0.
			this.PaintGroupHeader(paintManager, graphics, clipRect, groupColumnIndex);
		}
		private void PaintGroupHeader(PaintManager paintManager, Graphics graphics, Rectangle clipRect, int columnIndex)
		{
			ListGroupHeaderLayout rectanglesObjects = null;
			this.LayoutGroupHeader((ThemeManager)paintManager, ref rectanglesObjects, columnIndex);
			if (!clipRect.IntersectsWith(rectanglesObjects.bounds))
			{
				return;
			}
			var listColumn = this.columnCollection.ItemArray[columnIndex];
			var columnState = ElementState.Normal;
			var rowState = ElementState.Normal;
			var cellState = ElementState.Normal;
			var hotState = ElementState.Normal;
			this.HitTest.GetElementStates(ListRegion.GroupHeaderRow, paintManager.elementStateValue == ElementState.Disabled, columnIndex, -1, this.CurrentHitTest, ref columnState, ref rowState, ref cellState, ref hotState);
			var listGroupHeaderSettings = listColumn.GroupHeaderSettings;
			if (listGroupHeaderSettings == null)
			{
				// A column without settings uses a new default ListGroupHeaderSettings for this
				// paint only.
				listGroupHeaderSettings = new ListGroupHeaderSettings();
			}
			if (cellState == ElementState.Hot || cellState == ElementState.Pressed)
			{
				// Hot or pressed over the content, or over element 0, falls back to Normal when
				// the settings' Behavior is 0. Such a header shows no hover or press.
				if (this.HitTest.Element == ListElement.Content || (int)this.HitTest.Element == 0)
				{
					if ((int)listGroupHeaderSettings.Behavior == 0)
					{
						cellState = ElementState.Normal;
					}
				}
			}
			var color = paintManager.GetThemeColor(ThemeColor.GroupHeaderText, cellState);
			var headerCardRectangle = listGroupHeaderSettings.GetFormat();
			var textStyle = new TextStyle(paintManager.GroupHeaderFont, color, headerCardRectangle, listGroupHeaderSettings.TextRenderMethod);
			var paintItem = new DrawListGroupHeaderEventArgs(paintManager, graphics, textStyle, listGroupHeaderSettings, rectanglesObjects, cellState, columnState, rowState, this.HitTest.Element, hotState);
			var customPaintProvider = listColumn.CustomPaintProvider;
			if (customPaintProvider != null)
			{
				customPaintProvider.DrawGroupHeader(paintItem);
			}
			// The custom paint provider runs first, then DrawGroupHeader only when OwnerDraw is
			// set, and the default Draw runs only if neither set Handled.
			if (this.OwnerDraw)
			{
				this.owner.OnDrawGroupHeader(paintItem);
			}
			if (!paintItem.Handled)
			{
				paintItem.Draw();
			}
		}
		private void PaintHeaderArea(PaintManager paintManager, Graphics graphics, Rectangle clipRect)
		{
			var allHVExtRectangle = this.ColumnHeaderBounds;
			if (!allHVExtRectangle.IntersectsWith(clipRect))
			{
				return;
			}
			allHVExtRectangle.Intersect(clipRect);
			var clip = graphics.Clip;
			graphics.SetClip(allHVExtRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				// The headers are tested against the narrowed rectangle passed here.
				this.PaintHeaders(paintManager, graphics, allHVExtRectangle);
			}
			finally
			{
				if (clip == null)
				{
					graphics.ResetClip();
				}
				else
				{
					graphics.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintHeaders(PaintManager paintManager, Graphics graphics, Rectangle clipRect)
		{
			var listColumnCollection = this.columnCollection;
			var rowPaintSettings = ElementState.Normal;
			var rowState = ElementState.Normal;
			var cellState = ElementState.Normal;
			var hotState = ElementState.Normal;
			ListHeaderLayout listHeaderLayout = null;
			var checkState = CheckState.Indeterminate;
			Image image = null;
			string value = null;
			for (var i = this.leftColumn; i < listColumnCollection.ItemCount; i = checked(i + 1))
			{
				if (this.ColumnWidths[i] == -1)
				{
					// Slots with no column index are skipped in single-band mode or when they span
					// no bands; a slot with an index past lastVisibleColumn ends the loop.
					if (this.ColumnSetRows == 1 || this.RowSpans[i] == 0)
					{
						continue;
					}
				}
				else if (i > this.lastVisibleColumn)
				{
					break;
				}
				var listColumn = listColumnCollection.ItemArray[i];
				this.LayoutHeader((ThemeManager)paintManager, ref listHeaderLayout, i, listColumn);
				if (clipRect.IntersectsWith(listHeaderLayout.bounds))
				{
					this.HitTest.GetElementStates(ListRegion.HeaderRow, paintManager.elementStateValue == ElementState.Disabled, i, -1, this.CurrentHitTest, ref rowPaintSettings, ref rowState, ref cellState, ref hotState);
					if (cellState == ElementState.Hot || cellState == ElementState.Pressed)
					{
						if (this.HitTest.Element == ListElement.Content || (int)this.HitTest.Element == 0)
						{
							// As with group headers, a column whose HeaderBehavior is 0 shows no
							// hot or pressed state over the content or element 0.
							if ((int)listColumn.HeaderBehavior == 0)
							{
								cellState = ElementState.Normal;
							}
						}
					}
					var associatedHeaderButtonVisible = false;
					var isAssociatedHeaderButtonLast = false;
					var associatedHeaderButtonShown = false;
					var associatedFilterIconShown = false;
					// Without rows neither header button nor the filter-by-selection icon is
					// shown. The filter state sets the button flags: any state but Unsorted makes
					// it visible, and Descending marks it as last.
					if (this.rowCount > 0)
					{
						if (listColumn.HeaderFilterButton != null)
						{
							SortState filterState = this.GetColumnFilterState(listColumn);
							associatedHeaderButtonShown = true;
							associatedHeaderButtonVisible = !(filterState == SortState.Unsorted);
							isAssociatedHeaderButtonLast = filterState == SortState.Descending;
						}
						// The filter-by-selection icon needs a selected row as well as the
						// column's button.
						associatedFilterIconShown = this.selectedIndex != -1 && listColumn.HeaderFilterBySelectionButton != null;
					}
					var color = paintManager.GetThemeColor(ThemeColor.HeaderText, cellState);
					var textStyle = new TextStyle(paintManager.HeaderFont, color, listColumn.GetHeaderFormat(), listColumn.HeaderTextRenderMethod);
					switch (listColumn.HeaderContentType)
					{
					case ContentType.CheckBox:
						checkState = listColumn.GetHeaderCheckState();
						break;
					case ContentType.Image:
						image = listColumn.HeaderImage;
						break;
					case ContentType.ImageTranslationList:
						image = listColumn.GetHeaderImageFromList();
						break;
					default:
						value = this.GetHeaderText(i, listColumn);
						break;
					}
					System.Windows.Forms.Orientation headerOrientation;
					// A header is vertical only when VerticalColumns exists and flags that column.
					if (this.VerticalColumns == null || !this.VerticalColumns[i])
					{
						headerOrientation = System.Windows.Forms.Orientation.Horizontal;
					}
					else
					{
						headerOrientation = System.Windows.Forms.Orientation.Vertical;
					}
					var paintItem = new DrawListHeaderEventArgs(paintManager, graphics, textStyle, listColumn, listHeaderLayout, cellState, rowPaintSettings, rowState, checkState, image, value, this.HitTest.Element, hotState, associatedHeaderButtonVisible, isAssociatedHeaderButtonLast, associatedHeaderButtonShown, associatedFilterIconShown, headerOrientation);
					var customPaintProvider = listColumn.CustomPaintProvider;
					if (customPaintProvider != null)
					{
						customPaintProvider.DrawHeader(paintItem);
					}
					if (this.OwnerDraw)
					{
						this.owner.OnDrawHeader(paintItem);
					}
					if (!paintItem.Handled)
					{
						paintItem.Draw();
					}
					// These are reset after each painted header, so one column's check state,
					// image or text never carries over into the next header's arguments.
					checkState = CheckState.Indeterminate;
					image = null;
					value = null;
				}
			}
		}

		/// <summary>
		/// Moves the column resize marker: oldPosition is the previous position; the old marker is
		/// erased and the new one drawn where they fall inside the area.
		/// </summary>
		private void PaintColumnMarker(Graphics graphics, int oldPosition)
		{
			// ColumnResizeOrigin holds the cursor X where the drag started; when it is missing
			// there is no column drag and nothing is drawn.
			var origin = this.Properties.GetInt(ComponentKey.ColumnResizeOrigin, -1);
			if (origin == -1)
			{
				return;
			}
			var area = this.ColumnHeaderBounds;
			area.Y = this.ClientArea.Y;
			// The marker area is the column header area widened to the full client height, less
			// the horizontal scroll area.
			area.Height = checked(this.ClientArea.Height - this.HorizontalScrollBounds.Height);
			var cursor = this.GetCursorPosition();
			var position = cursor.X;
			var columnWidth = this.columnCollection.ItemArray[this.CurrentHitTest.ColumnIndex].ActualWidth;
			var rightToLeft = this.IsRightToLeft();
			var columnBounds = this.CurrentHitTest.Bounds;
			var left = columnBounds.X;
			var right = checked(this.CurrentHitTest.Bounds.Right - 1);
			var eraseOld = false;
			var drawNew = false;
			if (rightToLeft)
			{
				position = checked(right - columnWidth + (position - origin) + 3);
				position = Math.Min(position, right);
			}
			else
			{
				// For example, with column left 100, width 80, origin 180 and cursor X 190, the
				// position is 100+80+10−3 = 187. It is never left of the column's left edge;
				// right-to-left mirrors this and clamps to the right edge.
				position = checked(left + columnWidth + (position - origin) - 3);
				position = Math.Max(position, left);
			}
			if (position != oldPosition)
			{
				// Nothing is erased or drawn when the position did not move. A new marker also
				// needs the cursor inside the area vertically.
				eraseOld = oldPosition >= area.X && oldPosition < area.Right;
				drawNew = position >= area.X && position < area.Right && cursor.Y >= area.Y && cursor.Y < area.Bottom;
			}
			if (!(eraseOld | drawNew))
			{
				return;
			}
			var handle = IntPtr.Zero;
			var oldMarker = Rectangle.Empty;
			var newMarker = Rectangle.Empty;
			int width;
			if (eraseOld)
			{
				if (rightToLeft)
				{
					width = Math.Min(checked(oldPosition - area.X + 1), 3);
					oldMarker = new Rectangle(checked(oldPosition - width + 1), area.Y, width, area.Height);
				}
				else
				{
					// The marker is up to 3 pixels wide and cut at the area edge. For example,
					// with area.Right 200 and position 199 it is 1 pixel wide.
					width = Math.Min(3, checked(area.Right - oldPosition));
					oldMarker = new Rectangle(oldPosition, area.Y, width, area.Height);
				}
			}
			if (drawNew)
			{
				if (rightToLeft)
				{
					width = Math.Min(checked(position - area.X + 1), 3);
					newMarker = new Rectangle(checked(position - width + 1), area.Y, width, area.Height);
				}
				else
				{
					width = Math.Min(3, checked(area.Right - position));
					newMarker = new Rectangle(position, area.Y, width, area.Height);
				}
			}
			if (graphics == null)
			{
				// With no Graphics the markers are drawn through the host control's window handle.
				handle = this.GetHostControl().Handle;
			}
			PaintHelpers.DrawDitheredRegions(graphics, handle, eraseOld, drawNew, ref oldMarker, ref newMarker);
			if (drawNew)
			{
				// The drawn position is stored so the next call can erase it, and it is removed
				// once no new marker is shown.
				this.Properties.SetInt(ComponentKey.ColumnResizeMarker, position, -1);
				return;
			}
			this.Properties.Remove(ComponentKey.ColumnResizeMarker);
		}

		private void PaintRowMarker(Graphics graphics, int oldPosition)
		{
			// RowResizeOrigin holds the cursor Y where the row drag started; when it is missing
			// there is nothing to draw.
			var origin = this.Properties.GetInt(ComponentKey.RowResizeOrigin, -1);
			if (origin == -1)
			{
				return;
			}
			var area = this.ItemBounds;
			var cursor = this.GetCursorPosition();
			var position = cursor.Y;
			var rowHeight = this.GetRowHeight(this.CurrentHitTest.RowIndex);
			var top = this.CurrentHitTest.Bounds.Y;
			var eraseOld = false;
			var drawNew = false;
			var span = this.ColumnSetRows;
			if (span > 1)
			{
				// With stacked bands the marker follows the bottom of the hit column's span, not
				// of the first band.
				span = this.RowSpans[this.CurrentHitTest.ColumnIndex];
			}
			// For example, with top 50, row height 20, span 2 and a 5-pixel drag, the position is
			// 50+40+5−3 = 92. It is never above the row top.
			position = checked(top + rowHeight * span + (position - origin) - 3);
			position = Math.Max(position, top);
			if (position != oldPosition)
			{
				eraseOld = oldPosition >= area.Y && oldPosition < area.Bottom;
				drawNew = position >= area.Y && position < area.Bottom && cursor.X >= area.X && cursor.X < area.Right;
			}
			if (!(eraseOld | drawNew))
			{
				return;
			}
			var oldMarker = Rectangle.Empty;
			var newMarker = Rectangle.Empty;
			var handle = IntPtr.Zero;
			int height;
			if (eraseOld)
			{
				// The marker is up to 3 pixels tall and cut at the bottom of the item area.
				height = Math.Min(3, checked(area.Bottom - oldPosition));
				oldMarker = new Rectangle(area.X, oldPosition, area.Width, height);
			}
			if (drawNew)
			{
				height = Math.Min(3, checked(area.Bottom - position));
				newMarker = new Rectangle(area.X, position, area.Width, height);
			}
			if (graphics == null)
			{
				handle = this.GetHostControl().Handle;
			}
			PaintHelpers.DrawDitheredRegions(graphics, handle, eraseOld, drawNew, ref oldMarker, ref newMarker);
			if (drawNew)
			{
				// The drawn position is kept in RowResizeMarker and removed when no new marker is
				// drawn.
				this.Properties.SetInt(ComponentKey.RowResizeMarker, position, -1);
				return;
			}
			this.Properties.Remove(ComponentKey.RowResizeMarker);
		}

		#endregion
	}
}
