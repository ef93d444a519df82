using System.Drawing;
using System.Windows.Forms;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// Mouse and key input for the list and combo tests. The controls hit-test the cursor position,
	/// so the cursor is put on the point before the control gets its mouse events. A move ends a
	/// press that the X server does not see held, so the cursor moves between down and up only for
	/// a drag.
	/// </summary>
	internal static class ListInput
	{
		internal static void MoveTo(Control control, int x, int y)
		{
			Cursor.Position = control.PointToScreen(new Point(x, y));
			Application.DoEvents();
		}

		internal static void Press(Control control, int x, int y)
		{
			MoveTo(control, x, y);
			TestForms.Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		internal static void Release(Control control, int x, int y)
		{
			if (Cursor.Position != control.PointToScreen(new Point(x, y)))
				MoveTo(control, x, y);
			TestForms.Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		internal static void Click(Control control, int x, int y)
		{
			Press(control, x, y);
			Release(control, x, y);
		}

		/// <summary>
		/// Clicks the middle of an element's bounds.
		/// </summary>
		internal static void Click(Control control, Rectangle bounds)
		{
			Click(control, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
		}

		internal static KeyEventArgs Key(Control control, Keys keys)
		{
			KeyEventArgs e = new KeyEventArgs(keys);
			TestForms.Raise(control, "OnKeyDown", e);
			return e;
		}
	}
}
