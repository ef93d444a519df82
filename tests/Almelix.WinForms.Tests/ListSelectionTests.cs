using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Almelix.WinForms.Data;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class ListSelectionTests
	{
		private static itList CreateList(SelectionMode mode)
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			// The fixed header and row heights make the click coordinates computable.
			list.HeaderHeight = 28;
			list.PreferredRowHeight = 20;
			list.SelectionMode = mode;
			list.DataSource = Example.Program.CreateTable();
			return list;
		}

		[Fact]
		public void ClicksAndKeysMoveTheSelectionWithItsEvents()
		{
			itList list = CreateList(SelectionMode.One);
			using (TestForms.Show(list))
			{
				List<string> events = new List<string>();
				list.SelectedIndexChanging += (s, e) => events.Add(e.OldIndex + ">" + e.NewIndex + " " + e.UserAction);
				list.RowStateChanged += (s, e) => events.Add(e.SelectedIndexChanged + " " + e.UserAction);
				// Row 2 is 40 pixels below the 28 pixel header and the 2 pixel border.
				ListInput.Click(list, 20, 2 + 28 + 40 + 5);
				Assert.Equal(2, list.SelectedIndex);
				// SelectedIndexChanging runs first, with -1 as the old index, and RowStateChanged
				// follows.
				Assert.Equal(new[] { "-1>2 Mouse", "True Mouse" }, events);

				ListInput.Key(list, Keys.Down);
				Assert.Equal(3, list.SelectedIndex);
				ListInput.Key(list, Keys.Home);
				Assert.Equal(0, list.SelectedIndex);
				// Keys.Next is Page Down, which lands on the last row here.
				ListInput.Key(list, Keys.Next);
				Assert.Equal(4, list.SelectedIndex);
				ListInput.Key(list, Keys.Up);
				Assert.Equal(3, list.SelectedIndex);

				list.SelectedIndexChanging += (s, e) => e.Cancel = true;
				ListInput.Key(list, Keys.Up);
				Assert.Equal(3, list.SelectedIndex);

				list.SelectedIndex = 1;
				// An assignment from code is not stopped by the cancelling handler.
				Assert.Equal(1, list.SelectedIndex);
				Assert.Equal(1, list.SelectedCount);
				// GetSelectedRows throws when SelectionMode is One.
				Assert.Throws<InvalidOperationException>(() => list.GetSelectedRows());
			}
		}

		[Fact]
		public void EverySetSelectedFormInAMultiSelectList()
		{
			itList list = CreateList(SelectionMode.MultiExtended);
			using (TestForms.Show(list))
			{
				list.SetSelected(1, 3, true);
				Assert.Equal(new[] { 1, 2, 3 }, list.GetSelectedRows());
				// The array sets rows 0 to 2 in turn: 0 on, 1 and 2 off, while 3 keeps its
				// selection.
				list.SetSelected(0, 3, new[] { true, false, false });
				Assert.Equal(new[] { 0, 3 }, list.GetSelectedRows());
				// Deselecting row 4, which was not selected, changes nothing.
				list.SetSelected(new[] { 0, 4 }, false);
				Assert.Equal(new[] { 3 }, list.GetSelectedRows());
				Assert.Equal(3, list.SelectedIndex);

				// The last true clears the earlier selection; Capital true selects rows 0 and 2.
				list.SetSelected(3, (object)true, CompareMethod.CompareEqual, true, true);
				Assert.Equal(new[] { 0, 2 }, list.GetSelectedRows());
				list.SetSelected(1, (object)600000, CompareMethod.CompareGreaterThan, true, true);
				Assert.Equal(new[] { 2, 3, 4 }, list.GetSelectedRows());
				// Names above "Porto" in string order are Seville and Valencia.
				list.SetSelected(0, "Porto", CompareMethod.CompareGreaterThan, false, true, true);
				Assert.Equal(new[] { 3, 4 }, list.GetSelectedRows());
				list.SetSelected(0, "^[LM]", false, true, true);
				Assert.Equal(new[] { 0, 2 }, list.GetSelectedRows());
				// With the last argument false, Porto is added to rows 0 and 2.
				list.SetSelected(0, "^P", false, true, false);
				Assert.Equal(3, list.SelectedCount);
				// Deselecting non-capitals takes out Porto.
				list.SetSelected(new[] { new MatchInfo(3, (object)false, CompareMethod.CompareEqual) }, false, false);
				Assert.Equal(new[] { 0, 2 }, list.GetSelectedRows());
				list.SetSelected((dataRow, displayRow) => displayRow == 4, true, true);
				Assert.Equal(new[] { 4 }, list.GetSelectedRows());
				Assert.Equal(4, list.SelectedIndex);

				// Shift extends from the clicked row; the rows are 20 pixels below the header.
				ListInput.Click(list, 20, 2 + 28 + 5);
				ListInput.Key(list, Keys.Down | Keys.Shift);
				Assert.Equal(new[] { 0, 1 }, list.GetSelectedRows());
			}
		}
	}
}
