/*
 * Describes a pending change of a list's selected index, giving the new and old index and the user
 * input behind the change. Because it is a CancelEventArgs, a handler can set Cancel. Every other
 * value is fixed by the internal constructor and read-only.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListSelectedIndexChangingEventArgs : CancelEventArgs
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        int _newIndex;
        /// <summary>
        /// Index before the change, passed alongside the proposed new index.
        /// </summary>
        int _oldIndex;
        ListUserAction _userAction;
        /// <summary>
        /// Key character and key data passed with UserAction, combined by FormatUserAction in
        /// ToString.
        /// </summary>
        char _userKeyChar;
        Keys _userKeyData;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListSelectedIndexChangingEventArgs
        (
            int          newIndex,
            int          oldIndex,
            ListUserAction userAction,
            char         userKeyChar,
            Keys         userKeyData
        )
        {
            _newIndex = newIndex;
            _oldIndex = oldIndex;
            _userAction = userAction;
            _userKeyChar = userKeyChar;
            _userKeyData = userKeyData;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public int NewIndex
        {
            get { return _newIndex; }
        }

        public int OldIndex
        {
            get { return _oldIndex; }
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
            // Both indices go through FormatIndex and the user input through FormatUserAction. The
            // result is then formatted with the shared FormatProvider.
            object[] args = new object[] { ArgumentGuard.FormatIndex(_newIndex), ArgumentGuard.FormatIndex(_oldIndex), ArgumentGuard.FormatUserAction(_userAction, _userKeyChar, _userKeyData) };
            return string.Format(ArgumentGuard.FormatProvider, "NewIndex={0}, OldIndex={1}, {2}", args);
        }
    }
}
