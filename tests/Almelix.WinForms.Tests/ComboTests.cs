using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// itCombo: the drop-down list and typing into the edit box.
	/// </summary>
	public class ComboTests
	{
		private static itCombo CreateCombo()
		{
			itCombo combo = new itCombo();
			combo.DataSource = Example.Program.CreateTable();
			combo.EditMember = "Name";
			return combo;
		}

		[Fact]
		public void TheDropDownOpensBelowTheComboAndItsRowSetsTheText()
		{
			itCombo combo = CreateCombo();
			int dropped = 0, hidden = 0;
			combo.ListDropped += (s, e) => dropped++;
			combo.ListHidden += (s, e) => hidden++;
			using (Form form = TestForms.Show(combo, 200, 21))
			{
				// With auto-resize off, the drop-down keeps the 300-pixel width set next.
				combo.DropDownAutoResizeMethod = ListDropDownAutoResizeMethod.None;
				combo.DropDownWidth = 300;
				combo.DropDownPosition = DropDownPosition.AlignRight;
				combo.DroppedDown = true;
				// Lets the drop-down form appear in OpenForms. Single expects it to be the only
				// form besides the test form.
				Application.DoEvents();
				Form list = Application.OpenForms.Cast<Form>().Single(f => f != form);
				Assert.Equal(1, dropped);
				// AlignRight lines up the right edges. On the 200-pixel combo the list's left edge
				// is 200 - 300 = -100, and its top is the combo's bottom.
				Assert.Equal(new Rectangle(combo.PointToScreen(new Point(combo.Width - 300, combo.Height)), new Size(300, list.Height)), list.Bounds);

				ListInput.Key(combo, Keys.Down);
				ListInput.Key(combo, Keys.Down);
				ListInput.Key(combo, Keys.Return);
				Assert.False(combo.DroppedDown);
				Assert.Equal(1, hidden);
				Assert.Equal("Madrid", combo.Text);
				Assert.Equal(2, combo.SelectedIndex);
				combo.EditMember = "Capital";
				Assert.Equal("True", combo.Text);
				combo.EditMember = "Name";

				// Placeholders take column indexes, so 0 is Name, 3 is Capital, and row 2 gives
				// "Madrid (True)".
				combo.EditFormat = "{0} ({3})";
				Assert.Equal("Madrid (True)", combo.Text);
				combo.EditFormat = null;
				combo.EditMember = null;
				// With neither EditMember nor EditFormat set, EditCol picks the column, and column
				// 1 holds the population.
				combo.EditCol = 1;
				Assert.Equal("3300000", combo.Text);
			}
		}

		[Fact]
		public void TypingCompletesFromTheListInTheShownEditBox()
		{
			itCombo combo = CreateCombo();
			combo.AutoFindMethod = ListAutoFindMethod.TypeAhead;
			using (Form form = TestForms.Show(combo, 200, 21))
			{
				// In DropDown style the edit box is the combo's only child control.
				TextBox edit = (TextBox)combo.Controls[0];
				KeyPressEventArgs key = new KeyPressEventArgs('m');
				TestForms.Raise(combo, "OnKeyPress", key);
				Assert.True(key.Handled);
				Assert.Equal("Madrid", combo.Text);
				Assert.Equal(2, combo.SelectedIndex);
				// The completed part stays selected, so the next typed key replaces it.
				Assert.Equal("adrid", edit.SelectedText);

				// The completed text is seen in the edit box.
				using (Bitmap screen = new Bitmap(edit.Width, edit.Height))
				{
					using (Graphics graphics = Graphics.FromImage(screen))
					{
						graphics.CopyFromScreen(edit.PointToScreen(Point.Empty), Point.Empty, edit.Size);
					}
					// At least one pixel on the middle line must differ from the back colour,
					// which shows text was painted.
					Assert.Contains(Enumerable.Range(0, edit.Width), x => screen.GetPixel(x, edit.Height / 2).ToArgb() != edit.BackColor.ToArgb());
				}

				string startsWith = "Se";
				string newText = null;
				// The typed key is appended to startsWith, and the completion comes back in
				// newText.
				Assert.Equal(3, combo.AutoFindRow(ref startsWith, 'v', AutoFindRowOptions.Default, ref newText));
				Assert.Equal("Sev", startsWith);
				Assert.Equal("Seville", newText);
				Assert.Equal("Porto", combo.EditTextFromRow(1, AutoFindRowOptions.Default));
				Assert.Equal(1, combo.RowFromEditText("Porto", AutoFindRowOptions.Default));
			}
		}

		[Fact]
		public void KeysWithTheListClosedMoveTheRowOrOpenIt()
		{
			itCombo combo = CreateCombo();
			using (Form form = TestForms.Show(combo, 200, 21))
			{
				combo.Text = "Lisbon";
				ListInput.Key(combo, Keys.Down);
				Assert.Equal("Porto", combo.Text);
				Assert.False(combo.DroppedDown);
				// With the list closed, Escape and Return are left unhandled and pass on to the
				// form.
				Assert.False(ListInput.Key(combo, Keys.Escape).Handled);
				Assert.False(ListInput.Key(combo, Keys.Return).Handled);

				ListInput.Key(combo, Keys.Alt | Keys.Down);
				Assert.True(combo.DroppedDown);
				ListInput.Key(combo, Keys.Escape);
				Assert.False(combo.DroppedDown);
				// Under Mono the shown drop-down took the focus; a click in the edit box gives it back.
				combo.Controls[0].Focus();
				ListInput.Key(combo, Keys.F4);
				Assert.True(combo.DroppedDown);
				ListInput.Key(combo, Keys.F4);
				Assert.False(combo.DroppedDown);
				Assert.Equal("Porto", combo.Text);

				Assert.Throws<InvalidOperationException>(() => combo.DropDownWidth = 300);
				combo.UpDown = true;
				// In UpDown mode the list cannot open, and F4 is ignored.
				Assert.Throws<InvalidOperationException>(() => combo.DroppedDown = true);
				ListInput.Key(combo, Keys.F4);
				Assert.False(combo.DroppedDown);
				combo.UpDown = false;
				combo.DropDownStyle = ComboBoxStyle.Simple;
				// Simple style has no drop-down to open.
				Assert.Throws<InvalidOperationException>(() => combo.DroppedDown = true);
			}
		}

		[Fact]
		public void ATextNotInTheListIsRefusedOnlyWithLimitToList()
		{
			itCombo combo = CreateCombo();
			combo.AutoFindMethod = ListAutoFindMethod.TypeAhead;
			combo.LimitToList = true;
			int notInList = 0;
			combo.NotInList += (s, e) => notInList++;
			using (Form form = TestForms.Show(combo, 200, 21))
			{
				TextBox edit = (TextBox)combo.Controls[0];
				combo.Text = "Porto";
				edit.Text = "Rome";
				// With LimitToList on, an unmatched text goes back to the last valid row and
				// raises NotInList once.
				Assert.Equal("Porto", edit.Text);
				Assert.Equal(1, combo.SelectedIndex);
				Assert.Equal(1, notInList);

				KeyPressEventArgs key = new KeyPressEventArgs('x');
				// No row starts with "x", so the key is swallowed and counts as another NotInList.
				TestForms.Raise(combo, "OnKeyPress", key);
				Assert.True(key.Handled);
				Assert.Equal(2, notInList);

				combo.LimitToList = false;
				edit.Text = "Rome";
				Assert.Equal("Rome", combo.Text);
				Assert.Equal(-1, combo.SelectedIndex);
				Assert.Equal(2, notInList);
			}
		}

		[Fact]
		public void AnEmptyEditTextSelectsNoRowAndShowsTheCueText()
		{
			itCombo combo = CreateCombo();
			combo.CueText = "Pick a city";
			using (Form form = TestForms.Show(combo, 200, 21))
			{
				TextBox edit = (TextBox)combo.Controls[0];
				combo.Text = "Porto";
				combo.Text = "";
				// An empty text reads back as null and selects no row.
				Assert.Null(combo.Text);
				Assert.Equal(-1, combo.SelectedIndex);
				Assert.Equal(-1, combo.RowFromEditText(null, AutoFindRowOptions.Default));
				Assert.Null(combo.EditTextFromRow(-1, AutoFindRowOptions.Default));

				TextBox other = new TextBox();
				form.Controls.Add(other);
				other.Focus();
				Application.DoEvents();
				// Once the focus leaves, the edit box shows the cue text while Text stays null.
				Assert.Equal("Pick a city", edit.Text);
				Assert.Null(combo.Text);
			}
		}

		[Fact]
		public void UpDownButtonsStepTheRowsAndTheEditAreaIsOwnerDrawn()
		{
			itCombo combo = CreateCombo();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.OwnerDraw = true;
			int draws = 0;
			combo.DrawComboEdit += (s, e) => draws++;
			using (Form form = TestForms.Show(combo, 200, 21))
			{
				// DropDownList with OwnerDraw has no edit box, and the area is painted through
				// DrawComboEdit.
				Assert.Empty(combo.Controls);
				Assert.NotEqual(0, draws);
				draws = 0;
				combo.UpDown = true;
				Application.DoEvents();
				Assert.NotEqual(0, draws);

				// The down half is 4 pixels above the bottom edge and the up half 4 below the top,
				// both 5 pixels from the right edge.
				Point down = new Point(combo.Width - 5, combo.Height - 4), up = new Point(combo.Width - 5, 4);
				ListInput.Click(combo, down.X, down.Y);
				ListInput.Click(combo, down.X, down.Y);
				Assert.Equal("Porto", combo.Text);
				ListInput.Click(combo, up.X, up.Y);
				Assert.Equal(0, combo.SelectedIndex);

				combo.DropDownStyle = ComboBoxStyle.DropDown;
				Assert.Single(combo.Controls);
				combo.DropDownStyle = ComboBoxStyle.Simple;
				// Simple style shows the list under the edit area, so the control grows taller.
				Assert.True(combo.Height > 100);
			}
		}
	}
}
