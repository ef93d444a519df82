using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
/// <summary>
/// Modal dialog that edits a StringTranslationList in place; the editor that opens it passes a
/// clone, so Cancel leaves the property's own list untouched.
/// </summary>
internal sealed class StringTranslationForm: Form
{
	/// <summary>
	/// Initializes a new instance of the <see cref="StringTranslationForm"/> class
	/// with the specified translation list.
	/// </summary>
	/// <param name="translationList">The <see cref="StringTranslationList"/> instance being edited.</param>
	internal StringTranslationForm(StringTranslationList translationList)
	{
		this.translationList = translationList;

		this.InitializeComponent();
		// The editor title resource is a format string whose single placeholder takes the edited
		// list's type name.
		this.Text = string.Format(ArgumentGuard.Culture, ImageResources.GetString(ResourceKeys.EditorTitle), translationList.GetType().Name);

		this.textLabel.Text = ImageResources.GetString(ResourceKeys.TextLabel);
		this.keyLabel.Text = ImageResources.GetString(ResourceKeys.KeyLabel);
		this.addButton.Text = ImageResources.GetString(ResourceKeys.Add);
		this.removeButton.Text = ImageResources.GetString(ResourceKeys.Remove);
		this.okButton.Text = ImageResources.GetString(ResourceKeys.OK);
		this.cancelButton.Text = ImageResources.GetString(ResourceKeys.Cancel);

		// Layout stays suspended while the data source, column alignment, theme and header button
		// are set up, so the list is laid out once at ResumeLayout.
		this.list.SuspendLayout();
		this.list.DataSource = this.translationList;
		ListColumnRange range = this.list.Columns.GetRange();
		range.SetHeaderLineAlignment(StringAlignment.Center);
		range.SetItemLineAlignment(StringAlignment.Center);

		this.list.CustomThemeProvider = new DefaultThemeProvider();

		// Column 0 holds the keys; its Select All header button also answers Ctrl+A.
		ListColumn column = this.list[0];
		HeaderButton button = new HeaderButton(ImageResources.GetString(ResourceKeys.SelectAll));
		button.Shortcut = Shortcut.CtrlA;
		column.HeaderButton1 = button;

		column = this.list[1];
		column.HeaderText = ImageResources.GetString(ResourceKeys.TextHeader);

		this.addButton.Click += this.OnAdd;
		this.okButton.Click += this.OnOKAndCancel;
		this.cancelButton.Click += this.OnOKAndCancel;
		this.removeButton.Click += this.OnRemove;
		this.list.HeaderButtonClick += this.OnHeaderButtonClick;
		this.list.RowStateChanged += this.OnListRowStateChanged;
		EventHandler eventHandler = this.OnTextChanged;
		this.keyBox.TextChanged += eventHandler;
		this.textBox.TextChanged += eventHandler;

		// Selecting the first row lets Remove start enabled through the row state handler; with no
		// rows, Select All has nothing to act on and is disabled.
		if (this.list.Rows > 0)
		{
			this.list.SelectedIndex = 0;
		}
		else
		{
			this.list[0].HeaderButton1.State = HeaderButtonState.Disabled;
		}

		this.list.ResumeLayout();
	}

	/// <summary>
	/// Releases the unmanaged resources used by the <see cref="StringTranslationForm"/>
	/// and optionally releases the managed resources.
	/// </summary>
	/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources;
	///<b>false</b> to release only unmanaged resources.</param>
	protected override void Dispose(bool disposing)
	{
		try
		{
			// The flag makes a second Dispose skip the unsubscription, which already ran the first
			// time.
			if (disposing && !this.disposed)
			{
				this.disposed = true;
				this.addButton.Click -= this.OnAdd;
				EventHandler eventHandler = this.OnOKAndCancel;
				this.okButton.Click -= eventHandler;
				this.cancelButton.Click -= eventHandler;
				this.removeButton.Click -= this.OnRemove;
				this.list.HeaderButtonClick -= this.OnHeaderButtonClick;
				this.list.RowStateChanged -= this.OnListRowStateChanged;
				eventHandler = this.OnTextChanged;
				this.keyBox.TextChanged -= eventHandler;
				this.textBox.TextChanged -= eventHandler;
			}
		}
		finally
		{
			// The list reference is dropped on every path, even if unsubscribing throws, so the
			// form holds no reference to the list after disposal.
			this.translationList = null;
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.keyLabel = new CaptionLabel();
		this.keyBox = new FormTextBox();
		this.textLabel = new CaptionLabel();
		this.textBox = new FormTextBox();
		this.addButton = new CommandButton();
		this.removeButton = new CommandButton();
		this.okButton = new CommandButton();
		this.cancelButton = new CommandButton();
		this.list = new itList();
		this.list.BeginInit();
		this.SuspendLayout();
		// 
		// keyLabel
		// 
		this.keyLabel.Location = new Point(320, 24);
		this.keyLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.keyLabel.TabIndex = 0;
		// 
		// keyBox
		// 
		this.keyBox.Location = new Point(320, 40);
		this.keyBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.keyBox.TabIndex = 1;
		// 
		// textLabel
		// 
		this.textLabel.Location = new Point(320, 72);
		this.textLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.textLabel.TabIndex = 2;
		// 
		// textBox
		// 
		this.textBox.Location = new Point(320, 88);
		this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.textBox.TabIndex = 3;
		// 
		// addButton
		// 
		this.addButton.Enabled = false;
		this.addButton.Location = new Point(320, 136);
		this.addButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.addButton.TabIndex = 4;
		// 
		// removeButton
		// 
		this.removeButton.Enabled = false;
		this.removeButton.Location = new Point(320, 170);
		this.removeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.removeButton.TabIndex = 5;
		// 
		// okButton
		// 
		this.okButton.Location = new Point(23, 272);
		this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.okButton.TabIndex = 6;
		// 
		// cancelButton
		// 
		this.cancelButton.Location = new Point(135, 272);
		this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.cancelButton.TabIndex = 7;
		// 
		// list
		// 
		this.list.Location = new Point(24, 24);
		this.list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.list.ColumnHeaders = true;
		this.list.CustomHeaderStyle = true;
		this.list.HeaderHeight = -2;
		this.list.IntegralHeight = false;
		this.list.ListRows = 6;
		this.list.ScrollBarVisibility = ScrollBarVisibility.VertAlwaysVisible;
		this.list.SelectionMode = SelectionMode.MultiExtended;
		this.list.Size = new Size(272, 228);
		this.list.TabIndex = 9;
		// 
		// StringTranslationForm
		// 
		this.AutoScaleBaseSize = new Size(5, 14);
		this.CausesValidation = false;
		this.ClientSize = new Size(588, 320);
		this.Controls.Add(this.keyLabel);
		this.Controls.Add(this.keyBox);
		this.Controls.Add(this.textLabel);
		this.Controls.Add(this.textBox);
		this.Controls.Add(this.addButton);
		this.Controls.Add(this.removeButton);
		this.Controls.Add(this.okButton);
		this.Controls.Add(this.cancelButton);
		this.Controls.Add(this.list);
		this.DockPadding.All = 24;
		this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.MinimumSize = new Size(596, 354);
		this.ShowInTaskbar = false;
		this.SizeGripStyle = SizeGripStyle.Show;
		this.StartPosition = FormStartPosition.CenterParent;
		this.list.EndInit();
		this.ResumeLayout(false);
	}
	/// <summary>
	/// Closes the editor dialog box when a user clicks on OK or Cancel button.
	/// </summary>
	/// <param name="sender">The <see cref="CommandButton"/> which generated the event.</param>
	/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
	private void OnOKAndCancel(object sender, EventArgs e)
	{
		if (sender == this.okButton)
		{
			this.DialogResult = DialogResult.OK;
		}
		else if (sender == this.cancelButton)
		{
			this.DialogResult = DialogResult.Cancel;
		}
	}
	/// <summary>
	/// Adds new key-value pair based on user input.
	/// </summary>
	/// <param name="sender">The <see cref="CommandButton"/> which generated the event.</param>
	/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
	private void OnAdd(object sender, EventArgs e)
	{
		this.list.SuspendLayout();
		try
		{
			// The key is not checked here; OnTextChanged keeps Add disabled unless the key is
			// non-empty and not already in the list.
			this.translationList.Add(this.keyBox.Text, this.textBox.Text);
			// Clearing both boxes raises TextChanged, which disables Add again until new text is
			// typed.
			this.keyBox.Text = null;
			this.textBox.Text = null;
			this.keyBox.Focus();
			this.list.ClearSelectedRows();
			// The new pair is taken to be the last row, so it becomes the only selected row.
			this.list.SelectedIndex = this.list.Rows - 1;
			this.list[0].HeaderButton1.State = HeaderButtonState.Enabled;
		}
		finally
		{
			this.list.ResumeLayout();
		}
	}
	/// <summary>
	/// Removes selected key-value pairs.
	/// </summary>
	/// <param name="sender">The <see cref="CommandButton"/> which generated the event.</param>
	/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
	private void OnRemove(object sender, EventArgs e)
	{
		this.list.SuspendLayout();
		try
		{
			// The focused index is kept so that a nearby row can be selected again once the rows
			// are gone.
			int selectionIndex = this.list.SelectedIndex;
			int[] selectedRows = this.list.GetSelectedRows();
			// Rows are removed from the highest selected index down, so removing a row does not
			// shift the indices of the rows still waiting to be removed.
			for (int i = selectedRows.Length - 1; i >= 0; i--)
			{
				// Each row is removed by its key, the string in column 0, not by its index.
				this.translationList.Remove(this.list.GetString(0, selectedRows[i]));
			}
			if (this.list.Rows == 0)
			{
				this.keyBox.Focus();
				this.removeButton.Enabled = false;
				this.list[0].HeaderButton1.State = HeaderButtonState.Disabled;
			}
			else if (this.list.SelectedIndex == -1)
			{
				// If the old index is now past the end, for example index 5 when only 4 rows are
				// left, the last row is selected instead.
				if (selectionIndex < this.list.Rows)
				{
					this.list.SelectedIndex = selectionIndex;
				}
				else
				{
					this.list.SelectedIndex = this.list.Rows - 1;
				}
			}
		}
		finally
		{
			this.list.ResumeLayout();
		}
	}
	/// <summary>
	/// Selects all rows in the list when <b>Select All</b> header button is clicked.
	/// </summary>
	/// <param name="sender">The <see cref="itList"/> which generated the event.</param>
	/// <param name="e">A <see cref="Almelix.WinForms.Common.HeaderButtonClickEventArgs"/> that contains the event data.</param>
	private void OnHeaderButtonClick(object sender, HeaderButtonClickEventArgs e)
	{
		// Selecting is skipped when every row is already selected, so pressing again does not
		// change anything or raise events.
		if (this.list.Rows > 0 && this.list.SelectedCount < this.list.Rows)
		{
			this.list.SetSelected(0, -1, true);
		}
	}
	/// <summary>
	/// Called when the selection of the list is changed.
	/// Enables or disables the <see cref="removeButton"/> based on whether
	/// or not there exist one or more selected rows in the list.
	/// </summary>
	/// <param name="sender">The <see cref="itList"/> which generated the event.</param>
	/// <param name="e">A <see cref="ListRowStateChangedEventArgs"/> that contains the event data.</param>
	private void OnListRowStateChanged(object sender, ListRowStateChangedEventArgs e)
	{
		if (e.SelectedRowsChanged)
		{
			this.removeButton.Enabled = this.list.SelectedCount > 0;
		}
	}
	/// <summary>
	/// Enables or disables the <see cref="addButton"/> based on whether or not the text input boxes
	/// have valid non-empty nonduplicate text inputs.
	/// </summary>
	/// <param name="sender">The <see cref="FormTextBox"/> which generated the event.</param>
	/// <param name="e">A <see cref="EventArgs"/>that contains the event data.</param>
	private void OnTextChanged(object sender, EventArgs e)
	{
		// Add is enabled only when both boxes have text and the key is not in the list yet, so
		// keys stay unique.
		this.addButton.Enabled = ArgumentGuard.HasText(this.keyBox.Text) && ArgumentGuard.HasText(this.textBox.Text) && !this.translationList.Contains(this.keyBox.Text);
	}

	// Member fields.

	private bool disposed;

	// Components.

	private CommandButton addButton;
	private CommandButton cancelButton;
	private CommandButton removeButton;
	private CommandButton okButton;
	private CaptionLabel keyLabel;
	private CaptionLabel textLabel;
	private FormTextBox keyBox;
	private FormTextBox textBox;
	private itList list;

	// String translation list.

	private StringTranslationList translationList;
}
}
