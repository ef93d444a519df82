/*
 * Carries what changed in a list's contents: the kind of change, a new index, an old index and a
 * row count. All four are fixed at construction and exposed read-only. ToString includes only the
 * fields that match the change kind, so the text stays short for each kind.
 */
using System;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListContentChangedEventArgs : EventArgs
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ContentChangedType _changedType;
        /// <summary>
        /// Row count, supplied as the constructor's count argument and exposed as Count.
        /// </summary>
        int _rowCount;
        int _newIndex;
        int _oldIndex;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListContentChangedEventArgs
        (
            ContentChangedType changedType,
            int      newIndex,
            int      oldIndex,
            int      count
        )
        {
            _changedType = changedType;
            // The constructor takes newIndex, oldIndex and count in that order. The fields are
            // assigned in a different order, which makes no difference to the stored values.
            _rowCount = count;
            _newIndex = newIndex;
            _oldIndex = oldIndex;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public ContentChangedType ChangedType
        {
            get { return _changedType; }
        }

        public int Count
        {
            get { return _rowCount; }
        }

        public int NewIndex
        {
            get { return _newIndex; }
        }

        public int OldIndex
        {
            get { return _oldIndex; }
        }

        // ==============================================================
        // = Methods =
        // ==============================================================

        public override string ToString()
        {
            // The enum name is computed once and shared by every branch below.
            string type = _changedType.ToString();
            object[] args;
            switch (_changedType)
            {
                // AddItemComplete and BoundItemChanged show only the new index. Old index and
                // count are left out of the text.
                case ContentChangedType.AddItemComplete:
                case ContentChangedType.BoundItemChanged:
                    args = new object[] { type, ArgumentGuard.FormatIndex(_newIndex) };
                    return string.Format(ArgumentGuard.FormatProvider, "ChangedType={0}, NewIndex={1}", args);
                // RowMoved shows both the new and the old index and leaves out the count.
                case ContentChangedType.RowMoved:
                    args = new object[] { type, ArgumentGuard.FormatIndex(_newIndex), ArgumentGuard.FormatIndex(_oldIndex) };
                    return string.Format(ArgumentGuard.FormatProvider, "ChangedType={0}, NewIndex={1}, OldIndex={2}", args);
                // Every other kind shows the new index and the count. The count is passed through
                // FormatIndex, the same as the indices.
                default:
                    args = new object[] { type, ArgumentGuard.FormatIndex(_newIndex), ArgumentGuard.FormatIndex(_rowCount) };
                    return string.Format(ArgumentGuard.FormatProvider, "ChangedType={0}, NewIndex={1}, Count={2}", args);
            }
        }
    }
}
