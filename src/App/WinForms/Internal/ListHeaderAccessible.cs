/*
 * Exposes the header row of a list control as an accessible row whose children are the column
 * headers, one per column. Child ID 0 means the row itself, and IDs 1 to the column count map to
 * the column at index ID minus 1, so GetAccessibleElement, GetChild and ChildCount all depend on
 * the column collection's count. The row's location is the row manager's header bounds converted
 * to screen coordinates, and GetState derives invisibility from that location. Hit testing and
 * navigation return column header objects or hand off to the parent list to reach the header's
 * siblings.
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
   /// Accessible object for the header row of a list control.
   /// </summary>
   //##################################################################################################
   internal sealed class ListHeaderAccessible : ListAccessibleBase
   {
      /// <summary>
      /// HRESULT carried by each COMException this class throws, either for a child ID past the
      /// column count or for a nonzero ID where only the row itself is handled.
      /// </summary>
      private const int E_INVALIDARG = unchecked( (int)0x80070057 );

      /// <summary>
      /// Keeps no fields of its own; everything it reports is read on demand through the inherited
      /// Columns, RowManager and ParentList members.
      /// </summary>
      internal ListHeaderAccessible ( ListAccessible owner ) : base( owner )
      {
      }

      //****************************************************************
      // GetAccessibleElement

      //================================================================
      internal override AccessibleElement GetAccessibleElement ( int varChild, ref int param )
      {
         // Child ID 0 is the header row itself, and every other accepted ID is a column header.
         if ( varChild == 0 )
            return AccessibleElement.HeaderRow;

         // The check includes the count because child IDs start at 1. With 4 columns, ID 4 is the
         // last header and ID 5 fails with the invalid-argument HRESULT.
         if ( varChild > Columns.GetCount() )
            throw new COMException( null, E_INVALIDARG );

         return AccessibleElement.Header;
      }

      //****************************************************************
      // GetChildCount

      //================================================================
      // As prescribed by SDK documentation, the count should return the
      //  number of direct children (not including children of children).
      //
      internal override int ChildCount ()
      {
         // Only columns are counted, so a list with no columns reports a header row with no
         // children.
         return Columns.GetCount();
      }

      //****************************************************************
      // GetLocation

      //================================================================
      internal override Rectangle GetLocation ( int varChild, AccessibleElement ae, int param )
      {
         // Only the row itself has a location through this object; asking for a column header's
         // location here fails.
         if ( varChild != 0 ) // Param != SELF?
            throw new COMException( null, E_INVALIDARG );

         ListRowManager  rows = RowManager;

         // The header has a location only when the control is shown, the column headers are shown
         // and the header height is not zero; in every other case it reports an empty rectangle, which GetState
         // reads as invisible.
         if ( rows.IsLaidOut() && rows.GetColumnHeaders() && rows.GetHeaderHeight() != 0 )
         {
            // Get the hosting control.

            Control  host = rows.GetHostControl();

            // The location is only known when there is at least one column.

            if ( host != null && rows.Columns.GetCount() > 0 )
            {
               // The bounds are in the host's client coordinates, and RectangleToScreen converts
               // them because accessibility clients locate objects in screen coordinates.
               Rectangle  bounds = rows.GetColumnHeaderBounds();

               // Empty bounds are not converted and fall through to Rectangle.Empty, so they still
               // read as invisible in GetState.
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
         // Maps the 1-based child ID to a 0-based column index, so child 1 is column 0 and child 4
         // is column 3. This method does no range check of its own.
         return Columns.GetColumn( varChild - 1 ).GetAccessibleObject( this );
      }

      //****************************************************************
      // HitTest

      //================================================================
      internal override object HitTest ( Point pt )
      {
         ListRowManager  rows = RowManager;

         // Before layout there are no screen positions to compare against, so nothing is hit.
         if ( !rows.IsLaidOut() )
            return null;

         // The point is tested in screen coordinates, the same space that GetLocation reports in.
         ListHitTest  hit = rows.HitTestScreenPoint( pt );

         // Not in a header?

         if ( hit.Region != ListRegion.HeaderRow )
            return null;

         // Creates the Header accessibility object for the point.

         return rows.GetColumn( hit.MouseCol ).GetAccessibleObject( this );
      }

      //****************************************************************
      // GetName

      //================================================================
      internal override string GetName ( int varChild, AccessibleElement ae, int param )
      {
         // The parent list supplies the name. It is passed -1 where ListRowAccessible passes its
         // row index, so the name is not tied to any data row.
         if ( varChild != 0 )
            throw new COMException( null, E_INVALIDARG );

         return ParentList.ProvideName( ae, -1, -1 );
      }

      //****************************************************************
      // GetRole

      //================================================================
      internal override AccessibleRole GetRole ( int varChild, AccessibleElement ae, int param )
      {
         // The header reports the same Row role that data rows report for themselves.
         if ( varChild != 0 ) // Param != SELF?
            throw new COMException( null, E_INVALIDARG );

         return AccessibleRole.Row;
      }

      //****************************************************************
      // GetState

      //================================================================
      internal override AccessibleStates  GetState ( int varChild, AccessibleElement ae, int param )
      {
         if ( varChild != 0 ) // Param != SELF?
            throw new COMException( null, E_INVALIDARG );

         // Visibility comes from GetLocation alone. Any case where GetLocation returns
         // Rectangle.Empty, such as no columns, hidden headers or a zero header height, sets
         // Invisible.
         AccessibleStates  states = AccessibleStates.None;

         if ( GetLocation( varChild, ae, param ).IsEmpty )
            states |= AccessibleStates.Invisible;

         // The collected flags pass through the inherited NormalizeStates before being returned,
         // as in the data row object.
         return NormalizeStates( states );
      }

      //****************************************************************
      // Navigate

      //================================================================
      internal override object Navigate ( int varChild, AccessibleElement ae, int param, AccessibleNavigation  nav )
      {
         if ( varChild != 0 ) // Param != SELF?
            throw new COMException( null, E_INVALIDARG );


         // Possible directions from headers.

         ListColumnCollection  columns;

         switch ( nav )
         {
            // FirstChild returns the header of column 0 and LastChild the header of column count
            // minus 1. With no columns, both break out of the switch and return null.
            case AccessibleNavigation.FirstChild :
               columns = Columns;
               if ( columns.GetCount() > 0 )
                  return columns.GetColumn( 0 ).GetAccessibleObject( this );
               break;

            case AccessibleNavigation.LastChild :
               columns = Columns;
               int  count = columns.GetCount();
               if ( count > 0 )
                  return columns.GetColumn( count - 1 ).GetAccessibleObject( this );
               break;

            // Moves between the header and its siblings go through the parent list. The header
            // passes Center with -1, whereas data rows pass Right with their own index and the
            // scroll bars pass Justify or Fill.
            case AccessibleNavigation.Up :
            case AccessibleNavigation.Previous :
               return ParentList.GetPreviousChild( ColumnAlignment.Center, -1 );

            case AccessibleNavigation.Down :
            case AccessibleNavigation.Next :
               return ParentList.GetNextChild( ColumnAlignment.Center, -1 );
         }

         // Left, Right and any other direction reach this point and get null.
         return null; // not supported
      }
   }

   //##################################################################################################
}
