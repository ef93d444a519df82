using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Almelix.WinForms.Data;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// The sorting, filtering and search rules of the data engine (its comparers, predicates and
	/// row indexes), through an itList bound to the example's table.
	/// </summary>
	public class DataEngineRulesTests
	{
		[Fact]
		public void SortingPutsEmptyCellsBeforeEveryValue()
		{
			DataTable table = Example.Program.CreateTable();
			// An all-empty row, shown as "-".
			table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = table;
				list.SortByColumns(new SortInfo(1, true, false));
				Assert.Equal("-,232000,545000,684000,792000,3300000", TestForms.Column(list, 1));
				list.SortByColumns(new SortInfo(0, false, false));
				// Descending reverses the comparison, so the empty cell, smallest of all, ends
				// last.
				Assert.Equal("Valencia,Seville,Porto,Madrid,Lisbon,-", TestForms.Column(list, 0));
				// The index sorts data rows by Name ascending, whatever the display sort. Row 5
				// (empty) comes first, then Lisbon 0, Madrid 2, Porto 1, Seville 3, Valencia 4.
				Assert.Equal(new[] { 5, 0, 2, 1, 3, 4 }, list.SortByIndexes(new IndexInfo(0)));
			}
		}

		[Fact]
		public void TextIsOrderedByTheCultureAndCompareOptionsOfItsColumn()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Name", typeof(string));
			foreach (string name in new[] { "z", "ö", "o", "Z", "O" })
			{
				table.Rows.Add(name);
			}
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = table;
				ListColumn names = list.Columns[0];
				names.StringCompareCultureInfo = CultureInfo.InvariantCulture;
				list.SortByColumns(new SortInfo(0, true, false));
				Assert.Equal("o,O,ö,z,Z", TestForms.Column(list, 0));
				names.StringCompareCultureInfo = new CultureInfo("sv-SE");
				list.SortByColumns(new SortInfo(0, true, false));
				// Under sv-SE, ö sorts after z. Ordinal order goes by code point: uppercase first
				// and ö last.
				Assert.Equal("o,O,z,Z,ö", TestForms.Column(list, 0));
				names.StringCompareOptions = CompareOptions.Ordinal;
				list.SortByColumns(new SortInfo(0, true, false));
				Assert.Equal("O,Z,o,z,ö", TestForms.Column(list, 0));
				names.StringCompareOptions = CompareOptions.IgnoreCase;
				// Results are display rows: O at 0 and o at 2 in the ordinal order. IgnoreCase
				// does not make ö match.
				Assert.Equal(new[] { 0, 2 }, list.FindAllRows(FindOptions.None, new FindInfo(0, "o", CompareMethod.CompareEqual, false)));
			}
		}

		[Fact]
		public void EachCompareMethodMatchesItsRows()
		{
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = Example.Program.CreateTable();
				Func<object, CompareMethod, int[]> population = (value, method) => list.FindAllRows(FindOptions.None, new FindInfo(1, value, method));
				Assert.Equal(new[] { 3 }, population(684000, CompareMethod.CompareEqual));
				Assert.Equal(new[] { 2, 4 }, population(684000, CompareMethod.CompareGreaterThan));
				Assert.Equal(new[] { 2, 3, 4 }, population(684000, CompareMethod.CompareGreaterThanOrEqual));
				Assert.Equal(new[] { 0, 1 }, population(684000, CompareMethod.CompareLessThan));
				Assert.Equal(new[] { 0, 1, 3 }, population(684000, CompareMethod.CompareLessThanOrEqual));
				Assert.Equal(new[] { 0, 1, 2, 4 }, population(684000, CompareMethod.CompareNotEqual));
				Assert.Equal(new[] { 0 }, population(545000, CompareMethod.EqualTo));
				Assert.Equal(new[] { 1, 2, 3, 4 }, population(545000, CompareMethod.NotEqualTo));
				// A string is converted to the column's type before comparing. One that cannot be
				// converted matches no row and throws nothing.
				Assert.Equal(new[] { 3 }, population("684000", CompareMethod.CompareEqual));
				Assert.Empty(population("many", CompareMethod.CompareEqual));
				Assert.Equal(new[] { 0, 1, 2 }, list.FindAllRows(FindOptions.None, new FindInfo(2, new DateTime(1200, 1, 1), CompareMethod.CompareLessThan)));
				Assert.Equal(new[] { 1, 3, 4 }, list.FindAllRows(FindOptions.None, new FindInfo(0, "P", CompareMethod.CompareGreaterThanOrEqual, false)));
				// EqualTo compares "porto" case-sensitively here, so Porto does not match.
				Assert.Empty(list.FindAllRows(FindOptions.None, new FindInfo(0, "porto", CompareMethod.EqualTo, false)));
			}
		}

		[Fact]
		public void RowIndexesMapBetweenDataAndDisplayOrder()
		{
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = Example.Program.CreateTable();
				list.SortByColumns(new SortInfo(1, false, false));
				Assert.Equal(2, list.LayoutInfo.ToDataRow(0));
				Assert.Equal(3, list.LayoutInfo.ToDisplayRow(0));
				// Display rows again: the capitals Lisbon and Madrid sit at 3 and 0 in the
				// descending population order.
				Assert.Equal(new[] { 0, 3 }, list.FindAllRows(FindOptions.None, new FindInfo(3, true, CompareMethod.CompareEqual)));

				List<string> pairs = new List<string>();
				list.Filter(FilterOptions.None, (dataRow, displayRow) =>
				{
					pairs.Add(dataRow + ">" + displayRow);
					// Keeps display rows 0 and 1, which are Madrid and Valencia.
					return displayRow < 2;
				});
				pairs.Sort();
				Assert.Equal("0>3,1>4,2>0,3>2,4>1", string.Join(",", pairs));
				// Of the two kept rows, Valencia has the smaller population and sits at display
				// position 1.
				Assert.Equal(1, list.Columns[1].CalculateScalar(ScalarFunction.MinPosition, CalculateScalarOptions.IgnoreFilteredRows));
				// The index ignores both the filter and the sort.
				Assert.Equal(new[] { 0, 2, 1, 3, 4 }, list.SortByIndexes(new IndexInfo(0)));
			}
		}
	}
}
