/*
 * Owner-drawn separator row that takes its fixed height, its width and its painting from the
 * owning OwnerDrawContextMenu, so it lines up with the menu's items.
 */
using System.Windows.Forms;
using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
    sealed class SeparatorMenuItem : MenuItem
    {
        internal readonly OwnerDrawContextMenu owner;

        internal SeparatorMenuItem(OwnerDrawContextMenu menu)
        {
            owner = menu;
            OwnerDraw = true;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            owner.DrawSeparator(e);
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            owner.MeasureSeparator(e);
        }
    }
}
