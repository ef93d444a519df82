/*
 * Exposes the selected rows of a list control as an accessible grouping whose children are the row
 * objects of the selected rows, numbered from 1 to the selected count. GetAccessibleElement turns
 * a child ID into a row index by looking it up in the selection and returns that index through
 * param. GetChild then ignores the ID and fetches the cached row object for the index in param, so
 * the two calls must run in that order, as they do in Navigate. The group itself has no location
 * and cannot be hit tested.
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
   /// Accessible object grouping the selected rows of a list control.
   /// </summary>
   //##################################################################################################
   internal sealed class SelectedRowsAccessible : ListAccessibleBase
   {
      private const int E_INVALIDARG          = unchecked( (int)0x80070057 );
      private const int DISP_E_MEMBERNOTFOUND = unchecked( (int)0x80020003 );

      internal SelectedRowsAccessible ( ListAccessible owner ) : base( owner )
      {
      }

      //================================================================
      // GetLocation

      internal override Rectangle GetLocation ( int varChild, AccessibleElement ae, int param )
      {
         // Child IDs other than 0 fail with invalid-argument. Even the group itself then gets
         // member-not-found, because it has no bounds.
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         throw new COMException( null, DISP_E_MEMBERNOTFOUND );
      }

      //****************************************************************
      // GetChild

      //================================================================
      internal override IAccessible GetChild ( int varChild, AccessibleElement ae, int param )
      {
         // param holds the row index that GetAccessibleElement resolved from the child ID, not the child
         // ID itself.
         return RowManager.GetCachedItem( ParentList, param );
      }

      //****************************************************************
      // GetChildCount

      //================================================================
      // As prescribed by SDK documentation, the count should return the
      //  number of direct children (not including children of children).
      //
      internal override int ChildCount ()
      {
         // Counts selected rows, so the group has no children when nothing is selected.
         return RowManager.GetSelectedCount();
      }

      //****************************************************************
      // HitTest

      //================================================================
      internal override object HitTest ( Point pt )
      {
         // Every hit test on the group fails with member-not-found, whatever the point.
         throw new COMException( null, DISP_E_MEMBERNOTFOUND );
      }

      //****************************************************************
      // GetName

      //================================================================
      internal override string GetName ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 ) // Param != SELF?
            throw new COMException( null, E_INVALIDARG );

         // The owner supplies the name, with -1 for both indexes, in the same way the header row
         // does.
         return ParentList.ProvideName( ae, -1, -1 );
      }

      //****************************************************************
      // GetRole

      //================================================================
      internal override AccessibleRole GetRole ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 ) // Param != SELF?
            throw new COMException( null, E_INVALIDARG );

         return AccessibleRole.Grouping; // Role_System_Grouping;
      }

      //****************************************************************
      // GetState

      //================================================================
      internal override AccessibleStates  GetState ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 ) // Param != SELF?
            throw new COMException( null, E_INVALIDARG );

         // Always reported as both selected and selectable, however many rows are selected. There
         // are no visibility flags and no NormalizeStates step here, unlike the row and header
         // objects.
         return AccessibleStates.Selected | AccessibleStates.Selectable;
      }

      //****************************************************************
      // Navigate

      //================================================================
      internal override object Navigate ( int varChild, AccessibleElement ae, int param, AccessibleNavigation  nav )
      {
         // Self?

         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         int  count;
         
         switch ( nav )
         {
            case AccessibleNavigation.FirstChild:
               if ( ChildCount() > 0 )
               {
                  // GetAccessibleElement fills param with the row index, which GetChild then uses to
                  // find the row object.
                  ae = GetAccessibleElement( 1, ref param );
                  return GetChild( 1, ae, param );
               }
               break;

            case AccessibleNavigation.LastChild:
               // LastChild uses the selected count as the child ID. With three selected rows it
               // resolves child 3, the third entry of the selection.
               count = ChildCount();

               if ( count > 0 )
               {
                  ae = GetAccessibleElement( count, ref param );
                  return GetChild( count, ae, param );
               }
               break;
         }

         // Directions other than FirstChild and LastChild, and either of those when nothing is
         // selected, return null.
         return null; // not supported
      }

      //****************************************************************
      // GetAccessibleElement

      //================================================================
      internal override AccessibleElement GetAccessibleElement ( int varChild, ref int param )
      {
         if ( varChild == 0 )
            return AccessibleElement.SelectedRows;

         ListRowManager  rows = RowManager;

         // IDs above the selected count fail, so with nothing selected every positive ID fails.
         if ( varChild > rows.GetSelectedCount() )
            throw new COMException( null, E_INVALIDARG );

         // In single-selection mode, the row index comes from SelectedIndex and the child ID only
         // has to pass the range check. Otherwise child n is entry n minus 1 of
         // GetSelectedIndices: with indices 2, 5 and 9, child 2 gives row 5.
         if ( rows.SelectionMode == SelectionMode.One )
            param = rows.SelectedIndex();
         else
            param = rows.GetSelectedIndices()[varChild - 1];

         // Each selected child is reported as a Row element, the same element that data rows
         // report for themselves.
         return AccessibleElement.Row;
      }
   }

   //##################################################################################################
}
