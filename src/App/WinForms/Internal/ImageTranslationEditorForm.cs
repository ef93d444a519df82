/*
 * A modal dialog for editing an ImageTranslationList, where each entry pairs a text key with an
 * image. The collection is bound as the list's data source, and the handlers rely on the list
 * picking up each Add and Remove made on it, reading Rows and SelectedIndex afterwards.
 * Text-change and row-state handlers keep the Add, Remove and select-all header buttons enabled
 * only when their action can succeed. OK and Cancel only set DialogResult, so the caller reads the
 * edited collection after the dialog closes. Dispose unhooks every handler and drops the
 * references to the collection and the cached converter.
 */
namespace App.WinForms.Internal {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Globalization;
    using System.ComponentModel;
    using System.Drawing.Imaging;

    using Almelix.WinForms.Common;
	using Almelix.WinForms.Drawing;
	using Almelix.WinForms.ListControls;

    internal sealed class ImageTranslationEditorForm : System.Windows.Forms.Form {

        private CommandButton addButton;
        private CommandButton cancelButton;
        private CommandButton ellipsisButton;
        private CommandButton okButton;
        private CommandButton removeButton;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private CaptionLabel fileNameLabel;
        private CaptionLabel keyLabel;
        /// <summary>
        /// Column 0 holds each entry's key string and column 1 its Image; the handlers index the
        /// columns by these numbers.
        /// </summary>
        private Almelix.WinForms.ListControls.itList list;
        private FormTextBox fileNameTextBox;
        private FormTextBox keyTextBox;

        // Image format converter
        private System.ComponentModel.TypeConverter 
            imageFormatConverter = null;

        // Image list
        private Almelix.WinForms.Drawing.ImageTranslationList 
            images = null;

        // Object state
        private bool disposed = false;


        /// <summary>
        /// Initializes a-new instance of this type.
		/// </summary>
        internal ImageTranslationEditorForm(Almelix.WinForms.Drawing.ImageTranslationList imageList) {
            // A null imageList throws NullReferenceException at the GetType call in the title
            // formatting below.
            images = imageList;

            // Must run before localization, because the text assignments below need the controls
            // it creates.
            this.InitializeComponent();

            // Localization
            this.Text = string.Format(ArgumentGuard.Culture, 
                ImageResources.GetString(ResourceKeys.EditorTitle), 
                imageList.GetType().Name
                );
            fileNameLabel.Text = ImageResources.GetString(ResourceKeys.FileNameLabel);
            keyLabel.Text = ImageResources.GetString(ResourceKeys.KeyLabel);
            addButton.Text = ImageResources.GetString(ResourceKeys.Add);
            ellipsisButton.Text = ImageResources.GetString(ResourceKeys.Ellipsis);
            removeButton.Text = ImageResources.GetString(ResourceKeys.Remove);
            okButton.Text = ImageResources.GetString(ResourceKeys.OK);
            cancelButton.Text = ImageResources.GetString(ResourceKeys.Cancel);
            // The resource string must be in OpenFileDialog filter syntax, or setting Filter
            // throws ArgumentException.
            openFileDialog.Filter = ImageResources.GetString(ResourceKeys.ImagesFilter);

            // List setup
            list.SuspendLayout();
            list.DataSource = images;
            ListColumnRange columnRange = list.Columns.GetRange();
            columnRange.SetHeaderLineAlignment(
                StringAlignment.Center);
            columnRange.SetItemLineAlignment(
                StringAlignment.Center);
            list.CustomThemeProvider =
                new DefaultThemeProvider();
            {
                // Item #0: Key
                ListColumn column = list[0];
                // A Ctrl+A header button on the key column; its clicks reach
                // ListHeaderButtonClick, which selects every row.
                HeaderButton headerButton = new HeaderButton(
                    ImageResources.GetString(ResourceKeys.SelectAll));
                headerButton.Shortcut = 
                    System.Windows.Forms.Shortcut.CtrlA;
                column.HeaderButton1 = headerButton;
            }
            {
                // Item #1: Image
                ListColumn column = list[1];
                // The image column draws each image centered and scaled to fit, and its header
                // responds to no clicks.
                column.ItemContentType = ContentType.Image;
                column.ItemImageRenderMethod = ImageRenderMethod.MiddleCenterBestFit;
                column.HeaderBehavior = ListHeaderBehavior.None;
                column.HeaderText = ImageResources.GetString(ResourceKeys.ImageHeader);
            }

            // Event handlers
            addButton.Click += new System.EventHandler(this.AddButtonClick); // Add 
            // One delegate serves both OK and Cancel; CloseButtonClick tells them apart by sender.
            System.EventHandler aSendEvent = 
                new System.EventHandler(this.CloseButtonClick); // OK/Cancel
            okButton.Click += aSendEvent;
            cancelButton.Click += aSendEvent;
            ellipsisButton.Click += new System.EventHandler(this.EllipsisButtonClick); // Ellipsis
            removeButton.Click += new System.EventHandler(this.RemoveButtonClick); // Remove
            list.HeaderButtonClick += 
                new Almelix.WinForms.Common.HeaderButtonClickEventHandler(this.ListHeaderButtonClick);
            list.RowStateChanged += 
                new Almelix.WinForms.ListControls.ListRowStateChangedEventHandler(this.ListRowStateChanged);
            list.SetTooltip += 
                new Almelix.WinForms.ListControls.SetListTooltipEventHandler(this.ListSetTooltip);
            System.EventHandler bSendEvent = 
                new System.EventHandler(this.TextBoxTextChanged);
            keyTextBox.TextChanged += bSendEvent;
            fileNameTextBox.TextChanged += bSendEvent;

            // Initial selection
            if (list.Rows > 0) {
                // The handlers are hooked above so that, if this selection raises RowStateChanged,
                // ListRowStateChanged can enable Remove.
                list.SelectedIndex = 0;
            } else {
                // With no rows there is nothing to select, so select-all starts disabled until
                // AddButtonClick enables it.
                list[0].HeaderButton1.State = HeaderButtonState.Disabled;
            }
            list.ResumeLayout();
        }

        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    // The flag makes the unhooking run only once, even if Dispose is called again.
                    if (! this.disposed) {
                        this.disposed = true;

                        // Unhook event handlers
                        addButton.Click -= new System.EventHandler(this.AddButtonClick);

                        // A new delegate for the same target and method compares equal to the one
                        // added, so this removal matches it.
                        System.EventHandler bSendEvent = new System.EventHandler(this.CloseButtonClick);
                        okButton.Click -= bSendEvent;
                        cancelButton.Click -= bSendEvent;
                        ellipsisButton.Click -= new System.EventHandler(this.EllipsisButtonClick);
                        removeButton.Click -= new System.EventHandler(this.RemoveButtonClick);
                        list.HeaderButtonClick -=
                            new Almelix.WinForms.Common.HeaderButtonClickEventHandler(this.ListHeaderButtonClick);
                        list.RowStateChanged -=
                            new Almelix.WinForms.ListControls.ListRowStateChangedEventHandler(this.ListRowStateChanged);
                        list.SetTooltip -=
                            new Almelix.WinForms.ListControls.SetListTooltipEventHandler(this.ListSetTooltip);
                        System.EventHandler aSendEvent = 
                            new System.EventHandler(this.TextBoxTextChanged);
                        keyTextBox.TextChanged -= aSendEvent;
                        fileNameTextBox.TextChanged -= aSendEvent;
                    }
                }
            } finally {
                // Runs in the finally block on both dispose paths, so the references are cleared
                // and base.Dispose runs even if unhooking throws.
                images = null;
                imageFormatConverter = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Initializes this form.
        /// </summary>
        private void InitializeComponent() {
            this.keyLabel = new CaptionLabel();
            this.keyTextBox = new FormTextBox();
            this.fileNameLabel = new CaptionLabel();
            this.fileNameTextBox = new FormTextBox();
            this.ellipsisButton = new CommandButton();
            this.addButton = new CommandButton();
            this.removeButton = new CommandButton();
            this.okButton = new CommandButton();
            this.cancelButton = new CommandButton();
            this.list = new Almelix.WinForms.ListControls.itList();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.list.BeginInit();
            this.SuspendLayout();
            // 
            // keyEditField
            // 
            this.keyLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Right);
            this.keyLabel.Location = new System.Drawing.Point(320, 24);
            this.keyLabel.TabIndex = 0;
            // 
            // keyTextBox
            // 
            this.keyTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Right);
            this.keyTextBox.Location = new System.Drawing.Point(320, 40);
            this.keyTextBox.TabIndex = 1;
            // 
            // fileNameEditField
            // 
            this.fileNameLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Right);
            this.fileNameLabel.Location = new System.Drawing.Point(320, 72);
            this.fileNameLabel.TabIndex = 2;
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Right);
            this.fileNameTextBox.Location = new System.Drawing.Point(320, 88);
            this.fileNameTextBox.TabIndex = 3;

			// ellipsis
			this.ellipsisButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Right);
			this.ellipsisButton.Location = new System.Drawing.Point(564, 87);
			this.ellipsisButton.Size = new System.Drawing.Size(32, 24);
			this.ellipsisButton.TabIndex = 4;

            // 
            // addButton
            // 
            this.addButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Right);
            this.addButton.Enabled = false;
            this.addButton.Location = new System.Drawing.Point(320, 136);
            this.addButton.TabIndex = 5;
            // 
            // removeButton
            // 
            this.removeButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Right);
            this.removeButton.Enabled = false;
            this.removeButton.Location = new System.Drawing.Point(320, 170);
            this.removeButton.TabIndex = 6;
            // 
            // okButton
            // 
            this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | 
                System.Windows.Forms.AnchorStyles.Left);
            this.okButton.Location = new System.Drawing.Point(23, 272);
            this.okButton.TabIndex = 7;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | 
                System.Windows.Forms.AnchorStyles.Left);
            this.cancelButton.Location = new System.Drawing.Point(135, 272);
            this.cancelButton.TabIndex = 8;
            // 
            // list
            // 
            this.list.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
                System.Windows.Forms.AnchorStyles.Bottom | 
                System.Windows.Forms.AnchorStyles.Left | 
                System.Windows.Forms.AnchorStyles.Right);
            this.list.ColumnHeaders = true;

            this.list.CustomHeaderStyle = true;
            this.list.PreferredRowHeight = -2;
            this.list.HeaderHeight = -2;
            this.list.IntegralHeight = false;
            this.list.ListRows = 6;
            this.list.Location = new System.Drawing.Point(24, 24);
            this.list.ScrollBarVisibility = 
                Almelix.WinForms.Drawing.ScrollBarVisibility.VertAlwaysVisible;
            this.list.SelectionMode = 
                System.Windows.Forms.SelectionMode.MultiExtended;
            this.list.Size = new System.Drawing.Size(272, 228);
            this.list.TabIndex = 10;
            // 
            // ImageTranslationEditorForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(620, 320);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.keyLabel,
                                                                          this.keyTextBox,
                                                                          this.fileNameLabel,
                                                                          this.fileNameTextBox,
                                                                          this.ellipsisButton,
                                                                          this.addButton,
                                                                          this.removeButton,
                                                                          this.okButton,
                                                                          this.cancelButton,
                                                                          this.list});
            this.DockPadding.All = 24;
            this.Font = new System.Drawing.Font("Tahoma", 
                8.25f, 
                System.Drawing.FontStyle.Regular, 
                System.Drawing.GraphicsUnit.Point, 
                0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            this.MinimumSize = new System.Drawing.Size(628, 354);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.list.EndInit();
            this.ResumeLayout(false);
        }

		//–––––– event handlers ––––––––––––––––––––––––––––––––––––––––––––––

		/// <summary>
		/// Catches button clicks and closes this dialog.
		/// </summary>
		private void CloseButtonClick(object sender, EventArgs e) {
			// Only OK and Cancel are wired here; setting DialogResult on a modally shown form
			// closes it.
			if ( sender == this.okButton ) {
				this.DialogResult = DialogResult.OK;
			} else if ( sender == this.cancelButton ) {
				this.DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Handles the user's clicking on the Add button.
		/// </summary>
		private void AddButtonClick(object sender, EventArgs e) {
            Image data;
            try {
                // Image.FromFile fails on a missing or unreadable file; the text boxes are left
                // unchanged so the user can correct the path.
                data = System.Drawing.Image.FromFile(fileNameTextBox.Text);
            } catch (Exception exception) {
                // throw on any *severe* exception
                if (ArgumentGuard.IsCritical(exception)) {
                    // A rethrow keeps the original stack trace.
                    throw;
                }
                // show message box on all others
                MessageBox.Show(
                    ImageResources.GetString(ResourceKeys.ErrorMsg) + exception.GetType().FullName, 
                    this.ProductName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Asterisk, 
                    MessageBoxDefaultButton.Button1, 
                    0);
                // Leaves the collection unchanged after the message box.
                return;
            }
			this.list.SuspendLayout();
            try {
                // TextBoxTextChanged only enables Add for a key not already in the collection, so
                // duplicates do not normally reach this call.
                images.Add(keyTextBox.Text, data);
                // Clearing the text boxes raises TextChanged, which disables Add again because the
                // key is now empty.
                keyTextBox.Text = null;
                fileNameTextBox.Text = null;
                keyTextBox.Focus();
                this.list.ClearSelectedRows();
                // Selects the last row, where the handler expects the newly added entry to appear.
                this.list.SelectedIndex = this.list.Rows - 1;
                // The list now has at least one row, so select-all becomes usable again.
                list[0].HeaderButton1.State = HeaderButtonState.Enabled;
            } finally {
                this.list.ResumeLayout();
            }
		}

		/// <summary>
		/// Handles the user's clicking on the Ellipsis button.
		/// </summary>
		private void EllipsisButtonClick(object sender, EventArgs e) {
            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK) {
                // Setting the text raises TextChanged, which re-evaluates whether Add can be
                // enabled; a cancelled dialog leaves the field as it was.
                fileNameTextBox.Text = openFileDialog.FileName;
            }
		}

		/// <summary>
		/// Remove button handler.
		/// </summary>
		private void RemoveButtonClick(object sender, EventArgs e) {
			this.list.SuspendLayout();
            try {
                // Kept so selection can be restored near the same position once rows are gone.
                int removeSelectionIndex = this.list.SelectedIndex;				
                int[] selectedRows = this.list.GetSelectedRows();
                // Removes from the highest selected row down, so lower row numbers still point at
                // the same entries as the list shrinks. For selected rows [1, 3], row 3 goes first
                // and row 1 is still row 1; in forward order, row 3 would then be a different
                // entry.
                for (int rowIndex = selectedRows.Length - 1; 
                    rowIndex >= 0; 
                    rowIndex--) {
                    // Entries are removed by the key read from column 0 of each selected row.
                    images.Remove(this.list.GetString(0, selectedRows[rowIndex]));
                }
                // An empty list leaves nothing to remove or select, so focus moves to the key box
                // for a new entry.
                if (this.list.Rows == 0) {
                    this.keyTextBox.Focus();
                    this.removeButton.Enabled = false;
                    this.list[0].HeaderButton1.State = 
                        Almelix.WinForms.Common.HeaderButtonState.Disabled;
                } else if (this.list.SelectedIndex == -1) {
                    // Fallback mechanism in case de-selection occured.
                    if (removeSelectionIndex < this.list.Rows) {
                        // Example: rows 3 and 4 of 5 removed leaves 3 rows; the saved index 3 is
                        // not below 3, so the else branch selects row 2.
                        this.list.SelectedIndex = removeSelectionIndex;
                    } else {
                        this.list.SelectedIndex = this.list.Rows - 1;
                    }
                }
            } finally {
                this.list.ResumeLayout();
            }
		}

		//–––––– list events ––––––––––––––––––––––––––––––––––––––––––––––––––

		/// <summary>
		/// Header button handler, used for selecting all rows.
		/// </summary>
		private void ListHeaderButtonClick(object sender, Almelix.WinForms.Common.HeaderButtonClickEventArgs e) {
			// Skipped when the list is empty or every row is already selected, so no redundant
			// selection change is made.
			if ( this.list.Rows > 0 
                && this.list.SelectedCount < this.list.Rows ) {
				// Select all
				this.list.SetSelected(0, -1, true);
			}
		}
		
		/// <summary>
		/// Event occurs when a tooltip is about to be shown.
		/// </summary>
		private void ListSetTooltip(object sender, Almelix.WinForms.ListControls.SetListTooltipEventArgs e) {
			// Only hovering over a cell in the image column gets a tooltip; the hit-test row picks
			// the Image out of column 1.
			if ( e.hitTest.Region == Almelix.WinForms.ListControls.ListRegion.ListRows
				&& e.hitTest.Column == 1 ) {
				Image image = list[1][e.hitTest.Row] as System.Drawing.Image;
				// The ImageFormat converter is created on first use and cached in the field, which
				// Dispose clears.
				if ( this.imageFormatConverter == null ) {
					this.imageFormatConverter = TypeDescriptor.GetConverter(
						typeof(ImageFormat));
				}
				CultureInfo currentUiCulture = 
                    CultureInfo.CurrentUICulture;
				// Turns the image's RawFormat into a display name using the UI culture.
				string iconFormat = this.imageFormatConverter.ConvertToString(
					null, 
					currentUiCulture, 
					image.RawFormat);
				// The resource format string receives the format name, the height and the width,
				// in that order.
				e.tooltipText = string.Format(currentUiCulture, 
					ImageResources.GetString(ResourceKeys.ImageTooltip), 
					iconFormat,
					image.Height,
					image.Width);
			}
		}

		/// <summary>
		/// Handles list's row state change event.
		/// </summary>
		private void ListRowStateChanged(object sender, Almelix.WinForms.ListControls.ListRowStateChangedEventArgs e) {
			if ( e.SelectedRowsChanged ) {
				// Remove is enabled exactly when at least one row is selected, and is re-evaluated
				// only when the selection changes.
				this.removeButton.Enabled = this.list.SelectedCount > 0;
			}
		}

		//–––––– text box events –––––––––––––––––––––––––––––––––––––––––––––

		/// <summary>
		/// Handles the key and filename textbox's text change events.
		/// </summary>
		private void TextBoxTextChanged(object sender, System.EventArgs e) {
			// Both text boxes share this handler. Add needs a non-empty key, a non-empty file name
			// and a key not yet in the collection; if "a" is already present, typing "a" keeps Add
			// disabled.
			this.addButton.Enabled = !string.IsNullOrEmpty(this.keyTextBox.Text) &&
				!string.IsNullOrEmpty(this.fileNameTextBox.Text) && 
                !this.images.Contains(this.keyTextBox.Text);
		}


	}  // End of ImageTranslationEditorForm
}  // End of App.WinForms.Internal namespace
