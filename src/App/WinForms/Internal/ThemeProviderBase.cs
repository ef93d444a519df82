// *** CLS Compliance Checked ***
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
        internal abstract bool IsActive();

        /// <summary>
        /// Creates a new instance of 
        /// <see cref="T:App.WinForms.Internal.ThemeProviderBase">ThemeProviderBase</see>.
        /// </summary>
        protected ThemeProviderBase()
        {
        }
    }

}
