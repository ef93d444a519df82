using System;
using System.ComponentModel;
using System.ComponentModel.Design;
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

		/// <summary>
		/// The example's data: a small table of cities.
		/// </summary>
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

		internal static Form CreateForm()
		{
			DataTable table = CreateTable();
			Form form = new Form();
			form.Text = "Almelix.WinForms example";
			form.ClientSize = new Size(790, 300);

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

			// The designer's part: a property window on the list's first column, where the type
			// editors open, and the list designer's verb, which opens the settings dialog.
			PropertyGrid grid = new PropertyGrid();
			grid.SetBounds(520, 10, 260, 280);
			form.Shown += delegate { grid.SelectedObject = list.Columns[0]; };
			Button settings = new Button();
			settings.SetBounds(260, 8, 110, 26);
			IDesigner designer = TypeDescriptor.CreateDesigner(list, typeof(IDesigner));
			designer.Initialize(list);
			settings.Text = designer.Verbs[0].Text;
			// A designer shows the new selection after the dialog: its Remove or Reset may have
			// disposed the column the window showed.
			settings.Click += delegate
			{
				grid.SelectedObject = null;
				designer.Verbs[0].Invoke();
				grid.SelectedObject = list.Columns.Count > 0 ? list.Columns[0] : null;
			};
			form.Controls.Add(grid);
			form.Controls.Add(settings);
			return form;
		}
	}
}
