/*
 * Exposes one list column header to accessibility clients as a parent element with child ids for
 * its optional header buttons, filter toggle and menu, filter-by-selection button, content and
 * show/hide button. The methods take a child id together with the element it maps to, and
 * ChildCount, GetAccessibleElement and GetChild walk the parts in the same order so the ids agree.
 * Bounds, visibility, availability and actions all come from the owner's row manager, so most
 * results depend on the list being laid out with column headers shown. Actions are forwarded to
 * the row manager, and left/right navigation moves to the nearest rendered neighbouring column.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Accessibility;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Accessible object for one column header: child 0 is the header itself, higher child ids map
	/// to the header's buttons and content in a fixed order that ChildCount, GetAccessibleElement and
	/// GetChild must all follow.
	/// </summary>
	internal sealed class ListColumnAccessible : AccessibleObjectBase
	{
		/// <summary>
		/// The column this header represents; its Index is the position passed to every row manager
		/// and parent list call.
		/// </summary>
		private readonly ListColumn column;
		/// <summary>
		/// Parent header object; it supplies the row manager, parent list and list control, and is
		/// returned as ParentAccessible.
		/// </summary>
		private readonly ListHeaderAccessible owner;

		internal ListColumnAccessible(ListHeaderAccessible owner, ListColumn column)
		{
			this.column = column;
			this.owner = owner;
		}

		internal override void DoDefaultAction(int childId, AccessibleElement element, int localId)
		{
			// A header that does not sort and the content part have no default action, so they
			// throw the same COMException as GetDefaultAction, before the parent list is made
			// available.
			if ((element == AccessibleElement.Header && column.HeaderBehavior != ListHeaderBehavior.SortColumn) ||
				element == AccessibleElement.HeaderContent)
				throw new global::System.Runtime.InteropServices.COMException(null, -2147352573);

			((ListAccessibleBase) owner).ParentList.EnsureAvailable();

			ThrowIfUnavailable(childId, element, localId);

			ListRowManager rowManager = ((ListAccessibleBase) owner).RowManager;
			switch (element)
			{
				case AccessibleElement.Header:
					rowManager.SortColumn(column);
					break;
				case AccessibleElement.HeaderButton1:
				case AccessibleElement.HeaderButton2:
					// The two button elements are shifted by the same offset, so HeaderButton1 and
					// HeaderButton2 map to two HeaderButtonId values with the same spacing as the
					// elements.
					rowManager.RaiseHeaderButtonClick(column.Index, GetLocation(childId, element, localId), (HeaderButtonId) (4 + ((int) element - 20)));
					break;
				case AccessibleElement.HeaderFilterBySelectionButton:
					rowManager.RaiseFilterBySelectionClick(column, GetLocation(childId, element, localId));
					break;
				case AccessibleElement.HeaderFilterMenuButton:
					rowManager.RaiseFilterMenuClick(column.Index);
					break;
				case AccessibleElement.HeaderShowHideButton:
					rowManager.RaiseShowHideButtonClick(column.Index, column.ShowHideButton, ShowHideButtonLocation.Header);
					break;
				case AccessibleElement.HeaderToggleFilterButton:
					rowManager.ToggleColumnFilter(column, GetLocation(childId, element, localId));
					break;
			}
		}
		internal override Rectangle GetLocation(int childId, AccessibleElement element, int localId)
		{
			ListRowManager rowManager = ((ListAccessibleBase) owner).RowManager;

			// Bounds are only computed when the list is laid out, the column headers are shown and
			// the header height is non-zero; in every other state the header reports an empty rectangle.
			if (rowManager.IsLaidOut() && rowManager.GetColumnHeaders() &&
				rowManager.GetHeaderHeight() != 0)
			{
				Control control = rowManager.GetHostControl();

				// Hidden and off-screen columns fall through to Rectangle.Empty, as does a list
				// with no columns or no host control.
				if (control != null && rowManager.Columns.Count > 0 && rowManager.GetCellVisibility(column.Index) == Visibility.Visible)
				{
					ListHeaderLayout layout = rowManager.GetHeaderLayout(column.Index);
					Rectangle bounds;

					switch (element)
					{
						case AccessibleElement.HeaderButton1:
							bounds = layout.HeaderButton1Bounds;
							break;
						case AccessibleElement.HeaderButton2:
							bounds = layout.HeaderButton2Bounds;
							break;
						case AccessibleElement.HeaderContent:
							bounds = layout.contentRectangle;
							break;
						case AccessibleElement.HeaderFilterBySelectionButton:
							bounds = layout.FilterBySelectionBounds;
							break;
						case AccessibleElement.HeaderFilterMenuButton:
							bounds = layout.FilterMenuBounds;
							break;
						case AccessibleElement.HeaderShowHideButton:
							bounds = layout.ShowHideBounds;
							break;
						case AccessibleElement.HeaderToggleFilterButton:
							bounds = layout.ToggleFilterBounds;
							break;
						default:
							// The header element itself uses the whole header bounds.
							bounds = layout.bounds;
							break;
					}

					// Layout bounds are in host-control coordinates and are converted to screen
					// coordinates; a part whose layout bounds are empty reports Rectangle.Empty,
					// which GetState turns into Invisible.
					if (!bounds.IsEmpty)
						return control.RectangleToScreen(bounds);
				}
			}

			return Rectangle.Empty;
		}
		internal override int ChildCount()
		{
			// Starts at 1 for the content child, which is always present. Example: HeaderButton1,
			// a filter button and a visible show/hide button give 1 + 1 + 2 + 1 = 5, matching ids
			// 1 to 5 in GetAccessibleElement.
			int count = 1;

			if (column.InternalHasButtons)
			{
				if (column.HeaderButton1 != null) count++;
				if (column.HeaderButton2 != null) count++;
				// A filter button exposes two children: the toggle and the filter menu.
				if (column.HeaderFilterButton != null) count += 2;
				if (column.HeaderFilterBySelectionButton != null) count++;

				ShowHideButton btn = column.ShowHideButton;
				// A settings-only show/hide button is not listed as a child; GetAccessibleElement and
				// GetChild skip it the same way.
				if (btn != null && !btn.SettingsOnly) count++;
			}

			return count;
		}
		internal override string GetDefaultAction(int childId, AccessibleElement element, int localId)
		{
			if ((element == AccessibleElement.Header && column.HeaderBehavior != ListHeaderBehavior.SortColumn) ||
				element == AccessibleElement.HeaderContent)
			{
				// This accessible object does not support this property
				throw new global::System.Runtime.InteropServices.COMException(null, -2147352573);
			}

			// Row index -1 asks the parent list for header text rather than a cell.
			return ((ListAccessibleBase) owner).ParentList.ProvideDefaultAction(element, column.Index, -1);
		}
		internal override string GetDescription(int childId, AccessibleElement element, int localId)
		{
			if ((element == AccessibleElement.Header && column.HeaderBehavior != ListHeaderBehavior.SortColumn) ||
				element == AccessibleElement.HeaderContent)
			{
				// This accessible object does not support this property
				throw new global::System.Runtime.InteropServices.COMException(null, -2147352573);
			}

			return ((ListControlAccessible) ((ListAccessibleBase) owner).ParentList).ProvideDescription(element, column.Index, -1);
		}
		internal override object HitTest(Point p)
		{
			// Returns the boxed child id from GetChild rather than an accessible object, or null
			// when the point lies outside this column's header.
			ListRowManager rowManager = ((ListAccessibleBase) owner).RowManager;

			if (rowManager.IsLaidOut() == false)
				return null;

			ListHitTest hit = rowManager.HitTestScreenPoint(p);

			if (hit.Region == ListRegion.HeaderRow && hit.MouseCol == column.Index)
				return GetChild(hit.Element);

			return null;
		}
		internal override string GetName(int childId, AccessibleElement element, int localId)
		{
			// Unlike the default action and description, a name is provided for every element,
			// including content.
			return ((ListAccessibleBase) owner).ParentList.ProvideName(element, column.Index, -1);
		}
		internal override AccessibleRole GetRole(int childId, AccessibleElement element, int localId)
		{
			switch (element)
			{
				case AccessibleElement.Header:
					return AccessibleRole.ColumnHeader;
				case AccessibleElement.HeaderContent:
					// Content role follows what the header draws: text and translation lists read
					// as static text, a check box as a check button, anything else as a graphic.
					switch (column.HeaderContentType)
					{
						case global::Almelix.WinForms.Drawing.ContentType.Text:
						case global::Almelix.WinForms.Drawing.ContentType.StringTranslationList:
							return AccessibleRole.StaticText;
						case global::Almelix.WinForms.Drawing.ContentType.CheckBox:
							return AccessibleRole.CheckButton;
						default:
							return AccessibleRole.Graphic;
					}
				case AccessibleElement.HeaderFilterMenuButton:
					return AccessibleRole.ButtonMenu;
				default:
					return AccessibleRole.PushButton;
			}
		}
		internal override AccessibleStates GetState(int childId, AccessibleElement element, int localId)
		{
			ListRowManager rowManager = ((ListAccessibleBase) owner).RowManager;
			AccessibleStates state = AccessibleStates.None;

			// If any precondition for layout fails the header is reported invisible, matching
			// GetLocation returning an empty rectangle in the same cases.
			if (rowManager.IsLaidOut() && rowManager.GetHostControl() != null && rowManager.Columns.Count > 0 &&
				rowManager.GetColumnHeaders() && rowManager.GetHeaderHeight() != 0)
			{
				// A Visible column adds no flags here; its visibility can still be lost by the
				// empty-bounds check below.
				switch (rowManager.GetCellVisibility(column.Index))
				{
					case Visibility.Hidden:
						state = AccessibleStates.Invisible;
						break;
					case Visibility.OffScreen:
						state = AccessibleStates.Invisible | AccessibleStates.Offscreen;
						break;
				}
			}
			else
			{
				state = AccessibleStates.Invisible;
			}

			if (element != AccessibleElement.Header)
			{
				if (element == AccessibleElement.HeaderContent)
				{
					state |= AccessibleStates.ReadOnly;
				}
				else
				{
					// Button parts add their own availability and focus flags; the result is ORed
					// into the visibility flags.
					state |= GetAccessibleState(rowManager, element, state);
				}
			}

			// Only child parts are checked for empty bounds; the header itself (child id 0) keeps
			// the state computed above.
			if (childId > 0 && (state & AccessibleStates.Invisible) == 0)
			{
				// Check for an empty bounding rectangle
				if (GetLocation(childId, element, localId).IsEmpty)
				{
					state |= AccessibleStates.Invisible;
				}
			}

			return NormalizeStates(state);
		}
		/// <summary>
		/// Returns the flags for one button part; the default case covers the filter toggle. For
		/// HeaderButton1 and HeaderButton2 the button objects decide their own states.
		/// </summary>
		private AccessibleStates GetAccessibleState(ListRowManager rowManager, AccessibleElement element, AccessibleStates state)
		{
			switch (element)
			{
				case AccessibleElement.HeaderButton1:	return column.HeaderButton1.GetAccessibleStates();
				case AccessibleElement.HeaderButton2:	return column.HeaderButton2.GetAccessibleStates();
				case AccessibleElement.HeaderFilterBySelectionButton:
					if ((state & AccessibleStates.Unavailable) == 0)
					{
						// Filter by selection needs a selected row, so SelectedIndex -1 makes it
						// unavailable.
						if (rowManager.SelectedIndex() == -1)
							return AccessibleStates.Unavailable;
					}
					return AccessibleStates.Focusable;
				case AccessibleElement.HeaderFilterMenuButton:
					if ((state & AccessibleStates.Unavailable) == 0)
					{
						// The filter menu is unavailable when the list has no rows.
						if (rowManager.TotalRows() == 0)
							return AccessibleStates.Unavailable;
					}
					return AccessibleStates.Focusable;
				case AccessibleElement.HeaderShowHideButton:
					// A settings-only show/hide button is not listed as a child, but if reached it
					// reports unavailable.
					if ((state & AccessibleStates.Unavailable) == 0 && column.ShowHideButton.SettingsOnly)
						return AccessibleStates.Unavailable;
					return AccessibleStates.Focusable;
				default:
					global::Almelix.WinForms.Data.ColumnFilterCollection filters = column.InternalColumnFilters;
					// The toggle reads as checked only when the column has filters, they are in
					// use and at least one row is counted by FilteredCount.
					if (filters != null && filters.Count > 0 && rowManager.FilteredCount() > 0 && column.ColumnFiltersInUse)
						state |= AccessibleStates.Checked;
					if ((state & AccessibleStates.Unavailable) == 0)
					{
						if (rowManager.TotalRows() == 0)
						{
							state |= AccessibleStates.Unavailable;
						}
						else if (filters == null || filters.Count == 0)
						{
							state |= AccessibleStates.Unavailable;
						}
					}
					return AccessibleStates.Focusable | state;
			}
		}
		internal override object Navigate(int childId, AccessibleElement element, int localId, System.Windows.Forms.AccessibleNavigation dir)
		{
			ListRowManager rowManager = ((ListAccessibleBase) owner).RowManager;

			// In right-to-left layout the visual left is the next column, so Left and Right are
			// swapped before any other handling.
			if (rowManager.IsRightToLeft())
			{
				switch (dir)
				{
					case System.Windows.Forms.AccessibleNavigation.Left:		dir = System.Windows.Forms.AccessibleNavigation.Right;	break;
					case System.Windows.Forms.AccessibleNavigation.Right:		dir = System.Windows.Forms.AccessibleNavigation.Left;	break;
				}
			}

			if (childId == 0)
			{
				switch (dir)
				{
					// Child ids are 1-based, so the first child is 1 and the last equals
					// ChildCount().
					case System.Windows.Forms.AccessibleNavigation.FirstChild:	return 1;
					case System.Windows.Forms.AccessibleNavigation.LastChild:	return ChildCount();
					case System.Windows.Forms.AccessibleNavigation.Left:
					case System.Windows.Forms.AccessibleNavigation.Previous:	return Previous();
					case System.Windows.Forms.AccessibleNavigation.Right:
					case System.Windows.Forms.AccessibleNavigation.Next:		return Next();
				}
			}
			else
			{
				switch (dir)
				{
					// Header parts have no children and no vertical neighbours within this object.
					case System.Windows.Forms.AccessibleNavigation.Up:
					case System.Windows.Forms.AccessibleNavigation.Down:
					case System.Windows.Forms.AccessibleNavigation.FirstChild:
					case System.Windows.Forms.AccessibleNavigation.LastChild:
						return null;
					default:
						// Sibling navigation between parts needs layout, so it returns null until
						// the list is laid out.
						if (rowManager.IsLaidOut() == false)
							return null;
						return FindNavigationTarget(dir, childId);
				}
			}

			return null;
		}
		internal override IAccessible ParentAccessible
		{
			get
			{
				return owner;
			}
		}
		internal override AccessibleElement GetAccessibleElement(int childId, ref int localId)
		{
			// Each present part consumes one id in a fixed order: buttons, filter toggle and menu,
			// filter by selection, content, then show/hide. Example: with only HeaderButton1
			// present, id 1 is HeaderButton1 and id 2 is content.
			if (childId == 0)
				return AccessibleElement.Header;

			--childId;

			if (column.InternalHasButtons)
			{
				if (column.HeaderButton1 != null)
				{
					if (childId == 0)
						return AccessibleElement.HeaderButton1;
					--childId;
				}

				if (column.HeaderButton2 != null)
				{
					if (childId == 0)
						return AccessibleElement.HeaderButton2;
					--childId;
				}

				if (column.HeaderFilterButton != null)
				{
					if (childId == 0)
						return AccessibleElement.HeaderToggleFilterButton;
					--childId;
					if (childId == 0)
						return AccessibleElement.HeaderFilterMenuButton;
					--childId;
				}

				if (column.HeaderFilterBySelectionButton != null)
				{
					if (childId == 0)
						return AccessibleElement.HeaderFilterBySelectionButton;
					--childId;
				}
			}

			if (childId == 0)
				return AccessibleElement.HeaderContent;
			--childId;

			ShowHideButton btn = column.ShowHideButton;
			if (btn != null && !btn.SettingsOnly)
			{
				if (childId == 0)
					return AccessibleElement.HeaderShowHideButton;
				--childId;
			}

			// Ids beyond the last present part throw a COMException.
			throw new global::System.Runtime.InteropServices.COMException(null, -2147024809);
		}
		private AccessibleObjectBase Previous()
		{
			// Scans leftward by column index and returns the first rendered column's header
			// object, or null when none is left.
			ListControlBase listControl			= ((ListAccessibleBase) owner).ListControl;
			ListRowManager rowManager = listControl.GetRowManager();

			for (int i = column.Index - 1; i >= 0; i--)
			{
				if (rowManager.IsCellRendered(i))
					return rowManager.GetColumn(i).GetAccessibleObject(owner);
			}

			return null;
		}
		private AccessibleObjectBase Next()
		{
			ListControlBase listControl = ((ListAccessibleBase) owner).ListControl;
			ListRowManager rowManager = listControl.GetRowManager();
			// Scans rightward up to the last column; columns that are not rendered are skipped,
			// and null means no rendered column follows.
			int columnCount = rowManager.Columns.Count;

			for (int i = column.Index + 1; i < columnCount; i++)
			{
				if (rowManager.IsCellRendered(i))
					return rowManager.GetColumn(i).GetAccessibleObject(owner);
			}

			return null;
		}
		/// <summary>
		/// Maps a hit-test element to its 1-based child id in the same order as GetAccessibleElement; 0
		/// means the header itself, which HitTest also returns when the point hits no known part.
		/// </summary>
		private int GetChild(ListElement element)
		{
			int localChild = 1;		// Actual index of child element

			if (column.InternalHasButtons)
			{
				if (column.HeaderButton1 != null)
				{
					if (element == ListElement.HeaderButton1) return localChild;
					++localChild;
				}
				if (column.HeaderButton2 != null)
				{
					if (element == ListElement.HeaderButton2) return localChild;
					++localChild;
				}
				if (column.HeaderFilterButton != null)
				{
					if (element == ListElement.ToggleFilterButton) return localChild;
					++localChild;
					if (element == ListElement.FilterMenuButton) return localChild;
					++localChild;
				}
				if (column.HeaderFilterBySelectionButton != null)
				{
					if (element == ListElement.FilterBySelectionButton) return localChild;
					++localChild;
				}
			}

			if (element == ListElement.Content) return localChild;
			++localChild;

			ShowHideButton btn = column.ShowHideButton;
			// The show/hide button only gets an id when it is not settings-only, mirroring
			// ChildCount and GetAccessibleElement.
			if (btn != null && !btn.SettingsOnly && element == ListElement.ShowHideButton)
				return localChild;

			// Any element not matched, including parts this column does not have, maps to the
			// header itself.
			return 0;
		}
	}
}
