/*
 * Owner-drawn menu items that forward measuring and drawing to the OwnerDrawContextMenu they
 * belong to, which also sets their measured flag. Items carry an id and an icon for the paint
 * manager. IndexedMenuItem adds a resource id, set by the text-array menu constructor and -1 for
 * items built from a CustomMenuItem.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
    class OwnerDrawMenuItem : MenuItem
    {
        internal readonly int itemId;
        internal readonly Image icon;
        internal readonly OwnerDrawContextMenu owner;
        /// <summary>
        /// Set by the owning menu once this item's width has been included in the menu width.
        /// </summary>
        internal bool measured;

        internal OwnerDrawMenuItem(OwnerDrawContextMenu menu, CustomMenuItem item)
            : this(menu, item.id, item.text, item.click, item.itemImage)
        {
            // Only non-default values are copied onto the MenuItem.
            if (item.isChecked)
                Checked = true;
            if (!item.enabled)
                Enabled = false;
            if (item.shortcut != Shortcut.None)
                Shortcut = item.shortcut;
        }

        internal OwnerDrawMenuItem(OwnerDrawContextMenu menu, int id, string text, EventHandler onClick)
            : this(menu, id, text, onClick, null)
        {
        }

        internal OwnerDrawMenuItem(OwnerDrawContextMenu menu, int id, string text, EventHandler onClick, Image image)
            : base(text, onClick)
        {
            itemId = id;
            icon = image;
            owner = menu;
            // Without OwnerDraw, the two overrides below would not be called and the owner's
            // layout would not apply.
            OwnerDraw = true;
        }

        protected sealed override void OnDrawItem(DrawItemEventArgs e)
        {
            owner.DrawOwnerItem(this, e);
        }

        protected sealed override void OnMeasureItem(MeasureItemEventArgs e)
        {
            owner.MeasureOwnerItem(this, e);
        }
    }

    sealed class IndexedMenuItem : OwnerDrawMenuItem
    {
        internal int ResourceId;

        internal IndexedMenuItem(
            OwnerDrawContextMenu menu,
            string text,
            EventHandler onClick,
            int resourceId
        )
            : base(menu, -1, text, onClick)
        {
            this.ResourceId = resourceId;
        }

        internal IndexedMenuItem(
            OwnerDrawContextMenu menu,
            CustomMenuItem item
        )
            : base(menu, item)
        {
            ResourceId = -1;
        }
    }
}
