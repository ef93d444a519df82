using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.ListControls;

namespace Almelix.WinForms.Example
{
	/// <summary>
	/// The library's example: a form with an itList and an itCombo, both bound to one small table.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(CreateForm());
		}

		internal static Form CreateForm()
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

			Form form = new Form();
			form.Text = "Almelix.WinForms example";
			form.ClientSize = new Size(520, 300);

			itCombo combo = new itCombo();
			combo.Location = new Point(10, 10);
			combo.Width = 240;
			combo.DataSource = table;
			combo.EditMember = "Name";
			combo.AutoFindMethod = ListAutoFindMethod.TypeAhead;

			itList list = new itList();
			list.Location = new Point(10, 45);
			list.Size = new Size(500, 245);
			list.ColumnHeaders = true;
			list.DataSource = table;

			form.Controls.Add(combo);
			form.Controls.Add(list);
			return form;
		}
	}
}
