/*
 * Supplies screen-reader strings (default action, description, name and value) for parts of list
 * and combo controls, each part identified by an AccessibleElement plus a column and row. The four
 * public virtual methods switch on the element. They take text from the control's own column,
 * button or group-header settings first, fall back to localized resource strings, and return null
 * for any result that ArgumentGuard.IsEffective rejects. Default-action strings and scroll-bar
 * names and descriptions come from a static 28-slot cache. That cache is filled lazily by creating
 * a throwaway Button, CheckBox or scroll bar and reading its IAccessible strings. When a combo or
 * list has no AccessibleName, the text of the label before it in tab order is used, with
 * ampersands removed.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;


using Almelix.WinForms.ListControls;
using App.WinForms.Internal;



namespace Almelix.WinForms.Common
{
	/// <summary>
	/// Common class for AlmelixList and AlmelixCombo.
	/// </summary>
	public class AccessibilityProvider
	{
		/// <summary>
		/// Ready-made instance; the class has no instance fields, so one object can serve every
		/// control.
		/// </summary>
		internal static AccessibilityProvider Default = new AccessibilityProvider();



        /// <summary>
        /// Returns the action verb for an element, or null for elements not in the switch. The
        /// combo up/down buttons read fixed resource strings. Button-like parts, headers, rows and
        /// scroll arrows and tracks come from the cache through Get. The drop-down button's text
        /// depends on whether the combo is open. col is not used here.
        /// </summary>
        public virtual string GetDefaultAction(ListControlBase control, AccessibleElement element, int col, int row)
        {
            ArgumentGuard.AssertNotNull(control, "control");
            ArgumentGuard.AssertDefined(element, "element");

            string Result = null;

            switch(element)
            {
                case AccessibleElement.ComboDownButton:
                    Result = ImageResources.GetString(ResourceKeys.accDefaultAction_DownButton);
                    break;
                case AccessibleElement.ComboUpButton:
                    Result = ImageResources.GetString(ResourceKeys.accDefaultAction_UpButton);
                    break;
                case AccessibleElement.CellButton:
                case AccessibleElement.CellCheckedListCheckBox:
                case AccessibleElement.GroupHeaderButton1:
                case AccessibleElement.GroupHeaderButton2:
                case AccessibleElement.GroupHeaderButton3:
                case AccessibleElement.GroupHeaderButton4:
                case AccessibleElement.GroupHeaderShowHideButton:
                case AccessibleElement.Header:
                case AccessibleElement.HeaderButton1:
                case AccessibleElement.HeaderButton2:
                case AccessibleElement.HeaderFilterBySelectionButton:
                case AccessibleElement.HeaderFilterMenuButton:
                case AccessibleElement.HeaderShowHideButton:
                case AccessibleElement.HeaderToggleFilterButton: 
                case AccessibleElement.HScrollArrow1:
                case AccessibleElement.HScrollTrack1:
                case AccessibleElement.HScrollTrack2:
                case AccessibleElement.HScrollArrow2:
                case AccessibleElement.Row:
                case AccessibleElement.VScrollArrow1:
                case AccessibleElement.VScrollTrack1:
                case AccessibleElement.VScrollTrack2:
                case AccessibleElement.VScrollArrow2:
                    // row is passed on because Get uses it for the checked-list box, whose action
                    // depends on the row's check state.
                    Result = Get(control, element, row);
                    break;
                case AccessibleElement.ComboDropDownButton:
                    // A drop-down button on a control that is not an itCombo has no action, so
                    // null is returned at once.
                    itCombo combo = control as itCombo;
                    if(combo == null)
                    	return null;
                    // While the list is dropped down the close text is used, otherwise the open
                    // text.
                    if(combo.DroppedDown)
                    	Result = ImageResources.GetString(ResourceKeys.accDefaultAction_DropDownButtonClose);
                    else
                        Result = ImageResources.GetString(ResourceKeys.accDefaultAction_DropDownButtonOpen);
                    break;
            }

            if(!ArgumentGuard.IsEffective(Result))
				return null;

			return Result;
		}


        /// <summary>
        /// Returns a longer explanation of an element. The header filter buttons and the show/hide
        /// buttons fall back to a resource string when their own text is not effective. CellButton,
        /// HeaderButton1/2 and group buttons 1–4 have no fallback and can yield null. Scroll-bar
        /// parts come from the cache.
        /// </summary>
        public virtual string GetDescription(ListControlBase control, AccessibleElement element, int col, int row)
        {
            ArgumentGuard.AssertNotNull(control, "control");
            ArgumentGuard.AssertDefined(element, "element");

            string Result = null;

            switch(element)
            {
                case AccessibleElement.CellButton:
                    // col indexes the control's columns; this method never reads row.
                    Result = control[col].CellButton.AccessibleDescription;
                    break;
                case AccessibleElement.Combo:
                case AccessibleElement.List:
                    Result = control.AccessibleDescription;
                    break;
                case AccessibleElement.GroupHeaderButton1:
                {
                    // Group-header settings are reached through the row manager: col is mapped to
                    // a group id, and that id picks the column whose GroupHeaderSettings hold the
                    // buttons. The same chain repeats in each group case of this method and of
                    // GetName.
                    ListRowManager cols = control.GetRowManager();
                    ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
                    Result = s.Button1.AccessibleDescription;
                    break;
                }
                case AccessibleElement.GroupHeaderButton2:
                {
                    ListRowManager cols = control.GetRowManager();
                    ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
                    Result = s.Button2.AccessibleDescription;
                    break;
                }
                case AccessibleElement.GroupHeaderButton3:
                {
                    ListRowManager cols = control.GetRowManager();
                    ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
                    Result = s.Button3.AccessibleDescription;
                    break;
                }
                case AccessibleElement.GroupHeaderButton4:
                {
                    ListRowManager cols = control.GetRowManager();
                    ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
                    Result = s.Button4.AccessibleDescription;
                    break;
                }
                case AccessibleElement.GroupHeaderShowHideButton:
                {
                    ListRowManager cols = control.GetRowManager();
                    ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
                    Result = s.ShowHideButton.AccessibleDescription;
                    if(!ArgumentGuard.IsEffective(Result))
                        Result = ImageResources.GetString(ResourceKeys.accDescription_GroupHeaderShowHideButton);
                    break;
                }
                case AccessibleElement.Header:
                    // Every column header gets the same sort-column description, whatever col is.
                    Result = ImageResources.GetString(ResourceKeys.accDescription_SortColumn);
                    break;
                case AccessibleElement.HeaderButton1:
                    Result = control[col].HeaderButton1.AccessibleDescription;
                    break;
                case AccessibleElement.HeaderButton2:
                    Result = control[col].HeaderButton2.AccessibleDescription;
                    break;
                case AccessibleElement.HeaderFilterBySelectionButton:
                    Result = control[col].HeaderFilterBySelectionButton.AccessibleDescription;
                    if(!ArgumentGuard.IsEffective(Result))
                        Result = ImageResources.GetString(ResourceKeys.accDescription_HeaderFilterBySelectionButton);
				    break;
                case AccessibleElement.HeaderFilterMenuButton:
                    Result = control[col].HeaderFilterButton.MenuButtonAccessibleDescription;
                    if(!ArgumentGuard.IsEffective(Result))
                        Result = ImageResources.GetString(ResourceKeys.accDescription_HeaderFilterMenuButton);
                    break;
                case AccessibleElement.HeaderShowHideButton:
                    Result = control[col].ShowHideButton.AccessibleDescription;
                    if(!ArgumentGuard.IsEffective(Result))
                        Result = ImageResources.GetString(ResourceKeys.accDescription_HeaderShowHideButton);
                    break;
                case AccessibleElement.HeaderToggleFilterButton:
                    Result = ImageResources.GetString(ResourceKeys.accDescription_HeaderToggleFilterButton);
					break;
				case AccessibleElement.HScroll:
                case AccessibleElement.HScrollArrow1:
                case AccessibleElement.HScrollTrack1:
                case AccessibleElement.HScrollThumb:
                case AccessibleElement.HScrollTrack2:
                case AccessibleElement.HScrollArrow2:
				case AccessibleElement.VScroll:
                case AccessibleElement.VScrollArrow1:
                case AccessibleElement.VScrollTrack1:
                case AccessibleElement.VScrollThumb:
                case AccessibleElement.VScrollTrack2:
                case AccessibleElement.VScrollArrow2:
                    // Calls the private static overload, which maps the element to its slot in the
                    // cache.
                    Result = GetDescription(element);
                    break;
            }

            if(!ArgumentGuard.IsEffective(Result))
				return null;
			
			return Result;
		}


        /// <summary>
        /// Returns the short label for an element. Cells and rows are named with a 1-based row
        /// number. Headers prefer merged header text. Buttons fall back to numbered or fixed
        /// resource strings. Combo and list parts use the control's AccessibleName, or failing that
        /// the text of the label before the control.
        /// </summary>
        public virtual string GetName(ListControlBase control, AccessibleElement element, int col, int row)
        {
            ArgumentGuard.AssertNotNull(control, "control");
            ArgumentGuard.AssertDefined(element, "element");

            string Result = null;

            switch(element)
            {
                case AccessibleElement.Cell:
                {
                    ListColumn column = control[col];
                    // Merged header text, when not null, wins over the column's own HeaderText;
                    // Header and HeaderContent below use the same order.
                    Result = column.GetMergedHeaderText();
                    if(Result == null)
	                    Result = column.HeaderText;
                    // The resource format receives the header text and row plus one, so row 0 is
                    // announced as row 1. For example, header "Price" and row 4 give the format
                    // "Price" and the formatted 5.
                    Result = string.Format(
                        CultureInfo.CurrentCulture, 
                        ImageResources.GetString(ResourceKeys.accName_Cell), 
                        Result, 
                        ArgumentGuard.Format(row + 1));
                    break;
                }
                case AccessibleElement.CellContent:
                {
                    ListColumn column = control[col];
                    // Prefers merged item text and otherwise asks the column for the row's string;
                    // GetValue uses the same order for Cell.
                    Result = column.GetMergedItemText(row);
                    if(Result == null)
	                    Result = column.GetString(row, true);
	                break;
                }
	            case AccessibleElement.CellButton:
	                Result = control[col].CellButton.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = ImageResources.GetString(ResourceKeys.accName_CellButton);
	                break;
	            case AccessibleElement.CellCheckedListCheckBox:
	                // A checked-list box is named after its row, 1-based: row 0 fills the row
	                // format with 1.
	                Result = string.Format(CultureInfo.CurrentCulture, ImageResources.GetString(ResourceKeys.accName_Row), ArgumentGuard.Format(row + 1));
	                break;
                case AccessibleElement.Combo:
                case AccessibleElement.ComboEdit:
                case AccessibleElement.ComboUpDownButton:
                case AccessibleElement.List:
                {
                    Result = control.AccessibleName;
                    // Only a null AccessibleName triggers the label lookup, and that result is
                    // returned directly, skipping the final effectiveness check. An empty
                    // AccessibleName is not null, so it skips the lookup and becomes null at the
                    // end.
                    if(Result == null) // default
                        return AccessibilityProvider.GetTextWithoutMnemonic(control);
                }
                break;
                case AccessibleElement.ComboDownButton:
                    Result = ImageResources.GetString(ResourceKeys.accName_ComboDownButton);
                    break;
                case AccessibleElement.ComboUpButton:
                    Result = ImageResources.GetString(ResourceKeys.accName_ComboUpButton);
                    break;
                case AccessibleElement.HScroll:
                case AccessibleElement.HScrollArrow1:
                case AccessibleElement.HScrollTrack1:
                case AccessibleElement.HScrollThumb:
                case AccessibleElement.HScrollTrack2:
                case AccessibleElement.HScrollArrow2:
                case AccessibleElement.VScroll:
                case AccessibleElement.VScrollArrow1:
                case AccessibleElement.VScrollTrack1:
                case AccessibleElement.VScrollThumb:
                case AccessibleElement.VScrollTrack2:
                case AccessibleElement.VScrollArrow2:
                    // Scroll-bar parts come from the cache through the private static overload.
                    Result = GetName(element);
                    break;
                case AccessibleElement.ComboDropDownButton:
                    itCombo combo = control as itCombo;
                    if(combo == null)
                    	return null;
                    if(combo.DroppedDown)
                        Result = ImageResources.GetString(ResourceKeys.accName_ComboDropDownButtonClose);
                    else
                        Result = ImageResources.GetString(ResourceKeys.accName_ComboDropDownButtonOpen);
                    break;
	            case AccessibleElement.GroupHeaderRow:
	                Result = ImageResources.GetString(ResourceKeys.accName_GroupHeaderRow);
	                break;
	            case AccessibleElement.GroupHeader:
	            case AccessibleElement.GroupHeaderContent:
	            {
	                ListRowManager cols = control.GetRowManager();
	                ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
	                // Only GroupHeader and GroupHeaderContent check the settings for null; without
	                // settings the name stays null and null is returned.
	                if(s != null)
	                    Result = s.Text;
	                break;
	            }
	            case AccessibleElement.GroupHeaderButton1:
	            {
	                ListRowManager cols = control.GetRowManager();
	                ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
	                Result = s.Button1.AccessibleName;
	                // The fallback names are numbered: the group-button format receives 1 for
	                // Button1, and likewise 2, 3 and 4 in the cases below.
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = string.Format(CultureInfo.CurrentCulture, ImageResources.GetString(ResourceKeys.accName_GroupHeaderButton), 1);
	                break;
	            }
	            case AccessibleElement.GroupHeaderButton2:
	            {
	                ListRowManager cols = control.GetRowManager();
	                ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
	                Result = s.Button2.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = string.Format(CultureInfo.CurrentCulture, ImageResources.GetString(ResourceKeys.accName_GroupHeaderButton), 2);
	                break;
	            }
	            case AccessibleElement.GroupHeaderButton3:
	            {
	                ListRowManager cols = control.GetRowManager();
	                ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
	                Result = s.Button3.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = string.Format(CultureInfo.CurrentCulture, ImageResources.GetString(ResourceKeys.accName_GroupHeaderButton), 3);
	                break;
	            }
	            case AccessibleElement.GroupHeaderButton4:
	            {
	                ListRowManager cols = control.GetRowManager();
	                ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
	                Result = s.Button4.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = string.Format(CultureInfo.CurrentCulture, ImageResources.GetString(ResourceKeys.accName_GroupHeaderButton), 4);
	                break;
	            }
	            case AccessibleElement.GroupHeaderShowHideButton:
	            {
	                ListRowManager cols = control.GetRowManager();
	                ListGroupHeaderSettings s = cols.GetColumn(cols.GetGroupId(col)).GroupHeaderSettings;
	                Result = s.ShowHideButton.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = ImageResources.GetString(ResourceKeys.accName_GroupHeaderShowHideButton);
	                break;
	            }
	            case AccessibleElement.HeaderRow:
	                Result = ImageResources.GetString(ResourceKeys.accName_HeaderRow);
	                break;
	            case AccessibleElement.Header:
	            case AccessibleElement.HeaderContent:
	            {
	                ListColumn column = control[col];
                    Result = column.GetMergedHeaderText();
                    if(Result == null)
	                    Result = column.HeaderText;
	                break;
	            }
	            case AccessibleElement.HeaderButton1:
	                Result = control[col].HeaderButton1.AccessibleName;
	                // As with the group buttons, the header-button format receives 1 here and 2
	                // for HeaderButton2.
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = string.Format(CultureInfo.CurrentCulture, ImageResources.GetString(ResourceKeys.accName_HeaderButton), 1);
	                break;
	            case AccessibleElement.HeaderButton2:
	                Result = control[col].HeaderButton2.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = string.Format(CultureInfo.CurrentCulture, ImageResources.GetString(ResourceKeys.accName_HeaderButton), 2);
	                break;
	            case AccessibleElement.HeaderFilterBySelectionButton:
	                Result = control[col].HeaderFilterBySelectionButton.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = ImageResources.GetString(ResourceKeys.accName_HeaderFilterBySelectionButton);
	                break;
	            case AccessibleElement.HeaderFilterMenuButton:
	                Result = control[col].HeaderFilterButton.MenuButtonAccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = ImageResources.GetString(ResourceKeys.accName_HeaderFilterMenuButton);
	                break;
	            case AccessibleElement.HeaderShowHideButton:
	                Result = control[col].ShowHideButton.AccessibleName;
	                if(!ArgumentGuard.IsEffective(Result))
	                    Result = ImageResources.GetString(ResourceKeys.accName_HeaderShowHideButton);
	                break;
	            case AccessibleElement.HeaderToggleFilterButton:
	                Result = ImageResources.GetString(ResourceKeys.accName_HeaderToggleFilterButton);
	                break;
                case AccessibleElement.Row:
                    // Same 1-based numbering as for cells: row 9 is named with the formatted 10.
                    Result = string.Format(
                        CultureInfo.CurrentCulture, 
                        ImageResources.GetString(ResourceKeys.accName_Row), 
                        ArgumentGuard.Format(row + 1));
                    break;
                case AccessibleElement.SelectedRows:
                    Result = ImageResources.GetString(ResourceKeys.accName_SelectedRows);
                    break;
            }

            if(!ArgumentGuard.IsEffective(Result))
				return null;

			return Result;
		}



		/// <summary>
		/// Returns a cell's text, or for a row the text of every column joined with ';'. Every
		/// other element gives null.
		/// </summary>
		public virtual string GetValue(ListControlBase control, AccessibleElement element, int col, int row)
		{
			ArgumentGuard.AssertNotNull(control, "control");
            ArgumentGuard.AssertDefined(element, "element");

            ListColumn column;
            string Result = null;

            switch(element)
            {
                case AccessibleElement.Cell:
                    column = control[col];
                    Result = column.GetMergedItemText(row);
                    if(Result == null)
                        Result = column.GetString(row, true);
                    break;

                case AccessibleElement.Row:
                    // The row value walks control.Columns by position, so col is ignored. For
                    // example, three columns holding "A", "" and "C" give "A;;C". A column whose
                    // text is null adds nothing between its separators.
                    ListColumnCollection cols = control.Columns;
                    StringBuilder Out = new StringBuilder();
                    for(int i=0; i<cols.GetCount(); ++i)
                    {
                        if(i>0)
                            Out.Append(';');
                        column = cols.GetAt(i);
                        Result = column.GetMergedItemText(row);
                        if(Result == null)
                            Result = column.GetString(row, true);
                        Out.Append(Result);
                    }
                    Result = Out.ToString();
                    break;
            }

            if(!ArgumentGuard.IsEffective(Result))
				return null;

			return Result;
		}


        #region Private
		/// <summary>
		/// Slot layout of the _acc cache. Slots 0–3 hold the Check, Toggle, Uncheck and Press
		/// actions. Each scroll block holds six strings, one per scroll-bar part: horizontal
		/// descriptions 4–9, vertical descriptions 10–15, horizontal names 16–21 and vertical names
		/// 22–27, which makes 28 slots.
		/// </summary>
		private static class Cell
		{
			internal const int DefaultAction_Check = 0;
			internal const int DefaultAction_Toggle = 1;
			internal const int DefaultAction_Uncheck = 2;
			internal const int DefaultAction_Press = 3;
			internal const int Description_HScroll = 4;
			internal const int Description_VScroll = 10;
			internal const int Name_HScroll = 16;
			internal const int Name_VScroll = 22;
			internal const int Count = 28;
		}

		/// <summary>
		/// Static cache shared by every instance, allocated on first use by Get or either private
		/// overload; a null slot means the Init method that fills it has not run yet.
		/// </summary>
		static string[] _acc;
		/// <summary>
		/// Returns a cached default action; elements not in the switch give null. The Press slot is
		/// a single string shared by buttons, headers, rows and scroll arrows and tracks. Whichever
		/// fills it first, InitPress or a scroll-bar Init, sets it for all of them.
		/// </summary>
		private static string Get(ListControlBase control, AccessibleElement element, int row)
		{
			string Result = null;
			if(_acc == null)
				_acc = new string[Cell.Count];
			int acci;
			switch(element)
			{
				case AccessibleElement.CellButton:
				case AccessibleElement.GroupHeaderButton1:
				case AccessibleElement.GroupHeaderButton2:
				case AccessibleElement.GroupHeaderButton3:
				case AccessibleElement.GroupHeaderButton4:
				case AccessibleElement.GroupHeaderShowHideButton:
				case AccessibleElement.Header:
				case AccessibleElement.HeaderButton1:
				case AccessibleElement.HeaderButton2:
				case AccessibleElement.HeaderFilterBySelectionButton:
				case AccessibleElement.HeaderFilterMenuButton:
				case AccessibleElement.HeaderShowHideButton:
				case AccessibleElement.HeaderToggleFilterButton:
				case AccessibleElement.Row:
					Result = _acc[Cell.DefaultAction_Press];
					if(Result == null)
					{
						InitPress();
						Result = _acc[Cell.DefaultAction_Press];
					}
					break;
				// Scroll parts fill Press through InitHScroll, which also fills the whole
				// horizontal name and description blocks; if Press is already set it is kept.
				case AccessibleElement.HScrollArrow1:
				case AccessibleElement.HScrollTrack1:
				case AccessibleElement.HScrollTrack2:
				case AccessibleElement.HScrollArrow2:
					Result = _acc[Cell.DefaultAction_Press];
					if(Result == null)
					{
						InitHScroll();
						Result = _acc[Cell.DefaultAction_Press];
					}
					break;
				case AccessibleElement.VScrollArrow1:
				case AccessibleElement.VScrollTrack1:
				case AccessibleElement.VScrollTrack2:
				case AccessibleElement.VScrollArrow2:
					Result = _acc[Cell.DefaultAction_Press];
					if(Result == null)
					{
						InitVScroll();
						Result = _acc[Cell.DefaultAction_Press];
					}
					break;
				// Three-state lists always get the toggle action. Otherwise a checked row gets the
				// Uncheck slot and an unchecked row the Check slot; InitCheckBox fills all three
				// at once.
				case AccessibleElement.CellCheckedListCheckBox:
				{
					// Checked, Indeterminate or Unchecked?
					if(control.CheckedListThreeState)
						acci = Cell.DefaultAction_Toggle;
					else if(control.IsChecked(row))
						acci = Cell.DefaultAction_Uncheck;
					else
						acci = Cell.DefaultAction_Check;
					Result = _acc[acci];
					if(Result == null)
					{
						InitCheckBox();
						Result = _acc[acci];
					}
					break;
				}
			}
			return Result;
		}
		// The functions below store acc strings and descriptions for 
		// HScroll and VScroll elements in the _acc array.
		private static string GetDescription(AccessibleElement element)
		{
			string Result = null;
			if(_acc == null)
				_acc = new string[Cell.Count];
			int acci;
			switch(element)
			{
				case AccessibleElement.HScroll:
				case AccessibleElement.HScrollArrow1:
				case AccessibleElement.HScrollTrack1:
				case AccessibleElement.HScrollThumb:
				case AccessibleElement.HScrollTrack2:
				case AccessibleElement.HScrollArrow2:
					// The slot is the block start plus the element's offset from HScroll. This
					// assumes the six HScroll members are consecutive enum values in the order
					// listed. For example, at offset 3, HScrollThumb maps to 4 + 3 = 7.
					acci = Cell.Description_HScroll + ((int)element - (int)AccessibleElement.HScroll);
					Result = _acc[acci];
					if(Result == null)
					{
						InitHScroll();
						Result = _acc[acci];
					}
					break;
				case AccessibleElement.VScroll:
				case AccessibleElement.VScrollArrow1:
				case AccessibleElement.VScrollTrack1:
				case AccessibleElement.VScrollThumb:
				case AccessibleElement.VScrollTrack2:
				case AccessibleElement.VScrollArrow2:
					// Same arithmetic for the vertical block: VScrollTrack2 at offset 4 maps to 10
					// + 4 = 14.
					acci = Cell.Description_VScroll + ((int)element - (int)AccessibleElement.VScroll);
					Result = _acc[acci];
					if(Result == null)
					{
						InitVScroll();
						Result = _acc[acci];
					}
					break;
			}
			return Result;
		}
		private static string GetName(AccessibleElement element)
		{
			string Result = null;
			if(_acc == null)
				_acc = new string[Cell.Count];
			int acci;
			switch(element)
			{
				case AccessibleElement.HScroll:
				case AccessibleElement.HScrollArrow1:
				case AccessibleElement.HScrollTrack1:
				case AccessibleElement.HScrollThumb:
				case AccessibleElement.HScrollTrack2:
				case AccessibleElement.HScrollArrow2:
					// Names use the blocks at 16 and 22: HScroll itself maps to 16, and
					// VScrollArrow2 at offset 5 maps to 22 + 5 = 27.
					acci = Cell.Name_HScroll + ((int)element - (int)AccessibleElement.HScroll);
					Result = _acc[acci];
					if(Result == null)
					{
						InitHScroll();
						Result = _acc[acci];
					}
					break;
				case AccessibleElement.VScroll:
				case AccessibleElement.VScrollArrow1:
				case AccessibleElement.VScrollTrack1:
				case AccessibleElement.VScrollThumb:
				case AccessibleElement.VScrollTrack2:
				case AccessibleElement.VScrollArrow2:
					acci = Cell.Name_VScroll + ((int)element - (int)AccessibleElement.VScroll);
					Result = _acc[acci];
					if(Result == null)
					{
						InitVScroll();
						Result = _acc[acci];
					}
					break;
			}
			return Result;
		}

		/// <summary>
		/// Fills the Press slot from a temporary Button's accessibility object, which is disposed
		/// when the using block ends.
		/// </summary>
		private static void InitPress()
		{
			using(Button b = new Button())
			{
				string[] acc = _acc;
				Accessibility.IAccessible ac = b.AccessibilityObject;
				try
				{
					if(ac != null)
					{
						string ds;
						// get_accRole returns an object, so the role is compared as a boxed int;
						// child id 0 refers to the button itself.
						if(((int)AccessibleRole.PushButton).Equals(ac.get_accRole(0)))
						{
							ds = ac.get_accDefaultAction(0);
							if(ds != null)
							{
								acc[Cell.DefaultAction_Press] = ds;
								// Returning here skips the resource fallback. A wrong role, a null
								// text or a NotImplementedException all end at the resource string
								// instead.
								return;
							}
						}
					}
				}
				catch(NotImplementedException)
				{
					// Mono's AccessibleObject does not implement IAccessible: the localized text is used.
				}
				acc[Cell.DefaultAction_Press] = ImageResources.GetString(ResourceKeys.accDefaultAction_Press);
			}
		}
		/// <summary>
		/// Fills Check and Uncheck from a temporary CheckBox and always fills Toggle from
		/// resources. Check or Uncheck still null afterwards gets its resource string.
		/// </summary>
		private static void InitCheckBox()
		{
			using(CheckBox cb = new CheckBox())
			{
				string[] acc = _acc;
				Accessibility.IAccessible a = cb.AccessibilityObject;
				try
				{
					if(a != null)
					{
						if(((int)AccessibleRole.CheckButton).Equals(a.get_accRole(0)))
						{
							acc[Cell.DefaultAction_Check] = a.get_accDefaultAction(0);
							// The first read, with the box unchecked, is stored as Check; the read
							// after checking it is stored as Uncheck.
							cb.Checked = true;
							acc[Cell.DefaultAction_Uncheck] = a.get_accDefaultAction(0);
						}
					}
				}
				catch(NotImplementedException)
				{
					// Mono's AccessibleObject does not implement IAccessible: the localized text is used.
				}
				if(acc[Cell.DefaultAction_Check] == null)
					acc[Cell.DefaultAction_Check] = ImageResources.GetString(ResourceKeys.accDefaultAction_Check);
				acc[Cell.DefaultAction_Toggle] = ImageResources.GetString(ResourceKeys.accDefaultAction_Toggle);
				if(acc[Cell.DefaultAction_Uncheck] == null)
					acc[Cell.DefaultAction_Uncheck] = ImageResources.GetString(ResourceKeys.accDefaultAction_Uncheck);
			}
		}
		/// <summary>
		/// Fills the horizontal description and name blocks from a temporary HScrollBar.
		/// </summary>
		private static void InitHScroll()
		{
			using(ScrollBar sb = new HScrollBar())
				Init(sb, Cell.Description_HScroll, Cell.Name_HScroll, ResourceKeys.accDescription_HScroll, ResourceKeys.accName_HScroll);
		}
		/// <summary>
		/// Copies six descriptions and six names from the scroll bar's IAccessible into the blocks
		/// at descrInd and nameInd. Child i is stored at offset i, where 0 is the bar itself,
		/// matching the element offsets the getters compute. Child 1's default action seeds Press
		/// only when that slot is empty. Any slot still null is then filled from resource key
		/// descrTx + i or nameTx + i, which assumes those keys are consecutive as well.
		/// </summary>
		private static void Init(ScrollBar scrollBar, int descrInd, int nameInd, ResourceKeys descrTx, ResourceKeys nameTx)
		{
			string[] acc = _acc;
			Accessibility.IAccessible a = scrollBar.AccessibilityObject;
			try
			{
				if(a != null)
				{
					if(((int)AccessibleRole.ScrollBar).Equals(a.get_accRole(0)))
					{
						for(int i=0; i<=5; ++i)
						{
							acc[descrInd + i] = a.get_accDescription(i);
							acc[nameInd + i] = a.get_accName(i);
						}
						if(acc[Cell.DefaultAction_Press] == null)
							acc[Cell.DefaultAction_Press] = a.get_accDefaultAction(1);
					}
				}
			}
			catch(NotImplementedException)
			{
				// Mono's AccessibleObject does not implement IAccessible: the localized text is used.
			}
			for(int i=0; i<=5; ++i)
			{
				if(acc[descrInd + i] == null)
					acc[descrInd + i] = ImageResources.GetString((ResourceKeys)((int)descrTx + i));
				if(acc[nameInd + i] == null)
					acc[nameInd + i] = ImageResources.GetString((ResourceKeys)((int)nameTx + i));
			}
			// If neither an earlier Init nor child 1 supplied a Press string, the resource string
			// fills it.
			if(acc[Cell.DefaultAction_Press] == null)
				acc[Cell.DefaultAction_Press] = ImageResources.GetString(ResourceKeys.accDefaultAction_Press);
		}
		private static void InitVScroll()
		{
			using(ScrollBar sb = new VScrollBar())
				Init(sb, Cell.Description_VScroll, Cell.Name_VScroll, ResourceKeys.accDescription_VScroll, ResourceKeys.accName_VScroll);
		}


		#region GetAccessibleName/Description
		/// <summary>
		/// Returns the lowercased character after the first single '&amp;' in the preceding label's
		/// text, or '\0' when there is no label or no such '&amp;'. A doubled "&amp;&amp;" is
		/// skipped as a literal ampersand. For example, "Save &amp;&amp; &amp;Exit" gives 'e'. The
		/// loop stops before the last character, so a trailing '&amp;' is ignored.
		/// </summary>
		internal static char GetMnemonic(Control control)
		{
			char Result = '\0';
			string Out = GetLabelText(control);
			if(Out != null)
			{
				int len = Out.Length;
				for(int i=0; i<len-1; ++i)
				{
					if(Out[i] == '&')
					{
						if(Out[i+1] == '&') // escape
							++i;
						else
						{
							Result = char.ToLower(Out[i+1], CultureInfo.CurrentCulture);
							break;
						}
					}
				}
			}
			return Result;
		}
		/// <summary>
		/// Removes every '&amp;', including both characters of a "&amp;&amp;" pair: "Save
		/// &amp;&amp; &amp;Exit" becomes "Save  Exit". Text that IsEffective rejects, null
		/// included, is returned unchanged.
		/// </summary>
		internal static string GetTextWithoutMnemonic(Control control)
		{
			string Out = GetLabelText(control);
			if(ArgumentGuard.IsEffective(Out))
				Out = Out.Replace("&", null);
			return Out;
		}
		/// <summary>
		/// Walks up to the nearest ContainerControl ancestor, then steps backward through its tab
		/// order from the control. The first Label met is returned, even a hidden one. A visible
		/// tab-stop control met first ends the search, so a label separated from the control by
		/// another focusable control is not used. Returns null when there is no container ancestor
		/// or no label.
		/// </summary>
		private static string GetLabelText(Control control)
		{
			Control p = control.Parent;
			while(p != null && !(p is ContainerControl))
				p = p.Parent;
			ContainerControl c = p as ContainerControl;
			if (c != null)
			{
				Control nc = c.GetNextControl(control, false);
				while (nc != null)
				{
					if (nc is Label)
						return (nc as Label).Text;
					if (nc.Visible && nc.TabStop)
						break;
					nc = c.GetNextControl(nc, false);
				}
			}
			return null;
		}
		#endregion GetAccessibleName/Description

		#endregion Private

    }
}
