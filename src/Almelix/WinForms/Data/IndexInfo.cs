/*
 * Describes one column used as an index key, with the column number passed to ColInfo. Each
 * constructor sets a different comparison choice: a UI-text flag, or a required
 * CompareItemsCallback that also switches Type to IndexSortInfoType.CompareItemsCallback.
 */
namespace Almelix.WinForms.Data
{
    using System;


    public class IndexInfo : ColInfo
    {
        private readonly CompareItemsCallback callback;
        private readonly IndexSortInfoType sortType;
        private readonly bool sortUIText;


        public IndexInfo(int col)
            : base(col)
        {
        }

        public IndexInfo(int col, bool sortUIText)
            : base(col)
        {
            this.sortUIText = sortUIText;
        }

        public IndexInfo(int col, CompareItemsCallback callback)
            : base(col)
        {
            App.WinForms.Internal.ArgumentGuard.CheckNotNull(callback, "callback");

            this.callback = callback;
            // Only this constructor changes Type; the other two leave it at the enum's default
            // value.
            this.sortType = IndexSortInfoType.CompareItemsCallback;
        }

        public CompareItemsCallback CompareItemsCallback
        {
            get { return this.callback; }
        }

        public bool SortUIText
        {
            get { return this.sortUIText; }
        }

        public IndexSortInfoType Type
        {
            get { return this.sortType; }
        }
    }
}
