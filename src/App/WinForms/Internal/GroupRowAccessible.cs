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
		internal GroupRowAccessible(ListAccessible A_0) : base(A_0)
		{
		}

		/* 
         * Gets the location of the visible portion of the group header row, if any.
         * (IAccessible method implementation.)
         */
		internal override Rectangle GetLocation(int A_0, Almelix.WinForms.Common.AccessibleElement A_1, int A_2)
		{
			if (A_0 != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);

			ListRowManager ht = base.RowManager;
			// Bounds are only given once the list is laid out, with the column headers shown and a
			// nonzero group header height. At least one column and a hosting control are also
			// needed. Otherwise the row is treated as off-screen.
			if (ht.IsLaidOut() && ht.GetColumnHeaders() && ht.GetGroupHeaderHeight() != 0)
			{
				Control ia;
				if ((ia = ht.GetHostControl()) != null && ht.Columns.GetCount() > 0)
				{
					System.Drawing.Rectangle id = ht.GetGroupHeaderBounds();
					if (!id.IsEmpty)
						return ia.RectangleToScreen(id);
				}
			}
			return Rectangle.Empty;
		}

		internal override IAccessible GetChild(int A_0, Almelix.WinForms.Common.AccessibleElement A_1, int A_2)
		{
			// Child ids are 1-based, so child 1 is column 0. Range checking comes from
			// GetAccessibleElement, which runs first in the entry points.
			return base.Columns.GetColumn(checked(A_0 - 1)).GetAccessibleObject(this);
		}

		internal override int ChildCount()
		{
			return base.Columns.GetCount();
		}

		/*
		 * Retrieves the object at the specified location, if any.
		 * (IAccessible method implementation.)
		 */
		internal override object HitTest(Point A_0)
		{
			ListRowManager ht = base.RowManager;
			if (!ht.IsLaidOut())
				return null;
			ListHitTest ia = ht.HitTestScreenPoint(A_0);
			// Only hits inside the group header row map to a column cell; any other region returns
			// null, which the caller reports as S_FALSE.
			if (ia.Region == ListRegion.GroupHeaderRow)
				return ht.GetColumn(ia.MouseCol).GetAccessibleObject(this);
			return null;
		}

		/*
		 * Gets the navigation target based on the specified flag, relative to the
		 * group header row. Returns null if there is no target for the specified flag.
		 * (IAccessible method implementation.)
		 */
		internal override object Navigate(int A_0, Almelix.WinForms.Common.AccessibleElement A_1, int A_2, AccessibleNavigation A_3)
		{
			if (A_0 != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			switch (A_3)
			{
				case AccessibleNavigation.FirstChild:
				{
					ListColumnCollection ia = base.Columns;
					if (ia.GetCount() > 0)
						return ia.GetColumn(0).GetAccessibleObject(this);
					return null;
				}
				case AccessibleNavigation.LastChild:
				{
					ListColumnCollection ia			= base.Columns;
					int id							= ia.GetCount();
					if (id > 0)
						return ia.GetColumn(checked(id - 1)).GetAccessibleObject(this);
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
		internal override Almelix.WinForms.Common.AccessibleElement GetAccessibleElement(int A_0, ref int A_1)
		{
			if (A_0 == 0)
				return Almelix.WinForms.Common.AccessibleElement.GroupHeaderRow;
			// Ids from 1 to the column count are header cells; larger ids are rejected here before
			// any member uses them.
			if (A_0 > base.Columns.GetCount())
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			return Almelix.WinForms.Common.AccessibleElement.GroupHeader;
		}

		/*
		 * Gets the name of the group header row.
		 * (IAccessible method implementation)
		 */
		internal override string GetName(int A_0, Almelix.WinForms.Common.AccessibleElement A_1, int A_2)
		{
			if (A_0 != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			return base.ParentList.ProvideName(A_1, -1, -1);
		}

		/*
		 * Gets the accessibility role for the control or the item whose acc. object is this.
		 * (IAccessible method implementation.)
		 */
		internal override AccessibleRole GetRole(int A_0, Almelix.WinForms.Common.AccessibleElement A_1, int A_2)
		{
			if (A_0 != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			return AccessibleRole.Row;
		}

		/*
		 * Gets the accessibility state for the control or the item whose acc. object is this.
		 * (IAccessible method implementation.)
		 */
		internal override AccessibleStates GetState(int A_0, Almelix.WinForms.Common.AccessibleElement A_1, int A_2)
		{
			if (A_0 != 0)
				throw new COMException(null, AccessibleObjectBase.E_INVALIDARG);
			AccessibleStates ht = AccessibleStates.None;

			// An empty location is the same as the row not being shown, so visibility follows
			// GetLocation.
			if (this.GetLocation(A_0, A_1, A_2).IsEmpty)
				ht |= AccessibleStates.Invisible;
			return AccessibleObjectBase.NormalizeStates(ht);
		}
	}
}
