namespace Almelix.WinForms.Data
{
    using System;

    /// <summary>
    /// One entry of a <see cref="TranslationList"/>: a key and the item it translates to.
    /// </summary>
    public sealed class TranslationListItem
    {
        internal readonly String key;
        internal readonly Object item;

        /// <summary>
        /// Initializes an entry that translates <b>key</b> to <b>item</b>.
        /// </summary>
        public TranslationListItem(String key, Object item)
        {
            this.key = key;
            this.item = item;
        }

        /// <summary>
        /// Gets the key that is looked up.
        /// </summary>
        public String Key
        {
            get { return this.key; }
        }

        /// <summary>
        /// Gets the item the key translates to.
        /// </summary>
        public Object Item
        {
            get { return this.item; }
        }
    }
}
