/*
 * Base for borderless drop-down windows. The constructor removes the caption, border and taskbar
 * entry, adds native child, tool-window and topmost style bits, then places the window with
 * PositionDropDown. Placement starts just below the control in screen coordinates and shifts
 * horizontally according to DropDownPosition. It flips above the control when the box below does
 * not fit within the screens' working areas. The WndProc override answers message 0x0083 with a
 * fixed result instead of passing it to the base handler.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Almelix.WinForms.Common;

namespace App.WinForms.Internal
{
    abstract class DropDownForm : Form
    {
        internal DropDownForm(Control control, DropDownPosition position, Size size)
        {
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;

            Text = null;

            // Style bits can only be changed on an existing native window, so the handle is
            // created here before SetWindowLong.
            IntPtr handle = Handle;
            if (handle == IntPtr.Zero)
            {
                CreateControl();
                handle = Handle;
            }

            // GWL_STYLE: WS_CHILD.
            int attr = NativeMethods.GetWindowLong(handle, -16) | 0x40000000;
            NativeMethods.SetWindowLong(handle, -16, attr);

            // GWL_EXSTYLE: WS_EX_TOOLWINDOW + WS_EX_TOPMOST.
            attr = NativeMethods.GetWindowLong(handle, -20) | 0x80 | 0x08;
            NativeMethods.SetWindowLong(handle, -20, attr);

            PositionDropDown(control, position, size);
        }

        internal void PositionDropDown(Control control, DropDownPosition position, Size size)
        {
            // Starts left-aligned under the control: the top-left corner is the control's
            // bottom-left in screen coordinates.
            Rectangle rect = new Rectangle(
                control.PointToScreen(new Point(0, control.Height)),
                size
            );
            int width = size.Width;

            int offset = 0;

            Screen[] screens = Screen.AllScreens;
            Screen screen = Screen.FromControl(control);
            Rectangle workingArea = screen.WorkingArea;

            switch (position)
            {
                // Both choose right alignment for right-to-left controls and left alignment
                // (offset 0) otherwise. Only Auto then nudges the box back onto a screen.
                case DropDownPosition.Auto:
                case DropDownPosition.RightToLeftDefault:
                    if (control.RightToLeft == RightToLeft.Yes)
                        offset = GetHorizontalOffset(control, DropDownPosition.AlignRight, ref workingArea, rect.X, width);
                    else
                        offset = GetHorizontalOffset(control, DropDownPosition.AlignLeft, ref workingArea, rect.X, width);

                    if (position == DropDownPosition.Auto)
                        AdjustToScreens(screens, screen, rect.X, rect.Right, ref offset);
                    break;

                case DropDownPosition.AlignLeft:
                case DropDownPosition.AlignRight:
                case DropDownPosition.CenterControl:
                case DropDownPosition.CenterParent:
                case DropDownPosition.CenterScreen:
                    offset = GetHorizontalOffset(control, position, ref workingArea, rect.X, width);
                    break;
            }

            rect.X += offset;

            // If the box does not fit below the control, it moves above by the control height plus
            // the box height, for example 21 + 200 = 221 pixels up. If that does not fit either,
            // it stays below.
            if (IsOutsideScreens(screens, rect.Y, rect.Bottom))
            {
                int concurrentHeight = control.Height + size.Height;

                rect.Y -= concurrentHeight;
                if (IsOutsideScreens(screens, rect.Y, rect.Bottom))
                    rect.Y += concurrentHeight;
            }

            // Skips SetBoundsCore when the bounds are unchanged.
            if (rect == Bounds)
                return;

            SetBoundsCore(rect.X, rect.Y, rect.Width, rect.Height, BoundsSpecified.All);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0083)
            {
                m.Result = new IntPtr(0x0300);
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Returns how far to move the box horizontally from the control's left edge x; AlignLeft
        /// and any other value give 0. For AlignRight, a 100-pixel control and a 150-pixel box give
        /// -50, so the right edges line up.
        /// </summary>
        static int GetHorizontalOffset(Control control, DropDownPosition position, ref Rectangle workingArea, int x, int width)
        {
            switch (position)
            {
                case DropDownPosition.AlignRight:
                    return control.Width - width;

                case DropDownPosition.CenterControl:
                    return (control.Width - width) / 2;

                case DropDownPosition.CenterParent:
                    // Centres on the nearest ancestor Form, using its Left as a screen coordinate;
                    // without one, it centres on the control.
                    for (Control cp = control.Parent; cp != null; cp = cp.Parent)
                    {
                        Form f = cp as Form;
                        if (f != null)
                            return f.Left - x + ((f.Width - width) / 2);
                    }
                    return (control.Width - width) / 2;

                case DropDownPosition.CenterScreen:
                    return workingArea.X + ((workingArea.Width - width) / 2) - x;
            }
            return 0;
        }

        /// <summary>
        /// The edges are local copies shifted by the current offset; only offset changes for the
        /// caller.
        /// </summary>
        static void AdjustToScreens(Screen[] screens, Screen current, int leftEdge, int rightEdge, ref int offset)
        {
            leftEdge += offset;
            rightEdge += offset;

            bool left = false, right = false;
            // Each edge only needs to fall inside some screen's working area, not necessarily the
            // same one.
            foreach (Screen screen in screens)
            {
                Rectangle bounds = screen.WorkingArea;

                if (!left && leftEdge >= bounds.X && leftEdge <= bounds.Right)
                    left = true;

                if (!right && rightEdge >= bounds.X && rightEdge <= bounds.Right)
                    right = true;

                if (left)
                    if (right)
                        return;
            }

            Rectangle area = current.WorkingArea;
            // A stray edge is pulled back onto the current screen only when more room lies on the
            // other side. Example: area 0 to 1920 and edges -50 to 150 give 1920 - 150 = 1770,
            // which exceeds 50, so offset grows by 50 and the box starts at 0.
            if (!left && leftEdge < area.X && area.Right - rightEdge > area.X - leftEdge)
                offset += area.X - leftEdge;
            if (!right && rightEdge > area.Right && leftEdge - area.X > rightEdge - area.Right)
                offset -= rightEdge - area.Right;
        }

        /// <summary>
        /// Returns false as soon as the top edge and the bottom edge have each been found inside
        /// some working area, possibly on different screens. With no screens, it returns true.
        /// </summary>
        static bool IsOutsideScreens(Screen[] screens, int topEdge, int bottomEdge)
        {
            bool top = false, bottom = false;
            foreach (Screen screen in screens)
            {
                Rectangle bounds = screen.WorkingArea;

                if (topEdge >= bounds.Y && topEdge <= bounds.Bottom)
                    top = true;

                if (bottomEdge >= bounds.Y && bottomEdge <= bounds.Bottom)
                    bottom = true;

                if (top)
                    if (bottom)
                        return false;
            }

            return true;
        }
    }
}
