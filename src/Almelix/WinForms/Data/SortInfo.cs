/*
 * Extends IndexInfo with a sort direction. Each constructor forwards the column and comparison
 * choice to the matching base constructor and only adds the ascending flag, which then stays
 * fixed.
 */
namespace Almelix.WinForms.Data
{
    public sealed class SortInfo : IndexInfo
    {
        private readonly bool ascending;


        public SortInfo(int col, bool ascending)
            : base(col)
        {
            this.ascending = ascending;
        }

        public SortInfo(int col, bool ascending, bool sortUIText)
            : base(col, sortUIText)
        {
            this.ascending = ascending;
        }

        public SortInfo(int col, CompareItemsCallback callback, bool ascending)
            : base(col, callback)
        {
            this.ascending = ascending;
        }

        public bool Ascending
        {
            get { return this.ascending; }
        }
    }
}
