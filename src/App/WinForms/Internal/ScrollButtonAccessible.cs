/*
 * Exposes one of a list control's two scroll bars, chosen by the vertical flag at construction, as
 * an accessible scroll bar with five fixed children: two small-step buttons, two page areas and
 * the thumb, numbered 1 to 5 from the decrement end. Child IDs map onto the row manager's
 * scroll-bar elements by adding SCROLLLOCATION minus 1, and this mapping ties GetLocation and
 * HitTest together. Actions go through the row manager's ScrollByEvent with the matching scroll
 * event type, and horizontal IDs are mirrored in right-to-left layout. Each method that needs the
 * scroll bar fetches it from the row manager and handles the case where there is none.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Accessibility;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
   /// <summary>
   /// Accessible object for a horizontal or vertical scroll bar of a list control.
   /// </summary>
   //##################################################################################################
   internal sealed class ScrollButtonAccessible : AccessibleObjectBase
   {
      /// <summary>
      /// Child IDs of the five parts, in order from the decrement end to the increment end.
      /// </summary>
      private const int SCROLL_UP          = 1;
      private const int PAGE_UP            = 2;
      private const int THUMB_POS          = 3;
      private const int PAGE_DOWN          = 4;
      private const int SCROLL_DOWN        = 5;
      /// <summary>
      /// Fixed child count. GetAccessibleElement rejects IDs above it, and the right-to-left
      /// mirroring in DoDefaultAction is computed from it.
      /// </summary>
      private const int SCROLLBUTTONCOUNT  = 5;
      /// <summary>
      /// Offset from child ID to ListElement value. Child 1 maps to element SCROLLLOCATION and
      /// child 5 to SCROLLLOCATION + 4; GetLocation adds the offset and HitTest subtracts it.
      /// </summary>
      private const int SCROLLLOCATION     = 21;

      private const int E_INVALIDARG          = unchecked( (int)0x80070057 );
      /// <summary>
      /// Thrown when an operation does not apply to the given ID, such as an action or
      /// default-action text on the bar itself or on the thumb, or a value for a part.
      /// </summary>
      private const int DISP_E_MEMBERNOTFOUND = unchecked( (int)0x80020003 );
      /// <summary>
      /// Used as the HRESULT of the COMException thrown when there is no scroll bar at the time of
      /// an action.
      /// </summary>
      private const int S_FALSE               = 1;

      /// <summary>
      /// Unlike the row and header objects, which derive from ListAccessibleBase, this class stores
      /// its owner itself. The owner serves as the parent, as the source of the row manager and as
      /// the provider of names and text.
      /// </summary>
      private readonly ListAccessible  owner;
      /// <summary>
      /// Selects between the vertical and the horizontal scroll bar, hit-test region, navigation
      /// target and element range in every method that uses it.
      /// </summary>
      private readonly bool            vertical;

      internal ScrollButtonAccessible ( ListAccessible owner, bool vertical )
      {
         this.owner = owner;
         this.vertical = vertical;
      }

      //****************************************************************
      // DoDefaultAction

      //================================================================
      internal override void DoDefaultAction ( int varChild, AccessibleElement ae, int param )
      {
         // Only the two buttons and the two page areas have an action. The bar itself and the
         // thumb fail with member-not-found before any availability check runs.
         if ( varChild == 0 || varChild == THUMB_POS )
            throw new COMException( null, DISP_E_MEMBERNOTFOUND );

         owner.EnsureAvailable();

         ThrowIfUnavailable( varChild, ae, param );

         ListRowManager  rows = owner.Rows;
         ListScrollBar  scrollBar = vertical ? rows.GetVerticalScrollBar() : rows.GetHorizontalScrollBar();

         // The scroll bar is looked up after the availability checks. If the row manager has none
         // in this direction, the call fails.
         if ( scrollBar == null )
            throw new COMException( null, S_FALSE );

         // In right-to-left layout, horizontal IDs are mirrored as 6 minus the ID: child 1 becomes
         // 5, child 2 becomes 4, and the thumb stays 3. An action on the first child therefore
         // scrolls as the last child would in left-to-right layout.
         if ( !vertical && rows.IsRightToLeft() )
            varChild = SCROLLBUTTONCOUNT + 1 - varChild;
   
         switch ( varChild )
         {
            // Increment/decrement - adjusted for right-to-left order.
            case SCROLL_UP:   rows.ScrollByEvent( scrollBar, ScrollEventType.SmallDecrement, 1 );  break;
            case PAGE_UP:     rows.ScrollByEvent( scrollBar, ScrollEventType.LargeDecrement, -1 ); break;
            case PAGE_DOWN:   rows.ScrollByEvent( scrollBar, ScrollEventType.LargeIncrement, -1 ); break;
            case THUMB_POS:   break;
            case SCROLL_DOWN: rows.ScrollByEvent( scrollBar, ScrollEventType.SmallIncrement, 1 );  break;
         }
      }

      //****************************************************************
      // GetLocation

      //================================================================
      internal override Rectangle GetLocation ( int varChild, AccessibleElement ae, int param )
      {
         ListRowManager  rows = owner.Rows;

         if ( rows.IsLaidOut() )
         {
            // Get the hosting control.

            Control  host = rows.GetHostControl();

            if ( host != null )
            {
               ListScrollBar  scrollBar = vertical ? rows.GetVerticalScrollBar() : rows.GetHorizontalScrollBar();

               if ( scrollBar != null )
               {
                  // Child 0 takes the whole bar's bounds. Child n takes the bounds of element
                  // SCROLLLOCATION + n - 1, so child 3, the thumb, uses element SCROLLLOCATION +
                  // 2. This method does no child range check of its own.
                  Rectangle  bounds
                     = ( varChild == 0 ) ? scrollBar.Bounds : scrollBar.GetElementBounds( (ListElement)( SCROLLLOCATION + varChild - 1 ) );

                  // The bounds are converted from host client coordinates to screen coordinates.
                  // Empty bounds give Rectangle.Empty, which GetState reads as invisible.
                  if ( !bounds.IsEmpty )
                     return host.RectangleToScreen( bounds );
               }
            }
         }

         return Rectangle.Empty;
      }
      
      //****************************************************************
      // GetChildCount

      //================================================================
      // As prescribed by SDK documentation, the count should return the
      //  number of direct children (not including children of children).
      //
      internal override int ChildCount ()
      {
         // Reports five children even when there is no scroll bar in this direction. Those
         // children then have empty locations and read as invisible and unavailable.
         return SCROLLBUTTONCOUNT;
      }

      //****************************************************************
      // GetDefaultAction

      //================================================================
      internal override string GetDefaultAction ( int varChild, AccessibleElement ae, int param )
      {
         // The same restriction as DoDefaultAction: the bar itself and the thumb have no
         // default-action text.
         if ( varChild == 0 || varChild == THUMB_POS )
            throw new COMException( null, DISP_E_MEMBERNOTFOUND );

         // The text comes from the owner, keyed by the element ae, with -1 for both indexes.
         return owner.ProvideDefaultAction( ae, -1, -1 );
      }

      //****************************************************************
      // GetDescription

      //================================================================
      internal override string GetDescription ( int varChild, AccessibleElement ae, int param )
      {
         // Accepts any child ID, including 0, and leaves the text to the owner.
         return owner.ProvideDescription( ae, -1, -1 );
      }

      //****************************************************************
      // HitTest

      //================================================================
      internal override object HitTest ( Point pt )
      {
         ListRowManager  rows = owner.Rows;

         // Before layout there are no element positions to test against, so nothing is hit.
         if ( !rows.IsLaidOut() )
            return null;

         // Converts point into a ListRegion.

         ListHitTest  hit = rows.HitTestScreenPoint( pt );

         // Not in this scroll bar?

         if ( hit.Region != ( vertical ? ListRegion.VScroll : ListRegion.HScroll ) )
            return null;

         // Use index+1 as a child ID.

         int  childId = (int)hit.Element - SCROLLLOCATION + 1;

         // Child IDs are returned as plain integers rather than objects. For example, element
         // SCROLLLOCATION + 4 gives child 5. Element values outside the five-part range inside
         // this bar's region return 0, meaning the bar itself.
         if ( childId >= 1 && childId <= SCROLLBUTTONCOUNT )
            return childId;

         // return Self.

         return 0;
      }

      //****************************************************************
      // GetName

      //================================================================
      internal override string GetName ( int varChild, AccessibleElement ae, int param )
      {
         // Any child ID is accepted; the owner supplies the name from ae, with -1 for both
         // indexes.
         return owner.ProvideName( ae, -1, -1 );
      }

      //****************************************************************
      // GetRole

      //================================================================
      internal override AccessibleRole GetRole ( int varChild, AccessibleElement ae, int param )
      {
         // ID 0 is the scroll bar and the thumb is an indicator. Every other ID, including an
         // out-of-range one, is reported as a push button.
         switch ( varChild )
         {
            case 0:          return AccessibleRole.ScrollBar;
            case THUMB_POS:  return AccessibleRole.Indicator;
         }
         
         return AccessibleRole.PushButton;
      }

      //****************************************************************
      // GetState

      //================================================================
      internal override AccessibleStates  GetState ( int varChild, AccessibleElement ae, int param )
      {
         // Determine whether scrollbar is relevant.

         ListRowManager  rows = owner.Rows;
         ListScrollBar  scrollBar = vertical ? rows.GetVerticalScrollBar() : rows.GetHorizontalScrollBar();
         AccessibleStates  states = AccessibleStates.None;

         // This check does not look at varChild, so ID 0 and all five parts get Unavailable
         // together when there is no bar or its ScrollRange is 0.
         if ( scrollBar == null || scrollBar.ScrollRange == 0 )
            states |= AccessibleStates.Unavailable;

         // Make sure the state contains the invisible flag if the rectangle
         // is empty.

         if ( GetLocation( varChild, ae, param ).IsEmpty )
            states |= AccessibleStates.Invisible;

         // Mix the extended states.

         return NormalizeStates( states );
      }

      //****************************************************************
      // GetValue

      //================================================================
      internal override string GetValue ( int varChild, AccessibleElement ae, int param )
      {
         // Only the bar itself has a value. It is the bar's position as text, produced by
         // ArgumentGuard, and position 0 is used when there is no bar.
         if ( varChild == 0 ) // the scroll bar itself
         {
            ListRowManager  rows = owner.Rows;
            ListScrollBar  scrollBar = vertical ? rows.GetVerticalScrollBar() : rows.GetHorizontalScrollBar();

            if ( scrollBar == null )
               return ArgumentGuard.GetScrollPositionText( 0 );
            else
               return ArgumentGuard.GetScrollPositionText( scrollBar.GetPosition() );
         }

         throw new COMException( null, DISP_E_MEMBERNOTFOUND );
      }

      //****************************************************************
      // Navigate

      //================================================================
      internal override object Navigate ( int varChild, AccessibleElement ae, int param, AccessibleNavigation  nav )
      {
         // Self?

         if ( varChild == 0 )
         {
            switch ( nav )
            {
               case AccessibleNavigation.FirstChild:
                  // From the bar itself, FirstChild and LastChild return the integer child IDs 1
                  // and 5, not objects.
                  return SCROLL_UP;

               case AccessibleNavigation.LastChild:
                  return SCROLL_DOWN;

               case AccessibleNavigation.Up :
               case AccessibleNavigation.Previous :
                  // Previous goes to the owner's sibling search, using Justify for the vertical
                  // bar and Fill for the horizontal one.
                  if ( vertical )
                     return owner.GetPreviousChild( ColumnAlignment.Justify, -1 );
                  else
                     return owner.GetPreviousChild( ColumnAlignment.Fill, -1 );

               case AccessibleNavigation.Down :
               case AccessibleNavigation.Next :
                  // Next is resolved only for the vertical bar. For the horizontal bar it breaks
                  // out of the switch and returns null, as do Left, Right and any other direction.
                  if ( vertical )
                     return owner.GetNextChild( ColumnAlignment.Justify, -1 );
                  else
                     break;
            }

            return null; // not supported
         }

         // Something else?

         switch ( nav )
         {
            // From a part, FirstChild and LastChild return null because parts have no children.
            case AccessibleNavigation.FirstChild : case AccessibleNavigation.LastChild :
               return null;

            // Moves across the bar's axis return null: Left and Right on the vertical bar, Up and
            // Down on the horizontal one.
            case AccessibleNavigation.Left : case AccessibleNavigation.Right :
               if ( vertical )
                  return null;
               break;

            case AccessibleNavigation.Up : case AccessibleNavigation.Down :
               if ( !vertical )
                  return null;
               break;
         }

         // The remaining moves, including Previous and Next, go to FindNavigationTarget with this
         // part's ID, but only once the list is laid out.
         if ( !owner.Rows.IsLaidOut() )
            return null;

         return FindNavigationTarget( nav, varChild );
      }

      //================================================================
      //
      // Parent accessibility object
      //
      //
      internal override IAccessible  ParentAccessible  {  get  {  return owner;  }  }

      //****************************************************************
      // GetAccessibleElement

      //================================================================
      internal override AccessibleElement GetAccessibleElement ( int varChild, ref int param )
      {
         // IDs above five fail. Otherwise the element is the direction's base element plus the ID,
         // so ID 0 gives VScroll or HScroll itself and ID 3 gives VScroll + 3. This method leaves
         // param unchanged.
         if ( varChild > SCROLLBUTTONCOUNT )
            throw new COMException( null, E_INVALIDARG );

         if ( vertical )
            return (AccessibleElement)( (int)AccessibleElement.VScroll + varChild );
         else
            return (AccessibleElement)( (int)AccessibleElement.HScroll + varChild );
      }
   }

   //##################################################################################################
}
