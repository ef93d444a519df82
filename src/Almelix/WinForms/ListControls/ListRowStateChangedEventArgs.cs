/*
 * Reports which row-related states of a list changed in one notification, as a
 * ListRowStateChangedFlags value. It also carries the user action and key input that caused the
 * change. Each bool property tests one flag, so several can be true for the same event. Flags
 * exposes the raw value for callers that want to test it themselves.
 */
using System;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListRowStateChangedEventArgs : EventArgs
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ListRowStateChangedFlags _changed;
        /// <summary>
        /// User action and key input as given to the constructor. ToString combines them through
        /// FormatUserAction.
        /// </summary>
        ListUserAction _userAction;
        char _userKeyChar;
        Keys _userKeyData;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListRowStateChangedEventArgs
        (
            ListRowStateChangedFlags rowStateChanged,
            ListUserAction userAction,
            char         userKeyChar,
            Keys         userKeyData
        )
        {
            _changed = rowStateChanged;
            _userAction = userAction;
            _userKeyChar = userKeyChar;
            _userKeyData = userKeyData;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public bool CheckStateChanged
        {
            // A property is true when the AND with its flag is nonzero. So a value combining
            // CurrentRow and SelectedRows makes both CurrentRowChanged and SelectedRowsChanged
            // true.
            get { return ((_changed & ListRowStateChangedFlags.CheckState) != 0); }
        }

        public bool CurrentRowChanged
        {
            get { return ((_changed & ListRowStateChangedFlags.CurrentRow) != 0); }
        }

        public bool FilteredRowsChanged
        {
            get { return ((_changed & ListRowStateChangedFlags.FilteredRows) != 0); }
        }

        public ListRowStateChangedFlags Flags
        {
            get { return _changed; }
        }

        public bool SelectedIndexChanged
        {
            get { return ((_changed & ListRowStateChangedFlags.SelectedIndex) != 0); }
        }

        public bool SelectedRowsChanged
        {
            get { return ((_changed & ListRowStateChangedFlags.SelectedRows) != 0); }
        }

        /// <summary>
        /// SortCleared and SortCompleted test separate flags and are checked independently, like
        /// the rest.
        /// </summary>
        public bool SortCleared
        {
            get { return ((_changed & ListRowStateChangedFlags.SortCleared) != 0); }
        }

        public bool SortCompleted
        {
            get { return ((_changed & ListRowStateChangedFlags.SortCompleted) != 0); }
        }

        public ListUserAction UserAction
        {
            get { return _userAction; }
        }

        public char UserKeyChar
        {
            get { return _userKeyChar; }
        }

        public Keys UserKeyData
        {
            get { return _userKeyData; }
        }

        // ==============================================================
        // = Methods =
        // ==============================================================

        public override string ToString()
        {
            // The flags text is wrapped in braces and followed by the user-action text from
            // FormatUserAction.
            return "Changed={" + _changed.ToString() + "}, " +
                ArgumentGuard.FormatUserAction(_userAction, _userKeyChar, _userKeyData);
        }
    }
}
