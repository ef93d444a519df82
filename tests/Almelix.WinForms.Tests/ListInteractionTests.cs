using System;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// The list's interactive jobs: group headers, check boxes, custom drawing and painters,
	/// buttons, the context menu, shortcuts and tooltips, through the mouse, keys and paint.
	/// </summary>
	public class ListInteractionTests
	{
		/// <summary>
		/// Headers are on and the table is bound before the form is shown.
		/// </summary>
		private static itList CreateList()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.DataSource = Example.Program.CreateTable();
			return list;
		}

		[Fact]
		public void GroupHeadersShowTheirButtonsAndHideTheNextGroup()
		{
			itList list = CreateList();
			list.GroupHeaderHeight = 24;
			using (Form form = TestForms.Show(list))
			{
				ListGroupHeaderSettings facts = new ListGroupHeaderSettings("Facts");
				// The button hides the one group after Facts: Flag, over column 3.
				facts.ShowHideButton = new ShowHideButton(1);
				list.Columns[0].GroupHeaderSettings = new ListGroupHeaderSettings("City");
				list.Columns[0].GroupHeaderSettings.Button1 = new HeaderButton("Find");
				list.Columns[1].GroupHeaderSettings = facts;
				list.Columns[3].GroupHeaderSettings = new ListGroupHeaderSettings("Flag");
				// Lets the pending layout run, so the LayoutInfo rectangles reflect the new
				// settings.
				Application.DoEvents();
				HeaderButtonClickEventArgs clicked = null;
				list.HeaderButtonClick += (s, e) => clicked = e;

				Assert.Equal(Visibility.Visible, list.LayoutInfo.GetGroupHeaderVisibility(3));
				ListInput.Click(list, list.LayoutInfo.GetGroupHeaderLayout(0).HeaderButton1Rectangle);
				// A group header's button reports GroupHeader1, not Header1.
				Assert.Equal(HeaderButtonId.GroupHeader1, clicked.Id);
				ListInput.Click(list, list.LayoutInfo.GetGroupHeaderLayout(2).ShowHideButtonRectangle);
				Assert.True(facts.ShowHideButton.Hide);
				Assert.Equal(Visibility.Hidden, list.LayoutInfo.GetGroupHeaderVisibility(3));
				Assert.Equal(Visibility.Hidden, list.LayoutInfo.GetColumnVisibility(3));
				// Column 2 stays visible; only the Flag group's column 3 is hidden.
				Assert.Equal(Visibility.Visible, list.LayoutInfo.GetColumnVisibility(2));

				// A copy's own button shows the group again.
				ListGroupHeaderSettings copy = facts.Clone();
				list.Columns[1].GroupHeaderSettings = copy;
				ListInput.Click(list, list.LayoutInfo.GetGroupHeaderLayout(2).ShowHideButtonRectangle);
				// The clone carried Hide set to true, so its click turns it off.
				Assert.False(copy.ShowHideButton.Hide);
				Assert.Equal(Visibility.Visible, list.LayoutInfo.GetColumnVisibility(3));
			}
		}

		[Fact]
		public void ClickingACheckBoxChecksTheRow()
		{
			itList list = CreateList();
			list.CheckedList = true;
			list.CheckedListCol = 0;
			using (Form form = TestForms.Show(list))
			{
				ListRowCheckStateChangingEventArgs changing = null;
				list.RowCheckStateChanging += (s, e) => changing = e;
				Rectangle box = list.LayoutInfo.GetItemLayout(0, 1).CheckedListCheckBoxRectangle;

				ListInput.Click(list, box);
				Assert.Equal(1, changing.Row);
				Assert.Equal(CheckState.Checked, changing.NewState);
				Assert.Equal(ListUserAction.Mouse, changing.UserAction);
				// A mouse click carries no key character.
				Assert.Equal('\0', changing.UserKeyChar);
				Assert.True(list.GetListRow(1).IsChecked);
				// A second click unchecks the row, because a two-state box has no indeterminate
				// step.
				ListInput.Click(list, box);
				Assert.True(list.GetListRow(1).IsUnchecked);
			}
		}

		[Fact]
		public void ACheckChangeCanBeCancelledAndThreeStatesCycle()
		{
			itList list = CreateList();
			list.CheckedList = true;
			list.CheckedListCol = 0;
			using (Form form = TestForms.Show(list))
			{
				int changed = 0;
				list.RowStateChanged += (s, e) => { if (e.CheckStateChanged) changed++; };
				list.RowCheckStateChanging += (s, e) => e.Cancel = e.Row == 2;
				// Only row 2 is cancelled, so no RowStateChanged is raised for it.
				ListInput.Click(list, list.LayoutInfo.GetItemLayout(0, 2).CheckedListCheckBoxRectangle);
				Assert.Equal(CheckState.Unchecked, list.GetListRow(2).CheckState);
				Assert.Equal(0, changed);

				Assert.False(list.CheckedListThreeState);
				list.CheckedListThreeState = true;
				Rectangle box = list.LayoutInfo.GetItemLayout(0, 3).CheckedListCheckBoxRectangle;
				// In three-state mode the box cycles Unchecked, Checked, Indeterminate, Unchecked,
				// which makes 3 changes.
				ListInput.Click(list, box);
				ListInput.Click(list, box);
				Assert.True(list.GetListRow(3).IsIndeterminate);
				ListInput.Click(list, box);
				Assert.True(list.GetListRow(3).IsUnchecked);
				Assert.Equal(3, changed);

				// Set by code, the state changes without asking RowCheckStateChanging.
				list.GetListRow(2).CheckState = CheckState.Checked;
				Assert.True(list.GetListRow(2).IsChecked);
				// A change set by code still raises RowStateChanged.
				Assert.Equal(4, changed);
			}
		}

		[Fact]
		public void AnOwnerDrawnListRaisesItsDrawEventsAndDrawsFormattedText()
		{
			itList list = new itList();
			list.ColumnHeaders = true;
			list.GroupHeaderHeight = 20;
			System.Data.DataTable table = Example.Program.CreateTable();
			// The markup in Porto's name is drawn in red once the column renders formatted text.
			table.Rows[1][0] = "<forecolor value=\"Red\">Porto</forecolor>";
			list.DataSource = table;
			using (Form form = TestForms.Show(list))
			{
				list.Columns[0].GroupHeaderSettings = new ListGroupHeaderSettings("Cities");
				list.Columns[0].ItemTextRenderMethod = TextRenderMethod.FormattedText;
				int headers = 0, groupHeaders = 0;
				list.DrawHeader += (s, e) =>
				{
					headers++;
					if (e.Layout.Col == 2)
					{
						e.Graphics.FillRectangle(Brushes.Lime, e.Layout.Bounds);
						e.Handled = true;
					}
				};
				list.DrawGroupHeader += (s, e) => groupHeaders++;
				list.DrawItem += (s, e) =>
				{
					if (e.Layout.Col == 1 && e.Layout.Row == 0)
					{
						e.Graphics.FillRectangle(Brushes.Lime, e.Layout.Bounds);
						e.Handled = true;
					}
				};
				Application.DoEvents();

				TestForms.Paint(list).Dispose();
				// Without OwnerDraw none of the draw events are raised.
				Assert.Equal(0, headers + groupHeaders);
				list.OwnerDraw = true;
				Application.DoEvents();
				headers = groupHeaders = 0;
				using (Bitmap bitmap = TestForms.Paint(list))
				{
					// One event per header for the 4 columns, and one group header because only
					// column 0 has settings.
					Assert.Equal(4, headers);
					Assert.Equal(1, groupHeaders);
					Rectangle handled = list.LayoutInfo.GetItemLayout(1, 0).Bounds;
					// Handled keeps the default drawing off, so every pixel of the handled cell
					// stays lime.
					Assert.Equal(handled.Width * handled.Height, TestForms.CountPixels(bitmap, handled, Color.Lime));
					handled = list.LayoutInfo.GetHeaderLayout(2).Bounds;
					Assert.Equal(handled.Width * handled.Height, TestForms.CountPixels(bitmap, handled, Color.Lime));
					Assert.True(TestForms.CountPixels(bitmap, list.LayoutInfo.GetItemLayout(0, 1).Bounds, Color.Red) > 0);
				}
			}
		}

		[Fact]
		public void PaintersDrawValuesOutOfRangeAtTheirEdgesOrNotAtAll()
		{
			// Min 10 above Max 5 throws. For PositionPainter a second argument of 0 throws, where
			// 6 is accepted.
			Assert.Throws<ArgumentOutOfRangeException>(() => new BarPainter(-1, 10, 5, Color.Blue));
			Assert.Throws<ArgumentOutOfRangeException>(() => new PositionPainter(-1, 0, 0, 10, Color.Blue));
			itList list = CreateList();
			using (Form form = TestForms.Show(list))
			{
				// Population: Lisbon 545000, Porto 232000, Madrid 3300000. A bar stops at Max, a
				// position outside the range is not drawn.
				Func<Bitmap, int, int> blue = (bitmap, row) => TestForms.CountPixels(bitmap, list.LayoutInfo.GetItemLayout(1, row).AnalysisRectangle, Color.Blue);
				list.Columns[1].SetAnalysisPainter(new BarPainter(-1, 300000, 700000, Color.Blue));
				Application.DoEvents();
				Rectangle bar = list.LayoutInfo.GetItemLayout(1, 2).AnalysisRectangle;
				using (Bitmap bitmap = TestForms.Paint(list))
				{
					// Madrid is above Max and fills the whole bar, Lisbon fills part of it, and
					// Porto is below Min and draws nothing.
					Assert.Equal(bar.Width * bar.Height, blue(bitmap, 2));
					Assert.InRange(blue(bitmap, 0), 1, bar.Width * bar.Height - 1);
					Assert.Equal(0, blue(bitmap, 1));
				}
				list.Columns[1].SetAnalysisPainter(new PositionPainter(-1, 6, 300000, 700000, Color.Blue));
				Application.DoEvents();
				using (Bitmap bitmap = TestForms.Paint(list))
				{
					// Only Lisbon lies inside the range; Porto below it and Madrid above it are
					// not drawn.
					Assert.True(blue(bitmap, 0) > 0);
					Assert.Equal(0, blue(bitmap, 1));
					Assert.Equal(0, blue(bitmap, 2));
				}
			}
		}
		[Fact]
		public void HeaderCellAndShowHideButtonsRaiseTheirClicks()
		{
			itList list = CreateList();
			using (Form form = TestForms.Show(list))
			{
				list.Columns[0].HeaderButton1 = new HeaderButton("Find");
				list.Columns[0].CellButton = new CellButton("More");
				// The button in Population's header hides the two columns after it, which includes
				// column 3.
				list.Columns[1].ShowHideButton = new ShowHideButton(2);
				// Focus is needed because the cell button is shown only on the focused row.
				list.Focus();
				Application.DoEvents();
				HeaderButtonClickEventArgs header = null;
				CellButtonClickEventArgs cell = null;
				ShowHideButtonClickEventArgs showHide = null;
				list.HeaderButtonClick += (s, e) => header = e;
				list.CellButtonClick += (s, e) => cell = e;
				list.ShowHideButtonClick += (s, e) => showHide = e;

				// The focused row shows the button of the column that has one.
				Rectangle button = list.LayoutInfo.GetItemLayout(0, 0).CellButtonRectangle;
				using (Bitmap bitmap = TestForms.Paint(list))
					Assert.True(TestForms.CountPixels(bitmap, button, SystemColors.Window) < button.Width * button.Height / 2);
				ListInput.Click(list, button);
				Assert.Equal(0, cell.Col);
				Assert.Equal(0, cell.Row);
				ListInput.Click(list, list.LayoutInfo.GetHeaderLayout(0).HeaderButton1Rectangle);
				Assert.Equal(HeaderButtonId.Header1, header.Id);
				Assert.Equal(0, header.Col);
				ListInput.Click(list, list.LayoutInfo.GetHeaderLayout(1).ShowHideButtonRectangle);
				Assert.Equal(ShowHideButtonLocation.Header, showHide.Location);
				Assert.True(showHide.Hide);
				Assert.Equal(Visibility.Hidden, list.LayoutInfo.GetColumnVisibility(3));
			}
		}

		[Fact]
		public void ACancelledShowHideClickHidesNothing()
		{
			itList list = CreateList();
			using (Form form = TestForms.Show(list))
			{
				ShowHideButton button = new ShowHideButton(1);
				list.Columns[0].ShowHideButton = button;
				list.ShowHideButtonClick += (s, e) => e.Cancel = true;
				Application.DoEvents();
				ListInput.Click(list, list.LayoutInfo.GetHeaderLayout(0).ShowHideButtonRectangle);
				Assert.False(button.Hide);
				Assert.Equal(Visibility.Visible, list.LayoutInfo.GetColumnVisibility(1));
			}
		}

		[Fact]
		public void TheContextMenuAndShortcutsReachTheirEvents()
		{
			itList list = CreateList();
			using (Form form = TestForms.Show(list))
			using (ContextMenuStrip strip = new ContextMenuStrip())
			{
				strip.Items.Add("Copy");
				list.ContextMenuStrip = strip;
				ShowListContextMenuEventArgs menu = null;
				list.ShowListContextMenu += (s, e) => menu = e;
				Rectangle row = list.LayoutInfo.GetItemLayout(0, 1).Bounds;
				Point p = list.PointToScreen(new Point(row.X + 5, row.Y + 5));
				// 0x7B is WM_CONTEXTMENU. The screen point is packed with y in the high word and x
				// in the low word.
				TestForms.Raise(list, "WndProc", Message.Create(list.Handle, 0x7B, list.Handle, (IntPtr)((p.Y << 16) | p.X)));
				Assert.Equal(ListRegion.ListRows, menu.HitTest.Region);
				Assert.Equal(1, menu.HitTest.MouseRow);
				// A request with a mouse position is not keyboard activated.
				Assert.False(menu.KeyboardActivated);
				Assert.Same(strip, menu.ContextMenuStrip);

				Shortcut shortcut = Shortcut.None;
				HeaderButtonClickEventArgs header = null;
				// Only Ctrl+K is handled, so Ctrl+B goes on to the header button's shortcut.
				list.ProcessShortcut += (s, e) => { shortcut = e.Shortcut; e.Handled = e.Shortcut == Shortcut.CtrlK; };
				list.HeaderButtonClick += (s, e) => header = e;
				list.Columns[0].HeaderButton1 = new HeaderButton("Find");
				list.Columns[0].HeaderButton1.Shortcut = Shortcut.CtrlB;
				Assert.True((bool)TestForms.Raise(list, "ProcessDialogKey", Keys.Control | Keys.K));
				Assert.Equal(Shortcut.CtrlK, shortcut);
				// The handled Ctrl+K did not click the header button.
				Assert.Null(header);
				Assert.True((bool)TestForms.Raise(list, "ProcessDialogKey", Keys.Control | Keys.B));
				Assert.Equal(HeaderButtonId.Header1, header.Id);
			}
		}

		[Fact]
		public void AKeyboardOrCancelledContextMenuRequest()
		{
			itList list = CreateList();
			using (Form form = TestForms.Show(list))
			using (ContextMenuStrip strip = new ContextMenuStrip())
			{
				strip.Items.Add("Copy");
				list.ContextMenuStrip = strip;
				ShowListContextMenuEventArgs menu = null;
				list.ShowListContextMenu += (s, e) => { menu = e; e.Cancel = true; };
				// An lParam of -1 marks a keyboard request, which has no position and so hits no
				// region.
				TestForms.Raise(list, "WndProc", Message.Create(list.Handle, 0x7B, list.Handle, (IntPtr)(-1)));
				Assert.True(menu.KeyboardActivated);
				Assert.Equal(ListRegion.None, menu.HitTest.Region);
				// Cancelling the request keeps the strip hidden.
				Assert.False(strip.Visible);
			}
		}

		[Fact]
		public void SetTooltipOffersTheTextOfTheElementUnderTheMouse()
		{
			itList list = CreateList();
			using (Form form = TestForms.Show(list))
			{
				list.Columns[1].HeaderTooltipText = "People";
				list.Columns[2].ShowHideButton = new ShowHideButton(1, false, "Show", "Hide");
				list.Columns[0].CellButton = new CellButton("More");
				list.Focus();
				Application.DoEvents();
				SetListTooltipEventArgs tooltip = null;
				list.SetTooltip += (s, e) => tooltip = e;
				Action<Rectangle> hover = r =>
				{
					// The event args carry (0, 0); the position that counts is Cursor.Position,
					// set to the centre of the rectangle.
					Cursor.Position = list.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
					TestForms.Raise(list, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
				};

				hover(list.LayoutInfo.GetHeaderLayout(1).ContentRectangle);
				Assert.Equal(ListRegion.HeaderRow, tooltip.HitTest.Region);
				Assert.Equal("People", tooltip.TooltipText);
				hover(list.LayoutInfo.GetItemLayout(0, 0).CellButtonRectangle);
				Assert.Equal("More", tooltip.TooltipText);
				hover(list.LayoutInfo.GetHeaderLayout(2).ShowHideButtonRectangle);
				// The tooltip names the click's action, so a shown column offers "Hide".
				Assert.Equal("Hide", tooltip.TooltipText);
				list.Columns[2].ShowHideButton.Hide = true;
				hover(list.LayoutInfo.GetHeaderLayout(1).ContentRectangle);
				hover(list.LayoutInfo.GetHeaderLayout(2).ShowHideButtonRectangle);
				Assert.Equal("Show", tooltip.TooltipText);
			}
		}
	}
}
