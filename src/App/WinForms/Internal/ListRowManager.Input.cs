using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;
using Common = Almelix.WinForms.Common;

namespace App.WinForms.Internal
{
	internal partial class ListRowManager
	{
		#region Events

		/// <summary>
		/// Raised when a KeyPress event in the control.
		/// </summary>
		/// <param name="e">The event data.</param>
		internal virtual void HandleKeyPress(KeyPressEventArgs e)
		{
			// The key is always marked as handled, even when a Control or Alt combination skips
			// the search.
			e.Handled = true;

			Keys modifiers = System.Windows.Forms.Control.ModifierKeys;
			if ((modifiers & (Keys.Control | Keys.Alt)) == 0)
				this.SearchByKey(e.KeyChar, modifiers);
		}

		/// <summary>
		///		Processes auto find.
		/// </summary>
		/// <param name="keyChar">The character.</param>
		/// <param name="modifiers">Modifier keys.</param>
		internal void SearchByKey(char keyChar, Keys modifiers)
		{
			if (this.rowCount == 0)
				return;

			if (this.columnCollection.ItemCount == 0)
				return;

			if (CurrentHitTest.Region != 0)
				return;

			Keys keyIn = (Keys)keyChar;
			if (keyIn == Keys.Return || keyIn == Keys.Escape)
				return;

			if (keyIn == Keys.Back)
			{
				// Backspace only trims the type-ahead text. It does nothing when type-ahead is not
				// the find method.
				if (this.AutoFindMethod != ListAutoFindMethod.TypeAhead)
					return;

				int rowTag = this.Properties.GetInt(ComponentKey.TypeAheadRow, -1);
				int num = this.GetFocusedRow();

				// We only want to continue if the current row is the same that the search text was found in,  
				// and that the existing search text is still in the right place in the current row.
				if (rowTag != num || rowTag < this.firstVisibleRow || rowTag > this.lastVisibleRow || this.IsRowHidden(rowTag))
					return;

				string findText = this.Properties.GetString(ComponentKey.TypeAheadText);
				int findLen = findText.Length;

				// Removing the last character clears the stored row and text instead of storing an
				// empty string.
				if (findLen == 1)
					this.ClearTypeAhead();
				else
				{
					findText = findText.Substring(0, findLen - 1);
					this.Properties.SetObject(ComponentKey.TypeAheadText, findText);
				}

				// Now go ahead and invalidate the row again.
				this.InvalidateItems();

				return;
			}

			int actionRow = this.GetFocusedRow();
			int iRowNewCur = actionRow;	// New row to go to 
			int firstRowToProc = firstVisibleRow;
			bool bNormalAutoFind = true;
			bool bIsTypeAheadFind = false;
			bool bMultiMode = selectionMode == System.Windows.Forms.SelectionMode.MultiSimple;
			bool bSpaceInMultiExtended = false;
			ListUserAction userAction = ListUserAction.AutoFindKeyPress;

			// Special handling for space key.
			if (keyIn == Keys.Space)
			{
				// Space toggles selection only in MultiSimple mode, or when the checked list is on
				// and its column falls within Columns.Count. In every other case it goes through
				// to the normal find as a character.
				bSpaceInMultiExtended = this.CheckedList && this.CheckedListCol >= 0 && this.CheckedListCol < this.columnCollection.Count;
				if (bMultiMode || bSpaceInMultiExtended)
				{
					// With no first shown row, the user may be inside a disabled header group.
					if (firstShownRow == -1)
						return;

					// If space key does not have a preceding row selected, the row that had focus before control got 
					// focus then do not toggle the row with the anchor in it, but always toggle the row with current.
					// MultiSimple mode handles always starting at current row.
					if (actionRow < firstShownRow)
					{
						iRowNewCur = firstShownRow;
						firstRowToProc = iRowNewCur;
					}

					bNormalAutoFind = false;
					userAction = ListUserAction.SpaceKeyPress;
				}
			}

			if (bNormalAutoFind)
			{
				string previousFindText = null;

				bIsTypeAheadFind = this.AutoFindMethod == ListAutoFindMethod.TypeAhead;

				int rowTag = -1;
				if (bIsTypeAheadFind)
				{
					rowTag = this.Properties.GetInt(ComponentKey.TypeAheadRow, -1);
					// We only want to continue if the current row is the same that the search text was found in.
					if (rowTag != -1 && rowTag == actionRow)
						previousFindText = this.Properties.GetString(ComponentKey.TypeAheadText);
				}

				iRowNewCur = owner.AutoFindRow(ref previousFindText, keyChar, AutoFindRowOptions.Default);

				// No match: any stored type-ahead state is reset and the current row stays as it
				// is.
				if (iRowNewCur < 0 || iRowNewCur >= this.rowCount)
				{
					if (rowTag != -1)
						this.ResetIfPending();

					return;
				}

				if (bIsTypeAheadFind)
				{
					// The found row and the extended text are stored so that the next key press
					// can continue the same prefix.
					this.Properties.SetInt(ComponentKey.TypeAheadRow, iRowNewCur, -1);
					this.Properties.SetObject(ComponentKey.TypeAheadText, previousFindText);
				}

				// First attempt to get the the first group of the row that was found.
				if (!this.IsRowHidden(iRowNewCur))
					firstRowToProc = this.GetScrollTargetRow(iRowNewCur);
			}

			bool bRowChanged = this.SetCurrentRowCore(iRowNewCur);

			// If using .NET Control.SelectedIndex then select this new current row 
			// and cancel selected rows (still current - will remain active).
			this.ApplyTopRow(firstRowToProc);

			if (!this.ReadOnly)
				this.ChangeRowSelection(iRowNewCur, bMultiMode, !bMultiMode, userAction, keyChar, modifiers, bSpaceInMultiExtended, bRowChanged);
			else
			{
				// Just reposition the current row marker to the updated cell.
				if (bRowChanged)
				{
					this.FocusRectVisible();
					this.owner.ReportChange(null, ListRowStateChangedFlags.CurrentRow, false, false);
				}
			}

			if (bNormalAutoFind)
			{
				// Since we got a find on this row, update the 'current' cell that is the basis for future find events.
				if (bIsTypeAheadFind)
					this.InvalidateItems();
			}
		}

		/// <summary>
		/// Processes a command key.
		/// </summary>
		/// <param name="keyData">The key's value.</param>
		/// <returns>true if the character was processed.</returns>
		internal virtual bool ProcessShortcutKey(Keys keyData)
		{
			if (!this.IsLaidOut())
				return false;

			Shortcut shortcut = (Shortcut)keyData;
			// Only key combinations that map to a defined Shortcut value are processed. Every
			// other key returns false so that normal key handling goes on.
			if (!System.Enum.IsDefined(typeof(Shortcut), (int)shortcut))
				return false;

			// When layout is not deferred, only a registered handler is invoked. Otherwise the
			// owner's OnProcessShortcut raises the event.
			if (!this.owner.IsLayoutDeferred())
			{
				ProcessShortcutEventHandler handler = this.owner.GetHandler(HandlerKey.ProcessShortcut) as ProcessShortcutEventHandler;
				if (handler != null)
				{
					ProcessShortcutEventArgs args = new ProcessShortcutEventArgs(shortcut);
					handler(this.owner, args);
					if (args.handled)
						return true;
				}
			}
			else
			{
				ProcessShortcutEventArgs args = new ProcessShortcutEventArgs(shortcut);
				this.owner.OnProcessShortcut(args);
				if (args.handled)
					return true;
			}

			// Handle all common group header and list column header buttons.
			ListGroupHeaderSettings lastSettings = null;
			int i = 0;
			while (i < this.columnCollection.ItemCount)
			{
				ListColumn column = this.columnCollection.Items[i];

				ListGroupHeaderSettings settings = column.GroupHeaderSettings;
				if (settings != null)
				{
					if (settings != lastSettings)
					{
						if (settings.IsDirty())
						{
							if (this.GetColumnVisibility(i) == Common.Visibility.Visible)
							{
								if (this.TryProcessGroupHeaderShortcut(shortcut, i, settings))
									return true;
							}
						}

						lastSettings = settings;
					}
				}

				if (column.InternalHasButtons)
				{
					if (this.GetCellVisibility(i) == Common.Visibility.Visible)
					{
						if (this.TryProcessColumnShortcut(shortcut, i, column))
							return true;
					}
				}

				i++;
			}

			return false;
		}

		#endregion

		#region Private AutoComplete Methods


		/// <summary>
		/// Clears the previous find text (if any).
		/// </summary>
		internal void ClearTypeAhead()
		{
			// We will only have one find text per row, no matter how many columns, so any
			// column with a valid find text will do in this case.
			if (this.Properties.Count > 0 && this.Properties.TryRemove(ComponentKey.TypeAheadRow))
				this.Properties.Remove(ComponentKey.TypeAheadText);
		}

		/// <summary>
		/// Releases drag related info stored in the collection.
		/// </summary>
		internal void ClearResizeState()
		{
			if (this.Properties.Count > 0)
			{
				this.Properties.Remove(ComponentKey.ColumnResizeMarker);

				this.Properties.Remove(ComponentKey.RowResizeMarker);

				this.Properties.Remove(ComponentKey.ColumnResizeOrigin);

				this.Properties.Remove(ComponentKey.RowResizeOrigin);
			}
		}

		internal void ResetPendingState()
		{
			if (this.Properties.Count > 0)
			{
				if (this.Properties.TryRemove(ComponentKey.PendingFlag))
					this.Properties.Remove(ComponentKey.PendingValue);
			}
		}

		#endregion

		#region AutoFindRow

		/// <summary>
		/// Given the selected string and key, return the row index.
		/// </summary>
		/// <param name="previousText">Old key string pressed.</param>
		/// <param name="newChar">New key to append to find string.</param>
		/// <param name="options">Find options.</param>
		/// <returns>Index of row matching key entered.</returns>
		internal int FindRowByText(ref string previousText, char newChar, AutoFindRowOptions options)
		{
			bool bUIText = ((options & AutoFindRowOptions.UIText) != 0);
			IDumpWriter sColumn = this.GetItemEditor(bUIText);
			if (sColumn == null)
				return -1;

			bool bIgnoreFilteredRows = false;
			if ((options & AutoFindRowOptions.IgnoreFilteredRows) != 0)
			{
				// If none are visible, just return.
				if (this.ActiveFilters.Count() == this.rowCount)
					return -1;

				// If some (and not all) are visible (which is the situation), then ignore invisible rows.
				if (this.ActiveFilters.Count() > 0)
					bIgnoreFilteredRows = true;
			}

			// On lists over 10000 rows, the elapsed time is checked every 10000 compared rows. If
			// more than 250 ms have passed, a wait cursor is shown once, and the finally block
			// restores the old cursor.
			bool bDoCursor = this.rowCount > 10000;
			int iStartTime = 0;
			Cursor cursorOld = null;

			int rowsCompared = 0;

			if (bDoCursor)
				iStartTime = System.Environment.TickCount;

			// Used to uppercase strings using the current culture, 
			// and check whether they start with a prefix, etc.
			CompareInfo ciCompareInfo = InputLanguage.CurrentInputLanguage.Culture.CompareInfo;

			string findText = newChar.ToString();

			AutoFindOptions findDelimiters = AutoFindOptions.None;
			bool bTypeAhead = false;
			bool bTryDelimsOnParsedString = false;
			bool bTryToggleDelimsFirst = false;
			bool bAchievedWraparound = false;

			if (this.AutoFindMethod == ListAutoFindMethod.TypeAhead)
			{
				bTypeAhead = true;
				findDelimiters = this.AutoFindFlags;
				// A second pass that skips delimiters is made only when delimiters are set and the
				// typed key is not itself a delimiter.
				bTryDelimsOnParsedString = (findDelimiters != AutoFindOptions.None) 
					&& !ArgumentGuard.IsDelimiter((char)newChar, findDelimiters);
			}
			else
				previousText = null;

			int cRef = previousText == null ? 0 : previousText.Length;

			ISearchMatcher sRows = sColumn as ISearchMatcher;
			ISpanLayout rowOrder = this.displayOrder;

			try
			{
				// The outer loop runs up to three passes: with delimiters skipped off, with
				// delimiters skipped on, and then again with the previous text dropped so that the
				// key alone starts a new match.
				while (true)
				{
					// If this is type ahead, then start at the 
					// row the string was found in before-- in case the enumeration
					// is over one of several identically ( or similarly )valued rows.
					int first;
					// While the prefix is kept, the search starts on the current row so that the
					// same row can match again when the typed text grows. After wraparound, the
					// search starts on the next row so that another row is found.
					if (bTypeAhead && !bAchievedWraparound)
						first = this.GetFocusedRow();
					else
						first = this.GetFocusedRow() == rowCount - 1 ? 0 : this.GetFocusedRow() + 1; //Make sure to wrap around.

					int last = rowCount - 1;

					// The inner loop scans from first to the last row, then wraps once to scan
					// from row 0 to first - 1. For example, with 8 rows and first = 5, it checks
					// 5..7 and then 0..4.
					while (true)
					{
						for (int i = first; i <= last; ++i)
						{
							// If filtering has been enabled, and there is at least some filtering 
							// then make sure this row is visible ( if not don't process it ).
							if (bIgnoreFilteredRows)
							{
								i = ActiveFilters.FindNthClear(i, 1, rowOrder);
								if (i == -1)
									break;
							}

							int objIndex = ((IOffsetProvider)rowOrder).GetOffset(i);

							string ds;
							int comparisonLen;

							if (sRows == null)
							{
								ds = sColumn.GetText(objIndex);
								if (ds == null)
									continue;


								// Compare the first letters and make sure they match.
								// Cannot use String.Compare to match, must use CompareInfo to avoid problems with double s.
								comparisonLen = ds.Length;

								// A row is skipped when it is no longer than the kept prefix or
								// does not start with that prefix (ignoring case). Otherwise the
								// next character is read at index cRef.
								if (cRef >= comparisonLen || (cRef > 0 && ciCompareInfo.Compare(ds, 0, cRef, previousText,
									0, cRef, CompareOptions.IgnoreCase) != 0))
								{
									continue;
								}

								int matchPos;
								if (cRef == 0)
									matchPos = 0;
								else
									matchPos = cRef;

								if (bTryToggleDelimsFirst)
								{
									// Delimiter characters after the prefix are skipped so that
									// the typed key can match the word after them. A row made of
									// delimiters only up to its end cannot match.
									while (matchPos < comparisonLen && ArgumentGuard.IsDelimiter(ds[matchPos], findDelimiters))
										matchPos++;

									if (matchPos == comparisonLen)
										continue;
								}

								if (ciCompareInfo.Compare(ds, matchPos, 1, findText, 0, 1, CompareOptions.IgnoreCase) == 0)
								{
									// Now for the first time we actually have a match on the text
									previousText = ds.Substring(0, matchPos + 1);

									return i;
								}
							}
							else
							{
								if (sRows.MatchTextWithOptions(ref previousText, cRef, newChar, findText, objIndex,
									ciCompareInfo, bTryToggleDelimsFirst, findDelimiters))
								{
									return i;
								}
							}

							if (bDoCursor)
							{
								rowsCompared++;

								if ((rowsCompared % 10000) == 0)
								{
									int iThisTime = System.Environment.TickCount;

									// TickCount wraps around, but the subtraction still gives the
									// right elapsed time across the wrap.
									if (iThisTime - iStartTime > 250)
									{
										bDoCursor = false;
										cursorOld = System.Windows.Forms.Cursor.Current;
										System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
									}
								}
							}
						}

						// This should happen only upon first execution at most.
						if (first <= 0)
						{
							break;
						}

						last = first - 1;
						first = 0;

					}

					if (bTryDelimsOnParsedString)
					{
						bTryToggleDelimsFirst = !bTryToggleDelimsFirst;
						if (bTryToggleDelimsFirst)
							continue;
					}

					// With a prefix, the whole search is tried once more using only the new
					// character.
					if (cRef > 0)
					{
						previousText = null;
						cRef = 0;
						bAchievedWraparound = true;
						continue;
					}
					else
						break;

				} // While

			} // Try

			finally
			{
				if (cursorOld != null)
					System.Windows.Forms.Cursor.Current = cursorOld;
			}

			// No row matched in any pass, so the caller gets no find text back.
			previousText = null;
			return -1;
		}

		#endregion AutoFindRow

		#region Processing Shortcuts

		/// <summary>
		/// Service group header shortcuts (if appropriate).
		/// </summary>
		/// <param name="shortcut"></param>
		/// <param name="column"></param>
		/// <param name="settings"></param>
		/// <returns></returns>
		private bool TryProcessGroupHeaderShortcut(Shortcut shortcut, int column, ListGroupHeaderSettings settings)
		{
			Common.HeaderButton hb = settings.Button1;
			Rectangle r;

			// A button is triggered only when its shortcut matches, it is not disabled, and it has
			// laid-out bounds of nonzero width.
			if (hb != null && hb.shortcutValue == shortcut && hb.state != Common.HeaderButtonState.Disabled)
			{
				r = GetGroupHeaderLayout(column).Button1Bounds;
				if (r.Width > 0)
				{
					this.RaiseHeaderButtonClick(column, r, Common.HeaderButtonId.GroupHeader1);
					return true;
				}
			}

			hb = settings.Button2;
			if (hb != null && hb.shortcutValue == shortcut && hb.state != Common.HeaderButtonState.Disabled)
			{
				r = GetGroupHeaderLayout(column).Button2Bounds;
				if (r.Width > 0)
				{
					this.RaiseHeaderButtonClick(column, r, Common.HeaderButtonId.GroupHeader2);
					return true;
				}
			}

			hb = settings.Button3;
			if (hb != null && hb.shortcutValue == shortcut && hb.state != Common.HeaderButtonState.Disabled)
			{
				r = GetGroupHeaderLayout(column).Button3Bounds;
				if (r.Width > 0)
				{
					this.RaiseHeaderButtonClick(column, r, Common.HeaderButtonId.GroupHeader3);
					return true;
				}
			}

			hb = settings.Button4;
			if (hb != null && hb.shortcutValue == shortcut && hb.state != Common.HeaderButtonState.Disabled)
			{
				r = GetGroupHeaderLayout(column).Button4Bounds;
				if (r.Width > 0)
				{
					this.RaiseHeaderButtonClick(column, r, Common.HeaderButtonId.GroupHeader4);
					return true;
				}
			}

			Common.ShowHideButton hideButton = settings.ShowHideButton;

			if (hideButton != null && hideButton.shortcutValue == shortcut && !hideButton.settingsOnlyFlag)
			{
				r = this.GetGroupHeaderLayout(column).ShowHideBounds;
				if (r.Width > 0)
				{
					this.RaiseShowHideButtonClick(column, hideButton, Common.ShowHideButtonLocation.GroupHeader);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Service shortcuts (if appropriate).
		/// </summary>
		/// <param name="shortcut"></param>
		/// <param name="column"></param>
		/// <param name="listColumn"></param>
		/// <returns></returns>
		private bool TryProcessColumnShortcut(Shortcut shortcut, int column, ListColumn listColumn)
		{
			Common.HeaderButton hb = listColumn.HeaderButton1;
			Rectangle r;

			if (hb != null && hb.shortcutValue == shortcut && hb.state != Common.HeaderButtonState.Disabled)
			{
				r = GetHeaderLayout(column).Button1Bounds;
				if (r.Width > 0)
				{
					this.RaiseHeaderButtonClick(column, r, Common.HeaderButtonId.Header1);
					return true;
				}
			}

			hb = listColumn.HeaderButton2;
			if (hb != null && hb.shortcutValue == shortcut && hb.state != Common.HeaderButtonState.Disabled)
			{
				r = GetHeaderLayout(column).Button2Bounds;
				if (r.Width > 0)
				{
					this.RaiseHeaderButtonClick(column, r, Common.HeaderButtonId.Header2);
					return true;
				}
			}

			// The filter buttons respond only when there are rows. Filter-by-selection also needs
			// a selected index.
			if (this.rowCount > 0)
			{
				Common.HeaderFilterButton filterButton = listColumn.HeaderFilterButton;
				if (filterButton != null && filterButton.shortcutValue == shortcut)
				{
					r = this.GetHeaderLayout(column).FilterBounds;
					if (r.Width > 0)
					{
						this.ToggleColumnFilter(listColumn, r);
						return true;
					}
				}

				if (selectedIndex != -1)
				{
					Common.HeaderFilterBySelectionButton selectionButton = listColumn.HeaderFilterBySelectionButton;
					if (selectionButton != null && selectionButton.shortcutValue == shortcut)
					{
						r = GetHeaderLayout(column).FilterBySelectionBounds;
						if (r.Width > 0)
						{
							this.RaiseFilterBySelectionClick(listColumn, r);
							return true;
						}
					}
				}
			}

			Common.ShowHideButton hideButton = listColumn.ShowHideButton;
			if (hideButton != null && hideButton.shortcutValue == shortcut && !hideButton.settingsOnlyFlag)
			{
				r = this.GetHeaderLayout(column).ShowHideBounds;
				if (r.Width > 0)
				{
					this.RaiseShowHideButtonClick(column, hideButton, Common.ShowHideButtonLocation.Header);
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Timer routine that fires while the mouse button is down.
		/// </summary>
		protected virtual void OnScrollTimerTick(object sender, System.EventArgs e)
		{
			switch (CurrentHitTest.Region)
			{
				case ListRegion.HScroll:
					this.PerformScrollAction(HorizontalScrollBar);
					break;

				case ListRegion.ListRows:
					this.HandleDragAutoScroll();
					break;

				case ListRegion.VScroll:
					this.PerformScrollAction(VerticalScrollBar);
					break;
			}
		}


		#endregion EventHandlers

		#region Public Methods

		/// <summary>
		/// Scrolls over one page based on the specified relative scroll bar.
		/// </summary>
		/// <param name="scrollBar">Relative scroll bar.</param>
		private void PerformScrollAction(ListScrollBar scrollBar)
		{
			if (this.HitTest != this.CurrentHitTest)
				return;

			switch (this.CurrentHitTest.Element)
			{
				case ListElement.ScrollThumb:
					// We don't need to do anything because we are already having explicit event .
					break;

				// The first tick comes after the initial delay. After that the interval drops to
				// 50 ms, and the timer stops once the scroll reaches its limit.
				// In right-to-left layout the horizontal arrows are reversed, as on the first press.
				case ListElement.ScrollArrow1:
				case ListElement.ScrollArrow2:
					bool forward = (this.CurrentHitTest.Element == ListElement.ScrollArrow2) != (scrollBar == this.HorizontalScrollBar && this.IsRightToLeft());
					this.ScrollByEvent(scrollBar, forward ? ScrollEventType.SmallIncrement : ScrollEventType.SmallDecrement, 1);

					// Delay slightly (about 1/2 a second) and then begin to scroll faster.
					if (forward ? scrollBar.GetPosition() < scrollBar.MaxPosition : scrollBar.GetPosition() > 0)
						this.RefreshTimer.Interval = 50;
					else
						this.RefreshTimer.Enabled = false;

					return;

				// In right-to-left layout the horizontal track directions are reversed.
				case ListElement.ScrollTrack1:
					if (scrollBar == this.HorizontalScrollBar && this.IsRightToLeft())
						this.ScrollByEvent(scrollBar, ScrollEventType.LargeIncrement, -1);
					else
						this.ScrollByEvent(scrollBar, ScrollEventType.LargeDecrement, -1);

					return;

				case ListElement.ScrollTrack2:
					if (scrollBar == this.HorizontalScrollBar && this.IsRightToLeft())
						this.ScrollByEvent(scrollBar, ScrollEventType.LargeDecrement, -1);
					else
						this.ScrollByEvent(scrollBar, ScrollEventType.LargeIncrement, -1);

					return;
			}
		}

		/// <summary>
		/// Drag related mouse move action.
		/// </summary>
		private void HandleDragAutoScroll()
		{
			ListRowStateChangedFlags lStepsTaken = ListRowStateChangedFlags.None;
			bool bHScrolled = false;
			bool bVScrolled = false;
			bool bAnyScrolled = false;

			try
			{
				// Flag 512 marks that an auto-scroll is running. If flag 1024 is raised meanwhile,
				// it forces a repaint afterwards.
				this.stateFlags |= 512;

				Point cCursorPosition = this.GetCursorPosition();
				int iNewRow = this.anchorIndex;

				if (this.VerticalScrollBar != null && this.VerticalScrollBar.MaxPosition > 0)
				{
					if (cCursorPosition.Y < this.ListBounds.Y)
					{
						// Intellisense type scrolling.

						if (((int)System.Windows.Forms.Control.ModifierKeys & (int)Keys.Control) > 0)
						{
							bVScrolled = true;
							int iDelta = this.PageSize;
							// PageSize returns -1 when no page size is known.
							if (iDelta == -1)
							{
								iDelta = System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
								iDelta = ArgumentGuard.Clamp(1, this.GetListRows(), iDelta);
							}

							this.ScrollByEvent(this.VerticalScrollBar, ScrollEventType.SmallDecrement, iDelta);
						}
						else
						{
							bVScrolled = true;
							this.ScrollByEvent(this.VerticalScrollBar, ScrollEventType.SmallDecrement, 1);
						}
					}
					else if (cCursorPosition.Y > this.ListBounds.Bottom)
					{
						// Intellisense type scrolling.

						if (((int)System.Windows.Forms.Control.ModifierKeys & (int)Keys.Control) > 0)
						{
							bVScrolled = true;
							int iDelta = this.PageSize;
							if (iDelta == -1)
							{
								iDelta = System.Windows.Forms.SystemInformation.MouseWheelScrollLines;
								iDelta = ArgumentGuard.Clamp(1, this.GetListRows(), iDelta);
							}
							this.ScrollByEvent(this.VerticalScrollBar, ScrollEventType.SmallIncrement, iDelta);
						}
						else
						{
							bVScrolled = true;
							this.ScrollByEvent(this.VerticalScrollBar, ScrollEventType.SmallIncrement, 1);
						}
					}

					bAnyScrolled |= bVScrolled;
				}

				if (this.HorizontalScrollBar != null && this.HorizontalScrollBar.MaxPosition > 0)
				{
					if (this.IsRightToLeft())
					{
						if (cCursorPosition.X < this.ListBounds.X)
						{
							bHScrolled = true;
							this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallIncrement, 1);
						}
						else if (cCursorPosition.X > this.ListBounds.Right)
						{
							bHScrolled = true;
							this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallDecrement, 1);
						}
					}
					else
					{
						if (cCursorPosition.X < this.ListBounds.X)
						{
							bHScrolled = true;
							this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallDecrement, 1);
						}
						else if (cCursorPosition.X > this.ListBounds.Right)
						{
							bHScrolled = true;
							this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallIncrement, 1);
						}
					}

					bAnyScrolled |= bHScrolled;
				}

				if (this.HitTest.Region == ListRegion.ListRows)
				{
					iNewRow = this.HitTest.Row;
				}
				else
				{
					// When the cursor is above or below the rows, selection extends to the first
					// or last visible row.
					if (cCursorPosition.Y < this.ListBounds.Y)
						iNewRow = firstVisibleRow;
					else if (cCursorPosition.Y > this.ListBounds.Bottom)
						iNewRow = lastVisibleRow;
				}

				if (iNewRow != this.anchorIndex)
				{
					this.SetCurrentRowCore(iNewRow);
					lStepsTaken |= ListRowStateChangedFlags.CurrentRow;

					if (!this.ReadOnly)
					{
						switch (selectionMode)
						{
							case System.Windows.Forms.SelectionMode.One:
								// In single selection mode, the owner can cancel the move before
								// the selection changes.
								if (iNewRow != selectedIndex)
								{
									// Fire event to check if row can be moved to.
									ListSelectedIndexChangingEventArgs changingArgs = new ListSelectedIndexChangingEventArgs(
										iNewRow, selectedIndex, ListUserAction.Mouse, '\0', Keys.None);

									owner.OnSelectedIndexChanging(changingArgs);
									if (changingArgs.Cancel)
										break;

									// Set the selection to the single selected index - synchronize 
									// the current to the selected one except if called from parent.
									lStepsTaken |= this.SetRowSelected(iNewRow, true);
								}
								break;

							case System.Windows.Forms.SelectionMode.MultiExtended:
								lStepsTaken |= this.UpdateSelectionRange(iNewRow, (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0, true);
								break;
						}
					}

					bAnyScrolled = true;
				}
			}
			finally
			{
				this.stateFlags &= ~512;
				if ((this.stateFlags & 1024) != 0)
				{
					bAnyScrolled = true;
					this.stateFlags &= ~1024;
				}
			}

			// This performs the re-positioning of the cell and row based on the above event.
			if (lStepsTaken != ListRowStateChangedFlags.None)
			{
				this.owner.ReportChange(null, lStepsTaken, ListUserAction.Mouse, '\0', Keys.None, false, false);
				return;
			}

			if (bAnyScrolled)
			{
				// Changed cell region may have disappeared off the edges, so clear old one.
				if (this.FocusRectEnabled())
				{
					if (bHScrolled)
					{
						if (this.ClientArea.Width > 0)
							this.owner.InvalidateRegion(this.ClientArea);

						return;
					}

					if (this.ItemBounds.Width > 0)
					{
						if (VerticalScrollBounds.Width > 0)
						{
							this.owner.InvalidateRegion(Rectangle.Union(this.ItemBounds, this.VerticalScrollBounds));
							return;
						}

						this.owner.InvalidateRegion(this.ItemBounds);
						return;
					}

					if (this.VerticalScrollBounds.Width > 0)
						this.owner.InvalidateRegion(this.VerticalScrollBounds);
				}
				else	// Do region invalidate to make it normal Windows behavior instead.
					this.owner.Repaint();
			}
		}

		#endregion Public Methods

		#region Public Virtual MouseEvent Processing

		/// <summary>
		/// Invalidates the bounds of the current item.
		/// </summary>
		internal virtual void InvalidateItems()
		{
			if (this.ItemBounds.Width > 0)
				this.owner.InvalidateRegion(this.ItemBounds);
		}

		/// <summary>
		/// Raised when a MouseDown event occurs on the control.
		/// </summary>
		/// <param name="e">The event data.</param>
		internal virtual void HandleMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// force a focus. This may change value of the hot region so we will test in the next statement
				if (!this.owner.Focused)
					this.owner.Focus();
				// Force scroll buttons on since now in pressed state.
				this.UpdateHotTracking(SortOrder.Second);

				// Assume we started drag if beginning action in highlighted part.
				if (this.CurrentHitTest.IsValid())
					this.HandleMousePressRegion(e);
			}
		}

		/// <summary>
		/// Raised when a MouseDown event occurs on the control.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected void HandleMousePressRegion(MouseEventArgs e)
		{
			bool bStartTimer = false;
			int TimerInterval = 0;

			bool bAutoScroll = false;

			switch (CurrentHitTest.Region)
			{
				case ListRegion.HeaderRow:
					this.HandleGripMouseDown(e);
					return;

				case ListRegion.HScroll:
					if (this.HorizontalScrollBar.MaxPosition == 0)
						return;

					this.ProcessScrollArrowPress(ref bStartTimer, ref TimerInterval);
					bAutoScroll = true;
					break;

				case ListRegion.ListRows:
					this.ProcessRowPress(ref bStartTimer, ref TimerInterval);
					bAutoScroll = false;
					break;

				case ListRegion.VScroll:
					if (this.VerticalScrollBar.MaxPosition == 0)
						return;

					this.ProcessVerticalScrollPress(ref bStartTimer, ref TimerInterval);
					bAutoScroll = true;
					break;

				case ListRegion.ListBorder:
				case ListRegion.ListUnused:
					return;
			}

			// If scroll timer not yet allocated, create it.
			if (bStartTimer)
			{
				if (this.RefreshTimer == null)
				{
					this.RefreshTimer = new System.Windows.Forms.Timer();
					this.RefreshTimer.Tick += new EventHandler(this.OnScrollTimerTick);
				}

				this.RefreshTimer.Interval = TimerInterval;
				if (bAutoScroll)
					this.RefreshTimer.Enabled = true;
				else
					this.stateFlags |= 1;
			}
		}

		#endregion Public Virtual MouseEvent Processing

		#region Protected MouseEvent Processing

		private void AutoResizeColumn()
		{
			this.Properties.Remove(ComponentKey.ColumnResizeOrigin);

			int iCol = this.CurrentHitTest.Column;
			UserAutoResizingColEventArgs resizingArgs = new UserAutoResizingColEventArgs(iCol, this.AutoSizeColumns);

			// With Control held, the new width is set to -1 before the owner sees the event. A
			// nonzero width is applied directly, and zero means auto-size.
			if (((int)System.Windows.Forms.Control.ModifierKeys & (int)Keys.Control) > 0)
				resizingArgs.newWidthValue = -1;

			this.owner.OnUserAutoResizingCol(resizingArgs);
			if (resizingArgs.Cancel)
				return;

			if (resizingArgs.newWidthValue != 0)
				this.columnCollection.Items[iCol].Width = resizingArgs.newWidthValue;
			else
				this.AutoSizeColumn(this.columnCollection.Items[iCol], resizingArgs.resizeMethod, false);

			UserResizedColEventArgs resizedArgs = new UserResizedColEventArgs(iCol);
			this.owner.OnUserResizedCol(resizedArgs);
		}

		private void AutoResizeRow()
		{
			this.Properties.Remove(ComponentKey.RowResizeOrigin);

			int iCol = this.CurrentHitTest.Column;
			int iRow = this.CurrentHitTest.Row;
			UserAutoResizingRowEventArgs resizingArgs = new UserAutoResizingRowEventArgs(iCol, iRow, this.GetAutoSizeRows());

			// With Control held, the new height is preset to -11. A nonzero value is applied
			// directly, and zero means auto-size.
			if (((int)System.Windows.Forms.Control.ModifierKeys & (int)Keys.Control) > 0)
				resizingArgs.newHeightValue = -11;

			this.owner.OnUserAutoResizingRow(resizingArgs);
			if (resizingArgs.Cancel)
				return;

			if (resizingArgs.newHeightValue != 0)
				this.owner.SetRowHeight(iRow, resizingArgs.newHeightValue);
			else
				this.AutoSizeRows(resizingArgs.resizeFlags, iCol, iCol, iRow, iRow);

			UserResizedRowEventArgs resizedArgs = new UserResizedRowEventArgs(iRow);
			this.owner.OnUserResizedRow(resizedArgs);
		}

		/// <summary>
		/// Raised when a MouseDown event occurs on the control and the hot region indicates the header row.
		/// </summary>
		/// <param name="e">The event data.</param>
		private void HandleGripMouseDown(MouseEventArgs e)
		{
			switch (this.CurrentHitTest.Element)
			{
				case ListElement.HSizeGrip:
					{
						this.Properties.Remove(ComponentKey.ColumnResizeMarker);

						// Let single click be trapped in MouseUp.
						if (e.Clicks > 1)
						{
							this.AutoResizeColumn();
							return;
						}

						this.Properties.SetInt(ComponentKey.ColumnResizeOrigin, this.GetCursorPosition().X, -1);
						break;
					}

				case ListElement.VSizeGrip:
					{
						this.Properties.Remove(ComponentKey.RowResizeMarker);

						// Let single click be trapped in MouseUp.
						if (e.Clicks > 1)
						{
							this.AutoResizeRow();
							return;
						}

						this.Properties.SetInt(ComponentKey.RowResizeOrigin, this.GetCursorPosition().Y, -1);

						break;
					}
			}
		}

		/// <summary>
		/// Raised when a MouseDown event occurs on the control and the hot region indicates 
		/// the horizontal scroll bar region.
		/// </summary>
		/// <param name="startTimer">True if scrolling should be done continuously.</param>
		/// <param name="timerInterval">The timer interval.</param>
		private void ProcessScrollArrowPress(ref bool startTimer, ref int timerInterval)
		{
			switch (CurrentHitTest.Element)
			{
				case ListElement.ScrollArrow1:
					if (this.IsRightToLeft())
					{
						if (this.HorizontalScrollBar.GetPosition() < this.HorizontalScrollBar.MaxPosition)
						{
							this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallIncrement, 1);
							// The repeat timer starts only if a further scroll is still possible,
							// after a 500 ms delay.
							if (this.HorizontalScrollBar.GetPosition() < this.HorizontalScrollBar.MaxPosition)
							{
								startTimer = true;
								timerInterval = 500;
								return;
							}
						}
					}
					else if (this.HorizontalScrollBar.GetPosition() > 0)
					{
						this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallDecrement, 1);
						if (this.HorizontalScrollBar.GetPosition() > 0)
						{
							startTimer = true;
							timerInterval = 500;
							return;
						}
					}

					break;

				case ListElement.ScrollArrow2:
					if (this.IsRightToLeft())
					{
						if (this.HorizontalScrollBar.GetPosition() > 0)
						{
							this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallDecrement, 1);
							if (this.HorizontalScrollBar.GetPosition() > 0)
							{
								startTimer = true;
								timerInterval = 500;
								return;
							}
						}
					}
					else if (this.HorizontalScrollBar.GetPosition() < this.HorizontalScrollBar.MaxPosition)
					{
						this.ScrollByEvent(this.HorizontalScrollBar, ScrollEventType.SmallIncrement, 1);
						if (this.HorizontalScrollBar.GetPosition() < this.HorizontalScrollBar.MaxPosition)
						{
							startTimer = true;
							timerInterval = 500;
							return;
						}
					}

					break;

				case ListElement.ScrollThumb:
					// Raise event.
					this.HorizontalScrollBar.BeginThumbTrack(this.GetCursorPosition());
					return;

				case ListElement.ScrollTrack1:
				case ListElement.ScrollTrack2:
					startTimer = true;
					timerInterval = 50;
					break;
			}


		}

		/// <summary>
		/// Raised when a MouseDown event occurs on the control and the hot region indicates 
		/// the listbox enclosure.
		/// </summary>
		/// <param name="startTimer">True if scrolling should be done continuously.</param>
		/// <param name="timerInterval">The timer interval.</param>
		private void ProcessRowPress(ref bool startTimer, ref int timerInterval)
		{
			// If user didn't click in a valid row, then do nothing.
			// If they did - then do the following:
			if (this.IsInteractiveHit(ref this.CurrentHitTest))
			{
				int iNewRow = this.HitTest.Row;

				// Force update of row info, if changed.
				bool bRowChanged = this.SetCurrentRowCore(iNewRow);
				if (!this.ReadOnly)
				{
					Keys keyFlags = (System.Windows.Forms.Control.ModifierKeys & (Keys.Shift | Keys.Control));
					this.ChangeRowSelection(iNewRow, true, true, ListUserAction.Mouse, '\0', keyFlags, false, bRowChanged);
				}
				else
				{
					// Just reposition the current row marker to the updated cell.
					if (bRowChanged)
					{
						this.FocusRectVisible();
						this.owner.ReportChange(null, ListRowStateChangedFlags.CurrentRow, false, false);
					}
				}

				startTimer = true;
				timerInterval = 50;
			}


		}

		/// <summary>
		/// Raised when a MouseDown event occurs on the control and the hot region indicates the 
		/// vertical scroll bar region.
		/// </summary>
		/// <param name="startTimer">True if scrolling should be done continuously.</param>
		/// <param name="timerInterval">The timer interval.</param>
		private void ProcessVerticalScrollPress(ref bool startTimer, ref int timerInterval)
		{
			switch (CurrentHitTest.Element)
			{
				case ListElement.ScrollArrow1:
					if (VerticalScrollBar.GetPosition() > 0)
					{
						this.ScrollByEvent(VerticalScrollBar, ScrollEventType.SmallDecrement, 1);
						if (VerticalScrollBar.GetPosition() > 0)
						{
							startTimer = true;
							timerInterval = 500;
							return;
						}
					}

					break;

				case ListElement.ScrollArrow2:
					if (VerticalScrollBar.GetPosition() < VerticalScrollBar.MaxPosition)
					{
						this.ScrollByEvent(VerticalScrollBar, ScrollEventType.SmallIncrement, 1);
						if (VerticalScrollBar.GetPosition() < VerticalScrollBar.MaxPosition)
						{
							startTimer = true;
							timerInterval = 500;
							return;
						}
					}

					break;

				case ListElement.ScrollThumb:
					// Raise event.
					this.VerticalScrollBar.BeginThumbTrack(this.GetCursorPosition());
					return;

				case ListElement.ScrollTrack1:
				case ListElement.ScrollTrack2:
					startTimer = true;
					timerInterval = 50;
					break;
			}


		}

		#endregion Protected MouseEvent Processing

		#region Public MouseMove Processing

		/// <summary>
		/// Raised when a MouseMove event occurs on the control.
		/// </summary>
		internal void HandleMouseDrag()
		{
			if (CurrentHitTest.Element == ListElement.HSizeGrip)
			{
				int iOld = this.Properties.GetInt(ComponentKey.ColumnResizeMarker, -1);
				this.PaintColumnMarker(null, iOld);
				return;
			}

			if (CurrentHitTest.Element == ListElement.VSizeGrip)
			{
				int rowMarker = this.Properties.GetInt(ComponentKey.RowResizeMarker, -1);
				this.PaintRowMarker(null, rowMarker);
				return;
			}

			this.UpdateHotTracking(SortOrder.None);

			switch (CurrentHitTest.Region)
			{
				case ListRegion.ListRows:
					// Timer disabled by default if just entered area (not clicked in).
					// Here to handle enter into area and hold button down till exit list area.
					// Also handles when user starts clicking in a spot and then moving out the hot region 
					// after timer has been disabled.
					if (this.RefreshTimer != null)
					{
						if ((this.stateFlags & 1) != 0 || this.RefreshTimer.Enabled == true)
							this.HandleDragAutoScroll();
					}

					break;

				case ListRegion.VScroll:
					// This code allows dragging of the thumb without hitting the thumb itself.
					if (CurrentHitTest.Element == ListElement.ScrollThumb && this.VerticalScrollBar.MaxPosition > 0)
						this.ScrollByEvent(VerticalScrollBar, ScrollEventType.ThumbTrack, VerticalScrollBar.GetThumbPosition(this.GetCursorPosition()));

					break;

				case ListRegion.HScroll:
					if (this.CurrentHitTest.Element == ListElement.ScrollThumb && this.HorizontalScrollBar.MaxPosition > 0)
						this.ScrollByEvent(HorizontalScrollBar, ScrollEventType.ThumbTrack, HorizontalScrollBar.GetThumbPosition(this.GetCursorPosition()));

					break;
			}

			// This starts the row-drag timer that was deferred at mouse down.
			if (this.RefreshTimer != null && (this.stateFlags & 1) != 0)
			{
				this.stateFlags &= ~1;
				this.RefreshTimer.Enabled = true;
			}
		}

		#endregion Public MouseMove Processing

		#region Public MouseUp Processing

		/// <summary>
		/// Raised when a MouseUp event occurs on the control.
		/// </summary>
		internal void HandleMouseUp()
		{
			// Copy hit test from last known MouseMove.
			ListHitTest tOldPosn = this.HitTest;
			// The variable is true when the button is released over the same element that was hit
			// last; only then is the click dispatched to that element.
			bool bFarFromOldPosition = (tOldPosn == this.CurrentHitTest);

			this.stateFlags &= ~1;

			if (this.RefreshTimer != null)
			{
				// stoping clock
				if (this.RefreshTimer.Enabled)
					this.RefreshTimer.Enabled = false;
			}

			if (CurrentHitTest.Element == ListElement.HSizeGrip)
			{
				this.ResizeColumnFromDrag();
			}
			else if (CurrentHitTest.Element == ListElement.VSizeGrip)
			{
				this.ResizeRowFromDrag();
			}
			else if (bFarFromOldPosition && this.CurrentHitTest.IsValid())
			{
				this.DispatchHitTest(tOldPosn);
			}

			// The resize state is cleared on every release, so a later drag cannot use stale start
			// points.
			this.ClearResizeState();

			this.UpdateHotTracking(SortOrder.Third);
		}

		#endregion Public MouseUp Processing
	}
}
