/*
 * Static GDI+ painting helpers that work only on their arguments and keep no state of their own.
 * The four border-segment methods each add one edge and one corner arc to a GraphicsPath; called
 * top, right, bottom, left, they trace one clockwise outline with some corners rounded.
 * DrawImageWithRenderMethod resolves a render method and sends the image to a direct DrawImage
 * call, DrawThumbnailImage or DrawTiledImage, using CenterFitRectangle and MirrorRenderMethod for
 * placement. FormatTabStops uses ParseTabStops and returns the tab stops as normalized text. GDI+
 * and GDI objects created here are released in finally blocks, while brushes and pens taken from
 * the PaintManager caches are left to their owner.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Has no fields, so calls do not depend on each other and may come in any order.
	/// </summary>
	internal static class PaintHelpers
    {
		/// <summary>
		/// Adds the bottom edge, running right to left, then the bottom-left arc when radius is
		/// nonzero. Corners next to the side named by side stay square: with Left the line reaches
		/// left itself and the method returns without an arc, with Right it starts at right, and
		/// with Top both ends are pulled in by radius. Any other side adds no line, only the arc.
		/// </summary>
		internal static void AddBottomBorderSegment(System.Drawing.Drawing2D.GraphicsPath path, int left, int right, int bottom, int radius, int diameter, Side side)
		{
			switch (side)
			{
				case Almelix.WinForms.Drawing.Side.Left:
				{
					path.AddLine(right - radius, bottom, left, bottom);
					return;
				}
				case Almelix.WinForms.Drawing.Side.Top:
				{
					path.AddLine(right - radius, bottom, left + radius, bottom);
					break;
				}
				case Almelix.WinForms.Drawing.Side.Right:
				{
					path.AddLine(right, bottom, left + radius, bottom);
					break;
				}
			}
			if (radius != 0)
			{
				// The arc's box is a diameter-sized square in the bottom-left corner; sweeping
				// from 90 to 180 degrees it runs from the bottom edge up to the left edge, where
				// the left segment continues.
				path.AddArc(left, bottom - diameter, diameter, diameter, 90F, 90F);
			}
		}

		/// <summary>
		/// Adds the left edge, running bottom to top, then the top-left arc. With Top the line
		/// reaches top and the method returns with no arc, with Bottom it starts at bottom, and
		/// with Right both ends are pulled in by radius; any other side adds only the arc.
		/// </summary>
		internal static void AddLeftBorderSegment(System.Drawing.Drawing2D.GraphicsPath path, int left, int top, int bottom, int radius, int diameter, Side side)
		{
			switch (side)
			{
				case Almelix.WinForms.Drawing.Side.Top:
				{
					path.AddLine(left, bottom - radius, left, top);
					return;
				}
				case Almelix.WinForms.Drawing.Side.Right:
				{
					path.AddLine(left, bottom - radius, left, top + radius);
					break;
				}
				case Almelix.WinForms.Drawing.Side.Bottom:
				{
					path.AddLine(left, bottom, left, top + radius);
					break;
				}
			}
			if (radius != 0)
			{
				// Sweeps from 180 degrees (left edge) to 270 degrees (top edge) inside the
				// top-left square, joining the top segment.
				path.AddArc(left, top, diameter, diameter, 180F, 90F);
			}
		}

		/// <summary>
		/// Adds the right edge, running top to bottom, then the bottom-right arc. With Bottom the
		/// line reaches bottom and the method returns with no arc, with Top it starts at top, and
		/// with Left both ends are pulled in by radius; any other side adds only the arc.
		/// </summary>
		internal static void AddRightBorderSegment(System.Drawing.Drawing2D.GraphicsPath path, int top, int right, int bottom, int radius, int diameter, Side side)
		{
			switch (side)
			{
				case Almelix.WinForms.Drawing.Side.Left:
				{
					path.AddLine(right, top + radius, right, bottom - radius);
					break;
				}
				case Almelix.WinForms.Drawing.Side.Top:
				{
					path.AddLine(right, top, right, bottom - radius);
					break;
				}
				case Almelix.WinForms.Drawing.Side.Bottom:
				{
					path.AddLine(right, top + radius, right, bottom);
					return;
				}
			}
			if (radius != 0)
			{
				// Sweeps from 0 degrees (right edge) to 90 degrees (bottom edge) inside the
				// bottom-right square, joining the bottom segment.
				path.AddArc(right - diameter, bottom - diameter, diameter, diameter, 0F, 90F);
			}
		}

		/// <summary>
		/// Adds the top edge, running left to right, then the top-right arc. With Right the line
		/// starts at left + radius, reaches right, and the method returns with no arc; with Left it
		/// starts at left; with Bottom both ends are pulled in by radius; any other side adds only
		/// the arc.
		/// </summary>
		internal static void AddTopBorderSegment(System.Drawing.Drawing2D.GraphicsPath path, int left, int top, int right, int radius, int diameter, Side side)
		{
			switch (side)
			{
				case Almelix.WinForms.Drawing.Side.Left:
				{
					path.AddLine(left, top, right - radius, top);
					break;
				}
				case Almelix.WinForms.Drawing.Side.Right:
				{
					path.AddLine(left + radius, top, right, top);
					return;
				}
				case Almelix.WinForms.Drawing.Side.Bottom:
				{
					path.AddLine(left + radius, top, right - radius, top);
					break;
				}
			}
			if (radius != 0)
			{
				// Sweeps from 270 degrees (top edge) to 360 degrees (right edge) inside the
				// top-right square, joining the right segment.
				path.AddArc(right - diameter, top, diameter, diameter, 270F, 90F);
			}
		}

        /// <summary>
        /// Disabled is checked first, so it wins even for the hot element. Any other element than
        /// hotElement gets Normal, whatever state was passed; only the hot element takes hotState.
        /// </summary>
        internal static ElementState ResolveElementState(ElementState state, ListElement element, ListElement hotElement, ElementState hotState)
		{
			if (state == ElementState.Disabled)
			{
				return ElementState.Disabled;
			}
			if (hotElement != element)
			{
				return ElementState.Normal;
			}
			return hotState;
		}

		/// <summary>
		/// Draws a box with a 3D look from two frames offset by depth: an optional lower frame and
		/// an upper frame painted after it, so the upper one lies on top. Each frame is a filled
		/// strip in color, a filled side strip in edgeColor, a front face in faceColor and an
		/// outline in edgeColor. Brushes and pens come from the paintManager caches and are not
		/// disposed here; only the GraphicsPath is.
		/// </summary>
		internal static void DrawBeveledFrame(PaintManager paintManager, Graphics graphics, ref Rectangle bounds, int depth, Color color, bool rightToLeft, bool drawLowerFrame)
		{
			HslColor hslColor;
			Color faceColor;
			Color edgeColor;
			Brush brush;
            
			hslColor = new HslColor(color);
			// Very dark or very light colours step their luminance down by 60 twice, the rest by
			// 18 twice. Luminance 200 gives a face at 182 and an edge at 164; luminance 320 gives
			// 260 and 200. The alpha of color is put back on both results.
			if (hslColor.GetLuminance() < 60 || hslColor.GetLuminance() > 300)
			{
                hslColor.SetLuminance(hslColor.GetLuminance() - 60);
				faceColor = Color.FromArgb(color.A, HslColor.ToColor(hslColor));
                hslColor.SetLuminance(hslColor.GetLuminance() - 60);
				edgeColor = Color.FromArgb(color.A, HslColor.ToColor(hslColor));
			}
			else
			{
                hslColor.SetLuminance(hslColor.GetLuminance() - 18);
				faceColor = Color.FromArgb(color.A, HslColor.ToColor(hslColor));
                hslColor.SetLuminance(hslColor.GetLuminance() - 18);
				edgeColor = Color.FromArgb(color.A, HslColor.ToColor(hslColor));
			}
			int x = bounds.X;
			int right = bounds.Right;
			int y = bounds.Y;
			int bottom = bounds.Bottom;
			// Width and height of the front rectangle. With bounds 20 by 20 and depth 3 both are
			// 16, so DrawRectangle covers 17 pixels and the depth strip takes the rest.
			int innerWidth = bounds.Width - depth - 1;
			int innerHeight = bounds.Height - depth - 1;
			System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
			try
			{
				// One array is reused for every polygon and polyline, and the path is reset after
				// each fill so the next polygon does not add to the last one.
				Point[] pointArray = new Point[4];
				if (drawLowerFrame)
				{
					// The lower frame's bottom strip sits under the front face; in right-to-left
					// mode its points swap ends so the strip slants the other way.
					if (!rightToLeft)
					{
						pointArray[0] = new Point(x, bottom - 1);
						pointArray[1] = new Point(x + depth, bottom - depth);
						pointArray[2] = new Point(right - 2, bottom - depth);
						pointArray[3] = new Point(right - depth - 2, bottom - 1);
					}
					else
					{
						pointArray[0] = new Point(x + 2, bottom - depth);
						pointArray[1] = new Point(right - depth, bottom - depth);
						pointArray[2] = new Point(right - 1, bottom - 1);
						pointArray[3] = new Point(x + depth + 1, bottom - 1);
					}
					graphicsPath.AddPolygon(pointArray);
					brush = paintManager.SolidBrushFromCache(color);
					graphics.FillPath(brush, graphicsPath);
					graphicsPath.Reset();
					// Side strip of the lower frame: on the left edge in left-to-right mode and on
					// the right edge in right-to-left mode.
					if (!rightToLeft)
					{
						pointArray[0] = new Point(x + 1, y + depth);
						pointArray[1] = new Point(x + depth, y);
						pointArray[2] = new Point(x + depth, bottom - depth - 2);
						pointArray[3] = new Point(x + 1, bottom - 2);
					}
					else
					{
						pointArray[0] = new Point(right - depth, y + 1);
						pointArray[1] = new Point(right - 1, y + depth);
						pointArray[2] = new Point(right - 1, bottom - 2);
						pointArray[3] = new Point(right - depth, bottom - depth - 1);
					}
					graphicsPath.AddPolygon(pointArray);
					brush = paintManager.SolidBrushFromCache(edgeColor);
					graphics.FillPath(brush, graphicsPath);
					graphicsPath.Reset();
					brush = paintManager.SolidBrushFromCache(faceColor);
					if (!rightToLeft)
					{
						// The lower front face is moved right by depth in left-to-right mode, so
						// the two frames are offset from each other.
						graphics.FillRectangle(brush, x + depth + 1, y + 1, innerWidth - 1, innerHeight - 1);
					}
					else
					{
						graphics.FillRectangle(brush, x + 1, y + 1, innerWidth - 1, innerHeight - 1);
					}
					Pen pen = paintManager.PenFromCache(edgeColor);
					if (!rightToLeft)
					{
						graphics.DrawRectangle(pen, x + depth, y, innerWidth, innerHeight);
						pointArray[0] = new Point(x + depth - 1, y + 1);
						pointArray[1] = new Point(x, y + depth);
						pointArray[2] = new Point(x, bottom - 1);
						pointArray[3] = new Point(right - 1 - depth, bottom - 1);
						graphics.DrawLines(pen, pointArray);
						graphics.DrawLine(pen, x + 1, bottom - 2, x + depth - 1, bottom - depth);
						graphics.DrawLine(pen, right - depth, bottom - 2, right - 2, bottom - depth);
					}
					else
					{
						graphics.DrawRectangle(pen, x, y, innerWidth, innerHeight);
						pointArray[0] = new Point(right - depth, y + 1);
						pointArray[1] = new Point(right - 1, y + depth);
						pointArray[2] = new Point(right - 1, bottom - 1);
						pointArray[3] = new Point(x + depth, bottom - 1);
						graphics.DrawLines(pen, pointArray);
						graphics.DrawLine(pen, x + 1, bottom - depth, x + depth - 1, bottom - 2);
						graphics.DrawLine(pen, right - depth, bottom - depth, right - 2, bottom - 2);
					}
					// Cuts the alpha of all three colours to 60 percent before the upper frame is
					// painted; 255 becomes 153. Only done after the lower frame is drawn, so the
					// upper frame is more transparent only when both are shown.
					color = Color.FromArgb((int)((float)color.A * 0.6F), color.R, color.G, color.B);
					faceColor = Color.FromArgb((int)((float)faceColor.A * 0.6F), faceColor.R, faceColor.G, faceColor.B);
					edgeColor = Color.FromArgb((int)((float)edgeColor.A * 0.6F), edgeColor.R, edgeColor.G, edgeColor.B);
				}
				// Upper frame's top strip, filled with color, across the top of the bounds.
				if (!rightToLeft)
				{
					pointArray[0] = new Point(x, y + depth);
					pointArray[1] = new Point(x + depth, y + 1);
					pointArray[2] = new Point(right - 2, y + 1);
					pointArray[3] = new Point(right - depth - 2, y + depth);
				}
				else
				{
					pointArray[0] = new Point(x + 2, y + 1);
					pointArray[1] = new Point(x + depth + 1, y + depth);
					pointArray[2] = new Point(right - 1, y + depth);
					pointArray[3] = new Point(right - depth, y + 1);
				}
				graphicsPath.AddPolygon(pointArray);
				brush = paintManager.SolidBrushFromCache(color);
				graphics.FillPath(brush, graphicsPath);
				graphicsPath.Reset();
				// Side strip of the upper frame, on the right edge in left-to-right mode and on
				// the left edge in right-to-left mode, the opposite side from the lower frame.
				if (!rightToLeft)
				{
					pointArray[0] = new Point(right - depth, y + depth);
					pointArray[1] = new Point(right - 1, y);
					pointArray[2] = new Point(right - 1, bottom - depth - 2);
					pointArray[3] = new Point(right - depth, bottom - 2);
				}
				else
				{
					pointArray[0] = new Point(x + 1, y + 1);
					pointArray[1] = new Point(x + depth, y + depth + 1);
					pointArray[2] = new Point(x + depth, bottom - 1);
					pointArray[3] = new Point(x + 1, bottom - depth - 1);
				}
				graphicsPath.AddPolygon(pointArray);
				brush = paintManager.SolidBrushFromCache(edgeColor);
				graphics.FillPath(brush, graphicsPath);
				graphicsPath.Reset();
				brush = paintManager.SolidBrushFromCache(faceColor);
				if (!rightToLeft)
				{
					// The upper front face is moved down by depth, so it sits under the top strip.
					graphics.FillRectangle(brush, x + 1, y + depth + 1, innerWidth - 1, innerHeight - 1);
				}
				else
				{
					graphics.FillRectangle(brush, x + depth + 1, y + depth + 1, innerWidth - 1, innerHeight - 1);
				}
				Pen pen1 = paintManager.PenFromCache(edgeColor);
				if (!rightToLeft)
				{
					graphics.DrawRectangle(pen1, x, y + depth, innerWidth, innerHeight);
					pointArray[0] = new Point(x + 1, y + depth - 1);
					pointArray[1] = new Point(x + depth, y);
					pointArray[2] = new Point(right - 1, y);
					pointArray[3] = new Point(right - 1, bottom - depth - 1);
					graphics.DrawLines(pen1, pointArray);
					graphics.DrawLine(pen1, right - depth, y + depth - 1, right - 2, y + 1);
					graphics.DrawLine(pen1, right - depth, bottom - 2, right - 2, bottom - depth);
				}
				else
				{
					graphics.DrawRectangle(pen1, x + depth, y + depth, innerWidth, innerHeight);
					pointArray[0] = new Point(right - 2, y + depth - 1);
					pointArray[1] = new Point(right - depth - 1, y);
					pointArray[2] = new Point(x, y);
					pointArray[3] = new Point(x, bottom - depth - 1);
					graphics.DrawLines(pen1, pointArray);
					graphics.DrawLine(pen1, x + 1, y + 1, x + depth - 1, y + depth - 1);
					graphics.DrawLine(pen1, x + 1, bottom - depth, x + depth - 1, bottom - 2);
				}
			}
			finally
			{
				if (graphicsPath != null)
				{
					graphicsPath.Dispose();
				}
			}
		}

		/// <summary>
		/// A Disabled header button overrides the row state; any other button state goes through
		/// ResolveElementState. Stuck is passed on as a flag, and the drawing is left to
		/// paintManager.DispatchDrawHeaderButton.
		/// </summary>
		internal static void DrawHeaderButton(PaintManager paintManager, Graphics graphics, ref Rectangle bounds, HeaderButton button, ElementState state, ListElement element, ListElement hotElement, ElementState hotState)
		{
			ElementState elementState;
			if (button.state == Almelix.WinForms.Common.HeaderButtonState.Disabled)
			{
				elementState = ElementState.Disabled;
			}
			else
			{
				elementState = PaintHelpers.ResolveElementState(state, element, hotElement, hotState);
			}
			DrawToolBarButtonArgs drawToolBarButtonArg = new DrawToolBarButtonArgs(paintManager, graphics, bounds, elementState, button.state == Almelix.WinForms.Common.HeaderButtonState.Stuck, button.image);
			paintManager.DispatchDrawHeaderButton(drawToolBarButtonArg, false);
		}

		internal static void DrawRectangleBorder(Graphics graphics, ref Rectangle bounds, Pen pen)
		{
			// GDI+ DrawRectangle covers width + 1 by height + 1 pixels, so one is taken off each
			// size to keep the border inside bounds.
			graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
		}

		internal static int GetImageHeight(System.Drawing.Image image)
		{
			// A null image counts as zero height, so layout code can size around an optional image
			// without a check.
			return (image == null ? 0 : image.Height);
		}

		internal static int GetImageWidth(System.Drawing.Image image)
		{
			// A null image counts as zero width.
			return (image == null ? 0 : image.Width);
		}

		/// <summary>
		/// Returns a rectangle of the given size, capped to bounds, centred in bounds. Bounds
		/// (10,10,100,50) with size 40 by 20 gives x = max(10, (10+110-40)/2) = 40 and y = max(10,
		/// (10+60-20)/2) = 25, so 30 pixels are left on each side and 15 above and below. Math.Max
		/// keeps the corner from going above or left of bounds.
		/// </summary>
		internal static Rectangle CenterFitRectangle(Rectangle bounds, Size size)
		{
			Rectangle rectangle;
			int width = Math.Min(bounds.Width, size.Width);
			int height = Math.Min(bounds.Height, size.Height);
			rectangle = new Rectangle(Math.Max(bounds.X, (bounds.X + bounds.Right - width) / 2), Math.Max(bounds.Y, (bounds.Y + bounds.Bottom - height) / 2), width, height);
			return rectangle;
		}

        /// <summary>
        /// Parses a tab-stop string and writes it back in a fixed form: "5;10,20.5" gives "5; 10,
        /// 20.5" where the culture uses a dot. A zero first offset is dropped, so "0;20" gives
        /// "20". Returns null when ArgumentGuard.HasText rejects value.
        /// </summary>
        internal static string FormatTabStops(string value)
        {
            if (!ArgumentGuard.HasText(value))
            {
                return null;
            }
            StringFormat stringFormat = null;
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                try
                {
                    float firstTabOffset = 0F;
                    float[] tabStops = null;
                    PaintHelpers.ParseTabStops(value, ref firstTabOffset, ref tabStops);
                    // The parsed values are also applied to a StringFormat, so any value GDI+
                    // refuses fails here and takes the same error path as a value that does not
                    // parse.
                    stringFormat = new StringFormat(StringFormat.GenericDefault);
                    stringFormat.SetTabStops(firstTabOffset, tabStops);
                    System.Globalization.NumberFormatInfo numberFormat = ArgumentGuard.CurrentCulture.NumberFormat;
                    if (firstTabOffset != 0F)
                    {
                        stringBuilder.AppendFormat(numberFormat, "{0:0.##}", new object[] { firstTabOffset });
                        stringBuilder.Append("; ");
                    }
                    // "0.##" keeps at most two decimals and drops trailing zeros, so 10.50 is
                    // written as 10.5. ParseTabStops always fills at least one entry, because
                    // Split returns at least one part.
                    stringBuilder.AppendFormat(numberFormat, "{0:0.##}", new object[] { tabStops[0] });
                    for (int i = 1; i < (int)tabStops.Length; i++)
                    {
                        stringBuilder.Append(", ");
                        stringBuilder.AppendFormat(numberFormat, "{0:0.##}", new object[] { tabStops[i] });
                    }
                }
                catch (Exception exception)
                {
                    // Critical exceptions are rethrown as they are; all others are wrapped so the
                    // caller gets one exception type naming the text and the "value" parameter.
                    if (ArgumentGuard.IsCriticalException(exception))
                    {
                        throw;
                    }
                    throw new UnableToParseArgumentException(UnableToParseArgumentException.BuildMessage(value, exception), "value", exception);
                }
            }
            finally
            {
                if (stringFormat != null)
                {
                    stringFormat.Dispose();
                }
            }
            return stringBuilder.ToString();
        }
        
        /// <summary>
        /// Returns a new bitmap the size of source, with source drawn onto it and every pixel
        /// exactly equal to oldColor replaced by newColor; other colours are copied as they are.
        /// The new bitmap takes its resolution from graphics, and the caller owns it and must
        /// dispose it.
        /// </summary>
        internal static Bitmap RecolorBitmap(Graphics graphics, Bitmap source, Color oldColor, Color newColor)
        {
            Bitmap bitmap;
            Rectangle rectangle = new Rectangle(0, 0, source.Width, source.Height);
            ColorMap[] colorMap = new ColorMap[] { new ColorMap() };
            colorMap[0].OldColor = oldColor;
            colorMap[0].NewColor = newColor;
            Graphics graphic = null;
            System.Drawing.Imaging.ImageAttributes imageAttribute = null;
            try
            {
                bitmap = new Bitmap(rectangle.Width, rectangle.Height, graphics);
                graphic = Graphics.FromImage(bitmap);
                imageAttribute = new System.Drawing.Imaging.ImageAttributes();
                imageAttribute.SetRemapTable(colorMap, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                graphic.DrawImage(source, rectangle, 0, 0, rectangle.Width, rectangle.Height, GraphicsUnit.Pixel, imageAttribute);
            }
            finally
            {
                if (graphic != null)
                {
                    graphic.Dispose();
                }
                if (imageAttribute != null)
                {
                    imageAttribute.Dispose();
                }
            }
            return bitmap;
        }
        
        /// <summary>
        /// GDI+ multiplies a row vector by the matrix, so each of red, green and blue becomes
        /// 0.299R + 0.587G + 0.114B; a pure red pixel (255,0,0) becomes about (76,76,76). Alpha is
        /// kept. The caller owns the returned attributes.
        /// </summary>
        internal static System.Drawing.Imaging.ImageAttributes CreateGrayscaleAttributes()
        {
            System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix(new float[][] { 
                new float[]{0.299F, 0.299F, 0.299F, 0F, 0F}, 
                new float[]{0.587F, 0.587F, 0.587F, 0F, 0F}, 
                new float[]{0.114F, 0.114F, 0.114F, 0F, 0F}, 
                new float[]{0F, 0F, 0F, 1F, 0F}, 
                new float[]{0F, 0F, 0F, 0F, 1F}
            });
            System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
            attributes.SetColorMatrix(matrix);
            return attributes;
        }

		/// <summary>
		/// The matrix starts as identity; zeroing the three colour scales with no offset turns
		/// every colour black, and alpha is scaled to a quarter, so a fully opaque pixel ends with
		/// alpha near 64. The caller owns the returned attributes.
		/// </summary>
		internal static System.Drawing.Imaging.ImageAttributes CreateTransparencyAttributes()
		{
			System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix();
			System.Drawing.Imaging.ImageAttributes imageAttribute = new System.Drawing.Imaging.ImageAttributes();
			colorMatrix.Matrix00 = 0F;
			colorMatrix.Matrix11 = 0F;
			colorMatrix.Matrix22 = 0F;
			colorMatrix.Matrix33 = 0.25F;
			imageAttribute.SetColorMatrix(colorMatrix);
			return imageAttribute;
		}
        
        /// <summary>
        /// Marks the single character at index as underlined through FormattedTextBuilder, then
        /// draws the whole text as formatted text with the colour, font and format taken from
        /// style.
        /// </summary>
        internal static void DrawUnderlinedText(PaintManager paintManager, Graphics graphics, ref Rectangle bounds, TextStyle style, int index, string text)
        {
			FormattedTextBuilder formattedTextBuilder = new FormattedTextBuilder();
            formattedTextBuilder.Underline = true;
			string str = formattedTextBuilder.TagSubstring(text, index, 1);
			FormattedTextHelper.DrawText(paintManager, graphics, ref bounds, str, style.TextColor, style.Font, style.Format);
		}

		/// <summary>
		/// Fills a small downward triangle centred in bounds, moved one pixel right and down when
		/// pressed. Bounds (0,0,20,20) give centre (10,10) and the points (7,8), (14,8) and
		/// (10,12).
		/// </summary>
		internal static void FillDownArrow(Graphics graphics, ref Rectangle bounds, bool pressed, Brush brush)
		{
			int centerX = (bounds.X + bounds.Right) / 2;
			int centerY = (bounds.Y + bounds.Bottom) / 2;
			Point[] pointArray = new Point[3];
			if (pressed)
			{
				centerX++;
				centerY++;
			}
			if ((bounds.Width < 16 ? false : bounds.Height >= 16))
			{
				pointArray[0] = new Point(centerX - 3, centerY - 2);
				pointArray[1] = new Point(centerX + 4, centerY - 2);
				pointArray[2] = new Point(centerX, centerY + 2);
			}
			else
			{
				// Bounds under 16 in either direction use a smaller triangle, and bounds narrower
				// than 7 or shorter than 5 draw nothing.
				if ((bounds.Width < 7 ? true : bounds.Height < 5))
				{
					return;
				}
				pointArray[0] = new Point(centerX - 2, centerY - 1);
				pointArray[1] = new Point(centerX + 3, centerY - 1);
				pointArray[2] = new Point(centerX, centerY + 2);
			}
			graphics.FillPolygon(brush, pointArray);
		}
        
        internal static void DrawSunkenBorder(Graphics graphics, ref Rectangle bounds)
        {
            PaintHelpers.DrawTwoToneBorder(graphics, ref bounds, SystemPens.ControlDark, SystemPens.ControlLightLight);
        }

        /// <summary>
        /// Draws the left and top lines with topLeftPen and the right and bottom lines with
        /// bottomRightPen, all inside bounds. The top and bottom lines stop one pixel short of the
        /// right edge and start one pixel in from the left, so corners are not drawn twice. Bounds
        /// under 2 in either direction draw nothing.
        /// </summary>
        internal static void DrawTwoToneBorder(Graphics graphics, ref Rectangle bounds, Pen topLeftPen, Pen bottomRightPen)
		{
			if ((bounds.Width < 2 ? false : bounds.Height >= 2))
			{
				graphics.DrawLine(topLeftPen, bounds.X, bounds.Y, bounds.X, bounds.Bottom - 1);
				graphics.DrawLine(topLeftPen, bounds.X + 1, bounds.Y, bounds.Right - 2, bounds.Y);
				graphics.DrawLine(bottomRightPen, bounds.Right - 1, bounds.Y, bounds.Right - 1, bounds.Bottom - 1);
				graphics.DrawLine(bottomRightPen, bounds.X + 1, bounds.Bottom - 1, bounds.Right - 2, bounds.Bottom - 1);
			}
		}
        
        /// <summary>
        /// An image exactly the size of bounds is always drawn 1:1 here, whatever renderMethod
        /// says. Otherwise the method is resolved step by step and routed to scaling, stretching,
        /// aligning or tiling.
        /// </summary>
        internal static void DrawImageWithRenderMethod(Graphics graphics, System.Drawing.Image image, Rectangle bounds, ImageRenderMethod renderMethod, bool rightToLeft, System.Drawing.Imaging.ImageAttributes attributes)
        {
            int width = image.Width;
            int height = image.Height;
            int boundsWidth = bounds.Width;
            int boundsHeight = bounds.Height;
            if (width == boundsWidth && height == boundsHeight)
            {
                if (attributes == null)
                {
                    graphics.DrawImage(image, bounds, 0, 0, width, height, GraphicsUnit.Pixel);
                    return;
                }
                graphics.DrawImage(image, bounds, 0, 0, width, height, GraphicsUnit.Pixel, attributes);
                return;
            }
            // MiddleCenterBestFit becomes MiddleCenter when the image fits and BestFit when it
            // does not. Centred output is the same either way, so rightToLeft is cleared.
            if (renderMethod == ImageRenderMethod.MiddleCenterBestFit)
            {
                if ((width > boundsWidth ? false : height <= boundsHeight))
                {
                    renderMethod = ImageRenderMethod.MiddleCenter;
                    rightToLeft = false;
                }
                else
                {
                    renderMethod = ImageRenderMethod.BestFit;
                }
            }
            else if ((renderMethod != ImageRenderMethod.Tile ? false : width >= boundsWidth))
            {
                // A tile at least as large as the bounds in both directions covers them in one
                // copy, so tiling becomes a TopLeft draw; an image wider but shorter stays Tile.
                if (height >= boundsHeight)
                {
                    renderMethod = ImageRenderMethod.TopLeft;
                    rightToLeft = false;
                }
            }
            if (renderMethod == ImageRenderMethod.BestFit)
            {
                // Uses the smaller scale so the whole image fits, and may enlarge as well as
                // shrink. A 200 by 100 image in 50 by 50 scales by 0.25 to 50 by 25; a 10 by 10
                // image in 40 by 30 scales by 3 to 30 by 30.
                float scale = Math.Min((float)boundsWidth / (float)width, (float)boundsHeight / (float)height);
                boundsWidth = (int)((float)width * scale);
                boundsHeight = (int)((float)height * scale);
                // A very thin image can round to zero in one direction, such as 1000 by 1 in 50 by
                // 50 giving 50 by 0; it is then stretched over the full bounds.
                if (boundsWidth == 0 || boundsHeight == 0)
                {
                    boundsWidth = bounds.Width;
                    boundsHeight = bounds.Height;
                    renderMethod = ImageRenderMethod.Stretch;
                }
            }
            if (renderMethod == ImageRenderMethod.BestFit)
            {
                // Centres the scaled size in bounds. When scaling left the size unchanged the
                // image is drawn directly, otherwise through DrawThumbnailImage.
                bounds = PaintHelpers.CenterFitRectangle(bounds, new Size(boundsWidth, boundsHeight));
                if (width == boundsWidth && height == boundsHeight)
                {
                    if (attributes == null)
                    {
                        graphics.DrawImage(image, bounds, 0, 0, width, height, GraphicsUnit.Pixel);
                        return;
                    }
                    graphics.DrawImage(image, bounds, 0, 0, width, height, GraphicsUnit.Pixel, attributes);
                    return;
                }
                else
                {
                    Rectangle sourceRect = new Rectangle(0, 0, width, height);
                    PaintHelpers.DrawThumbnailImage(graphics, image, ref bounds, sourceRect, attributes);
                    return;
                }
            }
            else if (renderMethod == ImageRenderMethod.Stretch)
            {
                Rectangle stretchSourceRect = new Rectangle(0, 0, width, height);
                PaintHelpers.DrawThumbnailImage(graphics, image, ref bounds, stretchSourceRect, attributes);
                return;
            }
            else
            {
                if (renderMethod != ImageRenderMethod.Tile)
                {
                    // The image is cropped, not scaled: the drawn part is its top-left corner,
                    // capped to the bounds size.
                    width = Math.Min(width, boundsWidth);
                    height = Math.Min(height, boundsHeight);
                    Rectangle destRect = Rectangle.FromLTRB(0, 0, width, height);
                    // When the cropped part fills the bounds there is nothing to align, so it is
                    // placed at the bounds corner.
                    if (width == boundsWidth && height == boundsHeight)
                    {
                        destRect.Offset(bounds.X, bounds.Y);
                    }
                    else
                    {
                        if (rightToLeft)
                        {
                            // Right-to-left swaps left and right anchors, so TopLeft is drawn as
                            // TopRight; centred anchors stay the same.
                            renderMethod = PaintHelpers.MirrorRenderMethod(renderMethod);
                        }
                        switch (renderMethod)
                        {
                            case ImageRenderMethod.TopLeft:
                            case ImageRenderMethod.MiddleLeft:
                            case ImageRenderMethod.BottomLeft:
                                {
                                    destRect.X = destRect.X + bounds.X;
                                    break;
                                }
                            case ImageRenderMethod.TopCenter:
                            case ImageRenderMethod.MiddleCenter:
                            case ImageRenderMethod.BottomCenter:
                                {
                                    // Image 30 by 20 in bounds (100,50,40,40) with MiddleCenter: x
                                    // = 100 + (40-30)/2 = 105, and the next switch gives y = 50 +
                                    // (40-20)/2 = 60.
                                    destRect.X = destRect.X + (bounds.X + (boundsWidth - width) / 2);
                                    break;
                                }
                            case ImageRenderMethod.TopRight:
                            case ImageRenderMethod.MiddleRight:
                            case ImageRenderMethod.BottomRight:
                                {
                                    destRect.X = destRect.X + (bounds.Right - width);
                                    break;
                                }
                        }
                        switch (renderMethod)
                        {
                            case ImageRenderMethod.TopLeft:
                            case ImageRenderMethod.TopCenter:
                            case ImageRenderMethod.TopRight:
                                {
                                    destRect.Y = destRect.Y + bounds.Y;
                                    break;
                                }
                            case ImageRenderMethod.MiddleLeft:
                            case ImageRenderMethod.MiddleCenter:
                            case ImageRenderMethod.MiddleRight:
                                {
                                    destRect.Y = destRect.Y + (bounds.Y + (boundsHeight - height) / 2);
                                    break;
                                }
                            case ImageRenderMethod.BottomLeft:
                            case ImageRenderMethod.BottomCenter:
                            case ImageRenderMethod.BottomRight:
                                {
                                    destRect.Y = destRect.Y + (bounds.Bottom - height);
                                    break;
                                }
                        }
                    }
                    if (attributes == null)
                    {
                        graphics.DrawImage(image, destRect, 0, 0, width, height, GraphicsUnit.Pixel);
                        return;
                    }
                    graphics.DrawImage(image, destRect, 0, 0, width, height, GraphicsUnit.Pixel, attributes);
                    return;
                }
                else
                {
                    Rectangle tileSourceRect = new Rectangle(0, 0, width, height);
                    // Tiles the whole image over bounds, starting at the bounds corner.
                    PaintHelpers.DrawTiledImage(graphics, image, bounds, tileSourceRect, attributes);
                    return;
                }
            }
        }
        
        /// <summary>
        /// Copies sourceRect of image into a temporary bitmap, makes a thumbnail the absolute size
        /// of bounds and draws it. The bitmap, its Graphics and the thumbnail are all disposed
        /// here. Bounds is passed by reference but not changed.
        /// </summary>
        internal static void DrawThumbnailImage(Graphics graphics, System.Drawing.Image image, ref Rectangle bounds, Rectangle sourceRect, System.Drawing.Imaging.ImageAttributes attributes)
        {
            int width = Math.Abs(bounds.Width);
            int height = Math.Abs(bounds.Height);
            Bitmap bitmap = null;
            Graphics graphic = null;
            System.Drawing.Image thumbnail = null;
            try
            {
                bitmap = new Bitmap(sourceRect.Width, sourceRect.Height, graphics);
                graphic = Graphics.FromImage(bitmap);
                Rectangle rectangle = new Rectangle(0, 0, sourceRect.Width, sourceRect.Height);
                graphic.DrawImage(image, rectangle, sourceRect, GraphicsUnit.Pixel);
                thumbnail = bitmap.GetThumbnailImage(width, height, null, IntPtr.Zero);
                // Negative width or height cannot be drawn with DrawImage directly, so the
                // thumbnail is handed to DrawTiledImage, which flips it to fit.
                if ((bounds.Width < 0 ? false : bounds.Height >= 0))
                {
                    if (attributes == null)
                    {
                        graphics.DrawImage(thumbnail, bounds, 0, 0, width, height, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        graphics.DrawImage(thumbnail, bounds, 0, 0, width, height, GraphicsUnit.Pixel, attributes);
                    }
                }
                else
                {
                    rectangle = new Rectangle(0, 0, width, height);
                    PaintHelpers.DrawTiledImage(graphics, thumbnail, bounds, rectangle, attributes);
                }
            }
            finally
            {
                if (thumbnail != null)
                {
                    thumbnail.Dispose();
                }
                if (graphic != null)
                {
                    graphic.Dispose();
                }
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
            }
        }
        
		/// <summary>
		/// Tiles sourceRect of image over bounds with no image attributes; no thumbnail is made.
		/// </summary>
		internal static void DrawThumbnailImageDefault(Graphics graphics, System.Drawing.Image image, ref Rectangle bounds, Rectangle sourceRect)
		{
			PaintHelpers.DrawTiledImage(graphics, image, bounds, sourceRect, null);
		}

        /// <summary>
        /// Fills bounds with a TextureBrush made from sourceRect of image. A negative width or
        /// height is turned positive by moving the rectangle back by that amount and flipping the
        /// tiles in that direction: X 100 with width -40 becomes X 60 with width 40 and TileFlipX.
        /// Both negative give TileFlipXY.
        /// </summary>
        internal static void DrawTiledImage(Graphics graphics, System.Drawing.Image image, Rectangle bounds, Rectangle sourceRect, System.Drawing.Imaging.ImageAttributes attributes)
        {
            int x = bounds.X;
            int y = bounds.Y;
            int width = bounds.Width;
            int height = bounds.Height;
            System.Drawing.Drawing2D.WrapMode wrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
            if (width < 0)
            {
                bounds.X = bounds.X + width;
                width = 0 - width;
                bounds.Width = width;
                wrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
            }
            if (height < 0)
            {
                bounds.Y = bounds.Y + height;
                height = 0 - height;
                bounds.Height = height;
                wrapMode = wrapMode | System.Drawing.Drawing2D.WrapMode.TileFlipY;
            }
            TextureBrush textureBrush = null;
            try
            {
                // There is no TextureBrush constructor taking both a wrap mode and attributes, so
                // with attributes and flipping the brush is built with attributes and its WrapMode
                // set afterwards.
                if (wrapMode == System.Drawing.Drawing2D.WrapMode.Tile)
                {
                    textureBrush = new TextureBrush(image, sourceRect, attributes);
                }
                else if (attributes == null)
                {
                    textureBrush = new TextureBrush(image, wrapMode, sourceRect);
                }
                else
                {
                    textureBrush = new TextureBrush(image, sourceRect, attributes);
                    textureBrush.WrapMode = wrapMode;
                }
                // The brush origin uses the x and y read before any shift, so tiles start at the
                // original corner even when the filled area was moved left or up.
                textureBrush.TranslateTransform((float)x, (float)y);
                graphics.FillRectangle(textureBrush, bounds);
            }
            finally
            {
                if (textureBrush != null)
                {
                    textureBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Light top and left with dark right and bottom, the reverse of DrawSunkenBorder.
        /// </summary>
        internal static void DrawRaisedBorder(Graphics graphics, ref Rectangle bounds)
        {
            PaintHelpers.DrawTwoToneBorder(graphics, ref bounds, SystemPens.ControlLightLight, SystemPens.ControlDark);
        }
        
        /// <summary>
        /// Paints either or both rectangles with a pattern brush through GDI. The device context
        /// comes from graphics when one is given and from windowHandle otherwise, and the finally
        /// block releases it the same way. Bounds are in device-context coordinates.
        /// </summary>
        internal static void DrawDitheredRegions(Graphics graphics, IntPtr windowHandle, bool drawFirst, bool drawSecond, ref Rectangle firstBounds, ref Rectangle secondBounds)
        {
            // Bits for the 8 by 8, one-bit-per-pixel pattern bitmap made below.
            short[] numArray = new short[] { 21845, -21846, 21845, -21846, 21845, -21846, 21845, -21846 };
            IntPtr deviceContext = IntPtr.Zero;
            IntPtr brushHandle = IntPtr.Zero;
            IntPtr bitmapHandle = IntPtr.Zero;
            IntPtr previousObject = IntPtr.Zero;
            try
            {
                if (graphics == null)
                {
                    deviceContext = NativeMethods.GetDCEx(windowHandle, IntPtr.Zero, 1026);
                }
                else
                {
                    deviceContext = graphics.GetHdc();
                }
                bitmapHandle = NativeMethods.CreateBitmap(8, 8, 1, 1, numArray);
                // The brush fields are passed to CreateBrushIndirect as set, with the pattern
                // bitmap as the hatch.
                NativeMethods.LogicalBrush brush = new NativeMethods.LogicalBrush();
                brush.Style = 3;
                brush.Color = 0;
                brush.Hatch = bitmapHandle;
                brushHandle = NativeMethods.CreateBrushIndirect(ref brush);
                previousObject = NativeMethods.SelectObject(deviceContext, brushHandle);
                if (drawFirst)
                {
                    // Each rectangle is painted with the selected brush and the raster operation
                    // given here; a region whose flag is false is skipped.
                    NativeMethods.PatBlt(deviceContext, firstBounds.X, firstBounds.Y, firstBounds.Width, firstBounds.Height, 5898313);
                }
                if (drawSecond)
                {
                    NativeMethods.PatBlt(deviceContext, secondBounds.X, secondBounds.Y, secondBounds.Width, secondBounds.Height, 5898313);
                }
            }
            finally
            {
                if (bitmapHandle != IntPtr.Zero)
                {
                    NativeMethods.DeleteObject(bitmapHandle);
                }
                // The earlier object is selected back before the brush is deleted, because a GDI
                // object still selected into a device context should not be deleted.
                if (previousObject != IntPtr.Zero)
                {
                    NativeMethods.SelectObject(deviceContext, previousObject);
                }
                if (brushHandle != IntPtr.Zero)
                {
                    NativeMethods.DeleteObject(brushHandle);
                }
                if (deviceContext != IntPtr.Zero)
                {
                    if (graphics == null)
                    {
                        NativeMethods.ReleaseDC(windowHandle, deviceContext);
                    }
                    else
                    {
                        graphics.ReleaseHdc(deviceContext);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fills a triangle 11 pixels wide, pointing up when up is true and down otherwise, centred
        /// in bounds. Bounds narrower than 9 or shorter than 5 draw nothing; there is no pressed
        /// offset.
        /// </summary>
        internal static void FillSmallUpArrow(Graphics graphics, ref Rectangle bounds, bool up, Brush brush)
        {
            if ((bounds.Width < 9 ? true : bounds.Height < 5))
            {
                return;
            }
            int centerX = (bounds.X + bounds.Right) / 2;
            int centerY = (bounds.Y + bounds.Bottom) / 2;
            Point[] pointArray = new Point[3];
            if (up)
            {
                pointArray[0] = new Point(centerX - 5, centerY + 3);
                pointArray[1] = new Point(centerX + 6, centerY + 3);
                pointArray[2] = new Point(centerX, centerY - 3);
            }
            else
            {
                pointArray[0] = new Point(centerX - 4, centerY - 2);
                pointArray[1] = new Point(centerX + 5, centerY - 2);
                pointArray[2] = new Point(centerX, centerY + 3);
            }
            graphics.FillPolygon(brush, pointArray);
        }
        
        /// <summary>
        /// Upward triangle built like FillDownArrow: moved one pixel right and down when pressed,
        /// smaller under 16 pixels in either direction, and nothing drawn under 7 wide or 5 high.
        /// </summary>
        internal static void FillUpArrow(Graphics graphics, ref Rectangle bounds, bool pressed, Brush brush)
        {
            int centerX = (bounds.X + bounds.Right) / 2;
            int centerY = (bounds.Y + bounds.Bottom) / 2;
            Point[] pointArray = new Point[3];
            if (pressed)
            {
                centerX++;
                centerY++;
            }
            if ((bounds.Width < 16 ? false : bounds.Height >= 16))
            {
                pointArray[0] = new Point(centerX - 4, centerY + 2);
                pointArray[1] = new Point(centerX + 5, centerY + 2);
                pointArray[2] = new Point(centerX, centerY - 3);
            }
            else
            {
                if ((bounds.Width < 7 ? true : bounds.Height < 5))
                {
                    return;
                }
                pointArray[0] = new Point(centerX - 3, centerY + 2);
                pointArray[1] = new Point(centerX + 4, centerY + 2);
                pointArray[2] = new Point(centerX, centerY - 2);
            }
            graphics.FillPolygon(brush, pointArray);
        }

        /// <summary>
        /// DoubleLine takes 3 pixels and DoubleSolid 2; every other style counts as 1.
        /// </summary>
        internal static int GetLineThickness(LineStyle style)
        {
			switch (style)
			{
				case LineStyle.DoubleLine:
				{
					return 3;
				}
				case LineStyle.DoubleSolid:
				{
					return 2;
				}
				default:
				{
					return 1;
				}
			}
		}

        /// <summary>
        /// Without a semicolon, value is a comma list of stops and firstTabOffset keeps the
        /// caller's value. With one, the text before the first semicolon is the offset and the text
        /// between the first and second is the comma list; anything after a second semicolon is
        /// ignored. "5;10,20" gives offset 5 and stops [10, 20].
        /// </summary>
        internal static void ParseTabStops(string value, ref float firstTabOffset, ref float[] tabStops)
        {
            string[] parts;
            char[] separators;
            if (value.IndexOf(';') == -1)
            {
                char[] commaSeparator = new char[] { ',' };
                separators = commaSeparator;
                parts = value.Split(separators);
            }
            else
            {
                char[] semicolonSeparator = new char[] { ';' };
                separators = semicolonSeparator;
                parts = value.Split(separators);
                // The number styles allow a decimal point and surrounding spaces but no sign, so
                // "-5" or an empty entry such as in "10,,20" throws FormatException.
                firstTabOffset = float.Parse(parts[0], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, ArgumentGuard.CurrentCulture);
                // Reuses the one-element array made just above, now splitting on commas.
                separators[0] = ',';
                parts = parts[1].Split(separators);
            }
            tabStops = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                tabStops[i] = float.Parse(parts[i], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, ArgumentGuard.CurrentCulture);
            }
        }
        
        /// <summary>
        /// Swaps left and right anchors and returns the centre anchors and all other values
        /// unchanged.
        /// </summary>
        internal static ImageRenderMethod MirrorRenderMethod(ImageRenderMethod renderMethod)
        {
			switch (renderMethod)
			{
				case ImageRenderMethod.TopLeft:
				{
					return ImageRenderMethod.TopRight;
				}
				case ImageRenderMethod.MiddleLeft:
				{
					return ImageRenderMethod.MiddleRight;
				}
				case ImageRenderMethod.BottomLeft:
				{
					return ImageRenderMethod.BottomRight;
				}
				case ImageRenderMethod.TopRight:
				{
					return ImageRenderMethod.TopLeft;
				}
				case ImageRenderMethod.MiddleRight:
				{
					return ImageRenderMethod.MiddleLeft;
				}
				case ImageRenderMethod.BottomRight:
				{
					return ImageRenderMethod.BottomLeft;
				}
			}
			return renderMethod;
		}

		/// <summary>
		/// Mirrors bounds between left and right, so the gap to left becomes the gap to right. With
		/// left 0, right 100, X 10 and width 20, X becomes 100 - 10 - 20 = 70.
		/// </summary>
		internal static void MirrorRectangleInPlace(ref Rectangle bounds, int left, int right)
		{
			bounds.X = right - (bounds.X - left) - bounds.Width;
		}

		/// <summary>
		/// Same mirror as MirrorRectangleInPlace, applied to the copy of bounds passed in, which is
		/// returned.
		/// </summary>
		internal static Rectangle MirroredRectangle(Rectangle bounds, int left, int right)
		{
			bounds.X = right - (bounds.X - left) - bounds.Width;
			return bounds;
		}
        
        /// <summary>
        /// Shrinks bounds by 2 pixels on each side, so (0,0,20,20) becomes (2,2,16,16), and when
        /// pressed moves it one pixel down and one pixel toward the reading direction, left for
        /// right-to-left. Returns false and leaves bounds unchanged when either side is 3 or less.
        /// </summary>
        internal static bool TryInsetFrame(ref Rectangle bounds, bool pressed, bool rightToLeft)
        {
            if ((bounds.Width <= 3 ? true : bounds.Height <= 3))
            {
                return false;
            }
            bounds.Inflate(-2, -2);
            if (pressed)
            {
                if (rightToLeft)
                {
                    bounds.Offset(-1, 1);
                }
                else
                {
                    bounds.Offset(1, 1);
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns false and leaves bounds unchanged for a null image or a side of 2 or less.
        /// Otherwise insets bounds by 2 and centres the image size, capped to the inset area, in
        /// it: bounds (0,0,20,20) with an 8 by 8 image become (2,2,16,16) and then (6,6,8,8).
        /// Pressed moves the result as in TryInsetFrame.
        /// </summary>
        internal static bool TryInsetFrameWithImage(ref Rectangle bounds, bool pressed, bool rightToLeft, System.Drawing.Image image)
        {
            if ((image == null ? true : bounds.Width <= 2))
            {
                return false;
            }
            if (bounds.Height <= 2)
            {
                return false;
            }
            bounds.Inflate(-2, -2);
            Size size = new Size(Math.Min(bounds.Width, image.Width), Math.Min(bounds.Height, image.Height));
            bounds = PaintHelpers.CenterFitRectangle(bounds, size);
            if (pressed)
            {
                if (rightToLeft)
                {
                    bounds.Offset(-1, 1);
                }
                else
                {
                    bounds.Offset(1, 1);
                }
            }
            return true;
        }
    }
}
