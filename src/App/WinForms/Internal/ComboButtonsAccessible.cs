using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Accessibility;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Accessible object for the combo list up-down button and its sub-items.
	/// </summary>
	internal sealed partial class ComboButtonsAccessible : AccessibleObjectBase
	{
		private readonly ComboBoxAccessible parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboButtonsAccessible"/> class.
		/// </summary>
		/// <param name="owner">The parent object.</param>
		internal ComboButtonsAccessible(ComboBoxAccessible owner)
		{
			this.parent = owner;
		}

		/// <summary>
		/// Performs the default action.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="element">The list element for which to perform the action.</param>
		/// <param name="itemID">Index of the sub-bar item.</param>
		internal override void DoDefaultAction(int childID, AccessibleElement element, int itemID)
		{
			// Child ID 0 is the up-down button as a whole, which has no default action of its own;
			// only the two sub-buttons can be pressed.
			if ( childID == ( int ) 0 )
				throw new COMException( null, SafeNativeMethods.DISP_E_MEMBERNOTFOUND );

			// The owner is made available before the check, so the check sees the current state of
			// the list.
			parent.EnsureAvailable();
			ThrowIfUnavailable( childID, element, itemID );
			// Elements other than the two buttons fall through the switch and do nothing.
			ComboLayoutHelper c = parent.ComboState;
			switch ( element )
			{
				case AccessibleElement.ComboUpButton:
					c.ClickUpButton( ListUserAction.Accessibility );
					break;
				case AccessibleElement.ComboDownButton:
					c.ClickDownButton( ListUserAction.Accessibility );
					break;
			}
		}

		/// <summary>
		/// Gets the location of the accessible object on the screen.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="element">The list element for which to get the location.</param>
		/// <param name="itemID">The item in the bar.</param>
		/// <returns>
		/// An <see cref="Rectangle"/> that specifies the location of the accessible object, in screen coordinates.
		/// </returns>
		internal override Rectangle GetLocation(int childID, AccessibleElement element, int itemID)
		{
			itCombo owner = parent.Combo;
			ComboLayoutHelper list = owner.GetOrCreateComboHelper();
			// Before the combo is laid out there is nothing to measure, so every element reports an empty
			// rectangle.
			if ( list.IsLaidOut() )
			{
				Rectangle bounds;
				switch ( element )
				{
					case AccessibleElement.ComboUpButton:
						bounds = list.UpButtonBounds;
						break;
					case AccessibleElement.ComboDownButton:
						bounds = list.DownButtonBounds;
						break;
					default:
						bounds = list.UpDownBounds;
						break;
				}

				// An empty rectangle is passed back as Rectangle.Empty rather than converted to
				// screen coordinates, so callers can treat empty as hidden.
				if ( !bounds.IsEmpty )
					return owner.RectangleToScreen( bounds );
			}

			return Rectangle.Empty;
		}

		/// <summary>
		/// Gets the number of children in the up-down button.
		/// </summary>
		/// <returns>The number of children in the up-down button.</returns>
		internal override int ChildCount()
		{
			// Fixed at two, the up button (child 1) and the down button (child 2); child 0 is the
			// container itself and is not counted.
			return 2;
		}

		/// <summary>
		/// Retrieves a string that describes the default action of the object.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="element">The list element for which to get the description.</param>
		/// <param name="itemID">Index of the sub-bar item.</param>
		/// <returns>
		/// A <see cref="String"/> that describes the default action of the object.
		/// </returns>
		/// <implements>
		/// IAccessible.get_accDefaultAction(Object)
		/// </implements>
		internal override string GetDefaultAction( int childID, AccessibleElement element, int itemID )
		{
			if ( childID == ( int ) 0 )
				throw new COMException( null, SafeNativeMethods.DISP_E_MEMBERNOTFOUND );

			// The -1 arguments mean no row or column; the buttons belong to the control, not to a
			// cell.
			return parent.ProvideDefaultAction( element, -1, -1 );
		}

		/// <summary>
		/// Returns the child ID for a child object displayed at a specified point.
		/// </summary>
		/// <param name="point">The point to test.</param>
		/// <returns>An <see cref="int"/> representing the child at the specified point.</returns>
		internal override object HitTest(Point point)
		{
			ComboLayoutHelper c = parent.ComboState;
			// Before the combo is laid out the buttons have no bounds, so no point can hit them.
			if ( !c.IsLaidOut() )
				return null;

			// The returned IDs match GetAccessibleElement, with 1 for the up button and 2 for the
			// down button; any other element returns null.
			ListHitTest info = c.HitTestScreenPoint( point );
			switch ( info.Element )
			{
				case ListElement.UpButton:
					return 1;
				case ListElement.DownButton:
					return 2;
			}

			return null;
		}

		/// <summary>
		/// Gets the name of the element.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="element">The element for which to get the name.</param>
		/// <param name="itemID">Index of the sub-bar item.</param>
		/// <returns>A <see cref="string"/> with the name.</returns>
		internal override string GetName( int childID, AccessibleElement element, int itemID )
		{
			return parent.ProvideName( element, -1, -1 );
		}

		/// <summary>
		/// Gets the role for this accessible object.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="element">The element for which to get the role.</param>
		/// <param name="itemID">Index of the sub-bar item.</param>
		/// <returns>The role for this accessible object.</returns>
		internal override AccessibleRole GetRole( int childID, AccessibleElement element, int itemID )
		{
			switch ( element )
			{
				case AccessibleElement.ComboUpButton:
				case AccessibleElement.ComboDownButton:
					return AccessibleRole.PushButton;
				default:
					// The container reports itself as a spin button, and its two children report
					// as push buttons.
					return AccessibleRole.SpinButton;
			}
		}

		/// <summary>
		/// Gets the state of this accessible object.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="element">The element for which to get the role.</param>
		/// <param name="itemID">Index of the sub-bar item.</param>
		/// <returns>The state flags of this accessible object.</returns>
		internal override AccessibleStates GetState( int childID, AccessibleElement element, int itemID )
		{
			AccessibleStates states = AccessibleStates.None;
			itCombo owner = parent.Combo;
			// A read-only owner marks every element unavailable, though the element stays visible.
			if ( owner.ReadOnly )
				states |= AccessibleStates.Unavailable;

			// Visibility follows GetLocation, so an element with no bounds, for example before the
			// combo is laid out, is reported invisible.
			if ( this.GetLocation( childID, element, itemID ).IsEmpty )
				states |= AccessibleStates.Invisible;

			return AccessibleObjectBase.NormalizeStates( states );
		}

		/// <summary>
		/// Gets the specified object relative to this object.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="element">The element for which to get the role.</param>
		/// <param name="itemID">Index of the sub-bar item.</param>
		/// <param name="navDirection">One of the <see cref="AccessibleNavigation"/> values.</param>
		/// <returns>The object relative to this object.</returns>
		internal override object Navigate( int childID, AccessibleElement element, int itemID, AccessibleNavigation navDirection )
		{
			// From the container only first and last child are answered; from a child only the
			// sibling step between 1 and 2 is answered, and other directions return null.
			if ( childID == 0 )
			{
				switch ( navDirection )
				{
					case AccessibleNavigation.FirstChild:
						return 1;
					case AccessibleNavigation.LastChild:
						return 2;
				}
			}
			else
			{
				switch ( navDirection )
				{
					case AccessibleNavigation.Up:
					case AccessibleNavigation.Previous:
						if ( childID == 2 )
							return 1;
						break;
					case AccessibleNavigation.Down:
					case AccessibleNavigation.Next:
						if ( childID == 1 )
							return 2;
						break;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the base accessible object.
		/// </summary>
		/// <value>The base accessible object.</value>
		internal override IAccessible ParentAccessible
		{
			get
			{
				return this.parent;
			}
		}

		/// <summary>
		/// Gets the element associated with the child ID.
		/// </summary>
		/// <param name="childID">The child ID of the element.</param>
		/// <param name="itemID">Will contain an index on return.</param>
		/// <returns>The element associated with the child ID.</returns>
		/// <exception cref="COMException">
		/// If childID is not in the range [0,2] (E_INVALIDARG).
		/// </exception>
		internal override AccessibleElement GetAccessibleElement(int childID, ref int itemID)
		{
			switch ( childID )
			{
				case 0:
					return AccessibleElement.ComboUpDownButton;
				case 1:
					return AccessibleElement.ComboUpButton;
				case 2:
					return AccessibleElement.ComboDownButton;
			}

			// This HRESULT is E_INVALIDARG, so child IDs outside the range 0 to 2 are rejected.
			throw new COMException( null, -2147024809 );
		}
	}
}
