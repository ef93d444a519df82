/*
 * Describes a check-state change on one row before it takes effect. It gives the row, the new and
 * old states, and the user action and key input behind it. Because it derives from
 * CancelEventArgs, a handler can set Cancel. Every other value is fixed by the internal
 * constructor and read-only.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListRowCheckStateChangingEventArgs : CancelEventArgs
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        int _displayRow;
        CheckState _newState;
        CheckState _oldState;
        ListUserAction _userAction;
        /// <summary>
        /// The key character and key data travel with UserAction. ToString combines all three
        /// through FormatUserAction.
        /// </summary>
        char _userKeyChar;
        Keys _userKeyData;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListRowCheckStateChangingEventArgs
        (
            int          displayRow,
            CheckState   newState,
            CheckState   oldState,
            ListUserAction userAction,
            char         userKeyChar,
            Keys         userKeyData
        )
        {
            _displayRow = displayRow;
            _newState = newState;
            _oldState = oldState;
            _userAction = userAction;
            _userKeyChar = userKeyChar;
            _userKeyData = userKeyData;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public CheckState NewState
        {
            get { return _newState; }
        }

        public CheckState OldState
        {
            get { return _oldState; }
        }

        /// <summary>
        /// Row returns the display row index given to the constructor.
        /// </summary>
        public int Row
        {
            get { return _displayRow; }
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
            // The text follows the shape "Row={0}, NewState={1}, OldState={2}, {3}". The two
            // states print as their enum names and the last part is the user-action text.
            object[] args = new object[] { ArgumentGuard.FormatIndex(_displayRow), _newState.ToString(),
                _oldState.ToString(), ArgumentGuard.FormatUserAction(_userAction, _userKeyChar, _userKeyData) };
            return string.Format(ArgumentGuard.FormatProvider, "Row={0}, NewState={1}, OldState={2}, {3}", args);
        }
    }
}
