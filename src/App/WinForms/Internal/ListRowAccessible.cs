/*
 * Exposes one data row of a list control, fixed by the row index given at construction, as an
 * accessible row whose children are its cells, one per column. Child ID 0 is the row itself, and
 * IDs 1 to the column count are cells at column index ID minus 1, created from the column together
 * with this row's index. The row's state combines visibility, taken from the row manager's group
 * visibility, with selection flags derived from the selection mode, the read-only setting and the
 * current selection. Select translates accessibility selection flags into the row manager's
 * current-row and range-selection calls, while DoDefaultAction selects the row as a user action.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Accessibility;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{

   /// <summary>
   /// Accessible object for a single data row of a list control.
   /// </summary>
   //##################################################################################################
   internal sealed class ListRowAccessible : ListAccessibleBase
   {
      private const int E_INVALIDARG = unchecked( (int)0x80070057 );

      /// <summary>
      /// Index of the represented row in the row manager. It is readonly and never changes after
      /// construction, so the object keeps referring to that index even if rows are later added or
      /// removed.
      /// </summary>
      private readonly int  rowIndex;

      internal ListRowAccessible ( ListAccessible owner, int rowIndex ) : base( owner )
      {
         this.rowIndex = rowIndex;
      }

      //****************************************************************
      // DoDefaultAction

      //================================================================
      internal override void DoDefaultAction ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         // The parent list's EnsureAvailable and the inherited ThrowIfUnavailable both run before
         // anything changes, so a failure in either leaves the selection untouched.
         ParentList.EnsureAvailable();

         ThrowIfUnavailable( varChild, ae, param );

         // The selection goes through SelectRowFromUser, tagged with ListUserAction.Accessibility.
         // Select below calls SelectRow and SetRangeSelected directly instead.
         RowManager.SelectRowFromUser( rowIndex, ListUserAction.Accessibility );
      }

      //****************************************************************
      // GetLocation

      //================================================================
      internal override Rectangle GetLocation ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         ListRowManager  rows = RowManager;

         if ( rows.IsLaidOut() )
         {
            Control  host = rows.GetHostControl();

            // A row has a location only when the list is laid out, has a host control and at least
            // one column, and the row's group visibility is Visible. Hidden and OffScreen rows
            // report Rectangle.Empty.
            if ( host != null && rows.Columns.GetCount() > 0 && rows.GetGroupVisibility( rowIndex ) == Visibility.Visible )
            {
               // The row bounds are in host client coordinates and are converted to screen
               // coordinates before being returned. Empty bounds fall through to Rectangle.Empty.
               Rectangle  bounds = rows.GetRowBounds( rowIndex );

               if ( !bounds.IsEmpty )
                  return host.RectangleToScreen( bounds );
            }
         }

         return Rectangle.Empty;
      }

      //****************************************************************
      // GetChild

      //================================================================
      internal override IAccessible  GetChild ( int varChild, AccessibleElement ae, int param )
      {
         // Child ID n is the cell in column n minus 1. The row index is passed along with this
         // object so that the cell belongs to this row.
         return Columns.GetColumn( varChild - 1 ).GetAccessibleObject( this, rowIndex );
      }

      //****************************************************************
      // GetChildCount

      //================================================================
      internal override int ChildCount ()
      {
         // A row has one cell per column, so every row reports the same child count.
         return Columns.GetCount();
      }

      //****************************************************************
      // GetDefaultAction

      //================================================================
      internal override string GetDefaultAction ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         // Passes the same -1 and row index that GetName and GetValue pass, so the action text is
         // asked for this row specifically.
         return ParentList.ProvideDefaultAction( ae, -1, rowIndex );
      }

      //****************************************************************
      // HitTest

      //================================================================
      internal override object HitTest ( Point pt )
      {
         ListControlBase  control = ListControl;
         ListRowManager  rows = control.GetRowManager();

         if ( !rows.IsLaidOut() )
            return null;

         // A point counts only when it falls in the list-rows region on this row. Points on other
         // rows, on the header or on the scroll bars return null even though they lie inside the
         // list.
         ListHitTest  hit = rows.HitTestScreenPoint( pt );

         // Only cells of this row are children.

         if ( hit.Region == ListRegion.ListRows && hit.MouseRow == rowIndex )
            return rows.GetColumn( hit.MouseCol ).GetAccessibleObject( this, rowIndex );

         return null;
      }

      //****************************************************************
      // GetName

      //================================================================
      internal override string GetName ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         // The name comes from the parent list for this row's index, with -1 in the same argument
         // position as in the header's call.
         return ParentList.ProvideName( ae, -1, rowIndex );
      }

      //****************************************************************
      // GetRole

      //================================================================
      internal override AccessibleRole GetRole ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         // The row reports the same Row role as the header row.
         return AccessibleRole.Row;
      }

      //****************************************************************
      // GetState

      //================================================================
      internal override AccessibleStates  GetState ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         ListRowManager  rows = RowManager;
         AccessibleStates  states = AccessibleStates.None;

         // When the list is laid out and has a host and columns, visibility comes from the row's
         // group visibility: Visible adds nothing, Hidden adds Invisible, and OffScreen adds both
         // Invisible and Offscreen.
         if ( rows.IsLaidOut() && rows.GetHostControl() != null && rows.Columns.GetCount() > 0 )
         {
            switch ( rows.GetGroupVisibility( rowIndex ) )
            {
               case Visibility.Hidden:
                  states |= AccessibleStates.Invisible;
                  break;

               case Visibility.OffScreen:
                  states |= AccessibleStates.Invisible | AccessibleStates.Offscreen;
                  break;
            }
         }
         else
         {
            // Otherwise the row is reported as Invisible outright. Plain assignment is enough here
            // because states is still None at this point.
            states = AccessibleStates.Invisible;
         }

         // Selection flags are added on top of the visibility flags. For example, an off-screen,
         // selected row in MultiExtended mode that is not read-only reports Invisible, Offscreen,
         // Selectable, MultiSelectable and Selected.
         switch ( rows.SelectionMode )
         {
            // With selection turned off, the row is read-only and never reports Selected.
            case SelectionMode.None:
               states |= AccessibleStates.ReadOnly;
               break;

            case SelectionMode.One:
               // ReadOnly and Selectable exclude each other. Selected is still reported for a
               // read-only row that is selected.
               if ( rows.ReadOnly )
                  states |= AccessibleStates.ReadOnly;
               else
                  states |= AccessibleStates.Selectable;

               if ( rows.IsRowSelected( rowIndex ) )
                  states |= AccessibleStates.Selected;
               break;

            case SelectionMode.MultiSimple:
            case SelectionMode.MultiExtended:
               if ( rows.ReadOnly )
                  states |= AccessibleStates.ReadOnly;
               else
                  states |= AccessibleStates.Selectable | AccessibleStates.MultiSelectable;

               if ( rows.IsRowSelected( rowIndex ) )
                  states |= AccessibleStates.Selected;
               break;
         }

         // The collected flags pass through the inherited NormalizeStates before being returned,
         // the same final step the header uses.
         return NormalizeStates( states );
      }

      //****************************************************************
      // GetValue

      //================================================================
      internal override string GetValue ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         // The value comes from the parent list for this row's index, using the same argument
         // pattern as GetName.
         return ParentList.ProvideValue( ae, -1, rowIndex );
      }

      //****************************************************************
      // Navigate

      //================================================================
      internal override object Navigate ( int varChild, AccessibleElement ae, int param, AccessibleNavigation  nav )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         ListColumnCollection  columns;

         switch ( nav )
         {
            // FirstChild and LastChild return this row's cells in column 0 and in column count
            // minus 1. With no columns, both return null.
            case AccessibleNavigation.FirstChild :
               columns = Columns;
               if ( columns.GetCount() > 0 )
                  return columns.GetColumn( 0 ).GetAccessibleObject( this, rowIndex );
               break;

            case AccessibleNavigation.LastChild :
               columns = Columns;
               int  count = columns.GetCount();
               if ( count > 0 )
                  return columns.GetColumn( count - 1 ).GetAccessibleObject( this, rowIndex );
               break;

            // Moves between siblings go through the parent list with Right and this row's index.
            // The header passes Center with -1 instead.
            case AccessibleNavigation.Up :
            case AccessibleNavigation.Previous :
               return ParentList.GetPreviousChild( ColumnAlignment.Right, rowIndex );

            case AccessibleNavigation.Down :
            case AccessibleNavigation.Next :
               return ParentList.GetNextChild( ColumnAlignment.Right, rowIndex );
         }

         // Left, Right and any other direction get null.
         return null; // not supported
      }

      //****************************************************************
      // Select

      //================================================================
      internal override void Select ( int varChild, AccessibleElement ae, int param, AccessibleSelection  selection )
      {
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         ListControlBase  control = ListControl;
         ListRowManager  rows = control.GetRowManager();

         // With TakeFocus set, the method focuses the control if it is not focused and can take
         // focus, then makes this row the current row. This runs before the selection flags are
         // read, so it can change the CurrentRow value that ExtendSelection uses below as its
         // anchor.
         if ( ( selection & AccessibleSelection.TakeFocus ) != 0 )
         {
            if ( !control.Focused && control.CanFocus )
               control.Focus();

            rows.SetCurrentItemRow( rowIndex );
         }

         // TakeSelection selects this row and returns at once, so any Add, Remove or Extend flags
         // passed along with it are ignored.
         if ( ( selection & AccessibleSelection.TakeSelection ) != 0 )
         {
            rows.SelectRow( rowIndex );
            return;
         }

         // ExtendSelection is accepted only in the two multi-select modes; in None and One mode it
         // fails with the invalid-argument HRESULT.
         if ( ( selection & AccessibleSelection.ExtendSelection ) != 0 )
         {
            switch ( rows.SelectionMode )
            {
               case SelectionMode.None:
               case SelectionMode.One:
                  throw new COMException( null, E_INVALIDARG );
            }

            // The range runs between the current row and this row in either direction, with both
            // ends included. For example, current row 7 and this row 3 give first 3 and last 7.
            int  first = Math.Min( rows.CurrentRow(), rowIndex );
            int  last = Math.Max( rows.CurrentRow(), rowIndex );
            // Only the Add and Remove bits are kept. Add alone selects the range and Remove alone
            // deselects it. When neither or both bits are set, the current row's own selection
            // state is copied onto the whole range.
            AccessibleSelection  change = selection & ( AccessibleSelection.AddSelection | AccessibleSelection.RemoveSelection );

            if ( change == AccessibleSelection.AddSelection )
               rows.SetRangeSelected( first, last, true );
            else if ( change == AccessibleSelection.RemoveSelection )
               rows.SetRangeSelected( first, last, false );
            else
               rows.SetRangeSelected( first, last, rows.IsRowSelected( rows.CurrentRow() ) );
         }
         else if ( rows.SelectionMode == SelectionMode.MultiSimple || rows.SelectionMode == SelectionMode.MultiExtended )
         {
            // Without ExtendSelection, Add or Remove applies to this row alone.
            AccessibleSelection  change = selection & ( AccessibleSelection.AddSelection | AccessibleSelection.RemoveSelection );

            // Here, when neither or both bits are set, the row stays unchanged. In None or One
            // mode, without TakeSelection or ExtendSelection, only the focus step above has any
            // effect.
            if ( change == AccessibleSelection.AddSelection )
               rows.SetRangeSelected( rowIndex, rowIndex, true );
            else if ( change == AccessibleSelection.RemoveSelection )
               rows.SetRangeSelected( rowIndex, rowIndex, false );
         }
      }

      //****************************************************************
      // GetAccessibleElement

      //================================================================
      internal override AccessibleElement GetAccessibleElement ( int varChild, ref int param )
      {
         // Child 0 is the row itself, and IDs up to the column count are cells. This method leaves
         // param unchanged.
         if ( varChild == 0 )
            return AccessibleElement.Row;

         if ( varChild > Columns.GetCount() )
            throw new COMException( null, E_INVALIDARG );

         return AccessibleElement.Cell;
      }
   }

   //##################################################################################################
}
