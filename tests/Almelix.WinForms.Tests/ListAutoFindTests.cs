using System.Windows.Forms;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class ListAutoFindTests
	{
		private static void Type(itList list, char key)
		{
			TestForms.Raise(list, "OnKeyPress", new KeyPressEventArgs(key));
		}

		[Fact]
		public void TypingSelectsTheRowThatStartsWithTheKey()
		{
			itList list = new itList();
			list.DataSource = Example.Program.CreateTable();
			using (TestForms.Show(list))
			{
				// 'm' goes to Madrid, row 2.
				Type(list, 'm');
				Assert.Equal(2, list.SelectedIndex);
				// Typing 'v' after 'm' goes to Valencia, row 4.
				Type(list, 'v');
				Assert.Equal(4, list.SelectedIndex);
				// No row starts with x: the selection stays.
				Type(list, 'x');
				Assert.Equal(4, list.SelectedIndex);

				// Searching the Population column: '2' matches Porto's 232000.
				list.AutoFindCol = 1;
				Type(list, '2');
				Assert.Equal(1, list.SelectedIndex);

				list.AutoFindMember = "Population";
				// Setting AutoFindMember resets AutoFindCol to -1, and '6' then matches Seville's
				// 684000.
				Assert.Equal(-1, list.AutoFindCol);
				Type(list, '6');
				Assert.Equal(3, list.SelectedIndex);
			}
		}
	}
}
