using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Almelix.WinForms.ListControls;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// The shown form that holds the control under test, its input and its paint. The data is the
	/// example's table of cities (Example.Program.CreateTable).
	/// </summary>
	internal static class TestForms
	{
		/// <summary>
		/// Puts the control on a new form, shows it and lets the pending messages run. The pointer
		/// is first put in the screen's far corner, so no row starts hot wherever the form lands.
		/// The caller disposes the form.
		/// </summary>
		internal static Form Show(Control control, int width = 500, int height = 245)
		{
			Cursor.Position = new Point(Screen.PrimaryScreen.Bounds.Right - 1, Screen.PrimaryScreen.Bounds.Bottom - 1);
			Form form = new Form();
			form.ClientSize = new Size(width + 20, height + 20);
			control.Bounds = new Rectangle(10, 10, width, height);
			form.Controls.Add(control);
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Calls a protected member of the control (OnMouseDown, OnKeyDown…) as the window's own
		/// input would.
		/// </summary>
		internal static object Raise(Control control, string method, params object[] args)
		{
			for (Type t = control.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (m.Name == method && m.GetParameters().Length == args.Length)
					{
						object result = m.Invoke(control, args);
						Application.DoEvents();
						return result;
					}
				}
			}
			throw new MissingMethodException(control.GetType().Name, method);
		}

		/// <summary>
		/// The texts of a column, row by row in display order, joined by commas; an empty cell
		/// reads -.
		/// </summary>
		internal static string Column(itList list, int col)
		{
			string[] texts = new string[list.Rows];
			for (int row = 0; row < list.Rows; row++)
			{
				texts[row] = list.GetString(col, row) ?? "-";
			}
			return string.Join(",", texts);
		}

		/// <summary>
		/// Paints the whole control into a new bitmap. The caller disposes the bitmap.
		/// </summary>
		internal static Bitmap Paint(Control control)
		{
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
			return bitmap;
		}

		/// <summary>
		/// Counts the pixels of the area that match.
		/// </summary>
		internal static int CountPixels(Bitmap bitmap, Rectangle area, Func<Color, bool> match)
		{
			int count = 0;
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (match(bitmap.GetPixel(x, y)))
						count++;
			return count;
		}

		internal static int CountPixels(Bitmap bitmap, Rectangle area, Color color)
		{
			return CountPixels(bitmap, area, c => c.ToArgb() == color.ToArgb());
		}
	}
}
