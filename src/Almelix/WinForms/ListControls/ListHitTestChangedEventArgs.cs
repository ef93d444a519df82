/*
 * Wraps a ListHitTest as event arguments so a handler can read the hit-test result that went with
 * the change. The value is set once by the internal constructor and is read-only afterwards.
 * ToString nests the hit test's own text inside braces.
 */
using System;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListHitTestChangedEventArgs : EventArgs
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ListHitTest _ht;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListHitTestChangedEventArgs(ListHitTest ht)
        {
            _ht = ht;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public ListHitTest HitTest
        {
            get { return _ht; }
        }

        // ==============================================================
        // = Methods =
        // ==============================================================

        public override string ToString()
        {
            // The hit test's own text is wrapped in braces, so it reads as one nested value after
            // "HitTest=".
            return "HitTest={" + _ht.ToString() + "}";
        }
    }
}
