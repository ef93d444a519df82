/*
 * Variant of the classic menu renderer that fills the image margin with a horizontal gradient from
 * MenuBackColor to sidebarGradientColor. The constructor skips the base theme and asks
 * FontMeasure.GetThemeRegion for a scheme; a valid one selects colors from a fixed table in
 * ApplyColorScheme, otherwise ApplyDefaultScheme runs the base ApplyTheme and derives a margin
 * color. Painting keeps the base order but passes true to PaintCheck, so images are never drawn
 * with a shadow.
 */
#region Using directives

using System.Drawing;
using System.Drawing.Drawing2D;
using Almelix.WinForms.Drawing;

#endregion

namespace App.WinForms.Internal
{
  internal sealed class GradientMarginMenuItemRenderer : ClassicMenuItemRenderer
  {
    #region Private Fields

    // end color of the image margin gradient
    private Color sidebarGradientColor;

    #endregion

    #region Internal Methods

    internal GradientMarginMenuItemRenderer()
      : base( false )
    {
      // Each scheme listed in ApplyColorScheme assigns every color field, which is needed because
      // base(false) skipped ApplyTheme.
      ThemeColorScheme region = FontMeasure.GetThemeRegion();
      if( region != ThemeColorScheme.Invalid )
      {
        ApplyColorScheme( region );
        // Returns so the default scheme does not overwrite the colors just set.
        return;
      }
      // fallback for unknown theme
      ApplyDefaultScheme();
    }

    internal override void PaintItem( Almelix.WinForms.Drawing.DrawMenuItemArgs args )
    {
      this.PaintBackground( args, args.StateValue );
      this.PaintCheck( args, true );
      this.FillItemBackground( args );
    }

    #endregion

    #region Protected Methods

    protected override void PaintBackground( Almelix.WinForms.Drawing.DrawMenuItemArgsBase args, ElementState state )
    {
      Graphics g = args.Canvas;
      PaintManager pm = args.OwnerPaintManager;
      Rectangle r = args.SidebarRectangleValue;
      bool rightToLeft = pm.rightToLeftValue;

      // width of the image margin
      int w = r.Width;
      // if is not highlighted
      if( ( state == ElementState.Normal ) || ( state == ElementState.Disabled ) )
      {
        // Equal ends use a solid fill instead of a gradient brush; ApplyDefaultScheme sets them
        // equal when visual styles are off or high contrast is on.
        if( MenuBackColor == sidebarGradientColor )
        {
          g.FillRectangle( pm.SolidBrushFromCache( MenuBackColor ), r );
        }
        else
        {
          // The colors swap in right-to-left so MenuBackColor always sits at the outer edge and
          // sidebarGradientColor next to the item area, on whichever side the margin lies.
          Color beginColor = rightToLeft ? sidebarGradientColor : MenuBackColor;
          Color endColor = rightToLeft ? MenuBackColor : sidebarGradientColor;
          // This brush is built on each call and disposed by the using block, unlike the cached
          // solid brushes.
          using( Brush brush = new LinearGradientBrush( r, beginColor, endColor, LinearGradientMode.Horizontal ) )
          {
            g.FillRectangle( brush, r );
          }
        }
        // item rect
        r = args.BoundsValue;
        // if not right to left use X for left point
        if( !rightToLeft )
        {
          r.X = r.X + w;
        }
        r.Width = r.Width - w;
        g.FillRectangle( pm.SolidBrushFromCache( ItemBackColor ), r );
      }
      else
      {
        // right to left places the margin at the far side
        if( rightToLeft )
        {
          r.X = r.X + ( w - 1 );
        }
        r.Width = 1;
        // The highlighted path keeps a solid one-pixel strip in MenuBackColor; the gradient shows
        // only in Normal and Disabled.
        g.FillRectangle( pm.SolidBrushFromCache( MenuBackColor ), r );
        r = args.BoundsValue;
        if( !rightToLeft )
        {
          r.X = r.X + 1;
        }
        r.Width = r.Width - 1;
        // main area
        g.FillRectangle( pm.SolidBrushFromCache( HoverBackColor ), r );
        // selection border
        r = args.BoundsValue;
        r.Inflate( -1, 0 );
        PaintHelpers.DrawRectangleBorder( g, ref r, pm.PenFromCache( ItemBorderColor ) );
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// ApplyTheme sets all fields first; then, with visual styles on and no high contrast,
    /// MenuBackColor becomes 23% Control blended with Window and the gradient ends at Control.
    /// Example with Control red 240 and Window red 255: (5520 + 19635 + 50) / 100 = 252.
    /// </summary>
    private void ApplyDefaultScheme()
    {
      ApplyTheme();

      if( VisualStylesDisabled || IsHighContrast )
      {
        sidebarGradientColor = MenuBackColor;
        return;
      }

      Color control = SystemColors.Control;
      Color window = SystemColors.Window;
      MenuBackColor = BlendColors( control, window, 23 );
      sidebarGradientColor = control;
    }

    private void ApplyColorScheme( ThemeColorScheme region )
    {
      // Text and icon colors are black for every scheme.
      IconColor = Color.Black;
      NormalTextColor = Color.Black;
      DefaultStateColor = Color.Black;

      switch( region )
      {
        // First, Second and Third leave the switch by break and get the shared highlight colors
        // after it.
        case ThemeColorScheme.First:
          ItemBackColor = Color.FromArgb( 246, 246, 246 );
          DisabledCheckBorderColor = Color.Blue;
          CheckBorderColor = Color.Blue;
          ItemBorderColor = Color.Blue;
          SeparatorColor = Color.FromArgb( 106, 140, 203 );
          MenuBackColor = Color.FromArgb( 227, 239, 255 );
          sidebarGradientColor = Color.FromArgb( 135, 173, 228 );
          break;

        case ThemeColorScheme.Second:
          ItemBackColor = Color.FromArgb( 244, 244, 238 );
          DisabledCheckBorderColor = Color.FromArgb( 63, 93, 56 );
          CheckBorderColor = Color.FromArgb( 63, 93, 56 );
          ItemBorderColor = Color.FromArgb( 63, 93, 56 );
          SeparatorColor = Color.FromArgb( 96, 128, 88 );
          MenuBackColor = Color.FromArgb( 255, 255, 237 );
          sidebarGradientColor = Color.FromArgb( 184, 199, 146 );
          break;

        case ThemeColorScheme.Third:
          ItemBackColor = Color.FromArgb( 253, 250, 255 );
          DisabledCheckBorderColor = Color.FromArgb( 75, 75, 111 );
          CheckBorderColor = Color.FromArgb( 75, 75, 111 );
          ItemBorderColor = Color.FromArgb( 75, 75, 111 );
          SeparatorColor = Color.FromArgb( 110, 109, 143 );
          MenuBackColor = Color.FromArgb( 249, 249, 255 );
          sidebarGradientColor = Color.FromArgb( 159, 157, 185 );
          break;

        case ThemeColorScheme.Fourth:
          ItemBackColor = Color.FromArgb( 252, 252, 252 );
          HoverBackColor = Color.FromArgb( 194, 207, 229 );
          CheckFillColor = Color.FromArgb( 226, 229, 238 );
          CheckPressedFillColor = Color.FromArgb( 153, 175, 212 );
          DisabledCheckBorderColor = Color.FromArgb( 51, 94, 168 );
          CheckBorderColor = Color.FromArgb( 51, 94, 168 );
          ItemBorderColor = Color.FromArgb( 51, 94, 168 );
          SeparatorColor = Color.FromArgb( 193, 193, 196 );
          MenuBackColor = Color.FromArgb( 252, 252, 252 );
          sidebarGradientColor = Color.FromArgb( 236, 234, 238 );
          DisabledColor = Color.FromArgb( 193, 193, 196 );
          // Fourth returns here, keeping its own highlight colors instead of the shared block
          // below.
          return;
      }

      // highlight colors shared by the other schemes
      HoverBackColor = Color.FromArgb( 255, 238, 194 );
      CheckFillColor = Color.FromArgb( 255, 192, 111 );
      CheckPressedFillColor = Color.FromArgb( 254, 128, 62 );
      DisabledColor = Color.FromArgb( 141, 141, 141 );
    }

    #endregion
  }
}
