/*
 * Walks the columns of a ListColumnCollection from one index to another, both included, and is
 * what foreach over a ListColumnRange uses. The position starts one before the first index and
 * stops one past the last index when the walk ends. Current uses those two positions to tell "not
 * started" from "ended", and otherwise reads the column straight from the collection. Reset puts
 * the position back before the first index, so the same enumerator can walk the span again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public sealed class ListColumnEnumerator : IEnumerator<ListColumn>
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ListColumnCollection _columns;
        /// <summary>
        /// First and last column indices, both included. When _colA is greater than _colZ, the
        /// first MoveNext returns false.
        /// </summary>
        int _colA;
        int _colZ;
        /// <summary>
        /// Current position: _colA - 1 before the first MoveNext, _colA through _colZ while a
        /// column is current, and _colZ + 1 once the walk has ended.
        /// </summary>
        int _index;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListColumnEnumerator(ListColumnCollection columns, int col1, int col2)
        {
            _columns = columns;
            _colA = col1;
            _colZ = col2;
            // checked makes a start index of int.MinValue raise OverflowException instead of
            // wrapping round to int.MaxValue.
            _index = checked(_colA - 1);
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

        ListColumn IEnumerator<ListColumn>.Current
        {
            get { return this.Current; }
        }

        public ListColumn Current
        {
            get
            {
                int i = _index;
                // Example for columns 2..4: position 1 means not started, position 5 means ended,
                // and positions 2, 3 and 4 index the collection.
                if (i == checked(_colA - 1))
                    throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationNotStartedMsg));
                if (i == checked(_colZ + 1))
                    throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationEndedMsg));
                return _columns[i];
            }
        }

        public bool MoveNext()
        {
            // Once past the end, further calls leave the position at _colZ + 1, so Current keeps
            // reporting the ended state.
            if (_index > _colZ)
                return false;
            _index++;
            return (_index <= _colZ);
        }

        public void Reset()
        {
            _index = checked(_colA - 1);
        }
    }
}
