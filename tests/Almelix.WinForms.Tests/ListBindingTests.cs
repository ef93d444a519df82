using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Almelix.WinForms.Data;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class ListBindingTests
	{
		public class City
		{
			public string Name { get; set; }
			public int Population { get; set; }
		}

		/// <summary>
		/// A fixed, read-only source with 3 rows and 2 columns. Its setters and change event do
		/// nothing, because the tests only read from it.
		/// </summary>
		private sealed class Grid : ISimpleTabularDataSource
		{
			private readonly object[,] cells = { { "a", 3 }, { "b", 1 }, { "c", 2 } };
			public event SimpleTabularDataSourceChangedEventHandler DataSourceChanged { add { } remove { } }
			public bool AllowDBNull(int col) { return false; }
			public void Clear(int col, int dataRow, int count) { }
			public int CompareItems(int col, int dataRow1, int dataRow2) { return -2; }
			public int Cols { get { return 2; } set { } }
			public Type GetDataType(int col) { return col == 0 ? typeof(string) : typeof(int); }
			public string GetHeaderText(int col) { return col == 0 ? "Letter" : "Number"; }
			public object GetItem(int col, int dataRow) { return cells[dataRow, col]; }
			public string GetString(int col, int dataRow, string nullText) { return cells[dataRow, col].ToString(); }
			public bool IsReadOnly(int col) { return true; }
			public bool RequireTemporaryCaching(int col) { return false; }
			public int Rows { get { return 3; } set { } }
			public void SetItem(int col, int dataRow, object value) { }
			public bool SupportsCompareItems(int col) { return false; }
		}

		[Fact]
		public void ATableBoundBeforeShowingGetsItsColumnsHeaderAndRowsPainted()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.DataSource = Example.Program.CreateTable();
			using (TestForms.Show(list))
			{
				Assert.Equal(5, list.Rows);
				Assert.Equal(4, list.Columns.Count);
				Assert.Equal("Population", list.Columns[1].HeaderText);
				Assert.Equal("Valencia", list.GetString(0, 4));
				using (Bitmap bitmap = TestForms.Paint(list))
				{
					// The header text and the first row's text are drawn in dark pixels.
					Func<Color, bool> dark = c => c.GetBrightness() < 0.3f;
					// The first rectangle falls on the header band and the second on the first
					// row. More than 10 dark pixels counts as drawn text.
					Assert.True(TestForms.CountPixels(bitmap, new Rectangle(4, 4, 60, 24), dark) > 10);
					Assert.True(TestForms.CountPixels(bitmap, new Rectangle(4, 32, 60, 14), dark) > 10);
				}
			}
		}

		[Fact]
		public void EveryKindOfSourceGivesItsColumnsAndRows()
		{
			itList list = new itList();
			using (TestForms.Show(list))
			{
				DataTable table = Example.Program.CreateTable();
				// The filter leaves the 3 non-capitals, and the DESC sort puts Valencia first.
				list.DataSource = new DataView(table, "Capital = false", "Name DESC", DataViewRowState.CurrentRows);
				Assert.Equal(3, list.Rows);
				Assert.Equal("Valencia", list.GetString(0, 0));

				DataSet set = new DataSet();
				set.Tables.Add(table);
				list.DataSource = set;
				// A DataSet binds only through a DataMember that names its table.
				list.DataMember = "Cities";
				Assert.Equal(5, list.Rows);
				Assert.Equal("Capital", list.Columns[3].HeaderText);

				list.DataMember = null;
				list.DataSource = new List<City> { new City { Name = "Faro", Population = 64000 } };
				// Each public property of City becomes a column: Name and Population.
				Assert.Equal(2, list.Columns.Count);
				Assert.Equal("64000", list.GetString(1, 0));

				list.DataSource = new[] { 7, 8, 9 };
				// An array of plain values gives a single column holding the values.
				Assert.Equal(1, list.Columns.Count);
				Assert.Equal("9", list.GetString(0, 2));

				list.DataSource = new Grid();
				Assert.Equal(3, list.Rows);
				Assert.Equal("Number", list.Columns[1].HeaderText);
				// DataType and HeaderText come from the source's GetDataType and GetHeaderText.
				Assert.Equal(typeof(int), list.Columns[1].DataType);
				Assert.Equal("c", list.GetString(0, 2));
			}
		}
	}
}
