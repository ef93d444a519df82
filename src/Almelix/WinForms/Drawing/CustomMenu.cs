using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Almelix.WinForms.Common;
using App.WinForms.Internal;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Represents a collection of <see cref="CustomMenuItem"/> objects.
    /// </summary>
    /// <seealso cref="T:Almelix.WinForms.Drawing.CustomMenu"/>
    /// <seealso cref="T:Almelix.WinForms.Drawing.CustomMenuItemEnumerator"/>
    public sealed class CustomMenu : CollectionBase, 
        IEnumerable<CustomMenuItem>, ICloneable
    {
        #region CustomMenu(CustomMenu)

        /// <summary>
        /// Copy constructor used by Clone. Each item is rebuilt through the CustomMenuItem copy
        /// constructor, so the clone and the source never share item instances and editing one
        /// menu's items leaves the other untouched.
        /// </summary>
        private CustomMenu(CustomMenu copyFrom)
        {
            // ToArray gives a fresh array, so replacing its slots with copies does not touch the
            // source's inner list.
            CustomMenuItem[] items = copyFrom.ToArray();

            int length = items.Length;
            for (int index = 0; index < length; index++)
            {
                items[index] = new CustomMenuItem(items[index]);
            }

            // The copies are added in one call and keep the source order, so indexes in the clone
            // match indexes in the source.
            InnerList.AddRange(items);
        }

        #endregion

        #region CustomMenu()

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Almelix.WinForms.Drawing.CustomMenu"/> class.
        /// </summary>
        public CustomMenu()
        {
        }

        #endregion

        #region Add(int, string, MenuItemClickEventHandler)

        /// <summary>
        /// Adds a new object of type <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> with the specified item identifier, text and click-event handler to the collection.
        /// </summary>
        /// <param name="itemId">
        /// A value that is associated with an item in the collection.
        /// </param>
        /// <param name="itemText">
        /// The text to be displayed by the item.
        /// </param>
        /// <param name="onClick">
        /// A <see cref="T:Almelix.WinForms.Common.MenuItemClickEventHandler"/> that responds to the commands of this item.
        /// </param>
        /// <returns>
        /// The index of the menu item in the collection.
        /// </returns>
        public int Add(int itemId, string itemText, MenuItemClickEventHandler onClick)
        {
            // Items added this way have no image and do not begin a new group. The return value is
            // the ArrayList index, which equals the new Count minus one.
            return InnerList.Add(new CustomMenuItem(itemId, itemText, null, onClick, false));
        }

        #endregion

        #region Add(int, string, MenuItemClickEventHandler, bool)

        /// <summary>
        /// Adds a new object of type <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> with the specified item identifier, text and click-event handler to the collection,
        /// and indicates whether the item should be the first one of a group.
        /// </summary>
        /// <param name="itemId">
        /// A value that is associated with an item in the collection.
        /// </param>
        /// <param name="itemText">
        /// The text to be displayed by the item.
        /// </param>
        /// <param name="onClick">
        /// A <see cref="T:Almelix.WinForms.Common.MenuItemClickEventHandler"/> that responds to the commands of this item.
        /// </param>
        /// <param name="beginNewGroup">
        /// A value indicating whether the item that is added is the first item of a group.
        /// </param>
        /// <returns>
        /// The index of the menu item in the collection.
        /// </returns>
        public int Add(int itemId, string itemText, MenuItemClickEventHandler onClick, bool beginNewGroup)
        {
            // Same as the three-argument overload, except that the group flag is passed through.
            return InnerList.Add(new CustomMenuItem(itemId, itemText, null, onClick, beginNewGroup));
        }

        #endregion

        #region Add(int, string, MenuItemClickEventHandler, Image)

        /// <summary>
        /// Adds a new object of type <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> with the specified item identifier, text, image and click-event handler to the collection.
        /// </summary>
        /// <param name="itemId">
        /// A value that is associated with an item in the collection.
        /// </param>
        /// <param name="itemText">
        /// The text to be displayed by the item.
        /// </param>
        /// <param name="onClick">
        /// A <see cref="T:Almelix.WinForms.Common.MenuItemClickEventHandler"/> that responds to the commands of this item.
        /// </param>
        /// <param name="image">
        /// An <see cref="System.Drawing.Image"/> of a type other than an icon that represents the contents of the item.
        /// </param>
        /// <returns>
        /// The index of the menu item in the collection.
        /// </returns>
        public int Add(int itemId, string itemText, MenuItemClickEventHandler onClick, Image image)
        {
            // The image is stored on the new item as given. The item does not begin a new group.
            return InnerList.Add(new CustomMenuItem(itemId, itemText, image, onClick, false));
        }

        #endregion

        #region Add(int, string, MenuItemClickEventHandler, Image, bool)

        /// <summary>
        /// Adds a new object of type <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> with the specified item identifier, text, image and click-event handler to the collection,
        /// and indicates whether the item should be the first one of a group.
        /// </summary>
        /// <param name="itemId">
        /// A value that is associated with an item in the collection.
        /// </param>
        /// <param name="itemText">
        /// The text to be displayed by the item.
        /// </param>
        /// <param name="onClick">
        /// A <see cref="T:Almelix.WinForms.Common.MenuItemClickEventHandler"/> that responds to the commands of this item.
        /// </param>
        /// <param name="image">
        /// An <see cref="System.Drawing.Image"/> of a type other than an icon that represents the contents of the item. 
        /// This <see cref="System.Drawing.Image"/> can be resized when the image is rendered.
        /// </param>
        /// <param name="beginNewGroup">
        /// A value indicating whether the item that is added is the first item of a group.
        /// </param>
        /// <returns>
        /// The index of the menu item in the collection.
        /// </returns>
        public int Add(int itemId, string itemText, MenuItemClickEventHandler onClick, Image image, bool beginNewGroup)
        {
            // Full overload. The other Add overloads fill in null for the image or false for the
            // group flag where those are absent.
            return InnerList.Add(new CustomMenuItem(itemId, itemText, image, onClick, beginNewGroup));
        }

        #endregion

        #region Contains(CustomMenuItem)

        /// <summary>
        /// Determines whether the collection contains a specific menu item
        /// or similar menu item.
        /// </summary>
        /// <param name="value">
        /// A <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> to be searched for in the collection or a
        /// similar <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/>.
        /// </param>
        /// <returns>
        /// <b>true</b> if the collection contains the specific menu
        /// item or a similar menu item; otherwise, <b>false</b>.
        /// </returns>
        public bool Contains(CustomMenuItem value)
        {
            // A null value returns false at once, without searching the inner list.
            if (value == null) return false;
            // ArrayList.Contains compares with Equals, so a different instance that CustomMenuItem
            // treats as equal also counts as a match.
            return InnerList.Contains(value);
        }

        #endregion

        #region CopyTo(CustomMenuItem[], int)

        /// <summary>
        /// Copies the elements of the collection to an <b>Array</b>, 
        /// starting at a particular <b>Array</b> index.
        /// </summary>
        /// <param name="array">
        /// A one-dimensional <b>Array</b> that is the destination of the 
        /// <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> elements copied from the collection.
        /// The <b>Array</b> must have zero-based indexing.
        /// </param>
        /// <param name="index">
        /// The zero-based index in <i>array</i> at which copying begins.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException"> 
        /// <i>array</i> is a null reference (<b>Nothing</b> in Visual Basic).
        /// </exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <i>index</i> is less than zero.
        /// </exception>
        /// <exception cref="T:System.ArgumentException"> 
        /// <i>array</i> is multidimensional.
        /// <para>-or-</para>
        /// <para><i>index</i> is equal to or greater than the length of <i>array</i>.
        /// </para>
        /// <para>-or-</para>
        /// <para>The number of elements in <b>CustomMenu</b> is greater than
        /// the available space between <i>index</i> and the end of 
        /// <i>array</i>.
        /// </para>
        /// <para>-or-</para>
        /// <para>The type of <i>array</i> is incompatible with 
        /// <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> elements.
        /// </para>
        /// </exception>
        public void CopyTo(CustomMenuItem[] array, int index)
        {
            // ArrayList.CopyTo raises the documented argument exceptions itself; nothing is
            // checked here beforehand.
            InnerList.CopyTo(array, index);
        }

        #endregion

        #region IndexOf(CustomMenuItem)

        /// <summary>
        /// Returns the zero-based index of the first occurrence of the same menu item 
        /// or a similar menu item within the collection.
        /// </summary>
        /// <param name="value">The menu item to locate in the collection.</param>
        /// <returns>
        /// The zero-based index of the first occurrence of the same menu item 
        /// or a similar menu item within the entire collection.
        /// </returns>
        public int IndexOf(CustomMenuItem value)
        {
            // A null value returns -1 without searching. Remove relies on this to report a null
            // value as not found.
            if (value == null) return -1;
            // Equals is used for the comparison, so the result is the first item that is equal to
            // value, not necessarily the same instance.
            return InnerList.IndexOf(value);
        }

        #endregion

        #region Insert(int, CustomMenuItem)

        /// <summary>
        /// Inserts a menu item into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index where menu item should be inserted.</param>
        /// <param name="value">
        /// The <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> to insert into the collection.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <i>index</i> is less than zero.
        /// <para>-or-</para>
        /// <para><i>index</i> is equal to or greater than the length 
        /// of the collection.
        /// </para>
        /// </exception>
        public void Insert(int index, CustomMenuItem value)
        {
            // Null is rejected here, so the collection never gains a null item through Insert.
            if (value == null) throw new ArgumentNullException("value");

            try
            {
                // ArrayList.Insert accepts index equal to Count, which appends; anything outside
                // 0..Count throws.
                InnerList.Insert(index, value);
            }
            catch (ArgumentOutOfRangeException)
            {
                // The out-of-range error is raised again under the parameter name "value",
                // although it is the index that was out of range.
                throw new ArgumentOutOfRangeException("value");
            }
        }

        #endregion

        #region Remove(CustomMenuItem)

        /// <summary>
        /// Removes the first occurrence of the same menu item or a similar menu
        /// item from the collection.
        /// </summary>
        /// <param name="value">
        /// The <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> to remove from the collection.
        /// </param>
        /// <exception cref="T:System.ArgumentException">
        /// <i>value</i> is not found in the collection.
        /// </exception>
        public void Remove(CustomMenuItem value)
        {
            // IndexOf matches by Equals, so this removes the first equal item, which may be a
            // different instance from value.
            int existsItemIndex = IndexOf(value);

            if (existsItemIndex == -1)
            {
                // A missing or null item is reported as ArgumentOutOfRangeException, which derives
                // from the ArgumentException named in the documentation.
                throw new ArgumentOutOfRangeException(
                    "value",
                    ImageResources.GetString(ResourceKeys.ItemNotFoundMsg));
            }

            // RemoveAt goes through CollectionBase, so its OnRemove and OnRemoveComplete hooks
            // run.
            RemoveAt(existsItemIndex);
        }

        #endregion

        #region this[int]

        /// <summary>
        /// Indicates the <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> in the collection 
        /// at a specified index position.
        /// </summary>
        public CustomMenuItem this[int index]
        {
            get
            {
                // The bounds are checked here so the getter throws under the parameter name
                // "index" rather than the inner list's own message.
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                // The cast gives null for any element that is not a CustomMenuItem. Add and Insert
                // only store CustomMenuItem instances.
                return InnerList[index] as CustomMenuItem;
            }

            set
            {
                // The setter does not check the index itself. An index outside the list fails
                // inside ArrayList.
                ArgumentGuard.ThrowIfNull(value, "value");

                InnerList[index] = value;
            }
        }

        #endregion

        #region ToArray()

        /// <summary>
        /// Returns an array that contains all the items in the collection.
        /// </summary>
        /// <returns>
        /// Array of <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> type that contains all the items 
        /// in the collection, or an empty array if the collection does not 
        /// contain any item.
        /// </returns>
        public CustomMenuItem[] ToArray()
        {
            // Count is read once, so the array size and the copy agree even if Count is a computed
            // property.
            int count = Count;

            CustomMenuItem[] destination = new CustomMenuItem[count];

            // With no items the copy is skipped and an empty array is returned, never null.
            if (count > 0)
            {
                CopyTo(destination, 0);
            }

            return destination;
        }

        #endregion

        #region IEnumerable.GetEnumerator()

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Every call creates a new enumerator positioned before the first item, so separate
            // loops do not share a position.
            return new CustomMenuItemEnumerator(this);
        }

        #endregion

        #region IEnumerable<CustomMenuItem>.GetEnumerator()

        IEnumerator<CustomMenuItem> IEnumerable<CustomMenuItem>.GetEnumerator()
        {
            return new CustomMenuItemEnumerator(this);
        }

        #endregion

        #region GetEnumerator()

        /// <summary>
        /// Returns an enumerator that can iterate through the instance
        /// of the <see cref="T:Almelix.WinForms.Drawing.CustomMenu"/> type.
        /// </summary>
        /// <returns>
        /// An <see cref="T:Almelix.WinForms.Drawing.CustomMenuItemEnumerator"/> for the entire
        /// <see cref="T:Almelix.WinForms.Drawing.CustomMenu"/> class.
        /// </returns>
        public CustomMenuItemEnumerator GetEnumerator()
        {
            // Public strongly typed GetEnumerator. foreach binds to this method and gets
            // CustomMenuItem elements without casting through object.
            return new CustomMenuItemEnumerator(this);
        }

        #endregion

        #region ICloneable.Clone()

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Clone()

        /// <summary>
        /// Returns a copy of this <see cref="T:Almelix.WinForms.Drawing.CustomMenu"/> instance.
        /// </summary>
        /// <returns>
        /// A new object with copies of all <see cref="T:Almelix.WinForms.Drawing.CustomMenuItem"/> objects.
        /// </returns>
        public CustomMenu Clone()
        {
            // This is a deep copy of the items through the private copy constructor, not a copy of
            // references.
            return new CustomMenu(this);
        }

        #endregion
    }
}
