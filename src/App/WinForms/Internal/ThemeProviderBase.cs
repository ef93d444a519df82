// *** CLS Compliance Checked ***
using System.Drawing;
using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
    /// <summary>
    /// Defines an internal 
    /// <see cref="T:Almelix.WinForms.Drawing.ThemeProvider">Theme Provider</see>.
    /// <br/>
    /// This class is abstract.
    /// </summary>
    /// <remarks>This class is for internal use only.</remarks>
    internal abstract class ThemeProviderBase : ThemeProvider
    {
        /// <summary>
        /// Gets a value indicating whether this provider is active.
        /// </summary>
        internal abstract bool IsActive { get; }

        /// <summary>
        /// Gets the minimum height of an editor; -1 when the provider gives none.
        /// </summary>
        public virtual int EditorMinimumHeight
        {
            get { return -1; }
        }

        /// <summary>
        /// Gets the size of a combo button; (-1, -1) when the provider gives none.
        /// </summary>
        public virtual Size ComboButtonSize
        {
            get { return new Size(-1, -1); }
        }

        /// <summary>
        /// Gets the width of a combo box button; -1 when the provider gives none.
        /// </summary>
        public virtual int ComboButtonWidth
        {
            get { return -1; }
        }

        /// <summary>
        /// Gets the size of the icons in combo boxes and list rows; (-1, -1) when the provider
        /// gives none.
        /// </summary>
        public virtual Size IconSize
        {
            get { return new Size(-1, -1); }
        }

        /// <summary>
        /// Gets the time between two repetitions of a held drop-down button; -1 when the provider
        /// gives none.
        /// </summary>
        public virtual int DropDownRepeatTime
        {
            get { return -1; }
        }

        /// <summary>
        /// Gets the size of the drop-down part of a header split button; (-1, -1) when the
        /// provider gives none.
        /// </summary>
        public virtual Size HeaderSplitButtonDropDownSize
        {
            get { return new Size(-1, -1); }
        }

        /// <summary>
        /// Creates a new instance of 
        /// <see cref="T:App.WinForms.Internal.ThemeProviderBase">ThemeProviderBase</see>.
        /// </summary>
        protected ThemeProviderBase()
        {
        }
    }

}
