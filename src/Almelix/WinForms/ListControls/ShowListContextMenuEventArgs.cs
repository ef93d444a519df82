/*
 * Carries a context-menu request from a list: the control, the hit test, whether the keyboard
 * raised the request, and the candidate ContextMenu and ContextMenuStrip. Handlers can swap or
 * null out either menu, and can set Cancel, which is inherited from CancelEventArgs. ShowMenu then
 * displays whichever menu is left.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ShowListContextMenuEventArgs : CancelEventArgs
    {
        private ContextMenu _contextMenu;
        private ContextMenuStrip _contextMenuStrip;
        private readonly Control _control;
        private readonly ListHitTest _ht;
        /// <summary>
        /// Read-only and set only by the constructor, as are the control and the hit test.
        /// </summary>
        private readonly bool _keyboardActivated;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ShowListContextMenuEventArgs
        (
            Control      control,
            ListHitTest  ht,
            bool         isKeyboardActivated,
            ContextMenu  contextMenu,
            ContextMenuStrip contextMenuStrip
        )
        {
            _contextMenu = contextMenu;
            _contextMenuStrip = contextMenuStrip;
            _control = control;
            _ht = ht;
            _keyboardActivated = isKeyboardActivated;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public ContextMenu ContextMenu
        {
            get { return _contextMenu; }
            // The menu setters let a handler replace a menu or set it to null before ShowMenu
            // runs.
            set { _contextMenu = value; }
        }

        public ContextMenuStrip ContextMenuStrip
        {
            get { return _contextMenuStrip; }
            set { _contextMenuStrip = value; }
        }

        public ListHitTest HitTest
        {
            get { return _ht; }
        }

        public bool KeyboardActivated
        {
            get { return _keyboardActivated; }
        }

        // ==============================================================
        // = Methods =
        // ==============================================================

        // Actually show the context menu or context menu strip, as
        // appropriate, at the specified location relative to the control.
        internal void ShowMenu(Point location)
        {
            // ContextMenuStrip takes precedence. When both menus are set only the strip is shown,
            // and when both are null nothing is shown.
            if (_contextMenuStrip != null)
            {
                _contextMenuStrip.Show(_control, location);
                return;
            }
            if (_contextMenu != null)
            {
                _contextMenu.Show(_control, location);
                return;
            }
        }
    }
}
