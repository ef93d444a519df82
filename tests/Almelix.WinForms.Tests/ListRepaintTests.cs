using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.ListControls;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class ListRepaintTests
	{
		[Fact]
		public void EachChangeAfterAPaintRepaintsTheList()
		{
			itList list = new itList();
			list.DataSource = Example.Program.CreateTable();
			using (Form form = TestForms.Show(list))
			{
				int paints = 0;
				list.Paint += delegate { paints++; };
				list.BackColor = Color.Yellow;
				// Update paints the pending invalidation at once, so each colour change counts as
				// one paint.
				list.Update();
				Assert.Equal(1, paints);
				list.BackColor = Color.White;
				list.Update();
				Assert.Equal(2, paints);
			}
		}
	}
}
