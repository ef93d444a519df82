/*
 * Presents a settings form for a list control with three pages, switched by three link labels in a
 * left-hand panel. Page 0 is a property grid over the control itself, filtered by category tabs.
 * Page 1 is a column layout editor: a list of the control's columns with add, move, remove and
 * bulk actions, plus a grid for the selected columns. Page 2 shows licensing details and accepts a
 * serial number. Column edits go through the nested ColumnsDataSource, which changes the control's
 * Columns and raises change events for the bound list. Edits set m_formChanged, which OnClosing
 * reads to notify the designer's change service and possibly ask about RetainLayout.
 */
namespace App.WinForms.Internal
{
#region Using Directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

#endregion

/// <summary>
/// m_linkLabelTab starts at 0. This matches the initial state built here: label 0 is drawn as
/// selected, and only the page 0 tab control and property grid are visible.
/// </summary>
internal sealed class ListControlSettingsForm : Form
{
	/// <summary>
	/// InitializeComponentImp must run first, because every later step styles, fills or subscribes
	/// to controls that it creates.
	/// </summary>
	internal ListControlSettingsForm(ListControlBase listControl)
	{
		m_listControl = listControl;

		InitializeComponentImp();

		Text = String.Format(ArgumentGuard.FormatCulture,
			ImageResources.GetString(ResourceKeys.DesignerTitle), m_listControl.GetType().Name);
		m_topPanel.BackColor = Color.FromArgb(-13539940);
		m_layoutButton.Text = ImageResources.GetString(ResourceKeys.Add);
		m_cancelButton.Text = ImageResources.GetString(ResourceKeys.OK);
		m_layoutResetButton.Text = ImageResources.GetString(ResourceKeys.Remove);
		m_moreActionButton.Text = ImageResources.GetString(ResourceKeys.More);
		m_layoutMoveButton.Image = ImageResources.GetBitmap(ImageKeys.MoveUp);
		m_layoutInsertButton.Image = ImageResources.GetBitmap(ImageKeys.MoveDown);

		m_topPanel.SuspendLayout();

		// One delegate instance is shared by all three labels. Dispose detaches them with a fresh
		// instance, which still matches because delegates compare equal by target and method.
		LinkLabelLinkClickedEventHandler lwc = new LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
		m_linkLabel = new LinkLabel[3];

		// The labels stack at y = 6, 66 and 126, each 52 high. Label 0 gets the selected style,
		// white background with coloured link, and the others get the inverse, so the initial
		// highlight matches m_linkLabelTab = 0.
		for (int i = 0; i <= 2; i++)
		{
			m_linkLabel[i] = new LinkLabel();
			if (i == 0)
			{
				m_linkLabel[i].BackColor = Color.White;
				m_linkLabel[i].Font = new Font(this.Font, FontStyle.Bold);
				m_linkLabel[i].LinkColor = Color.FromArgb(49, 101, 156);
			}
			else
			{
				m_linkLabel[i].BackColor = Color.FromArgb(49, 101, 156);
				m_linkLabel[i].Font = m_linkLabel[0].Font;
				m_linkLabel[i].LinkColor = Color.White;
			}
			m_linkLabel[i].Location = new Point(6, i * 60 + 6);
			// With the 160-pixel panel from InitializeComponentImp, each label is 144 wide.
			m_linkLabel[i].Size  = new Size(m_topPanel.Width - 16, 52);
			m_linkLabel[i].TabIndex = m_topPanel.TabIndex;
			m_linkLabel[i].TextAlign = ContentAlignment.MiddleCenter;
			m_topPanel.Controls.Add(m_linkLabel[i]);
			m_linkLabel[i].LinkClicked += lwc;
		}

		m_topPanel.ResumeLayout(false);
		m_linkLabel[0].Text = ImageResources.GetString(ResourceKeys.LcdLbl1);
		m_linkLabel[1].Text = ImageResources.GetString(ResourceKeys.LcdLbl2);
		m_linkLabel[2].Text = ImageResources.GetString(ResourceKeys.LcdLbl3);

		// Each browsable category of the control becomes an empty tab page. The property grid is
		// not inside the pages; it floats over the tab control, and the selected tab's text only
		// filters which properties it shows.
		string[] propertyNameArray = GetBrowsableCategories(
			TypeDescriptor.GetProperties(m_listControl, new Attribute[]{ System.ComponentModel.BrowsableAttribute.Yes }));

		m_listControlTabControl.SuspendLayout();
		for (int i = 0; i < propertyNameArray.Length; i++)
		{
			TabPage page = new TabPage(propertyNameArray[i]);
			page.TabIndex = m_listControlTabControl.TabIndex;
			m_listControlTabControl.Controls.Add(page);
		}
		m_listControlTabControl.ResumeLayout(false);

		// Opens on the Appearance category when that tab exists; otherwise IndexOf yields -1 and
		// the first tab is used.
		int selTabIndex = Array.IndexOf(propertyNameArray, AppearanceCategoryAttribute.CategoryName);
		if (selTabIndex == -1)
			selTabIndex = 0;
		m_listControlTabControl.SelectedTab = m_listControlTabControl.TabPages[selTabIndex];
		// The handler is attached only after the initial SelectedTab is set, so that assignment
		// does not fire it; OnLoad fills the grid instead.
		m_listControlTabControl.SelectedIndexChanged +=
			new EventHandler(this.ListControlTabControl_SelectedIndexChanged);

		// Column category tabs come from the ListColumn type rather than from an instance, because
		// no column is selected yet.
		propertyNameArray = GetBrowsableCategories(
			TypeDescriptor.GetProperties(typeof(ListColumn), new Attribute[]{ System.ComponentModel.BrowsableAttribute.Yes }));

		m_listColumnTabControl.SuspendLayout();
		for (int i = 0; i < propertyNameArray.Length; i++)
		{
			TabPage page = new TabPage(propertyNameArray[i]);
			page.TabIndex = m_listColumnTabControl.TabIndex;
			m_listColumnTabControl.Controls.Add(page);
		}
		m_listColumnTabControl.ResumeLayout(false);

		selTabIndex = Array.IndexOf(propertyNameArray, AppearanceCategoryAttribute.CategoryName);
		if (selTabIndex == -1)
			selTabIndex = 0;
		m_listColumnTabControl.SelectedTab = m_listColumnTabControl.TabPages[selTabIndex];

		// Anchoring all four sides lets the grids and tab controls stretch as the sizable form is
		// resized.
		m_listColumnPropertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		m_listColumnTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		m_listControlPropertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		m_listControlTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

		// These subscriptions pair with the removals in Dispose.
		m_listControl.ControlReset += new EventHandler(this.ListControl_ControlReset);
		m_intLayoutListBox.HeaderButtonClick += new HeaderButtonClickEventHandler(this.IntLayoutListBox_HeaderButtonClick);
		m_intLayoutListBox.RowStateChanged += new ListRowStateChangedEventHandler(this.IntLayoutListBox_RowStateChanged);
		m_listColumnTabControl.SelectedIndexChanged +=
			new EventHandler(this.ListColumnTabControl_SelectedIndexChanged);
		m_listColumnPropertyGrid.PropertyValueChanged +=
			new PropertyValueChangedEventHandler(this.ListColumnPropertyGrid_PropertyValueChanged);

		m_layoutButton.Click += new EventHandler(this.LayoutButton_Click);
		m_layoutInsertButton.Click += new EventHandler(this.LayoutInsertButton_Click);
		m_moreActionButton.Click += new EventHandler(this.MoreActionButton_Click);
		m_cancelButton.Click += new EventHandler(this.CancelButton_Click);
		m_layoutResetButton.Click += new EventHandler(this.LayoutResetButton_Click);
		m_licenseButton.Click += new EventHandler(this.LicenseButton_Click);
		m_layoutMoveButton.Click += new EventHandler(this.LayoutMoveButton_Click);

		m_aboutIconBox.Image = ImageResources.GetBitmap(ImageKeys.About);
		m_licensingGroupBox.Text = ImageResources.GetString(ResourceKeys.LicensingLabel);
		m_userLabel.Text = ImageResources.GetString(ResourceKeys.UserLabel);
		m_userAnsiLabel.Text = ThemedControlLicenseProvider.GetRegisteredName();
		m_organizationLabel.Text = ImageResources.GetString(ResourceKeys.OrganizationLabel);
		m_organizationAnsiLabel.Text = ThemedControlLicenseProvider.GetRegisteredOrganization();
		m_serialNoLabel.Text = ImageResources.GetString(ResourceKeys.SerialNoLabel);
		// Only two license states change the label. RenderPart.Text shows the stored key, and
		// RenderPart.Focus shows a red bold trial message with the remaining days; any other state
		// leaves the label as created.
		switch (ThemedControlLicenseProvider.GetLicenseState())
		{
			case RenderPart.Text:
				m_licenseLabel.Text = ThemedControlLicenseProvider.GetLicenseKey();
				break;

			case RenderPart.Focus:
				m_licenseLabel.Font = new Font(m_serialNoLabel.Font, FontStyle.Bold);
				m_licenseLabel.ForeColor = Color.Red;
				m_licenseLabel.Text = String.Format(ArgumentGuard.FormatCulture,
					ImageResources.GetString(ResourceKeys.TrialLabel), ThemedControlLicenseProvider.GetRemainingTrialDays());
				break;
		}
		m_licenseButton.Text = ImageResources.GetString(ResourceKeys.UpdateSerialNoLabel);
	}

	/// <summary>
	/// The grid is empty until the category handler runs once. It is called directly with null
	/// arguments, which it never reads.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);

		ListControlTabControl_SelectedIndexChanged(null, null);
	}

	/// <summary>
	/// Reporting and prompting happen only if some handler called FormChanged during the session.
	/// </summary>
	protected override void OnClosing(CancelEventArgs e)
	{
		if (m_formChanged)
		{
			// Site is null when the control is not hosted in a designer; then no change
			// notification is sent.
			ISite listControlSite = m_listControl.Site;
			if (listControlSite != null)
			{
				IComponentChangeService changeService =
					listControlSite.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (changeService != null)
				{
					// Reports LayoutText as the changed member with null old and new values, so
					// the designer host learns that the component changed.
					PropertyDescriptor layoutTextProp = TypeDescriptor.GetProperties(
						m_listControl)["LayoutText"];
					changeService.OnComponentChanged(m_listControl, layoutTextProp, null, null);
				}
			}
		}

		// The prompt appears only when changes exist and RetainLayout is currently false. Choosing
		// No closes without changing RetainLayout.
		if (m_formChanged && !m_listControl.RetainLayout)
		{
			// ask if layout should be recorded...

			DialogResult result = MessageBox.Show(
				ImageResources.GetString(ResourceKeys.RetainLayoutMsg2),
				m_listControl.GetProductTitle(),
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Asterisk);

			switch (result)
			{
				case DialogResult.Yes:
					PropertyDescriptor propertyDesc = TypeDescriptor.GetProperties(
						m_listControl)["RetainLayout"];
					// Writes RetainLayout through its PropertyDescriptor rather than assigning the
					// property directly, so the change passes through the component model.
					propertyDesc.SetValue(m_listControl, true);
					break;

				// Cancel keeps the form open; returning skips base.OnClosing, so the Closing event
				// is not raised.
				case DialogResult.Cancel:
					e.Cancel = true;
					return;
			}
		}

		base.OnClosing(e);
	}

	/// <summary>
	/// m_disposeProcessed makes the managed cleanup run once. The finally block still clears
	/// references and calls base.Dispose on every call, even if cleanup throws.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		try
		{
			if (disposing)
			{
				if (!m_disposeProcessed)
				{
					m_disposeProcessed = true;

					SuspendLayout();
					try
					{
						// A new delegate equal to the one added in the constructor, so the removal
						// below detaches it.
						LinkLabelLinkClickedEventHandler lwc = new LinkLabelLinkClickedEventHandler(LinkLabel_LinkClicked);
						for (int i = 0; i <= 2; i++)
						{
							m_linkLabel[i].LinkClicked -= lwc;
							m_topPanel.Controls.Remove(m_linkLabel[i]);
							m_linkLabel[i].Dispose();
						}
					}
					finally
					{
						ResumeLayout(false);
					}
					// Detaches every handler the constructor attached to the edited control and to
					// the child controls. This matters most for ControlReset, because the control
					// outlives this form.
					m_listControl.ControlReset -= new EventHandler(ListControl_ControlReset);
					m_intLayoutListBox.HeaderButtonClick -= new HeaderButtonClickEventHandler(IntLayoutListBox_HeaderButtonClick);
					m_intLayoutListBox.RowStateChanged -= new ListRowStateChangedEventHandler(IntLayoutListBox_RowStateChanged);
					m_listColumnTabControl.SelectedIndexChanged -= new EventHandler(ListColumnTabControl_SelectedIndexChanged);
					m_listColumnPropertyGrid.PropertyValueChanged -= new PropertyValueChangedEventHandler(ListColumnPropertyGrid_PropertyValueChanged);
					m_layoutButton.Click -= new EventHandler(LayoutButton_Click);
					m_layoutInsertButton.Click -= new EventHandler(LayoutInsertButton_Click);
					m_moreActionButton.Click -= new EventHandler(MoreActionButton_Click);
					m_cancelButton.Click -= new EventHandler(CancelButton_Click);
					m_layoutResetButton.Click -= new EventHandler(LayoutResetButton_Click);
					m_licenseButton.Click -= new EventHandler(LicenseButton_Click);
					m_layoutMoveButton.Click -= new EventHandler(LayoutMoveButton_Click);

					// Releases the grids' hold on the control and its columns before the form goes
					// away.
					m_listColumnPropertyGrid.SelectedObject = null;
					m_listControlPropertyGrid.Site = null;
					m_listControlPropertyGrid.SelectedObject = null;
					// Empties the layout list that UpdateFormLayout filled.
					m_intLayoutListBox.Clear(0, false);
					if (m_popupMenu1 != null)
						m_popupMenu1.Dispose();
					if (m_moreActionMenu != null)
						m_moreActionMenu.Dispose();
				}
			}
		}
		finally
		{
			// Runs on every Dispose call and drops references to the menus, cached bitmaps, data
			// source and edited control.
			m_popupMenu1 = null;
			m_intLayout = null;
			m_boundIcon = null;
			m_boundArrayIcon = null;
			m_listControl = null;
			m_moreActionMenu = null;
			m_linkLabel = null;

			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Creates and positions every child control. Layout stays suspended until all controls are
	/// added, and the itList is wrapped in BeginInit/EndInit.
	/// </summary>
	private void InitializeComponentImp()
	{
		m_topPanel = new PictureBox();
		m_listControlTabControl = new TabControl();
		m_listControlTabControl.CausesValidation = false;
		m_listControlPropertyGrid = new ThemedPropertyGrid();

		m_intLayoutPanel = new Panel();
		m_intLayoutListBox = new itList();
		m_layoutButton = new DropDownArrowControl();
		m_layoutInsertButton = new ImageContentControl();
		m_layoutResetButton = new CommandButton();
		m_moreActionButton = new DropDownArrowControl();

		m_listColumnTabControl = new TabControl();
		m_listColumnTabControl.CausesValidation = false;
		m_listColumnPropertyGrid = new ThemedPropertyGrid();
		m_cancelButton = new CommandButton();

		m_aboutPanel = new Panel();
		m_licensingGroupBox = new GroupBox();
		m_aboutIconBox = new IconPictureBox();
		m_userLabel = new CaptionLabel();
		m_userAnsiLabel = new CaptionLabel();
		m_organizationLabel = new CaptionLabel();
		m_organizationAnsiLabel = new CaptionLabel();
		m_serialNoLabel = new CaptionLabel();
		m_licenseLabel = new CaptionLabel();
		m_licenseTextBox = new FormTextBox();
		m_licenseButton = new CommandButton();
		m_layoutMoveButton = new ImageContentControl();

		m_intLayoutPanel.SuspendLayout();
		m_intLayoutListBox.BeginInit();
		m_aboutPanel.SuspendLayout();
		SuspendLayout();

		//Left side PictureBox holding the navigation links
		m_topPanel.BorderStyle = BorderStyle.Fixed3D;
		m_topPanel.CausesValidation = false;
		// The navigation panel is docked left at 160 pixels, so every page control starts at x =
		// 184 or later.
		m_topPanel.Dock = DockStyle.Left;
		m_topPanel.Location = new Point(0, 0);
		m_topPanel.Size = new Size(160, 460);
		m_topPanel.TabIndex = 0;

		//ListControl TabControl 
		m_listControlTabControl.HotTrack = true;
		// The control property grid at (196,69) lies inside this tab control's bounds, (184,34)
		// with size 522x387, so it appears to sit on whichever tab page is selected.
		m_listControlTabControl.Location = new Point(184, 34);
		m_listControlTabControl.Size = new Size(522, 387);
		m_listControlTabControl.TabIndex = 1;

		//ListControl PropertyGrid
		m_listControlPropertyGrid.Location = new Point(196, 69);
		m_listControlPropertyGrid.Size = new Size(496, 340);
		m_listControlPropertyGrid.TabIndex = 2;

		//IntLayout-Panel - Initially not visible
		m_intLayoutPanel.Controls.Add(m_layoutMoveButton);
		m_intLayoutPanel.Controls.Add(m_layoutInsertButton);
		m_intLayoutPanel.Controls.Add(m_layoutButton);
		m_intLayoutPanel.Controls.Add(m_layoutResetButton);
		m_intLayoutPanel.Controls.Add(m_moreActionButton);
		m_intLayoutPanel.Controls.Add(m_intLayoutListBox);
		// This panel shares the (184,24) slot and the 522x138 size with the about panel.
		// Visibility decides which one shows; both start hidden.
		m_intLayoutPanel.Location = new Point(184, 24);
		m_intLayoutPanel.Size = new Size(522, 138);
		m_intLayoutPanel.TabIndex = 3;
		m_intLayoutPanel.Visible = false;

		//Internal Layout ListBox
		m_intLayoutListBox.AutoFindCol = 2;
		m_intLayoutListBox.ColumnHeaders = true;
		m_intLayoutListBox.CustomHeaderStyle = true;
		m_intLayoutListBox.HeaderHeight = -2;
		m_intLayoutListBox.ListRows = 5;
		m_intLayoutListBox.Location = new Point(0, 0);
		m_intLayoutListBox.PreferredRowHeight = 20;
		m_intLayoutListBox.ScrollBarVisibility = ScrollBarVisibility.VertAlwaysVisible;
		// Extended multi-selection lets the move, remove and bulk actions and the column grid work
		// on several columns at once.
		m_intLayoutListBox.SelectionMode = SelectionMode.MultiExtended;
		m_intLayoutListBox.Size = new Size(320, 126);
		m_intLayoutListBox.TabIndex = 4;

		//"Move Up" - Button
		m_layoutMoveButton.Location = new Point(336, 20);
		m_layoutMoveButton.Size = new Size(32, 32);
		m_layoutMoveButton.TabIndex = 5;

		//"Move Down" - Button
		m_layoutInsertButton.Location = new Point(336, 74);
		m_layoutInsertButton.Size = new Size(32, 32);
		m_layoutInsertButton.TabIndex = 6;

		//"Add" - Button
		m_layoutButton.Location = new Point(408, 16);
		m_layoutButton.TabIndex = 7;

		//"Remove" - Button
		m_layoutResetButton.Enabled = false;
		// Remove starts disabled; UpdateFormLayout enables it once the layout list has rows.
		m_layoutResetButton.Location = new Point(408, 46);
		m_layoutResetButton.TabIndex = 8;

		//"More" - Button
		m_moreActionButton.Location = new Point(408, 76);
		m_moreActionButton.TabIndex = 9;

		//Column TabControl
		m_listColumnTabControl.HotTrack = true;
		// Sits under the layout panel at y = 170. It is hidden with its grid until page 1 is
		// chosen.
		m_listColumnTabControl.Location = new Point(184, 170);
		m_listColumnTabControl.Size = new Size(522, 268);
		m_listColumnTabControl.TabIndex = 10;
		m_listColumnTabControl.Visible = false;

		//Column PropertyGrid
		m_listColumnPropertyGrid.Location = new Point(196, 205);
		m_listColumnPropertyGrid.Size = new Size(496, 221);
		m_listColumnPropertyGrid.TabIndex = 11;
		m_listColumnPropertyGrid.Visible = false;

		//About-Panel - Initialy not visible
		m_aboutPanel.Controls.Add(m_licensingGroupBox);
		// Same slot as the layout panel; only page 2 makes it visible.
		m_aboutPanel.Location = new Point(184, 24);
		m_aboutPanel.Size = new Size(522, 138);
		m_aboutPanel.TabIndex = 12;
		m_aboutPanel.Visible = false;

		//"Licensing"-GroupBox
		m_licensingGroupBox.Controls.Add(m_aboutIconBox);
		m_licensingGroupBox.Controls.Add(m_userLabel);
		m_licensingGroupBox.Controls.Add(m_userAnsiLabel);
		m_licensingGroupBox.Controls.Add(m_organizationLabel);
		m_licensingGroupBox.Controls.Add(m_organizationAnsiLabel);
		m_licensingGroupBox.Controls.Add(m_serialNoLabel);
		m_licensingGroupBox.Controls.Add(m_licenseLabel);
		m_licensingGroupBox.Controls.Add(m_licenseTextBox);
		m_licensingGroupBox.Controls.Add(m_licenseButton);
		m_licensingGroupBox.CausesValidation = false;
		m_licensingGroupBox.Location = new Point(0, 0);
		m_licensingGroupBox.Size = new Size(522, 118);
		m_licensingGroupBox.TabIndex = 13;

		//Image: AboutIcon
		m_aboutIconBox.Location = new Point(10, 66);
		m_aboutIconBox.TabIndex = 14;

		//"User:" - Label
		m_userLabel.Location = new Point(52, 22);
		m_userLabel.Size = new Size(90, 16);
		m_userLabel.TabIndex = 15;

		//Registered User
		m_userAnsiLabel.Location = new Point(158, 22);
		m_userAnsiLabel.Size = new Size(342, 16);
		m_userAnsiLabel.TabIndex = 15;

		//"Organization:" - Label
		m_organizationLabel.Location = new Point(52, 42);
		m_organizationLabel.Size = new Size(90, 16);
		m_organizationLabel.TabIndex = 15;

		//Registered Organization
		m_organizationAnsiLabel.Location = new Point(158, 42);
		m_organizationAnsiLabel.Size = new Size(342, 16);
		m_organizationAnsiLabel.TabIndex = 15;

		//"Serial No:" - Label
		m_serialNoLabel.Location = new Point(52, 62);
		m_serialNoLabel.Size = new Size(90, 16);
		m_serialNoLabel.TabIndex = 15;

		//Product License - Label
		m_licenseLabel.Location = new Point(158, 62);
		m_licenseLabel.Size = new Size(342, 16);
		m_licenseLabel.TabIndex = 15;

		//Product License - Inputbox
		m_licenseTextBox.Location = new Point(52, 84);
		m_licenseTextBox.Size = new Size(354, 21);
		m_licenseTextBox.TabIndex = 16;

		//Product License - Button
		m_licenseButton.Location = new Point(410, 82);
		m_licenseButton.TabIndex = 17;

		//"OK" - Button
		m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		// Anchored bottom-left, so it stays in the bottom-left corner on resize.
		m_cancelButton.Location = new Point(24, 370);
		m_cancelButton.TabIndex = 18;

		//Assembling the whole form
		AutoScaleBaseSize = new Size(5, 14);
		CausesValidation = false;
		ClientSize = new Size(728, 460);
		// Controls added earlier lie higher in the z-order. Each property grid is therefore added
		// before its tab control so that it draws on top of it.
		Controls.Add(m_listColumnPropertyGrid);
		Controls.Add(m_cancelButton);
		Controls.Add(m_listColumnTabControl);
		Controls.Add(m_intLayoutPanel);
		Controls.Add(m_topPanel);
		Controls.Add(m_listControlPropertyGrid);
		Controls.Add(m_listControlTabControl);
		Controls.Add(m_aboutPanel);
		Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		MaximizeBox = false;
		MinimizeBox = false;
		MinimumSize = new Size(736, 494);
		ShowInTaskbar = false;
		SizeGripStyle = SizeGripStyle.Show;
		StartPosition = FormStartPosition.CenterParent;
		// Resumes in the same nesting as the suspends above, with EndInit completing the list box
		// initialization.
		m_intLayoutPanel.ResumeLayout(false);
		m_intLayoutListBox.EndInit();
		m_aboutPanel.ResumeLayout(false);
		ResumeLayout(false);
	}

	/// <summary>
	/// Runs for an entry in the bound submenu. The menu item's text is the data column name, which
	/// is bound as a new column appended at the end.
	/// </summary>
	private void m_addTypeMenuItem_Click(object sender, EventArgs e)
	{
		string headerText = (sender as MenuItem).Text;

		m_intLayoutListBox.SuspendLayout();
		try
		{
			m_intLayout.AddNamedColumn(headerText);

			// The flag blocks the selection handlers from rebuilding the column grid while the
			// selection is cleared and reset; the grid is updated once below.
			m_selRowChangedPending = true;
			m_intLayoutListBox.ClearSelectedRows();
			m_intLayoutListBox.SelectedIndex = m_intLayoutListBox.Rows - 1;
			m_selRowChangedPending = false;
		}
		finally
		{
			m_intLayoutListBox.ResumeLayout();
		}

		ListLayoutInfo layoutInfo = m_intLayoutListBox.LayoutInfo;
		// Scrolls to the bottom so the newly appended last row is visible.
		layoutInfo.TopRow = layoutInfo.MaxTopRow;
		m_layoutInsertButton.Enabled = true;
		m_layoutResetButton.Enabled = true;
		m_layoutMoveButton.Enabled = true;
		// The list now has at least one row, so the Select All header button on column 0 can be
		// enabled.
		m_intLayoutListBox[0].HeaderButton1.State = HeaderButtonState.Enabled;

		this.UpdatePropertyGrid();
		this.FormChanged();
	}

	/// <summary>
	/// Runs for a type entry in the Add menu and appends an unbound column of the menu item's
	/// ItemType, then follows the same selection and enabling steps as the named-column handler.
	/// </summary>
	private void m_bindMenuItem_Click(object sender, EventArgs e)
	{
		m_intLayoutListBox.SuspendLayout();
		try
		{
			m_intLayout.AddTypedColumn((sender as ColumnTypeMenuItem).ItemType);

			m_selRowChangedPending = true;
			m_intLayoutListBox.ClearSelectedRows();
			m_intLayoutListBox.SelectedIndex = m_intLayoutListBox.Rows - 1;
			m_selRowChangedPending = false;
		}
		finally
		{
			m_intLayoutListBox.ResumeLayout();
		}

		ListLayoutInfo layoutInfo = m_intLayoutListBox.LayoutInfo;
		layoutInfo.TopRow = layoutInfo.MaxTopRow;
		m_layoutInsertButton.Enabled = true;
		m_layoutResetButton.Enabled = true;
		m_layoutMoveButton.Enabled = true;
		m_intLayoutListBox[0].HeaderButton1.State = HeaderButtonState.Enabled;

		this.UpdatePropertyGrid();
		this.FormChanged();
	}

	/// <summary>
	/// Builds the Add menu on first use: item 0 is the bound submenu, then a separator, then ten
	/// type entries. Each click then refills item 0's submenu with data column names that no column
	/// is bound to yet.
	/// </summary>
	private void LayoutButton_Click(object sender, EventArgs e)
	{
		if (m_popupMenu1 == null)
		{
			ThemeManager themeProvider = new ThemeManager();
			PaintManager paintManager = new PaintManager(themeProvider, this, ElementState.Normal);

			OwnerDrawContextMenu pum = new OwnerDrawContextMenu(paintManager, m_layoutButton.Width);
			m_popupMenu1 = pum;

			Menu.MenuItemCollection menuItems = pum.MenuItems;

			if (m_boundIcon == null)
				m_boundIcon = ImageResources.GetBitmap(ImageKeys.Bound);
			menuItems.Add(new OwnerDrawMenuItem(pum, -1, ImageResources.GetString(ResourceKeys.BoundMenuItem), null, m_boundIcon));

			menuItems.Add(new SeparatorMenuItem(pum));

			EventHandler mec = new EventHandler(this.m_bindMenuItem_Click);

			// Each type entry is labelled with the type's Name and carries the Type for
			// m_bindMenuItem_Click.
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(Boolean), mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(Byte), mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(DateTime), mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(Decimal), mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(Double), mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(Int16), mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, ArgumentGuard.TypeOfInt32, mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(Single), mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, ArgumentGuard.TypeOfString, mec));
			menuItems.Add(new ColumnTypeMenuItem(pum, typeof(Object), mec));
		}
		else
		{
			// Item 0 is replaced with a new, empty one on later clicks so that the loop below does
			// not append names to the previous list.
			Menu.MenuItemCollection menuItems = m_popupMenu1.MenuItems;
			menuItems.RemoveAt(0);
			menuItems.Add(0, new OwnerDrawMenuItem(m_popupMenu1, -1, ImageResources.GetString(ResourceKeys.BoundMenuItem), null, m_boundIcon));
		}

		// Update Data-Array...
		string[] dataArray = m_listControl.GetRowManager().GetBrowsableColumnNames();
		// Names are sorted so the submenu is alphabetical. A null array leaves the submenu empty,
		// and the submenu is then disabled.
		if (dataArray != null)
		{
			Array.Sort(dataArray);

			ListColumnCollection colCollection = m_listControl.Columns;
			// Marks columns already matched to a name. A column bound to a name therefore hides
			// that name once: if names are [A,B] and one column is bound to B, only A is offered.
			int colCount = colCollection.m_count;
			bool[] isDataAvailableArray = new bool[colCount];

			EventHandler mhc = new EventHandler(this.m_addTypeMenuItem_Click);

			Menu.MenuItemCollection menuItems = m_popupMenu1.MenuItems[0].MenuItems;
			for (int i = 0; i < dataArray.Length; i++)
			{
				bool isDataAvailable = false;
				for (int j = 0; j < colCount; j++)
				{
					if (!isDataAvailableArray[j])
					{
						ListColumn col = colCollection.m_cols[j];
						if (col.DataMode == DataMode.Bound && String.Equals(col.BoundName, dataArray[i]))
						{
							isDataAvailableArray[j] = true;
							isDataAvailable = true;
							break;
						}
					}
				}
				if (!isDataAvailable)
				{
					OwnerDrawMenuItem mi;
					// Names for which the row manager reports a primary key column get the array
					// icon; other names get no icon.
					if (m_listControl.GetRowManager().HasPrimaryKeyColumn(dataArray[i]))
					{
						if (m_boundArrayIcon == null)
							m_boundArrayIcon = ImageResources.GetBitmap(ImageKeys.BoundArray);
						mi = new OwnerDrawMenuItem(m_popupMenu1, -1, dataArray[i], mhc, m_boundArrayIcon);
					}
					else
					{
						mi = new OwnerDrawMenuItem(m_popupMenu1, -1, dataArray[i], mhc);
					}
					menuItems.Add(mi);
				}
			}
		}
		// The bound submenu is enabled only when at least one unbound name was offered.
		m_popupMenu1.MenuItems[0].Enabled = m_popupMenu1.MenuItems[0].MenuItems.Count > 0;

		// Opens just below the button's bottom edge.
		m_popupMenu1.Show(m_layoutButton, new Point(0, m_layoutButton.Height));

	}

	/// <summary>
	/// Moves the selected columns down one place; this button carries the MoveDown image. The scan
	/// treats the selected indices as ascending.
	/// </summary>
	private void LayoutInsertButton_Click(object sender, EventArgs e)
	{
		if (m_intLayoutListBox.SelectedCount == 0)
			return;

		int[] selRowArray = m_intLayoutListBox.GetSelectedRows();
		int i = selRowArray.Length - 1;
		// A selected block touching the last row cannot move. For example, with 5 rows and
		// selection [1,3,4], rows 4 and 3 are skipped, the scan stops at index 0 because 1 is not
		// 3 - 1, and only row 1 moves, to position 2.
		if (selRowArray[i] == m_intLayoutListBox.Rows - 1)
		{
			i--;
			for (; i >= 0; i--)
			{
				if (selRowArray[i] != selRowArray[i + 1] - 1)
					break;
			}
		}
		// i is -1 when every selected row is part of the block at the bottom, so nothing moves.
		if (i >= 0)
		{
			m_intLayoutListBox.SuspendPaint();
			try
			{
				m_listControl.SuspendLayout();

				m_intLayoutListBox.SuspendLayout();
				m_selRowChangedPending = true;
				try
				{
					// Walks from the lowest selected row in the list upward, so a row moved down
					// never lands on a selected row that has not moved yet.
					for ( ; i >= 0; i--)
					{
						m_intLayout.MoveRow(selRowArray[i], selRowArray[i] + 1);
					}
				}
				finally
				{
					m_selRowChangedPending = false;
					m_listControl.ResumeLayout();
					m_intLayoutListBox.ResumeLayout();
				}

				// Scrolls one row along with the move unless the view is already at its last top
				// row.
				if (m_intLayoutListBox.LayoutInfo.TopRow < m_intLayoutListBox.LayoutInfo.MaxTopRow)
				{
					ListLayoutInfo layoutInfo = m_intLayoutListBox.LayoutInfo;
					layoutInfo.TopRow++;
				}
			}
			finally
			{
				m_intLayoutListBox.ResumePaint();
			}
		}

		this.FormChanged();
	}

	/// <summary>
	/// Moves the selected columns up one place; this button carries the MoveUp image. It mirrors
	/// the move-down scan from the top.
	/// </summary>
	private void LayoutMoveButton_Click(object sender, System.EventArgs e)
	{
		if (m_intLayoutListBox.SelectedCount == 0)
			return;

		int[] selRowArray = m_intLayoutListBox.GetSelectedRows();
		int i = 0;
		int last = selRowArray.Length - 1;
		// A selected block starting at row 0 cannot move. With selection [0,1,3], rows 0 and 1 are
		// skipped, and only row 3 moves, to position 2.
		if (selRowArray[i] == 0)
		{
			i++;
			for (; i <= last; i++)
			{
				if (selRowArray[i] != selRowArray[i - 1] + 1)
					break;
			}
		}
		if (i <= last)
		{
			m_intLayoutListBox.SuspendPaint();
			try
			{
				m_listControl.SuspendLayout();

				m_intLayoutListBox.SuspendLayout();
				m_selRowChangedPending = true;
				try
				{
					// Walks top-down so each row moves into a slot that has already been vacated.
					for ( ; i <= last; i++)
					{
						m_intLayout.MoveRow(selRowArray[i], selRowArray[i] - 1);
					}
				}
				finally
				{
					m_selRowChangedPending = false;
					m_listControl.ResumeLayout();
					m_intLayoutListBox.ResumeLayout();
				}

				// Scrolls up one row unless already at the top.
				if (m_intLayoutListBox.LayoutInfo.TopRow > 0)
				{
					ListLayoutInfo layoutInfo = m_intLayoutListBox.LayoutInfo;
					layoutInfo.TopRow--;
				}
			}
			finally
			{
				m_intLayoutListBox.ResumePaint();
			}
		}

		this.FormChanged();
	}

	/// <summary>
	/// Resets columns in one of two ways. Without a data source the control is cleared through
	/// Clear(Rows, true); with one, the row manager reapplies its current data member and source.
	/// The layout list is then rebuilt from the result.
	/// </summary>
	private void ResetMenuItem_Click(object sender, EventArgs e)
	{
		if (m_listControl.DataSource == null)
		{
			m_listControl.Clear(m_listControl.Rows, true);
		}
		else
		{
			ListRowManager rowManager = m_listControl.GetRowManager();
			rowManager.ApplyDataSource(rowManager.GetDataMember(), rowManager.GetDataSource(), true, true, true, true, false);
		}
		UpdateFormLayout();

		this.FormChanged();
	}

	/// <summary>
	/// Does nothing when no row is selected. Selecting every row uses the whole column range in one
	/// call; otherwise each selected index is aligned on its own.
	/// </summary>
	private void AutoAlignColsMenuItem_Click(object sender, EventArgs e)
	{
		if (m_intLayoutListBox.SelectedCount > 0)
		{
			m_listControl.SuspendPaint();
			try
			{
				// Comparing the selected count with Rows detects the select-all case.
				if (m_intLayoutListBox.SelectedCount == m_intLayoutListBox.Rows)
				{
					m_listControl.Columns.GetRange().AutoAlign();
				}
				else
				{
					int[] selRowArray = m_intLayoutListBox.GetSelectedRows();
					for (int i = 0; i < selRowArray.Length; i++)
						m_listControl[selRowArray[i]].AutoAlign();
				}
			}
			finally
			{
				m_listControl.ResumePaint();
			}
			this.FormChanged();
			m_listColumnPropertyGrid.Refresh();
		}
	}

	/// <summary>
	/// Sizes the selected columns' widths with the HeaderOnly method, using the same
	/// all-or-selected split as AutoAlign.
	/// </summary>
	private void AutoColWidthColsMenuItem_Click(object sender, EventArgs e)
	{
		if (m_intLayoutListBox.SelectedCount > 0)
		{
			m_listControl.SuspendLayout();
			try
			{
				if (m_intLayoutListBox.SelectedCount == m_intLayoutListBox.Rows)
				{
					// Layout rather than paint is suspended here, since widths change.
					m_listControl.Columns.GetRange().AutoSizeWidth(AutoSizeColMethod.HeaderOnly);
				}
				else
				{
					int[] selRowArray = m_intLayoutListBox.GetSelectedRows();
					for (int i = 0; i < selRowArray.Length; i++)
						m_listControl[selRowArray[i]].AutoSizeWidth(AutoSizeColMethod.HeaderOnly);
				}
			}
			finally
			{
				m_listControl.ResumeLayout();
			}
			this.FormChanged();
			m_listColumnPropertyGrid.Refresh();
		}
	}

	/// <summary>
	/// Resets the selected columns' properties. The layout list is refreshed as well as the grid
	/// because header text and key, which it displays, may change.
	/// </summary>
	private void PropertyResetColsMenuItem_Click(object sender, EventArgs e)
	{
		if (m_intLayoutListBox.SelectedCount > 0)
		{
			m_listControl.SuspendLayout();
			try
			{
				if (m_intLayoutListBox.SelectedCount == m_intLayoutListBox.Rows)
				{
					m_listControl.Columns.GetRange().ResetProperties();
				}
				else
				{
					int[] selRowArray = m_intLayoutListBox.GetSelectedRows();
					for (int i = 0; i < selRowArray.Length; i++)
						m_listControl[selRowArray[i]].ResetProperties();
				}
			}
			finally
			{
				m_listControl.ResumeLayout();
			}
			m_intLayoutListBox.Refresh();
			this.FormChanged();
			m_listColumnPropertyGrid.Refresh();
		}
	}

	/// <summary>
	/// Builds the More menu once: item 0 is Reset, item 1 a separator, and items 2 to 4 are align,
	/// autosize and property reset.
	/// </summary>
	private void MoreActionButton_Click(object sender, EventArgs e)
	{
		if (m_moreActionMenu == null)
		{
			ThemeManager themeProvider = new ThemeManager();
			PaintManager paintManager = new PaintManager(themeProvider, this, ElementState.Normal);

			OwnerDrawContextMenu pum = new OwnerDrawContextMenu(paintManager, m_moreActionButton.Width);
			m_moreActionMenu = pum;

			Menu.MenuItemCollection menuItems = pum.MenuItems;
			menuItems.Add(new OwnerDrawMenuItem(pum, -1, ImageResources.GetString(ResourceKeys.ResetMenuItem), new EventHandler(this.ResetMenuItem_Click)));
			menuItems.Add(new SeparatorMenuItem(pum));
			menuItems.Add(new OwnerDrawMenuItem(pum, -1, ImageResources.GetString(ResourceKeys.AutoAlignColsMenuItem), new EventHandler(this.AutoAlignColsMenuItem_Click), ImageResources.GetBitmap(ImageKeys.ColAutoAlign)));
			menuItems.Add(new OwnerDrawMenuItem(pum, -1, ImageResources.GetString(ResourceKeys.AutoSizeColsMenuItem), new EventHandler(this.AutoColWidthColsMenuItem_Click), ImageResources.GetBitmap(ImageKeys.ColAutoWidth)));
			menuItems.Add(new OwnerDrawMenuItem(pum, -1, ImageResources.GetString(ResourceKeys.ResetColsMenuItem), new EventHandler(this.PropertyResetColsMenuItem_Click)));
		}

		// Items 2 to 4 act on selected columns, so they are disabled when the layout list has no
		// rows. Reset stays enabled.
		bool existColumns = m_intLayoutListBox.Rows > 0;
		m_moreActionMenu.MenuItems[2].Enabled = existColumns;
		m_moreActionMenu.MenuItems[3].Enabled = existColumns;
		m_moreActionMenu.MenuItems[4].Enabled = existColumns;

		m_moreActionMenu.Show(m_moreActionButton, new Point(0, m_moreActionButton.Height));
	}

	/// <summary>
	/// The button captioned OK simply closes, so OnClosing decides about change notification and
	/// RetainLayout.
	/// </summary>
	private void CancelButton_Click(object sender, EventArgs e)
	{
		Close();
	}

	/// <summary>
	/// Registers the serial typed into the text box and refreshes the license label from the
	/// resulting state.
	/// </summary>
	private void LicenseButton_Click(object sender, EventArgs e)
	{
		string license = m_licenseTextBox.Text;
		// The box is cleared before validation, so a rejected serial must be typed again.
		m_licenseTextBox.Text = null;

		if (ArgumentGuard.HasText(license))
		{
			// On failure an error box is shown and focus returns to the text box; empty input only
			// refocuses it.
			if (ThemedControlLicenseProvider.RegisterSerial(license))
			{
				switch (ThemedControlLicenseProvider.GetLicenseState())
				{
					// A full license resets the bold red trial style back to the default font and
					// colour.
					case RenderPart.Text:
						m_licenseLabel.Font = null;
						m_licenseLabel.ForeColor = SystemColors.ControlText;
						m_licenseLabel.Text = ThemedControlLicenseProvider.GetLicenseKey();
					
						MessageBox.Show(
							ImageResources.GetString(ResourceKeys.LicenseMsg),
							this.ProductName,
							MessageBoxButtons.OK,
							MessageBoxIcon.Asterisk);
					
						break;

					case RenderPart.Focus:
						m_licenseLabel.Font = new Font(m_serialNoLabel.Font, FontStyle.Bold);
						m_licenseLabel.ForeColor = Color.Red;
						m_licenseLabel.Text = String.Format(ArgumentGuard.FormatCulture, ImageResources.GetString(ResourceKeys.TrialLabel),
							ThemedControlLicenseProvider.GetRemainingTrialDays());
						break;
				}
			}
			else
			{
				MessageBox.Show(
					ImageResources.GetString(ResourceKeys.SerialNoNotValidMsg),
					this.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Stop);

				m_licenseTextBox.Focus();
			}
		}
		else
		{
			m_licenseTextBox.Focus();
		}
	}

	/// <summary>
	/// Returns the distinct, sorted category names of the browsable properties, without
	/// Configurations. For example, categories Behavior, Appearance and Behavior yield [Appearance,
	/// Behavior].
	/// </summary>
	private static string[] GetBrowsableCategories(PropertyDescriptorCollection properties)
	{
		bool miscValid = false;
		int count = 0;
		// The buffer starts at 8 slots and grows by 8 when full. When a ninth distinct name
		// arrives at count 8, a 16-slot copy replaces it.
		string[] propertyNameArray = new string[count + 8];
		for (int i = 0; i < properties.Count; i++)
		{
			PropertyDescriptor p = properties[i];
			if (p.IsBrowsable)
			{
				AttributeCollection attributes = p.Attributes;
				string categoryName = null;
				for (int j = 0; j < attributes.Count; j++)
				{
					CategoryAttribute category = attributes[j] as CategoryAttribute;
					if (category != null)
					{
						categoryName = category.Category;
						break;
					}
				}
				if (ArgumentGuard.HasText(categoryName))
				{
					// The filled prefix is kept sorted after every insert, which is what
					// BinarySearch needs to detect duplicates.
					if ((count == 0) || (Array.BinarySearch(propertyNameArray, 0, count, categoryName) < 0))
					{
						if (count != 0 && (count % 8) == 0)
						{
							string[] tempArray = new string[count + 8];
							Array.Copy(propertyNameArray, 0, tempArray, 0, count);
							propertyNameArray = tempArray;
						}
						propertyNameArray[count] = categoryName;
						count++;
						if (count > 0)
							Array.Sort(propertyNameArray, 0, count);
					}
				}
				else if (!miscValid)
				{
					// A property without usable category text goes under the Misc name, fetched
					// once per call because miscValid is set afterwards. It is still skipped if a
					// real category already has that name.
					categoryName = ImageResources.GetFormsString("PropertyCategoryMisc", "Misc");
					if ((count == 0) || (Array.BinarySearch(propertyNameArray, 0, count, categoryName) < 0))
					{
						if (count != 0 && (count % 8) == 0)
						{
							string[] tempArray = new string[count + 8];
							Array.Copy(propertyNameArray, 0, tempArray, 0, count);
							propertyNameArray = tempArray;
						}
						propertyNameArray[count] = categoryName;
						count++;
						if (count > 0)
							Array.Sort(propertyNameArray, 0, count);
					}
					miscValid = true;
				}
			}
		}

		// Configurations is dropped by shifting the later names down. For [A, Configurations, Z],
		// index 1 gives a copy of 1 element from 2 to 1, and count becomes 2, so the result is [A,
		// Z].
		int index = Array.BinarySearch(propertyNameArray, 0, count, "Configurations");
		if (index >= 0)
		{
			Array.Copy(propertyNameArray, index + 1, propertyNameArray, index, count - index - 1);
			count--;
		}

		// Trims the buffer to exactly count entries; a control without browsable properties gives
		// an empty array.
		string[] result = new string[count];
		Array.Copy(propertyNameArray, 0, result, 0, count);

		return result;
	}

	/// <summary>
	/// Every edit in the column grid marks the form changed.
	/// </summary>
	private void ListColumnPropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
	{
		string s0 = "HeaderText";
		string s1 = "Key";
		string s2 = e.ChangedItem.PropertyDescriptor.Name;

		if (ArgumentGuard.HasText(s2))
		{
			// HeaderText and Key feed columns 2 and 3 of the layout list, so only these two
			// properties force a repaint.
			if (String.CompareOrdinal(s0, s2) == 0 || String.CompareOrdinal(s1, s2) == 0)
			{
				((ThemedControlBase)m_intLayoutListBox).Repaint();
			}
		}

		this.FormChanged();
	}

	/// <summary>
	/// The control raised ControlReset, so the page 0 grid is redrawn to show the current values.
	/// </summary>
	private void ListControl_ControlReset(object sender, EventArgs e)
	{
		m_listControlPropertyGrid.Refresh();
	}

	/// <summary>
	/// The only place m_formChanged becomes true; nothing in this form resets it.
	/// </summary>
	private void FormChanged()
	{
		m_formChanged = true;
	}

	/// <summary>
	/// Runs for the Select All header button on column 0, which UpdateFormLayout sets up with
	/// Ctrl+A. It selects rows starting at 0 when the list has any.
	/// </summary>
	private void IntLayoutListBox_HeaderButtonClick(object sender, HeaderButtonClickEventArgs e)
	{
		if (m_intLayoutListBox.Rows > 0)
			m_intLayoutListBox.SetSelected(0, -1, true);
	}

	/// <summary>
	/// Removes the selected columns and then restores a selection. sel is captured first because
	/// the removals reset the list's selection.
	/// </summary>
	private void LayoutResetButton_Click(object sender, EventArgs e)
	{
		int sel = m_intLayoutListBox.SelectedIndex;
		int[] selRowArray = m_intLayoutListBox.GetSelectedRows();
		int i = selRowArray.Length - 1;
		m_listControl.SuspendLayout();
		m_intLayoutListBox.SuspendLayout();
		m_selRowChangedPending = true;
		try
		{
			// Removes from the highest selected index down so the lower indices stay valid. For
			// selection [1,3], row 3 goes first, then row 1.
			for (; i >= 0; i--)
				m_intLayout.RemoveRow(selRowArray[i]);

			// With no rows left, focus moves to Add before Remove, which may hold focus, is
			// disabled.
			if (m_intLayoutListBox.Rows == 0)
			{
				m_layoutButton.Focus();
				m_layoutInsertButton.Enabled = false;
				m_layoutResetButton.Enabled = false;
				m_layoutMoveButton.Enabled = false;
				m_intLayoutListBox[0].HeaderButton1.State = HeaderButtonState.Disabled;
			}
			else
			{
				// Reselects the old index if it still exists, otherwise the new last row. For
				// example, 5 rows with row 4 selected and removed leave 4 rows, so 4 is not below
				// 4 and row 3 is selected.
				if (m_intLayoutListBox.SelectedIndex == -1)
				{
					if (sel < m_intLayoutListBox.Rows)
					{
						m_intLayoutListBox.SelectedIndex = sel;
					}
					else
					{
						m_intLayoutListBox.SelectedIndex = m_intLayoutListBox.Rows - 1;
					}
				}
			}
		}
		finally
		{
			m_selRowChangedPending = false;
			m_intLayoutListBox.ResumeLayout();
			m_listControl.ResumeLayout();
		}

		this.UpdatePropertyGrid();
		this.FormChanged();
	}

	/// <summary>
	/// Switches pages when a different link label is clicked; clicking the current page's label
	/// changes nothing.
	/// </summary>
	private void LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		int oldLinkLabelTab = m_linkLabelTab;
		int i;

		for (i = 0; i <= 2; i++)
		{
			if (sender == m_linkLabel[i])
			{
				m_linkLabelTab = i;
				break;
			}
		}

		// The colours swap so that only the active label has a white background.
		if (oldLinkLabelTab != m_linkLabelTab)
		{
			//Adjust colors to focus the selected tab
			m_linkLabel[oldLinkLabelTab].BackColor = Color.FromArgb(49, 101, 156);
			m_linkLabel[oldLinkLabelTab].LinkColor = Color.White;
			m_linkLabel[m_linkLabelTab].BackColor = Color.White;
			m_linkLabel[m_linkLabelTab].LinkColor = Color.FromArgb(49, 101, 156);

			//Hide all inactive controls
			switch (oldLinkLabelTab)
			{
				case 0:
					m_listControlPropertyGrid.Visible = false;
					m_listControlTabControl.Visible = false;
					break;
				case 1:
					m_intLayoutPanel.Visible = false;
					m_listColumnPropertyGrid.Visible = false;
					m_listColumnTabControl.Visible = false;
					break;
				case 2:
					m_aboutPanel.Visible = false;
					break;
			}

			//Enable & show the selected all active controls
			switch (m_linkLabelTab)
			{
				case 0:
					m_listControlTabControl.Visible = true;
					m_listControlPropertyGrid.Visible = true;
					break;
				case 1:
					// The layout list is rebuilt every time page 1 is shown, so it reflects edits
					// made on page 0.
					this.UpdateFormLayout();
					m_intLayoutPanel.Visible = true;
					m_listColumnTabControl.Visible = true;
					m_listColumnPropertyGrid.Visible = true;
					break;
				case 2:
					m_aboutPanel.Visible = true;
					break;
			}
		}
	}

	/// <summary>
	/// Rebinds the layout list to a new ColumnsDataSource over the control's current columns and
	/// formats its four columns.
	/// </summary>
	private void UpdateFormLayout()
	{
		// The column grid is cleared first so it holds no column from the list being rebuilt.
		m_listColumnPropertyGrid.SelectedObject = null;

		m_intLayoutListBox.SuspendLayout();
		try
		{
			m_intLayoutListBox.Clear(0, false);
			// A fresh source replaces the old one; its Rows count is read from the control's
			// Columns each time.
			m_intLayout = new ColumnsDataSource(m_listControl);
			m_intLayoutListBox.DataSource = m_intLayout;
			m_intLayoutListBox.CustomThemeProvider = new DefaultThemeProvider();

			// Column 0 shows the mode icon from GetItem and carries the Select All header button.
			ListColumn panelCol = m_intLayoutListBox[0];
			HeaderButton selectAllButton = new HeaderButton(ImageResources.GetString(ResourceKeys.SelectAll));
			selectAllButton.Shortcut = Shortcut.CtrlA;
			panelCol.HeaderButton1 = selectAllButton;
			panelCol.ItemContentType = ContentType.Image;
			panelCol.ItemImageRenderMethod = ImageRenderMethod.MiddleCenterBestFit;
			panelCol.Width = 34;

			m_intLayoutListBox[1].Width = 48;

			ListColumn cntCol = m_intLayoutListBox[2];
			cntCol.Width = 120;
			cntCol.ItemTrimming = StringTrimming.EllipsisCharacter;

			m_intLayoutListBox[3].ItemTrimming = StringTrimming.EllipsisCharacter;

			ListColumnRange cols = m_intLayoutListBox.Columns.GetRange();
			cols.SetHeaderBehavior(ListHeaderBehavior.None);
			cols.SetHeaderLineAlignment(StringAlignment.Center);
			cols.SetItemLineAlignment(StringAlignment.Center);
			// With no rows, Move, Insert, Remove and Select All are disabled. Otherwise row 0 is
			// selected and they are enabled.
			if (m_intLayoutListBox.Rows == 0)
			{
				m_layoutInsertButton.Enabled = false;
				m_layoutResetButton.Enabled = false;
				m_layoutMoveButton.Enabled = false;
				m_intLayoutListBox[0].HeaderButton1.State = HeaderButtonState.Disabled;
			}
			else
			{
				m_intLayoutListBox.SelectedIndex = 0;
				m_layoutInsertButton.Enabled = true;
				m_layoutResetButton.Enabled = true;
				m_layoutMoveButton.Enabled = true;
			}
		}
		finally
		{
			m_intLayoutListBox.ResumeLayout();
		}
	}

	/// <summary>
	/// Shows on the page 0 grid only the control's properties in the selected tab's category.
	/// </summary>
	private void ListControlTabControl_SelectedIndexChanged(object s, EventArgs e)
	{
		// Site and SelectedObject are detached before BrowsableAttributes changes, then
		// reattached, so the grid rebuilds its view with the new filter.
		m_listControlPropertyGrid.Site = null;
		m_listControlPropertyGrid.SelectedObject = null;

		m_listControlPropertyGrid.BrowsableAttributes =
			new AttributeCollection(
				new Attribute[]{ System.ComponentModel.BrowsableAttribute.Yes,
				new CategoryAttribute(m_listControlTabControl.SelectedTab.Text) } );
		m_listControlPropertyGrid.SelectedObject = m_listControl;
		// Giving the grid the control's Site lets its editors reach the same services the control
		// has.
		m_listControlPropertyGrid.Site = m_listControl.Site;
	}

	/// <summary>
	/// Skipped while a batch selection change is in progress; the code running the batch updates
	/// the grid itself.
	/// </summary>
	private void ListColumnTabControl_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (!m_selRowChangedPending)
			UpdatePropertyGrid();
	}

	/// <summary>
	/// Reacts only to selection changes outside a batch, using the same gate as the tab handler.
	/// </summary>
	private void IntLayoutListBox_RowStateChanged(object sender, ListRowStateChangedEventArgs e)
	{
		if (e.SelectedRowsChanged && !m_selRowChangedPending)
			UpdatePropertyGrid();
	}

	/// <summary>
	/// A menu entry labelled with a type's Name that keeps the Type for the click handler to read
	/// back.
	/// </summary>
	private sealed class ColumnTypeMenuItem : OwnerDrawMenuItem
	{
		private System.Type m_type;

		internal ColumnTypeMenuItem(OwnerDrawContextMenu popUpMenu, System.Type type, EventHandler clickHandler)
			: base(popUpMenu, -1, type.Name, clickHandler)
		{
			m_type = type;
		}

		internal System.Type ItemType
		{
			get { return m_type; }
		}
	}

	/// <summary>
	/// A read-only four-column table with one row per column of the edited control. Its add, move
	/// and remove methods change the control's Columns and then raise DataSourceChanged to notify
	/// subscribers.
	/// </summary>
	internal sealed class ColumnsDataSource : ISimpleTabularDataSource
	{
		internal ColumnsDataSource(ListControlBase listControl)
		{
			m_listControl = listControl;
		}

		bool ISimpleTabularDataSource.AllowDBNull(int col)
		{
			return false;
		}

		/// <summary>
		/// The column count is fixed at 4 and the setter ignores assignments; Rows below does the
		/// same.
		/// </summary>
		int ISimpleTabularDataSource.Cols
		{
			get { return 4; }
			set {}
		}

		int ISimpleTabularDataSource.CompareItems(int row, int rowCol, int colToCompareWith)
		{
			return 0;
		}

		void ISimpleTabularDataSource.Clear(int row, int fromCol, int toCol)
		{
		}

		/// <summary>
		/// Column 0 holds images, column 1 the position as Int32, and the others strings.
		/// </summary>
		Type ISimpleTabularDataSource.GetDataType(int col)
		{
			if (col == 0)
				return typeof(Bitmap);
			else if (col == 1)
				return ArgumentGuard.TypeOfInt32;
			return ArgumentGuard.TypeOfString;
		}

		string ISimpleTabularDataSource.GetHeaderText(int col)
		{
			if (col == 0)
				return null;
			else if (col == 1) // Position
				return m_positionColText;
			else if (col == 2) // Column Header-Text
				return m_contentColText;
			return m_idColText; // Key
		}

		/// <summary>
		/// Picks an icon from the row's DataMode regardless of col: placeholder, bound (the array
		/// icon when the bound name is a primary key column), or unbound. Bitmaps are loaded on
		/// first use and cached per instance.
		/// </summary>
		object ISimpleTabularDataSource.GetItem(int col, int row)
		{
			ListColumn c = m_listControl[row];
			if (c.DataMode == DataMode.BoundPlaceholder)
			{
				if (m_boundPlaceholderIcon == null)
					m_boundPlaceholderIcon = ImageResources.GetBitmap(ImageKeys.BoundPlaceholder);
				return m_boundPlaceholderIcon;
			}
			else if (c.DataMode == DataMode.Bound)
			{
				if (m_listControl.GetRowManager().HasPrimaryKeyColumn(c.BoundName))
				{
					if (m_boundArrayIcon == null)
						m_boundArrayIcon = ImageResources.GetBitmap(ImageKeys.BoundArray);
					return m_boundArrayIcon;
				}
				else
				{
					if (m_boundIcon == null)
						m_boundIcon = ImageResources.GetBitmap(ImageKeys.Bound);
					return m_boundIcon;
				}
			}
			else
			{
				if (m_unboundIcon == null)
					m_unboundIcon = ImageResources.GetBitmap(ImageKeys.Unbound);
				return m_unboundIcon;
			}
		}

		/// <summary>
		/// Column 1 gives the column's Index formatted as text, column 2 its HeaderText, and any
		/// other col its Key.
		/// </summary>
		string ISimpleTabularDataSource.GetString(int col, int row, string s)
		{
			if (col == 1)
				return ArgumentGuard.FormatInt32(m_listControl[row].Index);
			else if (col == 2)
				return m_listControl[row].HeaderText;
			return m_listControl[row].Key;
		}

		bool ISimpleTabularDataSource.IsReadOnly(int col)
		{
			return true;
		}

		/// <summary>
		/// Always reflects the control's current column count, so inserts and removals show up
		/// without copying data.
		/// </summary>
		int ISimpleTabularDataSource.Rows
		{
			get { return m_listControl.Columns.m_count; }
			set {}
		}

		/// <summary>
		/// Backing delegate for the explicitly implemented DataSourceChanged event.
		/// </summary>
		SimpleTabularDataSourceChangedEventHandler m_dataSourceChanged;

		bool ISimpleTabularDataSource.RequireTemporaryCaching(int col)
		{
			return false;
		}

		void ISimpleTabularDataSource.SetItem(int col, int row, object value)
		{
		}

		event SimpleTabularDataSourceChangedEventHandler ISimpleTabularDataSource.DataSourceChanged
		{
			add { m_dataSourceChanged += value; }
			remove { m_dataSourceChanged -= value; }
		}

		bool ISimpleTabularDataSource.SupportsCompareItems(int col)
		{
			return false;
		}

		/// <summary>
		/// Binds the named data column at the end position, count before the add, then reports one
		/// row inserted at the new last index.
		/// </summary>
		internal void AddNamedColumn(string text)
		{
			ListRowManager handler = m_listControl.GetRowManager();
			handler.BindColumnByName(handler.Columns.m_count, text);

			// For example, 3 existing columns give a bind at position 3, a count of 4, and an
			// insert event at 4 - 1 = 3.
			SimpleTabularDataSourceChangedEventArgs e = new SimpleTabularDataSourceChangedEventArgs(SimpleTabularDataSourceChangedType.RowsInserted,
				m_listControl.Columns.m_count - 1, -1, 1);

			if (m_dataSourceChanged != null)
				m_dataSourceChanged(this, e);
		}

		/// <summary>
		/// Appends an unbound column of the given type and reports it at the new last index.
		/// </summary>
		internal void AddTypedColumn(System.Type type)
		{
			m_listControl.Columns.Add(type);

			SimpleTabularDataSourceChangedEventArgs e = new SimpleTabularDataSourceChangedEventArgs(SimpleTabularDataSourceChangedType.RowsInserted,
				m_listControl.Columns.m_count - 1, -1, 1);

			if (m_dataSourceChanged != null)
				m_dataSourceChanged(this, e);
		}

		/// <summary>
		/// Moves one column and reports it as a RowMoved from oldPos to newPos.
		/// </summary>
		internal void MoveRow(int oldPos, int newPos)
		{
			m_listControl.Columns.Move(oldPos, newPos);

			SimpleTabularDataSourceChangedEventArgs e = new SimpleTabularDataSourceChangedEventArgs(SimpleTabularDataSourceChangedType.RowMoved,
				oldPos, newPos, 1);

			if (m_dataSourceChanged != null)
				m_dataSourceChanged(this, e);
		}

		/// <summary>
		/// Removes one column and reports one row removed at that index.
		/// </summary>
		internal void RemoveRow(int index)
		{
			m_listControl.Columns.RemoveAt(index);

			SimpleTabularDataSourceChangedEventArgs e = new SimpleTabularDataSourceChangedEventArgs(SimpleTabularDataSourceChangedType.RowsRemoved,
				index, -1, 1);

			if (m_dataSourceChanged != null)
				m_dataSourceChanged(this, e);
		}

		/// <summary>
		/// Header captions for columns 1 to 3, read from resources when the source is created;
		/// column 0 has no caption.
		/// </summary>
		string m_positionColText = ImageResources.GetString(ResourceKeys.LcdCol1);
		string m_contentColText = ImageResources.GetString(ResourceKeys.LcdCol2);
		string m_idColText = ImageResources.GetString(ResourceKeys.LcdCol3);
		private ListControlBase m_listControl;
		private Bitmap m_unboundIcon;
		private Bitmap m_boundIcon;
		private Bitmap m_boundArrayIcon;
		private Bitmap m_boundPlaceholderIcon;
	}

	/// <summary>
	/// Loads the selected layout rows' columns into the column grid, filtered by the selected
	/// column tab's category.
	/// </summary>
	private void UpdatePropertyGrid()
	{
		PropertyGrid propGrid = m_listColumnPropertyGrid;
		propGrid.SelectedObject = null;

		int selCount = m_intLayoutListBox.SelectedCount;
		// With nothing selected the grid stays empty.
		if (selCount == 0)
			return;

		int[] selRowArray = m_intLayoutListBox.GetSelectedRows();

		ListColumn[] colArray = new ListColumn[selCount];
		for (int i = 0; i < selCount; i++)
			colArray[i] = m_listControl[selRowArray[i]];

		// The category filter is set before the objects so the grid shows the multi-selection
		// already filtered.
		propGrid.BrowsableAttributes = new AttributeCollection(
			new Attribute[]{ System.ComponentModel.BrowsableAttribute.Yes,
			new CategoryAttribute(m_listColumnTabControl.SelectedTab.Text) });

		propGrid.SelectedObjects = colArray;
	}

	private PictureBox m_topPanel;
	private TabControl m_listControlTabControl;
	private ThemedPropertyGrid m_listControlPropertyGrid;
	private Panel m_intLayoutPanel;
	private itList m_intLayoutListBox;
	private DropDownArrowControl m_layoutButton;
	private ImageContentControl m_layoutInsertButton;
	private CommandButton m_layoutResetButton;
	private DropDownArrowControl m_moreActionButton;
	private TabControl m_listColumnTabControl;
	private ThemedPropertyGrid m_listColumnPropertyGrid;
	private CommandButton m_cancelButton;
	private Panel m_aboutPanel;
	private GroupBox m_licensingGroupBox;
	private IconPictureBox m_aboutIconBox;
	private CaptionLabel m_userLabel;
	private CaptionLabel m_userAnsiLabel;
	private CaptionLabel m_organizationLabel;
	private CaptionLabel m_organizationAnsiLabel;
	private CaptionLabel m_serialNoLabel;
	private CaptionLabel m_licenseLabel;
	private FormTextBox m_licenseTextBox;
	private CommandButton m_licenseButton;
	private ImageContentControl m_layoutMoveButton;
	private Bitmap m_boundIcon;
	private Bitmap m_boundArrayIcon;
	/// <summary>
	/// The Add menu, created on the first Add click and reused; Dispose releases it.
	/// </summary>
	private OwnerDrawContextMenu m_popupMenu1;
	/// <summary>
	/// The current source for the layout list, replaced by each UpdateFormLayout call.
	/// </summary>
	private ColumnsDataSource m_intLayout;
	private OwnerDrawContextMenu m_moreActionMenu;
	private LinkLabel[] m_linkLabel;
	/// <summary>
	/// Index 0 to 2 of the visible page and of the highlighted link label.
	/// </summary>
	private int m_linkLabelTab;
	private ListControlBase m_listControl;
	/// <summary>
	/// Set on the first disposing call so the managed cleanup runs only once.
	/// </summary>
	private bool m_disposeProcessed;
	/// <summary>
	/// Set by FormChanged after any edit and read by OnClosing.
	/// </summary>
	private bool m_formChanged;
	/// <summary>
	/// True while a handler changes the layout selection in several steps; it stops the selection
	/// and tab handlers from rebuilding the column grid midway.
	/// </summary>
	private bool m_selRowChangedPending;
}
}
