/*
 * Base class for the header and show/hide buttons, holding a keyboard Shortcut and a free-form
 * Tag. Derived copy constructors chain to the internal copy constructor here, so Shortcut and Tag
 * travel with every Clone. Both constructors are internal, so only types in this assembly can
 * derive from it.
 */
namespace Almelix.WinForms.Common
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    using Almelix.WinForms.Drawing;
    using App.WinForms.Internal;

    /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="T:UIButton"]/*' />
    [Editor(typeof(CloneableValueEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(OptionalExpandableConverter))]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class UIButton
    {
        internal Shortcut shortcutValue;
        private object tag;

        internal UIButton(UIButton copyFrom)
        {
            this.shortcutValue = copyFrom.shortcutValue;
            // Tag is copied by reference, so a clone and its source share the same tag object.
            this.tag = copyFrom.tag;
        }

        internal UIButton()
        {
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:UIButton.Shortcut"]/*' />
        [DefaultValue(Shortcut.None)]
        [ResourceDescription(ResourceKeys.Shortcut)]
        [BehaviorCategory]
        public Shortcut Shortcut
        {
            get
            {
                return this.shortcutValue;
            }

            set
            {
                // Equal values skip the check. A new value must be a named Shortcut member; an
                // integer cast to Shortcut that names no member is rejected before the field
                // changes.
                if (this.shortcutValue != value)
                {
                    Type shortcutType = typeof(Shortcut);
                    if (!Enum.IsDefined(shortcutType, value))
                    {
                        // The exception carries the rejected value as an int along with the enum
                        // type.
                        throw new InvalidEnumArgumentException(
                            "value", (int)value, shortcutType);
                    }

                    this.shortcutValue = value;
                }
            }
        }

        /// <include file='Include/MemberGroupIndex.xml' path='MemberGroupIndex/ListControls/member[@name="P:UIButton.Tag"]/*' />
        [TypeConverter(typeof(StringConverter))]
        [DefaultValue(null)]
        [DataCategory]
        [ResourceDescription(ResourceKeys.Tag)]
        public object Tag
        {
            get
            {
                return this.tag;
            }

            set
            {
                this.tag = value;
            }
        }
    }
}
