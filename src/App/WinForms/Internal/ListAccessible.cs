/*
 * Exposes a list control as an accessible table, either a standalone itList or the drop-down list
 * of an itCombo. Its children are an optional group header row, an optional header row, one object
 * per row, and the vertical and horizontal scroll bars. GetElement computes the child-id layout
 * and must match ChildCount, since both follow the ListRowManager's column, header and row counts.
 * NavigateElement, GetNextChild and GetPreviousChild walk that same order. When comboAccessible is
 * set, the combo object is the parent and the description and keyboard shortcut are refused.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	internal sealed partial class ListAccessible : ListControlAccessible
	{
		/// <summary>
		/// Null for a standalone list and set only by the combo constructor. Whether it is null
		/// decides the parent and whether description and shortcut are refused.
		/// </summary>
		private readonly ComboBoxAccessible comboAccessible;

		/// <summary>
		/// Child objects, each created on first use by its property below and reused afterwards.
		/// </summary>
		private GroupRowAccessible groupHeaderAccessible;
		private ListHeaderAccessible headerAccessible;
		/// <summary>
		/// Both scroll bars share one class; the constructor flag is true for the vertical bar and
		/// false for the horizontal one.
		/// </summary>
		private ScrollButtonAccessible hScrollAccessible;
		private ScrollButtonAccessible vScrollAccessible;
		private SelectedRowsAccessible selectionAccessible;

		/// <summary>
		/// Standalone list: the list control is the owner and comboAccessible stays null.
		/// </summary>
		internal ListAccessible(Almelix.WinForms.ListControls.itList list) : base(list)
		{
		}

		/// <summary>
		/// Drop-down list of a combo: the combo control is the owner, so ListControl and Rows read
		/// the combo's own row manager.
		/// </summary>
		internal ListAccessible(ComboBoxAccessible combo) : base(combo.Combo)
		{
			this.comboAccessible = combo;
		}

		/// <summary>
		/// Only in Auto focus mode does this return a child: the cached object of the current row,
		/// or 0 for the list itself when CurrentRow is -1. Other modes give null.
		/// </summary>
		internal override object FocusedChild
		{
			get
			{
				ListRowManager rows = this.Rows;
				if (rows.GetFocusMode() == ScrollMode.Auto)
				{
					int row = rows.CurrentRow();
					if (row != -1)
					{
						return rows.GetCachedItem(this, row);
					}
					return 0;
				}
				return null;
			}
		}

		/// <summary>
		/// Rows.Bounds() is relative to the control from GetHostControl, so that control converts
		/// it to screen coordinates. A missing host, no layout, or empty bounds give Empty.
		/// </summary>
		internal override System.Drawing.Rectangle GetBounds(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			ListRowManager rows = this.Rows;
			if (rows.IsLaidOut())
			{
				System.Windows.Forms.Control control;
				if ((control = rows.GetHostControl()) != null)
				{
					System.Drawing.Rectangle bounds = rows.Bounds();
					if (!bounds.IsEmpty)
					{
						return control.RectangleToScreen(bounds);
					}
				}
			}
			return System.Drawing.Rectangle.Empty;
		}

		/// <summary>
		/// Row objects come from the row manager's cache by index. Any element not named above,
		/// VScroll included, gets the vertical scroll-bar object.
		/// </summary>
		internal override Accessibility.IAccessible GetChild(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			ListRowManager rows;
			Almelix.WinForms.Common.AccessibleElement kind = element;
			switch (kind)
			{
				case Almelix.WinForms.Common.AccessibleElement.GroupHeaderRow:
				{
					return this.GroupHeaderAccessible;
				}
				case Almelix.WinForms.Common.AccessibleElement.HeaderRow:
				{
					return this.HeaderAccessible;
				}
				case Almelix.WinForms.Common.AccessibleElement.Row:
				{
					rows = this.Rows;
					return rows.GetCachedItem(this, index);
				}
				case Almelix.WinForms.Common.AccessibleElement.HScroll:
				{
					return this.HScrollAccessible;
				}
				default:
				{
					return this.VScrollAccessible;
				}
			}
		}

		/// <summary>
		/// Starts at 2 for the two scroll-bar slots, which are counted even with no columns. Header
		/// rows and data rows count only when a column is visible. For example, visible columns
		/// with headers on, group columns with a non-zero group header height, a non-zero header
		/// height and 5 rows give 2 + 1 + 1 + 5 = 9.
		/// </summary>
		internal override int ChildCount()
		{
			Almelix.WinForms.ListControls.ListControlBase list = this.ListControl;
			// Returns 0 when IsDesignMode is true, and GetElement then rejects every
			// child id.
			if (list.IsDesignMode())
			{
				return 0;
			}
			ListRowManager rows = list.GetRowManager();
			int count = 2;
			Almelix.WinForms.ListControls.ListColumnCollection columns = rows.Columns;
			if (columns.VisibleColumnCount() > 0)
			{
				if (rows.GetColumnHeaders())
				{
					if (columns.GroupColumnCount() > 0 && rows.GetGroupHeaderHeight() != 0)
					{
						count = checked(count + 1);
					}
					if (rows.GetHeaderHeight() != 0)
					{
						count = checked(count + 1);
					}
				}
				// A row count that would push the total past int.MaxValue throws OverflowException
				// instead of wrapping.
				count = checked(count + rows.TotalRows());
			}
			return count;
		}

		/// <summary>
		/// A list inside a combo has no description of its own and throws; a standalone list takes
		/// the base description.
		/// </summary>
		internal override string ReadDescription(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (comboAccessible != null)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			return base.ProvideDescription(element, -1, -1);
		}

		/// <summary>
		/// Header and row regions resolve to the accessible object of the column under the point,
		/// created under the group header, header or row object. Border and unused areas give 0 for
		/// the list itself, and any other region, or a list that is not laid out, gives null.
		/// </summary>
		internal override object HitTestObject(System.Drawing.Point point)
		{
			ListRowManager rows = this.Rows;
			if (!rows.IsLaidOut())
			{
				return null;
			}
			Almelix.WinForms.ListControls.ListHitTest hit = rows.HitTestScreenPoint(point);
			switch (hit.Region)
			{
				case ListRegion.GroupHeaderRow:
				{
					GroupRowAccessible groupHeader = this.GroupHeaderAccessible;
					return rows.GetColumn(hit.MouseCol).GetAccessibleObject(groupHeader);
				}
				case ListRegion.HeaderRow:
				{
					ListHeaderAccessible header = this.HeaderAccessible;
					return rows.GetColumn(hit.MouseCol).GetAccessibleObject(header);
				}
				case ListRegion.ListRows:
				{
					// The row object is fetched first so the column's cell object can be made
					// under it, with the row index passed alongside.
					ListRowAccessible row = rows.GetCachedItem(this, hit.MouseRow);
					return rows.GetColumn(hit.MouseCol).GetAccessibleObject(row, hit.MouseRow);
				}
				case ListRegion.HScroll:
				{
					return this.HScrollAccessible;
				}
				case ListRegion.VScroll:
				{
					return this.VScrollAccessible;
				}
				case ListRegion.ListBorder:
				case ListRegion.ListUnused:
				{
					return 0;
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Builds the same menu-key-plus-mnemonic text as the combo's own shortcut, but a list
		/// inside a combo refuses the request.
		/// </summary>
		internal override string ReadKeyboardShortcut(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (comboAccessible != null)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			char mnemonic = Almelix.WinForms.Common.AccessibilityProvider.GetMnemonic(this.ListControl);
			if (mnemonic != 0)
			{
				return NativeMethods.GetKeyName(System.Windows.Forms.Keys.Menu) + '+' + mnemonic;
			}
			return null;
		}

		internal override string GetName(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			return this.ProvideName(element, -1, -1);
		}

		internal override System.Windows.Forms.AccessibleRole GetRole(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			// Table is returned regardless of whether the owner is a combo or a standalone list.
			return System.Windows.Forms.AccessibleRole.Table;
		}

		/// <summary>
		/// Applies the same rules as the combo's state: Invisible alone when hidden, Unavailable
		/// when disabled, otherwise Focusable with Busy and Focused as they apply. Invisible is
		/// also added when GetBounds is empty.
		/// </summary>
		internal override System.Windows.Forms.AccessibleStates GetState(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			Almelix.WinForms.ListControls.ListControlBase list = this.ListControl;
			System.Windows.Forms.AccessibleStates states = System.Windows.Forms.AccessibleStates.None;
			if (list.Visible)
			{
				if (list.Enabled)
				{
					if (!list.CanRepaint())
					{
						states |= System.Windows.Forms.AccessibleStates.Busy;
					}
					states |= System.Windows.Forms.AccessibleStates.Focusable;
					if (list.Focused)
					{
						states |= System.Windows.Forms.AccessibleStates.Focused;
					}
				}
				else
				{
					states |= System.Windows.Forms.AccessibleStates.Unavailable;
				}
			}
			else
			{
				states = System.Windows.Forms.AccessibleStates.Invisible;
			}
			if ((states & System.Windows.Forms.AccessibleStates.Invisible) == 0)
			{
				if (this.GetBounds(childId, element, index).IsEmpty)
				{
					states |= System.Windows.Forms.AccessibleStates.Invisible;
				}
			}
			return AccessibleObjectBase.NormalizeStates(states);
		}

		/// <summary>
		/// Returns null until IsLayoutReadyCore is true. FirstChild is id 1 and LastChild is id
		/// ChildCount, both resolved through GetElement and GetChildObject; in the 9-child example
		/// these are the group header and the horizontal scroll bar.
		/// </summary>
		internal override object NavigateElement(int childId, Almelix.WinForms.Common.AccessibleElement element, int index, System.Windows.Forms.AccessibleNavigation navigation)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			Almelix.WinForms.ListControls.ListControlBase list = this.ListControl;
			if (!list.IsLayoutReadyCore())
			{
				return null;
			}
			int count;
			System.Windows.Forms.AccessibleNavigation direction = navigation;
			switch (direction)
			{
				case System.Windows.Forms.AccessibleNavigation.FirstChild:
				{
					// Guards the design-mode case, where ChildCount is 0 and GetElement would
					// throw.
					if (this.ChildCount() > 0)
					{
						element = this.GetElement(1, ref index);
						return this.GetChildObject(1, element, index);
					}
					return null;
				}
				case System.Windows.Forms.AccessibleNavigation.LastChild:
				{
					count = this.ChildCount();
					if (count > 0)
					{
						// ChildCount leaves out id 0, so the count itself is the last valid id.
						element = this.GetElement(count, ref index);
						return this.GetChildObject(count, element, index);
					}
					return null;
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// The combo accessible when this list belongs to a combo, otherwise the base parent.
		/// </summary>
		internal override Accessibility.IAccessible ParentAccessible
		{
			get
			{
				if (this.comboAccessible == null)
				{
					return base.ParentAccessible;
				}
				return this.comboAccessible;
			}
		}

		/// <summary>
		/// Like the combo: an exact TakeFocus focuses the list if it is unfocused and focusable,
		/// and other flags throw.
		/// </summary>
		internal override void SelectElement(int childId, Almelix.WinForms.Common.AccessibleElement element, int index, System.Windows.Forms.AccessibleSelection selection)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (selection == System.Windows.Forms.AccessibleSelection.TakeFocus)
			{
				Almelix.WinForms.ListControls.ListControlBase list = this.ListControl;
				if (!list.Focused && list.CanFocus)
				{
					list.Focus();
				}
				return;
			}
			throw new System.Runtime.InteropServices.COMException(null, 1);
		}

		/// <summary>
		/// Null when no rows are selected. Otherwise a single SelectedRowsAccessible, created on
		/// first need and reused as the selection changes.
		/// </summary>
		internal override object Selection
		{
			get
			{
				if (this.Rows.GetSelectedCount() > 0)
				{
					if (selectionAccessible == null)
					{
						selectionAccessible = new SelectedRowsAccessible(this);
					}
					return selectionAccessible;
				}
				return null;
			}
		}

		/// <summary>
		/// Counts down through the slots in the order ChildCount adds them, and a row sets index to
		/// its row number. In the 9-child example, id 1 is the group header, 2 the header, 3 to 7
		/// are rows 0 to 4, 8 is the vertical and 9 the horizontal scroll bar. Tracing id 8: it is
		/// 7 after the first step, 6 past the group header and 5 past the header; 5 is not below 5
		/// rows, so 5 - 5 = 0, which is VScroll.
		/// </summary>
		internal override Almelix.WinForms.Common.AccessibleElement GetElement(int childId, ref int index)
		{
			if (childId == 0)
			{
				return Almelix.WinForms.Common.AccessibleElement.List;
			}
			childId = checked(childId - 1);
			Almelix.WinForms.ListControls.ListControlBase list = this.ListControl;
			if (list.IsDesignMode())
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			ListRowManager rows = list.GetRowManager();
			Almelix.WinForms.ListControls.ListColumnCollection columns = rows.Columns;
			if (columns.VisibleColumnCount() > 0)
			{
				if (rows.GetColumnHeaders())
				{
					if (columns.GroupColumnCount() > 0 && rows.GetGroupHeaderHeight() != 0)
					{
						if (childId == 0)
						{
							return Almelix.WinForms.Common.AccessibleElement.GroupHeaderRow;
						}
						childId = checked(childId - 1);
					}
					if (rows.GetHeaderHeight() != 0)
					{
						if (childId == 0)
						{
							return Almelix.WinForms.Common.AccessibleElement.HeaderRow;
						}
						childId = checked(childId - 1);
					}
				}
				// The childId >= 0 test keeps a negative id out of the row range; such an id then
				// falls through to the final throw.
				if (childId >= 0 && childId < rows.TotalRows())
				{
					index = childId;
					return Almelix.WinForms.Common.AccessibleElement.Row;
				}
				childId = checked(childId - rows.TotalRows());
			}
			if (childId == 0)
			{
				return Almelix.WinForms.Common.AccessibleElement.VScroll;
			}
			childId = checked(childId - 1);
			if (childId == 0)
			{
				return Almelix.WinForms.Common.AccessibleElement.HScroll;
			}
			throw new System.Runtime.InteropServices.COMException(null, -2147024809);
		}

		internal Almelix.WinForms.ListControls.ListColumnCollection Columns
		{
			get
			{
				return (Owner as Almelix.WinForms.ListControls.ListControlBase).Columns;
			}
		}

		internal Almelix.WinForms.ListControls.ListControlBase ListControl
		{
			get
			{
				return Owner as Almelix.WinForms.ListControls.ListControlBase;
			}
		}

		internal ListRowManager Rows
		{
			get
			{
				return (Owner as Almelix.WinForms.ListControls.ListControlBase).GetRowManager();
			}
		}

		/// <summary>
		/// Finds the child after a position given by part, compared as an integer rank, and row. A
		/// rank below 1 can move to the header row, up to 2 to the next visible row, below 3 to the
		/// vertical and below 4 to the horizontal scroll bar, each only if present. The group
		/// header row is not returned here. For example, rank 2 on the last row sets row to -1,
		/// skips the rows, and returns the vertical scroll-bar object when one exists.
		/// </summary>
		internal object GetNextChild(ColumnAlignment part, int row)
		{
			ListRowManager rows = this.Rows;
			if (rows.Columns.VisibleColumnCount() > 0)
			{
				if ((int)part < 1 && rows.GetColumnHeaders() && rows.GetHeaderHeight() != 0)
				{
					return this.HeaderAccessible;
				}
				if ((int)part <= 2 && rows.TotalRows() > 0)
				{
					// Row -1 means no row yet, so the search starts from row 0; the last row has
					// no successor and moves on to the scroll bars.
					if (row == -1)
					{
						row = rows.FindNthVisibleRow(0, 1);
					}
					else if (row == checked(rows.TotalRows() - 1))
					{
						row = -1;
					}
					else
					{
						row = rows.FindNthVisibleRow(checked(row + 1), 1);
					}
					if (row != -1)
					{
						return rows.GetCachedItem(this, row);
					}
				}
			}
			if ((int)part < 3 && rows.GetVerticalScrollBar() != null)
			{
				return this.VScrollAccessible;
			}
			if ((int)part < 4 && rows.GetHorizontalScrollBar() != null)
			{
				return this.HScrollAccessible;
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetNextChild walking backward. A rank above 3 can step to the vertical scroll
		/// bar, 2 or more to the previous visible row, above 1 to the header row and above 0 to the
		/// group header row. With no visible columns, nothing before the scroll bars exists, so
		/// null is returned. For example, rank 3 with row -1 searches backward from TotalRows - 1.
		/// </summary>
		internal object GetPreviousChild(ColumnAlignment part, int row)
		{
			ListRowManager rows = this.Rows;
			if ((int)part > 3 && rows.GetVerticalScrollBar() != null)
			{
				return this.VScrollAccessible;
			}
			Almelix.WinForms.ListControls.ListColumnCollection columns = rows.Columns;
			if (columns.VisibleColumnCount() == 0)
			{
				return null;
			}
			if ((int)part >= 2 && rows.TotalRows() > 0)
			{
				if (row == -1)
				{
					row = rows.FindNthVisibleRowBackward(checked(rows.TotalRows() - 1), 1);
				}
				else if (row == 0)
				{
					// Row 0 has no predecessor row, so the walk moves on to the header rows.
					row = -1;
				}
				else
				{
					row = rows.FindNthVisibleRowBackward(checked(row - 1), 1);
				}
				if (row != -1)
				{
					return rows.GetCachedItem(this, row);
				}
			}
			if ((int)part > 1 && rows.GetColumnHeaders() && rows.GetHeaderHeight() != 0)
			{
				return this.HeaderAccessible;
			}
			if ((int)part > 0 && columns.GroupColumnCount() > 0 && rows.GetColumnHeaders() && rows.GetGroupHeaderHeight() != 0)
			{
				return this.GroupHeaderAccessible;
			}
			return null;
		}

		/// <summary>
		/// The child's own accessible object, or its child id when it has none.
		/// </summary>
		private object GetChildObject(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			Accessibility.IAccessible child = this.GetChild(childId, element, index);
			if (child != null)
			{
				return child;
			}
			return childId;
		}

		private GroupRowAccessible GroupHeaderAccessible
		{
			get
			{
				if (groupHeaderAccessible == null)
				{
					groupHeaderAccessible = new GroupRowAccessible(this);
				}
				return groupHeaderAccessible;
			}
		}

		private ListHeaderAccessible HeaderAccessible
		{
			get
			{
				if (headerAccessible == null)
				{
					headerAccessible = new ListHeaderAccessible(this);
				}
				return headerAccessible;
			}
		}

		private ScrollButtonAccessible HScrollAccessible
		{
			get
			{
				if (hScrollAccessible == null)
				{
					// The false flag marks the horizontal bar; VScrollAccessible passes true.
					hScrollAccessible = new ScrollButtonAccessible(this, false);
				}
				return hScrollAccessible;
			}
		}

		private ScrollButtonAccessible VScrollAccessible
		{
			get
			{
				if (this.vScrollAccessible == null)
				{
					this.vScrollAccessible = new ScrollButtonAccessible(this, true);
				}
				return this.vScrollAccessible;
			}
		}
	}
}
