using System;
using Almelix.WinForms.Data;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class ListSortTests
	{
		private static itList CreateList()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.HeaderHeight = 28;
			list.DataSource = Example.Program.CreateTable();
			return list;
		}

		[Fact]
		public void AHeaderClickSortsAscendingThenDescendingWithItsIndicator()
		{
			itList list = CreateList();
			using (TestForms.Show(list))
			{
				bool? ascending = null;
				list.HeaderSort += (s, e) => ascending = e.Ascending;
				// HeaderHeight is 28, so a click at y 15 lands in the header, and x 30 falls in
				// the first column.
				ListInput.Click(list, 30, 15);
				Assert.Equal(true, ascending);
				Assert.Equal("Lisbon,Madrid,Porto,Seville,Valencia", TestForms.Column(list, 0));
				Assert.Equal(SortIndicator.Ascending, list.Columns[0].SortIndicator);
				ListInput.Click(list, 30, 15);
				Assert.Equal(false, ascending);
				Assert.Equal("Valencia,Seville,Porto,Madrid,Lisbon", TestForms.Column(list, 0));
				Assert.Equal(SortIndicator.Descending, list.Columns[0].SortIndicator);
			}
		}

		[Fact]
		public void ACancelledHeaderSortLeavesTheOrder()
		{
			itList list = CreateList();
			using (TestForms.Show(list))
			{
				list.HeaderSort += (s, e) => e.Cancel = true;
				ListInput.Click(list, 30, 15);
				// With the sort cancelled, the rows stay in the table's own order and no indicator
				// is shown.
				Assert.Equal("Lisbon,Porto,Madrid,Seville,Valencia", TestForms.Column(list, 0));
				Assert.Equal(SortIndicator.None, list.Columns[0].SortIndicator);
			}
		}

		[Fact]
		public void SortingByColumnsIndexesAndACallback()
		{
			itList list = CreateList();
			using (TestForms.Show(list))
			{
				// Capital first (false before true), then population.
				list.SortByColumns(new SortInfo(3, true), new SortInfo(1, true));
				Assert.Equal("Porto,Seville,Valencia,Lisbon,Madrid", TestForms.Column(list, 0));

				// Each key sorts in its own direction: capital ascending, then population descending.
				list.SortByColumns(new SortInfo(3, true), new SortInfo(1, false));
				Assert.Equal("Valencia,Seville,Porto,Madrid,Lisbon", TestForms.Column(list, 0));
				// Restores the capital-then-population order so the next check can show that
				// SortByIndexes leaves the displayed rows alone.
				list.SortByColumns(new SortInfo(3, true), new SortInfo(1, true));

				// The data rows in order of founding date, without sorting the rows.
				Assert.Equal(new[] { 2, 1, 0, 4, 3 }, list.SortByIndexes(new IndexInfo(2)));
				Assert.Equal("Porto,Seville,Valencia,Lisbon,Madrid", TestForms.Column(list, 0));

				// By name length, then the data row; the callback gets data rows.
				System.Data.DataTable table = (System.Data.DataTable)list.DataSource;
				Func<int, int> length = dataRow => ((string)table.Rows[dataRow][0]).Length;
				// Lisbon and Madrid are both six letters long; the tie goes to the lower data row,
				// so Lisbon (row 0) comes before Madrid (row 2).
				list.SortByCallback((r1, d1, r2, d2) => length(r1) != length(r2) ? length(r1).CompareTo(length(r2)) : r1.CompareTo(r2), true);
				Assert.Equal("Porto,Lisbon,Madrid,Seville,Valencia", TestForms.Column(list, 0));
			}
		}
	}
}
