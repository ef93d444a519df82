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
            pv = copyFrom.pv;
            py = copyFrom.py;
            pw = copyFrom.pw;
            a = copyFrom.a;
            b = copyFrom.b;
            c = copyFrom.c;
            px = copyFrom.px;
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
            pv = itemId;
            py = itemText;
            pw = image;
            c = true;
            px = Shortcut.None;
            this.beginNewGroup = beginNewGroup;
            if (onClick != null)
            {
                a = delegate(object sender, EventArgs e) { onClick(sender, new MenuItemClickEventArgs(itemId, itemText)); };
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
        internal readonly int pv;
        internal readonly string py;
        internal readonly Image pw;
        internal readonly EventHandler a;
        // checked and enabled state, and shortcut
        internal readonly bool b;
        internal readonly bool c;
        internal readonly Shortcut px;
        private readonly bool beginNewGroup;

        #endregion
    }
}
