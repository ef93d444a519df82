/*
 * Keeps a list of TranslationListItem entries sorted by string key, so that lookups and insertions
 * both use binary search. Keys are compared either ordinally or through a culture's CompareInfo,
 * and the comparison is chosen once at construction. Derived types add entries through the
 * protected Add and read stored values through GetItem. Data-binding code sees the list through
 * IBindingList and ITypedList: it can read, look up by key and remove, but adding, inserting,
 * assigning by index and sorting all throw NotSupportedException. Add, RemoveInternal and Clear
 * raise ListChanged after each change to the backing array.
 */
namespace Almelix.WinForms.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Globalization;

    using Almelix.WinForms;
    using App.WinForms.Internal;


    /// <summary>
    /// Keys are unique under the list's own comparison. Derived classes decide what goes in, while
    /// outside callers can only inspect the list or remove entries from it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [TypeConverter(typeof(OptionalTypeConverter))]
    public abstract class TranslationList : IBindingList, ITypedList
    {
        /// <summary>
        /// Number of slots in use; the items array can be longer than this.
        /// </summary>
        internal int itemCount;
        /// <summary>
        /// Holds entries in ascending key order under Compare for indexes below itemCount. It is
        /// null whenever the list is empty, so every copy guards on itemCount first.
        /// </summary>
        internal TranslationListItem[] items;
        [NonSerialized]
        internal readonly CompareInfo compareInfo;
        [NonSerialized]
        internal readonly CompareOptions compareOptions;
        [NonSerialized]
        private ListChangedEventHandler listChanged;


        [DataCategory]
        public event ListChangedEventHandler ListChanged
        {
            // The explicit accessors keep the handler in a private field so the list's own methods
            // can test it and invoke it directly.
            add { this.listChanged = (ListChangedEventHandler)Delegate.Combine(this.listChanged, value); }
            remove { this.listChanged = (ListChangedEventHandler)Delegate.Remove(this.listChanged, value); }
        }

        /// <summary>
        /// Moves one handler from a list being replaced to its replacement; either list may be
        /// null, so attaching to or detaching from nothing needs no special case.
        /// </summary>
        internal static void TransferListChanged(TranslationList oldList, TranslationList newList, ListChangedEventHandler handler)
        {
            if (oldList != null)
            {
                oldList.ListChanged -= handler;
            }
            if (newList != null)
            {
                newList.ListChanged += handler;
            }
        }


        /// <summary>
        /// Ordinal comparison; compareInfo stays null because it is never needed.
        /// </summary>
        protected TranslationList()
        {
            this.compareOptions = CompareOptions.Ordinal;
        }

        protected TranslationList(CompareOptions stringCompareOptions,
            CultureInfo stringCompareCultureInfo)
        {
            // Ordinal skips both the enum check and the culture lookup.
            if (stringCompareOptions != CompareOptions.Ordinal)
            {
                ArgumentGuard.CheckEnum(stringCompareOptions, "stringCompareOptions");
                // A null culture falls back to ArgumentGuard.DefaultCulture instead of failing.
                if (stringCompareCultureInfo == null)
                    stringCompareCultureInfo = ArgumentGuard.DefaultCulture;

                this.compareInfo = stringCompareCultureInfo.CompareInfo;
            }

            this.compareOptions = stringCompareOptions;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        int IList.Add(object value)
        {
            // Untyped adds are refused; entries enter only through the typed, protected Add.
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        /// <summary>
        /// Rejects a key that already matches under Compare, then inserts at the sorted position
        /// and returns that index.
        /// </summary>
        protected int Add(TranslationListItem value)
        {
            if (this.IndexOf(value.key) != -1)
            {
                throw new ArgumentOutOfRangeException(
                    "value" + "." + "Key",
                    value.key,
                    ImageResources.GetString(ResourceKeys.KeyAlreadyUsedMsg));
            }

            // The first entry allocates a fresh four-slot array, because Clear and removing the
            // last item leave items null.
            if (this.itemCount == 0)
            {
                this.items = new TranslationListItem[4];
                this.itemCount = 1;
                this.items[0] = value;

                if (this.listChanged != null)
                {
                    this.listChanged(this, new ListChangedEventArgs(
                        ListChangedType.ItemAdded,
                        0));
                }

                return 0;
            }

            // A full array grows by four slots. For example, a count of 4 leads to a new array of
            // length 8. The checked addition throws on overflow instead of wrapping.
            if (this.itemCount == items.Length)
            {
                TranslationListItem[] temp =
                    new TranslationListItem[checked(this.itemCount + 4)];
                Array.Copy(this.items, 0, temp, 0, this.itemCount);
                this.items = temp;
            }

            // This search finds the first entry whose key sorts after the new key. insertIndex
            // starts at itemCount, so the new key is appended when nothing is greater. For keys a,
            // c, e and new key d: mid 1 (c) sends lower to 2; mid 2 (e) sets insertIndex 2 and
            // upper 1; the loop ends and d goes in at 2.
            int lower = 0;
            int mid;
            int upper = this.itemCount - 1;
            int insertIndex = this.itemCount;

            do
            {
                mid = lower + ((upper - lower) / 2);
                if (this.Compare(value.key, this.items[mid].key) < 0)
                {
                    insertIndex = mid;
                    upper = mid - 1;
                }
                else
                {
                    lower = mid + 1;
                }
            } while (lower <= upper);

            // Shifts the tail right by one slot; the growth step above guarantees that the spare
            // slot exists.
            if (insertIndex < this.itemCount)
            {
                Array.Copy(this.items, insertIndex, this.items,
                    insertIndex + 1, this.itemCount - insertIndex);
            }

            this.itemCount++;
            this.items[insertIndex] = value;

            // The reported index is the sorted position, the same value Add returns.
            if (this.listChanged != null)
            {
                this.listChanged(this, new ListChangedEventArgs(
                    ListChangedType.ItemAdded,
                    insertIndex));
            }

            return insertIndex;
        }

        /// <summary>
        /// Both insertion and lookup go through this one ordering; if they disagreed, binary search
        /// would miss entries. The reference check also makes two nulls compare equal.
        /// </summary>
        private int Compare(String s1, String s2)
        {
            if (ReferenceEquals(s1, s2))
            {
                return 0;
            }

            if (this.compareOptions == CompareOptions.Ordinal)
            {
                return String.CompareOrdinal(s1, s2);
            }
            else
            {
                return this.compareInfo.Compare(s1, s2, this.compareOptions);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        /// <summary>
        /// An already empty list raises no event. Otherwise the array is dropped and a Reset with
        /// index -1 is sent.
        /// </summary>
        public void Clear()
        {
            if (this.itemCount > 0)
            {
                this.itemCount = 0;
                this.items = null;
                if (this.listChanged != null)
                {
                    this.listChanged(this, new ListChangedEventArgs(
                        ListChangedType.Reset, -1));
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IList.Contains(object value)
        {
            // Expects a key string, as IList.IndexOf does; passing an entry object gives false.
            return ((IList)this).IndexOf(value) != -1;
        }

        public bool Contains(String key)
        {
            return this.IndexOf(key) != -1;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void ICollection.CopyTo(Array array, int index)
        {
            // A null array is detected by the NullReferenceException from reading Rank, and is
            // reported as ArgumentNullException.
            try
            {
                if (array.Rank != 1)
                {
                    throw new RankException(
                        ImageResources.GetString(ResourceKeys.RankExceptionMsg));
                }
            }
            catch (NullReferenceException)
            {
                throw new ArgumentNullException("array");
            }

            // For example, an array of length 5, index 2 and 4 items gives 6 > 5, so the call
            // throws. The checked sum throws on overflow.
            if (array.Length < checked(index + this.itemCount))
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // The element type must pass ArgumentGuard.IsCompatibleType against
            // TranslationListItem, or InvalidCastException is thrown.
            Type componentType = array.GetType().GetElementType();
            if (!ArgumentGuard.IsCompatibleType(componentType, typeof(TranslationListItem)))
            {
                throw new InvalidCastException();
            }

            // The guard is needed because items is null when the list is empty.
            if (this.itemCount > 0)
            {
                Array.Copy(this.items, 0, array, index, this.itemCount);
            }
        }

        /// <summary>
        /// Performs no checks of its own; argument problems surface from Array.Copy, and an empty
        /// list copies nothing.
        /// </summary>
        public void CopyTo(TranslationListItem[] array, int index)
        {
            if (this.itemCount > 0)
            {
                Array.Copy(this.items, 0, array, index, this.itemCount);
            }
        }

        public int Count
        {
            get { return this.itemCount; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumerates a copy of the entries, so changes made during enumeration do not disturb
            // an enumeration already running.
            TranslationListItem[] snapshot = new TranslationListItem[this.itemCount];
            if (this.itemCount > 0)
            {
                Array.Copy(this.items, 0, snapshot, 0, this.itemCount);
            }

            return snapshot.GetEnumerator();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        int IList.IndexOf(object value)
        {
            // Only strings are treated as keys; every other value, including an entry, gives -1.
            String s = value as String;

            if (s != null)
            {
                return this.IndexOf(s);
            }

            return -1;
        }

        /// <summary>
        /// Returns -1 for an empty list and for a null or empty key. For keys a, c, e and key e:
        /// mid 1 (c) moves lower to 2, then mid 2 matches and 2 is returned.
        /// </summary>
        public int IndexOf(String key)
        {
            if (this.itemCount < 1)
            {
                return -1;
            }

            if (key == null || key.Length == 0)
            {
                return -1;
            }

            // One entry needs a single comparison.
            if (this.itemCount == 1)
            {
                if (this.Compare(key, this.items[0].key) == 0)
                {
                    return 0;
                }

                return -1;
            }

            int lower = 0;
            int mid;
            int upper = this.itemCount - 1;

            do
            {
                mid = lower + ((upper - lower) / 2);
                int result = this.Compare(key, this.items[mid].key);
                if (result == 0)
                {
                    return mid;
                }
                else if (result < 0)
                {
                    upper = mid - 1;
                }
                else
                {
                    lower = mid + 1;
                }
            } while (lower <= upper);

            return -1;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        object IList.this[int index]
        {
            get
            {
                // Returns the whole TranslationListItem, not its stored value.
                if (index < 0 || index >= this.itemCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                return this.items[index];
            }
            set
            {
                // Assigning by index is refused, since it could break the key order.
                throw new NotSupportedException(ImageResources.GetString(ResourceKeys.PropertyReadOnlyMsg));
            }
        }

        /// <summary>
        /// Returns the entry's stored value rather than the entry.
        /// </summary>
        protected internal Object GetItem(int index)
        {
            if (index < 0 || index >= this.itemCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return this.items[index].item;
        }

        /// <summary>
        /// A missing key returns null, which cannot be told apart from a stored null value.
        /// </summary>
        protected Object GetItem(String key)
        {
            int index = this.IndexOf(key);
            if (index == -1)
            {
                return null;
            }

            return this.items[index].item;
        }

        /// <summary>
        /// Bounds are checked here, so a bad index throws ArgumentOutOfRangeException rather than
        /// touching the array.
        /// </summary>
        public String GetKey(int index)
        {
            if (index < 0 || index >= this.itemCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return this.items[index].key;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void IList.Remove(object value)
        {
            // A string removes by key and throws if that key is absent. Any other value goes to
            // ArgumentGuard.CheckNotNull, and a non-null one ends in InvalidCastException.
            String s = value as String;
            if (s != null)
            {
                this.Remove(s);
                return;
            }

            ArgumentGuard.CheckNotNull(value, "value");

            throw new InvalidCastException();
        }

        /// <summary>
        /// Unlike Contains, a missing key throws instead of returning quietly.
        /// </summary>
        public void Remove(String key)
        {
            int index = this.IndexOf(key);
            if (index == -1)
            {
                throw new ArgumentOutOfRangeException("key", key,
                    ImageResources.GetString(ResourceKeys.KeyNotFoundMsg));
            }
            this.RemoveInternal(index);
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= this.itemCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            this.RemoveInternal(index);
        }

        /// <summary>
        /// Shared by Remove and RemoveAt once the index is known to be valid.
        /// </summary>
        private void RemoveInternal(int index)
        {
            // Removing the last entry drops the array, returning the list to its empty state.
            if (this.itemCount == 1)
            {
                this.itemCount = 0;
                this.items = null;
            }
            else
            {
                // The tail is shifted left over the removed slot.
                this.itemCount--;
                if (index < this.itemCount)
                {
                    Array.Copy(this.items, index + 1, this.items, index,
                        this.itemCount - index);
                }

                // Shrinks to an exact-size array once more than eight slots would sit unused. For
                // example, a length of 16 with 7 remaining gives 16 > 15, so a 7-slot array
                // replaces it, and the next Add grows it by four again.
                if (this.items.Length > checked(this.itemCount + 8))
                {
                    TranslationListItem[] newItems = new TranslationListItem[this.itemCount];
                    Array.Copy(this.items, 0, newItems, 0, this.itemCount);
                    this.items = newItems;
                }
                else
                {
                    // Clears the freed last slot so the array no longer holds a reference to the
                    // removed entry.
                    this.items[this.itemCount] = null;
                }
            }

            // Reports the index the entry had before removal.
            if (this.listChanged != null)
            {
                this.listChanged(this, new ListChangedEventArgs(
                    ListChangedType.ItemDeleted, index));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IList.IsFixedSize
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IList.IsReadOnly
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        object ICollection.SyncRoot
        {
            // The list itself serves as the lock object.
            get { return this; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        object IBindingList.AddNew()
        {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        /// <summary>
        /// Binding code may not edit or create entries, but AllowRemove is true because RemoveAt
        /// works.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IBindingList.AllowEdit
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IBindingList.AllowRemove
        {
            get { return true; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void IBindingList.ApplySort(PropertyDescriptor property,
            ListSortDirection direction)
        {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        /// <summary>
        /// The entries are kept in key order internally, but binding-level sorting and searching by
        /// property are not offered.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IBindingList.IsSorted
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        ListSortDirection IBindingList.SortDirection
        {
            get { return ListSortDirection.Ascending; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        PropertyDescriptor IBindingList.SortProperty
        {
            get { throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg)); }
        }

        /// <summary>
        /// True because Add, RemoveInternal and Clear all raise ListChanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

        /// <summary>
        /// For the top level, binding sees exactly two columns, Key then Item, taken from
        /// TranslationListItem's descriptors. Nested accessors return null.
        /// </summary>
        PropertyDescriptorCollection ITypedList.GetItemProperties(
            PropertyDescriptor[] listAccessors)
        {
            if (listAccessors == null)
            {
                PropertyDescriptorCollection baseCollection =
                    TypeDescriptor.GetProperties(
                        typeof(TranslationListItem));

                PropertyDescriptor[] itemProperties = new PropertyDescriptor[2];
                itemProperties[0] = baseCollection["Key"];
                itemProperties[1] = baseCollection["Item"];

                return new PropertyDescriptorCollection(itemProperties);
            }

            return null;
        }

        /// <summary>
        /// The top-level list name is whatever ToString returns; nested accessors return null.
        /// </summary>
        String ITypedList.GetListName(PropertyDescriptor[] listAccessors)
        {
            if (listAccessors == null)
            {
                return this.ToString();
            }

            return null;
        }
    }
}
