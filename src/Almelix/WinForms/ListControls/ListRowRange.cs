/*
 * Represents a span of rows in a list control, both ends included, whose only job is enumeration.
 * Each GetEnumerator call builds a new ListRowEnumerator over the stored list and bounds, so
 * separate loops over the same range do not share a position.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListRowRange : IEnumerable<ListRow>
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ListControlBase _list;
        /// <summary>
        /// First and last row, both included. The constructor does not check that they are in range
        /// or in order.
        /// </summary>
        int _row1;
        int _row2;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListRowRange(ListControlBase list, int row1, int row2)
        {
            _list = list;
            _row1 = row1;
            _row2 = row2;
        }

        // ==============================================================
        // = IEnumerable<ListRow> implementation =
        // ==============================================================

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator<ListRow> IEnumerable<ListRow>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Public so that foreach binds to the concrete enumerator. The explicit interface forms
        /// above forward here.
        /// </summary>
        public ListRowEnumerator GetEnumerator()
        {
            return new ListRowEnumerator(_list, _row1, _row2);
        }
    }
}
