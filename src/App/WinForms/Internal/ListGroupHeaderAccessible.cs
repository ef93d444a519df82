/*
 * Exposes one column's group header in a list control to accessibility clients as an object whose
 * children are its optional header buttons, its content area and an optional show/hide button.
 * Child id 0 is the header itself, and children are numbered from 1 in a fixed order: present
 * buttons 1 to 4 (only when the settings report IsDirty), then content, then a show/hide button
 * that is not SettingsOnly. ChildCount, GetAccessibleElement and GetChildIndex each walk that same
 * order and must be changed together. Name, description and default action come from the parent
 * list, while location, state, hit testing and sibling navigation go through the owning row's
 * RowManager.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Accessibility;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;


namespace App.WinForms.Internal
{
	internal sealed partial class ListGroupHeaderAccessible : AccessibleObjectBase
	{
		/// <summary>
		/// Passed as COMException error codes: member-not-found when the header or content is asked
		/// for an action or description, invalid-argument when a child id is past the last child.
		/// </summary>
		private const int DISP_E_MEMBERNOTFOUND = -2147352573;
		private const int E_INVALIDARG = -2147024809;

		/// <summary>
		/// The column whose group header this object stands for.
		/// </summary>
		private ListColumn ListColumn { get; }

		/// <summary>
		/// The group header row that owns this object.
		/// </summary>
		private GroupRowAccessible List { get; }

		// Methods
		internal ListGroupHeaderAccessible(GroupRowAccessible owner, ListColumn column)
		{
			this.ListColumn = column;
			this.List = owner;
		}

		
		/// <summary>
		/// The header and content throw before any availability check, so only the buttons and
		/// show/hide can be invoked; EnsureAvailable on the list runs before ThrowIfUnavailable
		/// checks this element.
		/// </summary>
		internal override void DoDefaultAction(int childId, AccessibleElement element, int index)
		{
			if (element == AccessibleElement.GroupHeader || element == AccessibleElement.GroupHeaderContent)
			{
				throw new COMException(null, DISP_E_MEMBERNOTFOUND);
			}
			this.List.ParentList.EnsureAvailable();
			this.ThrowIfUnavailable(childId, element, index);
			ListRowManager rows = this.List.RowManager;
			switch (element)
			{
				case AccessibleElement.GroupHeaderButton1:
				case AccessibleElement.GroupHeaderButton2:
				case AccessibleElement.GroupHeaderButton3:
				case AccessibleElement.GroupHeaderButton4:
					{
						// The element's offset from GroupHeaderButton1 becomes the button id, so
						// GroupHeaderButton1 gives 0 and GroupHeaderButton4 gives 3.
						HeaderButtonId buttonId = (HeaderButtonId)checked(element - AccessibleElement.GroupHeaderButton1);
						// The click is raised with the button's screen rectangle from GetLocation,
						// which is Rectangle.Empty when the header is not shown.
						rows.RaiseHeaderButtonClick(this.ListColumn.Index, this.GetLocation(childId, element, index), buttonId);
						return;
					}
				case AccessibleElement.GroupHeaderShowHideButton:
					{
						rows.RaiseShowHideButtonClick(this.ListColumn.Index, this.ListColumn.GroupHeaderSettings.ShowHideButton, ShowHideButtonLocation.GroupHeader);
						return;
					}
				case AccessibleElement.GroupHeaderContent:
					{
						return;
					}
			}
		}
		

		/// <summary>
		/// Returns screen coordinates only when the rows are laid out, column headers are on, the
		/// group header has height, a host control exists, at least one column is visible and this
		/// column is Visible; any other case, or a part with empty bounds, gives Rectangle.Empty.
		/// </summary>
		internal override Rectangle GetLocation(int childId, AccessibleElement element, int index)
		{
			ListRowManager rows = this.List.RowManager;
			if (rows.IsLaidOut() && rows.GetColumnHeaders() && rows.GetGroupHeaderHeight() != 0)
			{
				Control control = rows.GetHostControl();
				if (control != null && rows.Columns.VisibleCount > 0 && rows.GetColumnVisibility(this.ListColumn.Index) == Visibility.Visible)
				{
					ListGroupHeaderLayout layout = rows.GetGroupHeaderLayout(this.ListColumn.Index);
					Rectangle rectangle;

					switch (element)
					{
						case AccessibleElement.GroupHeaderButton1:
							{
								rectangle = layout.HeaderButton1Bounds;
								break;
							}
						case AccessibleElement.GroupHeaderButton2:
							{
								rectangle = layout.HeaderButton2Bounds;
								break;
							}
						case AccessibleElement.GroupHeaderButton3:
							{
								rectangle = layout.HeaderButton3Bounds;
								break;
							}
						case AccessibleElement.GroupHeaderButton4:
							{
								rectangle = layout.HeaderButton4Bounds;
								break;
							}
						case AccessibleElement.GroupHeaderContent:
							{
								rectangle = layout.contentRectangle;
								break;
							}
						case AccessibleElement.GroupHeaderShowHideButton:
							{
								rectangle = layout.ShowHideBounds;
								break;
							}
						default:
							{
								// The header itself, and any element without its own case, gets
								// the whole header bounds.
								rectangle = layout.bounds;
								break;
							}
					}

					if (!rectangle.IsEmpty)
					{
						// Layout rectangles are in host control client coordinates, and
						// accessibility clients expect screen coordinates.
						return control.RectangleToScreen(rectangle);
					}
				}
			}
			return Rectangle.Empty;
		}
		

		/// <summary>
		/// Starts at 1 for the content child, which always exists. With Button1 and Button3 set,
		/// settings dirty and a visible show/hide button, the count is 1 + 2 + 1 = 4.
		/// </summary>
		internal override int ChildCount()
		{
			int count = 1;
			ListGroupHeaderSettings settings = this.ListColumn.GroupHeaderSettings;
			// Buttons count only when the settings are dirty, which matches the checks in
			// GetAccessibleElement and GetChildIndex.
			if (settings != null && settings.IsDirty())
			{
				if (settings.Button1 != null)
				{
					count = checked(count + 1);
				}
				if (settings.Button2 != null)
				{
					count = checked(count + 1);
				}
				if (settings.Button3 != null)
				{
					count = checked(count + 1);
				}
				if (settings.Button4 != null)
				{
					count = checked(count + 1);
				}
			}
			// The show/hide button is counted whether or not the settings are dirty.
			if (settings != null)
			{
				ShowHideButton showHideButton = settings.ShowHideButton;
				if (showHideButton != null && !showHideButton.SettingsOnly)
				{
					count = checked(count + 1);
				}
			}
			return count;
		}
		

		internal override string GetDefaultAction(int childId, AccessibleElement element, int index)
		{
			if (element == AccessibleElement.GroupHeader || element == AccessibleElement.GroupHeaderContent)
			{
				throw new COMException(null, DISP_E_MEMBERNOTFOUND);
			}
			// The header and content have no default action; buttons get their text from the
			// parent list for this column.
			return this.List.ParentList.ProvideDefaultAction(element, this.ListColumn.Index, -1);
		}
		

		internal override string GetDescription(int childId, AccessibleElement element, int index)
		{
			if (element == AccessibleElement.GroupHeader || element == AccessibleElement.GroupHeaderContent)
			{
				throw new COMException(null, DISP_E_MEMBERNOTFOUND);
			}
			// Needs the parent list as a ListControlAccessible to reach ProvideDescription.
			return ((ListControlAccessible)this.List.ParentList).ProvideDescription(element, this.ListColumn.Index, -1);
		}
		

		/// <summary>
		/// Returns a child index for a point on this column's group header, 0 for the header
		/// itself, or null when the point lies elsewhere or the list is not laid out.
		/// </summary>
		internal override object HitTest(Point point)
		{
			// Without a layout there are no header bounds to test against.
			ListRowManager rows = this.List.RowManager;
			if (!rows.IsLaidOut())
			{
				return null;
			}
			ListHitTest hitTest = rows.HitTestScreenPoint(point);
			// A hit counts only when it is in the group header row and in this column; other
			// columns' headers answer for their own points.
			if (hitTest.Region == ListRegion.GroupHeaderRow && hitTest.MouseCol == this.ListColumn.Index)
			{
				return this.GetChildIndex(hitTest.Element);
			}
			return null;
		}
		

		internal override string GetName(int childId, AccessibleElement element, int index)
		{
			// Unlike the description and default action, a name is supplied for every element, the
			// header and content included.
			return this.List.ParentList.ProvideName(element, this.ListColumn.Index, -1);
		}
		

		internal override AccessibleRole GetRole(int childId, AccessibleElement element, int index)
		{
			// Buttons and the show/hide button all report PushButton.
			switch (element)
			{
				case AccessibleElement.GroupHeader:
					{
						return AccessibleRole.ColumnHeader;
					}
				case AccessibleElement.GroupHeaderContent:
					{
						return AccessibleRole.StaticText;
					}
				default:
					{
						return AccessibleRole.PushButton;
					}
			}
		}
		

		internal override AccessibleStates GetState(int childId, AccessibleElement element, int index)
		{
			ListRowManager rows = this.List.RowManager;
			AccessibleStates states = AccessibleStates.None;
			// Outside this row state the whole header reports Invisible, matching GetLocation, which
			// then returns empty.
			if (rows.IsLaidOut() && rows.GetHostControl() != null && rows.Columns.VisibleCount > 0 && rows.GetColumnHeaders() && rows.GetGroupHeaderHeight() != 0)
			{
				// A Visible column adds no flags; Hidden gives Invisible, and OffScreen gives
				// Invisible plus Offscreen.
				switch (rows.GetColumnVisibility(this.ListColumn.Index))
				{
					case Visibility.Hidden:
						{
							states = AccessibleStates.Invisible;
							break;
						}
					case Visibility.OffScreen:
						{
							states = AccessibleStates.Invisible | AccessibleStates.Offscreen;
							break;
						}
				}
			}
			else
			{
				states = AccessibleStates.Invisible;
			}
			if (element != AccessibleElement.GroupHeader)
			{
				if (element == AccessibleElement.GroupHeaderContent)
				{
					states |= AccessibleStates.ReadOnly;
				}
				else
				{
					// Button states come from the button objects themselves, merged with the
					// column's visibility flags.
					states |= this.GetButtonState(element, states);
				}
			}
			// A child of a visible column that still has no bounds, such as a button with an empty
			// rectangle, is also reported Invisible; the header itself (child 0) is not rechecked.
			if (childId > 0 && (states & AccessibleStates.Invisible) == 0 && this.GetLocation(childId, element, index).IsEmpty)
			{
				states |= AccessibleStates.Invisible;
			}
			return NormalizeStates(states);
		}
		

		/// <summary>
		/// Callers pass only button and show/hide elements; a null button here would throw, so
		/// GetAccessibleElement must not have produced it.
		/// </summary>
		private AccessibleStates GetButtonState(AccessibleElement element, AccessibleStates states)
		{
			ListGroupHeaderSettings settings = this.ListColumn.GroupHeaderSettings;
			switch (element)
			{
				case AccessibleElement.GroupHeaderButton1:
					{
						return settings.Button1.GetAccessibleStates();
					}
				case AccessibleElement.GroupHeaderButton2:
					{
						return settings.Button2.GetAccessibleStates();
					}
				case AccessibleElement.GroupHeaderButton3:
					{
						return settings.Button3.GetAccessibleStates();
					}
				case AccessibleElement.GroupHeaderButton4:
					{
						return settings.Button4.GetAccessibleStates();
					}
				default:
					{
						// A SettingsOnly show/hide button reports Unavailable, otherwise
						// Focusable.
						if ((states & AccessibleStates.Unavailable) == 0 && settings.ShowHideButton.SettingsOnly)
						{
							return AccessibleStates.Unavailable;
						}
						return AccessibleStates.Focusable;
					}
			}
		}
		

		internal override object Navigate(int childId, AccessibleElement element, int index, AccessibleNavigation navigation)
		{
			ListRowManager rows = this.List.RowManager;
			// In right-to-left layout Left and Right are swapped so that a client's visual
			// direction maps to column order.
			if (rows.IsRightToLeft())
			{
				switch (navigation)
				{
					case AccessibleNavigation.Left:
						{
							navigation = AccessibleNavigation.Right;
							break;
						}
					case AccessibleNavigation.Right:
						{
							navigation = AccessibleNavigation.Left;
							break;
						}
				}
			}
			// From the header itself, First and Last child resolve through GetAccessibleElement,
			// and Left/Previous and Right/Next move to neighbouring column group headers.
			if (childId == 0)
			{
				switch (navigation)
				{
					case AccessibleNavigation.FirstChild:
					{
						if (this.ChildCount() > 0)
						{
							element = this.GetAccessibleElement(1, ref index);
							return this.GetChildObject(1, element, index);
						}
						break;
					}
					case AccessibleNavigation.LastChild:
					{
						int count = this.ChildCount();
						if (count > 0)
						{
							element = this.GetAccessibleElement(count, ref index);
							return this.GetChildObject(count, element, index);
						}
						break;
					}
					case AccessibleNavigation.Left:
					case AccessibleNavigation.Previous:
					{
						return this.FindPreviousColumn();
					}
					case AccessibleNavigation.Right:
					case AccessibleNavigation.Next:
					{
						return this.FindNextColumn();
					}
				}
				return null;
			}
			// Children have no vertical neighbours and no children of their own; sideways moves go
			// to the base search, and only once the rows are laid out.
			switch (navigation)
			{
				case AccessibleNavigation.Up:
				case AccessibleNavigation.Down:
				case AccessibleNavigation.FirstChild:
				case AccessibleNavigation.LastChild:
				{
					return null;
				}
				default:
				{
					if (rows.IsLaidOut())
					{
						return base.FindNavigationTarget(navigation, childId);
					}
					return null;
				}
			}
		}
		

		/// <summary>
		/// The owning group header row is the parent in the accessibility tree.
		/// </summary>
		internal override IAccessible ParentAccessible
		{
			get
			{
				return this.List;
			}
		}


		/// <summary>
		/// The child's own accessible object, or its child id when it has none.
		/// </summary>
		private object GetChildObject(int childId, AccessibleElement element, int index)
		{
			// IAccessible lets a simple child be reported by its child id when it has no object of
			// its own.
			IAccessible child = this.GetChild(childId, element, index);
			if (child != null)
			{
				return child;
			}
			return childId;
		}
		

		/// <summary>
		/// Maps a child id to an element by consuming one id per present slot in the fixed order.
		/// With only Button2 and a visible show/hide button, and dirty settings, id 1 gives
		/// Button2, 2 gives content, 3 gives show/hide, and 4 throws E_INVALIDARG.
		/// </summary>
		internal override AccessibleElement GetAccessibleElement(int childId, ref int index)
		{
			if (childId == 0)
			{
				return AccessibleElement.GroupHeader;
			}
			// Shifts ids so that 0 names the first child slot.
			childId = checked(childId - 1);
			ListGroupHeaderSettings settings = this.ListColumn.GroupHeaderSettings;
			if (settings != null && settings.IsDirty())
			{
				if (settings.Button1 != null)
				{
					if (childId == 0)
					{
						return AccessibleElement.GroupHeaderButton1;
					}
					childId = checked(childId - 1);
				}
				if (settings.Button2 != null)
				{
					if (childId == 0)
					{
						return AccessibleElement.GroupHeaderButton2;
					}
					childId = checked(childId - 1);
				}
				if (settings.Button3 != null)
				{
					if (childId == 0)
					{
						return AccessibleElement.GroupHeaderButton3;
					}
					childId = checked(childId - 1);
				}
				if (settings.Button4 != null)
				{
					if (childId == 0)
					{
						return AccessibleElement.GroupHeaderButton4;
					}
					childId = checked(childId - 1);
				}
			}
			if (childId == 0)
			{
				return AccessibleElement.GroupHeaderContent;
			}
			childId = checked(childId - 1);
			if (settings != null)
			{
				ShowHideButton showHideButton = settings.ShowHideButton;
				if (showHideButton != null && !showHideButton.SettingsOnly)
				{
					if (childId == 0)
					{
						return AccessibleElement.GroupHeaderShowHideButton;
					}
					childId = checked(childId - 1);
				}
			}
			throw new COMException(null, E_INVALIDARG);
		}
		

		private AccessibleObjectBase FindPreviousColumn()
		{
			ListRowManager rows = this.List.RowManager;
			ListColumnCollection columns = rows.Columns;
			// With a single visible column there is nothing to move to, and group id 0 is already
			// the first group.
			if (columns.VisibleCount == 1)
			{
				return null;
			}
			int groupId = rows.GetGroupId(this.ListColumn.Index);
			if (groupId == 0)
			{
				return null;
			}
			// Scans leftward by column index for the first column with a smaller group id that has
			// a visible column group, then returns the accessible object of the column fetched by
			// that group id, parented to the same row.
			for (int i = checked(this.ListColumn.Index - 1); i >= 0; i = checked(i - 1))
			{
				int otherGroupId;
				if ((otherGroupId = rows.GetGroupId(i)) < groupId && rows.HasVisibleColumnGroup(i))
				{
					return rows.GetColumn(otherGroupId).GetAccessibleObject(this.List);
				}
			}
			return null;
		}
		

		private AccessibleObjectBase FindNextColumn()
		{
			ListRowManager rows = this.List.RowManager;
			ListColumnCollection columns = rows.Columns;
			int count = columns.VisibleCount;
			if (count == 1)
			{
				return null;
			}
			int groupId = rows.GetGroupId(this.ListColumn.Index);
			// A group id equal to VisibleCount - 1 is treated as the last group; with 4 visible
			// columns, group id 3 returns null.
			if (groupId == checked(count - 1))
			{
				return null;
			}
			int i = checked(this.ListColumn.Index + 1);
			// The scan runs over every column, hidden ones included, and HasVisibleColumnGroup
			// filters them.
			count = columns.Count;
			while (i < count)
			{
				int otherGroupId;
				if ((otherGroupId = rows.GetGroupId(i)) > groupId && rows.HasVisibleColumnGroup(i))
				{
					return rows.GetColumn(otherGroupId).GetAccessibleObject(this.List);
				}
				i = checked(i + 1);
			}
			return null;
		}
		

		/// <summary>
		/// Inverse of GetAccessibleElement for hit-test results, so the same ordering applies; 0 means
		/// the point hit the header itself or a part not exposed as a child.
		/// </summary>
		private int GetChildIndex(ListElement element)
		{
			// Starts at 1 because child 0 is the header itself, and advances past each present
			// button exactly as GetAccessibleElement does.
			int childIndex = 1;
			ListGroupHeaderSettings settings = this.ListColumn.GroupHeaderSettings;
			if (settings != null && settings.IsDirty())
			{
				if (settings.Button1 != null)
				{
					if (element == ListElement.HeaderButton1)
					{
						return childIndex;
					}
					childIndex = checked(childIndex + 1);
				}
				if (settings.Button2 != null)
				{
					if (element == ListElement.HeaderButton2)
					{
						return childIndex;
					}
					childIndex = checked(childIndex + 1);
				}
				if (settings.Button3 != null)
				{
					if (element == ListElement.HeaderButton3)
					{
						return childIndex;
					}
					childIndex = checked(childIndex + 1);
				}
				if (settings.Button4 != null)
				{
					if (element == ListElement.HeaderButton4)
					{
						return childIndex;
					}
					childIndex = checked(childIndex + 1);
				}
			}
			// Content takes the slot after the buttons present, so with no buttons it is child 1.
			if (element == ListElement.Content)
			{
				return childIndex;
			}
			childIndex = checked(childIndex + 1);
			if (settings != null)
			{
				ShowHideButton showHideButton = settings.ShowHideButton;
				// A SettingsOnly show/hide button is not a child, so a hit on it falls through to
				// 0.
				if (showHideButton != null && !showHideButton.SettingsOnly && element == ListElement.ShowHideButton)
				{
					return childIndex;
				}
			}
			return 0;
		}
		
	}
}
