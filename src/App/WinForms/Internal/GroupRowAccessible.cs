using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Accessibility;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/*
	 * This class provides an accessible object for a group header row and its
	 * accessible children.
	 */
	internal sealed class GroupRowAccessible : ListAccessibleBase
	{
		internal GroupRowAccessible(ListAccessible owner) : base(owner)
		{
		}

		/* 
         * Gets the location of the visible portion of the group header row, if any.
         * (IAccessible method implementation.)
         */
		internal override Rectangle GetLocation(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);

			ListRowManager rows = base.RowManager;
			// Bounds are only given once the list is laid out, with the column headers shown and a
			// nonzero group header height. At least one column and a hosting control are also
			// needed. Otherwise the row is treated as off-screen.
			if (rows.IsLaidOut() && rows.GetColumnHeaders() && rows.GetGroupHeaderHeight() != 0)
			{
				Control control;
				if ((control = rows.GetHostControl()) != null && rows.Columns.GetCount() > 0)
				{
					System.Drawing.Rectangle bounds = rows.GetGroupHeaderBounds();
					if (!bounds.IsEmpty)
						return control.RectangleToScreen(bounds);
				}
			}
			return Rectangle.Empty;
		}

		internal override IAccessible GetChild(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			// Child ids are 1-based, so child 1 is column 0. Range checking comes from
			// GetAccessibleElement, which runs first in the entry points.
			return base.Columns.GetColumn(checked(childId - 1)).GetAccessibleObject(this);
		}

		internal override int ChildCount()
		{
			return base.Columns.GetCount();
		}

		/*
		 * Retrieves the object at the specified location, if any.
		 * (IAccessible method implementation.)
		 */
		internal override object HitTest(Point point)
		{
			ListRowManager rows = base.RowManager;
			if (!rows.IsLaidOut())
				return null;
			ListHitTest hitTest = rows.HitTestScreenPoint(point);
			// Only hits inside the group header row map to a column cell; any other region returns
			// null, which the caller reports as S_FALSE.
			if (hitTest.Region == ListRegion.GroupHeaderRow)
				return rows.GetColumn(hitTest.MouseCol).GetAccessibleObject(this);
			return null;
		}

		/*
		 * Gets the navigation target based on the specified flag, relative to the
		 * group header row. Returns null if there is no target for the specified flag.
		 * (IAccessible method implementation.)
		 */
		internal override object Navigate(int childId, Almelix.WinForms.Common.AccessibleElement element, int index, AccessibleNavigation navigation)
		{
			if (childId != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			switch (navigation)
			{
				case AccessibleNavigation.FirstChild:
				{
					ListColumnCollection columns = base.Columns;
					if (columns.GetCount() > 0)
						return columns.GetColumn(0).GetAccessibleObject(this);
					return null;
				}
				case AccessibleNavigation.LastChild:
				{
					ListColumnCollection columns			= base.Columns;
					int columnCount							= columns.GetCount();
					if (columnCount > 0)
						return columns.GetColumn(checked(columnCount - 1)).GetAccessibleObject(this);
					return null;
				}
				case AccessibleNavigation.Next:
				case AccessibleNavigation.Down:
					return base.ParentList.GetNextChild(ColumnAlignment.Left, -1);
				default:
					return null;
			}
		}

		/* 
         * Gets the element for the specified child id: the group header row itself for
         * id 0, otherwise a group header cell. Throws if the id is out of range.
         */
		internal override Almelix.WinForms.Common.AccessibleElement GetAccessibleElement(int childId, ref int index)
		{
			if (childId == 0)
				return Almelix.WinForms.Common.AccessibleElement.GroupHeaderRow;
			// Ids from 1 to the column count are header cells; larger ids are rejected here before
			// any member uses them.
			if (childId > base.Columns.GetCount())
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			return Almelix.WinForms.Common.AccessibleElement.GroupHeader;
		}

		/*
		 * Gets the name of the group header row.
		 * (IAccessible method implementation)
		 */
		internal override string GetName(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			return base.ParentList.ProvideName(element, -1, -1);
		}

		/*
		 * Gets the accessibility role for the control or the item whose acc. object is this.
		 * (IAccessible method implementation.)
		 */
		internal override AccessibleRole GetRole(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			return AccessibleRole.Row;
		}

		/*
		 * Gets the accessibility state for the control or the item whose acc. object is this.
		 * (IAccessible method implementation.)
		 */
		internal override AccessibleStates GetState(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			AccessibleStates states = AccessibleStates.None;

			// An empty location is the same as the row not being shown, so visibility follows
			// GetLocation.
			if (this.GetLocation(childId, element, index).IsEmpty)
				states |= AccessibleStates.Invisible;
			return AccessibleObjectBase.NormalizeStates(states);
		}
	}
}
