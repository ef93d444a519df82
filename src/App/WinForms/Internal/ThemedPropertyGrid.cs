/*
 * Property grid with an alphabetical, toolbar-less layout and an owner-drawn context menu offering
 * Reset and a Description toggle. The menu items are fixed at construction: index 0 is Reset, 1
 * the separator and 2 Description, and the popup handler and Dispose rely on these indices.
 * Property tabs are replaced by one cached ThemedPropertyTab, which applies attribute filtering
 * only to the selected objects themselves.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.PropertyGridInternal;
using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
    sealed class ThemedPropertyGrid : PropertyGrid
    {
        OwnerDrawContextMenu contextMenu;
        ThemedPropertyTab propertyTab;

        internal ThemedPropertyGrid()
        {
            CausesValidation = false;
            LineColor = System.Drawing.SystemColors.Control;
            PropertySort = PropertySort.Alphabetical;
            ToolbarVisible = false;

            // Each grid gets its own theme and paint manager for drawing its menu.
            ThemeManager theme = new ThemeManager();
            PaintManager paint = new PaintManager(theme, this, ElementState.Normal);
            OwnerDrawContextMenu cm = new OwnerDrawContextMenu(paint);
            Menu.MenuItemCollection items = cm.MenuItems;
            items.Add(new OwnerDrawMenuItem(cm, -1, ImageResources.GetString(ResourceKeys.PropertyGridResetMenuItem), OnResetClick));
            items.Add(new SeparatorMenuItem(cm));
            items.Add(new OwnerDrawMenuItem(cm, -1, ImageResources.GetString(ResourceKeys.PropertyGridDescriptionMenuItem), OnDescriptionClick));
            cm.Popup += OnMenuPopup;

            contextMenu = cm;
            ContextMenu = cm;
        }

        protected override void Dispose(bool disposing)
        {
            // The field is cleared before disposing, so a repeated Dispose finds null and skips
            // the menu cleanup.
            OwnerDrawContextMenu cm = contextMenu;
            contextMenu = null;
            try
            {
                if (disposing && cm != null)
                {
                    // Handlers are detached by the fixed indices set in the constructor.
                    cm.MenuItems[0].Click -= OnResetClick;
                    cm.MenuItems[2].Click -= OnDescriptionClick;
                    cm.Popup -= OnMenuPopup;
                    ContextMenu = null;

                    cm.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override PropertyTab CreatePropertyTab(Type tabType)
        {
            // The same tab instance is returned for any requested tabType.
            if (propertyTab == null)
                propertyTab = new ThemedPropertyTab(this);

            return propertyTab;
        }

        protected override Type DefaultTabType
        {
            get { return typeof(ThemedPropertyTab); }
        }

        /// <summary>
        /// Runs before the menu shows. Reset is enabled only for a selected property row that is
        /// writable and resettable on its parent's value, and Description is checked to match
        /// HelpVisible.
        /// </summary>
        void OnMenuPopup(object sender, EventArgs e)
        {
            bool canReset;
            GridItem gi = SelectedGridItem;
            if (gi != null && gi.GridItemType == GridItemType.Property)
            {
                PropertyDescriptor pd = gi.PropertyDescriptor;
                canReset = !pd.IsReadOnly && pd.CanResetValue(gi.Parent.Value);
            }
            else
                canReset = false;

            contextMenu.MenuItems[0].Enabled = canReset;
            contextMenu.MenuItems[2].Checked = HelpVisible;
        }

        void OnDescriptionClick(object sender, EventArgs e)
        {
            HelpVisible = !HelpVisible;
        }

        /// <summary>
        /// From the menu, this runs only when the popup enabled Reset, so a property row is
        /// selected. The row is collapsed and reset, and a change is reported with a null old
        /// value.
        /// </summary>
        void OnResetClick(object sender, EventArgs e)
        {
            GridItem gi = SelectedGridItem;
            gi.Expanded = false;
            ResetSelectedProperty();

            OnPropertyValueChanged(new PropertyValueChangedEventArgs(gi, null));
        }

        // nested types

        sealed class ThemedPropertyTab : PropertiesTab
        {
            ThemedPropertyGrid owner;

            internal ThemedPropertyTab(ThemedPropertyGrid grid)
            {
                owner = grid;
            }

            public override System.Drawing.Bitmap Bitmap
            {
                get { return ImageResources.GetBitmap(ImageKeys.s); }
            }

            public override PropertyDescriptorCollection GetProperties(
                ITypeDescriptorContext context,
                object component,
                Attribute[] attributes
            )
            {
                // Components among the selected objects get the grid's attribute filter; any other
                // component, such as a nested property value, is listed with no attribute filter.
                if (Array.IndexOf(owner.SelectedObjects, component) != -1)
                    return base.GetProperties(context, component, attributes);
                else
                    return base.GetProperties(context, component, null);
            }
        }
    }
}
