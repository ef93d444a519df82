using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;
using App.WinForms.Internal;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Manages the rendering of <see cref="ThemedControlBase"/>-derived controls.
	/// </summary>
	public sealed class PaintManager : ThemeManager
	{
		#region Contructor
		/// <summary>
		/// Takes a snapshot of the control's appearance. Later changes to the control are not seen
		/// by this instance. The menu style defaults to OfficeXP unless a ListControlBase supplies
		/// one.
		/// </summary>
		internal PaintManager(ThemeManager themeManager, Control ctrl, ElementState state)
			: base(themeManager)
		{
			this.controlBackColor = ctrl.BackColor;
			this.focusedValue = ctrl.Focused;
			this.font = ctrl.Font;
			this.foreColorValue = ctrl.ForeColor;
			this.rightToLeftValue = ctrl.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
			this.menuStyleValue = MenuStyle.OfficeXP;
			this.elementStateValue = state;

			if (ctrl is ThemedControlBase)
			{
				// NOTE - This is how an existing ThemedControlBase instance communicates its preferences to us.
				ThemedControlBase themedControl = (ThemedControlBase)ctrl;
				this.drawImagesDisabledValue	 = themedControl.DrawImagesDisabled;
				this.iconSetValue				 = themedControl.IconSet;
				this.themeStyleValue			 = themedControl.ThemeStyle;
				this.useCompatibleTextRenderingValue = themedControl.UseCompatibleTextRendering;
				this.usingVisualStylesValue		 = themedControl.UsingVisualStyles;
			}

			if (ctrl is ListControlBase)
			{
				// NOTE - These next guys are control specific hacks.
				ListControlBase listControl = (ListControlBase)ctrl;

				// Missing list fonts fall back to the control font, so list controls never get a
				// null header font from this manager.
				this.groupHeaderFont = listControl.GroupHeaderFont;
				if (this.groupHeaderFont == null)
					this.groupHeaderFont = this.font;

				this.headerFont = listControl.HeaderFont;
				if (this.headerFont == null)
					this.headerFont = this.font;

				this.customHeaderStyleValue = listControl.CustomHeaderStyle;
				this.menuStyleValue = listControl.MenuStyle;
			}
		}
		#endregion
		#region Intrinsic Properties
		/// <summary>
		/// Gets the base BackColor for the control
		/// </summary>
		public Color BackColor
		{
			get { return this.controlBackColor; }
		}

		/// <summary>
		/// Gets whether images drawn with the <see cref="PaintManager"/> when the control is disabled should show in a highlight colored disabled format
		/// </summary>
		public bool DrawImagesDisabled
		{
			get { return this.drawImagesDisabledValue; }
		}

		/// <summary>
		/// Gets whether the control has the focus
		/// </summary>
		public bool Focused
		{
			get { return this.focusedValue; }
		}

		/// <summary>
		/// Gets the base Font for the control
		/// </summary>
		public Font Font
		{
			get { return this.font as Font; }
		}

		/// <summary>
		/// Gets the base ForeColor for the control
		/// </summary>
		public Color ForeColor
		{
			get { return this.foreColorValue; }
		}

		/// <summary>
		/// Gets the <see cref="Font"/> to use when drawing group headers for the control
		/// </summary>
		/// <value>The group header font.</value>
		public Font GroupHeaderFont
		{
			get { return this.groupHeaderFont as Font; }
		}

		/// <summary>
		/// Gets the <see cref="Font"/> to use when drawing headers for the control
		/// </summary>
		/// <value>The header font.</value>
		public Font HeaderFont
		{
			get { return this.headerFont as Font; }
		}

		/// <summary>
		/// Gets whether a <see cref="ListControlBase"/> derived control has <see cref="CustomHeaderStyle"/> set to true
		/// </summary>
		/// <value>If <b>true</b> the headers should be render with a custom header style instead of a normal header style.</value>
		public bool CustomHeaderStyle
		{
			get { return this.customHeaderStyleValue; }
		}

		/// <summary>
		/// Gets the icon set to use when drawing
		/// </summary>
		/// <value>The icon set.</value>
		public IconSet IconSet
		{
			get { return this.iconSetValue; }
		}

		/// <summary>
		/// Gets the <see cref="WinForms.Drawing.MenuStyle"/> being used by the control
		/// </summary>
		public MenuStyle MenuStyle
		{
			get { return this.menuStyleValue; }
		}

		/// <summary>
		/// Gets whether the <see cref="PaintManager"/>'s <see cref="Control"/> is set to be layed out with <see cref="RightToLeft"/> enabled
		/// </summary>
		public bool RightToLeft
		{
			get { return this.rightToLeftValue; }
		}

		/// <summary>
		/// Gets the <see cref="ElementState"/> being drawn.
		/// </summary>
		/// <value>The state of the element.</value>
		public ElementState State
		{
			get { return this.elementStateValue; }
		}

		/// <summary>
		/// Gets the theme style.
		/// </summary>
		/// <value>The theme style.</value>
		public ThemeStyle ThemeStyle
		{
			get { return this.themeStyleValue; }
		}

		/// <summary>
		/// Gets whether <see cref="ThemedControlBase"/> derived controls should use GDI+ based rendering for text output.
		/// </summary>
		/// <value><b>true</b> to use GDI+ based text rendering; <b>false</b> to use GDI based text rendering.</value>
		public bool UseCompatibleTextRendering
		{
			get { return this.useCompatibleTextRenderingValue; }
		}

		/// <summary>
		/// Gets whether the OS is running with visual styles enabled.
		/// </summary>
		/// <value><b>true</b> if using visual styles; otherwise <b>false</b></value>
		public bool UsingVisualStyles
		{
			get { return this.usingVisualStylesValue; }
		}
		#endregion
		#region NonPublic Methods
		/// <summary>
		/// Disposes everything this instance created and drops its cache. The two-slot recent-item
		/// fields are cleared as well because they may point at objects that were just disposed,
		/// and a later lookup must not hand them out. Brushes and pens from the static stores,
		/// SystemPens, SystemBrushes, Pens and Brushes never enter resourceCache, so they are not
		/// disposed here.
		/// </summary>
		internal void ReleaseCachedResources()
		{
			if (this.formats != null)
			{
				foreach (StringFormat format in this.formats)
					if (format != null)
						format.Dispose();

				this.formats = null;
			}

			if (this.imageAttributes != null)
			{
				this.imageAttributes.Dispose();
				this.imageAttributes = null;
			}

		    // ClearDisposing(true) disposes every font, pen, brush and StringFormat added to the
		    // cache. The lookup methods create a new cache on the next request, so the manager
		    // stays usable after this call.
		    if (this.resourceCache != null)
			{
				this.resourceCache.ClearDisposing(true);
				this.resourceCache = null;
			}

			if (this.defaultFont != null)
			{
				this.defaultFont.Dispose();
				this.defaultFont = null;
			}

			if (this.transparencyImageAttributes != null)
			{
				this.transparencyImageAttributes.Dispose();
				this.transparencyImageAttributes = null;
			}

			if (this.hatchBrush != null)
			{
				this.hatchBrush.Dispose();
				this.hatchBrush = null;
			}

			// These fields only hold references to objects owned by resourceCache or by the static
			// stores, so they are nulled here, not disposed.
			this.lastBrush = null;
			this.previousBrush = null;
			this.lastFont = null;
			this.previousFont = null;
			this.lastPen = null;
			this.previousPen = null;
			this.lastStringFormat = null;
			this.previousStringFormat = null;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Builds the resourceCache key for a solid brush: a leading '\0' tag, then the low and
		/// high 16 bits of the ARGB value. The tag keeps brush keys apart from pen ('\x0002'), font
		/// ('\x0001') and font-text ("4") keys, which share the same cache.
		/// </summary>
		private static string GetBrushCacheString(int colorArgb)
		{
			char[] brushCacheKeys = new char[3];
			brushCacheKeys[0] = '\0';
			brushCacheKeys[1] = (char)(colorArgb & 0xFFFF);
			brushCacheKeys[2] = (char)(colorArgb >> 16 & 0xFFFF);
			return new string(brushCacheKeys);
		}

		/// <summary>
		/// Packs a font description into two ints for quick comparison. Example: 8.25pt Bold with
		/// GdiCharSet 1 gives wholeSize 8 and fractionSize 25. fontFlags is 1 | 0 | 1&lt;&lt;9 |
		/// 3&lt;&lt;13 = 25089, so sizeKey = 8 | 25&lt;&lt;8 | 25089&lt;&lt;16. Only whole
		/// hundredths of the size count, which is why GetCachedFont rounds emSize to two places
		/// first.
		/// </summary>
		private static void GetFontKeys(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet, bool gdiVerticalFont, ref int sizeKey, ref int familyHash)
		{
			int wholeSize = (int)Math.Floor((double)emSize);
			int fractionSize = (int)((emSize - Math.Floor((double)emSize)) * 100d);
			// Bit layout: the char set uses bits 0-7, the vertical flag bit 8, FontStyle bits
			// 9-12, and GraphicsUnit starts at bit 13.
			int fontFlags = gdiCharSet | (gdiVerticalFont ? 256 : 0) | (int)style << 9 | (int)unit << 13;
			sizeKey = wholeSize | fractionSize << 8 | fontFlags << 16;
			familyHash = family.GetHashCode();
		}

		/// <summary>
		/// Pen keys carry a '\x0002' tag and the dash style in addition to the ARGB halves, so a
		/// dashed and a solid pen of the same color get separate entries.
		/// </summary>
		private static string GetPenCacheString(DashStyle style, int colorArgb)
		{
			char[] penCacheKeys = new char[4];
			penCacheKeys[0] = '\x0002';
			penCacheKeys[1] = (char)((int)style << 8);
			penCacheKeys[2] = (char)(colorArgb & 0xFFFF);
			penCacheKeys[3] = (char)(colorArgb >> 16 & 0xFFFF);
			return new string(penCacheKeys);
		}

		/// <summary>
		/// Retrieves a cached <see cref="Font"/> based on the specified prototype font
		/// </summary>
		/// <param name="prototype">The <see cref="Font"/> providing the family, unit and character set</param>
		/// <param name="emSize">The em-size of the font</param>
		/// <param name="style">The <see cref="FontStyle"/> of the font</param>
		/// <returns>The requested font</returns>
		public Font FontFromCache(Font prototype, float emSize, FontStyle style)
		{
			// emSize must lie in 0..100. GetFontKeys keeps only the whole part in the low byte of
			// sizeKey.
			ArgumentGuard.Check(prototype, "prototype");
			if (emSize < 0f || emSize > 100f)
				throw new ArgumentOutOfRangeException("emSize", emSize, ImageResources.GetString(ResourceKeys.EmSizeMsg));
			ArgumentGuard.Check(style, "style");

			FontFamily family = prototype.FontFamily;
			return this.GetCachedFont(family, emSize, style, prototype.Unit, prototype.GdiCharSet, prototype.GdiVerticalFont);
		}

		/// <summary>
		/// Retrieves a cached <see cref="Font"/> with the specified attributes
		/// </summary>
		/// <param name="family">The <see cref="FontFamily"/> of the font</param>
		/// <param name="emSize">The em-size of the font</param>
		/// <param name="style">The <see cref="FontStyle"/> of the font</param>
		/// <param name="unit">The <see cref="GraphicsUnit"/> of the font</param>
		/// <param name="gdiCharacterSet">The GDI character set of the font</param>
		/// <returns>The requested font</returns>
		public Font FontFromCache(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharacterSet)
		{
			ArgumentGuard.Check(family, "family");
			if (emSize < 0f || emSize > 100f)
				throw new ArgumentOutOfRangeException("emSize", emSize, ImageResources.GetString(ResourceKeys.EmSizeMsg));
			ArgumentGuard.Check(style, "style");
			ArgumentGuard.Check(unit, "unit");

			return this.GetCachedFont(family, emSize, style, unit, gdiCharacterSet, false);
		}

		/// <summary>
		/// Internal overload without argument checks. Callers must pass a non-null prototype.
		/// </summary>
		internal Font GetCachedFont(Font prototype, float emSize, FontStyle style)
		{
			return this.GetCachedFont(prototype.FontFamily, emSize, style, prototype.Unit, prototype.GdiCharSet, prototype.GdiVerticalFont);
		}

		/// <summary>
		/// Lookup order: the control's own font, then the two most recent results, then the shared
		/// resourceCache, and only then a new Font. A font returned from here is owned by the cache
		/// or by the control, so callers must not dispose it.
		/// </summary>
		internal Font GetCachedFont(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet, bool gdiVerticalFont)
		{
			// Rounding makes 8.249 and 8.25 give the same key, and the Font is built with this
			// rounded size.
			emSize = (float)Math.Round((double)emSize, 2);

			Font cachedFont;
			int sizeKey = 0, familyHash = 0;
			GetFontKeys(family, emSize, style, unit, gdiCharSet, gdiVerticalFont, ref sizeKey, ref familyHash);

			Font baseFont = this.font as Font;
			// A zero key means the control font's key has not been computed yet. It is computed
			// once, since this.font is readonly.
			if (this.defaultFontSizeKey == 0)
				GetFontKeys(baseFont.FontFamily, baseFont.Size, baseFont.Style, baseFont.Unit, baseFont.GdiCharSet, baseFont.GdiVerticalFont, ref this.defaultFontSizeKey, ref this.defaultFontHash);

			// Requests that match the control's own font return that font rather than a cached
			// copy. That font belongs to the control and is never disposed here.
			if (this.defaultFontSizeKey == sizeKey && this.defaultFontHash == familyHash)
				return baseFont;

			// Two-slot recent cache. Checking it avoids building a key string and searching the
			// list on repeated calls during one paint.
			if (this.lastFont != null)
			{
				if (this.lastFontSizeKey == sizeKey && this.lastFontHash == familyHash)
					return this.lastFont as Font;

				if (this.previousFont != null && this.previousFontSizeKey == sizeKey && this.previousFontHash == familyHash)
					return this.previousFont as Font;
			}

			// Key layout: a '\x0001' tag, the two halves of sizeKey, then the two halves of
			// familyHash. Two families with equal hash codes and equal size keys share one entry.
			char[] fontCacheKeys = new char[5];
			fontCacheKeys[0] = '\x0001';
			fontCacheKeys[1] = (char)(sizeKey & 0xFFFF);
			fontCacheKeys[2] = (char)(sizeKey >> 16 & 0xFFFF);
			fontCacheKeys[3] = (char)(familyHash & 0xFFFF);
			fontCacheKeys[4] = (char)(familyHash >> 16 & 0xFFFF);
			string cacheKey = new string(fontCacheKeys);

			// The cache is created lazily, so the first lookup adds without searching.
			if (this.resourceCache == null)
			{
				this.resourceCache = new DisposableTranslationList();
				cachedFont = new Font(family, emSize, style, unit, gdiCharSet, gdiVerticalFont);
				this.resourceCache.AddItem(cacheKey, cachedFont);
			}
			else
			{
				int index = this.resourceCache.IndexOf(cacheKey);

				if (index == -1)
				{
					cachedFont = new Font(family, emSize, style, unit, gdiCharSet, gdiVerticalFont);
					this.resourceCache.AddItem(cacheKey, cachedFont);
				}
				else
					cachedFont = this.resourceCache.GetDisposable(index) as Font;
			}

			// Shifts the recent slot down before recording the new font, so the last two distinct
			// fonts stay available.
			if (this.lastFont != null)
			{
				this.previousFont = this.lastFont;
				this.previousFontSizeKey = this.lastFontSizeKey;
				this.previousFontHash = this.lastFontHash;
			}

			this.lastFont = cachedFont;
			this.lastFontSizeKey = sizeKey;
			this.lastFontHash = familyHash;
			return cachedFont;
		}

		/// <summary>
		/// Fonts described by text are cached under the text prefixed with "4". These lookups
		/// bypass the recent slots and the size-key shortcut. If the conversion returns null, that
		/// null is cached as well.
		/// </summary>
		internal Font GetCachedFontFromText(string fontText)
		{
			Font cachedFont;
			string cacheKey = "4" + fontText;
			int index;

			if (this.resourceCache == null)
				this.resourceCache = new DisposableTranslationList();
			else
			{
				index = this.resourceCache.IndexOf(cacheKey);

				if (index != -1)
					return this.resourceCache.GetDisposable(index) as Font;
			}

			// ConvertFromInvariantString parses the text with invariant culture, so the same text
			// gives the same font in every locale.
			FontConverter converter = new FontConverter();
			cachedFont = converter.ConvertFromInvariantString(fontText) as Font;
			this.resourceCache.AddItem(cacheKey, cachedFont);
			return cachedFont;
		}

		/// <summary>
		/// Retrieves a cached solid <see cref="Pen"/> of the specified color
		/// </summary>
		/// <param name="color">The <see cref="Color"/> of the pen</param>
		/// <returns>The requested pen</returns>
		public Pen PenFromCache(Color color)
		{
			return this.PenFromCache(color, DashStyle.Solid);
		}

		/// <summary>
		/// Retrieves a cached <see cref="Pen"/> of the specified color and dash style
		/// </summary>
		/// <param name="color">The <see cref="Color"/> of the pen</param>
		/// <param name="style">The <see cref="DashStyle"/> of the pen</param>
		/// <returns>The requested pen</returns>
		public Pen PenFromCache(Color color, DashStyle style)
		{
			int colorArgb = color.ToArgb();
			Pen pen = null;

			// The shortcuts below apply only to solid pens. A dashed black pen still goes through
			// the cache.
			if (style == DashStyle.Solid)
			{
				if (colorArgb == Color.Black.ToArgb())
					return blackPen;

				if (colorArgb == Color.White.ToArgb())
					return whitePen;

				// Any fully transparent solid color maps to Pens.Transparent, whatever its RGB.
				if (color.A == 0)
					return Pens.Transparent;
			}

			if (this.lastPen != null)
			{
				if (this.lastPenStyle == style && this.lastPenArgb == colorArgb)
					return this.lastPen as Pen;

				if (this.previousPen != null && this.previousPenStyle == style && this.previousPenArgb == colorArgb)
					return this.previousPen as Pen;
			}

			// Only opaque solid colors can use the shared system or known-color pens. Those pens
			// are solid and have no dash style.
			if (color.A == byte.MaxValue && style == DashStyle.Solid)
			{
				if (color.IsSystemColor)
					pen = SystemPens.FromSystemColor(color);
				else if (color.IsKnownColor)
				{
					KnownColor knownColor = color.ToKnownColor();

					// The known-color store is static and shared by every PaintManager. Its pens
					// are never disposed by ReleaseCachedResources.
					if (knownColorPens == null)
						knownColorPens = new PropertyStore();

					pen = knownColorPens.GetPen(knownColor);
				}
			}

			// Pens for custom or translucent colors, and every dashed pen, are created here and
			// owned by resourceCache.
			if (pen == null)
			{
				string cacheKey = GetPenCacheString(style, colorArgb);

				if (this.resourceCache == null)
				{
					this.resourceCache = new DisposableTranslationList();
					pen = new Pen(color);
					if (style != DashStyle.Solid)
						pen.DashStyle = style;
					this.resourceCache.AddItem(cacheKey, pen);
				}
				else
				{
					int index = this.resourceCache.IndexOf(cacheKey);

					if (index == -1)
					{
						pen = new Pen(color);
						if (style != DashStyle.Solid)
							pen.DashStyle = style;
						this.resourceCache.AddItem(cacheKey, pen);
					}
					else
						pen = this.resourceCache.GetDisposable(index) as Pen;
				}
			}

			// Black, white and transparent solid pens return early, so they never take a recent
			// slot.
			if (this.lastPen != null)
			{
				this.previousPen = this.lastPen;
				this.previousPenArgb = this.lastPenArgb;
				this.previousPenStyle = this.lastPenStyle;
			}

			this.lastPen = pen;
			this.lastPenArgb = colorArgb;
			this.lastPenStyle = style;
			return pen;
		}

		/// <summary>
		/// Retrieves a cached solid <see cref="Brush"/> of the specified color
		/// </summary>
		/// <param name="color">The <see cref="Color"/> of the brush</param>
		/// <returns>The requested brush</returns>
		public Brush SolidBrushFromCache(Color color)
		{
			int colorArgb = color.ToArgb();
			Brush brush = null;

			if (colorArgb == Color.Black.ToArgb())
				return blackBrush;

			if (colorArgb == Color.White.ToArgb())
				return whiteBrush;

			// Any color with zero alpha returns Brushes.Transparent, whatever its RGB.
			if (color.A == 0)
				return Brushes.Transparent;

			if (this.lastBrush != null)
			{
				if (this.lastBrushArgb == colorArgb)
					return this.lastBrush as Brush;

				if (this.previousBrush != null && this.previousBrushArgb == colorArgb)
					return this.previousBrush as Brush;
			}

			// A known color with partial alpha is not opaque, so it gets its own SolidBrush in
			// resourceCache.
			if (color.A == byte.MaxValue)
			{
				if (color.IsSystemColor)
					brush = SystemBrushes.FromSystemColor(color);
				else if (color.IsKnownColor)
				{
					KnownColor knownColor = color.ToKnownColor();

					if (knownColorBrushes == null)
						knownColorBrushes = new PropertyStore();

					brush = knownColorBrushes.GetBrush(knownColor);
				}
			}

			if (brush == null)
			{
				string cacheKey = GetBrushCacheString(colorArgb);

				if (this.resourceCache == null)
				{
					this.resourceCache = new DisposableTranslationList();
					brush = new SolidBrush(color);
					this.resourceCache.AddItem(cacheKey, brush);
				}
				else
				{
					int index = this.resourceCache.IndexOf(cacheKey);

					if (index == -1)
					{
						brush = new SolidBrush(color);
						this.resourceCache.AddItem(cacheKey, brush);
					}
					else
						brush = this.resourceCache.GetDisposable(index) as Brush;
				}
			}

			if (this.lastBrush != null)
			{
				this.previousBrush = this.lastBrush;
				this.previousBrushArgb = this.lastBrushArgb;
			}

			this.lastBrush = brush;
			this.lastBrushArgb = colorArgb;
			return brush;
		}

		/// <summary>
		/// Draws a visual indicator on the provided <see cref="Graphics"/> to indicator that the specified text has been clipped from its original display
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw on</param>
		/// <param name="rect">The affected display area</param>
		/// <param name="glyphColor">The <see cref="Color"/> to use when drawing the ellipsis</param>
		public void DrawEllipsis(Graphics graphics, Rectangle rect, Color glyphColor)
		{
			// Draws only when the area is more than 1 pixel in at least one direction and the
			// color is not fully transparent.
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			if ((rect.Width > 1 || rect.Height > 1) && glyphColor.A > 0)
				this.DrawEllipsisText(graphics, rect, glyphColor);
		}

		/// <summary>
		/// Draws an image to a <see cref="Graphics"/> device, rendering it with a disabled appearance
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the <see cref="Image"/> on</param>
		/// <param name="image">The <see cref="Image"/> to draw with a disabled appearance</param>
		/// <param name="rect">The area to be occupied by the <see cref="Image"/></param>
		/// <param name="renderMethod">The <see cref="ImageRenderMethod"/> to use when adjusting placement of the <see cref="Image"/></param>
		public void DrawImageDisabled(Graphics graphics, Image image, Rectangle rect, ImageRenderMethod renderMethod)
		{
			this.DrawImageDisabled(graphics, image, rect, renderMethod, this.rightToLeftValue);
		}

		/// <summary>
		/// Draws an image to a <see cref="Graphics"/> device, rendering it with a disabled appearance
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the <see cref="Image"/> on</param>
		/// <param name="image">The <see cref="Image"/> to draw with a disabled appearance</param>
		/// <param name="rect">The area to be occupied by the <see cref="Image"/></param>
		/// <param name="renderMethod">The <see cref="ImageRenderMethod"/> to use when adjusting placement of the <see cref="Image"/></param>
		/// <param name="rtlTranslateImageRenderMethod">Whether RTL-ness should be taken into account when the resulting RenderMethod will be interpretted</param>
		public void DrawImageDisabled(Graphics graphics, Image image, Rectangle rect, ImageRenderMethod renderMethod, bool rtlTranslateImageRenderMethod)
		{
			// Empty or negative areas draw nothing. The grayscale ImageAttributes is created once
			// per manager and reused.
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(image, "image");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(renderMethod, "renderMethod");

			if (rect.Width > 0 && rect.Height > 0)
			{
				ImageAttributes attrs = this.GetDisabledImageAttributes();
				PaintHelpers.DrawImageWithRenderMethod(graphics, image, rect, renderMethod, rtlTranslateImageRenderMethod, attrs);
			}
		}

		/// <summary>
		/// Draws a border around the perimeter of the specified area using the specified <see cref="BorderStyle"/>
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the border on</param>
		/// <param name="rect">The rectangle to draw the border around</param>
		/// <param name="borderStyle">The <see cref="BorderStyle"/> to use when drawing the border</param>
		public void DrawBorder(Graphics graphics, Rectangle rect, BorderStyle borderStyle)
		{
			this.DrawBorder(graphics, rect, borderStyle, false);
		}

		/// <summary>
		/// Draws a border around the perimeter of the specified area using the specified <see cref="BorderStyle"/>
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the border on</param>
		/// <param name="rect">The rectangle to draw the border around</param>
		/// <param name="borderStyle">The <see cref="BorderStyle"/> to use when drawing the border</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the border</param>
		public void DrawBorder(Graphics graphics, Rectangle rect, BorderStyle borderStyle, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(borderStyle, "borderStyle");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawBorderArgs(this, graphics, rect, borderStyle);
				this.DispatchDrawBorder(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a standard button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the button on</param>
		/// <param name="rect">The display area to use when drawing the button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		public void DrawButton(Graphics graphics, Rectangle rect, ElementState state)
		{
			this.DrawButton(graphics, rect, state, false);
		}

		/// <summary>
		/// Draws a standard button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the button on</param>
		/// <param name="rect">The display area to use when drawing the button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the button</param>
		public void DrawButton(Graphics graphics, Rectangle rect, ElementState state, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(state, "state");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawElementArgs(this, graphics, rect, state);
				this.DispatchDrawButton(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a cell button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the cell button on</param>
		/// <param name="rect">The display area to use when drawing the cell button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		public void DrawCellButton(Graphics graphics, Rectangle rect, ElementState state)
		{
			this.DrawCellButton(graphics, rect, state, false);
		}

		/// <summary>
		/// Draws a cell button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the cell button on</param>
		/// <param name="rect">The display area to use when drawing the cell button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the cell button</param>
		public void DrawCellButton(Graphics graphics, Rectangle rect, ElementState state, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(state, "state");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawElementArgs(this, graphics, rect, state);
				this.DispatchDrawCellButton(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a standard check box button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the check box button on</param>
		/// <param name="rect">The display area to use when drawing the check box button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="checkState">The <see cref="CheckState"/> that is being drawn</param>
		public void DrawCheckBox(Graphics graphics, Rectangle rect, ElementState state, CheckState checkState)
		{
			this.DrawCheckBox(graphics, rect, state, checkState, false);
		}

		/// <summary>
		/// Draws a standard check box button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the check box button on</param>
		/// <param name="rect">The display area to use when drawing the check box button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="checkState">The <see cref="CheckState"/> that is being drawn</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the check box button</param>
		public void DrawCheckBox(Graphics graphics, Rectangle rect, ElementState state, CheckState checkState, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(state, "state");
			ArgumentGuard.Check(checkState, "checkState");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawCheckBoxArgs(this, graphics, rect, state, checkState);
				this.DispatchDrawCheckBox(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a drop down button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the drop down button on</param>
		/// <param name="rect">The display area to use when drawing the drop down button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		public void DrawDropDownButton(Graphics graphics, Rectangle rect, ElementState state)
		{
			this.DrawDropDownButton(graphics, rect, state, false);
		}

		/// <summary>
		/// Draws a drop down button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the drop down button on</param>
		/// <param name="rect">The display area to use when drawing the drop down button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the drop down button</param>
		public void DrawDropDownButton(Graphics graphics, Rectangle rect, ElementState state, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(state, "state");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawElementArgs(this, graphics, rect, state);
				this.DispatchDrawDropDownButton(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a focus rectangle has will be appropriate to the current theme
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the focus rectangle on</param>
		/// <param name="rect">The display area to use when drawing the focus rectangle</param>
		public void DrawFocusRectangle(Graphics graphics, Rectangle rect)
		{
			this.DrawFocusRectangle(graphics, rect, false);
		}

		/// <summary>
		/// Draws a focus rectangle has will be appropriate to the current theme
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the focus rectangle on</param>
		/// <param name="rect">The display area to use when drawing the focus rectangle</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the focus rectangle</param>
		public void DrawFocusRectangle(Graphics graphics, Rectangle rect, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawRectangleArgs(this, graphics, rect);
				this.DispatchDrawFocusRectangle(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a header button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the header button on</param>
		/// <param name="rect">The display area to use when drawing the header button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="customStyle">Whether to use a custom header style when drawing the header</param>
		/// <param name="type">The <see cref="HeaderType"/> that is being drawn</param>
		public void DrawHeader(Graphics graphics, Rectangle rect, ElementState state, bool customStyle, HeaderType type)
		{
			this.DrawHeader(graphics, rect, state, customStyle, type, false);
		}

		/// <summary>
		/// Draws a header button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the header button on</param>
		/// <param name="rect">The display area to use when drawing the header button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="customStyle">Whether to use a custom header style when drawing the header</param>
		/// <param name="type">The <see cref="HeaderType"/> that is being drawn</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the header button</param>
		public void DrawHeader(Graphics graphics, Rectangle rect, ElementState state, bool customStyle, HeaderType type, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(state, "state");
			ArgumentGuard.Check(type, "type");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawHeaderArgs(this, graphics, rect, state, customStyle, type);
				this.DispatchDrawHeader(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a header button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the header button on</param>
		/// <param name="rect">The display area to use when drawing the header button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="stuck">If <b>true</b> the button should be rendered as a flat, stuck button</param>
		/// <param name="image">The <see cref="Image"/> to draw on the header button</param>
		public void DrawHeaderButton(Graphics graphics, Rectangle rect, ElementState state, bool stuck, Image image)
		{
			this.DrawHeaderButton(graphics, rect, state, stuck, image, false);
		}

		/// <summary>
		/// Draws a header button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the header button on</param>
		/// <param name="rect">The display area to use when drawing the header button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="stuck">If <b>true</b> the button should be rendered as a flat, stuck button</param>
		/// <param name="image">The <see cref="Image"/> to draw on the header button</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the header button</param>
		public void DrawHeaderButton(Graphics graphics, Rectangle rect, ElementState state, bool stuck, Image image, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(state, "state");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawToolBarButtonArgs(this, graphics, rect, state, stuck, image);
				this.DispatchDrawHeaderButton(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a show/hide header panel button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the show/hide header panel button on</param>
		/// <param name="rect">The display area to use when drawing the show/hide header panel button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="glyphColor">The "arrow" color of the show/hide header panel button</param>
		/// <param name="orientation">The <see cref="Orientation"/> of the show/hide header panel button</param>
		/// <param name="hide">Whether the button represents a hide or show action</param>
		public void DrawShowHideButton(Graphics graphics, Rectangle rect, ElementState state, Color glyphColor, Orientation orientation, bool hide)
		{
			this.DrawShowHideButton(graphics, rect, state, glyphColor, orientation, hide, false);
		}

		/// <summary>
		/// Draws a show/hide header panel button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the show/hide header panel button on</param>
		/// <param name="rect">The display area to use when drawing the show/hide header panel button</param>
		/// <param name="state">The <see cref="ElementState"/> that is being drawn</param>
		/// <param name="glyphColor">The "arrow" color of the show/hide header panel button</param>
		/// <param name="orientation">The <see cref="Orientation"/> of the show/hide header panel button</param>
		/// <param name="hide">Whether the button represents a hide or show action</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the show/hide header panel button</param>
		public void DrawShowHideButton(Graphics graphics, Rectangle rect, ElementState state, Color glyphColor, Orientation orientation, bool hide, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(state, "state");
			ArgumentGuard.Check(orientation, "orientation");

			if (rect.Width > 0 && rect.Height > 0)
			{
				var args = new DrawShowHideButtonArgs(this, graphics, rect, state, glyphColor, orientation, hide);
				this.DispatchDrawShowHideButton(args, internalOnly);
			}
		}
		/// <summary>
		/// Draws a standard spinner button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the spinner button on</param>
		/// <param name="upRect">The display area to use when drawing the up portion of the spinner button</param>
		/// <param name="downRect">The display area to use when drawing the down portion of the spinner button</param>
		/// <param name="upButtonState">The <see cref="ElementState"/> that is being drawn for the up portion of the spinner button</param>
		/// <param name="downButtonState">The <see cref="ElementState"/> that is being drawn for the down portion of the spinner button</param>
		public void DrawUpDownButton(Graphics graphics, Rectangle upRect, Rectangle downRect, ElementState upButtonState, ElementState downButtonState)
		{
			this.DrawUpDownButton(graphics, upRect, downRect, upButtonState, downButtonState, false);
		}

		/// <summary>
		/// Draws a standard spinner button
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to draw the spinner button on</param>
		/// <param name="upRect">The display area to use when drawing the up portion of the spinner button</param>
		/// <param name="downRect">The display area to use when drawing the down portion of the spinner button</param>
		/// <param name="upButtonState">The <see cref="ElementState"/> that is being drawn for the up portion of the spinner button</param>
		/// <param name="downButtonState">The <see cref="ElementState"/> that is being drawn for the down portion of the spinner button</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic rendering logic when drawing the spinner button</param>
		public void DrawUpDownButton(Graphics graphics, Rectangle upRect, Rectangle downRect, ElementState upButtonState, ElementState downButtonState, bool internalOnly)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(ref upRect, "upRect");
			ArgumentGuard.Check(ref downRect, "downRect");
			ArgumentGuard.Check(upButtonState, "upButtonState");
			ArgumentGuard.Check(downButtonState, "downButtonState");

			// Nothing is drawn unless both the up and the down areas are non-empty.
			if (upRect.Width > 0 && upRect.Height > 0 && downRect.Width > 0 && downRect.Height > 0)
			{
				var args = new DrawUpDownButtonArgs(this, graphics, upRect, downRect, upButtonState, downButtonState);
				this.DispatchDrawUpDownButton(args, internalOnly);
			}
		}

		/// <summary>
		/// The custom theme, if any, gets the args first. The built-in theme draws only when the
		/// custom theme did not set HandledFlag. The same pattern is used by every Dispatch* method
		/// below.
		/// </summary>
		internal void DispatchDrawBorder(DrawBorderArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawBorder(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawBorder(e);
		}
		internal void DispatchDrawButton(DrawElementArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawButton(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawButton(e);
		}

		/// <summary>
		/// Draws through the cell-button path with the custom theme enabled, and without the
		/// argument or size checks of DrawCellButton.
		/// </summary>
		internal void DrawElement(Graphics graphics, Rectangle rect, ElementState state)
		{
			DrawElementArgs args = new DrawElementArgs(this, graphics, rect, state);
			this.DispatchDrawCellButton(args, false);
		}
		internal void DispatchDrawCellButton(DrawElementArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawCellButton(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawCellButton(e);
		}

		internal void DrawCheckBoxElement(Graphics graphics, Rectangle rect, ElementState state, CheckState checkState)
		{
			DrawCheckBoxArgs args = new DrawCheckBoxArgs(this, graphics, rect, state, checkState);
			this.DispatchDrawCheckBox(args, false);
		}
		internal void DispatchDrawCheckBox(DrawCheckBoxArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawCheckBox(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawCheckBox(e);
		}

		/// <summary>
		/// Unlike most dispatchers, this one has no internalOnly flag, so the custom theme is
		/// always consulted when present. DispatchDrawMenuItem, DispatchDrawMenuSeparator and
		/// DispatchDrawScrollBar behave the same way.
		/// </summary>
		internal void DispatchDrawComboEditImage(DrawImageArgs e)
		{
			if (this.referenceManager != null)
				this.referenceManager.DrawComboEditImage(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawComboEditImage(e);
		}

		internal void DispatchDrawDropDownButton(DrawElementArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawDropDownButton(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawDropDownButton(e);
		}

		internal void DispatchDrawFocusRectangle(DrawRectangleArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawFocusRectangle(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawFocusRectangle(e);
		}

		internal void DispatchDrawHeader(DrawHeaderArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawHeader(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawHeader(e);
		}

		internal void DispatchDrawHeaderButton(DrawToolBarButtonArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawHeaderButton(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawHeaderButton(e);
		}

		internal void DispatchDrawHeaderSeparator(DrawRectangleArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawHeaderSeparator(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawHeaderSeparator(e);
		}

		internal void DispatchDrawHeaderSortIndicator(DrawSortIndicatorArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawHeaderSortIndicator(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawHeaderSortIndicator(e);
		}

		internal void DispatchDrawHeaderSplitButton(DrawToolBarSplitButtonArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawHeaderSplitButton(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawHeaderSplitButton(e);
		}
		internal void DispatchDrawMenuItem(DrawMenuItemArgs e)
		{
			if (this.referenceManager != null)
				this.referenceManager.DrawMenuItem(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawMenuItem(e);
		}

		internal void DispatchDrawMenuSeparator(DrawMenuItemArgsBase e)
		{
			if (this.referenceManager != null)
				this.referenceManager.DrawMenuSeparator(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawMenuSeparator(e);
		}

		internal void DispatchDrawScrollBar(DrawScrollBarArgs e)
		{
			if (this.referenceManager != null)
				this.referenceManager.DrawScrollBar(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawScrollBar(e);
		}

		internal void DispatchDrawShowHideButton(DrawShowHideButtonArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawShowHideButton(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawShowHideButton(e);
		}

		internal void DispatchDrawUpDownButton(DrawUpDownButtonArgs e, bool internalOnly)
		{
			if (!internalOnly && this.referenceManager != null)
				this.referenceManager.DrawUpDownButton(e);

			if (!e.HandledFlag)
				this.innerThemeManager.DrawUpDownButton(e);
		}

		/// <summary>
		/// Retrieves a specified theme <see cref="Color"/> provided by the theme to the control/toolkit
		/// </summary>
		/// <param name="themeColor">The <see cref="ThemeColor"/> to access</param>
		/// <param name="state">The <see cref="ElementState"/> of the <see cref="Control"/> the theme color is being used for</param>
		/// <returns>The requested color</returns>
		public Color GetThemeColor(ThemeColor themeColor, ElementState state)
		{
			return this.GetThemeColor(themeColor, state, false);
		}

		/// <summary>
		/// Retrieves a specified theme <see cref="Color"/> provided by the theme to the control/toolkit
		/// </summary>
		/// <param name="themeColor">The <see cref="ThemeColor"/> to access</param>
		/// <param name="state">The <see cref="ElementState"/> of the <see cref="Control"/> the theme color is being used for</param>
		/// <param name="internalOnly">Only use the <see cref="PaintManager"/>'s intrinsic color resolution when retrieving the color</param>
		/// <returns>The requested color</returns>
		public Color GetThemeColor(ThemeColor themeColor, ElementState state, bool internalOnly)
		{
			// The custom theme returns Color.Empty to defer. Any other color, including a
			// transparent one, is used as is.
			if (!internalOnly && this.referenceManager != null)
			{
				Color color = this.referenceManager.GetThemeColor(themeColor, state);

				if (!color.IsEmpty)
					return color;
			}

			return this.innerThemeManager.GetThemeColor(themeColor, state);
		}

		/// <summary>
		/// Uses a 10-pixel generic sans-serif font owned by this manager instead of the control
		/// font, so the ellipsis glyph stays the same size in every control. The font is disposed
		/// in ReleaseCachedResources.
		/// </summary>
		internal void DrawEllipsisText(Graphics graphics, Rectangle rect, Color glyphColor)
		{
			if (this.defaultFont == null)
				this.defaultFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular, GraphicsUnit.Pixel, 0);

			string ellipsis = ImageResources.GetString(ResourceKeys.Ellipsis);
			if (this.useCompatibleTextRenderingValue)
			{
				this.DrawStringWithFormat(graphics, ref rect, ellipsis, glyphColor, this.defaultFont, TextFormatSpec.CenteredTextFormat);
			}
			else
			{
				TextFormatFlags flags = TextFormatSpec.CenteredTextFormat.ToTextFormatFlags(this.rightToLeftValue);
				TextRenderer.DrawText(graphics, ellipsis, this.defaultFont, rect, glyphColor, flags);
			}
		}
		/// <summary>
		/// Draws the right edge line first, then a bottom line that stops short of it. Edges are at
		/// Right-1 and Bottom-1 because rectangle right and bottom values are exclusive.
		/// </summary>
		internal void DrawBorderLines(Graphics graphics, Rectangle rect, bool isBorderLine, Color bottomLineColor, LineStyle bottomLineStyle, bool isRightElementLine, Color rightLineColor, LineStyle rightLineStyle)
		{
			int x1 = rect.Right - 1, // the inclusive x of the right edge of the rect
				y1 = rect.Bottom - 1; // the inclusive y of the bottom edge of the rect

			if (isRightElementLine)
			{
				Pen rightLinePen;

				switch (rightLineStyle)
				{
					case LineStyle.DoubleSolid:
					{
						rightLinePen = this.PenFromCache(rightLineColor);
						graphics.DrawLine(rightLinePen, x1, rect.Y, x1, y1);

						// DoubleSolid draws a second line directly inside the first, giving a
						// 2-pixel edge. It is drawn only when the rectangle is wide enough.
						if (x1 >= rect.X + 1)
						{
							x1--;
							graphics.DrawLine(rightLinePen, x1, rect.Y, x1, y1);
						}
					}
						break;

					case LineStyle.DoubleLine:
						rightLinePen = this.PenFromCache(rightLineColor);
						graphics.DrawLine(rightLinePen, x1, rect.Y, x1, y1);

						// DoubleLine leaves a 1-pixel gap between its two lines, so it needs 3
						// pixels of width.
						if (x1 >= rect.X + 2)
						{
							x1 -= 2;
							graphics.DrawLine(rightLinePen, x1, rect.Y, x1, y1);
						}
						break;

					// Other line styles are cast directly to DashStyle, so those LineStyle values
					// must match the DashStyle values.
					default:
						rightLinePen = this.PenFromCache(rightLineColor, (DashStyle)rightLineStyle);
						graphics.DrawLine(rightLinePen, x1, rect.Y, x1, y1);
						break;
				}

				// Moves the bottom line's end left of the innermost right line, so the two lines
				// do not overlap at the corner.
				x1--;
			}

			// Skipped when the right lines used up the whole width.
			if (isBorderLine && x1 >= rect.X)
			{
				Pen bottomLinePen;

				switch (bottomLineStyle)
				{
					case LineStyle.DoubleSolid:
					{
						bottomLinePen = this.PenFromCache(bottomLineColor);
						graphics.DrawLine(bottomLinePen, rect.X, y1, x1, y1);

						if (y1 >= rect.Y + 1)
						{
							y1--;
							graphics.DrawLine(bottomLinePen, rect.X, y1, x1, y1);
						}
					}
						break;

					case LineStyle.DoubleLine:
						bottomLinePen = this.PenFromCache(bottomLineColor);
						graphics.DrawLine(bottomLinePen, rect.X, y1, x1, y1);

						if (y1 >= rect.Y + 2)
						{
							y1 -= 2;
							graphics.DrawLine(bottomLinePen, rect.X, y1, x1, y1);
						}
						break;

					default:
						bottomLinePen = this.PenFromCache(bottomLineColor, (DashStyle)bottomLineStyle);
						graphics.DrawLine(bottomLinePen, rect.X, y1, x1, y1);
						break;
				}
			}
		}
		/// <summary>
		/// With matchElementColor, nothing is painted when the color equals the control's back
		/// color, since the control background already shows it. Otherwise a translucent color is
		/// painted over white first, so the result does not depend on what was drawn beneath.
		/// </summary>
		internal void FillBackground(Graphics graphics, ref Rectangle rect, Color backColor, bool matchElementColor)
		{
			if (matchElementColor)
			{
				if (this.controlBackColor.ToArgb() == backColor.ToArgb())
					return;
			}
			else if (backColor.A < byte.MaxValue)
				graphics.FillRectangle(whiteBrush, rect);

			if (backColor.A > 0)
			{
				Brush backBrush = this.SolidBrushFromCache(backColor);
				graphics.FillRectangle(backBrush, rect);
			}
		}
		/// <summary>
		/// Created once and reused for every disabled image. The instance is owned by this manager
		/// and must not be disposed by callers.
		/// </summary>
		internal ImageAttributes GetDisabledImageAttributes()
		{
			if (this.imageAttributes == null)
				this.imageAttributes = PaintHelpers.CreateGrayscaleAttributes();

			return this.imageAttributes;
		}
		internal ImageAttributes GetImageAttributes()
		{
			if (this.transparencyImageAttributes == null)
				this.transparencyImageAttributes = PaintHelpers.CreateTransparencyAttributes();

			return this.transparencyImageAttributes;
		}
		/// <summary>
		/// The 50% hatch is built from the system colors at the time of the first call. It stays as
		/// is until ReleaseCachedResources.
		/// </summary>
		internal HatchBrush GetHatchBrush()
		{
			if (this.hatchBrush == null)
				this.hatchBrush = new HatchBrush(HatchStyle.Percent50, SystemColors.Control, SystemColors.ControlLightLight);

			return this.hatchBrush;
		}
		/// <summary>
		/// Formats with a general format index are kept in an 11-slot array indexed by that value.
		/// Other formats are keyed by their Key in resourceCache, behind two recent slots. Every
		/// format is built with this control's right-to-left setting, which is fixed for the
		/// manager's lifetime.
		/// </summary>
		internal StringFormat GetStringFormat(TextFormatSpec textHelper)
		{
			StringFormat stringFormat = null;

			int generalFormatIndex = (int)textHelper.Kind;
			if (generalFormatIndex != -1)
			{
				// A freshly created array is empty, so the slot lookup is skipped and the format
				// is built below.
				if (this.formats == null)
					this.formats = new StringFormat[11];
				else
					stringFormat = this.formats[generalFormatIndex];

				if (stringFormat == null)
				{
					stringFormat = textHelper.ToStringFormat(this.rightToLeftValue);
					this.formats[generalFormatIndex] = stringFormat;
				}
				return stringFormat;
			}

			// These keys share resourceCache with the tagged font, pen and brush keys.
			string stringKey = textHelper.Key;

			if (this.lastStringFormat != null)
			{
				if (string.CompareOrdinal(stringKey, this.lastFormatSignature) == 0)
					return this.lastStringFormat as StringFormat;

				if (this.previousStringFormat != null && string.CompareOrdinal(stringKey, this.previousFormatSignature) == 0)
					return this.previousStringFormat as StringFormat;
			}

			if (this.resourceCache == null)
				this.resourceCache = new DisposableTranslationList();
			else
			{
				int cacheIndex = this.resourceCache.IndexOf(stringKey);

				if (cacheIndex != -1)
					stringFormat = this.resourceCache.GetDisposable(cacheIndex) as StringFormat;
			}

			if (stringFormat == null)
			{
				stringFormat = textHelper.ToStringFormat(this.rightToLeftValue);
				this.resourceCache.AddItem(stringKey, stringFormat);
			}

			// Unlike the font and pen caches, the slots shift on every miss, even when the
			// previous slot was empty.
			this.previousStringFormat = this.lastStringFormat;
			this.previousFormatSignature = this.lastFormatSignature;
			this.lastStringFormat = stringFormat;
			this.lastFormatSignature = stringKey;

			return stringFormat;
		}
		/// <summary>
		/// Draws a string using GDI+ for the rendering
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to use for the rendering</param>
		/// <param name="text">The text to draw</param>
		/// <param name="foreColor">The ForeColor of the text</param>
		/// <param name="font">The Font of the text</param>
		/// <param name="rect">The display rectangle (from the text area)</param>
		/// <param name="alignment">The horizontal alignment of the text within the <paramref name="rect"/></param>
		/// <param name="lineAlignment">The vertical alignment of the text within the <paramref name="rect"/></param>
		/// <exception cref="ArgumentNullException"><paramref name="text"/> is <i>null</i> </exception>
		/// <exception cref="ArgumentNullException"><paramref name="font"/> is <i>null</i> </exception>
		public void DrawString(Graphics graphics, string text, Color foreColor, Font font, Rectangle rect, StringAlignment alignment, StringAlignment lineAlignment)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(text, "text");
			ArgumentGuard.Check(font, "font");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(alignment, "alignment");
			ArgumentGuard.Check(lineAlignment, "lineAlignment");

			// Draws when the area is more than 1 pixel in at least one direction and the color has
			// some opacity. Always uses GDI+, whatever the control setting.
			if ((rect.Width > 1 || rect.Height > 1) && foreColor.A > 0)
			{
				TextFormatSpec textHelper = TextFormatSpec.CreateFull(alignment, default(StringFormatFlags), lineAlignment, null, StringTrimming.None);
				this.DrawStringWithFormat(graphics, ref rect, text, foreColor, font, textHelper);
			}
		}

		/// <summary>
		/// Draws a string using GDI+ for the rendering
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to use for the rendering</param>
		/// <param name="text">The text to draw</param>
		/// <param name="foreColor">The ForeColor of the text</param>
		/// <param name="font">The Font of the text</param>
		/// <param name="rect">The display rectangle (from the text area)</param>
		/// <param name="alignment">The horizontal alignment of the text within the <paramref name="rect"/></param>
		/// <param name="lineAlignment">The vertical alignment of the text within the <paramref name="rect"/></param>
		/// <param name="formatFlags">The <see cref="StringFormatFlags"/> to apply</param>
		/// <param name="trimming">The <see cref="StringTrimming"/> to apply</param>
		/// <param name="textRenderMethod">The <see cref="TextRenderMethod"/> to employ when rendering the text</param>
		/// <exception cref="ArgumentNullException"><paramref name="text"/> is <i>null</i> </exception>
		/// <exception cref="ArgumentNullException"><paramref name="font"/> is <i>null</i> </exception>
		public void DrawString(Graphics graphics, string text, Color foreColor, Font font, Rectangle rect, StringAlignment alignment, StringAlignment lineAlignment, StringFormatFlags formatFlags, StringTrimming trimming, TextRenderMethod textRenderMethod)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(text, "text");
			ArgumentGuard.Check(font, "font");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(alignment, "alignment");
			ArgumentGuard.Check(lineAlignment, "lineAlignment");
			ArgumentGuard.Check(formatFlags, "formatFlags");
			ArgumentGuard.Check(trimming, "trimming");
			ArgumentGuard.Check(textRenderMethod, "textRenderMethod");

			// This overload needs both the width and the height to be more than 1 pixel.
			if (rect.Width <= 1 || rect.Height <= 1)
				return;

			TextFormatSpec textHelper = TextFormatSpec.CreateFull(alignment, formatFlags, lineAlignment, null, trimming);

			// Markup is tried only when the text contains '<'. If the formatted painter declines,
			// the tags are stripped and the plain text is drawn. A null result from stripping
			// draws nothing.
			if (textRenderMethod == TextRenderMethod.FormattedText && text.IndexOf('<') != -1)
			{
				if (FormattedTextHelper.DrawText(this, graphics, ref rect, text, foreColor, font, textHelper))
					return;

				text = FormattedTextHelper.ToPlainText(text);

				if (text == null)
					return;
			}

			// Only do the rendering if the text color has some opacity
			if (foreColor.A > 0)
				this.DrawStringWithFormat(graphics, ref rect, text, foreColor, font, textHelper);
		}
		/// <summary>
		/// Draws a string
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to use for the rendering</param>
		/// <param name="text">The text to draw</param>
		/// <param name="foreColor">The text color</param>
		/// <param name="font">The Font to use</param>
		/// <param name="rect">The display rectangle (from the text area)</param>
		/// <param name="alignment">The horizontal alignment of the text within the <paramref name="rect"/></param>
		/// <param name="lineAlignment">The vertical alignment of the text within the <paramref name="rect"/></param>
		/// <param name="useCompatibleTextRendering">Whether GDI+ rendering/ GDI rendering should be employed</param>
		public void DrawString(Graphics graphics, string text, Color foreColor, Font font, Rectangle rect, StringAlignment alignment, StringAlignment lineAlignment, bool useCompatibleTextRendering)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(text, "text");
			ArgumentGuard.Check(font, "font");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(alignment, "alignment");
			ArgumentGuard.Check(lineAlignment, "lineAlignment");

			if ((rect.Width > 1 || rect.Height > 1) && foreColor.A > 0)
			{
				TextFormatSpec textHelper = TextFormatSpec.CreateFull(alignment, default(StringFormatFlags), lineAlignment, null, StringTrimming.None);

				// The caller's flag chooses between GDI+ DrawString and GDI TextRenderer. The
				// control's own setting is ignored here.
				if (useCompatibleTextRendering)
					this.DrawStringWithFormat(graphics, ref rect, text, foreColor, font, textHelper);
				else
				{
					TextFormatFlags flags = textHelper.ToTextFormatFlags(this.rightToLeftValue);
					TextRenderer.DrawText(graphics, text, font, rect, foreColor, flags);
				}
			}
		}
		/// <summary>
		/// Draws a string
		/// </summary>
		/// <param name="graphics">The <see cref="Graphics"/> device to use for the rendering</param>
		/// <param name="text">The text to draw</param>
		/// <param name="foreColor">The text color</param>
		/// <param name="font">The Font to use</param>
		/// <param name="rect">The display rectangle (from the text area)</param>
		/// <param name="alignment">The horizontal alignment of the text within the <paramref name="rect"/></param>
		/// <param name="lineAlignment">The vertical alignment of the text within the <paramref name="rect"/></param>
		/// <param name="formatFlags">The <see cref="StringFormatFlags"/> to apply</param>
		/// <param name="trimming">The <see cref="StringTrimming"/> to apply</param>
		/// <param name="useCompatibleTextRendering">Whether GDI+ rendering/ GDI rendering should be employed</param>
		public void DrawString(Graphics graphics, string text, Color foreColor, Font font, Rectangle rect, StringAlignment alignment, StringAlignment lineAlignment, StringFormatFlags formatFlags, StringTrimming trimming, bool useCompatibleTextRendering)
		{
			ArgumentGuard.Check(graphics, "graphics");
			ArgumentGuard.Check(text, "text");
			ArgumentGuard.Check(font, "font");
			ArgumentGuard.Check(ref rect, "rect");
			ArgumentGuard.Check(alignment, "alignment");
			ArgumentGuard.Check(lineAlignment, "lineAlignment");
			ArgumentGuard.Check(formatFlags, "formatFlags");
			ArgumentGuard.Check(trimming, "trimming");

			if ((rect.Width <= 1 && rect.Height <= 1) || foreColor.A <= 0)
				return;

			TextFormatSpec textHelper = TextFormatSpec.CreateFull(alignment, formatFlags, lineAlignment, null, trimming);

			if (useCompatibleTextRendering)
				this.DrawStringWithFormat(graphics, ref rect, text, foreColor, font, textHelper);
			else
			{
				TextFormatFlags flags = textHelper.ToTextFormatFlags(this.rightToLeftValue);
				TextRenderer.DrawText(graphics, text, font, rect, foreColor, flags);
			}
		}

		/// <summary>
		/// Same markup handling as DrawString, but uses the control's UseCompatibleTextRendering
		/// setting and does no argument or size checks. Callers must pass non-null text and a style
		/// with a font.
		/// </summary>
		internal void RenderText(Graphics graphics, ref Rectangle rect, TextStyle textStyle, string text)
		{
			if (textStyle.RenderMethod == TextRenderMethod.FormattedText && text.IndexOf('<') != -1)
			{
				if (FormattedTextHelper.DrawText(this, graphics, ref rect, text, textStyle.TextColor, textStyle.Font, textStyle.Format))
					return;

				text = FormattedTextHelper.ToPlainText(text);

				if (text == null)
					return;
			}

			if (textStyle.TextColor.A > 0)
			{
				if (this.useCompatibleTextRenderingValue)
				{
					this.DrawStringWithFormat(graphics, ref rect, text, textStyle.TextColor, textStyle.Font, textStyle.Format);
					return;
				}

				TextFormatFlags flags = textStyle.Format.ToTextFormatFlags(this.rightToLeftValue);
				TextRenderer.DrawText(graphics, text, textStyle.Font, rect, textStyle.TextColor, flags);
			}
		}
		/// <summary>
		/// The brush and StringFormat come from the caches, so they are shared and must not be
		/// disposed here.
		/// </summary>
		internal void DrawStringWithFormat(Graphics graphics, ref Rectangle rect, string text, Color foreColor, Font font, TextFormatSpec textHelper)
		{
			var solid_brush = this.SolidBrushFromCache(foreColor);
			var string_format = this.GetStringFormat(textHelper);
			graphics.DrawString(text, font, solid_brush, rect, string_format);
		}
		#endregion
		#region Private variables
		private ImageAttributes imageAttributes;
		private DisposableTranslationList resourceCache;
		private Font defaultFont;
		private ImageAttributes transparencyImageAttributes;
		private HatchBrush hatchBrush;
		/// <summary>
		/// Static and shared across every instance and thread of the UI. These stores are created
		/// lazily without locking.
		/// </summary>
		private static PropertyStore knownColorBrushes;
		private static PropertyStore knownColorPens;
		private object lastBrush;
		private object previousBrush;
		private int lastBrushArgb;
		private int previousBrushArgb;
		private int defaultFontSizeKey;
		private int defaultFontHash;
		private object lastFont;
		private object previousFont;
		private int lastFontSizeKey;
		private int lastFontHash;
		private int previousFontSizeKey;
		private int previousFontHash;
		private object lastPen;
		private object previousPen;
		private int lastPenArgb;
		private int previousPenArgb;
		private DashStyle lastPenStyle;
		private DashStyle previousPenStyle;
		private StringFormat[] formats;
		private object lastStringFormat;
		private object previousStringFormat;
		private string lastFormatSignature;
		private string previousFormatSignature;
		internal readonly Color controlBackColor;
		internal readonly bool customHeaderStyleValue;
		internal readonly bool drawImagesDisabledValue;
		internal readonly bool focusedValue;
		/// <summary>
		/// Stored as object and cast on read. For controls that are not ListControlBase these stay
		/// null, so GroupHeaderFont and HeaderFont return null.
		/// </summary>
		private readonly object groupHeaderFont, headerFont;
		private readonly object font;
		internal readonly Color foreColorValue;
		internal readonly IconSet iconSetValue;
		internal readonly MenuStyle menuStyleValue;
		internal readonly bool rightToLeftValue;
		internal readonly ElementState elementStateValue;
		internal readonly ThemeStyle themeStyleValue;
		/// <summary>
		/// Not readonly, unlike the other captured settings, so it can be changed after
		/// construction.
		/// </summary>
		internal bool useCompatibleTextRenderingValue;
		internal readonly bool usingVisualStylesValue;
		#endregion
		#region Private Static
		/// <summary>
		/// Black and white come from the shared Pens and Brushes stores so they need no caching and
		/// are never disposed here.
		/// </summary>
		private static Brush blackBrush = Brushes.Black;
		private static Brush whiteBrush = Brushes.White;
		private static Pen blackPen = Pens.Black;
		private static Pen whitePen = Pens.White;
		#endregion
	}
}
