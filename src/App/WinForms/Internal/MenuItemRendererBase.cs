#region Using directives

using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Almelix.WinForms.Drawing;

#endregion

namespace App.WinForms.Internal
{
  /// <summary>
  /// Holds the colors shared by the menu item renderers. Subclasses fill every field before
  /// painting, because the base constructor leaves them all empty.
  /// </summary>
  internal abstract class MenuItemRendererBase
  {
    #region Protected Fields

    // item area background
    protected Color ItemBackColor;
    // check mark background
    protected Color CheckFillColor;
    // check mark border in normal state
    protected Color DisabledCheckBorderColor;
    // check mark image color
    protected Color IconColor;
    // highlight border
    protected Color ItemBorderColor;
    // separator line
    protected Color SeparatorColor;
    // image margin background
    protected Color MenuBackColor;
    // text color
    protected Color NormalTextColor;
    // text color when disabled
    protected Color DisabledColor;
    // text color of other states
    protected Color DefaultStateColor;

    // no custom colors without visual styles
    protected bool VisualStylesDisabled = !FontMeasure.IsVisualStylesEnabled();
    // no effects when high contrast mode
    protected bool IsHighContrast = SystemInformation.HighContrast;

    #endregion

    #region Constructors

    protected MenuItemRendererBase()
    {
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Paints a regular item: background, check or image, then text.
    /// </summary>
    internal abstract void PaintItem( Almelix.WinForms.Drawing.DrawMenuItemArgs args );

    /// <summary>
    /// Paints a separator item, which carries no state, check or image of its own.
    /// </summary>
    internal abstract void PaintItem( Almelix.WinForms.Drawing.DrawMenuItemArgsBase args );

    #endregion

    #region Protected Methods

    /// <summary>
    /// Draws the check glyph, recolored from black to the state's color. Black needs no recoloring,
    /// so the stock bitmap is used directly and the cache is skipped.
    /// </summary>
    protected void DrawIcon( Almelix.WinForms.Drawing.DrawMenuItemArgs args )
    {
      Graphics g = args.Canvas;
      Bitmap normalCanvasImage;

      Color checkColor = ( ( args.StateValue != ElementState.Disabled ) ? IconColor : DisabledColor );
      int argbColor = checkColor.ToArgb();
      if( argbColor == Color.Black.ToArgb() )
      {
        normalCanvasImage = ImageResources.GetBitmap( ImageKeys.CheckMark );
      }
      else
      {
        // The key includes the ARGB value, so each distinct check color gets its own cached
        // bitmap.
        string key = ClassicRenderer.BuildKeyWithValue( ThemePart.CheckMark, 0, argbColor );
        ClassicRenderer cache = ClassicRenderer.Instance;
        normalCanvasImage = cache.FindCachedImage( key ) as Bitmap;
        // On a cache miss the glyph is recolored once. Whichever image the cache keeps for the key
        // is the one that gets drawn.
        if( normalCanvasImage == null )
        {
          // get work image
          normalCanvasImage = ImageResources.GetBitmap( ImageKeys.CheckMark );
          // paint work image
          normalCanvasImage = PaintHelpers.RecolorBitmap( g, normalCanvasImage, Color.Black, checkColor );
          // try to store it 
          normalCanvasImage = cache.GetOrAddCachedImage( key, normalCanvasImage ) as Bitmap;
        }
      }
      // render the item
      PaintHelpers.DrawImageWithRenderMethod( g, normalCanvasImage, args.ImageRectangleValue, ImageRenderMethod.MiddleCenter, false, null );
    }

    /// <summary>
    /// Despite its name, this draws only the item text. Normal and Disabled have their own colors,
    /// and every other state (highlighted, pressed) uses DefaultStateColor.
    /// </summary>
    protected void FillItemBackground( Almelix.WinForms.Drawing.DrawMenuItemArgs args )
    {
      switch( args.StateValue )
      {
        case ElementState.Normal:
          ClassicRenderer.DrawMenuItemText( args, NormalTextColor );
          break;

        case ElementState.Disabled:
          ClassicRenderer.DrawMenuItemText( args, DisabledColor );
          break;

        default:
          ClassicRenderer.DrawMenuItemText( args, DefaultStateColor );
          break;
      }
    }

    /// <summary>
    /// Draws a one-pixel separator line one pixel below the top of the text rectangle. It spans
    /// from the text start to the item edge on the side away from the image margin.
    /// </summary>
    protected void DrawSeparator( Almelix.WinForms.Drawing.DrawMenuItemArgsBase args )
    {
      Rectangle rect = args.TextRectangleValue;
      Pen pen = args.OwnerPaintManager.PenFromCache( SeparatorColor );
      // the middle of split bar
      int top = rect.Y + 1;
      // right to left starts at the item bounds
      if( args.OwnerPaintManager.rightToLeftValue )
      {
        // In right-to-left layout the text lies left of the margin, so the line runs from the
        // item's left edge to the end of the text.
        args.Canvas.DrawLine( pen, args.BoundsValue.X, top, rect.Right - 1, top );
      }
      else
      {
        args.Canvas.DrawLine( pen, rect.X, top, args.BoundsValue.Right - 1, top );
      }
    }

    #endregion
  }
}
