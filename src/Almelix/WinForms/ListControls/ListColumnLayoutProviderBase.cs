using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
   /// <summary>
   /// Provides a default implementation of <see cref="T:IListColumnLayoutProvider" />.
   /// </summary>
   public abstract class ListColumnLayoutProviderBase : IListColumnLayoutProvider
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="T:ListColumnLayoutProviderBase" /> class.
      /// </summary>
      protected ListColumnLayoutProviderBase()
      {
      }

      /// <summary>
      /// Gets a value indicating whether the item layout is the same for all items.
      /// </summary>
      [Browsable(false)]
      public virtual bool ConstantItemLayout
      {
         get
         {
            // The default claims every item has the same layout. An override that returns false
            // must also override SetItemLayout so that items can actually differ.
            return true;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the specified element responds to the user.
      /// </summary>
      /// <param name="element">The element to check.</param>
      /// <returns>True for cell buttons and check boxes; otherwise false.</returns>
      public virtual bool ElementIsInteractive(ListElement element)
      {
         // Only cell buttons and checked-list check boxes count as interactive. Any other element,
         // including ones added to ListElement later, returns false.
         switch (element)
         {
            case ListElement.CellButton:
            case ListElement.CheckedListCheckBox:
               return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Determines whether a point lies within an element.
      /// </summary>
      /// <param name="element">The element to test.</param>
      /// <param name="rect">The bounds of the element.</param>
      /// <param name="point">The point to test.</param>
      /// <returns>True if the point lies within the bounds; otherwise false.</returns>
      public virtual bool HitTestElement(ListElement element, Rectangle rect, Point point)
      {
         // The default test is the bounding rectangle alone. Rectangle.Contains includes the left
         // and top edges but excludes the right and bottom.
         return rect.Contains(point);
      }

      /// <summary>
      /// Sets the layout of a group header.
      /// </summary>
      /// <param name="groupHeaderLayout">The group header layout to set.</param>
      public virtual void SetGroupHeaderLayout(ListGroupHeaderLayout groupHeaderLayout)
      {
         // A null layout throws through ArgumentGuard before any default layout is applied. The
         // header and item setters below follow the same rule.
         ArgumentGuard.NotNull(groupHeaderLayout, "groupHeaderLayout");
         groupHeaderLayout.SetDefaultLayout();
      }

      /// <summary>
      /// Sets the layout of a header.
      /// </summary>
      /// <param name="headerLayout">The header layout to set.</param>
      public virtual void SetHeaderLayout(ListHeaderLayout headerLayout)
      {
         ArgumentGuard.NotNull(headerLayout, "headerLayout");
         headerLayout.SetDefaultLayout();
      }

      /// <summary>
      /// Sets the layout of an item.
      /// </summary>
      /// <param name="itemLayout">The item layout to set.</param>
      public virtual void SetItemLayout(ListItemLayout itemLayout)
      {
         ArgumentGuard.NotNull(itemLayout, "itemLayout");
         itemLayout.SetDefaultLayout();
      }
   }
}
