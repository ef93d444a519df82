using System;
using System.Drawing;
using System.Windows.Forms;

using Almelix.WinForms.Common;

// ReSharper disable once CheckNamespace
namespace Almelix.WinForms.Drawing
{
    /// <summary>
    /// Represents an item of a <see cref="T:Almelix.WinForms.Drawing.CustomMenu"/>.
    /// </summary>
    /// <seealso cref="T:Almelix.WinForms.Drawing.CustomMenu"/>
    public sealed class CustomMenuItem
    {
        #region CustomMenuItem(CustomMenuItem)

        /// <summary>
        /// Copy constructor used by CustomMenu.Clone. The click handler is shared, so the copy
        /// reports the same identifier and text as the source.
        /// </summary>
        internal CustomMenuItem(CustomMenuItem copyFrom)
        {
            id = copyFrom.id;
            text = copyFrom.text;
            itemImage = copyFrom.itemImage;
            click = copyFrom.click;
            isChecked = copyFrom.isChecked;
            enabled = copyFrom.enabled;
            shortcut = copyFrom.shortcut;
            beginNewGroup = copyFrom.beginNewGroup;
        }

        #endregion

        #region CustomMenuItem(int, string, Image, MenuItemClickEventHandler, bool)

        /// <summary>
        /// The item starts enabled, unchecked and without a shortcut. The click of the menu item
        /// built from it is passed on to <paramref name="onClick"/> with the item's identifier and
        /// text.
        /// </summary>
        internal CustomMenuItem(int itemId, string itemText, Image image, MenuItemClickEventHandler onClick, bool beginNewGroup)
        {
            id = itemId;
            text = itemText;
            itemImage = image;
            enabled = true;
            shortcut = Shortcut.None;
            this.beginNewGroup = beginNewGroup;
            if (onClick != null)
            {
                click = delegate(object sender, EventArgs e) { onClick(sender, new MenuItemClickEventArgs(itemId, itemText)); };
            }
        }

        #endregion

        #region BeginNewGroup

        /// <summary>
        /// Gets a value indicating whether the item is the first item of a group, shown after a
        /// separator.
        /// </summary>
        public bool BeginNewGroup
        {
            get
            {
                return beginNewGroup;
            }
        }

        #endregion

        #region Fields

        // identifier, text, image and click handler of the menu item
        internal readonly int id;
        internal readonly string text;
        internal readonly Image itemImage;
        internal readonly EventHandler click;
        // checked and enabled state, and shortcut
        internal readonly bool isChecked;
        internal readonly bool enabled;
        internal readonly Shortcut shortcut;
        private readonly bool beginNewGroup;

        #endregion
    }
}
