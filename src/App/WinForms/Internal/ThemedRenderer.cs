/*
 * Paints buttons, check boxes, headers, scroll bars, spin buttons and borders through the native
 * visual-style theme API, and hands an element to the ClassicRenderer whenever a theme handle
 * cannot be opened or a part fails to render. Each draw method skips empty rectangles, lets
 * DrawThemePart or OpenTheme open a theme handle only when needed, and releases it through
 * CloseTheme in a finally block. DrawThemePart first looks for a ready bitmap in the classic
 * renderer's shared image cache, using a key built from part, state and sometimes size. On a miss
 * it renders the native part into a Bitmap through CreateThemeImage, using
 * PaintTransparentBackground for partially transparent parts, and caches the result when it can.
 * Theme colors, gripper sizes and the header region are cached per instance, and
 * SystemColorsChanged clears them so the next paint queries the system again.
 */
namespace App.WinForms.Internal;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Almelix.WinForms.Drawing;

/// <summary>
/// A singleton renderer reached through Instance. Every visual it cannot produce from the theme API
/// is delegated to classicRenderer, which also holds the bitmap cache shared by both renderers.
/// </summary>
internal sealed class ThemedRenderer : ThemeProviderBase
{
    /// <summary>
    /// Holds the singleton weakly, so it can be collected when no caller keeps it alive. The next
    /// Instance access then builds a fresh renderer with empty color and size caches.
    /// </summary>
    private static WeakReference instanceReference;
    /// <summary>
    /// Fallback renderer for every element. It also owns the image cache that FindImage and
    /// CreateThemeImage read and fill.
    /// </summary>
    private readonly ClassicRenderer classicRenderer;
    /// <summary>
    /// Color cache indexed by the slot numbers chosen in GetThemeColor. Slots 0 and 1 hold the
    /// border colors, per-state slots start at 2 for button text, 6 for header text and 10 for the
    /// default case, and slot 15 holds the hot header color. Color.Empty means the slot has not
    /// been filled yet.
    /// </summary>
    private readonly Color[] themeColors;
    /// <summary>
    /// Becomes true once CreateThemeImage stores a ThemedImage. Only then does FindImage try the
    /// size-independent cache key.
    /// </summary>
    private bool hasTransparentImages;
    /// <summary>
    /// Native size of the horizontal thumb gripper. A width of 0 means it has not been queried
    /// since the last reset.
    /// </summary>
    private Size horizontalGripperSize;
    /// <summary>
    /// Native size of the vertical thumb gripper. A width of 0 means it has not been queried since
    /// the last reset.
    /// </summary>
    private Size verticalGripperSize;
    /// <summary>
    /// Cached result of NativeMethods.QueryHeaderRegion, read by DrawHeader. Invalid means it has
    /// not been queried yet.
    /// </summary>
    private ThemeColorScheme headerRegion;

    /// <summary>
    ///  Initializes a new instance of the <see cref='ThemedRenderer'/> class.
    /// </summary>
    private ThemedRenderer()
    {
        // Invalid makes the first DrawHeader call with a custom style perform the native query.
        headerRegion = ThemeColorScheme.Invalid;
        classicRenderer = ClassicRenderer.Instance;
        // Sixteen entries cover every slot index GetThemeColor can produce, 0 through 15.
        themeColors = new Color[16];
    }

    internal override bool IsActive => true;

    /// <summary>
    ///  Gets the single instance of this class.
    /// </summary>
    internal static ThemedRenderer Instance
    {
        get
        {
            // The weak target is read once into a local. That local is a strong reference, so the
            // instance cannot be collected between the null check and the return.
            ThemedRenderer result = null;

            if (instanceReference is not null)
            {
                result = instanceReference.Target as ThemedRenderer;
            }

            // A null result means either the first access or a collected instance; both cases
            // create and register a new renderer.
            if (result is null)
            {
                result = new();
                instanceReference = new WeakReference(result);
            }

            return result;
        }
    }

    public override int CellButtonWidth => classicRenderer.CellButtonWidth;

    public override Size CheckBoxSize => classicRenderer.CheckBoxSize;

    /// <summary>
    /// Draws one outer ring in the theme Border color. For Fixed3D borders it draws a second ring
    /// one pixel further in using BorderFill. For example, a 2x2 rectangle shrinks to 0x0 and gets
    /// no inner ring.
    /// </summary>
    public override void DrawBorder(DrawBorderArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        Color color = GetThemeColor(ThemeColor.Border, ElementState.Normal);
        Pen pen = args.OwnerPaintManager.PenFromCache(color);
        PaintHelpers.DrawRectangleBorder(args.Canvas, ref rectangle, pen);
        if (args.BorderStyle == BorderStyle.Fixed3D)
        {
            rectangle.Inflate(-1, -1);
            // The inset can reach zero width or height on tiny rectangles, so the inner ring is
            // drawn only while both sizes stay positive.
            if (rectangle.Width > 0 && rectangle.Height > 0)
            {
                color = GetThemeColor(ThemeColor.BorderFill, ElementState.Normal);
                pen = args.OwnerPaintManager.PenFromCache(color);
                PaintHelpers.DrawRectangleBorder(args.Canvas, ref rectangle, pen);
            }
        }
    }

    /// <summary>
    /// Renders the BUTTON class (0), part 1, with the element state as the state id, and mirrors it
    /// for right-to-left owners. Passing true for queryPartSize lets CreateThemeImage read the
    /// margins and native size of the part. If no image can be produced, the classic renderer
    /// paints the button instead.
    /// </summary>
    public override void DrawButton(DrawElementArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        IntPtr theme = IntPtr.Zero;
        try
        {
            if (!DrawThemePart(true, args.Canvas, rectangle, args.OwnerPaintManager.rightToLeftValue,
                ThemePart.Button, 0, ref theme, 1, (int)args.ElementStateValue))
            {
                classicRenderer.DrawButton(args);
            }
        }
        finally
        {
            // CloseTheme ignores a zero handle, so the finally block is correct even when the
            // theme was never opened.
            CloseTheme(theme);
        }
    }

    /// <summary>
    /// Draws the themed button background and then the owner's ellipsis text inside the inset
    /// frame. The text uses the ButtonText color for the current state, and is drawn only when
    /// TryInsetFrame reports that usable space is left. Both steps fall back to the classic cell
    /// button as a whole.
    /// </summary>
    public override void DrawCellButton(DrawElementArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        bool rtl = args.OwnerPaintManager.rightToLeftValue;

        IntPtr theme = IntPtr.Zero;
        try
        {
            if (DrawThemePart(true, args.Canvas, rectangle, rtl, ThemePart.Button, 0, ref theme, 1, (int)args.ElementStateValue))
            {
                if (PaintHelpers.TryInsetFrame(ref rectangle, args.ElementStateValue == ElementState.Pressed, rtl))
                {
                    Color color = GetThemeColor(ThemeColor.ButtonText, args.ElementStateValue);
                    args.OwnerPaintManager.DrawEllipsisText(args.Canvas, rectangle, color);
                }
            }
            else
            {
                classicRenderer.DrawCellButton(args);
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    /// <summary>
    /// The glyph is limited to the renderer's check box size and to the available rectangle, then
    /// centered in that rectangle. The state id is the element state plus 4 for Checked or plus 8
    /// for Indeterminate, so element state 1 with Checked gives 5. It is drawn from theme class 3,
    /// part 3, at exactly the centered size, never mirrored.
    /// </summary>
    public override void DrawCheckBox(DrawCheckBoxArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        // Get Size we want and center inside rect
        Size newSize = CheckBoxSize;
        newSize.Width = Math.Min(newSize.Width, rectangle.Width);
        newSize.Height = Math.Min(newSize.Height, rectangle.Height);
        rectangle = PaintHelpers.CenterFitRectangle(rectangle, newSize);

        int partindex = (int)args.ElementStateValue;
        if (args.CheckStateValue == CheckState.Checked)
        {
            partindex += 4;
        }
        else if (args.CheckStateValue == CheckState.Indeterminate)
        {
            partindex += 8;
        }

        IntPtr theme = IntPtr.Zero;
        try
        {
            if (!DrawThemePart(false, args.Canvas, rectangle, false, ThemePart.CheckBox, 0, ref theme, 3, partindex))
            {
                classicRenderer.DrawCheckBox(args);
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    public override void DrawComboEditImage(DrawImageArgs args)
    {
        // Just use classic
        classicRenderer.DrawComboEditImage(args);
    }

    /// <summary>
    /// Renders the COMBOBOX class (1), part 1, at the exact rectangle size, since queryPartSize is
    /// false, and mirrors it for right-to-left owners.
    /// </summary>
    public override void DrawDropDownButton(DrawElementArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        IntPtr theme = IntPtr.Zero;
        try
        {
            if (!DrawThemePart(false, args.Canvas, rectangle, args.OwnerPaintManager.rightToLeftValue,
                ThemePart.ComboDropDown, 1, ref theme, 1, (int)args.ElementStateValue))
            {
                classicRenderer.DrawDropDownButton(args);
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    public override void DrawFocusRectangle(DrawRectangleArgs args) => classicRenderer.DrawFocusRectangle(args);

    /// <summary>
    /// Custom-styled headers use DrawCustomHeader only while the cached header region is nonzero.
    /// The region is queried once and stays cached until SystemColorsChanged resets it. Every other
    /// case goes through the theme-rendered header.
    /// </summary>
    public override void DrawHeader(DrawHeaderArgs args)
    {
        if (args.CustomStyleFlag)
        {
            if (headerRegion == ThemeColorScheme.Invalid)
            {
                headerRegion = NativeMethods.QueryHeaderRegion();
            }

            if (headerRegion != 0)
            {
                DrawCustomHeader(args);
                return;
            }
        }

        DrawThemedHeader(args);
    }

    /// <summary>
    /// Paints the header directly with system colors adjusted through HSL, without the bitmap
    /// cache. Disabled is painted as Normal. The outer edge always gets a ControlLightLight ring,
    /// and the work area is then inset by one pixel.
    /// </summary>
    private void DrawCustomHeader(DrawHeaderArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        Graphics graphics = args.Canvas;
        PaintManager paintManager = args.OwnerPaintManager;
        ElementState elementState = args.ElementStateValue;

        IntPtr theme = IntPtr.Zero;
        if (elementState == ElementState.Disabled)
        {
            elementState = ElementState.Normal;
        }

        Color controlLightLight = SystemColors.ControlLightLight;
        Color control = SystemColors.Control;

        PaintHelpers.DrawRectangleBorder(graphics, ref rectangle, SystemPens.ControlLightLight);
        rectangle.Inflate(-1, -1);

        // Normal and Hot share this base fill. The Pressed branch below paints its own background.
        if (elementState != ElementState.Pressed)
        {
            // Non-pressed background
            Color highlight = DrawingSupport.AdjustColorHsl(controlLightLight, 1, 1, .95f);
            Brush highlightBrush = paintManager.SolidBrushFromCache(highlight);
            graphics.FillRectangle(highlightBrush, rectangle);
        }

        // Grows back to the outer bounds so the lines reach the true edges. For bounds 0,0,100,20
        // this draws a vertical line at x=98 from y=2 to y=15, an outline at y=19 and a softer
        // shadow line at y=18.
        if (elementState == ElementState.Normal)
        {
            // Outline
            Color shadow = DrawingSupport.AdjustColorHsl(control, 1, .55f, .85f);
            Pen shadowPen = paintManager.PenFromCache(shadow);

            rectangle.Inflate(1, 1);
            graphics.DrawLine(shadowPen, rectangle.Right - 2, rectangle.Y + 2, rectangle.Right - 2, rectangle.Bottom - 5);
            graphics.DrawLine(shadowPen, rectangle.X, rectangle.Bottom - 1, rectangle.Right - 1, rectangle.Bottom - 1);

            // Shadow
            shadow = DrawingSupport.AdjustColorHsl(control, 1, .8f, .95f);
            shadowPen = paintManager.PenFromCache(shadow);
            graphics.DrawLine(shadowPen, rectangle.X, rectangle.Bottom - 2, rectangle.Right - 1, rectangle.Bottom - 2);
        }
        else if (elementState == ElementState.Hot)
        {
            // Hot background
            Color hot = GetThemeColor(ThemeColor.HeaderHot, ElementState.Hot);
            // Both gradient ends come from the hot theme color, one lightened and one with reduced
            // lightness, so the hot look follows the theme.
            controlLightLight = DrawingSupport.AdjustColorHsl(hot, 1, 1.3f, 1.2f);
            control = DrawingSupport.AdjustColorHsl(hot, 1, 1, .85f);

            rectangle.Inflate(1, 1);
            // The brush spans the outer bounds, so the gradient stays aligned to the full header
            // even though only a 2-pixel frame inside the inner rectangle is filled. The base fill
            // remains visible in the middle.
            using (Brush highlightBrush = new LinearGradientBrush(rectangle, controlLightLight, control, LinearGradientMode.Vertical))
            {
                rectangle.Inflate(-1, -1);
                graphics.FillRectangle(highlightBrush, rectangle.X, rectangle.Y, 2, rectangle.Height);
                graphics.FillRectangle(highlightBrush, rectangle.X + 2, rectangle.Y, rectangle.Width - 4, 2);
                graphics.FillRectangle(highlightBrush, rectangle.Right - 2, rectangle.Y, 2, rectangle.Height);
                graphics.FillRectangle(highlightBrush, rectangle.X + 2, rectangle.Bottom - 2, rectangle.Width - 4, 2);
            }
        }
        else
        {
            // Pressed state: the HEADER class (2) is opened locally to read color property 3821
            // for part 1, state index 3. When the theme or the color is unavailable,
            // ControlLightLight is used instead.
            Color backColor = Color.Empty;
            try
            {
                if (OpenTheme(2, ref theme))
                {
                    backColor = GetNativeThemeColor(theme, 1, 3, 3821);
                }
            }
            finally
            {
                CloseTheme(theme);
            }

            if (backColor.IsEmpty)
            {
                backColor = controlLightLight;
            }

            // The pressed fill is followed by a darker outline and a lighter shadow along the
            // inner left and top edges, which gives a sunken look.
            Brush backBrush = paintManager.SolidBrushFromCache(backColor);
            graphics.FillRectangle(backBrush, rectangle);

            // Outline
            Color shadow = DrawingSupport.AdjustColorHsl(control, 1, .55f, .9f);
            Pen shadowPen = paintManager.PenFromCache(shadow);
            PaintHelpers.DrawRectangleBorder(graphics, ref rectangle, shadowPen);

            rectangle.Inflate(-1, -1);

            // Shadow
            shadow = DrawingSupport.AdjustColorHsl(control, 1, .8f, .95f);
            shadowPen = paintManager.PenFromCache(shadow);
            graphics.DrawLine(shadowPen, rectangle.X, rectangle.Y, rectangle.X, rectangle.Bottom - 1);
            graphics.DrawLine(shadowPen, rectangle.X + 1, rectangle.Y, rectangle.Right - 2, rectangle.Y);

            // Smaller inset
            rectangle.Inflate(-1, -1);
        }
    }

    /// <summary>
    /// Renders the HEADER class (2), part 1, with Disabled mapped to Normal, so no separate
    /// disabled bitmap is ever requested. The classic header is drawn when no image can be
    /// produced.
    /// </summary>
    private void DrawThemedHeader(DrawHeaderArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        Graphics graphics = args.Canvas;
        ElementState elementState = args.ElementStateValue;

        IntPtr theme = IntPtr.Zero;
        if (elementState == ElementState.Disabled)
        {
            elementState = ElementState.Normal;
        }

        int partindex = (int)elementState;
        try
        {
            if (!DrawThemePart(true, graphics, rectangle, args.OwnerPaintManager.rightToLeftValue,
                ThemePart.HeaderItem, 2, ref theme, 1, partindex, true))
            {
                classicRenderer.DrawHeader(args);
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    /// <summary>
    /// Uses the shared toolbar button background. On success it draws the image inside the inset
    /// frame, and only when TryInsetFrameWithImage reports room. If the background fails, the
    /// classic renderer paints the whole button.
    /// </summary>
    public override void DrawHeaderButton(DrawToolBarButtonArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        bool rtl = args.OwnerPaintManager.rightToLeftValue;

        if (DrawToolBarButtonBackground(args.Canvas, rectangle, rtl, args.ElementStateValue, args.StuckFlag))
        {
            if (PaintHelpers.TryInsetFrameWithImage(ref rectangle, args.ElementStateValue == ElementState.Pressed, rtl,
                args.ImageValue))
            {
                args.DrawImage(rectangle);
            }
        }
        else
        {
            classicRenderer.DrawHeaderButton(args);
        }
    }

    /// <summary>
    /// Renders the TOOLBAR class (the default case of OpenTheme), part 5, always with state id 1.
    /// </summary>
    public override void DrawHeaderSeparator(DrawRectangleArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        IntPtr theme = IntPtr.Zero;
        try
        {
            if (!DrawThemePart(true, args.Canvas, rectangle, args.OwnerPaintManager.rightToLeftValue,
                ThemePart.ToolBarSeparator, 6, ref theme, 5, 1))
            {
                classicRenderer.DrawHeaderSeparator(args);
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    public override void DrawHeaderSortIndicator(DrawSortIndicatorArgs args) => classicRenderer.DrawHeaderSortIndicator(args);

    public override void DrawHeaderSplitButton(DrawToolBarSplitButtonArgs args)
    {
        IntPtr theme = IntPtr.Zero;

        // Get partindex determined by element states
        int partIndex = (int)args.ButtonStateValue;
        int partIndex2 = (int)args.DropDownButtonStateValue;
        if (args.ButtonCheckedFlag)
        {
            if (partIndex == 0)
            {
                partIndex = 4;
            }

            if (partIndex2 == 0)
            {
                partIndex2 = 4;
            }
        }
        else
        {
            if (partIndex == 1)
            {
                partIndex2 = 1;
            }
            else if (partIndex == 2)
            {
                if (args.ButtonActiveFlag)
                {
                    partIndex2 = 1;
                }
                else
                {
                    partIndex = 1;
                    partIndex2 = 1;
                }
            }
            else if (partIndex2 == 1)
            {
                partIndex = 1;
            }
            else if (partIndex2 == 2)
            {
                partIndex = 1;
            }

            if (partIndex == 1 && !args.ButtonActiveFlag)
            {
                partIndex = 0;
            }
        }

        // Both halves use the TOOLBAR class and share one handle, so the theme is opened at most
        // once per call.
        try
        {
            // Primary button, if any
            Rectangle rectangle = args.ButtonRectangleValue;
            bool rtl = args.OwnerPaintManager.rightToLeftValue;
            if (rectangle.Width > 0 && rectangle.Height > 0)
            {
                // Part 3 is drawn with size-keyed caching and without the background color.
                if (!DrawThemePart(true, args.Canvas, rectangle, rtl, ThemePart.ToolBarSplitButton, 6,
                    ref theme, 3, partIndex, true, false))
                {
                    classicRenderer.DrawHeaderSplitButton(args);
                    return;
                }

                // Show pressed background only over image
                if (PaintHelpers.TryInsetFrameWithImage(ref rectangle, partIndex == 2, rtl, args.ButtonImageValue))
                {
                    args.DrawImage(rectangle);
                }
            }

            // Secondary button
            rectangle = args.DropDownButtonRectangleValue;
            if (rectangle.Width > 0 && rectangle.Height > 0)
            {
                // Part 4 is drawn at the exact rectangle size, since queryPartSize is false here.
                if (!DrawThemePart(false, args.Canvas, rectangle, rtl, ThemePart.ToolBarSplitDropDown, 6,
                    ref theme, 4, partIndex2, true, false))
                {
                    classicRenderer.DrawHeaderSplitButton(args);
                }
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    public override void DrawMenuItem(DrawMenuItemArgs args) => classicRenderer.DrawMenuItem(args);

    public override void DrawMenuSeparator(DrawMenuItemArgsBase args) => classicRenderer.DrawMenuSeparator(args);

    /// <summary>
    /// An empty element mask means nothing was requested, so no theme is opened.
    /// </summary>
    public override void DrawScrollBar(DrawScrollBarArgs args)
    {
        if (args.ElementsValue == 0)
        {
            return;
        }

        if (args.Vertical)
        {
            DrawVerticalScrollBar(args);
        }
        else
        {
            DrawHorizontalScrollBar(args);
        }
    }

    /// <summary>
    /// Draws the toolbar button background and then the classic show/hide glyph over it. The
    /// classic show/hide button is drawn only when the themed background fails.
    /// </summary>
    public override void DrawShowHideButton(DrawShowHideButtonArgs args)
    {
        Rectangle rectangle = args.RectangleValue;
        if (rectangle.Width <= 0 || rectangle.Height <= 0)
        {
            return;
        }

        if (DrawToolBarButtonBackground(args.Canvas, rectangle, args.OwnerPaintManager.rightToLeftValue, args.ElementStateValue, false))
        {
            classicRenderer.DrawShowHideGlyph(args);
        }
        else
        {
            classicRenderer.DrawShowHideButton(args);
        }
    }

    /// <summary>
    /// Draws SPIN class parts 1 and 2 for the up and down rectangles through one shared handle. If
    /// either fails, the classic renderer repaints the control from the same args, including after
    /// the up part has already been drawn.
    /// </summary>
    public override void DrawUpDownButton(DrawUpDownButtonArgs args)
    {
        IntPtr theme = IntPtr.Zero;

        bool rtl = args.OwnerPaintManager.rightToLeftValue;
        try
        {
            if (!DrawThemePart(false, args.Canvas, args.UpRectangle, rtl, ThemePart.SpinUp, 5, ref theme, 1,
                (int)args.UpButtonStateValue))
            {
                classicRenderer.DrawUpDownButton(args);
                return;
            }

            if (!DrawThemePart(false, args.Canvas, args.DownRectangle, rtl, ThemePart.SpinDown, 5, ref theme, 2,
                (int)args.DownButtonStateValue))
            {
                classicRenderer.DrawUpDownButton(args);
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    public override DropDownButtonLocation DropDownButtonLocation => DropDownButtonLocation.InflateFixed3D;

    /// <summary>
    /// Maps a color request to a cache slot, a theme class, a part argument and a property id.
    /// Missing slots are filled from the theme, and when the theme has no value they are filled
    /// from a fixed color for HeaderHot or from the classic renderer. Glyph colors skip the cache
    /// entirely and come from system colors.
    /// </summary>
    public override Color GetThemeColor(ThemeColor themeColor, ElementState state)
    {
        int index, partindex;
        int stateindex = 0;
        int colorid;
        IntPtr theme;

        switch (themeColor)
        {
            case ThemeColor.HeaderGlyph:
            case ThemeColor.GroupHeaderGlyph:
            case ThemeColor.ToolBarButtonGlyph:
                if (SystemInformation.HighContrast)
                {
                    return SystemColors.Highlight;
                }

                if (state == ElementState.Disabled)
                {
                    return Color.FromArgb(150, SystemColors.GrayText);
                }

                return SystemColors.GrayText;

            case ThemeColor.Border:
                index = 0;
                partindex = 3;
                colorid = 3801;
                break;
            case ThemeColor.BorderFill:
                index = 1;
                partindex = 3;
                colorid = 3802;
                break;
            case ThemeColor.ButtonText:
                // The slot depends on the state, so state-specific fallback colors from the
                // classic renderer stay apart. For example, ButtonText with state value 2 uses
                // slot 4.
                index = 2 + (int)state;
                partindex = 0;
                stateindex = 1;
                colorid = 3803;
                break;
            case ThemeColor.HeaderText:
            case ThemeColor.GroupHeaderText:
                // Use header for both
                themeColor = ThemeColor.HeaderText;
                index = 6 + (int)state;
                partindex = 2;
                stateindex = 1;
                colorid = 3803;
                break;
            case ThemeColor.HeaderHot:
                index = 15;
                partindex = 2;
                stateindex = 1;
                colorid = 3823;
                break;
            default:
                index = 10 + (int)state;
                partindex = 2;
                stateindex = 1;
                colorid = 3803;
                break;
        }

        // The outer check lets a cache hit return without opening any theme handle.
        if (themeColors[index].IsEmpty)
        {
            theme = IntPtr.Zero;

            try
            {
                if (themeColors[index].IsEmpty)
                {
                    // Here partindex selects the theme class for OpenTheme: 3, 0 or 2.
                    if (OpenTheme(partindex, ref theme))
                    {
                        themeColors[index] = GetNativeThemeColor(theme, stateindex, 0, colorid);
                    }

                    if (themeColors[index].IsEmpty)
                    {
                        // When both the theme and the fallbacks give Empty, the slot stays Empty
                        // and the query is repeated on the next call.
                        if (themeColor == ThemeColor.HeaderHot)
                        {
                            themeColors[index] = Color.FromArgb(252, 194, 71);
                        }
                        else
                        {
                            // Get theme default by ElementState
                            themeColors[index] = classicRenderer.GetThemeColor(themeColor, state);
                        }
                    }
                }
            }
            finally
            {
                CloseTheme(theme);
            }
        }

        return themeColors[index];
    }

    public override int HeaderDropDownButtonWidth => classicRenderer.HeaderDropDownButtonWidth;

    public override Size HeaderButtonSize => classicRenderer.HeaderButtonSize;

    public override int HeaderSeparatorWidth => classicRenderer.HeaderSeparatorWidth;

    public override Size HeaderSplitButtonDropDownSize => new Size(17, 17);

    public override SortIndicatorAlignment SortIndicatorAlignment => classicRenderer.SortIndicatorAlignment;

    public override Size SortIndicatorSize => classicRenderer.SortIndicatorSize;

    /// <summary>
    /// Clears every cached color, the gripper sizes, the transparency flag and the header region,
    /// and resets the classic renderer. The next paint therefore queries the current system theme
    /// again.
    /// </summary>
    public override void SystemColorsChanged()
    {
        // Get new theme colors as needed
        Array.Clear(themeColors, 0, 16);
        hasTransparentImages = false;
        horizontalGripperSize = Size.Empty;
        verticalGripperSize = Size.Empty;
        classicRenderer.SystemColorsChanged();
        headerRegion = ThemeColorScheme.Invalid;
    }

    /// <summary>
    /// A theme change is handled as a full color reset.
    /// </summary>
    public override void SystemThemeChanged() => SystemColorsChanged();

    /// <summary>
    /// Draws the requested elements in order: left arrow, left track, thumb with gripper, right
    /// track, right arrow. All of them share one SCROLLBAR handle. On any failure the classic
    /// renderer repaints the whole scroll bar from the args and the method returns, so themed and
    /// classic parts are never mixed. The arrows use state ids offset by 8 and 12, so a left arrow
    /// in state 1 requests id 9.
    /// </summary>
    private void DrawHorizontalScrollBar(DrawScrollBarArgs args)
    {
        IntPtr theme = IntPtr.Zero;
        try
        {
            // Draw parts that are requested
            Graphics graphics = args.Canvas;
            if ((args.ElementsValue & ScrollBarElements.Arrow1) != 0)
            {
                Rectangle rectangle = args.Arrow1Rectangle;
                if (rectangle.Width > 0 && !DrawThemePart(false, graphics, args.Arrow1Rectangle,
                    false, ThemePart.ScrollArrow, 4, ref theme, 1, 8 + (int)args.ArrowState1Value))
                {
                    classicRenderer.DrawScrollBar(args);
                    return;
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Track1) != 0)
            {
                Rectangle rectangle = args.Track1Rectangle;
                // Tracks use part ids 4 and 5 with cacheBySize false and useBackColor true. A
                // plain track image is therefore drawn once and disposed rather than cached.
                if (rectangle.Width > 0 && !DrawThemePart(true, graphics, args.Track1Rectangle,
                    false, ThemePart.ScrollTrackLeft, 4, ref theme, 4, (int)args.TrackState1Value, false, true))
                {
                    classicRenderer.DrawScrollBar(args);
                    return;
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Thumb) != 0)
            {
                Rectangle rectangle = args.ThumbRectangle;
                if (rectangle.Width > 0)
                {
                    if (!DrawThemePart(true, graphics, rectangle, false, ThemePart.ScrollThumbHorizontal, 4, ref theme, 2,
                        (int)args.ThumbStateValue))
                    {
                        classicRenderer.DrawScrollBar(args);
                        return;
                    }

                    // Part 8's native size is read once and cached. OpenTheme reuses the handle
                    // that is already open, and 10x10 is assumed when the query fails.
                    if (horizontalGripperSize.Width == 0)
                    {
                        NativeMethods.ThemeSize themesize = new();
                        if (OpenTheme(4, ref theme) && NativeMethods.GetThemePartSize(theme, IntPtr.Zero,
                            8, 0, IntPtr.Zero, 1, out themesize) == 0)
                        {
                            horizontalGripperSize.Width = themesize.Width;
                            horizontalGripperSize.Height = themesize.Height;
                        }
                        else
                        {
                            horizontalGripperSize.Width = 10;
                            horizontalGripperSize.Height = 10;
                        }
                    }

                    // Only when large enough for themed gripper
                    if (rectangle.Width >= horizontalGripperSize.Width + 8 &&
                        rectangle.Height >= horizontalGripperSize.Height + 4)
                    {
                        // The gripper is drawn at its native size, centered on the thumb.
                        rectangle = PaintHelpers.CenterFitRectangle(rectangle, horizontalGripperSize);
                        if (!DrawThemePart(false, graphics, rectangle, false, ThemePart.ScrollGripperHorizontal, 4, ref theme,
                            8, (int)args.ThumbStateValue))
                        {
                            classicRenderer.DrawScrollBar(args);
                            return;
                        }
                    }
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Track2) != 0)
            {
                Rectangle rectangle = args.Track2Rectangle;
                if (rectangle.Width > 0 && !DrawThemePart(true, graphics, args.Track2Rectangle,
                    false, ThemePart.ScrollTrackRight, 4, ref theme, 5, (int)args.TrackState2Value, false, true))
                {
                    classicRenderer.DrawScrollBar(args);
                    return;
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Arrow2) != 0)
            {
                if (args.Arrow2Rectangle.Width > 0 && !DrawThemePart(false, graphics,
                    args.Arrow2Rectangle, false, ThemePart.ScrollArrow, 4, ref theme, 1,
                    12 + (int)args.ArrowState2Value))
                {
                    classicRenderer.DrawScrollBar(args);
                }
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    /// <summary>
    /// Mirrors the horizontal version but honors right-to-left. It uses arrow state offsets 0 and
    /// 4, track parts 6 and 7, thumb part 3 and gripper part 9, and its gripper padding is 4 across
    /// and 8 along the thumb's height.
    /// </summary>
    private void DrawVerticalScrollBar(DrawScrollBarArgs args)
    {
        IntPtr theme = IntPtr.Zero;
        bool rtl = args.OwnerPaintManager.rightToLeftValue;
        try
        {
            // Draw parts that are requested
            Graphics graphics = args.Canvas;
            if ((args.ElementsValue & ScrollBarElements.Arrow1) != 0)
            {
                Rectangle rectangle = args.Arrow1Rectangle;
                if (rectangle.Width > 0 && !DrawThemePart(false, graphics, args.Arrow1Rectangle, rtl,
                    ThemePart.ScrollArrow, 4, ref theme, 1, (int)args.ArrowState1Value))
                {
                    classicRenderer.DrawScrollBar(args);
                    return;
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Track1) != 0)
            {
                Rectangle rectangle = args.Track1Rectangle;
                if (rectangle.Width > 0 && !DrawThemePart(true, graphics, args.Track1Rectangle, rtl,
                    ThemePart.ScrollTrackTop, 4, ref theme, 6, (int)args.TrackState1Value, false, true))
                {
                    classicRenderer.DrawScrollBar(args);
                    return;
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Thumb) != 0)
            {
                Rectangle rectangle = args.ThumbRectangle;
                if (rectangle.Width > 0)
                {
                    if (!DrawThemePart(true, graphics, rectangle, rtl, ThemePart.ScrollThumbVertical, 4, ref theme, 3,
                        (int)args.ThumbStateValue))
                    {
                        classicRenderer.DrawScrollBar(args);
                        return;
                    }

                    if (verticalGripperSize.Width == 0)
                    {
                        NativeMethods.ThemeSize themesize = new();
                        if (OpenTheme(4, ref theme) && NativeMethods.GetThemePartSize(theme, IntPtr.Zero,
                            9, 0, IntPtr.Zero, 1, out themesize) == 0)
                        {
                            verticalGripperSize.Width = themesize.Width;
                            verticalGripperSize.Height = themesize.Height;
                        }
                        else
                        {
                            verticalGripperSize.Width = 10;
                            verticalGripperSize.Height = 10;
                        }
                    }

                    // Only when large enough for themed gripper
                    if (rectangle.Width >= verticalGripperSize.Width + 4 &&
                        rectangle.Height >= verticalGripperSize.Height + 8)
                    {
                        rectangle = PaintHelpers.CenterFitRectangle(rectangle, verticalGripperSize);
                        if (!DrawThemePart(false, graphics, rectangle, rtl, ThemePart.ScrollGripperVertical, 4, ref theme, 9,
                            (int)args.ThumbStateValue))
                        {
                            classicRenderer.DrawScrollBar(args);
                            return;
                        }
                    }
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Track2) != 0)
            {
                Rectangle rectangle = args.Track2Rectangle;
                if (rectangle.Width > 0 && !DrawThemePart(true, graphics, args.Track2Rectangle, rtl,
                    ThemePart.ScrollTrackBottom, 4, ref theme, 7, (int)args.TrackState2Value, false, true))
                {
                    classicRenderer.DrawScrollBar(args);
                    return;
                }
            }

            if ((args.ElementsValue & ScrollBarElements.Arrow2) != 0)
            {
                if (args.Arrow2Rectangle.Width > 0 && !DrawThemePart(false, graphics, args.Arrow2Rectangle,
                    rtl, ThemePart.ScrollArrow, 4, ref theme, 1, 4 + (int)args.ArrowState2Value))
                {
                    classicRenderer.DrawScrollBar(args);
                }
            }
        }
        finally
        {
            CloseTheme(theme);
        }
    }

    /// <summary>
    /// Shortcut that caches by size and does not use a background color.
    /// </summary>
    private bool DrawThemePart(bool queryPartSize, Graphics graphics, Rectangle bounds, bool rightToLeft, ThemePart part,
        int themeClass, ref IntPtr theme, int partId, int stateId)
    {
        return DrawThemePart(queryPartSize, graphics, bounds, rightToLeft, part, themeClass, ref theme, partId, stateId, true);
    }

    /// <summary>
    /// Shortcut that does not use a background color.
    /// </summary>
    private bool DrawThemePart(bool queryPartSize, Graphics graphics, Rectangle bounds, bool rightToLeft, ThemePart part,
        int themeClass, ref IntPtr theme, int partId, int stateId, bool cacheBySize)
    {
        return DrawThemePart(queryPartSize, graphics, bounds, rightToLeft, part, themeClass, ref theme, partId, stateId, cacheBySize, false);
    }

    /// <summary>
    /// Returns true after drawing an image, whether cached or freshly rendered. It returns false
    /// when the theme cannot be opened or rendering fails, which is the callers' signal to fall
    /// back. The handle is opened through the caller's ref variable so sibling parts can reuse it,
    /// and the caller closes it.
    /// </summary>
    private bool DrawThemePart(bool queryPartSize, Graphics graphics, Rectangle bounds, bool rightToLeft, ThemePart part, int themeClass,
        ref IntPtr theme, int partId, int stateId, bool cacheBySize, bool useBackColor)
    {
        // Zero-size bounds report success without drawing, so callers do not switch to the classic
        // renderer for invisible parts.
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return true;
        }

        // Key to use for shared cache access
        string key = ClassicRenderer.BuildKeyPrefix(part, stateId);

        // Retrieve enough size to cover requested size
        CachedImage image = FindImage(key, bounds.Width, queryPartSize, bounds.Height, cacheBySize);
        bool disposeImage = false;
        // The theme is opened only on a cache miss, so fully cached paints never touch the native
        // API.
        if (image is null && OpenTheme(themeClass, ref theme))
        {
            // Get native image
            bool imageCached = false;
            image = CreateThemeImage(queryPartSize, ref key, graphics, theme, partId, stateId, bounds.Width,
                bounds.Height, cacheBySize, ref imageCached, useBackColor);

            // If can't cache, need to dispose native image
            if (!imageCached)
            {
                disposeImage = true;
            }
        }

        if (image is not null)
        {
            // Mirrors the part by moving X to the right edge and drawing with a negative width.
            // For example, X=10 and Width=20 become X=30 and Width=-20.
            if (rightToLeft)
            {
                bounds.X += bounds.Width;
                bounds.Width = 0 - bounds.Width;
            }

            image.Draw(graphics, bounds);
            if (disposeImage)
            {
                image.GetImage().Dispose();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Shared background for header and show/hide buttons. A stuck button in state 0 or Hot adds 4
    /// to the state id. It uses its own TOOLBAR handle and closes it before returning.
    /// </summary>
    private bool DrawToolBarButtonBackground(Graphics graphics, Rectangle bounds, bool rightToLeft,
        ElementState state, bool stuck)
    {
        IntPtr theme = IntPtr.Zero;
        int id = (int)state;
        if (stuck)
        {
            if (state == 0 || state == ElementState.Hot)
            {
                id += 4;
            }
        }

        try
        {
            if (DrawThemePart(true, graphics, bounds, rightToLeft, ThemePart.ToolBarButton, 6, ref theme, 1, id))
            {
                return true;
            }
        }
        finally
        {
            CloseTheme(theme);
        }

        return false;
    }

    /// <summary>
    /// ThemedImage entries are stored under the unsized key, so that lookup is tried only once such
    /// images exist and the caller queries part size. Plain images are found only under the key
    /// extended with width and height, and only when cacheBySize is set.
    /// </summary>
    private CachedImage FindImage(string key, int width, bool checkTransparent, int height, bool cacheBySize)
    {
        if (hasTransparentImages)
        {
            // See if background bitmaps are cached
            if (checkTransparent)
            {
                if (classicRenderer.FindCachedImage(key) is CachedImage result)
                {
                    return result;
                }
            }
        }

        if (!cacheBySize)
        {
            return null;
        }

        key = ClassicRenderer.AppendKeyData(key, width, height);
        return classicRenderer.FindCachedImage(key) as CachedImage;
    }

    /// <summary>
    /// Renders a theme part into a new bitmap. When part size is queried and margins are available,
    /// the part is rendered at its native size, and the stretchable result becomes a ThemedImage
    /// with those margins. Otherwise a plain CachedImage is produced at the requested size.
    /// imageCached tells DrawThemePart whether the cache now owns the bitmap.
    /// </summary>
    private CachedImage CreateThemeImage(bool queryPartSize, ref string key, Graphics graphics, IntPtr theme, int partId,
        int stateIndex, int width, int height, bool cacheBySize, ref bool imageCached, bool useBackColor)
    {
        NativeMethods.Margins margins = default;
        int transparentColor = 0;
        string sizedKey = null;

        // transparentColor stays 0, meaning a plain image, unless part size is queried and both
        // the margins and the native size are available.
        if (queryPartSize && NativeMethods.GetThemeMargins(theme, IntPtr.Zero, partId, 0, 3601, IntPtr.Zero, out margins) == 0)
        {
            // First request to get size
            if (NativeMethods.GetThemeEnumValue(theme, partId, 0, 4004, out transparentColor) != 0)
            {
                // If the enum property cannot be read, mode 1 is assumed, and ThemedImage is
                // created with true for its flag.
                transparentColor = 1;
            }

            if (NativeMethods.GetThemePartSize(theme, IntPtr.Zero, partId, 0, IntPtr.Zero, 1, out NativeMethods.ThemeSize themesize) == 0)
            {
                // A native size that differs from the request is rendered once at native size and
                // reused. A cache entry keyed by that native size is returned directly if it
                // exists.
                if (width != themesize.Width || height != themesize.Height)
                {
                    if (cacheBySize)
                    {
                        sizedKey = ClassicRenderer.AppendKeyData(key, themesize.Width, themesize.Height);
                        if (classicRenderer.FindCachedImage(sizedKey) is CachedImage cachedImage)
                        {
                            imageCached = true;
                            return cachedImage;
                        }
                    }

                    width = themesize.Width;
                    height = themesize.Height;
                }
            }
            else
            {
                // Without a native size the margins are not used and the part is treated as a
                // plain image.
                transparentColor = 0;
            }
        }

        bool transparencyAdded = false;
        Color backColor = Color.Empty;
        Bitmap image = null;
        bool isPainted = false;
        Graphics g = null;
        IntPtr hdc = IntPtr.Zero;

        try
        {
            // Native state ids start at 1, so the zero-based state values from callers are shifted
            // here and in every other native call.
            transparencyAdded = NativeMethods.IsThemeBackgroundPartiallyTransparent(theme, partId, stateIndex + 1);

            // Get normal background color if showing transparency
            if (transparencyAdded)
            {
                if (useBackColor)
                {
                    // With useBackColor, a partially transparent part is drawn over the theme
                    // color with property id 3821. When that color is missing, the method falls
                    // back to alpha rendering.
                    backColor = GetNativeThemeColor(theme, partId, stateIndex, 3821);
                    if (backColor.IsEmpty)
                    {
                        useBackColor = false;
                    }
                }
            }

            if (transparencyAdded && !useBackColor)
            {
                // Partially transparent parts without a backing color get a 32-bit ARGB bitmap so
                // their real alpha survives. If PaintTransparentBackground fails, the same bitmap
                // is reused for direct painting.
                image = new(width, height, PixelFormat.Format32bppArgb);
                isPainted = PaintTransparentBackground(theme, partId, stateIndex, image, width, height);
            }

            if (!isPainted)
            {
                if (image is null)
                {
                    // Otherwise the bitmap matches the target Graphics and is painted directly
                    // through its device context.
                    image = new(width, height, graphics);
                }

                g = Graphics.FromImage(image);
                if (transparencyAdded)
                {
                    if (useBackColor)
                    {
                        g.Clear(backColor);
                    }
                }

                // Paint into graphics object
                hdc = g.GetHdc();
                NativeMethods.TextBounds rectangle = new()
                {
                    Right = width,
                    Bottom = height
                };
                // A nonzero result means the native call failed. The bitmap is discarded, and the
                // method returns null so the caller falls back to the classic renderer.
                if (NativeMethods.DrawThemeBackground(theme, hdc, partId, stateIndex + 1, ref rectangle, IntPtr.Zero) != 0)
                {
                    image.Dispose();
                    image = null;
                }
            }
        }
        finally
        {
            if (g is not null)
            {
                // The device context obtained from GetHdc must be released before the Graphics is
                // disposed.
                if (hdc != IntPtr.Zero)
                {
                    g.ReleaseHdc(hdc);
                }

                g.Dispose();
            }
        }

        if (image is null)
        {
            return null;
        }

        CachedImage result;
        // A plain image gets the size-extended key, preferring the native-size key computed
        // earlier. A ThemedImage keeps the unsized key, which is the key FindImage checks first.
        if (transparentColor == 0)
        {
            if (cacheBySize)
            {
                if (sizedKey is null)
                {
                    key = ClassicRenderer.AppendKeyData(key, width, height);
                }
                else
                {
                    key = sizedKey;
                }
            }

            result = new
            (
                image
            );
        }
        else
        {
            result = new ThemedImage(image, transparentColor == 1,
                margins.LeftWidth, margins.TopHeight,
                margins.RightWidth, margins.BottomHeight);
            // Enables the unsized-key lookup in FindImage from now on.
            hasTransparentImages = true;
        }

        // ThemedImage results are always cached, and plain results only when cacheBySize is set.
        // The value that GetOrAddCachedImage returns is the one used from here on.
        if (cacheBySize || transparentColor != 0)
        {
            // Save the theme image for re-use
            result = classicRenderer.GetOrAddCachedImage(key, result) as CachedImage;
            imageCached = true;
        }

        return result;
    }

    /// <summary>
    /// Renders the part into a top-down 32-bit DIB that is pre-filled with a marker value, then
    /// reads the pixels back. Pixels still equal to the marker were not touched and become fully
    /// transparent. Painted pixels whose alpha is zero get full alpha, and all other pixels keep
    /// the alpha the theme drew. The result is written into the ARGB bitmap. Returns false, leaving
    /// the bitmap unchanged, if a GDI step fails.
    /// </summary>
    private static bool PaintTransparentBackground(IntPtr theme, int partId, int stateIndex, Bitmap image, int width, int height)
    {
        Graphics g = null;
        IntPtr hdc = IntPtr.Zero;
        IntPtr compatibleDc = IntPtr.Zero;
        IntPtr memoryBitmap = IntPtr.Zero;
        IntPtr previousBitmap = IntPtr.Zero;

        int pixelCount = width * height;
        int[] pixels = null;
        bool isPainted = false;

        try
        {
            g = Graphics.FromImage(image);
            hdc = g.GetHdc();
            compatibleDc = NativeMethods.CreateCompatibleDC(hdc);
            if (compatibleDc != IntPtr.Zero)
            {
                NativeMethods.BitmapInfoHeader bitmapInfo = new();
                bitmapInfo.Size = 40;
                bitmapInfo.Width = width;
                bitmapInfo.Height = 0 - height;     // Top-down for fast copying
                bitmapInfo.Planes = 1;
                bitmapInfo.BitCount = 32;
                // Four bytes per pixel at 32 bits per pixel.
                bitmapInfo.SizeImage = pixelCount * 4;

                IntPtr bits = IntPtr.Zero;
                memoryBitmap = NativeMethods.CreateDIBSection(compatibleDc, ref bitmapInfo, 0, ref bits, IntPtr.Zero, 0);
                if (memoryBitmap != IntPtr.Zero)
                {
                    previousBitmap = NativeMethods.SelectObject(compatibleDc, memoryBitmap);

                    // Mark every pixel so unpainted ones can be recognized afterwards
                    pixels = ArrayHelper.Rent(pixelCount, false);
                    for (int i = 0; i < pixelCount; i++)
                    {
                        pixels[i] = 0x01000000;
                    }

                    NativeMethods.TextBounds rectangle = new();
                    rectangle.Right = width;
                    rectangle.Bottom = height;
                    // Loads the marker into the DIB before the theme draws over it, so unpainted
                    // pixels can be recognized afterwards.
                    NativeMethods.SetDIBits(compatibleDc, memoryBitmap, 0, height, pixels, ref bitmapInfo, 0);
                    if (NativeMethods.DrawThemeBackground(theme, compatibleDc, partId, stateIndex + 1, ref rectangle, IntPtr.Zero) == 0)
                    {
                        // Transfer drawn pixels back
                        NativeMethods.GetDIBits(compatibleDc, memoryBitmap, 0, height, pixels, ref bitmapInfo, 0);

                        isPainted = true;
                    }
                }
            }
        }
        finally
        {
            // Cleanup runs in reverse order of creation: restore the previous bitmap, delete the
            // DIB, delete the DC, then release the HDC and dispose the Graphics. Everything is
            // nested under the Graphics check because nothing else exists if FromImage failed.
            if (g is not null)
            {
                if (compatibleDc != IntPtr.Zero)
                {
                    if (memoryBitmap != IntPtr.Zero)
                    {
                        if (previousBitmap != IntPtr.Zero)
                        {
                            NativeMethods.SelectObject(compatibleDc, previousBitmap);
                        }

                        NativeMethods.DeleteObject(memoryBitmap);
                    }

                    NativeMethods.DeleteDC(compatibleDc);
                }

                if (hdc != IntPtr.Zero)
                {
                    g.ReleaseHdc(hdc);
                }

                g.Dispose();
            }
        }

        if (isPainted)
        {
            // Need to transfer our pixels to the final image
            BitmapData data = null;
            try
            {
                data = image.LockBits(new Rectangle(0, 0, width, height),
                    ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int i = 0; i < pixelCount; i++)
                {
                    // For example, the marker becomes 0, 0x00336699 becomes 0xFF336699, and
                    // 0x80FFFFFF is kept as it is.
                    if (pixels[i] == 0x01000000)
                    {
                        // Pixel wasn't painted
                        pixels[i] = 0;
                    }
                    else if ((pixels[i] & unchecked((int)0xFF000000)) == 0)
                    {
                        // Transfer color value, but repair missing alpha channel
                        pixels[i] |= unchecked((int)0xFF000000);
                    }
                }

                // Copies pixelCount ints contiguously from Scan0. This relies on each row being
                // exactly width times 4 bytes, which holds for 32 bits per pixel.
                Marshal.Copy(pixels, 0, data.Scan0, pixelCount);
            }
            finally
            {
                if (data is not null)
                {
                    image.UnlockBits(data);
                }
            }

            // The rented buffer is returned only after its pixels have been copied into the
            // bitmap.
            ArrayHelper.Return(pixels);
        }

        return isPainted;
    }

    /// <summary>
    /// Returns Color.Empty when the native query fails, and callers use that as their signal to
    /// fall back. A color with alpha below 255 is returned as it is. Opaque pure black and pure
    /// white are replaced by Color.Black and Color.White, and any other color is returned
    /// unchanged.
    /// </summary>
    private static Color GetNativeThemeColor(IntPtr theme, int partId, int stateIndex, int propertyId)
    {
        int colorResult;

        if (NativeMethods.GetThemeColor(theme, partId, stateIndex + 1, propertyId, out colorResult) != 0)
        {
            return Color.Empty;
        }

        Color result = ColorTranslator.FromWin32(colorResult);

        if (result.A < 255)
        {
            return result;
        }

        colorResult = result.ToArgb();
        return colorResult is unchecked((int)0xFF000000) ? Color.Black : colorResult is unchecked((int)0xFFFFFFFF) ? Color.White : result;
    }

    /// <summary>
    /// A handle that is already open is reused as it is, whatever class is now requested. Callers
    /// sharing one handle therefore stay within one class. Classes 0 to 5 map to the names below,
    /// any other value opens TOOLBAR (callers pass 6), and the theme is opened without a window
    /// handle. Returns false when the theme cannot be opened.
    /// </summary>
    private static bool OpenTheme(int themeClass, ref IntPtr theme)
    {
        if (theme != IntPtr.Zero)
        {
            return true;
        }

        string pszClassList;
        switch (themeClass)
        {
            case 0:
                pszClassList = "BUTTON";
                break;
            case 1:
                pszClassList = "COMBOBOX";
                break;
            case 2:
                pszClassList = "HEADER";
                break;
            case 3:
                pszClassList = "LISTBOX";
                break;
            case 4:
                pszClassList = "SCROLLBAR";
                break;
            case 5:
                pszClassList = "SPIN";
                break;
            default:
                pszClassList = "TOOLBAR";
                break;
        }

        theme = NativeMethods.OpenThemeData(IntPtr.Zero, pszClassList);
        return theme != IntPtr.Zero;
    }

    /// <summary>
    /// Accepts a zero handle, so callers can call it unconditionally in finally blocks. The
    /// caller's variable is not reset, so a handle must not be used after it has been closed here.
    /// </summary>
    private static void CloseTheme(IntPtr theme)
    {
        if (theme != IntPtr.Zero)
        {
            NativeMethods.CloseThemeData(theme);
        }
    }
}
