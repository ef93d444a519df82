using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Almelix.WinForms.Data;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class FormattingTests
	{
		/// <summary>
		/// The first row as the list shows it, written by ExportText with UIText.
		/// </summary>
		private static string FirstRow(itList list)
		{
			StringWriter writer = new StringWriter();
			// Arguments run first col, first row, last col, last row: -1 as the last col takes
			// every column, 0 as the last row stops after row 0. "\n" ends each row and "|"
			// separates the cells.
			list.ExportText(writer, 0, 0, -1, 0, ExportOptions.UIText, null, null, null, null, "\n", true, null, "|");
			// The row comes back with its "\n" row end, which is cut off here.
			return writer.ToString().TrimEnd('\n');
		}

		[Fact]
		public void CellsShowNumbersAndDatesByTheColumnFormatAndCulture()
		{
			itList list = new itList();
			list.DataSource = Example.Program.CreateTable();
			using (Form form = TestForms.Show(list))
			{
				CultureInfo german = new CultureInfo("de-DE");
				list.Columns[1].TextFormat = "{0:N0}";
				list.Columns[1].TextFormatProvider = german;
				list.Columns[2].TextFormat = "{0:d}";
				list.Columns[2].TextFormatProvider = german;
				// The de-DE "N0" format groups thousands with "." and "d" gives dd.MM.yyyy.
				// Capital has no TextFormat, so it shows plain True.
				Assert.Equal("Lisbon|545.000|01.01.1179|True", FirstRow(list));
				// The accessible value of a cell carries the same formatted text as the painted
				// cell.
				Assert.Equal("545.000", list.AccessibilityObject.GetChild(0).GetChild(1).Value);
			}
		}

		[Fact]
		public void DatePatternsKeepTheirLiteralTextAndStandardLayoutsTheGregorianYear()
		{
			itList list = new itList();
			list.DataSource = Example.Program.CreateTable();
			using (Form form = TestForms.Show(list))
			{
				CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
				// 'Year' is quoted and \h escaped, so both stay literal. The "/" in d/M is the
				// date separator and becomes "." through DateSeparator.
				culture.DateTimeFormat.LongDatePattern = "'Year' yyyy, d/M \\h";
				culture.DateTimeFormat.DateSeparator = ".";
				ListColumn founded = list.Columns[2];
				founded.TextFormat = "{0:D}";
				founded.TextFormatProvider = culture;
				// EndsWith is used because Name and Population keep their unformatted text.
				Assert.EndsWith("|Year 1179, 1.1 h|True", FirstRow(list));

				// The Thai culture counts Buddhist years; the sortable layout does not.
				founded.TextFormat = "{0:s}";
				founded.TextFormatProvider = new CultureInfo("th-TH");
				Assert.EndsWith("|1179-01-01T00:00:00|True", FirstRow(list));
			}
		}
	}
}
