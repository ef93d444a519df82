/*
 * Carries one change notification from a tabular data source: the kind of change plus new index,
 * old index and row count. The constructor checks that the three numbers fit the kind and throws
 * otherwise, so each stored combination is valid. The fields are readonly and do not change
 * afterwards. Reset returns one shared instance for the case where all three values are -1.
 */
namespace Almelix.WinForms.Data
{
    using System;
    using System.ComponentModel;


    public sealed class SimpleTabularDataSourceChangedEventArgs : EventArgs
    {
        internal readonly SimpleTabularDataSourceChangedType changeType;
        internal readonly int changedCount;
        internal readonly int newIndex;
        internal readonly int oldIndex;

        /// <summary>
        /// Lazily created cache behind the Reset property; after the first access, callers get this
        /// same object.
        /// </summary>
        internal static SimpleTabularDataSourceChangedEventArgs resetArgs;


        public SimpleTabularDataSourceChangedEventArgs(
            SimpleTabularDataSourceChangedType changedType,
            int newIndex, int oldIndex, int count)
        {
            switch (changedType)
            {
                // A single-row change names the row in newIndex; oldIndex must be -1 and count
                // exactly 1.
                case SimpleTabularDataSourceChangedType.ItemChanged:
                    if (newIndex < 0)
                        throw new ArgumentOutOfRangeException("newIndex");
                    if (oldIndex != -1)
                        throw new ArgumentOutOfRangeException("oldIndex");
                    if (count != 1)
                        throw new ArgumentOutOfRangeException("count");

                    break;

                // Reset refers to no particular row, so all three values must be -1.
                case SimpleTabularDataSourceChangedType.Reset:
                    if (newIndex != -1)
                        throw new ArgumentOutOfRangeException("newIndex");
                    if (oldIndex != -1)
                        throw new ArgumentOutOfRangeException("oldIndex");
                    if (count != -1)
                        throw new ArgumentOutOfRangeException("count");

                    break;

                case SimpleTabularDataSourceChangedType.RowMoved:
                    if (newIndex < 0)
                        throw new ArgumentOutOfRangeException("newIndex");
                    // A move needs a distinct source row. For example, newIndex 3 with oldIndex 1
                    // passes, while newIndex 3 with oldIndex 3 is rejected and reported against
                    // oldIndex.
                    if (oldIndex < 0 || newIndex == oldIndex)
                        throw new ArgumentOutOfRangeException("oldIndex");
                    if (count != 1)
                        throw new ArgumentOutOfRangeException("count");

                    break;

                case SimpleTabularDataSourceChangedType.RowsInserted:
                case SimpleTabularDataSourceChangedType.RowsRemoved:
                    // Inserts and removals share these rules: newIndex is the first affected row,
                    // oldIndex is unused (-1), and count must be at least 1.
                    if (newIndex < 0)
                        throw new ArgumentOutOfRangeException("newIndex");
                    if (oldIndex != -1)
                        throw new ArgumentOutOfRangeException("oldIndex");
                    if (count < 1)
                        throw new ArgumentOutOfRangeException("count");

                    break;

                default:
                    // Values outside the known kinds throw InvalidEnumArgumentException.
                    throw new InvalidEnumArgumentException("changedType",
                        (int)changedType, typeof(SimpleTabularDataSourceChangedType));
            }


            this.changeType = changedType;
            this.changedCount = count;
            this.newIndex = newIndex;
            this.oldIndex = oldIndex;
        }

        public static SimpleTabularDataSourceChangedEventArgs Reset
        {
            get
            {
                if (resetArgs == null)
                {
                    resetArgs = new SimpleTabularDataSourceChangedEventArgs(
                        SimpleTabularDataSourceChangedType.Reset, -1, -1, -1);
                }
                return resetArgs;
            }
        }

        public SimpleTabularDataSourceChangedType ChangedType
        {
            get { return this.changeType; }
        }

        public int Count
        {
            get { return this.changedCount; }
        }

        public int NewIndex
        {
            get { return this.newIndex; }
        }

        public int OldIndex
        {
            get { return this.oldIndex; }
        }
    }
}
