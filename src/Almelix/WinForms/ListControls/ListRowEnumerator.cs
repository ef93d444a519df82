/*
 * Walks the rows of a list control from one index to another, both included, and is what foreach
 * over a ListRowRange uses. It follows the same scheme as the column enumerator. The position
 * starts one before the first row and ends one past the last row, and Current throws
 * InvalidOperationException at either of those positions. Each valid read of Current asks the list
 * for the row through GetListRow instead of holding row objects itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public sealed class ListRowEnumerator : IEnumerator<ListRow>
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ListControlBase _list;
        int _row1;
        int _row2;
        /// <summary>
        /// Position: _row1 - 1 before the first MoveNext and _row2 + 1 after the end.
        /// </summary>
        int _index;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListRowEnumerator(ListControlBase list, int row1, int row2)
        {
            _list = list;
            _row1 = row1;
            _row2 = row2;
            // checked raises OverflowException for a start row of int.MinValue instead of
            // wrapping.
            _index = checked(_row1 - 1);
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        // ==============================================================
        // = Methods =
        // ==============================================================

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Dispose()
        {
        }

        ListRow IEnumerator<ListRow>.Current
        {
            get { return this.Current; }
        }

        public ListRow Current
        {
            get
            {
                int i = _index;
                // For rows 0..2, position -1 means not started and position 3 means ended.
                if (i == checked(_row1 - 1))
                    throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationNotStartedMsg));
                if (i == checked(_row2 + 1))
                    throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationEndedMsg));
                // The row object comes from the list on every read, so two reads at the same
                // position both go through GetListRow.
                return _list.GetListRow(i);
            }
        }

        public bool MoveNext()
        {
            // After the end, repeated calls leave the position at _row2 + 1, which keeps Current
            // in the ended state.
            if (_index > _row2)
                return false;
            _index++;
            return (_index <= _row2);
        }

        public void Reset()
        {
            // Reset allows a second pass over the same rows without creating a new enumerator.
            _index = checked(_row1 - 1);
        }
    }
}
