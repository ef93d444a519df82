using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.WinForms.Internal
{
/// <summary>
/// Modal dialog that edits a cloneable value in a property grid. The value is changed in place,
/// so the editor that opens it passes a clone and keeps it only when the dialog returns OK.
/// </summary>
internal sealed class CloneableEditorForm: Form
{
	/// <summary>
	/// Initializes a new instance of the <see cref="CloneableEditorForm"/> class.
	/// </summary>
	/// <param name="value">The object to edit.</param>
	/// <param name="title">The caption of the dialog.</param>
	/// <param name="helpVisible">Whether the grid shows the description of the selected property.</param>
	/// <param name="rows">The number of grid rows the dialog is made tall enough to show.</param>
	internal CloneableEditorForm(ICloneable value, string title, bool helpVisible, int rows)
	{
		ThemedPropertyGrid grid = new ThemedPropertyGrid();
		CommandButton okButton = new CommandButton();
		CommandButton cancelButton = new CommandButton();
		this.SuspendLayout();
		this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
		// A grid row is the font height plus 2 pixels; the description pane, when shown, takes
		// about four more rows.
		int gridHeight = (rows + (helpVisible ? 4 : 0)) * (this.Font.Height + 2) + 4;
		grid.HelpVisible = helpVisible;
		grid.SelectedObject = value;
		grid.Bounds = new Rectangle(12, 12, 312, gridHeight);
		grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		grid.TabIndex = 0;
		okButton.Text = ImageResources.GetString(ResourceKeys.OK);
		okButton.DialogResult = DialogResult.OK;
		okButton.Location = new Point(12, gridHeight + 24);
		okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		okButton.TabIndex = 1;
		cancelButton.Text = ImageResources.GetString(ResourceKeys.Cancel);
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Location = new Point(124, gridHeight + 24);
		cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		cancelButton.TabIndex = 2;
		this.AcceptButton = okButton;
		this.CancelButton = cancelButton;
		this.ClientSize = new Size(336, gridHeight + 60);
		this.Controls.Add(grid);
		this.Controls.Add(okButton);
		this.Controls.Add(cancelButton);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.ShowInTaskbar = false;
		this.SizeGripStyle = SizeGripStyle.Show;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = title;
		this.ResumeLayout(false);
	}
}
}
