/*
 * Context menu whose items measure and draw themselves through this class, which hands the actual
 * rendering to a PaintManager. Layout metrics are computed lazily. menuWidth stays -1 until the
 * first measure, draw or GetMenuWidth call runs EnsureMetrics, which takes the font from the paint
 * manager, derives row and image sizes and measures the owner-drawn items. After that the width
 * only grows as items are measured, and it never falls below minimumWidth. Separators and items
 * share the same column layout and right-to-left mirroring.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
    sealed class OwnerDrawContextMenu : ContextMenu
    {
        PaintManager paintManager;
        Font font;
        int itemHeight;
        /// <summary>
        /// A menuWidth of -1 means the metrics have not been computed yet; minimumWidth is the
        /// floor applied when they are.
        /// </summary>
        int minimumWidth, imageWidth, textGap, menuWidth;

        /// <summary>
        /// Each string becomes an item with item id -1, sharing the same click handler and resource
        /// id.
        /// </summary>
        internal OwnerDrawContextMenu(PaintManager manager, int resourceId, string[] texts, EventHandler onClick)
            : this(manager)
        {
            foreach (string s in texts)
            {
                MenuItems.Add(new IndexedMenuItem(this, s, onClick, resourceId));
            }
        }

        internal OwnerDrawContextMenu(PaintManager manager, CustomMenu menu)
            : this(manager)
        {
            // A separator is inserted before each item that starts a new group, including the
            // first item if it is flagged.
            foreach (CustomMenuItem item in menu)
            {
                if (item.BeginNewGroup)
                    MenuItems.Add(new SeparatorMenuItem(this));
                MenuItems.Add(new IndexedMenuItem(this, item));
            }
        }

        internal OwnerDrawContextMenu(PaintManager manager, int width)
            : this(manager)
        {
            minimumWidth = width;
        }

        /// <summary>
        /// The other constructors chain here, so the default floor of 40 and the -1 sentinel are
        /// set before anything else.
        /// </summary>
        internal OwnerDrawContextMenu(PaintManager manager)
        {
            paintManager = manager;
            minimumWidth = 40;
            menuWidth = -1;
        }

        internal void MeasureOwnerItem(OwnerDrawMenuItem item, MeasureItemEventArgs e)
        {
            Graphics g = e.Graphics;
            // The first call measures every item at once. Later calls only measure items added
            // since then, plus any others still unmeasured.
            if (menuWidth == -1)
                EnsureMetrics(g);
            else if (!item.measured)
            {
                using (TextMetrics gm = CreateMeasurer(g))
                {
                    MeasureItem(gm, item);

                    foreach (MenuItem menuItem in MenuItems)
                    {
                        OwnerDrawMenuItem gi = menuItem as OwnerDrawMenuItem;
                        if (gi != null && !gi.measured)
                            MeasureItem(gm, gi);
                    }
                }
            }

            // Items report the same height and the widest width so far, so the rows line up.
            e.ItemHeight = itemHeight;
            e.ItemWidth = menuWidth - 18;
        }

        internal void MeasureSeparator(MeasureItemEventArgs e)
        {
            // Separators are a fixed 3 pixels tall but as wide as the items.
            e.ItemHeight = 3;
            e.ItemWidth = menuWidth - 18;
        }

        internal void DrawOwnerItem(OwnerDrawMenuItem item, DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            if (menuWidth == -1)
                EnsureMetrics(g);

            PaintManager pm = paintManager;
            Rectangle bounds = e.Bounds;

            // The image column spans imageWidth at the row's start, with a 20 by 20 image area
            // centred in it. The text starts after the gap and leaves 16 pixels free at the end.
            Rectangle imageBounds = bounds;
            imageBounds.Width = imageWidth;
            Rectangle imageRect = PaintHelpers.CenterFitRectangle(imageBounds, new Size(20, 20));

            Rectangle textBounds = bounds;
            textBounds.X += imageWidth + textGap;
            textBounds.Width -= imageWidth + textGap + 16;

            ElementState es;
            // Disabled takes precedence over selection; an enabled, selected row is drawn hot.
            if (item.Enabled)
                es = (e.State & DrawItemState.Selected) == 0
                    ? ElementState.Normal
                    : ElementState.Hot;
            else
                es = ElementState.Disabled;

            // For right-to-left, each rectangle is mirrored between the row's left and right
            // edges.
            if (pm.rightToLeftValue)
            {
                int l = bounds.X, r = bounds.Right;

                PaintHelpers.MirrorRectangleInPlace(ref imageRect, l, r);
                PaintHelpers.MirrorRectangleInPlace(ref imageBounds, l, r);
                PaintHelpers.MirrorRectangleInPlace(ref textBounds, l, r);
            }

            // The shortcut is passed only when ShowShortcut is set, the same condition MeasureItem
            // uses when sizing the row.
            DrawMenuItemArgs args = new DrawMenuItemArgs(
                pm,
                g,
                bounds,
                imageBounds,
                imageRect,
                textBounds,
                font,
                (e.State & DrawItemState.Checked) != 0, item.itemId, item.icon,
                item.Text,
                es,
                item.ShowShortcut ? item.Shortcut : Shortcut.None
            );

            pm.DispatchDrawMenuItem(args);
        }

        internal void DrawSeparator(DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            if (menuWidth == -1)
                EnsureMetrics(g);

            PaintManager pm = paintManager;
            Rectangle bounds = e.Bounds;

            // Uses the same column split as items, without an image rectangle, so separators line
            // up with the item columns.
            Rectangle imageBounds = bounds;
            imageBounds.Width = imageWidth;

            Rectangle textBounds = bounds;
            textBounds.X += imageWidth + textGap;
            textBounds.Width -= imageWidth + textGap + 16;

            if (pm.rightToLeftValue)
            {
                int l = bounds.X, r = bounds.Right;

                PaintHelpers.MirrorRectangleInPlace(ref imageBounds, l, r);
                PaintHelpers.MirrorRectangleInPlace(ref textBounds, l, r);
            }

            DrawMenuItemArgsBase args = new DrawMenuItemArgsBase(
                pm,
                g,
                bounds,
                imageBounds,
                textBounds
            );

            pm.DispatchDrawMenuSeparator(args);
        }

        internal int GetMenuWidth(Graphics g)
        {
            // Forces the metrics on first use, so callers can query the width before any item has
            // been measured.
            if (menuWidth == -1)
                EnsureMetrics(g);
            return menuWidth;
        }

        void EnsureMetrics(Graphics g)
        {
            font = paintManager.Font;

            // Row height is the font height plus 7, at least 22, and the image column is the row
            // height plus 2, at least 24. For example, a 20-pixel font gives 27 and 29.
            itemHeight = Math.Max(font.Height + 7, 22);
            imageWidth = Math.Max(itemHeight + 2, 24);
            textGap = 8;

            using (TextMetrics gm = CreateMeasurer(g))
            {
                foreach (MenuItem item in MenuItems)
                {
                    OwnerDrawMenuItem gi = item as OwnerDrawMenuItem;
                    if (gi != null)
                        MeasureItem(gm, gi);
                }
            }

            // Applies the floor after measuring, so a menu of short items is still minimumWidth
            // wide.
            menuWidth = Math.Max(minimumWidth, menuWidth);
        }

        TextMetrics CreateMeasurer(Graphics g)
        {
            return TextFormatSpec.EllipsisLineLimitTextFormat.CreateMeasurer(g, font, paintManager.rightToLeftValue, paintManager.useCompatibleTextRenderingValue, 1400);
        }

        /// <summary>
        /// Widens menuWidth to fit this item's trimmed text, plus the shortcut text and 8 pixels
        /// when shown, plus the fixed columns. Null or blank text counts as 0. Example: 60-pixel
        /// text, no shortcut and imageWidth 24 give 60 + 6 + 24 + 8 + 16 = 114.
        /// </summary>
        void MeasureItem(TextMetrics measurer, OwnerDrawMenuItem item)
        {
            int w = 0;

            string s = item.Text;
            if (s != null && (s = s.Trim()).Length != 0)
                w = measurer.MeasureWidth(s, s.Length);

            if (item.Shortcut != Shortcut.None && item.ShowShortcut)
            {
                s = DrawingSupport.GetLocalizedString(item.Shortcut);
                if (s != null && (s = s.Trim()).Length != 0)
                    w += measurer.MeasureWidth(s, s.Length) + 8;
            }
            // gap on the left +
            // width of the menu check mark, icon or empty space + gap between check-icon and text +
            // width for the sub-menu arrow if it is a popup menu
            w += 6 + imageWidth + textGap + 16;

            menuWidth = Math.Max(menuWidth, w);

            item.measured = true;
        }
    }
}
