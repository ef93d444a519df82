/*
 * Supplies accessible default-action, description, name and value text for a list control's
 * elements, identified by element kind, column and row. Each Provide method first asks the owning
 * ListControlBase for its own text and returns it when it is not null. Otherwise it asks the
 * control's AccessibilityProvider, falling back to AccessibilityProvider.Default when the control
 * has none. The class stays abstract, leaving the abstract hooks of ControlAccessibleBase to
 * subclasses.
 */
namespace App.WinForms.Internal
{
    using System.Security.Permissions;
    using System.Windows.Forms;
    using Almelix.WinForms.Common;

    internal abstract class ListControlAccessible : ControlAccessibleBase
    {
        /// <summary>
        /// Only a ListControlBase owner is accepted, and the Provide methods rely on that when they
        /// cast Owner back.
        /// </summary>
        internal ListControlAccessible(Almelix.WinForms.ListControls.ListControlBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The control's own text wins whenever it is not null, even when it is empty, since only
        /// null sends the request on to a provider.
        /// </summary>
        internal string ProvideDefaultAction(AccessibleElement element, int col, int row) {
            Almelix.WinForms.ListControls.ListControlBase owner = Owner as Almelix.WinForms.ListControls.ListControlBase;
            string str = owner.GetAccessibleText(Almelix.WinForms.Common.AccessibleTextProperty.DefaultAction, element, col, row);
            if (str != null) {
                return str;
            }
            // A control without its own provider uses the shared AccessibilityProvider.Default.
            // The same lookup order holds in ProvideDescription, ProvideName and ProvideValue.
            Almelix.WinForms.Common.AccessibilityProvider accessibilityProvider = owner.AccessibilityProvider;
            if (accessibilityProvider == null) {
                accessibilityProvider = Almelix.WinForms.Common.AccessibilityProvider.Default;
            }
            return accessibilityProvider.GetDefaultAction(owner, element, col, row);
        }

        internal string ProvideDescription(AccessibleElement element, int col, int row) {
            Almelix.WinForms.ListControls.ListControlBase owner = Owner as Almelix.WinForms.ListControls.ListControlBase;
            string str = owner.GetAccessibleText(Almelix.WinForms.Common.AccessibleTextProperty.Description, element, col, row);
            if (str != null) {
                return str;
            }
            Almelix.WinForms.Common.AccessibilityProvider accessibilityProvider = owner.AccessibilityProvider;
            if (accessibilityProvider == null) {
                accessibilityProvider = Almelix.WinForms.Common.AccessibilityProvider.Default;
            }
            return accessibilityProvider.GetDescription(owner, element, col, row);
        }

        internal string ProvideName(AccessibleElement element, int col, int row) {
            Almelix.WinForms.ListControls.ListControlBase owner = Owner as Almelix.WinForms.ListControls.ListControlBase;
            string str = owner.GetAccessibleText(Almelix.WinForms.Common.AccessibleTextProperty.Name, element, col, row);
            if (str != null) {
                return str;
            }
            Almelix.WinForms.Common.AccessibilityProvider accessibilityProvider = owner.AccessibilityProvider;
            if (accessibilityProvider == null) {
                accessibilityProvider = Almelix.WinForms.Common.AccessibilityProvider.Default;
            }
            return accessibilityProvider.GetName(owner, element, col, row);
        }

        internal string ProvideValue(AccessibleElement element, int col, int row) {
            Almelix.WinForms.ListControls.ListControlBase owner = Owner as Almelix.WinForms.ListControls.ListControlBase;
            string str = owner.GetAccessibleText(Almelix.WinForms.Common.AccessibleTextProperty.Value, element, col, row);
            if (str != null) {
                return str;
            }
            Almelix.WinForms.Common.AccessibilityProvider accessibilityProvider = owner.AccessibilityProvider;
            if (accessibilityProvider == null) {
                accessibilityProvider = Almelix.WinForms.Common.AccessibilityProvider.Default;
            }
            return accessibilityProvider.GetValue(owner, element, col, row);
        }
    }
}
