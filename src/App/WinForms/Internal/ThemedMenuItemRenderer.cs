/*
 * Paints menu items with one of two fixed color palettes chosen by a ToggleState. An item paint
 * draws the background, then the check box and image, then calls FillItemBackground, while the
 * other PaintItem overload draws the plain background and a separator. Normal and Disabled items
 * get a flat fill with a sidebar strip and a one-pixel border line, and every other state gets a
 * rounded outline around a two-band vertical gradient clipped inside it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace App.WinForms.Internal
{
	internal sealed class ThemedMenuItemRenderer : MenuItemRendererBase
	{
		private Color highlightTopStartColor;
		private Color highlightTopEndColor;
		private Color highlightBottomStartColor;
		private Color highlightBottomEndColor;
		private Color sidebarBorderColor;
		internal ThemedMenuItemRenderer(ToggleState state)
		{
			// On and Off each set the full palette; any other state returns at once and leaves
			// every color at its default value.
			if (state != ToggleState.On)
			{
				if (state != ToggleState.Off)
				{
					return;
				}
				ItemBackColor = Color.FromArgb(250, 250, 250);
				highlightTopStartColor = Color.FromArgb(255, 252, 228);
				highlightTopEndColor = Color.FromArgb(255, 236, 161);
				highlightBottomStartColor = Color.FromArgb(255, 216, 66);
				highlightBottomEndColor = Color.FromArgb(255, 228, 123);
				CheckFillColor = Color.FromArgb(255, 165, 64);
				DisabledCheckBorderColor = Color.FromArgb(139, 118, 84);
				IconColor = Color.Black;
				ItemBorderColor = Color.FromArgb(193, 169, 119);
				SeparatorColor = Color.FromArgb(220, 230, 242);
				MenuBackColor = Color.FromArgb(233, 233, 238);
				sidebarBorderColor = Color.FromArgb(197, 197, 197);
				NormalTextColor = Color.FromArgb(21, 66, 139);
				DisabledColor = Color.FromArgb(116, 116, 116);
				DefaultStateColor = Color.FromArgb(9, 32, 97);
				return;
			}
			ItemBackColor = Color.FromArgb(245, 245, 245);
			highlightTopStartColor = Color.FromArgb(228, 232, 239);
			highlightTopEndColor = Color.FromArgb(198, 208, 228);
			highlightBottomStartColor = Color.FromArgb(171, 186, 216);
			highlightBottomEndColor = Color.FromArgb(214, 221, 236);
			CheckFillColor = Color.FromArgb(217, 234, 252);
			DisabledCheckBorderColor = Color.FromArgb(143, 153, 181);
			IconColor = Color.Black;
			ItemBorderColor = Color.FromArgb(196, 207, 224);
			SeparatorColor = Color.FromArgb(224, 224, 224);
			MenuBackColor = Color.FromArgb(235, 235, 235);
			sidebarBorderColor = Color.FromArgb(217, 217, 217);
			NormalTextColor = Color.FromArgb(9, 32, 97);
			DisabledColor = Color.FromArgb(141, 141, 141);
			DefaultStateColor = Color.FromArgb(9, 32, 97);
		}
		internal override void PaintItem(Almelix.WinForms.Drawing.DrawMenuItemArgs args)
		{
			DrawBackground(args, args.StateValue);
			DrawCheckAndImage(args);
			FillItemBackground(args);
		}
		private void DrawBackground(Almelix.WinForms.Drawing.DrawMenuItemArgsBase args, Almelix.WinForms.Drawing.ElementState state)
		{
			Graphics graphics = args.Canvas;
			Almelix.WinForms.Drawing.PaintManager paintManager = args.OwnerPaintManager;
			Rectangle rectangle = args.BoundsValue;
			bool rightToLeft = paintManager.rightToLeftValue;
			// Flat layout: the item area minus the sidebar, the sidebar one pixel narrower than
			// its rectangle, and a one-pixel line in the freed column. With the bounds and a
			// 24-wide sidebar at X=0, left to right, the item fill starts at X=24, the sidebar
			// fills X=0 to 22, and the line is drawn at X=23.
			if (state == Almelix.WinForms.Drawing.ElementState.Normal || state == Almelix.WinForms.Drawing.ElementState.Disabled)
			{
				int sidebarWidth = args.SidebarRectangleValue.Width;
				// Right to left keeps X and only trims the width, so the item fill covers the left
				// part and leaves the right end for the sidebar.
				if (!rightToLeft)
				{
					rectangle.X += sidebarWidth;
				}
				rectangle.Width -= sidebarWidth;
				graphics.FillRectangle(paintManager.SolidBrushFromCache(ItemBackColor), rectangle);
				rectangle = args.SidebarRectangleValue;
				rectangle.Width--;
				// Right to left, the sidebar fill moves one pixel right, which leaves its leftmost
				// column free for the line that then stays at the sidebar's own X.
				if (rightToLeft)
				{
					rectangle.X++;
				}
				graphics.FillRectangle(paintManager.SolidBrushFromCache(MenuBackColor), rectangle);
				rectangle = args.SidebarRectangleValue;
				if (!rightToLeft)
				{
					rectangle.X = rectangle.Right - 1;
				}
				rectangle.Width = 1;
				graphics.DrawLine(paintManager.PenFromCache(sidebarBorderColor), rectangle.X, rectangle.Y, rectangle.X, rectangle.Bottom - 1);
				return;
			}
			graphics.FillRectangle(paintManager.SolidBrushFromCache(ItemBackColor), rectangle);
			GraphicsPath graphicsPath = new GraphicsPath();
			try
			{
				// Four 4x4 arcs make corners of radius 2, and the offsets Right - 5 and Bottom - 5
				// put the outline's last column and row on Right - 1 and Bottom - 1, inside the
				// rectangle.
				graphicsPath.AddArc(rectangle.X, rectangle.Y, 4, 4, 180f, 90f);
				graphicsPath.AddArc(rectangle.Right - 5, rectangle.Y, 4, 4, 270f, 90f);
				graphicsPath.AddArc(rectangle.Right - 5, rectangle.Bottom - 5, 4, 4, 0f, 90f);
				graphicsPath.AddArc(rectangle.X, rectangle.Bottom - 5, 4, 4, 90f, 90f);
				graphicsPath.CloseAllFigures();
				// Saves the current clip for the finally block to restore, then intersects the
				// clip with the rounded path.
				Region clip = graphics.Clip;
				graphics.SetClip(graphicsPath, CombineMode.Intersect);
				try
				{
					int fullHeight = rectangle.Height;
					// Integer halving gives any odd row to the bottom band: a height of 23 makes
					// an 11-row top band and a 12-row bottom band.
					rectangle.Height /= 2;
					// The gradient rectangle sits one pixel above the area actually filled, so the
					// fill starts one row into the gradient; the bottom band uses the same shift.
					rectangle.Offset(0, -1);
					LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rectangle, highlightTopStartColor, highlightTopEndColor, 90f);
					try
					{
						rectangle.Offset(0, 1);
						graphics.FillRectangle(linearGradientBrush, rectangle);
					}
					finally
					{
						if (linearGradientBrush != null)
						{
							linearGradientBrush.Dispose();
						}
					}
					rectangle.Y += rectangle.Height;
					rectangle.Height = fullHeight - rectangle.Height;
					rectangle.Offset(0, -1);
					linearGradientBrush = new LinearGradientBrush(rectangle, highlightBottomStartColor, highlightBottomEndColor, 90f);
					try
					{
						rectangle.Offset(0, 1);
						graphics.FillRectangle(linearGradientBrush, rectangle);
					}
					finally
					{
						if (linearGradientBrush != null)
						{
							linearGradientBrush.Dispose();
						}
					}
				}
				finally
				{
					if (clip == null)
					{
						graphics.ResetClip();
					}
					else
					{
						graphics.SetClip(clip, CombineMode.Replace);
					}
				}
				// The border is drawn after the clip is restored, so the outline is not cut off by
				// the path's own clip.
				graphics.DrawPath(paintManager.PenFromCache(ItemBorderColor), graphicsPath);
			}
			finally
			{
				if (graphicsPath != null)
				{
					graphicsPath.Dispose();
				}
			}
		}
		private void DrawCheckAndImage(Almelix.WinForms.Drawing.DrawMenuItemArgs args)
		{
			Graphics graphics = args.Canvas;
			Almelix.WinForms.Drawing.PaintManager paintManager = args.OwnerPaintManager;
			Image image = args.ItemImage;
			// A checked item gets a rounded box in the image rectangle, and DrawIcon adds its
			// glyph only when there is no image, so a checked item with an image shows the image
			// over the box.
			if (args.CheckedFlag)
			{
				Rectangle checkRectangle = args.ImageRectangleValue;
				using (GraphicsPath graphicsPath = new GraphicsPath())
				{
					graphicsPath.AddArc(checkRectangle.X, checkRectangle.Y, 4, 4, 180f, 90f);
					graphicsPath.AddArc(checkRectangle.Right - 5, checkRectangle.Y, 4, 4, 270f, 90f);
					graphicsPath.AddArc(checkRectangle.Right - 5, checkRectangle.Bottom - 5, 4, 4, 0f, 90f);
					graphicsPath.AddArc(checkRectangle.X, checkRectangle.Bottom - 5, 4, 4, 90f, 90f);
					graphicsPath.CloseAllFigures();
					graphics.FillPath(paintManager.SolidBrushFromCache(CheckFillColor), graphicsPath);
					graphics.DrawPath(paintManager.PenFromCache(DisabledCheckBorderColor), graphicsPath);
				}
				if (image == null)
				{
					DrawIcon(args);
				}
			}
			if (image == null)
			{
				return;
			}
			Rectangle imageRectangle = args.ImageRectangleValue;
			// Disabled items draw the image with the paint manager's disabled image attributes;
			// both branches center it with best fit in the image rectangle.
			if (args.StateValue == Almelix.WinForms.Drawing.ElementState.Disabled)
			{
				System.Drawing.Imaging.ImageAttributes disabledAttributes = paintManager.GetDisabledImageAttributes();
				PaintHelpers.DrawImageWithRenderMethod(graphics, image, imageRectangle, Almelix.WinForms.Drawing.ImageRenderMethod.MiddleCenterBestFit, false, disabledAttributes);
				return;
			}
			PaintHelpers.DrawImageWithRenderMethod(graphics, image, imageRectangle, Almelix.WinForms.Drawing.ImageRenderMethod.MiddleCenterBestFit, false, null);
		}
		/// <summary>
		/// Ignores the item's state and paints the Normal flat background before the base
		/// separator.
		/// </summary>
		internal sealed override void PaintItem(Almelix.WinForms.Drawing.DrawMenuItemArgsBase args)
		{
			DrawBackground(args, Almelix.WinForms.Drawing.ElementState.Normal);
			base.DrawSeparator(args);
		}
	}
}
