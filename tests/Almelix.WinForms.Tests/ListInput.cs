using System.Drawing;
using System.Windows.Forms;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// Mouse input for the list tests: the lists hit-test the cursor position, so the cursor is
	/// put on the point before the control gets its mouse events. A move ends a press that the
	/// X server does not see held, so the cursor moves between down and up only for a drag.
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
	}
}
