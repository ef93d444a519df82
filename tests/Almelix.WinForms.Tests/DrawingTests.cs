using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;
using App.WinForms.Internal;
using Xunit;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// What the drawing classes decide: the renderer in use, the change a style reports, and the
	/// plain text of formatted text.
	/// </summary>
	public class DrawingTests
	{
		[Fact]
		public void TheThemedRendererDrawsOnlyWhereVisualStylesAreOn()
		{
			ThemeManager theme = new ThemeManager();
			Assert.False(theme.IsAppDomainThemed());
			theme.SetAppDomainThemed(true);
			// A ThemeManager built from another one takes over its themed state.
			Assert.True(new ThemeManager(theme).IsAppDomainThemed());

			itList list = new itList();
			using (Form form = TestForms.Show(list))
			{
				// Visual styles are used only when the user enables them and the client area is
				// styled. ThemeStyle.Classic turns them off.
				bool styled = VisualStyleInformation.IsEnabledByUser && (Application.VisualStyleState & VisualStyleState.ClientAreaEnabled) != 0;
				Assert.Equal(styled, list.UsingVisualStyles);
				list.ThemeStyle = ThemeStyle.Classic;
				Assert.False(list.UsingVisualStyles);
			}
		}

		[Fact]
		public void ADisplayStyleTellsItsListenerOfRealChangesOnly()
		{
			int changes = 0;
			EventHandler listener = delegate { changes++; };
			DisplayStyle style = new DisplayStyle();
			DisplayStyle.SetEventHandler(null, style, listener);
			style.BackColor = Color.Red;
			// Setting the same colour again raises no change, so the three assignments count 2.
			style.BackColor = Color.Red;
			style.Font = SystemFonts.DefaultFont;
			Assert.Equal(2, changes);

			// A copy starts without listeners; moving the listener to it leaves the old style silent.
			DisplayStyle copy = (DisplayStyle)style.Clone();
			copy.ForeColor = Color.Blue;
			Assert.Equal(2, changes);
			DisplayStyle.SetEventHandler(style, copy, listener);
			style.ForeColor = Color.Blue;
			copy.ForeColor = Color.Green;
			Assert.Equal(3, changes);
		}

		[Fact]
		public void FormattedTextLosesItsTagsOnly()
		{
			Assert.Equal("bold red big", FormattedTextHelper.ToPlainText("<b>bold</b> <forecolor value=\"Red\">red</forecolor> <font value=\"Arial,12\">big</font>"));
			// Unknown tags and tags in other letter case stay as text, and an empty known pair
			// drops out.
			Assert.Equal("a <x>b</x> <B>c</B>", FormattedTextHelper.ToPlainText("a <x>b</x> <B>c</B><i></i>"));
			// Text made only of tags gives null rather than an empty string.
			Assert.Null(FormattedTextHelper.ToPlainText("<u><sub></sub></u>"));
		}
	}
}
