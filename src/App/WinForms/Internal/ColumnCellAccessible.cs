/*
 * Exposes one list cell to accessibility clients as an object whose child id 0 is the cell itself
 * and whose higher ids are its parts: a checked-list check box when this column is the
 * checked-list column, the content, and a cell button when the column has one. Every query reaches
 * the list through the owning row object, which supplies the row manager, the list control and the
 * parent list. The parent list provides names, values, descriptions and default actions, while the
 * row manager supplies layout, visibility, check state and neighbour rows. Navigation builds
 * sibling or neighbouring cell objects from columns and cached row objects.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using Almelix.WinForms.Common;
	using Almelix.WinForms.Drawing;
	using Almelix.WinForms.ListControls;

	internal sealed partial class ColumnCellAccessible : AccessibleObjectBase
	{
		/// <summary>
		/// Owning row object; it is also the parent returned to clients and the route to the row
		/// manager, list control and parent list.
		/// </summary>
		private readonly ListRowAccessible rowAccessible;
		private readonly ListColumn column;
		/// <summary>
		/// Row position passed unchanged to every row-manager and parent-list call for this cell.
		/// </summary>
		private readonly int rowIndex;

		internal ColumnCellAccessible(ListRowAccessible rowAccessible, ListColumn column, int rowIndex)
		{
			this.column = column;
			this.rowAccessible = rowAccessible;
			this.rowIndex = rowIndex;
		}

		/// <summary>
		/// Cell and CellContent have no default action, so they throw a COMException before the
		/// list is prepared or availability is checked.
		/// </summary>
		internal override void DoDefaultAction(int childId, AccessibleElement elementType, int elementIndex)
		{
			if (elementType == AccessibleElement.Cell || elementType == AccessibleElement.CellContent)
			{
				throw new COMException(null, -2147352573);
			}
			this.rowAccessible.ListControl.PrepareAccessibleAction();
			// Runs after PrepareAccessibleAction, so the availability check sees the list after
			// that preparation.
			this.ThrowIfUnavailable(childId, elementType, elementIndex);
			ListRowManager almelixListControlBase = this.rowAccessible.RowManager;
			switch (elementType)
			{
				case AccessibleElement.CellButton:
					// The click is raised with the button's screen rectangle from GetLocation,
					// which is Rectangle.Empty when the button is not laid out and visible.
					almelixListControlBase.RaiseCellButtonClick(this.column.Index, this.rowIndex, this.GetLocation(childId, elementType, elementIndex));
					return;
				case AccessibleElement.CellCheckedListCheckBox:
					// Changes the row's check state through the row manager and tags the change as
					// an accessibility action with no key pressed.
					almelixListControlBase.SetRowCheckState(this.rowIndex, ListUserAction.Accessibility, '0', System.Windows.Forms.Keys.None);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Returns the element's rectangle in screen coordinates, or Rectangle.Empty when the list
		/// is not laid out, has no host control or no columns, the item is not Visible, or the
		/// chosen part rectangle is empty.
		/// </summary>
		internal override System.Drawing.Rectangle GetLocation(int childId, AccessibleElement elementType, int elementIndex)
		{
			ListItemLayout almelixListItemLayout;
			ListRowManager almelixListControlBase = this.rowAccessible.RowManager;
			if (almelixListControlBase.IsLaidOut())
			{
				Control ctl = almelixListControlBase.GetHostControl();
				if (((ctl != null) && (almelixListControlBase.Columns.GetCount() > 0)) && (almelixListControlBase.GetItemVisibility(this.column.Index, this.rowIndex) == Visibility.Visible))
				{
					almelixListItemLayout = almelixListControlBase.GetItemLayout(this.column.Index, this.rowIndex);
					Rectangle rect = new Rectangle();
					AccessibleElement element = elementType;
					switch (element)
					{
						case AccessibleElement.CellButton:
							rect = almelixListItemLayout.CellButtonBounds;
							break;

						case AccessibleElement.CellCheckedListCheckBox:
							rect = almelixListItemLayout.CheckBoxBounds;
							break;

						case AccessibleElement.CellContent:
							rect = almelixListItemLayout.contentRectangle;
							break;

						// Cell, and any other element not listed above, uses the whole item
						// bounds.
						default:
							rect = almelixListItemLayout.bounds;
							break;
					}
					if (!rect.IsEmpty)
					{
						return ctl.RectangleToScreen(rect);
					}
				}
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Counts parts as children: content is always one, and the checked-list check box and the
		/// cell button add one each, so a checked-list column with a button reports 3. This matches
		/// the ids that GetAccessibleElement and GetChildId hand out.
		/// </summary>
		internal override int ChildCount()
		{
			int iCount = 1;
			ListRowManager almelixListControlBase = this.rowAccessible.RowManager;
			if (almelixListControlBase.CheckedList && (this.column.Index == almelixListControlBase.CheckedListCol))
			{
				iCount++;
			}
			if (this.column.CellButton != null)
			{
				iCount++;
			}
			return iCount;
		}

		internal override string GetDefaultAction(int childId, AccessibleElement elementType, int elementIndex)
		{
			if (elementType == AccessibleElement.Cell || elementType == AccessibleElement.CellContent)
			{
				throw new COMException(null, -2147352573);
			}
			return this.rowAccessible.ParentList.ProvideDefaultAction(elementType, this.column.Index, this.rowIndex);
		}

		internal override string GetDescription(int childId, AccessibleElement elementType, int elementIndex)
		{
			// Only the cell button has a description.
			if (elementType != AccessibleElement.CellButton)
			{
				throw new COMException(null, -2147352573);
			}
			return this.rowAccessible.ParentList.ProvideDescription(elementType, this.column.Index, this.rowIndex);
		}

		/// <summary>
		/// Hit-tests the screen point against the whole list and answers only when it lands in the
		/// list rows at this row and column; any other hit, or a list that is not laid out, gives
		/// null.
		/// </summary>
		internal override object HitTest(Point point)
		{
			ListRowManager almelixListControlBase = this.rowAccessible.RowManager;
			if (!almelixListControlBase.IsLaidOut())
			{
				return null;
			}
			ListHitTest almelixListHitTest = almelixListControlBase.HitTestScreenPoint(point);
			if ((almelixListHitTest.Region == ListRegion.ListRows) && ((almelixListHitTest.MouseRow == this.rowIndex) && (almelixListHitTest.MouseCol == this.column.Index)))
			{
				// GetChildId maps the hit part to its child id, or to 0, the cell itself, for
				// parts it does not track.
				return this.GetChildId(almelixListHitTest.Element);
			}
			return null;
		}

		internal override string GetName(int childId, AccessibleElement elementType, int elementIndex)
		{
			return this.rowAccessible.ParentList.ProvideName(elementType, this.column.Index, this.rowIndex);
		}

		/// <summary>
		/// Element types are checked first, so only CellContent and other unlisted elements take
		/// their role from the column's content type.
		/// </summary>
		internal override AccessibleRole GetRole(int childId, AccessibleElement elementType, int elementIndex)
		{
			switch (elementType)
			{
				case AccessibleElement.Cell:
					return AccessibleRole.Cell;

				case AccessibleElement.CellButton:
					return AccessibleRole.PushButton;

				case AccessibleElement.CellCheckedListCheckBox:
					return AccessibleRole.CheckButton;
			}
			switch (this.column.ItemContentType)
			{
				case ContentType.Text:
				case ContentType.StringTranslationList:
					return AccessibleRole.StaticText;

				case ContentType.CheckBox:
					return AccessibleRole.CheckButton;
			}
			// Content of any other content type is reported as a graphic.
			return AccessibleRole.Graphic;
		}

		/// <summary>
		/// Builds states from visibility, then adds part-specific flags. For example, an off-screen
		/// checked check box in an editable list gives Invisible, Offscreen, Checked and Focusable
		/// before NormalizeStates.
		/// </summary>
		internal override AccessibleStates GetState(int childId, AccessibleElement elementType, int elementIndex)
		{
			ListRowManager almelixListControlBase = this.rowAccessible.RowManager;
			AccessibleStates states = AccessibleStates.None;
			if (almelixListControlBase.IsLaidOut() && ((almelixListControlBase.GetHostControl() != null) && (almelixListControlBase.Columns.GetCount() > 0)))
			{
				Visibility visibility = almelixListControlBase.GetItemVisibility(this.column.Index, this.rowIndex);
				// Visible leaves the states empty at this point.
				switch (visibility)
				{
					case Visibility.Hidden:
						states = AccessibleStates.Invisible;
						break;

					case Visibility.OffScreen:
						states = AccessibleStates.Invisible | AccessibleStates.Offscreen;
						break;
				}
			}
			else
			{
				// A list that is not laid out, has no host control or has no columns reports the
				// cell as invisible.
				states = AccessibleStates.Invisible;
			}
			switch (elementType)
			{
				case AccessibleElement.CellButton:
					states |= AccessibleStates.Focusable;
					break;

				case AccessibleElement.CellCheckedListCheckBox:
				{
					CheckState cs = almelixListControlBase.GetCheckState(this.rowIndex);
					switch (cs)
					{
						case CheckState.Checked:
							states |= AccessibleStates.Checked;
							break;

						case CheckState.Indeterminate:
							states |= AccessibleStates.Mixed;
							break;
					}
					// A read-only list marks the check box ReadOnly and leaves out Focusable.
					if (almelixListControlBase.ReadOnly)
					{
						states |= AccessibleStates.ReadOnly;
						break;
					}
					states |= AccessibleStates.Focusable;
					break;
				}
				case AccessibleElement.CellContent:
					states |= AccessibleStates.ReadOnly;
					break;
			}
			// A child part whose location comes back empty is marked Invisible even when the cell
			// itself counts as visible.
			if (((childId > 0) && ((states & AccessibleStates.Invisible) == AccessibleStates.None)) && this.GetLocation(childId, elementType, elementIndex).IsEmpty)
			{
				states |= AccessibleStates.Invisible;
			}
			return AccessibleObjectBase.NormalizeStates(states);
		}

		internal override string GetValue(int childId, AccessibleElement elementType, int elementIndex)
		{
			// Only the whole cell has a value; every part throws a COMException.
			if (elementType != AccessibleElement.Cell)
			{
				throw new COMException(null, -2147352573);
			}
			return this.rowAccessible.ParentList.ProvideValue(elementType, this.column.Index, this.rowIndex);
		}

		internal override object Navigate(int childId, AccessibleElement elementType, int elementIndex, AccessibleNavigation navigation)
		{
			ListRowManager almelixListControlBase = this.rowAccessible.RowManager;
			// In right-to-left layout, Left and Right swap so they follow what is shown on screen.
			if (almelixListControlBase.IsRightToLeft())
			{
				switch (navigation)
				{
					case AccessibleNavigation.Left:
						navigation = AccessibleNavigation.Right;
						break;

					case AccessibleNavigation.Right:
						navigation = AccessibleNavigation.Left;
						break;
				}
			}
			switch (childId)
			{
				case 0:
					switch (navigation)
					{
						// Child ids start at 1, so the first child is 1 and the last equals
						// ChildCount.
						case AccessibleNavigation.FirstChild:
							return 1;

						case AccessibleNavigation.LastChild:
							return this.ChildCount();

						case AccessibleNavigation.Up:
							return this.GetCellAbove();

						case AccessibleNavigation.Down:
							return this.GetCellBelow();

						// Left and Right pass true, so they may wrap into the neighbouring visible
						// row; Previous and Next pass false and stay in this row.
						case AccessibleNavigation.Left:
							return this.GetPreviousCell(true);

						case AccessibleNavigation.Previous:
							return this.GetPreviousCell(false);

						case AccessibleNavigation.Right:
							return this.GetNextCell(true);

						case AccessibleNavigation.Next:
							return this.GetNextCell(false);
					}
					// Any other navigation on the cell itself is handled like Next.
					return this.GetNextCell(false);

				default:
					// A part has no children and no vertical neighbours, so those moves return
					// null; the remaining moves go to FindNavigationTarget once the list is laid
					// out.
					switch (navigation)
					{
						case AccessibleNavigation.Up:
						case AccessibleNavigation.Down:
						case AccessibleNavigation.FirstChild:
						case AccessibleNavigation.LastChild:
							return null;
					}
					if (!almelixListControlBase.IsLaidOut())
					{
						return null;
					}
					return this.FindNavigationTarget(navigation, childId);
			}
		}

		internal override Accessibility.IAccessible ParentAccessible
		{
			get
			{
				return this.rowAccessible;
			}
		}

		/// <summary>
		/// Maps a child index to an element type, using the same order as ChildCount and
		/// GetChildId: 0 is the cell, then the optional check box, then the content, then the
		/// optional button. An index beyond these throws a COMException.
		/// </summary>
		internal override AccessibleElement GetAccessibleElement(int index, ref int elementIndex)
		{
			if (index == 0)
			{
				return AccessibleElement.Cell;
			}
			index--;
			ListControlBase almelixListControlBase = this.rowAccessible.ListControl;
			if (almelixListControlBase.CheckedList && (this.column.Index == almelixListControlBase.CheckedListCol))
			{
				if (index == 0)
				{
					return AccessibleElement.CellCheckedListCheckBox;
				}
				index--;
			}
			if (index == 0)
			{
				return AccessibleElement.CellContent;
			}
			index--;
			if ((this.column.CellButton != null) && (index == 0))
			{
				return AccessibleElement.CellButton;
			}
			throw new COMException(null, -2147024809);
		}

		/// <summary>
		/// Looks left in this row for the nearest column for which IsRowRendered is true. With wrap
		/// set and a row above, it takes the last such column in the nearest visible row found from
		/// rowIndex - 1 downward.
		/// </summary>
		private AccessibleObjectBase GetPreviousCell(bool wrap)
		{
			ListControlBase almelixListControlBase = this.rowAccessible.ListControl;
			ListRowManager almelixListColumnControl = almelixListControlBase.GetRowManager();
			ListColumnCollection almelixListColumnCollection = almelixListColumnControl.Columns;
			int iPropertiesColumnCount = almelixListColumnCollection.GetCount();
			int i;
			for (i = this.column.Index - 1; i >= 0; i--)
			{
				if (almelixListColumnControl.IsRowRendered(i))
				{
					return almelixListColumnControl.GetColumn(i).GetAccessibleObject(this.rowAccessible, this.rowIndex);
				}
			}
			if ((wrap && (almelixListColumnControl.TotalRows() > 0)) && (this.rowIndex > 0))
			{
				if (almelixListColumnCollection.GetCount() > 1)
				{
					// When no column qualifies, the loop leaves i at -1, so the check below gives
					// up and null is returned.
					for (i = iPropertiesColumnCount - 1; i >= 0; i--)
					{
						if (almelixListColumnControl.IsRowRendered(i))
						{
							break;
						}
					}
				}
				else
				{
					// A single-column list keeps this column for the wrapped row.
					i = this.column.Index;
				}
				if (i != -1)
				{
					int otherRow = almelixListColumnControl.FindNthVisibleRow(this.rowIndex - 1, 1);
					if (otherRow != -1)
					{
						// The row object for the other row comes from the row manager's cache, so
						// the new cell is parented under that row and not under this one.
						ListRowAccessible adapter = almelixListColumnControl.GetCachedItem(this.rowAccessible.ParentList, otherRow);
						return almelixListColumnControl.GetColumn(i).GetAccessibleObject(adapter, otherRow);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the same column's cell in the nearest visible row found from rowIndex + 1, or
		/// null on the last row, when there are no columns or rows, or when no visible row is
		/// found.
		/// </summary>
		private AccessibleObjectBase GetCellBelow()
		{
			ListControlBase almelixListControlBase = this.rowAccessible.ListControl;
			ListRowManager almelixListColumnControl = almelixListControlBase.GetRowManager();
			if (((almelixListColumnControl.Columns.GetCount() > 0) && (almelixListColumnControl.TotalRows() > 0)) && (this.rowIndex < (almelixListColumnControl.TotalRows() - 1)))
			{
				int otherRow = almelixListColumnControl.FindNthVisibleRow(this.rowIndex + 1, 1);
				if (otherRow != -1)
				{
					ListRowAccessible adapter = almelixListColumnControl.GetCachedItem(this.rowAccessible.ParentList, otherRow);
					return this.column.GetAccessibleObject(adapter, otherRow);
				}
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetPreviousCell: looks right in this row first, then with wrap set moves to
		/// the first qualifying column of the next visible row. The loop at 412 has no break target
		/// of -1, so an unmatched search leaves i equal to the column count.
		/// </summary>
		private AccessibleObjectBase GetNextCell(bool wrap)
		{
			ListControlBase almelixListControlBase = this.rowAccessible.ListControl;
			ListRowManager almelixListColumnControl = almelixListControlBase.GetRowManager();
			ListColumnCollection almelixListColumnCollection = almelixListColumnControl.Columns;
			int iPropertiesColumnCount = almelixListColumnCollection.GetCount();
			int i;
			for (i = this.column.Index + 1; i < iPropertiesColumnCount; i++)
			{
				if (almelixListColumnControl.IsRowRendered(i))
				{
					return almelixListColumnControl.GetColumn(i).GetAccessibleObject(this.rowAccessible, this.rowIndex);
				}
			}
			if ((wrap && (almelixListColumnControl.TotalRows() > 0)) && (this.rowIndex < (almelixListColumnControl.TotalRows() - 1)))
			{
				if (almelixListColumnCollection.GetCount() > 1)
				{
					for (i = 0; i < iPropertiesColumnCount; i++)
					{
						if (almelixListColumnControl.IsRowRendered(i))
						{
							break;
						}
					}
				}
				else
				{
					i = this.column.Index;
				}
				if (i != -1)
				{
					int otherRow = almelixListColumnControl.FindNthVisibleRow(this.rowIndex + 1, 1);
					if (otherRow != -1)
					{
						ListRowAccessible adapter = almelixListColumnControl.GetCachedItem(this.rowAccessible.ParentList, otherRow);
						return almelixListColumnControl.GetColumn(i).GetAccessibleObject(adapter, otherRow);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetCellBelow, looking from rowIndex - 1 and returning null on the first row.
		/// </summary>
		private AccessibleObjectBase GetCellAbove()
		{
			ListControlBase almelixListControlBase = this.rowAccessible.ListControl;
			ListRowManager almelixListColumnControl = almelixListControlBase.GetRowManager();
			if (((almelixListColumnControl.Columns.GetCount() > 0) && (almelixListColumnControl.TotalRows() > 0)) && (this.rowIndex > 0))
			{
				int otherRow = almelixListColumnControl.FindNthVisibleRow(this.rowIndex - 1, 1);
				if (otherRow != -1)
				{
					ListRowAccessible adapter = almelixListColumnControl.GetCachedItem(this.rowAccessible.ParentList, otherRow);
					return this.column.GetAccessibleObject(adapter, otherRow);
				}
			}
			return null;
		}

		/// <summary>
		/// Turns a hit-tested element into a child id using the order of GetAccessibleElement. For
		/// example, in a checked-list column the check box is 1, the content 2 and a button 3. Any
		/// other element returns 0, the cell itself.
		/// </summary>
		private int GetChildId(ListElement element)
		{
			int iCount = 1;
			ListControlBase almelixListControlBase = this.rowAccessible.ListControl;
			if (almelixListControlBase.CheckedList && (this.column.Index == almelixListControlBase.CheckedListCol))
			{
				if (element == ListElement.CheckedListCheckBox)
				{
					return iCount;
				}
				iCount++;
			}
			if (element == ListElement.Content)
			{
				return iCount;
			}
			iCount++;
			if ((this.column.CellButton != null) && (element == ListElement.CellButton))
			{
				return iCount;
			}
			return 0;
		}
	}
}
