using System;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class AccessibilityTests
	{
		/// <summary>
		/// Only row names are replaced, and every other element falls back to the base provider.
		/// </summary>
		private class RowNames : AccessibilityProvider
		{
			public override string GetName(ListControlBase control, AccessibleElement element, int col, int row)
			{
				return element == AccessibleElement.Row ? "City " + row : base.GetName(control, element, col, row);
			}
		}

		[Fact]
		public void TheTreeNamesHeaderRowsCellsAndScrollBars()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.DataSource = Example.Program.CreateTable();
			using (Form form = TestForms.Show(list))
			{
				AccessibleObject acc = list.AccessibilityObject;
				Assert.Equal(AccessibleRole.Table, acc.Role);
				// The header row, five rows, the vertical and the horizontal scroll bar.
				Assert.Equal(8, acc.GetChildCount());
				AccessibleObject header = acc.Navigate(AccessibleNavigation.FirstChild);
				Assert.Equal(AccessibleRole.ColumnHeader, header.GetChild(0).Role);
				Assert.Equal("Name", header.GetChild(0).Name);
				Assert.NotNull(header.GetChild(0).DefaultAction);
				AccessibleObject row = acc.GetChild(1);
				Assert.Equal(AccessibleRole.Row, row.Role);
				// A row's Value joins its cell values with semicolons.
				Assert.StartsWith("Lisbon;545000;", row.Value);
				Assert.Equal("Lisbon", row.GetChild(0).Value);
				// The content element of a cell has no children of its own.
				Assert.Equal(0, row.GetChild(0).GetChild(0).GetChildCount());
				// Assert.Same requires the tree to hand back the same object for a row, not just
				// an equal one.
				Assert.Same(row, row.Navigate(AccessibleNavigation.Next).Navigate(AccessibleNavigation.Previous));
				AccessibleObject hScroll = acc.Navigate(AccessibleNavigation.LastChild);
				Assert.Equal(AccessibleRole.ScrollBar, hScroll.Role);
				Assert.NotNull(hScroll.Name);

				// Hit-tests 5 pixels inside the first cell of data row 1.
				Rectangle porto = acc.GetChild(2).GetChild(0).Bounds;
				Assert.Equal("Porto", acc.HitTest(porto.X + 5, porto.Y + 5).Value);

				// The handler is added after row was fetched and still takes effect, so cell names
				// are asked for on every read.
				list.SetAccessibleText += (s, e) =>
				{
					if (e.Element == AccessibleElement.Cell && e.Property == AccessibleTextProperty.Name && e.Row == 0)
						e.Text = "First " + e.Col;
				};
				Assert.Equal("First 1", row.GetChild(1).Name);
				list.AccessibilityProvider = new RowNames();
				// Child 0 is the header row, so child 3 is data row 2.
				Assert.Equal("City 2", acc.GetChild(3).Name);

				// Add alone selects just this row in a multi-select list.
				list.SelectionMode = SelectionMode.MultiSimple;
				// Child 2 is data row 1, and AddSelection selects it alone.
				acc.GetChild(2).Select(AccessibleSelection.AddSelection);
				Assert.Equal(new[] { 1 }, list.GetSelectedRows());
			}
		}

		[Fact]
		public void ChildIndexesOutsideTheTreeAreRefused()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.DataSource = Example.Program.CreateTable();
			using (Form form = TestForms.Show(list))
			{
				AccessibleObject acc = list.AccessibilityObject;
				Assert.Throws<ArgumentOutOfRangeException>(() => acc.GetChild(acc.GetChildCount()));
				Assert.Throws<ArgumentOutOfRangeException>(() => acc.GetChild(-1));
				AccessibleObject row = acc.GetChild(1);
				Assert.Throws<ArgumentOutOfRangeException>(() => row.GetChild(row.GetChildCount()));
				list.SelectedIndex = 2;
				AccessibleObject selected = acc.GetSelected();
				// GetSelected gives an object whose only child is the selected row, so index 1 is
				// out of range.
				Assert.Equal(acc.GetChild(3).Name, selected.GetChild(0).Name);
				Assert.Throws<ArgumentOutOfRangeException>(() => selected.GetChild(1));
			}
		}

		[Fact]
		public void TheLabelBeforeTheListGivesItsNameAndShortcut()
		{
			Label label = new Label();
			label.Text = "&Cities";
			itList list = new itList();
			list.DataSource = Example.Program.CreateTable();
			using (Form form = TestForms.Show(list))
			{
				form.Controls.Add(label);
				// With the label first in tab order it names the list. The shortcut's modifier
				// name depends on the keyboard layout, so only "+c" is checked.
				label.TabIndex = 0;
				list.TabIndex = 1;
				Assert.Equal("Cities", list.AccessibilityObject.Name);
				Assert.EndsWith("+c", list.AccessibilityObject.KeyboardShortcut);
			}
		}
	}
}
