/*
 * Hosts the drop-down list of an itCombo in a borderless top-level window. The base class
 * positions it during construction, and ShowWithoutActivation displays it, sliding it in when the
 * system combo-box animation setting is on. Mouse input, painting, accessibility and context-menu
 * requests are handed back to the owning combo and its helper, so the window itself keeps only a
 * few flags. The invalidatePending flag is set by any invalidation and cleared by painting or
 * InvalidateRegion, which lets InvalidateIfNeeded skip redundant full invalidations.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
    sealed class ComboDropDown : DropDownForm
    {
        /// <summary>
        /// opensDownward records whether the base positioning placed the window below the combo,
        /// and it picks the slide direction. hasToolTip tracks whether toolTip currently holds any
        /// text.
        /// </summary>
        bool opensDownward, hasToolTip;
        itCombo combo;
        /// <summary>
        /// Set by every invalidation of this window and cleared when it paints, so
        /// InvalidateIfNeeded can tell that a repaint is already queued.
        /// </summary>
        bool invalidatePending;
        ToolTip toolTip;

        internal ComboDropDown(itCombo owner, DropDownPosition position, Size size)
            : base(owner, position, size)
        {
            // Read after the base constructor has placed the window, which may have flipped it
            // above the combo when it would not fit below.
            opensDownward = Top > owner.Top;
            combo = owner;

            // Starts with the owner's menus; SyncContextMenu and SyncContextMenuStrip copy them
            // again if the owner changes them later.
            ContextMenu = owner.ContextMenu;
            ContextMenuStrip = owner.ContextMenuStrip;

            // All drawing happens in OnPaintBackground and OnPaint through the combo helper,
            // double-buffered and redrawn on resize.
            SetStyle(
                ControlStyles.UserPaint | 
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer,
                true
            );
        }

        internal void ShowWithoutActivation()
        {
            // Falls back to a plain Show when window animation is unsupported or the user's
            // combo-box animation setting is off.
            if (ArgumentGuard.IsAnimateWindowSupported)
            {
                bool enabled;
                NativeMethods.SystemParametersInfo(
                    4100, //SPI_GETCOMBOBOXANIMATION
                    0, out enabled,
                    0
                );
                if (enabled)
                {
                    // The flag chosen depends on opensDownward, so the list slides out from the
                    // combo's edge in the direction it opens; returning here skips base.Show.
                    NativeMethods.AnimateWindow(
                        Handle,
                        0xC8,
                        opensDownward
                        ? 0x0004 + 0x40000
                        : 0x0008 + 0x40000
                    );
                    return;
                }
            }

            base.Show();
        }

        /// <summary>
        /// The fields are nulled in finally, so the combo reference is dropped even if disposing
        /// the tooltip throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && toolTip != null)
                {
                    toolTip.RemoveAll();
                    toolTip.Dispose();
                }
            }
            finally
            {
                combo = null;
                toolTip = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Any previous tooltip text is cleared first, so null or empty text simply removes it. The
        /// ToolTip is created on the first non-empty text and reused after that.
        /// </summary>
        internal void SetTooltipText(Control control, string text)
        {
            if (hasToolTip)
            {
                toolTip.RemoveAll();
                hasToolTip = false;
            }
            if (ArgumentGuard.HasText(text))
            {
                if (toolTip == null)
                {
                    toolTip = new ToolTip();
                    toolTip.ShowAlways = true;
                }
                toolTip.SetToolTip(control, text);
                hasToolTip = true;
            }
        }

        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return combo.GetAccessibleInstance().ListChild;
        }

        /// <summary>
        /// Only records that a repaint is pending; base.OnInvalidated is not called.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            invalidatePending = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            combo.HandleMouseDown(e);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Enter, leave and move go only to the combo. Unlike mouse down and up, they do not call
        /// the base handlers.
        /// </summary>
        protected override void OnMouseEnter(System.EventArgs e)
        {
            combo.HandleMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            combo.HandleMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            combo.HandleMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            combo.HandleMouseUp(e);
            base.OnMouseUp(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            invalidatePending = false;
            // Nothing is drawn until the combo reports it is ready, but the pending flag is
            // cleared anyway.
            if (combo.IsReadyToPaint())
                combo.GetComboHelper().PaintBackgroundImage(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            invalidatePending = false;
            if (combo.IsReadyToPaint())
                combo.GetComboHelper().PaintRowsArea(e);
        }

        protected override void WndProc(ref Message m)
        {
            int msg = m.Msg;
            // Message 123 goes to the context-menu handler and 792 to the print-client handler;
            // every other message takes the normal path.
            if (msg != 123)
            {
                switch (msg)
                {
                    case 792:
                        this.HandlePrintClient(ref m);
                        break;
                    default:
                        base.WndProc(ref m);
                        break;
                }
            }
            else
                this.HandleContextMenu(ref m);
        }

        void HandleContextMenu(ref Message m)
        {
            int lParam = (int)m.LParam;
            bool fromKeyboard;
            ListHitTest lht;
            Point p;
            // An lParam of -1 marks a keyboard request. The menu is then anchored at the window
            // centre in client coordinates, with an empty hit test.
            if (lParam == -1)
            {
                fromKeyboard = true;
                p = new Point(this.Width / 2, this.Height / 2);
                lht = new ListHitTest(ListRegion.None);
            }
            else
            {
                // Casting each 16-bit half to short keeps negative coordinates. For example,
                // lParam 0xFFF60014 gives x 20 and y -10.
                p = new Point(unchecked((short)(lParam & (int)ushort.MaxValue)), unchecked((short)(lParam >> 16 & (int)ushort.MaxValue)));
                lht = ((ListRowManager)this.combo.GetOrCreateComboHelper()).HitTestAtPoint(p);
                // Only hits on rows, headers or scroll bars show a menu; any other region returns
                // without one.
                switch (lht.Region)
                {
                    case ListRegion.GroupHeaderRow:
                    case ListRegion.HeaderRow:
                    case ListRegion.HScroll:
                    case ListRegion.ListRows:
                    case ListRegion.VScroll:
                        fromKeyboard = false;
                        p = this.PointToClient(p);
                        break;
                    default:
                        return;
                }
            }

            ShowListContextMenuEventArgs e = new ShowListContextMenuEventArgs(
                this,
                lht,
                fromKeyboard,
                combo.ContextMenu,
                combo.ContextMenuStrip);
            // The combo sees the request first and can stop the menu by setting Cancel.
            this.combo.OnShowContextMenu(e);
            if (e.Cancel)
                return;
            e.ShowMenu(p);
        }

        void HandlePrintClient(ref Message m)
        {
            // Draws into the device context passed in WParam, using the same two paint steps as a
            // normal paint, after making the window visible.
            Visible = true;
            using (Graphics g = Graphics.FromHdc(m.WParam))
            {
                PaintEventArgs pea = new PaintEventArgs(g, ClientRectangle);
                OnPaintBackground(pea);
                OnPaint(pea);
            }
        }

        internal void SyncContextMenu()
        {
            ContextMenu = combo.ContextMenu;
        }

        internal void SyncContextMenuStrip()
        {
            ContextMenuStrip = combo.ContextMenuStrip;
        }

        internal void InvalidateIfNeeded()
        {
            // Skipped when an invalidation is already pending, which avoids repeated full
            // invalidations before the next paint.
            if (!invalidatePending)
                Invalidate(false);
        }

        internal void InvalidateRegion(Rectangle rect)
        {
            // Invalidate raises OnInvalidated, which sets the flag. Clearing it afterwards lets a
            // later InvalidateIfNeeded still invalidate the whole window, not just this rectangle.
            Invalidate(rect, false);
            invalidatePending = false;
        }
    }
}
