using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// The list's data jobs (filtering, find, export and import, calculations) on an itList bound to
	/// the example's table, and the rules they rest on.
	/// </summary>
	public class ListDataJobsTests
	{
		/// <summary>
		/// Headers are written with "#" and rows with "index:". Values are joined by ";" and each
		/// line ends with "|".
		/// </summary>
		private sealed class LineExport : IListExport
		{
			public void WriteHeaders(TextWriter writer, string[] values) { writer.Write("#" + string.Join(";", values) + "|"); }

			public void WriteRow(TextWriter writer, int row, string[] values) { writer.Write(row + ":" + string.Join(";", values) + "|"); }
		}

		private static string Export(itList list, ExportOptions options, string nullText)
		{
			StringWriter writer = new StringWriter();
			// Columns 0 to 1 and every row, since -1 as the last row means all rows.
			list.ExportRows(writer, 0, 0, 1, -1, options, new LineExport(), nullText);
			return writer.ToString();
		}

		[Fact]
		public void ColumnFiltersTheHeaderMenuAndFilterBySelectionFilterTheRows()
		{
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = Example.Program.CreateTable();
				list.ColumnHeaders = true;
				// Population above 600000 keeps Madrid, Seville and Valencia. The name pattern
				// ^[mv] then keeps only Madrid and Valencia, so 3 rows are filtered out.
				list.Columns[1].ColumnFilters.Add(new ColumnFilter((object)600000, CompareMethod.CompareGreaterThan));
				list.Columns[1].ColumnFiltersInUse = true;
				list.Columns[0].ColumnFilters.Add(new ColumnFilter(new Regex("^[mv]", RegexOptions.IgnoreCase), false));
				list.Columns[0].ColumnFiltersInUse = true;
				list.ApplyColumnFilters();
				Assert.Equal(3, list.FilteredCount);

				// Filter by the selected Madrid, then choose False from Capital's menu of unique
				// values: no city is left.
				list.Columns[0].HeaderFilterBySelectionButton = new HeaderFilterBySelectionButton();
				list.Columns[3].HeaderFilterButton = new HeaderFilterButton();
				Assert.Equal(new object[] { false }, list.Columns[3].GetUniqueItems(1));
				list.SelectedIndex = 2;
				Application.DoEvents();
				// The click replaces the Name filter with ^Madrid$. The Population filter still
				// passes Madrid, so 4 rows are hidden.
				ListInput.Click(list, list.LayoutInfo.GetHeaderLayout(0).FilterBySelectionButtonRectangle);
				Assert.Equal("^Madrid$", list.Columns[0].ColumnFilters[0].RegularExpression);
				Assert.Equal(4, list.FilteredCount);
				// The filter menu is open while the click runs, so the keys are queued with
				// BeginInvoke to reach it. 0x100 is WM_KEYDOWN, and Down then Enter picks False.
				list.FilterButtonClick += (sender, e) => list.BeginInvoke(new Action(() =>
				{
					foreach (Keys key in new[] { Keys.Down, Keys.Enter })
					{
						Message m = Message.Create(list.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
						list.PreProcessMessage(ref m);
					}
				}));
				ListInput.Click(list, list.LayoutInfo.GetHeaderLayout(3).FilterMenuButtonRectangle);
				// Madrid is a capital, so False hides it too and all 5 rows are filtered.
				Assert.Equal(5, list.FilteredCount);

				list.Columns.GetRange().ClearColumnFilters();
				// Cleared filters take effect only when ApplyColumnFilters runs again.
				list.ApplyColumnFilters();
				Assert.Equal(0, list.FilteredCount);
			}
		}

		[Fact]
		public void FindRowsByInfoRegularExpressionAndCallback()
		{
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = Example.Program.CreateTable();
				Assert.Equal(3, list.FindRow(FindOptions.None, 0, -1, new FindInfo(0, "Seville", CompareMethod.CompareEqual, false)));
				// Three rows exceed 600000 (2, 3 and 4); FindLast returns the last of them.
				Assert.Equal(4, list.FindRow(FindOptions.FindLast, 0, 4, new FindInfo(1, (object)600000, CompareMethod.CompareGreaterThan)));
				// A string pattern is matched as a regular expression: Lisbon and Madrid.
				Assert.Equal(new[] { 0, 2 }, list.FindAllRows(FindOptions.None, new FindInfo(0, "^[LM]", false)));
				Assert.Equal(new[] { 4 }, list.FindAllRows(FindOptions.None, new FindInfo(0, new Regex("A$", RegexOptions.IgnoreCase), false)));
				// The callback receives the Capital cell value; the capitals are rows 0 and 2.
				Assert.Equal(new[] { 0, 2 }, list.FindAllRows(FindOptions.None, new MatchInfo(3, value => (bool)value)));
				int col = 0, row = 1;
				// The search starts at row 1, and col and row come back holding the match,
				// Valencia.
				Assert.True(list.FindByRegex(new Regex("^V"), null, true, FindOptions.None, ref col, ref row));
				Assert.Equal(4, row);
				Assert.Equal("info", Assert.Throws<ArgumentNullException>(() => list.FindAllRows(FindOptions.None, (FindInfo[])null)).ParamName);
				list.Filter(FilterOptions.None, (dataRow, displayRow) => dataRow != 2);
				// Madrid, data row 2, is filtered out, so IgnoreFilteredRows finds nothing.
				Assert.Equal(-1, list.FindRow(FindOptions.IgnoreFilteredRows, 0, -1, new FindInfo(0, "Madrid", CompareMethod.CompareEqual, false)));
			}
		}

		[Fact]
		public void ExportRowsToTextAndAnExportThenImportTextAgain()
		{
			DataTable table = Example.Program.CreateTable();
			// Faro, a row of nulls, is data row 5.
			table.Rows.Add("Faro", DBNull.Value, DBNull.Value, DBNull.Value);
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = table;
				StringWriter text = new StringWriter();
				text.NewLine = "|";
				// Text fields are quoted with "'" and numbers are not. A null row end falls back
				// to the writer's NewLine "|".
				list.ExportText(text, 0, 0, 1, 1, ExportOptions.IncludeHeaders, null, null, null, null, null, true, "'", ",");
				// QualifyNumericFields quotes the numbers too. This call writes no headers because
				// IncludeHeaders is not passed.
				list.ExportText(text, 0, 0, 1, 0, ExportOptions.QualifyNumericFields, null, null, null, null, null, true, "'", ",");
				Assert.Equal("'Name',Population|'Lisbon',545000|'Porto',232000|'Lisbon','545000'|", text.ToString());
				text.GetStringBuilder().Clear();
				// Each header goes through "[{0}]" into the header line, each row through "{0}
				// x{1}", and "END" follows the last row.
				list.ExportText(text, 0, 3, 1, 4, ExportOptions.IncludeHeaders, "# {0} / {1}", "[{0}]", "{0} x{1}", "END", null, false, null, null);
				Assert.Equal("# [Name] / [Population]|Seville x684000|Valencia x792000|END|", text.ToString());

				Assert.Equal("#Name;Population|0:Lisbon;545000|1:Porto;232000|2:Madrid;3300000|3:Seville;684000|4:Valencia;792000|5:Faro;-|",
					Export(list, ExportOptions.IncludeHeaders, "-"));
				list.SelectionMode = SelectionMode.MultiExtended;
				list.SetSelected(1, 2, true);
				// The index passed to WriteRow counts the exported rows from 0, so Porto, list row
				// 1, is written as 0.
				Assert.Equal("0:Porto;232000|1:Madrid;3300000|", Export(list, ExportOptions.SelectedRowsOnly, null));
				list.CheckedList = true;
				list.SetCheckStates(new[] { 0, 4 }, CheckState.Checked);
				// Checked rows 0 and 4 are Lisbon and Valencia.
				Assert.Equal("0:Lisbon;545000|1:Valencia;792000|", Export(list, ExportOptions.CheckedRowsOnly, null));
			}

			itList unbound = new itList();
			using (Form form = TestForms.Show(unbound))
			{
				unbound.Clear(0, false);
				unbound.Columns.Add(typeof(string));
				unbound.Columns.Add(typeof(int));
				unbound.Columns.Add(typeof(DateTime));
				// There is one setting per column, null for the string. With de-DE "1.234" reads
				// as 1234, and dates are parsed as dd.MM.yyyy.
				ImportSettings[] settings = { null, new ImportSettings(NumberStyles.AllowThousands, new CultureInfo("de-DE")), new ImportSettings("dd.MM.yyyy", DateTimeStyles.None) };
				unbound.ImportFromString("Faro;1.234;31.12.2020|Braga;5;01.01.2021", ";", "|", settings);
				Assert.Equal(2, unbound.Rows);
				Assert.Equal(1234, unbound.Columns[1].GetInt32(0));
				Assert.Equal(new DateTime(2020, 12, 31), unbound.Columns[2].GetDateTime(0));
				// The three rows replace the two imported before. The dates parse without
				// settings.
				unbound.ImportFromReader(new StringReader("Aveiro,7,2000-01-02\nBraga,8,2000-01-03\nCoimbra,9,2000-01-04"), ",", "\n", null);
				Assert.Equal(3, unbound.Rows);
				Assert.Equal("Coimbra", unbound.GetString(0, 2));
				Assert.Equal(9, unbound.Columns[1].GetInt32(2));
			}
		}

		[Fact]
		public void CalculateScalarsOverTheRowsAndACalculatedColumn()
		{
			DataTable table = Example.Program.CreateTable();
			table.Rows.Add("Faro", DBNull.Value, DBNull.Value, DBNull.Value);
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = table;
				ListColumn population = list.Columns[1];
				// 545000 + 232000 + 3300000 + 684000 + 792000 = 5553000. Faro's null adds nothing.
				Assert.Equal(5553000d, population.CalculateScalar(ScalarFunction.Sum));
				// 5553000 / 5: the null row is left out of the mean.
				Assert.Equal(1110600d, population.CalculateScalar(ScalarFunction.Mean));
				// The middle of the 5 sorted values 232000, 545000, 684000, 792000 and 3300000.
				Assert.Equal(684000d, population.CalculateScalar(ScalarFunction.Median));
				// Max returns the column's own int, not a double.
				Assert.Equal(3300000, population.CalculateScalar(ScalarFunction.Max));
				// The sample deviation: the squared distances from 1110600 sum to about 6.1688e12,
				// which divided by 4 gives a square root of 1241854.178.
				Assert.Equal(1241854.178, (double)population.CalculateScalar(ScalarFunction.StdDev), 3);
				// Count includes the null cell unless IgnoreDBNull is passed.
				Assert.Equal(6, population.CalculateScalar(ScalarFunction.Count));
				Assert.Equal(5, population.CalculateScalar(ScalarFunction.Count, CalculateScalarOptions.IgnoreDBNull));
				// The position of the minimum: Porto, 232000.
				Assert.Equal(1, population.CalculateScalar(ScalarFunction.MinPosition, CalculateScalarOptions.IgnoreDBNull));
				// Without the null row, Capital holds 3 False against 2 True.
				Assert.False((bool)list.Columns[3].CalculateScalar(ScalarFunction.Mode, CalculateScalarOptions.IgnoreDBNull));
				list.SelectionMode = SelectionMode.MultiExtended;
				list.SetSelected(1, 2, true);
				// The selected rows 1 and 2: 232000 + 3300000.
				Assert.Equal(3532000d, population.CalculateScalar(ScalarFunction.Sum, CalculateScalarOptions.SelectedRowsOnly));

				list.Columns.Add(typeof(long));
				// The values are 10 + 5 × row, so row 2 shows 20 and rows 0 to 5 sum to 10 + 15 +
				// … + 35 = 135.
				list.Columns[4].MakeDynamic(new CalculatedColumnDataSource(10, 5));
				Assert.Equal("20", list.GetString(4, 2));
				Assert.Equal(135d, list.Columns[4].CalculateScalar(ScalarFunction.Sum));
				list.SortByColumns(new SortInfo(4, false, false));
				// Faro, row 5, holds the largest value, 35, and sorts first.
				Assert.Equal("Faro", list.GetString(0, 0));
			}
		}

		[Fact]
		public void AFilterOnAnEmptyValueFindsTheEmptyCells()
		{
			DataTable table = Example.Program.CreateTable();
			table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
			// Row 5 is all null; row 6 has an empty name and a population of 1000.
			table.Rows.Add("", 1000, DBNull.Value, DBNull.Value);
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = table;
				list.ColumnHeaders = true;
				Assert.Equal(new[] { 5 }, list.FindAllRows(FindOptions.None, new FindInfo(1, DBNull.Value, CompareMethod.CompareEqual)));
				// DBNull matches only the null name, not the empty string.
				Assert.Equal(new[] { 5 }, list.FindAllRows(FindOptions.None, new FindInfo(0, DBNull.Value, CompareMethod.CompareEqual)));
				// The empty string matches only row 6, not the null.
				Assert.Equal(new[] { 6 }, list.FindAllRows(FindOptions.None, new FindInfo(0, "", CompareMethod.CompareEqual, false)));
				// NotEqual with DBNull matches every row except the null one.
				Assert.Equal(new[] { 0, 1, 2, 3, 4, 6 }, list.FindAllRows(FindOptions.None, new FindInfo(1, DBNull.Value, CompareMethod.CompareNotEqual)));

				// Filter by the selection of an empty name: the empty names stay.
				list.Columns[0].HeaderFilterBySelectionButton = new HeaderFilterBySelectionButton();
				list.SelectedIndex = 5;
				Application.DoEvents();
				ListInput.Click(list, list.LayoutInfo.GetHeaderLayout(0).FilterBySelectionButtonRectangle);
				// A MatchInfo that accepts every value lists exactly the rows the filter leaves
				// visible.
				Assert.Equal(new[] { 5, 6 }, list.FindAllRows(FindOptions.IgnoreFilteredRows, new MatchInfo(0, value => true)));
			}
		}

		[Fact]
		public void NoMatchNoRowsOrAllRowsFilteredGiveEmptyResults()
		{
			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				list.DataSource = Example.Program.CreateTable();
				FindInfo paris = new FindInfo(0, "Paris", CompareMethod.CompareEqual, false);
				Assert.Equal(-1, list.FindRow(FindOptions.None, 0, -1, paris));
				Assert.Empty(list.FindAllRows(FindOptions.None, paris));
				int col = 0, row = 0;
				// A string pattern with no match returns false.
				Assert.False(list.FindByRegex(null, "^Paris$", true, FindOptions.None, ref col, ref row));

				list.Filter(FilterOptions.None, (dataRow, displayRow) => dataRow % 2 == 0);
				// Data rows 0, 2 and 4 are kept: Lisbon, Madrid and Valencia.
				Assert.Equal(545000d + 3300000d + 792000d, list.Columns[1].CalculateScalar(ScalarFunction.Sum, CalculateScalarOptions.IgnoreFilteredRows));
				list.Filter(FilterOptions.ClearExistingFilter, (dataRow, displayRow) => false);
				Assert.Equal(0d, list.Columns[1].CalculateScalar(ScalarFunction.Sum, CalculateScalarOptions.IgnoreFilteredRows));
				// With every row filtered out, Sum gives 0 and Max gives null.
				Assert.Null(list.Columns[1].CalculateScalar(ScalarFunction.Max, CalculateScalarOptions.IgnoreFilteredRows));
				// Only the header line is written when every row is filtered out.
				Assert.Equal("#Name;Population|", Export(list, ExportOptions.IncludeHeaders | ExportOptions.IgnoreFilteredRows, null));

				list.Clear(0, true);
				// After Clear(0, true) an export throws instead of writing an empty result.
				Assert.Throws<InvalidOperationException>(() => Export(list, ExportOptions.IncludeHeaders, null));
			}
		}
	}
}
