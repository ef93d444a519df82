/*
 * Modal dialog shown at design time when the trial has expired, offering a text box for a serial.
 * The OK button, which is also the accept and cancel button, sends non-empty text to
 * ThemedControlLicenseProvider.RegisterSerial. A rejected serial keeps the dialog open, while an
 * accepted or empty one closes it and leaves GetLicense to read the resulting state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
  #region TrialExpiredForm
  ///<devdoc>
  /// Dialog that reports an expired trial and takes a serial number.
  ///</devdoc>
  sealed internal class TrialExpiredForm : Form
  {
    private CommandButton okButton;
    private CaptionLabel messageLabel;
    private CaptionLabel productLabel;
    private IconPictureBox comboIcon;
    private IconPictureBox listIcon;
    private FormTextBox serialTextBox;
    private ToolTip toolTip;

    // -------------------------------
    private TrialExpiredForm()
    {
      // Images and texts are applied after InitializeComponent because the controls only exist
      // once it has run.
      this.InitializeComponent();
      comboIcon.Image = (Image)ImageResources.GetBitmap(ImageKeys.ComboIcon);
      listIcon.Image = (Image)ImageResources.GetBitmap(ImageKeys.ListIcon);
      productLabel.Font = new Font(messageLabel.Font, FontStyle.Bold);
      productLabel.Text = this.ProductName;
      messageLabel.Text = ImageResources.GetString(ResourceKeys.TrialExpiredLabel);
      okButton.Text = ImageResources.GetString(ResourceKeys.OK);
      this.Text = ImageResources.GetString(ResourceKeys.LicensingTitle);

      toolTip = new ToolTip();
      toolTip.SetToolTip(comboIcon, typeof(itCombo).Name);
      toolTip.SetToolTip(listIcon, typeof(itList).Name);

      okButton.Click += new EventHandler(this.OnOkClick);
    }

    // -------------------------------
    protected override void Dispose(Boolean disposing)
    {
      try
      {
        if (disposing)
        {
          if (toolTip != null)
          {
            toolTip.RemoveAll();
            toolTip.Dispose();
          }
          // Detaches the handler that the constructor attached.
          okButton.Click -= new EventHandler(this.OnOkClick);
        }
      }
      finally
      {
        toolTip = null;

        base.Dispose(disposing);
      }
    }

    // -------------------------------
    private void InitializeComponent()
    {
      comboIcon     = new IconPictureBox();
      listIcon      = new IconPictureBox();
      productLabel  = new CaptionLabel();
      messageLabel  = new CaptionLabel();
      serialTextBox = new FormTextBox();
      okButton      = new CommandButton();

      this.SuspendLayout();

      comboIcon.Location = new System.Drawing.Point(16, 16);
      comboIcon.TabIndex = 0;

      listIcon.Location = new System.Drawing.Point(16, 60);
      listIcon.TabIndex = 1;

      productLabel.Location = new System.Drawing.Point(64, 16);
      productLabel.TabIndex = 2;

      messageLabel.Location = new System.Drawing.Point(64, 42);
      messageLabel.Size = new System.Drawing.Size(280, 52);
      messageLabel.TabIndex = 3;

      serialTextBox.CausesValidation = false;
      serialTextBox.Location = new System.Drawing.Point(64, 94);
      serialTextBox.Size = new System.Drawing.Size(280, 24);
      serialTextBox.TabIndex = 4;

      okButton.Location = new System.Drawing.Point(16, 132);
      okButton.Size = new System.Drawing.Size(80, 24);
      okButton.TabIndex = 5;

      AcceptButton = okButton;
      CancelButton = okButton;
      AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.CausesValidation = false;
      ClientSize = new System.Drawing.Size(360, 172);
      this.Controls.Add(comboIcon);
      this.Controls.Add(listIcon);
      this.Controls.Add(productLabel);
      this.Controls.Add(messageLabel);
      this.Controls.Add(serialTextBox);
      this.Controls.Add(okButton);
      this.Font = new Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (Byte)0);

      FormBorderStyle = FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      SizeGripStyle = SizeGripStyle.Hide;
      StartPosition = FormStartPosition.CenterParent;
      this.ResumeLayout(false);
    }

    // -------------------------------
    private void OnOkClick(object sender, EventArgs e)
    {
      // Get the provided license key.
      String serial;
      serial = serialTextBox.Text;
      // The box is cleared at once, so after a rejection the user must type the serial again.
      serialTextBox.Text = null;
      
      // Validate
      if (ArgumentGuard.HasText(serial))
      {
        if (ThemedControlLicenseProvider.RegisterSerial(serial))
        {
          // The evaluation serial also returns true but leaves a trial state, so only a registered
          // product key shows the confirmation.
          if (ThemedControlLicenseProvider.GetLicenseState() == RenderPart.Text)
          {
            MessageBox.Show(ImageResources.GetString(ResourceKeys.LicenseMsg),
                            this.ProductName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
          }
        }
        else
        {
          MessageBox.Show(ImageResources.GetString(ResourceKeys.SerialNoNotValidMsg),
                          this.ProductName,
                          MessageBoxButtons.OK,
                          MessageBoxIcon.Stop);
          // Resetting DialogResult keeps the modal dialog open after a rejected serial.
          DialogResult = DialogResult.None;
          serialTextBox.Focus();
          return;
        }
      }

      // Empty input also closes the dialog, leaving the license state expired.
      Close();
    }

    //---------------------------------
    // Static
    //---------------------------------
    internal static void ShowTrialExpired()
    {
      // ShowDialog blocks until the dialog closes, and the using block then disposes the form.
      using(TrialExpiredForm form = new TrialExpiredForm())
      {
        form.ShowDialog();
        form.Close();
      }
    }
  }
  #endregion
}
