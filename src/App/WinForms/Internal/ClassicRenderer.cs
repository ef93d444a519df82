namespace App.WinForms.Internal {
	using System;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;

	using Almelix.WinForms.Drawing;

	/// <summary>
	/// Paints elements in the classic Windows look.
	/// </summary>
	internal sealed partial class ClassicRenderer : ThemeProviderBase {
		/// <summary>
		/// Creates a new instance of the classic renderer.
		/// </summary>
		private ClassicRenderer() {
			// Empty.
		}

		internal override bool IsActive { get { return false; } }

		/// <summary>
		/// Gets the shared instance of the classic renderer.
		/// </summary>
		/// <returns>The shared instance of the classic renderer.</returns>
		internal static ClassicRenderer Instance { get {
			// The shared instance is held weakly. Once no caller holds it, it can be collected
			// along with its image cache, and the next access creates a fresh one.
			ClassicRenderer res = null;
			if (instanceReference != null) {
				res = instanceReference.Target as ClassicRenderer;
			}
			if (res == null) {
				res = new ClassicRenderer();
				instanceReference = new WeakReference(res);
			}
			return res;
		} }

		private void HandleThemeChanged() {
			if (imageCache != null) {
				// Cached images are recoloured for the old system colours. They are disposed and
				// dropped under the writer lock so readers never see a partly cleared list.
				cacheLock.AcquireWriterLock(Timeout.Infinite);
				try {
					imageCache.ClearDisposing(true);
					imageCache = null;
				}
				finally {
					cacheLock.ReleaseWriterLock();
				}
			}
			// The menu item painters are rebuilt lazily on next use, so they pick up the new
			// colours.
			defaultPainter = null;
			fallbackPainter = null;
			themePainter = null;
		}

		private MenuItemRendererBase DefaultPainter { get {
			if (defaultPainter == null) {
				defaultPainter = new ClassicMenuItemRenderer();
			}
			return defaultPainter;
		} }

		private MenuItemRendererBase FallbackPainter { get {
			if (fallbackPainter == null) {
				fallbackPainter = new GradientMarginMenuItemRenderer();
			}
			return fallbackPainter;
		} }

		private MenuItemRendererBase ThemePainter { get {
			if (themePainter == null) {
				themePainter = new ThemedMenuItemRenderer(ToggleState.Off);
			}
			return themePainter;
		} }

		/// <summary>
		/// Picks the menu item painter of the paint manager's menu style: OfficeXP paints in the
		/// classic system colours, Office2003 in the colours of the active theme region and
		/// Office2007 in the fixed warm palette.
		/// </summary>
		private MenuItemRendererBase GetMenuPainter(PaintManager paintManager) {
			switch (paintManager.menuStyleValue) {
				case MenuStyle.Office2003: return FallbackPainter;
				case MenuStyle.Office2007: return ThemePainter;
				default: return DefaultPainter;
			}
		}

		/// <summary>
		/// Draws a menu item.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawMenuItem(DrawMenuItemArgs args) {
			GetMenuPainter(args.OwnerPaintManager).PaintItem(args);
		}

		/// <summary>
		/// Draws a menu separator.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawMenuSeparator(DrawMenuItemArgsBase args) {
			GetMenuPainter(args.OwnerPaintManager).PaintItem(args);
		}

		/// <summary>
		/// Gets the width of a cell button, room for the ellipsis inside a 2-pixel frame.
		/// </summary>
		public override int CellButtonWidth { get { return 16; } }

		/// <summary>
		/// Gets the size of a header button: a 16x16 image inside a 2-pixel frame.
		/// </summary>
		public override Size HeaderButtonSize { get { return new Size(20, 20); } }

		/// <summary>
		/// Gets the width of a header drop-down button, room for the 7-pixel arrow and its border.
		/// </summary>
		public override int HeaderDropDownButtonWidth { get { return 11; } }

		/// <summary>
		/// Gets the width of a header tool bar separator.
		/// </summary>
		public override int HeaderSeparatorWidth { get { return 6; } }

		/// <summary>
		/// Gets the size of a show/hide button: the 9x5 glyph, either way round, inside a 2-pixel
		/// inset.
		/// </summary>
		public override Size ShowHideButtonSize { get { return new Size(13, 13); } }

		/// <summary>
		/// Gets the amount of time between two repetitions of the Drop Down button is pressed.
		/// </summary>
		public override int DropDownRepeatTime { get { return 21; } }

		/// <summary>
		/// Gets the preferred size of a check box.
		/// </summary>
		public override Size CheckBoxSize { get { return new Size(13, 13); } }

		/// <summary>
		/// Draws a single-pixel border that has the specified border style.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawBorder(DrawBorderArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			switch (args.BorderStyle) {
				default: return;
				case BorderStyle.FixedSingle:
					PaintHelpers.DrawRectangleBorder(args.Canvas, ref bounds, SystemPens.WindowFrame);
					return;
				case BorderStyle.Fixed3D:
					ControlPaint.DrawBorder3D(args.Canvas, bounds, Border3DStyle.Sunken);
					return;
			}
		}

		/// <summary>
		/// Draws a button.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawButton(DrawElementArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			ControlPaint.DrawButton(args.Canvas, bounds, GetButtonStateFromElementState(args.ElementStateValue));
		}

		/// <summary>
		/// Draws a button.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawCellButton(DrawElementArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			ControlPaint.DrawButton(args.Canvas, bounds, FlatCombo_GetComboButtonState(args.ElementStateValue));
			// The ellipsis is drawn only if the frame inset leaves room. Pressed state shifts it
			// like the button face.
			if (PaintHelpers.TryInsetFrame(ref bounds, args.ElementStateValue == ElementState.Pressed, args.OwnerPaintManager.rightToLeftValue)) {
				args.OwnerPaintManager.DrawEllipsisText(args.Canvas, bounds, SystemColors.ControlText);
			}
		}

		/// <summary>
		/// Draws a check box.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawCheckBox(DrawCheckBoxArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			Size sz = CheckBoxSize;
			// The 13x13 box shrinks to fit small cells and is then centred in them.
			sz.Width = Math.Min(sz.Width, bounds.Width);
			sz.Height = Math.Min(sz.Height, bounds.Height);
			bounds = PaintHelpers.CenterFitRectangle(bounds, sz);

			ButtonState state = ButtonState.Flat;
			if (args.CheckStateValue == CheckState.Checked) {
				state |= ButtonState.Checked;
			}
			if (args.ElementStateValue == ElementState.Disabled) {
				state |= ButtonState.Inactive;
			}
			ControlPaint.DrawCheckBox(args.Canvas, bounds, state);
			// Classic check boxes have no indeterminate look, so a dark square is filled 3 pixels
			// inside the box. This is skipped when the box is 3 pixels or smaller.
			if (args.CheckStateValue == CheckState.Indeterminate && bounds.Width > 3 && bounds.Height > 3) {
				bounds.Inflate(-3, -3);
				args.Canvas.FillRectangle(SystemBrushes.ControlDark, bounds);
			}
		}

		/// <summary>
		/// Draws the image in a combo editor image area.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawComboEditImage(DrawImageArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			args.Draw();
		}

		/// <summary>
		/// Draws a drop down button.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawDropDownButton(DrawElementArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			ControlPaint.DrawComboButton(args.Canvas, bounds, GetButtonStateFromElementState(args.ElementStateValue));
		}

		/// <summary>
		/// Draws a focus rectangle.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawFocusRectangle(DrawRectangleArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			// The frame is first cleared to the window colour so the dotted focus lines show on a
			// known background.
			PaintHelpers.DrawRectangleBorder(args.Canvas, ref bounds, SystemPens.FromSystemColor(SystemColors.Window));
			ControlPaint.DrawFocusRectangle(args.Canvas, bounds);
		}

		/// <summary>
		/// Draws a grid header.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawHeader(DrawHeaderArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			Graphics graphics = args.Canvas;
			PaintManager paintManager = args.OwnerPaintManager;
			ControlPaint.DrawButton(graphics, bounds, GetButtonStateFromElementState(args.ElementStateValue));
			// Custom-styled hot headers get a fill 2 pixels inside the button edge, lightened by
			// 10 in HSL luminance. This needs more than 4 pixels each way.
			if (args.CustomStyleFlag && args.ElementStateValue == ElementState.Hot && bounds.Width > 4 && bounds.Height > 4) {
				bounds.Inflate(-2, -2);
				Color hotColor = DrawingSupport.AdjustColorHsl(SystemColors.Control, 0, 0, 10);
				paintManager.FillBackground(graphics, ref bounds, hotColor, false);
			}
		}

		/// <summary>
		/// Draws a tool bar button.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawHeaderButton(DrawToolBarButtonArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			ElementState state = args.ElementStateValue;
			// A stuck button looks sunken while normal or hot, the same as a pressed one.
			if (((args.Stuck && (state == ElementState.Normal || state == ElementState.Hot)) || state == ElementState.Pressed)) {
				PaintHelpers.DrawSunkenBorder(args.Canvas, ref bounds);
			}
			else if (state == ElementState.Hot) {
				PaintHelpers.DrawRaisedBorder(args.Canvas, ref bounds);
			}
			if (PaintHelpers.TryInsetFrameWithImage(ref bounds, state == ElementState.Pressed, args.OwnerPaintManager.rightToLeftValue, args.ImageValue)) {
				args.DrawImage(bounds);
			}
		}

		/// <summary>
		/// Draws a tool bar separator.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawHeaderSeparator(DrawRectangleArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			// The separator is a 1-pixel-wide line down the middle of the given bounds.
			bounds = PaintHelpers.CenterFitRectangle(bounds, new Size(1, bounds.Height));
			args.Canvas.FillRectangle(SystemBrushes.ControlDark, bounds);
		}

		/// <summary>
		/// Draws a tool bar split button.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawHeaderSplitButton(DrawToolBarSplitButtonArgs args) {
			ElementState butState = args.ButtonStateValue;
			ElementState arrowState = args.DropDownButtonStateValue;
			// The button and arrow halves light up together. If either half is hot or pressed, the
			// other half is shown hot.
			if (butState == ElementState.Hot) {
				arrowState = ElementState.Hot;
			}
			else if (butState == ElementState.Pressed) {
				// A pressed button that is not active makes both halves appear hot rather than
				// pressed.
				if (args.ButtonActiveFlag) {
					arrowState = ElementState.Hot;
				}
				else {
					butState = arrowState = ElementState.Hot;
				}
			}
			else if (arrowState == ElementState.Hot) {
				butState = ElementState.Hot;
			}
			else if (arrowState == ElementState.Pressed) {
				butState = ElementState.Hot;
			}

			// An inactive button is never drawn hot. It falls back to Normal, which draws no
			// border unless it is checked.
			if (butState == ElementState.Hot && !args.ButtonActiveFlag) {
				butState = ElementState.Normal;
			}
			Graphics gr = args.Canvas;
			Rectangle bounds = args.ButtonRectangleValue;
			if (bounds.Width > 0 && bounds.Height > 0) {
				if (butState == ElementState.Normal) {
					if (args.ButtonCheckedFlag) {
						PaintHelpers.DrawRectangleBorder(gr, ref bounds, SystemPens.ControlDark);
					}
				}
				else if (butState == ElementState.Hot) {
					PaintHelpers.DrawRaisedBorder(gr, ref bounds);
				}
				else if (butState == ElementState.Pressed) {
					PaintHelpers.DrawSunkenBorder(gr, ref bounds);
				}
				if (PaintHelpers.TryInsetFrameWithImage(ref bounds, butState == ElementState.Pressed, args.OwnerPaintManager.rightToLeftValue, args.ButtonImageValue)) {
					args.DrawImage(bounds);
				}
			}

			bounds = args.DropDownButtonRectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			Brush brush;
			switch (arrowState) {
				case ElementState.Hot:
					PaintHelpers.DrawRaisedBorder(gr, ref bounds);
					break;
				case ElementState.Pressed:
					PaintHelpers.DrawSunkenBorder(gr, ref bounds);
					break;
			}
			// The arrow needs at least 7x5 pixels after the border has inset the bounds. Smaller
			// drop-down parts show only their border.
			if (bounds.Width < 7 || bounds.Height < 5) {
				return;
			}
			if (arrowState == ElementState.Disabled) {
				brush = SystemBrushes.FromSystemColor(SystemColors.GrayText);
			}
			else {
				brush = SystemBrushes.ControlText;
			}
			PaintHelpers.FillDownArrow(gr, ref bounds, arrowState == ElementState.Pressed, brush);
		}

		/// <summary>
		/// Draws a grid header sort indicator.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawHeaderSortIndicator(DrawSortIndicatorArgs args) {
			Rectangle bounds = args.RectangleValue;
			// If the given rectangle is too small for the 9x5 arrow, the element's full bounds are
			// tried instead. If those are also too small, nothing is drawn.
			if (bounds.Width < 9 || bounds.Height < 5) {
				bounds = args.BoundsValue;
			}
			if (bounds.Width >= 9 && bounds.Height >= 5) {
				Color color = args.GlyphColorValue;
				Brush brush = args.OwnerPaintManager.SolidBrushFromCache(color);
				PaintHelpers.FillSmallUpArrow(args.Canvas, ref bounds, args.AscendingFlag, brush);
			}
		}

		/// <summary>
		/// Draws a scroll bar.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawScrollBar(DrawScrollBarArgs args) {
			if (args.ElementsValue == ScrollBarElements.None) {
				return;
			}
			ScrollButton arrow1Kind;
			ScrollButton arrow2Kind;
			if (args.Vertical) {
				arrow1Kind = ScrollButton.Up;
				arrow2Kind = ScrollButton.Down;
			}
			else {
				arrow1Kind = ScrollButton.Left;
				arrow2Kind = ScrollButton.Right;
			}
			Graphics gr = args.Canvas;

			if ((args.ElementsValue & ScrollBarElements.Arrow1) != 0) {
				Rectangle arrow1Bounds = args.Arrow1Rectangle;
				if (arrow1Bounds.Width > 0) {
					ControlPaint.DrawScrollButton(gr, args.Arrow1Rectangle, arrow1Kind, GetButtonStateFromElementState(args.ArrowState1Value));
				}
			}

			if ((args.ElementsValue & ScrollBarElements.Track1) != 0) {
				Rectangle track1Bounds = args.Track1Rectangle;
				if (track1Bounds.Width > 0) {
					gr.FillRectangle(args.OwnerPaintManager.GetHatchBrush(), args.Track1Rectangle);
				}
			}

			if ((args.ElementsValue & ScrollBarElements.Thumb) != 0) {
				Rectangle thumbBounds = args.ThumbRectangle;
				if (thumbBounds.Width > 0) {
					ElementState state = args.ThumbStateValue;
					// The thumb never shows pressed or hot. Anything but Disabled is drawn as
					// Normal.
					if (state != ElementState.Disabled) {
						state = ElementState.Normal;
					}
					ControlPaint.DrawButton(gr, args.ThumbRectangle, FlatCombo_GetComboButtonState(state));
				}
			}

			if ((args.ElementsValue & ScrollBarElements.Track2) != 0) {
				Rectangle track2Bounds = args.Track2Rectangle;
				if (track2Bounds.Width > 0) {
					gr.FillRectangle(args.OwnerPaintManager.GetHatchBrush(), args.Track2Rectangle);
				}
			}

			if ((args.ElementsValue & ScrollBarElements.Arrow2) != 0) {
				if (args.Arrow2Rectangle.Width > 0) {
					ControlPaint.DrawScrollButton(gr, args.Arrow2Rectangle, arrow2Kind, GetButtonStateFromElementState(args.ArrowState2Value));
				}
			}
		}

		/// <summary>
		/// Draws a show/hide button.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawShowHideButton(DrawShowHideButtonArgs args) {
			Rectangle bounds = args.RectangleValue;
			if (bounds.Width <= 0 || bounds.Height <= 0) {
				return;
			}
			switch (args.ElementStateValue) {
				case ElementState.Hot:
					PaintHelpers.DrawRaisedBorder(args.Canvas, ref bounds);
					break;
				case ElementState.Pressed:
					PaintHelpers.DrawSunkenBorder(args.Canvas, ref bounds);
					break;
			}
			DrawShowHideGlyph(args);
		}

		/// <summary>
		/// Draws an up-down button.
		/// </summary>
		/// <param name="args">The arguments specifying what to draw.</param>
		public override void DrawUpDownButton(DrawUpDownButtonArgs args) {
			Rectangle bounds = args.UpRectangle;
			Graphics graphics = args.Canvas;
			Brush textBrush;
			if (bounds.Width > 0 && bounds.Height > 0) {
				ControlPaint.DrawButton(graphics, bounds, GetButtonStateFromElementState(args.UpButtonStateValue));
				if (args.UpButtonStateValue == ElementState.Disabled) {
					textBrush = SystemBrushes.FromSystemColor(SystemColors.GrayText);
				}
				else {
					textBrush = SystemBrushes.ControlText;
				}
				PaintHelpers.FillUpArrow(graphics, ref bounds, args.UpButtonStateValue == ElementState.Pressed, textBrush);
			}
			bounds = args.DownRectangle;
			if (bounds.Width > 0 && bounds.Height > 0) {
				ControlPaint.DrawButton(graphics, bounds, GetButtonStateFromElementState(args.DownButtonStateValue));
				if (args.DownButtonStateValue == ElementState.Disabled) {
					textBrush = SystemBrushes.FromSystemColor(SystemColors.GrayText);
				}
				else {
					textBrush = SystemBrushes.ControlText;
				}
				PaintHelpers.FillDownArrow(graphics, ref bounds, args.DownButtonStateValue == ElementState.Pressed, textBrush);
			}
		}

		/// <summary>
		/// Gets the location of the drop down arrow in combo boxes, drop down buttons and up-downs.
		/// </summary>
		public override DropDownButtonLocation DropDownButtonLocation { get { return DropDownButtonLocation.Default; } }

		/// <summary>
		/// Returns the color for the specified element in the current look.
		/// </summary>
		/// <param name="themeColor">The identifier of the element.</param>
		/// <param name="state">The state of the element.</param>
		/// <returns>The color of the element.</returns>
		public override Color GetThemeColor(ThemeColor themeColor, ElementState state) {
			switch (themeColor) {
				case ThemeColor.Border:
					return SystemColors.WindowFrame;

				case ThemeColor.BorderFill:
					return SystemColors.Window;

				case ThemeColor.ToolBarButtonGlyph:
				case ThemeColor.GroupHeaderGlyph:
				case ThemeColor.HeaderGlyph:
					// High contrast overrides the disabled state. Otherwise disabled glyphs use
					// grey text at alpha 150.
					if (SystemInformation.HighContrast) {
						return SystemColors.Highlight;
					}
					else if (state == ElementState.Disabled) {
						return Color.FromArgb(150, SystemColors.GrayText);
					}
					else {
						return SystemColors.GrayText;
					}

				case ThemeColor.HeaderHot:
					return DrawingSupport.AdjustColorHsl(SystemColors.Control, 0, 0, 10);
			}
			// Colours without their own case fall back to text colours chosen by enabled state.
			if (state == ElementState.Disabled) {
				return SystemColors.GrayText;
			}
			else {
				return SystemColors.ControlText;
			}
		}

		/// <summary>
		/// Gets the minimum height of an editor.
		/// </summary>
		public override int EditorMinimumHeight { get { return 12; } }

		/// <summary>
		/// Gets the size of a combo button.
		/// </summary>
		public override Size ComboButtonSize { get { return new Size(23, 23); } }

		/// <summary>
		/// Gets the combo box button's width.
		/// </summary>
		public override int ComboButtonWidth { get { return 6; } }

		/// <summary>
		/// Gets the size of the icons in the combo box and grid rows.
		/// </summary>
		public override Size IconSize { get { return new Size(13, 13); } }

		/// <summary>
		/// Gets the alignment of the sort indicator in the grid.
		/// </summary>
		public override SortIndicatorAlignment SortIndicatorAlignment { get { return SortIndicatorAlignment.AlignContent; } }

		/// <summary>
		/// Gets the size sort indicator in the grid.
		/// </summary>
		public override Size SortIndicatorSize { get { return new Size(9, 5); } }

		/// <summary>
		/// Acts upon changes in the system colors.
		/// </summary>
		public override void SystemColorsChanged() {
			HandleThemeChanged();
		}

		/// <summary>
		/// Acts upon changes in the system themes.
		/// </summary>
		public override void SystemThemeChanged() {
			HandleThemeChanged();
		}

		internal IDisposable GetOrAddCachedImage(string key, IDisposable value) {
			// Double-checked creation keeps the lock from being made twice when two threads cache
			// their first image at once.
			if (cacheLock == null) {
				lock (this) {
					if (cacheLock == null) {
						cacheLock = new ReaderWriterLock();
					}
				}
			}
			// A writer lock is taken because the lookup and the insert must happen as one step.
			// Otherwise two threads could both add the same key.
			cacheLock.AcquireWriterLock(Timeout.Infinite);
			try {
				// The cache list is created lazily on first insert. HandleThemeChanged sets it
				// back to null.
				if (imageCache == null) {
					imageCache = new DisposableTranslationList();
					imageCache.AddItem(key, value);
					return value;
				}
				else {
					int index = imageCache.IndexOf(key);
					if (index == -1) {
						imageCache.AddItem(key, value);
						return value;
					}
					else {
						// The duplicate passed in is disposed here. Only the instance held by the
						// cache stays alive.
						value.Dispose();
						return imageCache.GetDisposable(index);
					}
				}
			}
			finally {
				cacheLock.ReleaseWriterLock();
			}
		}

		internal static string BuildKeyPrefix(ThemePart id, int c0) {
			return checked((char)((int)id | (c0<<8))).ToString();
		}

		internal static string BuildKeyWithValue(ThemePart id, int c0, int color) {
			char[] chars = new char[3];
			chars[0] = checked((char)((int)id | (c0<<8)));
			// The 32-bit colour is split into two 16-bit chars. For example, 0xFF102030 gives
			// 0x2030 then 0xFF10. Masking after the shift drops sign extension, so negative ARGB
			// values still fit.
			chars[1] = checked((char)(color & 0xFFFF));
			chars[2] = checked((char)((color>>16) & 0xFFFF));
			return new string(chars);
		}

		internal static string AppendKeyData(string key, int color0, int color1) {
			char[] chars = new char[4];
			// Two colours are appended as four chars, each colour low half first, in the same
			// layout as BuildKeyWithValue.
			chars[0] = checked((char)(color0 & 0xFFFF));
			chars[1] = checked((char)((color0>>16) & 0xFFFF));
			chars[2] = checked((char)(color1 & 0xFFFF));
			chars[3] = checked((char)((color1>>16) & 0xFFFF));
			return key + new string(chars);
		}

		internal IDisposable FindCachedImage(string key) {
			// This early check skips taking the lock when nothing is cached. The second check
			// under the lock covers a cache cleared in between. Returns null when the key is
			// missing.
			if (imageCache != null) {
				cacheLock.AcquireReaderLock(Timeout.Infinite);
				try {
					if (imageCache != null) {
						int index = imageCache.IndexOf(key);
						if (index != -1) {
							return imageCache.GetDisposable(index);
						}
					}
				}
				finally {
					cacheLock.ReleaseReaderLock();
				}
			}
			return null;
		}

		internal static void DrawMenuItemText(DrawMenuItemArgs args, Color textColor) {
			Graphics graphics = args.Canvas;
			PaintManager paintManager = args.OwnerPaintManager;
			Rectangle bounds = args.TextRectangleValue;
			string text = args.TextValue;
			TextFormatSpec format;
			// Whitespace-only text is skipped. The shortcut is drawn into the same bounds using
			// its own format, which handles its placement.
			if (text != null && (text = text.Trim()).Length != 0) {
				format = TextFormatSpec.EllipsisLineLimitTextFormat;
				if (paintManager.useCompatibleTextRenderingValue) {
					paintManager.DrawStringWithFormat(graphics, ref bounds, text, textColor, args.FontValue, format);
				}
				else {
					TextFormatFlags textFlags = format.ToTextFormatFlags(paintManager.rightToLeftValue);
					TextRenderer.DrawText(graphics, text, args.FontValue, bounds, textColor, textFlags);
				}
			}
			if (args.ShortcutValue != Shortcut.None) {
				text = DrawingSupport.GetLocalizedString(args.ShortcutValue);
				if (text != null && (text = text.Trim()).Length != 0) {
					format = TextFormatSpec.FarEllipsisTextFormat;
					if (paintManager.useCompatibleTextRenderingValue) {
						paintManager.DrawStringWithFormat(graphics, ref bounds, text, textColor, args.FontValue, format);
						return;
					}
					TextFormatFlags textFlags = format.ToTextFormatFlags(paintManager.rightToLeftValue);
					TextRenderer.DrawText(graphics, text, args.FontValue, bounds, textColor, textFlags);
				}
			}
		}

		internal void DrawShowHideGlyph(DrawShowHideButtonArgs args) {
			// The glyph needs at least 9x5 horizontally or 5x9 vertically after a 2-pixel inset on
			// each side. Smaller buttons get only their border.
			Rectangle bounds = Rectangle.Inflate(args.RectangleValue, -2, -2);
			Orientation orientation = args.OrientationValue;
			if (orientation == Orientation.Horizontal) {
				if (bounds.Width < 9 || bounds.Height < 5) {
					return;
				}
			}
			else {
				if (bounds.Width < 5 || bounds.Height < 9) {
					return;
				}
			}
			Color color = args.GlyphColorValue;
			int colorArgb = color.ToArgb();
			// The key packs the orientation, the hide flag (0 or 1) and the full ARGB colour. Any
			// change to one of these gives a different cache entry.
			string key = BuildKeyWithValue(orientation == Orientation.Horizontal ? ThemePart.ShowHideHorizontal : ThemePart.ShowHideVertical, args.HideFlag ? 1 : 0, colorArgb);
			Bitmap cachedBitmap = FindCachedImage(key) as Bitmap;
			if (cachedBitmap == null) {
				if (orientation == Orientation.Horizontal) {
					cachedBitmap = ImageResources.GetBitmap(ImageKeys.ShowHideHorizontal);
				}
				else {
					cachedBitmap = ImageResources.GetBitmap(ImageKeys.ShowHideVertical);
				}
				// The stored glyph is drawn in black. Black pixels are replaced with the glyph
				// colour, and the colour's ARGB is part of the key, so each colour gets its own
				// cached bitmap.
				cachedBitmap = PaintHelpers.RecolorBitmap(args.Canvas, cachedBitmap, Color.Black, color);
				// Another thread may have cached the same key in the meantime, so the returned
				// image is used rather than the one just made. That call disposes the new bitmap
				// when the key already exists.
				cachedBitmap = GetOrAddCachedImage(key, cachedBitmap) as Bitmap;
			}

			if (orientation == Orientation.Horizontal) {
				bounds = PaintHelpers.CenterFitRectangle(bounds, new Size(9, 5));
			}
			else {
				bounds = PaintHelpers.CenterFitRectangle(bounds, new Size(5, 9));
			}
			bool rightToLeft = args.OwnerPaintManager.rightToLeftValue;
			// A pressed glyph moves one pixel down and one pixel toward the reading direction,
			// which is left in right-to-left layouts.
			if (args.ElementStateValue == ElementState.Pressed) {
				if (rightToLeft) {
					bounds.Offset(-1, 1);
				}
				else {
					bounds.Offset(1, 1);
				}
			}
			if (orientation == Orientation.Horizontal) {
				// A negative width mirrors the image horizontally. This happens when right-to-left
				// equals the hide flag, so hiding in left-to-right and showing in right-to-left
				// share one mirrored arrow.
				if (rightToLeft == args.HideFlag) {
					bounds.X += bounds.Width;
					bounds.Width = -bounds.Width;
				}
			}
			else {
				// A negative height flips the glyph vertically whenever it is not hiding.
				if (!args.HideFlag) {
					bounds.Y += bounds.Height;
					bounds.Height = -bounds.Height;
				}
			}
			// The source rectangle needs positive sizes even when the destination is mirrored,
			// hence Math.Abs. For example, a destination width of -9 reads a 9-pixel-wide source.
			args.Canvas.DrawImage(cachedBitmap, bounds, 0, 0, Math.Abs(bounds.Width),  Math.Abs(bounds.Height), GraphicsUnit.Pixel);
		}

		private static ButtonState GetButtonStateFromElementState(ElementState element) {
			switch (element) {
				case ElementState.Normal:
				case ElementState.Hot:
					return ButtonState.Normal;
				case ElementState.Pressed:
					// Pressed buttons add Flat to Pushed. This differs from
					// FlatCombo_GetComboButtonState, which uses Pushed alone. Disabled and any
					// other state map to Inactive.
					return ButtonState.Flat | ButtonState.Pushed;
				default:
					return ButtonState.Inactive;
			}
		}

		private static ButtonState FlatCombo_GetComboButtonState(ElementState getFrom) {
			switch (getFrom) {
				case ElementState.Normal:
				case ElementState.Hot:
					return ButtonState.Normal;
				case ElementState.Pressed:
					return ButtonState.Pushed;
				default:
					return ButtonState.Inactive;
			}
		}

		/// <summary>
		/// Held weakly by Instance, so the renderer and its image cache can be collected.
		/// </summary>
		private static WeakReference instanceReference;
		/// <summary>
		/// Images shared by both renderers, created lazily and guarded by cacheLock.
		/// </summary>
		private DisposableTranslationList imageCache;
		private ReaderWriterLock cacheLock;
		private MenuItemRendererBase defaultPainter;
		private MenuItemRendererBase fallbackPainter;
		private MenuItemRendererBase themePainter;
	}
}
