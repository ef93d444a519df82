using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Almelix.WinForms.Tests
{
	/// <summary>
	/// The example's data and form, for the tests: a small table of cities and a shown form that
	/// holds the control under test.
	/// </summary>
	internal static class TestForms
	{
		internal static DataTable CreateTable()
		{
			DataTable table = new DataTable("Cities");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Population", typeof(int));
			table.Columns.Add("Founded", typeof(DateTime));
			table.Columns.Add("Capital", typeof(bool));
			table.Rows.Add("Lisbon", 545000, new DateTime(1179, 1, 1), true);
			table.Rows.Add("Porto", 232000, new DateTime(1123, 1, 1), false);
			table.Rows.Add("Madrid", 3300000, new DateTime(1083, 1, 1), true);
			table.Rows.Add("Seville", 684000, new DateTime(1248, 1, 1), false);
			table.Rows.Add("Valencia", 792000, new DateTime(1238, 1, 1), false);
			return table;
		}

		/// <summary>
		/// Puts the control on a new form, shows it and lets the pending messages run. The caller
		/// disposes the form.
		/// </summary>
		internal static Form Show(Control control, int width = 500, int height = 245)
		{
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
	}
}
