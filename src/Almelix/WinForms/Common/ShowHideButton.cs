/*
 * Holds the settings of a button that hides or shows a number of items: the item count, the hidden
 * flag, a settings-only flag, header and item merge formats, tooltips and accessibility text. The
 * button counts as Active when it is hidden and has at least one item. Setters that can affect
 * layout call a single ResizeEdgeHandler delegate, attached through the static MoveChangeHandler.
 * Count, Hide and SettingsOnly report ResizeEdge.Both, and the two merge formats report
 * ResizeEdge.Leading. Each one fires only on a real change under its own condition. Clone copies
 * every field except the handler, so a copy notifies no one until a handler is moved onto it.
 */
namespace Almelix.WinForms.Common
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using App.WinForms.Internal;

    public class ShowHideButton : UIButton, ICloneable
    {
        private string accessibleName;
        private string accessibleDescription;
        /// <summary>
        /// Kept non-negative by the constructors and the Count setter. Being internal, it can also
        /// be written directly within the assembly, which skips both the check and the change
        /// notification.
        /// </summary>
        internal int itemCount;
        /// <summary>
        /// Internal backing field for Hide; together with itemCount it decides Active.
        /// </summary>
        internal bool hiddenFlag;
        private string hideTooltipText;
        internal bool settingsOnlyFlag;
        private string showTooltipText;
        private string headerMergeFormat;
        private string itemMergeFormat;

        /// <summary>
        /// Kept out of serialization so a deserialized button carries no subscriber; a handler must
        /// be reattached through MoveChangeHandler.
        /// </summary>
        [NonSerialized]
        private ResizeEdgeHandler changeHandler;

        /// <summary>
        /// Unsubscribes the handler from the old button and subscribes it to the new one. Either
        /// button may be null: null for currentButton only attaches, and null for newButton only
        /// detaches. Passing the same button for both leaves its subscription as it was, because
        /// the removal and the addition cancel out.
        /// </summary>
        internal static void MoveChangeHandler(ShowHideButton currentButton, ShowHideButton newButton, ResizeEdgeHandler changeHandler)
        {
            // Remove event handling
            if (currentButton != null)
            {
                currentButton.changeHandler -= changeHandler;
            }

            // Attach event handling
            if (newButton != null)
            {
                newButton.changeHandler += changeHandler;
            }
        }

        /// <summary>
        /// Copies every value field but not changeHandler, so a clone starts with no subscriber.
        /// </summary>
        private ShowHideButton(ShowHideButton copyFrom)
            : base(copyFrom)
        {
            this.accessibleName = copyFrom.accessibleName;
            this.accessibleDescription = copyFrom.accessibleDescription;
            this.itemCount = copyFrom.itemCount;
            this.hiddenFlag = copyFrom.hiddenFlag;
            this.hideTooltipText = copyFrom.hideTooltipText;
            this.settingsOnlyFlag = copyFrom.settingsOnlyFlag;
            this.showTooltipText = copyFrom.showTooltipText;
            this.headerMergeFormat = copyFrom.headerMergeFormat;
            this.itemMergeFormat = copyFrom.itemMergeFormat;
        }

        public ShowHideButton()
        {
        }

        /// <summary>
        /// A negative count is checked before being stored; the button starts shown because
        /// hiddenFlag stays false.
        /// </summary>
        public ShowHideButton(int count)
        {
            ArgumentGuard.CheckNotNegative(count, "count");
            this.itemCount = count;
        }

        public ShowHideButton(int count, bool hide)
        {
            ArgumentGuard.CheckNotNegative(count, "count");
            this.itemCount = count;
            this.hiddenFlag = hide;
        }

        public ShowHideButton(int count, bool hide,
            string showTooltipText, string hideTooltipText)
        {
            ArgumentGuard.CheckNotNegative(count, "count");
            this.itemCount = count;
            this.hiddenFlag = hide;
            this.hideTooltipText = hideTooltipText;
            this.showTooltipText = showTooltipText;
        }

        /// <summary>
        /// Count stays 0 here, so this button cannot be Active until Count is set above zero.
        /// </summary>
        public ShowHideButton(string showTooltipText, string hideTooltipText)
        {
            this.hideTooltipText = hideTooltipText;
            this.showTooltipText = showTooltipText;
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:ShowHideButton.AccessibleName"]/*' />
        [DefaultValue(null)]
        [AccessibilityCategory]
        [ResourceDescription(ResourceKeys.AccessibleName)]
        public virtual string AccessibleName
        {
            get
            {
                return this.accessibleName;
            }

            set
            {
                this.accessibleName = value;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:ShowHideButton.AccessibleDescription"]/*' />
        [DefaultValue(null)]
        [AccessibilityCategory]
        [ResourceDescription(ResourceKeys.AccessibleDescription)]
        public virtual string AccessibleDescription
        {
            get
            {
                return this.accessibleDescription;
            }

            set
            {
                this.accessibleDescription = value;
            }
        }

        /// <summary>
        /// For example, Hide set to true with Count 0 gives false; with Count 3 it gives true.
        /// </summary>
        [Browsable(false)]
        public bool Active
        {
            get
            {
                return this.hiddenFlag && this.itemCount > 0;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:ShowHideButton.Count"]/*' />
        [DefaultValue(0)]
        [ResourceDescription(ResourceKeys.ShowHideButtonCount)]
        [LayoutCategory]
        public int Count
        {
            get
            {
                return this.itemCount;
            }

            set
            {
                // An unchanged value returns early, with no validation and no notification.
                if (this.itemCount != value)
                {
                    ArgumentGuard.CheckNotNegative(value, "value");

                    this.itemCount = value;

                    // A shown button's count change affects no layout, so no notice is raised. For
                    // a hidden button, going from 0 to 3 items makes it Active, and the handler
                    // hears ResizeEdge.Both.
                    if (this.hiddenFlag && this.changeHandler != null)
                    {
                        this.changeHandler(ResizeEdge.Both);
                    }
                }
            }
        }

        [ResourceDescription(ResourceKeys.ShowHideMergeFormat)]
        [BehaviorCategory]
        [DefaultValue(null)]
        public string HeaderMergeFormat
        {
            get
            {
                return this.headerMergeFormat;
            }

            set
            {
                // String != compares by value, so assigning an equal string raises nothing.
                if (this.headerMergeFormat != value)
                {
                    this.headerMergeFormat = value;
                    // The format matters only while items are actually hidden, so an inactive
                    // button changes silently; only the leading edge is reported.
                    if (this.changeHandler != null && this.Active)
                    {
                        this.changeHandler(ResizeEdge.Leading);
                    }
                }
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:ShowHideButton.Hide"]/*' />
        [DefaultValue(false)]
        [ResourceDescription(ResourceKeys.ShowHideButtonHide)]
        [LayoutCategory]
        public bool Hide
        {
            get
            {
                return this.hiddenFlag;
            }

            set
            {
                if (this.hiddenFlag != value)
                {
                    this.hiddenFlag = value;

                    // With a count of 0, Active is false before and after the toggle, so no notice
                    // is needed.
                    if (this.itemCount > 0 && this.changeHandler != null)
                    {
                        this.changeHandler(ResizeEdge.Both);
                    }
                }
            }
        }

        [ResourceDescription(ResourceKeys.ShowHideMergeFormat)]
        [BehaviorCategory]
        [DefaultValue(null)]
        public string ItemMergeFormat
        {
            get
            {
                return this.itemMergeFormat;
            }

            set
            {
                if (this.itemMergeFormat != value)
                {
                    this.itemMergeFormat = value;
                    if (this.changeHandler != null && this.Active)
                    {
                        this.changeHandler(ResizeEdge.Leading);
                    }
                }
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:ShowHideButton.HideTooltipText"]/*' />
        [DefaultValue(null)]
        [ResourceDescription(ResourceKeys.TooltipText)]
        [BehaviorCategory]
        public virtual string HideTooltipText
        {
            get
            {
                return this.hideTooltipText;
            }

            set
            {
                this.hideTooltipText = value;
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:ShowHideButton.SettingsOnly"]/*' />
        [DefaultValue(false)]
        [ResourceDescription(ResourceKeys.SettingsOnly)]
        [LayoutCategory]
        public bool SettingsOnly
        {
            get
            {
                return this.settingsOnlyFlag;
            }

            set
            {
                if (this.settingsOnlyFlag != value)
                {
                    this.settingsOnlyFlag = value;

                    // The condition is the same as Active: the flag only matters while items are
                    // actually hidden.
                    if (this.hiddenFlag && this.itemCount > 0 && this.changeHandler != null)
                    {
                        this.changeHandler(ResizeEdge.Both);
                    }
                }
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:ShowHideButton.ShowTooltipText"]/*' />
        [DefaultValue(null)]
        [ResourceDescription(ResourceKeys.TooltipText)]
        [BehaviorCategory]
        public virtual string ShowTooltipText
        {
            get
            {
                return this.showTooltipText;
            }

            set
            {
                this.showTooltipText = value;
            }
        }

        /// <summary>
        /// The explicit interface member returns object and delegates to the typed Clone.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public ShowHideButton Clone()
        {
            // The copy keeps the same Count and Hide values but has no change handler, so edits to
            // it notify no one.
            return new ShowHideButton(this);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override string ToString()
        {
            // Returns a fixed name whatever the button's state.
            return "ShowHideButton";
        }
    }
}
