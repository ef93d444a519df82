/*
 * Paints classic-style menu items and separators in colors taken from the current Windows system
 * colors. The constructor runs ApplyTheme, which first sets every color field from system colors
 * and then compares the window, highlight and control ARGB values against a fixed set of
 * combinations; a match overrides some fields with fixed colors, and no match hands over to
 * ApplySystemColors, which blends Control and Window. PaintItem then draws in layers: background
 * (image margin plus item area, or highlight with border), then check box and image, then text.
 * Separators get a non-highlighted background and a single line.
 */
#region Using directives

using System.Drawing;
using System.Drawing.Imaging;
using Almelix.WinForms.Drawing;

#endregion

namespace App.WinForms.Internal
{
  /// <summary>
  /// Adds three highlight-related colors to the ones inherited from MenuItemRendererBase; all of
  /// them must be assigned before the first PaintItem call, because the paint methods read them
  /// without checking.
  /// </summary>
  internal class ClassicMenuItemRenderer : MenuItemRendererBase
  {
    #region Protected Fields

    // highlight background
    protected Color HoverBackColor;
    // check mark background when highlighted
    protected Color CheckPressedFillColor;
    // check mark border when highlighted
    protected Color CheckBorderColor;

    #endregion

    #region Internal Methods

    internal ClassicMenuItemRenderer()
    {
      // ApplyTheme assigns all thirteen color fields, so a renderer built this way is ready to
      // paint.
      ApplyTheme();
    }

    /// <summary>
    /// Lets a derived renderer skip ApplyTheme; with false no color is assigned here, so the
    /// derived constructor must set every field itself or it stays at the default Color value.
    /// </summary>
    protected ClassicMenuItemRenderer( bool applyTheme )
    {
      if( applyTheme )
      {
        ApplyTheme();
      }
    }

    /// <summary>
    /// Order matters: the background is filled first, then the check box and image on top of it,
    /// and the text last so nothing covers it. Passing false lets a highlighted, unchecked image be
    /// drawn with a shadow.
    /// </summary>
    internal override void PaintItem( Almelix.WinForms.Drawing.DrawMenuItemArgs args )
    {
      this.PaintBackground( args, args.StateValue );
      this.PaintCheck( args, false );
      this.FillItemBackground( args );
    }

    /// <summary>
    /// Overload for DrawMenuItemArgsBase, which this class paints as a separator: the background is
    /// always painted as Normal, so a separator never shows the highlight, and then the line is
    /// drawn. Sealed, so derived renderers can change only the background part through
    /// PaintBackground.
    /// </summary>
    internal sealed override void PaintItem( Almelix.WinForms.Drawing.DrawMenuItemArgsBase args )
    {
      this.PaintBackground( args, ElementState.Normal );
      this.DrawSeparator( args );
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Splits the item horizontally into the image margin (SidebarRectangleValue, width w) and the
    /// remaining area. Normal and Disabled paint the margin in MenuBackColor and the rest in
    /// ItemBackColor; every other state paints a one-pixel margin strip, fills the rest with
    /// HoverBackColor and adds a border.
    /// </summary>
    protected virtual void PaintBackground( Almelix.WinForms.Drawing.DrawMenuItemArgsBase args, ElementState state )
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
        // image margin rect
        g.FillRectangle( pm.SolidBrushFromCache( MenuBackColor ), r );
        // item rect
        r = args.BoundsValue;
        // if not right to left use X for left point
        if( !rightToLeft )
        {
          // Left-to-right puts the margin on the left, so the item area starts w pixels later;
          // right-to-left keeps X and only shortens the width, leaving the margin on the right.
          // Example: bounds X 0, width 200, margin 24 gives an item area at X 24, width 176.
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
          // Keeps only the margin's outer pixel column: its left edge in left-to-right, or X + w -
          // 1, its right edge, in right-to-left.
          r.X = r.X + ( w - 1 );
        }
        // image & background
        r.Width = 1;
        g.FillRectangle( pm.SolidBrushFromCache( MenuBackColor ), r );
        r = args.BoundsValue;
        if( !rightToLeft )
        {
          // The hover fill then covers the bounds minus that one column, on whichever side the
          // margin lies.
          r.X = r.X + 1;
        }
        r.Width = r.Width - 1;
        // main area
        g.FillRectangle( pm.SolidBrushFromCache( HoverBackColor ), r );
        // selection border
        r = args.BoundsValue;
        // Inflate(-1, 0) moves the border one pixel in from the left and right edges but keeps the
        // full height; bounds X 0, width 200 give X 1, width 198.
        r.Inflate( -1, 0 );
        PaintHelpers.DrawRectangleBorder( g, ref r, pm.PenFromCache( ItemBorderColor ) );
      }
    }

    /// <summary>
    /// Draws the check box (border, then inner fill) when CheckedFlag is set, and the item image
    /// when there is one. A checked item without an image shows the check-mark icon in the box.
    /// drawTabBarHighlight true keeps the image flat in every state; false lets a highlighted,
    /// unchecked item draw it with a shadow.
    /// </summary>
    protected void PaintCheck( Almelix.WinForms.Drawing.DrawMenuItemArgs args, bool drawTabBarHighlight )
    {
      Graphics g = args.Canvas;
      PaintManager pm = args.OwnerPaintManager;
      Rectangle r;
      Image normal = args.ItemImage;
      // Normal and Disabled count as not highlighted; every other state uses the highlight colors.
      bool normalState = ( ( ( args.StateValue == ElementState.Normal ) || ( args.StateValue == ElementState.Disabled ) ) );

      //get the background rectangle
      if( args.CheckedFlag )
      {
        r = args.ImageRectangleValue;
        if( normalState )
        {
          // DisabledCheckBorderColor is used for both Normal and Disabled, not for Disabled only.
          PaintHelpers.DrawRectangleBorder( g, ref r, pm.PenFromCache( DisabledCheckBorderColor ) );
        }
        else
        {
          PaintHelpers.DrawRectangleBorder( g, ref r, pm.PenFromCache( CheckBorderColor ) );
        }
        // Inflate(-1, -1) removes one pixel from each side so the fill sits inside the border,
        // e.g. 16x16 at (4,4) becomes 14x14 at (5,5).
        r.Inflate( -1, -1 );

        Color draw;
        // normal background rectangle
        if( normalState )
        {
          draw = CheckFillColor;
        }
        else
        {
          draw = CheckPressedFillColor;
        }

        g.FillRectangle( pm.SolidBrushFromCache( draw ), r );
        // The icon is drawn only when there is no image; a checked item with an image shows the
        // image over the filled box instead.
        if( normal == null )
        {
          this.DrawIcon( args );
        }
      }
      if( normal != null )
      {
        r = args.ImageRectangleValue;
        ImageAttributes attr;
        // The image is flat when the caller asks for it, when the item is checked, or when it is
        // not highlighted; only the highlighted, unchecked case with false reaches the shadow
        // branch.
        if( ( ( drawTabBarHighlight || ( args.CheckedFlag ) ) || ( normalState ) ) )
        {
          attr = null;
          if( args.StateValue == ElementState.Disabled )
          {
            // Only Disabled gets the paint manager's disabled image attributes; every other flat
            // case passes null.
            attr = pm.GetDisabledImageAttributes();
          }
          PaintHelpers.DrawImageWithRenderMethod( g, normal, r, ImageRenderMethod.MiddleCenterBestFit, false, attr );
        }
        else
        {
          // shadow offset
          bool rightToLeft = pm.rightToLeftValue;
          if( !rightToLeft )
          {
            // Two passes: a copy drawn with GetImageAttributes at an offset, then the plain image
            // drawn over it. Left-to-right example: rect at (4,4) gives the shadow copy at (6,5)
            // and the plain image at (4,3); right-to-left mirrors the X shift, giving (2,5) and
            // then (4,3).
            r.Offset( 2, 1 );
          }
          else
          {
            r.Offset( -2, 1 );
          }

          PaintHelpers.DrawImageWithRenderMethod( g, normal, r, ImageRenderMethod.MiddleCenterBestFit, false, pm.GetImageAttributes() );

          // image raised above the shadow
          if( !rightToLeft )
          {
            // Net shift after both offsets is (0, -1): the plain image ends up one pixel above its
            // normal place, with the shadow below and beside it.
            r.Offset( -2, -2 );
          }
          else
          {
            r.Offset( 2, -2 );
          }

          PaintHelpers.DrawImageWithRenderMethod( g, normal, r, ImageRenderMethod.MiddleCenterBestFit, false, null );
        }
      }
    }

    /// <summary>
    /// Mixes two colors; the weight is given in percent below 100, else in per mille.
    /// </summary>
    protected static Color BlendColors( Color pColor, Color sColor, int mixBegin )
    {
      // mixBegin is pColor's share, light is sColor's share and penA is the shared denominator, so
      // the two shares always add up to penA.
      int penA;
      int light;
      // Values below 100 are percent; from 100 up they are per mille, so exactly 100 means 10% and
      // 143 means 14.3%. Values outside 0 to 1000 can push a component outside 0 to 255, which
      // Color.FromArgb rejects with an exception.
      if( mixBegin < 100 )
      {
        penA = 100;
        light = 100 - mixBegin;
      }
      else
      {
        penA = 1000;
        light = 1000 - mixBegin;
      }

      // R
      int r = ( mixBegin * pColor.R + light * sColor.R + penA / 2 ) / penA;

      // G
      int g = ( mixBegin * pColor.G + light * sColor.G + penA / 2 ) / penA;

      // B
      int b = ( mixBegin * pColor.B + light * sColor.B + penA / 2 ) / penA;

      // Adding penA / 2 before the integer division rounds to nearest. Example with mixBegin 50
      // and red 200 and 255: (10000 + 12750 + 50) / 100 = 228. FromArgb with three components
      // gives a fully opaque color, so the alpha of both inputs is dropped.
      return Color.FromArgb( r, g, b );
    }

    /// <summary>
    /// Works in two steps: first all thirteen color fields are set from system colors, then the
    /// nested switch looks for a known combination of window, highlight and control values and
    /// overrides some fields. Any field a matched case does not assign keeps its value from the
    /// first step.
    /// </summary>
    protected void ApplyTheme()
    {
      // COMMON COLORS
      ItemBackColor = SystemColors.Window;
      HoverBackColor = SystemColors.ControlLightLight;
      CheckFillColor = SystemColors.ControlLightLight;
      CheckPressedFillColor = SystemColors.ControlLight;
      DisabledCheckBorderColor = SystemColors.Highlight;
      CheckBorderColor = SystemColors.Highlight;
      IconColor = SystemColors.WindowText;
      ItemBorderColor = SystemColors.Highlight;
      SeparatorColor = SystemColors.ControlDark;
      MenuBackColor = SystemColors.Menu;
      NormalTextColor = SystemColors.WindowText;
      DisabledColor = SystemColors.GrayText;
      DefaultStateColor = SystemColors.WindowText;

      // ToArgb returns a signed int, so opaque colors appear as negative numbers in the case
      // labels below.
      int controlArgb = SystemColors.Control.ToArgb();
      // ItemBorderColor and ItemBackColor were just set from SystemColors.Highlight and
      // SystemColors.Window, so these hold the highlight and window colors.
      int highlightArgb = ItemBorderColor.ToArgb();
      int windowArgb = ItemBackColor.ToArgb();
      // Stays false whenever any level of the nested switch misses, including an inner miss after
      // the outer case matched.
      bool schemeFound = false;

      // the system colors identify the color scheme
      switch( windowArgb )
      {
        // The window value alone never decides; each outer case also checks the highlight or
        // control value.
        case -16777216:
          switch( highlightArgb )
          {
            case -16776961:
              HoverBackColor = Color.FromArgb( 56, 56, 116 );
              CheckFillColor = Color.FromArgb( 4, 4, 29 );
              CheckPressedFillColor = Color.FromArgb( 28, 28, 142 );
              CheckBorderColor = Color.FromArgb( 128, 128, 255 );
              IconColor = Color.White;
              ItemBorderColor = Color.FromArgb( 111, 111, 255 );
              SeparatorColor = Color.FromArgb( 90, 90, 90 );
              DisabledColor = Color.FromArgb( 0, 179, 0 );
              schemeFound = true;
              break;

            // Unlike the cases next to it, this one also changes DefaultStateColor, so text of
            // other states is drawn in white.
            case -16744448:
              HoverBackColor = SystemColors.Highlight;
              CheckFillColor = SystemColors.Highlight;
              CheckPressedFillColor = SystemColors.Highlight;
              DisabledCheckBorderColor = Color.White;
              CheckBorderColor = Color.FromArgb( 0, 55, 0 );
              IconColor = Color.Black;
              ItemBorderColor = Color.White;
              DisabledColor = Color.FromArgb( 0, 190, 0 );
              DefaultStateColor = Color.White;
              schemeFound = true;
              break;

            case -8388480:
              HoverBackColor = SystemColors.Highlight;
              CheckFillColor = SystemColors.Highlight;
              CheckPressedFillColor = SystemColors.Highlight;
              DisabledCheckBorderColor = Color.White;
              CheckBorderColor = Color.FromArgb( 176, 97, 176 );
              IconColor = Color.Black;
              ItemBorderColor = Color.White;
              DisabledColor = Color.FromArgb( 0, 190, 0 );
              schemeFound = true;
              break;
          }
          break;

        case -3612456:
          // A plain if because only one control value pairs with this window value.
          if( controlArgb == -7814984 )
          {
            ItemBackColor = Color.FromArgb( 191, 219, 211 );
            HoverBackColor = Color.FromArgb( 140, 157, 190 );
            CheckFillColor = Color.FromArgb( 153, 187, 192 );
            CheckPressedFillColor = Color.FromArgb( 100, 112, 172 );
            SeparatorColor = Color.FromArgb( 110, 168, 160 );
            MenuBackColor = Color.FromArgb( 147, 197, 189 );
            DisabledColor = Color.FromArgb( 110, 168, 160 );
            schemeFound = true;
          }
          break;

        case -2567992:
          if( controlArgb == -5728112 )
          {
            ItemBackColor = Color.FromArgb( 209, 200, 192 );
            HoverBackColor = Color.FromArgb( 164, 193, 187 );
            CheckFillColor = Color.FromArgb( 174, 175, 168 );
            CheckPressedFillColor = Color.FromArgb( 108, 168, 164 );
            SeparatorColor = Color.FromArgb( 149, 130, 122 );
            MenuBackColor = Color.FromArgb( 176, 161, 153 );
            DisabledColor = Color.FromArgb( 149, 130, 122 );
            schemeFound = true;
          }
          break;

        case -1:
          switch( controlArgb )
          {
            case -8152655:
              ItemBackColor = Color.FromArgb( 237, 240, 244 );
              HoverBackColor = Color.FromArgb( 202, 209, 216 );
              CheckFillColor = Color.FromArgb( 184, 197, 209 );
              CheckPressedFillColor = Color.FromArgb( 175, 185, 196 );
              SeparatorColor = Color.FromArgb( 126, 140, 157 );
              MenuBackColor = Color.FromArgb( 151, 170, 190 );
              DisabledColor = Color.FromArgb( 145, 158, 174 );
              schemeFound = true;
              break;

            case -7294808:
              ItemBackColor = Color.FromArgb( 239, 244, 243 );
              HoverBackColor = Color.FromArgb( 205, 217, 215 );
              CheckFillColor = Color.FromArgb( 191, 208, 205 );
              CheckPressedFillColor = Color.FromArgb( 187, 204, 200 );
              SeparatorColor = Color.FromArgb( 133, 160, 155 );
              MenuBackColor = Color.FromArgb( 162, 189, 182 );
              DisabledColor = Color.FromArgb( 138, 166, 161 );
              schemeFound = true;
              break;

            case -6440504:
              ItemBackColor = Color.FromArgb( 241, 245, 247 );
              HoverBackColor = Color.FromArgb( 212, 223, 229 );
              CheckFillColor = Color.FromArgb( 196, 212, 221 );
              CheckPressedFillColor = Color.FromArgb( 159, 179, 189 );
              CheckBorderColor = Color.FromArgb( 84, 126, 149 );
              SeparatorColor = Color.FromArgb( 137, 167, 182 );
              MenuBackColor = Color.FromArgb( 173, 197, 209 );
              DisabledColor = Color.FromArgb( 137, 167, 182 );
              schemeFound = true;
              break;

            case -6109015:
              ItemBackColor = Color.FromArgb( 242, 247, 243 );
              HoverBackColor = Color.FromArgb( 219, 233, 222 );
              CheckFillColor = Color.FromArgb( 198, 221, 203 );
              CheckPressedFillColor = Color.FromArgb( 162, 191, 168 );
              CheckBorderColor = Color.FromArgb( 83, 140, 93 );
              SeparatorColor = Color.FromArgb( 139, 182, 147 );
              MenuBackColor = Color.FromArgb( 177, 209, 183 );
              DisabledColor = Color.FromArgb( 139, 182, 147 );
              schemeFound = true;
              break;

            case -5330727:
              ItemBackColor = Color.FromArgb( 243, 243, 250 );
              HoverBackColor = Color.FromArgb( 215, 212, 236 );
              CheckFillColor = Color.FromArgb( 204, 200, 230 );
              CheckPressedFillColor = Color.FromArgb( 170, 164, 213 );
              SeparatorColor = Color.FromArgb( 140, 131, 200 );
              MenuBackColor = Color.FromArgb( 187, 182, 223 );
              DisabledColor = Color.FromArgb( 164, 157, 212 );
              schemeFound = true;
              break;

            // Four highlight values share this window and control pair, so a third key chooses
            // among them; any other highlight leaves schemeFound false.
            case -4144960:
              switch( highlightArgb )
              {
                case -16777088:
                  ItemBackColor = Color.FromArgb( 246, 246, 246 );
                  HoverBackColor = Color.FromArgb( 173, 173, 209 );
                  CheckFillColor = Color.FromArgb( 204, 204, 216 );
                  CheckPressedFillColor = Color.FromArgb( 128, 128, 192 );
                  SeparatorColor = Color.FromArgb( 166, 166, 166 );
                  MenuBackColor = Color.FromArgb( 202, 202, 202 );
                  DisabledColor = Color.FromArgb( 166, 166, 166 );
                  schemeFound = true;
                  break;

                case -16744320:
                  ItemBackColor = Color.FromArgb( 246, 246, 246 );
                  HoverBackColor = Color.FromArgb( 213, 234, 234 );
                  CheckFillColor = Color.FromArgb( 203, 215, 215 );
                  CheckPressedFillColor = Color.FromArgb( 128, 192, 192 );
                  SeparatorColor = Color.FromArgb( 166, 166, 166 );
                  MenuBackColor = Color.FromArgb( 202, 202, 202 );
                  DisabledColor = Color.FromArgb( 166, 166, 166 );
                  schemeFound = true;
                  break;

                case -8388608:
                  ItemBackColor = Color.FromArgb( 246, 246, 246 );
                  HoverBackColor = Color.FromArgb( 206, 170, 170 );
                  CheckFillColor = Color.FromArgb( 215, 203, 203 );
                  CheckPressedFillColor = Color.FromArgb( 192, 128, 128 );
                  SeparatorColor = Color.FromArgb( 166, 166, 166 );
                  MenuBackColor = Color.FromArgb( 202, 202, 202 );
                  DisabledColor = Color.FromArgb( 166, 166, 166 );
                  schemeFound = true;
                  break;

                case -8388480:
                  ItemBackColor = Color.FromArgb( 246, 246, 246 );
                  HoverBackColor = Color.FromArgb( 205, 169, 205 );
                  CheckFillColor = Color.FromArgb( 215, 203, 215 );
                  CheckPressedFillColor = Color.FromArgb( 192, 128, 192 );
                  SeparatorColor = Color.FromArgb( 166, 166, 166 );
                  MenuBackColor = Color.FromArgb( 202, 202, 202 );
                  DisabledColor = Color.FromArgb( 166, 166, 166 );
                  schemeFound = true;
                  break;
              }
              break;

            case -4014171:
              ItemBackColor = Color.FromArgb( 246, 246, 242 );
              HoverBackColor = Color.FromArgb( 231, 231, 223 );
              CheckFillColor = Color.FromArgb( 218, 216, 201 );
              CheckPressedFillColor = Color.FromArgb( 186, 185, 166 );
              CheckBorderColor = Color.FromArgb( 131, 127, 90 );
              SeparatorColor = Color.FromArgb( 175, 172, 144 );
              MenuBackColor = Color.FromArgb( 204, 202, 180 );
              DisabledColor = Color.FromArgb( 175, 172, 144 );
              schemeFound = true;
              break;

            case -3166281:
              ItemBackColor = Color.FromArgb( 248, 244, 245 );
              HoverBackColor = Color.FromArgb( 233, 219, 223 );
              CheckFillColor = Color.FromArgb( 224, 205, 210 );
              CheckPressedFillColor = Color.FromArgb( 200, 170, 178 );
              SeparatorColor = Color.FromArgb( 188, 144, 155 );
              MenuBackColor = Color.FromArgb( 215, 188, 195 );
              DisabledColor = Color.FromArgb( 194, 154, 164 );
              schemeFound = true;
              break;

            case -2830136:
              ItemBackColor = Color.FromArgb( 249, 248, 247 );
              HoverBackColor = Color.FromArgb( 182, 189, 210 );
              CheckFillColor = Color.FromArgb( 212, 213, 216 );
              CheckPressedFillColor = Color.FromArgb( 133, 146, 181 );
              SeparatorColor = Color.FromArgb( 166, 166, 166 );
              MenuBackColor = Color.FromArgb( 219, 216, 209 );
              DisabledColor = Color.FromArgb( 166, 166, 166 );
              schemeFound = true;
              break;

            case -2765637:
              ItemBackColor = Color.FromArgb( 249, 248, 245 );
              HoverBackColor = Color.FromArgb( 162, 197, 197 );
              CheckFillColor = Color.FromArgb( 212, 220, 213 );
              CheckPressedFillColor = Color.FromArgb( 128, 192, 192 );
              SeparatorColor = Color.FromArgb( 190, 175, 149 );
              MenuBackColor = Color.FromArgb( 220, 212, 198 );
              DisabledColor = Color.FromArgb( 190, 175, 149 );
              schemeFound = true;
              break;

            case -2171232:
              ItemBackColor = Color.FromArgb( 250, 250, 241 );
              HoverBackColor = Color.FromArgb( 198, 198, 163 );
              CheckFillColor = Color.FromArgb( 228, 228, 193 );
              CheckPressedFillColor = Color.FromArgb( 192, 192, 128 );
              SeparatorColor = Color.FromArgb( 199, 199, 177 );
              MenuBackColor = Color.FromArgb( 227, 227, 176 );
              DisabledColor = Color.FromArgb( 207, 207, 121 );
              schemeFound = true;
              break;

            case -2039837:
              ItemBackColor = Color.FromArgb( 251, 250, 251 );
              HoverBackColor = Color.FromArgb( 199, 199, 202 );
              CheckFillColor = Color.FromArgb( 233, 234, 237 );
              CheckPressedFillColor = Color.FromArgb( 210, 211, 216 );
              CheckBorderColor = Color.FromArgb( 152, 153, 163 );
              ItemBorderColor = Color.FromArgb( 169, 171, 181 );
              MenuBackColor = Color.FromArgb( 229, 228, 232 );
              SeparatorColor = Color.FromArgb( 186, 186, 189 );
              DisabledColor = Color.FromArgb( 197, 194, 184 );
              schemeFound = true;
              break;

            case -1648466:
              ItemBackColor = Color.FromArgb( 251, 249, 243 );
              HoverBackColor = Color.FromArgb( 253, 252, 248 );
              ItemBorderColor = Color.FromArgb( 194, 163, 69 );
              CheckFillColor = Color.FromArgb( 238, 229, 202 );
              CheckPressedFillColor = Color.FromArgb( 220, 204, 158 );
              CheckBorderColor = Color.FromArgb( 173, 145, 61 );
              SeparatorColor = Color.FromArgb( 215, 193, 126 );
              MenuBackColor = Color.FromArgb( 234, 222, 187 );
              DisabledColor = Color.FromArgb( 215, 193, 126 );
              schemeFound = true;
              break;

            case -1316371:
              ItemBackColor = Color.FromArgb( 252, 252, 252 );
              HoverBackColor = Color.FromArgb( 194, 207, 229 );
              CheckFillColor = Color.FromArgb( 226, 229, 238 );
              CheckPressedFillColor = Color.FromArgb( 153, 175, 212 );
              SeparatorColor = Color.FromArgb( 193, 193, 196 );
              MenuBackColor = Color.FromArgb( 238, 237, 240 );
              DisabledColor = Color.FromArgb( 193, 193, 196 );
              schemeFound = true;
              break;

            case -1256035:
              ItemBackColor = Color.FromArgb( 252, 249, 241 );
              HoverBackColor = Color.FromArgb( 217, 179, 217 );
              CheckFillColor = Color.FromArgb( 233, 212, 200 );
              CheckPressedFillColor = Color.FromArgb( 192, 128, 192 );
              SeparatorColor = Color.FromArgb( 227, 192, 109 );
              MenuBackColor = Color.FromArgb( 239, 220, 173 );
              DisabledColor = Color.FromArgb( 227, 192, 109 );
              schemeFound = true;
              break;

            case -1250856:
              switch( highlightArgb )
              {
                case -13538619:
                  ItemBackColor = Color.FromArgb( 252, 252, 249 );
                  HoverBackColor = Color.FromArgb( 193, 210, 238 );
                  CheckFillColor = Color.FromArgb( 225, 230, 232 );
                  CheckPressedFillColor = Color.FromArgb( 152, 181, 226 );
                  SeparatorColor = Color.FromArgb( 197, 194, 184 );
                  MenuBackColor = Color.FromArgb( 239, 237, 222 );
                  DisabledColor = Color.FromArgb( 197, 194, 184 );
                  schemeFound = true;
                  break;

                case -7102352:
                  ItemBackColor = Color.FromArgb( 252, 252, 249 );
                  HoverBackColor = Color.FromArgb( 206, 209, 195 );
                  CheckFillColor = Color.FromArgb( 234, 235, 223 );
                  CheckPressedFillColor = Color.FromArgb( 201, 208, 184 );
                  CheckBorderColor = Color.FromArgb( 139, 152, 106 );
                  SeparatorColor = Color.FromArgb( 197, 194, 184 );
                  MenuBackColor = Color.FromArgb( 239, 237, 222 );
                  DisabledColor = Color.FromArgb( 197, 194, 184 );
                  schemeFound = true;
                  break;
              }
              break;

            // Here the control value equals the window value; this case changes the highlight,
            // check and text colors but keeps ItemBackColor, MenuBackColor and SeparatorColor from
            // the first step.
            case -1:
              HoverBackColor = Color.Black;
              CheckFillColor = Color.Black;
              CheckPressedFillColor = Color.Black;
              CheckBorderColor = Color.FromArgb( 116, 116, 116 );
              IconColor = Color.White;
              DisabledColor = Color.FromArgb( 75, 255, 75 );
              DefaultStateColor = Color.White;
              schemeFound = true;
              break;
          }
          break;
      }

      // unknown color scheme
      if( !schemeFound )
      {
        // Runs only when no case matched, so a known scheme's colors are never replaced by blends.
        ApplySystemColors();
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Fallback for unmatched schemes. HoverBackColor becomes Window and MenuBackColor becomes
    /// Control in every case; without visual styles or in high contrast only CheckFillColor changes
    /// as well, and the other fields keep ApplyTheme's values.
    /// </summary>
    private void ApplySystemColors()
    {
      Color control = SystemColors.Control;
      Color window = SystemColors.Window;
      HoverBackColor = window;
      MenuBackColor = control;
      if( VisualStylesDisabled || IsHighContrast )
      {
        CheckFillColor = SystemColors.ControlLight;
        return;
      }

      // 143 is read as per mille: 14.3% Control and 85.7% Window. Example with Control red 200 and
      // Window red 255: (28600 + 218535 + 500) / 1000 = 247.
      ItemBackColor = BlendColors( control, window, 143 );
      CheckFillColor = BlendColors( control, window, 50 );
      // Gets the same blend as CheckFillColor, so in this fallback a highlighted check box is
      // filled like a normal one.
      CheckPressedFillColor = BlendColors( control, window, 50 );
      // 70 is below 100, so it is percent: 70% ControlDark and 30% Window.
      SeparatorColor = BlendColors( SystemColors.ControlDark, window, 70 );
    }

    #endregion
  }
}
