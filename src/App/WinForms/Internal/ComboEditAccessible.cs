/*
 * Represents the text part of an itCombo as its own childless accessible object, owned by the
 * combo control and parented to the ComboBoxAccessible that creates it. Bounds, focus and hit
 * tests come from the combo's ComboLayoutHelper, so the part reports Empty bounds, and therefore
 * Invisible, until that helper is laid out. Name and value are borrowed from the combo and its
 * Text.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	internal sealed class ComboEditAccessible : ControlAccessibleBase
	{
		/// <summary>
		/// Parent accessible object; every piece of combo data is reached through it.
		/// </summary>
		private readonly ComboBoxAccessible comboAccessible;

		internal ComboEditAccessible(ComboBoxAccessible combo) : base(combo.Combo)
		{
			this.comboAccessible = combo;
		}

		/// <summary>
		/// Reports itself (0) as focused under the same mode, Always, for which the combo's
		/// FocusedChild returns this object.
		/// </summary>
		internal override object FocusedChild
		{
			get
			{
				if (comboAccessible.ComboState.GetFocusMode() == ScrollMode.Always)
				{
					return 0;
				}
				return null;
			}
		}

		/// <summary>
		/// Ignores the id and element and returns the helper's EditTextBounds in screen
		/// coordinates, or Empty before layout or when that rectangle is empty.
		/// </summary>
		internal override System.Drawing.Rectangle GetBounds(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			Almelix.WinForms.ListControls.itCombo combo = this.comboAccessible.Combo;
			ComboLayoutHelper state = combo.GetOrCreateComboHelper();
			if (state.IsLaidOut())
			{
				System.Drawing.Rectangle bounds = state.EditTextBounds;
				if (!bounds.IsEmpty)
				{
					return combo.RectangleToScreen(bounds);
				}
			}
			return System.Drawing.Rectangle.Empty;
		}

		internal override int ChildCount()
		{
			return 0;
		}

		/// <summary>
		/// Returns 0, meaning this object, only when the point lands on the edit text.
		/// </summary>
		internal override object HitTestObject(System.Drawing.Point point)
		{
			ComboLayoutHelper state = this.comboAccessible.ComboState;
			if (!state.IsLaidOut())
			{
				return null;
			}
			if (state.HitTestScreenPoint(point).Element == Almelix.WinForms.ListControls.ListElement.EditText)
			{
				return 0;
			}
			return null;
		}

		internal override string GetName(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			return this.comboAccessible.ProvideName(element, -1, -1);
		}

		/// <summary>
		/// DropDownList style reports StaticText; every other style reports Text.
		/// </summary>
		internal override System.Windows.Forms.AccessibleRole GetRole(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (this.comboAccessible.Combo.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList)
			{
				return System.Windows.Forms.AccessibleRole.StaticText;
			}
			return System.Windows.Forms.AccessibleRole.Text;
		}

		/// <summary>
		/// Flags are added independently, so a disabled, read-only part that is not laid out gets
		/// Unavailable, ReadOnly and Invisible together.
		/// </summary>
		internal override System.Windows.Forms.AccessibleStates GetState(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			System.Windows.Forms.AccessibleStates states = System.Windows.Forms.AccessibleStates.None;
			Almelix.WinForms.ListControls.itCombo combo = this.comboAccessible.Combo;
			if (!combo.Enabled)
			{
				states |= System.Windows.Forms.AccessibleStates.Unavailable;
			}
			if (combo.ReadOnly)
			{
				states |= System.Windows.Forms.AccessibleStates.ReadOnly;
			}
			if (this.GetBounds(childId, element, index).IsEmpty)
			{
				states |= System.Windows.Forms.AccessibleStates.Invisible;
			}
			return AccessibleObjectBase.NormalizeStates(states);
		}

		internal override string ReadValue(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			return this.comboAccessible.Combo.Text;
		}

		internal override Accessibility.IAccessible ParentAccessible
		{
			get
			{
				return this.comboAccessible;
			}
		}

		/// <summary>
		/// TakeFocus goes to the combo's editor through FocusEditor, without the focused or
		/// CanFocus checks the combo uses. Other flags throw.
		/// </summary>
		internal override void SelectElement(int childId, Almelix.WinForms.Common.AccessibleElement element, int index, System.Windows.Forms.AccessibleSelection selection)
		{
			if (selection == System.Windows.Forms.AccessibleSelection.TakeFocus)
			{
				this.comboAccessible.Combo.FocusEditor();
				return;
			}
			throw new System.Runtime.InteropServices.COMException(null, 1);
		}

		/// <summary>
		/// Only id 0 exists, and any other id throws.
		/// </summary>
		internal override Almelix.WinForms.Common.AccessibleElement GetElement(int childId, ref int index)
		{
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			return Almelix.WinForms.Common.AccessibleElement.ComboEdit;
		}
	}
}
