using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class LookTests
	{
		private class CountingTheme : ThemeProvider
		{
			public int Asked;

			/// <summary>
			/// Only counts how often a color is asked for; the returned color is never checked.
			/// </summary>
			public override Color GetThemeColor(ThemeColor themeColor, ElementState state)
			{
				Asked++;
				return Color.Empty;
			}
		}

		[Fact]
		public void BorderAlternateRowsAndThemeProviderArePaintedOnceSet()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.DataSource = Example.Program.CreateTable();
			using (Form form = TestForms.Show(list))
			{
				CountingTheme theme = new CountingTheme();
				list.BorderStyle = BorderStyle.FixedSingle;
				list.CustomThemeProvider = theme;
				// Lets the pending repaint run, so the provider is asked for colors.
				Application.DoEvents();
				Assert.True(theme.Asked > 0);
				int paints = 0;
				// The handler is attached after the first paint, so it only counts repaints caused
				// by the style change.
				list.Paint += (s, e) => paints++;
				list.Columns[0].AlternateRowStyle = new DisplayStyle(Color.Yellow, Color.Blue);
				Application.DoEvents();
				Assert.True(paints > 0);

				using (Bitmap bitmap = TestForms.Paint(list))
				{
					Rectangle row0 = list.LayoutInfo.GetItemLayout(0, 0).Bounds;
					Rectangle row1 = list.LayoutInfo.GetItemLayout(0, 1).Bounds;
					// Pixel column 0 is the FixedSingle border.
					Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(0, row0.Y).ToArgb());
					// Sampled 3 pixels in from the right and 2 down, away from the row's edges.
					// Row 0 keeps BackColor, and row 1 takes the alternate yellow.
					Assert.Equal(list.BackColor.ToArgb(), bitmap.GetPixel(row0.Right - 3, row0.Y + 2).ToArgb());
					Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(row1.Right - 3, row1.Y + 2).ToArgb());
				}
			}
		}

		[Fact]
		public void RowsTakeThePreferredHeightOrFitTheirText()
		{
			DataTable table = Example.Program.CreateTable();
			table.Rows[1]["Name"] = "Porto\nby the sea";
			itList list = new itList();
			list.DataSource = table;
			using (Form form = TestForms.Show(list))
			{
				ListLayoutInfo layout = list.LayoutInfo;
				list.PreferredRowHeight = 30;
				Assert.Equal(30, layout.GetItemLayout(0, 1).Bounds.Y - layout.GetItemLayout(0, 0).Bounds.Y);

				// Once rows are sized to fit their text, the one-line row 0 is shorter than 30 and
				// the two-line row 1 is taller than it.
				list.AutoSizeRows(AutoSizeRowsOptions.None, 0, 0, 0, -1);
				int height0 = layout.GetItemLayout(0, 0).Bounds.Height;
				Assert.True(height0 < 30);
				Assert.True(layout.GetItemLayout(0, 1).Bounds.Height > height0);
			}
		}

		[Fact]
		public void LayoutInfoTellsVisibleAndOffScreenRowsAndColumns()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.IntegralHeight = false;
			list.DataSource = Example.Program.CreateTable();
			// At 160 by 80, row 4 and column 3 do not fit, so both scroll bars appear. At 500 by
			// 245 everything fits and they go away.
			using (Form form = TestForms.Show(list, 160, 80))
			{
				ListLayoutInfo layout = list.LayoutInfo;
				Assert.Equal(Visibility.Visible, layout.GetRowVisibility(0));
				Assert.Equal(Visibility.OffScreen, layout.GetRowVisibility(4));
				Assert.Equal(Visibility.Visible, layout.GetColumnVisibility(0));
				Assert.Equal(Visibility.OffScreen, layout.GetColumnVisibility(3));
				layout.ScrollColIntoView(3);
				Assert.Equal(Visibility.Visible, layout.GetColumnVisibility(3));
				// At this width, bringing column 3 into view pushes column 0 out of view.
				Assert.Equal(Visibility.OffScreen, layout.GetColumnVisibility(0));
				Assert.True(layout.HScrollVisible);
				Assert.True(layout.VScrollVisible);
				list.Size = new Size(500, 245);
				Application.DoEvents();
				Assert.False(layout.HScrollVisible);
				Assert.False(layout.VScrollVisible);
			}
		}
	}
}
