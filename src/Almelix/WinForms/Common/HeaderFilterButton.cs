/*
 * Holds the settings of a header filter button: tooltip texts for applying and removing a filter,
 * accessible names and descriptions for a menu part and a toggle part, and the source its menu
 * comes from. Each public constructor picks that source. The parameterless and tooltip
 * constructors choose UniqueList, the CustomMenu constructor stores the menu and chooses
 * CustomMenu, and the string-array constructor stores the array and chooses StaticStringArray.
 * Clone goes through a private copy constructor that first copies the UIButton fields through the
 * base constructor and then this class's fields. The properties store values as given; only
 * MenuSource validates.
 */
namespace Almelix.WinForms.Common
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Almelix.WinForms.Drawing;
    using App.WinForms.Internal;

    public class HeaderFilterButton : UIButton, ICloneable
    {
        private string applyFilterTooltipText;
        /// <summary>
        /// Internal, so code in the same assembly can read or replace the menu without going
        /// through the CustomMenu property.
        /// </summary>
        internal CustomMenu customMenuValue;
        private string menuButtonAccessibleName;
        private string menuButtonAccessibleDescription;
        /// <summary>
        /// Records which menu source the constructors or MenuSource chose. Setting CustomMenu or
        /// StaticStringArray does not change it, so set MenuSource as well to keep the two in step.
        /// </summary>
        internal FilterButtonMenuSource menuSourceValue;
        private string removeFilterTooltipText;
        internal string[] staticStrings;
        private string toggleButtonAccessibleName;
        private string toggleButtonAccessibleDescription;

        /// <summary>
        /// Used only by Clone. The base constructor runs first, so Shortcut and Tag are already
        /// copied when these fields are filled.
        /// </summary>
        private HeaderFilterButton(HeaderFilterButton copyFrom)
            : base(copyFrom)
        {
            this.applyFilterTooltipText = copyFrom.applyFilterTooltipText;
            // A null menu stays null; otherwise the copy holds the result of the menu's own Clone
            // instead of the source's reference.
            this.customMenuValue = copyFrom.customMenuValue == null
                ? null : copyFrom.customMenuValue.Clone();
            this.menuButtonAccessibleName = copyFrom.menuButtonAccessibleName;
            this.menuButtonAccessibleDescription = copyFrom.menuButtonAccessibleDescription;
            this.menuSourceValue = copyFrom.menuSourceValue;
            this.removeFilterTooltipText = copyFrom.removeFilterTooltipText;
            // Array.Clone makes a new array holding the same string references, and strings are
            // immutable. Replacing an element in one button's array therefore leaves the other's
            // untouched.
            this.staticStrings = copyFrom.staticStrings == null
                ? null : copyFrom.staticStrings.Clone() as string[];
            this.toggleButtonAccessibleName = copyFrom.toggleButtonAccessibleName;
            this.toggleButtonAccessibleDescription = copyFrom.toggleButtonAccessibleDescription;
        }

        public HeaderFilterButton()
        {
            // Matches the DefaultValue on MenuSource, so a designer treats a freshly built
            // button's source as unchanged.
            this.menuSourceValue = FilterButtonMenuSource.UniqueList;
        }

        public HeaderFilterButton(CustomMenu customMenu)
        {
            ArgumentGuard.NotNull(customMenu, "customMenu");
            
            // Stored by reference, not cloned, so later changes the caller makes to this menu show
            // through the button.
            this.customMenuValue = customMenu;
            this.menuSourceValue = FilterButtonMenuSource.CustomMenu;
        }

        public HeaderFilterButton(string[] stringArray)
        {
            ArgumentGuard.NotNull(stringArray, "stringArray");

            // The caller's array is kept by reference. For example, setting stringArray[0]
            // afterwards changes what the button holds, unlike a Clone, which copies the array.
            this.staticStrings = stringArray;
            this.menuSourceValue = FilterButtonMenuSource.StaticStringArray;
        }

        public HeaderFilterButton(string applyFilterTooltipText, string removeFilterTooltipText)
        {
            this.applyFilterTooltipText = applyFilterTooltipText;

            // The tooltip constructor uses the same default source as the parameterless one.
            this.menuSourceValue = FilterButtonMenuSource.UniqueList;

            this.removeFilterTooltipText = removeFilterTooltipText;
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:HeaderFilterButton.ApplyFilterTooltipText"]/*' />
        [DefaultValue(null)]
        [ResourceDescription(ResourceKeys.TooltipText)]
        [BehaviorCategory]
        public virtual string ApplyFilterTooltipText
        {
            get
            {
                return this.applyFilterTooltipText;
            }

            set
            {
                this.applyFilterTooltipText = value;
            }
        }

        /// <summary>
        /// Hidden from the property grid and left out of designer-generated code, so a custom menu
        /// has to be supplied in code. Setting it does not switch MenuSource to CustomMenu.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CustomMenu CustomMenu
        {
            get
            {
                return this.customMenuValue;
            }

            set
            {
                this.customMenuValue = value;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:HeaderFilterButton.MenuButtonAccessibleName"]/*' />
        [DefaultValue(null)]
        [AccessibilityCategory]
        [ResourceDescription(ResourceKeys.AccessibleName)]
        public virtual string MenuButtonAccessibleName
        {
            get
            {
                return this.menuButtonAccessibleName;
            }

            set
            {
                this.menuButtonAccessibleName = value;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:HeaderFilterButton.MenuButtonAccessibleDescription"]/*' />
        [DefaultValue(null)]
        [AccessibilityCategory]
        [ResourceDescription(ResourceKeys.AccessibleDescription)]
        public virtual string MenuButtonAccessibleDescription
        {
            get
            {
                return this.menuButtonAccessibleDescription;
            }

            set
            {
                this.menuButtonAccessibleDescription = value;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:HeaderFilterButton.MenuSource"]/*' />
        [DefaultValue(FilterButtonMenuSource.UniqueList)]
        [ResourceDescription(ResourceKeys.MenuSource)]
        [BehaviorCategory]
        public FilterButtonMenuSource MenuSource
        {
            get
            {
                return this.menuSourceValue;
            }

            set
            {
                // Setting the current value again returns without running the enum check.
                // Switching the source does not check that the matching menu or array is present.
                // For example, StaticStringArray can be chosen while staticStrings is null.
                if (value != this.menuSourceValue)
                {
                    ArgumentGuard.CheckEnum(value, "value");

                    this.menuSourceValue = value;
                }
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:HeaderFilterButton.RemoveFilterTooltipText"]/*' />
        [DefaultValue(null)]
        [ResourceDescription(ResourceKeys.TooltipText)]
        [BehaviorCategory]
        public virtual string RemoveFilterTooltipText
        {
            get
            {
                return this.removeFilterTooltipText;
            }

            set
            {
                this.removeFilterTooltipText = value;
            }
        }

        /// <summary>
        /// Like CustomMenu, hidden from the grid and from designer serialization. The getter
        /// returns the stored array itself, so edits through it change the button's list.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string[] StaticStringArray
        {
            get
            {
                return this.staticStrings;
            }

            set
            {
                this.staticStrings = value;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:HeaderFilterButton.ToggleButtonAccessibleName"]/*' />
        [DefaultValue(null)]
        [AccessibilityCategory]
        [ResourceDescription(ResourceKeys.AccessibleName)]
        public virtual string ToggleButtonAccessibleName
        {
            get
            {
                return this.toggleButtonAccessibleName;
            }

            set
            {
                this.toggleButtonAccessibleName = value;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:HeaderFilterButton.ToggleButtonAccessibleDescription"]/*' />
        [DefaultValue(null)]
        [AccessibilityCategory]
        [ResourceDescription(ResourceKeys.AccessibleDescription)]
        public virtual string ToggleButtonAccessibleDescription
        {
            get
            {
                return this.toggleButtonAccessibleDescription;
            }

            set
            {
                this.toggleButtonAccessibleDescription = value;
            }
        }

        /// <summary>
        /// The explicit interface member returns object and delegates to the typed Clone, so both
        /// paths yield the same kind of copy.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public HeaderFilterButton Clone()
        {
            return new HeaderFilterButton(this);
        }

        /// <summary>
        /// Returns a fixed name whatever the button's state.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override string ToString()
        {
            return "HeaderFilterButton";
        }
    }
}
