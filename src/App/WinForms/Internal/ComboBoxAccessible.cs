/*
 * Exposes an itCombo control to accessibility clients as a combo box whose children, by child id,
 * are an edit part, an optional drop-down or up/down button part, and the drop-down list.
 * GetElement turns a child id into an AccessibleElement, and the other overrides take that element
 * together with the id. Most of them reject any non-zero id unless the element is the drop-down
 * button, which this class answers itself. The edit, list and up/down parts are handed out as
 * separate accessible objects, each created on first use and then reused. Button bounds, focus
 * mode and hit tests come from the ComboLayoutHelper that the combo creates on demand, and bounds
 * are reported only once that helper is laid out.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	internal sealed partial class ComboBoxAccessible : ListControlAccessible
	{
		/// <summary>
		/// Accessible object for the edit part, created by EditChild on first read and returned
		/// unchanged after that.
		/// </summary>
		private ComboEditAccessible editAccessible;

		/// <summary>
		/// Accessible object for the drop-down list, built by ListChild through the ListAccessible
		/// constructor that makes this object its parent.
		/// </summary>
		private ListAccessible listAccessible;

		/// <summary>
		/// Accessible object for the up/down buttons, built by ButtonsChild on first read.
		/// </summary>
		private ComboButtonsAccessible buttonsAccessible;

		/// <summary>
		/// The combo becomes the Owner that Combo and ComboState cast back to itCombo.
		/// </summary>
		internal ComboBoxAccessible(Almelix.WinForms.ListControls.itCombo combo) : base(combo)
		{
		}

		/// <summary>
		/// Toggles the combo's drop-down. Only the drop-down button has a default action, so the
		/// combo itself (id 0) and every other non-zero element are rejected, each with its own
		/// error code.
		/// </summary>
		internal override void DoDefaultAction(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId == 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			// These run only after the id checks. If either throws, the drop-down state is left as
			// it was.
			EnsureAvailable();
			EnsureInteractable(childId, element, index);
			Almelix.WinForms.ListControls.itCombo combo = this.Combo;
			ComboLayoutHelper state = combo.GetOrCreateComboHelper();
			// The combo is given focus before the toggle, and a combo that is neither focused nor
			// focusable throws instead of opening.
			if (!combo.Focused)
			{
				if (!combo.CanFocus)
				{
					throw new System.Runtime.InteropServices.COMException(null, 1);
				}
				combo.Focus();
			}
			// Flips the current state, so two calls in a row open and then close the list, or the
			// reverse.
			state.DroppedDown = !state.DroppedDown;
		}

		/// <summary>
		/// Picks the focused part from the helper's focus mode: Auto means the list, Always means
		/// the edit part, and any other mode reports no focused child (null).
		/// </summary>
		internal override object FocusedChild
		{
			get
			{
				switch (this.ComboState.GetFocusMode())
				{
					case ScrollMode.Auto:
					{
						return this.ListChild;
					}
					case ScrollMode.Always:
					{
						return this.EditChild;
					}
					default:
					{
						return null;
					}
				}
			}
		}

		/// <summary>
		/// Screen bounds of the whole combo (id 0, from its ClientRectangle) or of the drop-down
		/// button (from the helper). The result is Rectangle.Empty while the helper is not laid out
		/// or when the chosen rectangle is empty, and GetState reads that as invisible.
		/// </summary>
		internal override System.Drawing.Rectangle GetBounds(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			Almelix.WinForms.ListControls.itCombo combo = this.Combo;
			ComboLayoutHelper state = combo.GetOrCreateComboHelper();
			if (state.IsLaidOut())
			{
				System.Drawing.Rectangle bounds;
				if (childId == 0)
				{
					bounds = combo.ClientRectangle;
				}
				else
				{
					bounds = state.DropDownButtonBounds;
				}
				if (!bounds.IsEmpty)
				{
					// Both rectangles are client-relative. For example, a client rectangle at
					// (0,0) on a combo whose client area starts at screen point (100,200) is
					// returned at (100,200).
					return combo.RectangleToScreen(bounds);
				}
			}
			return System.Drawing.Rectangle.Empty;
		}

		/// <summary>
		/// Maps an element to its separate accessible object, ignoring the id and index. The combo
		/// and the drop-down button have no such object and get null.
		/// </summary>
		internal override Accessibility.IAccessible GetChild(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			Almelix.WinForms.Common.AccessibleElement kind = element;
			switch (kind)
			{
				case Almelix.WinForms.Common.AccessibleElement.ComboEdit:
				{
					return this.EditChild;
				}
				case Almelix.WinForms.Common.AccessibleElement.ComboUpDownButton:
				{
					return this.ButtonsChild;
				}
				case Almelix.WinForms.Common.AccessibleElement.List:
				{
					return this.ListChild;
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Counts the edit part and the list, plus the button slot when DropDownStyle is not 0.
		/// This must agree with GetElement, which skips the button slot under the same test. For
		/// example, a non-zero style gives 3, which is ids 1 to 3.
		/// </summary>
		internal override int ChildCount()
		{
			if ((int)this.ComboState.DropDownStyle == 0)
			{
				return 2;
			}
			return 3;
		}

		/// <summary>
		/// Only the drop-down button has default action text, taken from ProvideDefaultAction with
		/// -1 in both position arguments instead of index.
		/// </summary>
		internal override string ReadDefaultAction(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId == 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			return this.ProvideDefaultAction(element, -1, -1);
		}

		/// <summary>
		/// The reverse of ReadDefaultAction: past the first check, a non-zero id can only be the
		/// drop-down button, and it is rejected as well, so only the combo itself (id 0) gets a
		/// description.
		/// </summary>
		internal override string ReadDescription(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			return base.ProvideDescription(element, -1, -1);
		}

		/// <summary>
		/// Resolves a screen point through the helper's hit test. List regions give the list
		/// object, edit text gives the edit object and the up and down buttons give the buttons
		/// object. The drop-down button gives child id 2, other parts of the combo regions give 0
		/// for the combo itself, and unknown regions or a combo that is not laid out give null.
		/// </summary>
		internal override object HitTestObject(System.Drawing.Point point)
		{
			ComboLayoutHelper state = this.ComboState;
			if (!state.IsLaidOut())
			{
				return null;
			}
			Almelix.WinForms.ListControls.ListHitTest hit = state.HitTestScreenPoint(point);
			switch (hit.Region)
			{
				case Almelix.WinForms.ListControls.ListRegion.GroupHeaderRow:
				case Almelix.WinForms.ListControls.ListRegion.HeaderRow:
				case Almelix.WinForms.ListControls.ListRegion.HScroll:
				case Almelix.WinForms.ListControls.ListRegion.ListBorder:
				case Almelix.WinForms.ListControls.ListRegion.ListRows:
				case Almelix.WinForms.ListControls.ListRegion.ListUnused:
				case Almelix.WinForms.ListControls.ListRegion.VScroll:
				{
					return this.ListChild;
				}
				case Almelix.WinForms.ListControls.ListRegion.Combo:
				case Almelix.WinForms.ListControls.ListRegion.ComboBorder:
				case Almelix.WinForms.ListControls.ListRegion.ComboUnused:
				{
					switch (hit.Element)
					{
						case Almelix.WinForms.ListControls.ListElement.EditText:
						{
							return this.EditChild;
						}
						case Almelix.WinForms.ListControls.ListElement.DropDownButton:
						{
							// Returned as a plain child id because the drop-down button has no
							// separate accessible object. GetElement maps id 2 to that button only
							// when DropDownStyle is not 0 and UpDown is false.
							return 2;
						}
						case Almelix.WinForms.ListControls.ListElement.DownButton:
						case Almelix.WinForms.ListControls.ListElement.UpButton:
						{
							return this.ButtonsChild;
						}
						default:
						{
							return 0;
						}
					}
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// For the combo itself, the result is built from the name GetKeyName returns for
		/// Keys.Menu, a '+', and the control's mnemonic, or null when the mnemonic is 0. For the
		/// drop-down button it is the localized text for Alt plus Down, joined with '+'.
		/// </summary>
		internal override string ReadKeyboardShortcut(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId == 0)
			{
				char mnemonic = Almelix.WinForms.Common.AccessibilityProvider.GetMnemonic(this.Combo);
				if (mnemonic != 0)
				{
					// If that key name is "Alt" and the mnemonic is 'C', the string concatenation
					// yields "Alt+C".
					return NativeMethods.GetKeyName(System.Windows.Forms.Keys.Menu) + '+' + mnemonic;
				}
				return null;
			}
			return Almelix.WinForms.Drawing.DrawingSupport.GetLocalizedString(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Down, '+');
		}

		/// <summary>
		/// Names for both the combo and the drop-down button come from ProvideName, which receives
		/// the element rather than the id.
		/// </summary>
		internal override string GetName(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			return this.ProvideName(element, -1, -1);
		}

		/// <summary>
		/// Only ids that pass the check get here, so any non-zero id is the drop-down button.
		/// </summary>
		internal override System.Windows.Forms.AccessibleRole GetRole(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId == 0)
			{
				return System.Windows.Forms.AccessibleRole.ComboBox;
			}
			return System.Windows.Forms.AccessibleRole.PushButton;
		}

		/// <summary>
		/// Builds state flags. A hidden combo is Invisible only, a disabled one is Unavailable, and
		/// otherwise it is Focusable, plus Busy when it cannot repaint and Focused when focused.
		/// The drop-down button is just Focusable. Any result not already invisible also gets
		/// Invisible when GetBounds is empty, for example before layout, and NormalizeStates
		/// produces the returned value.
		/// </summary>
		internal override System.Windows.Forms.AccessibleStates GetState(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			Almelix.WinForms.ListControls.itCombo combo = this.Combo;
			combo.GetOrCreateComboHelper();
			System.Windows.Forms.AccessibleStates states = System.Windows.Forms.AccessibleStates.None;
			Almelix.WinForms.Common.AccessibleElement kind = element;
			switch (kind)
			{
				case Almelix.WinForms.Common.AccessibleElement.Combo:
				{
					if (combo.Visible)
					{
						if (combo.Enabled)
						{
							if (!combo.CanRepaint())
							{
								states |= System.Windows.Forms.AccessibleStates.Busy;
							}
							states |= System.Windows.Forms.AccessibleStates.Focusable;
							if (combo.Focused)
							{
								states |= System.Windows.Forms.AccessibleStates.Focused;
							}
						}
						else
						{
							states |= System.Windows.Forms.AccessibleStates.Unavailable;
						}
					}
					else
					{
						// This is an assignment rather than an OR, so a hidden combo reports
						// Invisible and nothing else.
						states = System.Windows.Forms.AccessibleStates.Invisible;
					}
					break;
				}
				case Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton:
				{
					states |= System.Windows.Forms.AccessibleStates.Focusable;
					break;
				}
			}
			// The bounds query is skipped when Invisible is already set.
			if ((states & System.Windows.Forms.AccessibleStates.Invisible) == 0)
			{
				if (this.GetBounds(childId, element, index).IsEmpty)
				{
					states |= System.Windows.Forms.AccessibleStates.Invisible;
				}
			}
			return AccessibleObjectBase.NormalizeStates(states);
		}

		/// <summary>
		/// Only the combo itself has a value, its Text. The drop-down button is rejected like any
		/// other child.
		/// </summary>
		internal override string ReadValue(int childId, Almelix.WinForms.Common.AccessibleElement element, int index)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			return this.Combo.Text;
		}

		/// <summary>
		/// Navigation is answered only for the combo itself: FirstChild is the edit part and
		/// LastChild is the list, whatever the button slot holds. Every other direction gives null.
		/// </summary>
		internal override object NavigateElement(int childId, Almelix.WinForms.Common.AccessibleElement element, int index, System.Windows.Forms.AccessibleNavigation navigation)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			System.Windows.Forms.AccessibleNavigation direction = navigation;
			switch (direction)
			{
				case System.Windows.Forms.AccessibleNavigation.FirstChild:
				{
					return this.EditChild;
				}
				case System.Windows.Forms.AccessibleNavigation.LastChild:
				{
					return this.ListChild;
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Passes the base parent through unchanged.
		/// </summary>
		internal override Accessibility.IAccessible ParentAccessible
		{
			get
			{
				return base.ParentAccessible;
			}
		}

		/// <summary>
		/// Only an exact TakeFocus is accepted, and only for the combo itself. Focus is requested
		/// only when the combo is unfocused and can take focus; otherwise the call returns quietly.
		/// Any other flags, including TakeFocus combined with others, throw.
		/// </summary>
		internal override void SelectElement(int childId, Almelix.WinForms.Common.AccessibleElement element, int index, System.Windows.Forms.AccessibleSelection selection)
		{
			if (childId != 0 && element != Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147024809);
			}
			if (childId != 0)
			{
				throw new System.Runtime.InteropServices.COMException(null, -2147352573);
			}
			if (selection == System.Windows.Forms.AccessibleSelection.TakeFocus)
			{
				Almelix.WinForms.ListControls.itCombo combo = this.Combo;
				if (!combo.Focused && combo.CanFocus)
				{
					combo.Focus();
				}
				return;
			}
			throw new System.Runtime.InteropServices.COMException(null, 1);
		}

		/// <summary>
		/// Turns a child id into an element by counting down through the slots in order: 0 is the
		/// combo, 1 the edit part, then the button slot only when DropDownStyle is not 0, then the
		/// list. With a non-zero style, id 2 is the up/down or drop-down button depending on UpDown
		/// and id 3 is the list. With style 0, id 2 is the list and id 3 throws. The ref index is
		/// not changed here.
		/// </summary>
		internal override Almelix.WinForms.Common.AccessibleElement GetElement(int childId, ref int index)
		{
			if (childId == 0)
			{
				return Almelix.WinForms.Common.AccessibleElement.Combo;
			}
			// A negative id matches no slot and falls through to the final throw. The checked
			// arithmetic turns an id near int.MinValue into an OverflowException instead of
			// wrapping.
			childId = checked(childId - 1);
			if (childId == 0)
			{
				return Almelix.WinForms.Common.AccessibleElement.ComboEdit;
			}
			childId = checked(childId - 1);
			ComboLayoutHelper state = this.ComboState;
			if ((int)state.DropDownStyle != 0)
			{
				if (childId == 0)
				{
					if (state.UpDown)
					{
						return Almelix.WinForms.Common.AccessibleElement.ComboUpDownButton;
					}
					return Almelix.WinForms.Common.AccessibleElement.ComboDropDownButton;
				}
				childId = checked(childId - 1);
			}
			if (childId == 0)
			{
				return Almelix.WinForms.Common.AccessibleElement.List;
			}
			throw new System.Runtime.InteropServices.COMException(null, -2147024809);
		}

		/// <summary>
		/// Owner cast to itCombo, or null if the owner is another kind of control.
		/// </summary>
		internal Almelix.WinForms.ListControls.itCombo Combo
		{
			get
			{
				return Owner as Almelix.WinForms.ListControls.itCombo;
			}
		}

		/// <summary>
		/// Asks the combo for its helper on each read, creating it if needed. Unlike Combo, this
		/// throws rather than returning null when the owner is not an itCombo.
		/// </summary>
		internal ComboLayoutHelper ComboState
		{
			get
			{
				return (Owner as Almelix.WinForms.ListControls.itCombo).GetOrCreateComboHelper();
			}
		}

		/// <summary>
		/// Created on first read with this object as its parent, then cached in editAccessible.
		/// </summary>
		internal ComboEditAccessible EditChild
		{
			get
			{
				if (editAccessible == null)
				{
					editAccessible = new ComboEditAccessible(this);
				}
				return editAccessible;
			}
		}

		/// <summary>
		/// Created on first read with this object as its parent, then cached in listAccessible.
		/// </summary>
		internal ListAccessible ListChild
		{
			get
			{
				if (listAccessible == null)
				{
					listAccessible = new ListAccessible(this);
				}
				return listAccessible;
			}
		}

		/// <summary>
		/// Created on first read with this object as its parent, then cached in buttonsAccessible.
		/// </summary>
		private ComboButtonsAccessible ButtonsChild
		{
			get
			{
				if (buttonsAccessible == null)
				{
					buttonsAccessible = new ComboButtonsAccessible(this);
				}
				return buttonsAccessible;
			}
		}
	}
}
