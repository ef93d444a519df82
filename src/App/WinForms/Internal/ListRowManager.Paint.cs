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
		/// Builds one layout per column slot from StartRow up to the trimmed count; A_0 comes back
		/// as that count, so callers index the result with (column - StartRow). Slots that are not
		/// drawn stay null in the returned array.
		/// </summary>
		private ColumnLayout[] CreateRowLayouts(ref int A_0)
		{
			var listColumnCollection = this.columnCollection;
			A_0 = listColumnCollection.ItemCount;
			var num = this.ColumnSetRows;
			// num2 is 1 only when more than one row band is stacked per data row (ColumnSetRows
			// above 1); that switches how visibility is decided below.
			var num2 = num > 1 ? 1 : 0;
			var num3 = this.StartRow;
			var num4 = this.LastGroupIndex;
			int num6;
			var array2 = this.ColumnWidths;
			// The rented flag array marks which column slots will get a layout; it is handed back
			// before returning.
			var array3 = (bool[])ArgumentGuard.RentArray(typeof(bool), A_0);
			if (num2 == 0)
			{
				num6 = num3;
				while (num6 < A_0)
				{
					// With a single band, a slot is drawn only if it lies at or before
					// LastGroupIndex and has a column index other than -1.
					if (num6 <= num4 && array2[num6] != -1)
					{
						array3[num6] = true;
					}
					checked { ++num6; }
				}
			}
			else
			{
				num6 = num3;
				while (num6 < A_0)
				{
					// With stacked bands, a slot is drawn when the row it maps to lies at or
					// before LastGroupIndex and it spans at least one band.
					if (this.RowIndexes[num6] <= num4 && this.RowSpans[num6] > 0)
					{
						array3[num6] = true;
					}
					checked { ++num6; }
				}
			}
			// Trims trailing slots past LastGroupIndex that were not marked, so A_0 shrinks; for
			// example with 10 slots, LastGroupIndex 6 and only slot 8 marked beyond it, A_0 ends
			// at 9.
			num6 = A_0 - 1;
			while (num6 > num4)
			{
				if (array3[num6])
				{
					break;
				}
				A_0--;
				checked { --num6; }
			}
			var selectThisRow = this.CheckedList;
			var num7 = 0;
			var flag = num2 == 1;
			var color = flag ? this.HighlightColor : Color.Empty;
			var lineStyle = (LineStyle)(flag ? (int)this.HeaderLineStyle : 0);
			var color2 = this.SelectionBackColor;
			var lineStyle2 = this.CellLineStyle;
			// Sized A_0 - StartRow after trimming; with StartRow 2 and A_0 9 this holds 7 entries,
			// and slot j lands at j - 2.
			var array4 = (ColumnLayout[])ArgumentGuard.RentArray(typeof(ColumnLayout), checked(A_0 - num3));
			num6 = num3;
			while (num6 < A_0)
			{
				if (array3[num6])
				{
					if (this.ItemIndexes != null)
					{
						num7 = this.ItemIndexes[num6];
					}
					var flag2 = array2[num6] != -1;
					// A slot takes the header colour and line style only in stacked mode when
					// bands remain below it; for example ColumnSetRows 3, span 1, offset 1 leaves
					// 1 band, so it qualifies.
					var flag3 = flag && num - this.RowSpans[num6] - this.RowOffsets[num6] > 0;
					PixelSpan listSubItemRectangles;
					Color color3;
					LineStyle lineStyle3;
					if (flag3)
					{
						color3 = color;
						lineStyle3 = lineStyle;
					}
					else
					{
						color3 = color2;
						lineStyle3 = lineStyle2;
					}
					if (flag2)
					{
						// Slots with their own column index use their own span; the rest borrow
						// the span of the slot named in RowIndexes.
						listSubItemRectangles = this.RowLayouts[num6];
					}
					else
					{
						listSubItemRectangles = this.RowLayouts[this.RowIndexes[num6]];
					}
					var listDisplayInfo = new ColumnLayout(listColumnCollection.ItemArray[num6], listColumnCollection, num7, listColumnCollection.ItemArray[num6].CellButton != null, color3, lineStyle3, flag2, flag3, listSubItemRectangles);
					array4[num6 - num3] = listDisplayInfo;
				}
				checked { ++num6; }
			}
			ArgumentGuard.ReturnArray(array3);
			return array4;
		}

		/// <summary>
		/// Paints the visible data rows inside the clip A_2, one row at a time and column by
		/// column, raising the draw-item and row-complete events as enabled.
		/// </summary>
		private void PaintRows(PaintManager A_0, Graphics A_1, Rectangle A_2)
		{
			var listControl = this.owner;
			var num = this.ColumnSetRows;
			var oneRow = num > 1;
			var num2 = this.StartRow;
			var firstRow = this.firstVisibleRow;
			var lastRow = this.lastVisibleRow;
			var num4 = 0;
			var array = this.CreateRowLayouts(ref num4);
			var altA = this.ErrorStyle;
			DisplayStyle altA2 = null;
			var a2 = this.SelectedStyle;
			DisplayStyle pressedStyle = null;
			// Auto-find highlighting applies only with focus, an editable list and a non-standard
			// find method, and it needs both a current column and a stored auto-find row; if
			// either is -1 it is turned off.
			var flag = A_0.focusedValue && this.IsEditable && this.AutoFindMethod != ListAutoFindMethod.Standard;
			var num5 = -1;
			var num6 = -1;
			if (flag)
			{
				num5 = this.CurrentIndex;
				if (num5 == -1)
				{
					flag = false;
				}
				else
				{
					num6 = this.Properties.GetInt(ComponentKey.TypeAheadRow, -1);
					if (num6 == -1)
					{
						num5 = -1;
						flag = false;
					}
				}
			}
			// num7 is the number of rows to paint: the visible range minus the count returned by
			// CountVisibleRows. When it differs from the full range, rows are skipped and their
			// indexes are collected in array2.
			var num7 = checked(lastRow - firstRow + 1 - this.CountVisibleRows(firstRow, lastRow));
			var customSelectRowEvent = num7 != checked(lastRow - firstRow + 1);
			int[] array2 = null;
			if (customSelectRowEvent)
			{
				// array2 holds the real row index for each painted position, starting with
				// firstRow and stepping with FindNthVisibleRow from the previous one.
				array2 = ArgumentGuard.RentIntArray(num7, false);
				array2[0] = firstRow;
				var num8 = firstRow;
				var i = 1;
				while (i < num7)
				{
					num8 = this.FindNthVisibleRow(num8 + 1, 1);
					array2[i] = num8;
					checked { ++i; }
				}
			}
			int focusableStyle;
			if (A_0.focusedValue)
			{
				focusableStyle = this.GetFocusedRow();
			}
			else
			{
				focusableStyle = -1;
			}
			// Uses the default index when one is set and ReadOnly is false; otherwise the
			// selected index marks the selected row.
			var num9 = this.GetDefaultIndex() != -1 && !this.ReadOnly ? this.GetDefaultIndex() : this.selectedIndex;
			var invokeDrawItem = (this.Flags & 64) != 0;
			var rowPaintComplete = invokeDrawItem;
			DrawListItemEventHandler drawListItemEventHandler = null;
			ListRowPaintCompleteEventHandler listRowPaintCompleteEventHandler = null;
			// Handlers are looked up only when flag 64 is set and layout is not deferred. A
			// missing draw handler turns off the draw event, and a missing row-complete handler
			// turns off that event.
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
			var customMeasureItem = this.rowHeights != null;
			var num10 = this.RowHeight;
			var bounds = this.ItemBounds;
			// A fixed height is set once only for single-band rows of uniform height; per-row
			// heights or stacked bands are recomputed for each row in the loop.
			if (!(customMeasureItem || oneRow))
			{
				bounds.Height = num10;
			}
			else
			{
				bounds.Height = 0;
			}
			// When the clip covers the whole item area every cell is painted; otherwise the column
			// range is narrowed and each row is tested against the clip.
			var intersectionTest = !A_2.Contains(this.ItemBounds);
			ColumnLayout displayInfo2;
			int rowDataIndex;
			// Starts the alternate-row parity from the distance to Anchor; it is flipped before
			// each row, so the first row is alternate when that distance is odd.
			var flag2 = checked(firstRow - this.Anchor) % 2 == 0;
			var selectThisRow = false;
			var elementState = ElementState.Normal;
			var elementState2 = ElementState.Normal;
			var elementState3 = ElementState.Normal;
			var elementState4 = ElementState.Normal;
			var flag3 = flag2;
			var num11 = this.ItemBounds.Bottom;
			var num12 = num2;
			// lastColumn is the last slot index; the two scans below shrink [num12, lastColumn] to
			// the first and last layouts whose span overlaps the clip.
			var lastColumn = checked(num4 - 1);
			Rectangle listRowBounds;
			if (intersectionTest && lastColumn > num12)
			{
				for (var j = num12; j <= lastColumn; j++)
				{
					displayInfo2 = array[j - num2];
					if (displayInfo2 != null)
					{
						var listFindItemCacheKey = displayInfo2.Span;
						if (listFindItemCacheKey.Overlaps(ref A_2))
						{
							num12 = j;
							break;
						}
					}
				}
				if (lastColumn > num12)
				{
					for (var j = lastColumn; j >= num12; j--)
					{
						displayInfo2 = array[j - num2];
						if (displayInfo2 != null)
						{
							var listFindItemCacheKey2 = displayInfo2.Span;
							if (listFindItemCacheKey2.Overlaps(ref A_2))
							{
								lastColumn = j;
								break;
							}
						}
					}
				}
			}
			var j2 = 0;
			while (j2 < num7)
			{
				flag3 = !flag3;
				if (customSelectRowEvent)
				{
					rowDataIndex = array2[j2];
				}
				else
				{
					rowDataIndex = checked(firstRow + j2);
				}
				if (customMeasureItem)
				{
					num10 = this.GetRowHeight(rowDataIndex);
					// Stacked rows are the row height times the band count; for example height 18
					// with 3 bands gives 54.
					bounds.Height = checked(num10 * num);
				}
				else if (oneRow)
				{
					bounds.Height = checked(num10 * num);
				}
				if (intersectionTest && !A_2.IntersectsWith(bounds))
				{
					// Rows run top to bottom, so once a row starts at or below the clip bottom no
					// later row can be visible; the rented arrays are returned before leaving
					// early.
					if (bounds.Y >= A_2.Bottom)
					{
						ArgumentGuard.ReturnArray(array);
						ArgumentGuard.ReturnArray(array2);
						return;
					}
					// Rows outside the clip still advance Y so later rows keep their positions.
					bounds.Y = checked(bounds.Y + bounds.Height);
				}
				else
				{
					var num13 = ((IOffsetProvider)this.displayOrder).GetOffset(rowDataIndex);
					switch (this.selectionMode)
					{
					case System.Windows.Forms.SelectionMode.One:
						selectThisRow = rowDataIndex == num9;
						break;
					case System.Windows.Forms.SelectionMode.None:
						break;
					default:
						// In multi-select modes a row is selected if it is the marked row or its
						// offset bit is set in Selection.
						selectThisRow = rowDataIndex == num9 || this.Selection.IsSet(num13);
						break;
					}
					int j = num12;
					while (j <= lastColumn)
					{
						displayInfo2 = array[checked(j - num2)];
						if (displayInfo2 != null)
						{
							listRowBounds = displayInfo2.Span.ToRectangle(bounds.Y);
							if (!displayInfo2.IsOwnRow())
							{
								// A slot that borrows another row's span is moved down by its band
								// offset, one row height per band.
								listRowBounds.Y = checked(listRowBounds.Y + num10 * this.RowOffsets[j]);
							}
							if (!oneRow)
							{
								listRowBounds.Height = num10;
							}
							else
							{
								listRowBounds.Height = checked(num10 * this.RowSpans[j]);
							}
							if (!intersectionTest || A_2.IntersectsWith(listRowBounds))
							{
								var levelIndex = displayInfo2.IndentLevel;
								// An indented cell in the last visible row that reaches the item
								// bottom is drawn with no indent; group columns keep theirs.
								if (levelIndex > 0 && rowDataIndex == lastRow && !displayInfo2.IsGroupColumn() && listRowBounds.Bottom >= num11)
								{
									levelIndex = 0;
								}
								this.LayoutItem((ThemeManager)A_0, listRowBounds, ref displayInfo2.ItemLayout, displayInfo2.LayoutProvider, j, rowDataIndex, levelIndex, displayInfo2.SubItemIndex, displayInfo2.ShowsFocus() && rowDataIndex == focusableStyle, displayInfo2.HasCheckBox());
								this.HitTest.GetElementStates(ListRegion.ListRows, A_0.elementStateValue == ElementState.Disabled, j, rowDataIndex, this.CurrentHitTest, ref elementState, ref elementState2, ref elementState3, ref elementState4);
								var logicalDrawInfo = new ThemedTextStyle(A_0, displayInfo2.BaseTextStyle, displayInfo2.TextFormat);
								bool flag4;
								if (elementState3 == ElementState.Disabled)
								{
									logicalDrawInfo.TextColor = SystemColors.GrayText;
									flag4 = false;
								}
								else
								{
									flag4 = true;
								}
								// Styles are layered in order: base, column, alternate, selected,
								// row hot or pressed, then cell hot or pressed; later ones
								// override earlier, so reordering changes the look.
								logicalDrawInfo.ApplyDisplayStyle(a2, flag4);
								logicalDrawInfo.ApplyDisplayStyle(displayInfo2.ItemStyle, flag4);
								if (flag3)
								{
									logicalDrawInfo.ApplyDisplayStyle(altA, flag4);
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.AlternateStyle, flag4);
								}
								if (selectThisRow)
								{
									logicalDrawInfo.ApplyDisplayStyle(this.SelectedRowStyle, flag4);
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.SelectedStyle, flag4);
								}
								// The row hot and pressed styles are read on first use and reused
								// for the other cells.
								if (elementState2 == ElementState.Hot)
								{
									if (altA2 == null)
									{
										altA2 = this.Style;
									}
									logicalDrawInfo.ApplyDisplayStyle(altA2, flag4);
								}
								else if (elementState2 == ElementState.Pressed)
								{
									if (pressedStyle == null)
									{
										pressedStyle = this.BaseStyle;
									}
									logicalDrawInfo.ApplyDisplayStyle(pressedStyle, flag4);
								}
								if (elementState3 == ElementState.Hot)
								{
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.HotStyle, flag4);
								}
								else if (elementState3 == ElementState.Pressed)
								{
									logicalDrawInfo.ApplyDisplayStyle(displayInfo2.PressedStyle, flag4);
								}
								try
								{
									CheckState defaultCheckState;
									if (displayInfo2.HasCheckBox())
									{
										defaultCheckState = this.checkStates.GetState(num13);
									}
									else
									{
										defaultCheckState = CheckState.Indeterminate;
									}
									var matchOffset = -1;
									string value = null;
									var autoFindIndicator = AutoFindIndicator.None;
									// Only the cell at the auto-find column and row gets match
									// text; matchOffset is the matched length minus one.
									if (flag && j == num5 && rowDataIndex == num6 && displayInfo2.GetValueSource() != null)
									{
										value = displayInfo2.GetValueSource().GetText(num13);
										if (value != null)
										{
											var num14 = 0;
											if (this.MatchPrefix(value, ref num14))
											{
												autoFindIndicator = this.AutoFindIndicator;
												matchOffset = checked(num14 - 1);
											}
										}
									}
									var paintItem = new DrawListItemEventArgs(A_0, A_1, logicalDrawInfo, displayInfo2, elementState3, elementState, elementState2, this.HitTest.Element, elementState4, flag3, selectThisRow, defaultCheckState, autoFindIndicator, matchOffset, value);
									// When auto-find already fetched text the value is left as is;
									// otherwise the content type picks whether check state, image
									// or text is loaded.
									if (value == null && displayInfo2.GetValueSource() != null)
									{
										switch (displayInfo2.ContentType)
										{
										case ContentType.CheckBox:
											paintItem.CheckState = displayInfo2.GetValueSource().GetCheckState(num13);
											break;
										case ContentType.Image:
										case ContentType.ImageTranslationList:
											paintItem.ItemImage = displayInfo2.GetValueSource().GetImage(num13);
											break;
										default:
											paintItem.ItemText = displayInfo2.GetValueSource().GetText(num13);
											break;
										}
									}
									// The column's paint provider runs first, then the control's
									// draw event; either can set Handled to skip default drawing.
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
									// The value source is released in finally so it happens even
									// if a handler throws.
									if (displayInfo2.GetValueSource() != null)
									{
										displayInfo2.GetValueSource().Release();
									}
								}
							}
						}
						checked { ++j; }
					}
					var drawFocusRect = rowDataIndex == focusableStyle && this.ShowsFocusRectangle;
					if (drawFocusRect && this.ShowKeyboardCues)
					{
						// The row focus rectangle is drawn after all cells so it stays on top.
						A_0.DispatchDrawFocusRectangle(new DrawRectangleArgs(A_0, A_1, bounds), false);
					}
					if (rowPaintComplete)
					{
						int previousIcon;
						// Neighbour indexes are -1 at the visible ends; with skipped rows they
						// come from array2 so they name the real adjacent painted rows.
						if (rowDataIndex == firstRow)
						{
							previousIcon = -1;
						}
						else if (array2 == null)
						{
							previousIcon = checked(rowDataIndex - 1);
						}
						else
						{
							previousIcon = array2[checked(j2 - 1)];
						}
						int nextIcon;
						if (rowDataIndex == lastRow)
						{
							nextIcon = -1;
						}
						else if (array2 == null)
						{
							nextIcon = checked(rowDataIndex + 1);
						}
						else
						{
							nextIcon = array2[checked(j2 + 1)];
						}
						var rowPaintComplete2 = new ListRowPaintCompleteEventArgs(A_0, A_1, bounds, rowDataIndex, previousIcon, nextIcon, flag3, drawFocusRect, selectThisRow, elementState2);
						if (listRowPaintCompleteEventHandler == null)
						{
							listControl.OnRowPaintComplete(rowPaintComplete2);
						}
						else
						{
							listRowPaintCompleteEventHandler(listControl, rowPaintComplete2);
						}
					}
					bounds.Y = checked(bounds.Y + bounds.Height);
				}
				checked { ++j2; }
			}
			ArgumentGuard.ReturnArray(array);
			ArgumentGuard.ReturnArray(array2);
		}

		private void OnFilterButtonClick(FilterButtonClickEventArgs A_0)
		{
			// The selected text is escaped and anchored so the filter matches the whole value
			// exactly, not as a pattern or substring; an empty cell has no text and filters by
			// empty text.
			this.ApplyColumnFilter(A_0.ColumnIndex, "^" + Regex.Escape(A_0.SelectedText ?? string.Empty) + "$", ListUserAction.FilterBySelectionButton, '\0', Keys.None);
		}

		/// <summary>
		/// Invoked when the user clicks on a menu item in the filter menu that represents a unique row value.
		/// </summary>
		private void OnUniqueFilterMenuItemClick(object A_0, EventArgs A_1)
		{
			// Handlers may cancel the filter; the menu's parent is disposed either way.
			var rlist = A_0 as IndexedMenuItem;
			var menuItemClickEventArgs = new MenuItemClickEventArgs(rlist.itemId, rlist.Text);
			this.owner.OnUniqueFilterMenuItemClick(menuItemClickEventArgs);
			if (!menuItemClickEventArgs.Cancel)
			{
				this.ApplyColumnFilter(rlist.ResourceId, "^" + Regex.Escape(rlist.Text) + "$", ListUserAction.UniqueFilterMenuItem, '\0', Keys.None);
			}
			rlist.Parent.Dispose();
		}
		#endregion


		#region Paint

		/// <summary>
		/// Draws the border first, then caption, or group area, headers and rows, then the two
		/// scroll areas and the corner between them. A_3 is reused as a scratch rectangle.
		/// </summary>
		private void PaintArea(Graphics A_0, PaintManager A_1, ref Rectangle A_2, ref Rectangle A_3)
		{
			var listBorderStyle = this.GetBorderStyle();
			if (listBorderStyle != System.Windows.Forms.BorderStyle.None)
			{
				A_1.DispatchDrawBorder(new DrawBorderArgs(A_1, A_0, A_3, listBorderStyle), false);
			}
			if (!this.ClientArea.IntersectsWith(A_2))
			{
				return;
			}
			var flag = this.owner.IsDesignMode();
			Region region = null;
			// With no active row only the caption is drawn.
			if (this.ContentWidth == -1)
			{
				this.PaintCaption(A_1, A_0, A_2, flag);
			}
			else
			{
				if (this.GroupHeaderBounds.Width > 0)
				{
					this.PaintGroupArea(A_1, A_0, A_2);
				}
				if (this.ColumnHeaderBounds.Width > 0)
				{
					this.PaintHeaderArea(A_1, A_0, A_2);
				}
				if (flag)
				{
					this.PaintCaption(A_1, A_0, A_2, true);
				}
				else if (this.firstVisibleRow != -1 && this.ItemBounds.Height > 0)
				{
					A_3 = this.ItemBounds;
					if (A_3.IntersectsWith(A_2))
					{
						// The clip is narrowed to the item area while painting rows and restored
						// afterwards, or reset if there was none.
						region = A_0.Clip;
						A_0.SetClip(A_3, System.Drawing.Drawing2D.CombineMode.Replace);
						try
						{
							this.PaintRows(A_1, A_0, A_2);
						}
						finally
						{
							if (region == null)
							{
								A_0.ResetClip();
							}
							else
							{
								A_0.SetClip(region, System.Drawing.Drawing2D.CombineMode.Replace);
							}
							region = null;
						}
					}
				}
			}
			A_3 = this.VerticalScrollBounds;
			if (A_3.Width > 0)
			{
				this.PaintFilterRow(A_1, A_0, A_2);
			}
			if (this.HorizontalScrollBounds.Width > 0)
			{
				this.PaintFooter(A_1, A_0, A_2);
			}
			if (A_3.Width > 0 && this.HorizontalScrollBounds.Height > 0)
			{
				// Fills the corner from the bottom of the auto-scroll area down to the bottom
				// area's bottom.
				A_3 = Rectangle.FromLTRB(A_3.X, A_3.Bottom, A_3.Right, this.HorizontalScrollBounds.Bottom);
				if (A_3.IntersectsWith(A_2))
				{
					A_0.FillRectangle(SystemBrushes.Control, A_3);
				}
			}
		}
		private void PaintCaption(PaintManager A_0, Graphics A_1, Rectangle A_2, bool A_3)
		{
			var headerTwoBounds = this.GetButtonBounds();
			if (!headerTwoBounds.IntersectsWith(A_2))
			{
				return;
			}
			if (A_3)
			{
				var comboLayout = this as ComboLayoutHelper;
				if (comboLayout != null && (int)comboLayout.DropDownStyle == 0)
				{
					return;
				}
				// Insets by 4 only if the box is larger than 4 on both sides; text is drawn only
				// if at least 2 by 2 remains.
				if (headerTwoBounds.Width > 4 && headerTwoBounds.Height > 4)
				{
					headerTwoBounds.Inflate(-4, -4);
				}
				if (headerTwoBounds.Width > 1 && headerTwoBounds.Height > 1)
				{
					A_0.RenderText(A_1, ref headerTwoBounds, new TextStyle(A_0.Font, A_0.foreColorValue, TextFormatSpec.WordBreakTextFormat, TextRenderMethod.Default), this.owner.Name);
				}
			}
		}
		private void PaintFooter(PaintManager A_0, Graphics A_1, Rectangle A_2)
		{
			var vExtButtonRectangle = this.HorizontalScrollBounds;
			if (!vExtButtonRectangle.IntersectsWith(A_2))
			{
				return;
			}
			// Each area clips to its overlap with the invalid rectangle and restores the prior
			// clip in finally.
			vExtButtonRectangle.Intersect(A_2);
			var clip = A_1.Clip;
			A_1.SetClip(vExtButtonRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				A_0.DispatchDrawScrollBar(this.HorizontalScrollBar.CreateDrawArgs(A_0, A_1, ref vExtButtonRectangle, ref this.HitTest, ref this.CurrentHitTest));
			}
			finally
			{
				if (clip == null)
				{
					A_1.ResetClip();
				}
				else
				{
					A_1.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintFilterRow(PaintManager A_0, Graphics A_1, Rectangle A_2)
		{
			var hExtButtonRectangle = this.VerticalScrollBounds;
			if (!hExtButtonRectangle.IntersectsWith(A_2))
			{
				return;
			}
			hExtButtonRectangle.Intersect(A_2);
			var clip = A_1.Clip;
			A_1.SetClip(hExtButtonRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				A_0.DispatchDrawScrollBar(this.VerticalScrollBar.CreateDrawArgs(A_0, A_1, ref hExtButtonRectangle, ref this.HitTest, ref this.CurrentHitTest));
			}
			finally
			{
				if (clip == null)
				{
					A_1.ResetClip();
				}
				else
				{
					A_1.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintGroupArea(PaintManager A_0, Graphics A_1, Rectangle A_2)
		{
			var allHVExtRectangle = this.GroupHeaderBounds;
			if (!allHVExtRectangle.IntersectsWith(A_2))
			{
				return;
			}
			allHVExtRectangle.Intersect(A_2);
			var clip = A_1.Clip;
			A_1.SetClip(allHVExtRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				this.PaintGroups(A_0, A_1, allHVExtRectangle);
			}
			finally
			{
				if (clip == null)
				{
					A_1.ResetClip();
				}
				else
				{
					A_1.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintGroups(PaintManager A_0, Graphics A_1, Rectangle A_2)
		{
			var num = 0;
			// Draws one group header per run of equal group indexes among slots with a column
			// index; the final run, or group 0 when none are set, is drawn after the loop.
			if (this.GroupColumnIndexes != null)
			{
				num = this.GroupColumnIndexes[this.StartRow];
				for (var i = this.StartRow; i <= this.LastGroupIndex; i++)
				{
					if (this.GroupColumnIndexes[i] != num && this.ColumnWidths[i] != -1)
					{
						this.PaintGroupHeader(A_0, A_1, A_2, num);
						num = this.GroupColumnIndexes[i];
					}
				}
			}
			this.PaintGroupHeader(A_0, A_1, A_2, num);
		}
		private void PaintGroupHeader(PaintManager A_0, Graphics A_1, Rectangle A_2, int A_3)
		{
			ListGroupHeaderLayout rectanglesObjects = null;
			this.LayoutGroupHeader((ThemeManager)A_0, ref rectanglesObjects, A_3);
			if (!A_2.IntersectsWith(rectanglesObjects.bounds))
			{
				return;
			}
			var listColumn = this.columnCollection.ItemArray[A_3];
			var normal = ElementState.Normal;
			var normal2 = ElementState.Normal;
			var normal3 = ElementState.Normal;
			var normal4 = ElementState.Normal;
			this.HitTest.GetElementStates(ListRegion.GroupHeaderRow, A_0.elementStateValue == ElementState.Disabled, A_3, -1, this.CurrentHitTest, ref normal, ref normal2, ref normal3, ref normal4);
			var listGroupHeaderSettings = listColumn.GroupHeaderSettings;
			if (listGroupHeaderSettings == null)
			{
				listGroupHeaderSettings = new ListGroupHeaderSettings();
			}
			// Hot or pressed on the content or no element falls back to normal when the behaviour
			// value is 0.
			if (normal3 == ElementState.Hot || normal3 == ElementState.Pressed)
			{
				if (this.HitTest.Element == ListElement.Content || (int)this.HitTest.Element == 0)
				{
					if ((int)listGroupHeaderSettings.Behavior == 0)
					{
						normal3 = ElementState.Normal;
					}
				}
			}
			var color = A_0.GetThemeColor(ThemeColor.GroupHeaderText, normal3);
			var headerCardRectangle = listGroupHeaderSettings.GetFormat();
			var textStyle = new TextStyle(A_0.GroupHeaderFont, color, headerCardRectangle, listGroupHeaderSettings.TextRenderMethod);
			var paintItem = new DrawListGroupHeaderEventArgs(A_0, A_1, textStyle, listGroupHeaderSettings, rectanglesObjects, normal3, normal, normal2, this.HitTest.Element, normal4);
			var customPaintProvider = listColumn.CustomPaintProvider;
			if (customPaintProvider != null)
			{
				customPaintProvider.DrawGroupHeader(paintItem);
			}
			if (this.OwnerDraw)
			{
				this.owner.OnDrawGroupHeader(paintItem);
			}
			if (!paintItem.Handled)
			{
				paintItem.Draw();
			}
		}
		private void PaintHeaderArea(PaintManager A_0, Graphics A_1, Rectangle A_2)
		{
			var allHVExtRectangle = this.ColumnHeaderBounds;
			if (!allHVExtRectangle.IntersectsWith(A_2))
			{
				return;
			}
			allHVExtRectangle.Intersect(A_2);
			var clip = A_1.Clip;
			A_1.SetClip(allHVExtRectangle, System.Drawing.Drawing2D.CombineMode.Replace);
			try
			{
				this.PaintHeaders(A_0, A_1, allHVExtRectangle);
			}
			finally
			{
				if (clip == null)
				{
					A_1.ResetClip();
				}
				else
				{
					A_1.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Replace);
				}
			}
		}
		private void PaintHeaders(PaintManager A_0, Graphics A_1, Rectangle A_2)
		{
			var listColumnCollection = this.columnCollection;
			var rowPaintSettings = ElementState.Normal;
			var elementState = ElementState.Normal;
			var normal = ElementState.Normal;
			var normal2 = ElementState.Normal;
			ListHeaderLayout listHeaderLayout = null;
			var checkState = CheckState.Indeterminate;
			Image image = null;
			string value = null;
			for (var i = this.StartRow; i < listColumnCollection.ItemCount; i = checked(i + 1))
			{
				if (this.ColumnWidths[i] == -1)
				{
					// Slots with no column index are skipped in single-band mode or when they span
					// no bands; a slot with an index past LastGroupIndex ends the loop.
					if (this.ColumnSetRows == 1 || this.RowSpans[i] == 0)
					{
						continue;
					}
				}
				else if (i > this.LastGroupIndex)
				{
					break;
				}
				var listColumn = listColumnCollection.ItemArray[i];
				this.LayoutHeader((ThemeManager)A_0, ref listHeaderLayout, i, listColumn);
				if (A_2.IntersectsWith(listHeaderLayout.bounds))
				{
					this.HitTest.GetElementStates(ListRegion.HeaderRow, A_0.elementStateValue == ElementState.Disabled, i, -1, this.CurrentHitTest, ref rowPaintSettings, ref elementState, ref normal, ref normal2);
					if (normal == ElementState.Hot || normal == ElementState.Pressed)
					{
						if (this.HitTest.Element == ListElement.Content || (int)this.HitTest.Element == 0)
						{
							if ((int)listColumn.HeaderBehavior == 0)
							{
								normal = ElementState.Normal;
							}
						}
					}
					var associatedHeaderButtonVisible = false;
					var isAssociatedHeaderButtonLast = false;
					var associatedHeaderButtonShown = false;
					var associatedFilterIconShown = false;
					// Filter buttons show only when there are rows; the selection filter icon also
					// needs a selected row.
					if (this.rowCount > 0)
					{
						if (listColumn.HeaderFilterButton != null)
						{
							SortState filterState = this.GetColumnFilterState(listColumn);
							associatedHeaderButtonShown = true;
							associatedHeaderButtonVisible = !(filterState == SortState.Unsorted);
							isAssociatedHeaderButtonLast = filterState == SortState.Descending;
						}
						associatedFilterIconShown = this.selectedIndex != -1 && listColumn.HeaderFilterBySelectionButton != null;
					}
					var color = A_0.GetThemeColor(ThemeColor.HeaderText, normal);
					var textStyle = new TextStyle(A_0.HeaderFont, color, listColumn.GetHeaderFormat(), listColumn.HeaderTextRenderMethod);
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
					if (this.VerticalColumns == null || !this.VerticalColumns[i])
					{
						headerOrientation = System.Windows.Forms.Orientation.Horizontal;
					}
					else
					{
						headerOrientation = System.Windows.Forms.Orientation.Vertical;
					}
					var paintItem = new DrawListHeaderEventArgs(A_0, A_1, textStyle, listColumn, listHeaderLayout, normal, rowPaintSettings, elementState, checkState, image, value, this.HitTest.Element, normal2, associatedHeaderButtonVisible, isAssociatedHeaderButtonLast, associatedHeaderButtonShown, associatedFilterIconShown, headerOrientation);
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
					// Header content is reset so the next column does not reuse this column's
					// check state, image or text.
					checkState = CheckState.Indeterminate;
					image = null;
					value = null;
				}
			}
		}

		/// <summary>
		/// Moves the column resize marker: A_1 is the previous marker position; the old marker is
		/// erased and the new one drawn where they fall inside the area.
		/// </summary>
		private void PaintColumnMarker(Graphics A_0, int A_1)
		{
			var origin = this.Properties.GetInt(ComponentKey.ColumnResizeOrigin, -1);
			if (origin == -1)
			{
				return;
			}
			var area = this.ColumnHeaderBounds;
			area.Y = this.ClientArea.Y;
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
				// The new edge is the column's far edge plus cursor travel, moved 3 pixels inward
				// and clamped to the column; for example left 100, width 80, drag +10 gives 187.
				position = checked(right - columnWidth + (position - origin) + 3);
				position = Math.Min(position, right);
			}
			else
			{
				position = checked(left + columnWidth + (position - origin) - 3);
				position = Math.Max(position, left);
			}
			if (position != A_1)
			{
				eraseOld = A_1 >= area.X && A_1 < area.Right;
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
					// The marker is at most 3 pixels wide and trimmed at the area edge; in
					// right-to-left it extends leftward from the position.
					width = Math.Min(checked(A_1 - area.X + 1), 3);
					oldMarker = new Rectangle(checked(A_1 - width + 1), area.Y, width, area.Height);
				}
				else
				{
					width = Math.Min(3, checked(area.Right - A_1));
					oldMarker = new Rectangle(A_1, area.Y, width, area.Height);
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
			// Without a Graphics the host control's window handle is used for drawing.
			if (A_0 == null)
			{
				handle = this.GetHostControl().Handle;
			}
			PaintHelpers.DrawDitheredRegions(A_0, handle, eraseOld, drawNew, ref oldMarker, ref newMarker);
			// The drawn position is stored so the next call can erase it; it is removed when
			// nothing new was drawn.
			if (drawNew)
			{
				this.Properties.SetInt(ComponentKey.ColumnResizeMarker, position, -1);
				return;
			}
			this.Properties.Remove(ComponentKey.ColumnResizeMarker);
		}

		private void PaintRowMarker(Graphics A_0, int A_1)
		{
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
			// In stacked mode the marker uses the hit column's band count; for example height 20,
			// span 2, top 40, no drag gives 77.
			if (span > 1)
			{
				span = this.RowSpans[this.CurrentHitTest.ColumnIndex];
			}
			position = checked(top + rowHeight * span + (position - origin) - 3);
			position = Math.Max(position, top);
			if (position != A_1)
			{
				eraseOld = A_1 >= area.Y && A_1 < area.Bottom;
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
				height = Math.Min(3, checked(area.Bottom - A_1));
				oldMarker = new Rectangle(area.X, A_1, area.Width, height);
			}
			if (drawNew)
			{
				height = Math.Min(3, checked(area.Bottom - position));
				newMarker = new Rectangle(area.X, position, area.Width, height);
			}
			if (A_0 == null)
			{
				handle = this.GetHostControl().Handle;
			}
			PaintHelpers.DrawDitheredRegions(A_0, handle, eraseOld, drawNew, ref oldMarker, ref newMarker);
			if (drawNew)
			{
				this.Properties.SetInt(ComponentKey.RowResizeMarker, position, -1);
				return;
			}
			this.Properties.Remove(ComponentKey.RowResizeMarker);
		}

		#endregion
	}
}
