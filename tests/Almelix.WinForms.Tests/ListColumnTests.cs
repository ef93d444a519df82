using System.Drawing;
using App.WinForms.Internal;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class ListColumnTests
	{
		private static itList CreateList()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.HeaderHeight = 28;
			list.PreferredRowHeight = 20;
			list.UserResizing = UserResizing.Both;
			list.DataSource = Example.Program.CreateTable();
			return list;
		}

		[Fact]
		public void ColumnSettingsAndResizingWithTheMouse()
		{
			itList list = CreateList();
			using (TestForms.Show(list))
			{
				ListColumn name = list.Columns[0];
				name.HeaderText = "City";
				name.Width = 80;
				list.Columns[1].TextFormat = "{0:N0}";
				list.Columns[1].TextFormatProvider = System.Globalization.CultureInfo.InvariantCulture;
				list.Columns[3].Width = 0;
				Assert.Equal(StringAlignment.Far, list.Columns[1].ItemAlignment);
				Assert.Equal("545,000", list.Columns[1].GetString(0, true));

				int resizing = -1, resized = -1;
				list.UserResizingCol += (s, e) => resizing = e.NewWidth;
				list.UserResizedCol += (s, e) => resized = e.Col;
				// The grip is the last 3 pixels of the header cell; the list has a 2 pixel border.
				ListInput.Press(list, 2 + 80 - 2, 15);
				ListInput.Release(list, 2 + 80 - 2 + 40, 15);
				Assert.Equal(120, resizing);
				Assert.Equal(0, resized);
				Assert.Equal(120, name.Width);

				int row = -1;
				list.UserResizedRow += (s, e) => row = e.Row;
				// The grip of row 1 is the last 3 pixels of the row, below the 28 pixel header.
				ListInput.Press(list, 20, 2 + 28 + 20 + 19);
				ListInput.Release(list, 20, 2 + 28 + 20 + 19 + 15);
				Assert.Equal(1, row);
				Assert.Equal(new[] { 20, 35, 20 }, new[] { list.GetRowManager().GetRowHeight(0), list.GetRowManager().GetRowHeight(1), list.GetRowManager().GetRowHeight(2) });
			}

			// The store that holds the settings keeps a key when another, 64 apart, is removed.
			PropertyStore store = new PropertyStore();
			store.SetInt(ComponentKey.ActionButton, 1, 0);
			store.SetObject(PropertyKey.ListColumnAlternateRowStyle, "kept");
			store.Remove(ComponentKey.ActionButton);
			Assert.Equal("kept", store.GetObject(PropertyKey.ListColumnAlternateRowStyle));
		}

		[Fact]
		public void ARangeOfColumnsSizesAlignsAndResets()
		{
			itList list = CreateList();
			using (TestForms.Show(list))
			{
				ListColumnRange all = list.Columns.GetRange();
				all.SetWidth(300);
				all.SetItemAlignment(StringAlignment.Center);
				list.Columns[0].HeaderText = "City";

				// Sized to the text: "Valencia" and "3300000" are far narrower than 300 pixels and
				// "3300000" is wider than "Capital" rows of True and False.
				all.AutoSizeWidth(AutoSizeColMethod.AllRows);
				Assert.InRange(list.Columns[0].Width, 20, 120);
				Assert.True(list.Columns[1].Width > list.Columns[3].Width);

				all.AutoAlign();
				Assert.Equal(StringAlignment.Near, list.Columns[0].ItemAlignment);
				Assert.Equal(StringAlignment.Far, list.Columns[1].ItemAlignment);

				all.ResetProperties();
				Assert.Equal("Name", list.Columns[0].HeaderText);
				Assert.Equal(-1, list.Columns[0].Width);

				// A cancelled resize leaves the width.
				list.Columns[0].Width = 80;
				list.UserResizingCol += (s, e) => e.Cancel = true;
				ListInput.Press(list, 2 + 80 - 2, 15);
				ListInput.Release(list, 2 + 80 - 2 + 40, 15);
				Assert.Equal(80, list.Columns[0].Width);
			}
		}
	}
}
