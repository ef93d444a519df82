namespace App.WinForms.Internal {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	#region CommandButton

	/// <summary>
	/// A button that does not cause validation.
	/// </summary>
	internal class CommandButton : System.Windows.Forms.Button {
		/// <summary>
		/// Exposes the default size, which varies depending on the component.
		/// </summary>
		protected override Size DefaultSize {
			get {
				return new Size(100, 24);
			}
		}

		/// <summary>
		/// Persistence irrelevant constructor.
		/// </summary>
		internal CommandButton() {
			CausesValidation = false;
			// FlatStyle.System lets the operating system draw the button with the native look.
			FlatStyle = FlatStyle.System;
		}
	}
	#endregion

	#region CaptionLabel

	/// <summary>
	/// A label that does not cause validation.
	/// </summary>
	internal sealed class CaptionLabel : Label {
		/// <summary>
		/// Exposes the default size, which varies depending on the component.
		/// </summary>
		protected override Size DefaultSize {
			get {
				return new Size(200, 16);
			}
		}
		/// <summary>
		/// Persistence irrelevant constructor.
		/// </summary>
		internal CaptionLabel() {
			CausesValidation = false;
		}
	}
	#endregion

	#region IconPictureBox

	/// <summary>
	/// A picture box that sizes itself to its image.
	/// </summary>
	internal sealed class IconPictureBox : PictureBox {
		protected override Size DefaultSize {
			get {
				return new Size(48, 48);
			}
		}
		/// <summary>
		/// Persistence irrelevant constructor.
		/// </summary>
		internal IconPictureBox() {
			CausesValidation = false;
			// AutoSize resizes the control to its image, which overrides the 48x48 default size
			// once an image is set.
			SizeMode = PictureBoxSizeMode.AutoSize;
		}
	}
	#endregion

	#region FormTextBox

	internal sealed class FormTextBox : TextBox {
		internal FormTextBox() {
			CausesValidation = false;
		}
		protected override Size DefaultSize {
			get {
				return new Size(240, 21);
			}
		}
	}
	#endregion

	#region Painted controls

	internal abstract class PaintedControl : CommandButton {
		/// <summary>
		/// Renders the content of the control.
		/// </summary>
		/// <param name="e">Update regions to redraw.</param>
		protected abstract void PaintContent(PaintEventArgs e);
		/// <summary>
		/// Persistence irrelevant constructor.
		/// </summary>
		internal PaintedControl() {
			CausesValidation = false;
		}
		/// <summary>
		/// Raises the <c>EnabledChanged</c> event.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged(e);
			// Refresh forces a repaint right away, so the painted content follows the enabled
			// state.
			this.Refresh();
		}
		/// <summary>
		/// Gets whether the mouse is pressed and over the button.
		/// </summary>
		/// <returns>Determines whether the button is armed or not.</returns>
		protected bool IsHovered() {
			// The control counts as pressed only while the left button is down and the cursor is
			// inside the client area.
			if (Control.MouseButtons == MouseButtons.Left) {
				var p = this.PointToClient(Control.MousePosition);
				return this.ClientRectangle.Contains(p);
			}
			return false;
		}
		/// <summary>
		/// Paints the content after the control has processed WM_PAINT.
		/// </summary>
		/// <param name="m">Specifies the Windows <see cref="Message"/> to process.</param>
		protected override void WndProc(ref Message m) {
			// 15 is the WM_PAINT message. The base class paints first, and the content is drawn on
			// top of it afterwards.
			base.WndProc(ref m);
			if (m.Msg == 15) {
				using (var g = CreateGraphics()) {
					this.PaintContent(new PaintEventArgs(g, this.ClientRectangle));
				}
			}
		}
	}
	internal sealed class DropDownArrowControl : PaintedControl {
		protected override void PaintContent(PaintEventArgs e) {
			var r = e.ClipRectangle;
			// The arrow sits in a 16-pixel strip that ends 6 pixels from the right edge. For a
			// width of 100, that is x = 78 to 94.
			r = Rectangle.FromLTRB(r.Width - 22, 0, r.Width - 6, r.Height);
			PaintHelpers.FillDownArrow(e.Graphics, ref r, base.IsHovered(), SystemBrushes.ControlText);
		}
	}

	internal sealed class ImageContentControl : PaintedControl {
		protected override void PaintContent(PaintEventArgs e) {
			var i = this.Image;
			if (i != null) {
				var innerRect = e.ClipRectangle;
				// Images are drawn only when the area is more than 2 pixels in each direction.
				if (innerRect.Width > 2 && innerRect.Height > 2) {
					innerRect.Inflate(-2, -2);
					innerRect = PaintHelpers.CenterFitRectangle(e.ClipRectangle, i.Size);
					if (base.IsHovered()) {
						// The image is shifted by 1 pixel while the button is pressed, so it looks
						// pushed in.
						innerRect.Offset(1, 1);
					}
					PaintHelpers.DrawImageWithRenderMethod(e.Graphics, i, innerRect, Almelix.WinForms.Drawing.ImageRenderMethod.MiddleCenterBestFit, false, null);
				}
			}
		}
	}
	#endregion
}
