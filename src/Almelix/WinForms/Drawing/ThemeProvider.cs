namespace Almelix.WinForms.Drawing {
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Provides rendering support for GDI+-based controls.
	/// </summary>
	public abstract class ThemeProvider {
		protected ThemeProvider() {
		}
		/// <summary>
		/// Indicates the width of the single cell button part.
		/// </summary>
		public virtual int CellButtonWidth {
			get {
				// Returning -1 means this theme supplies no width, so a caller has to fall back to
				// its own measurement.
				return -1;
			}
		}
		/// <summary>
		/// Indicates the size of a checkbox.
		/// </summary>
		public virtual Size CheckBoxSize {
			get {
				// A size of (-1, -1) means the theme gives no check box size, and a caller should
				// not use it as a real size.
				return new Size(-1, -1);
			}
		}
		/// <summary>
		/// Draws a control border.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawBorder(DrawBorderArgs drawArgs) {
		}
		/// <summary>
		/// Draws a regular push button.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawButton(DrawElementArgs drawArgs) {
		}
		/// <summary>
		/// Draws a single cell button part.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawCellButton(DrawElementArgs drawArgs) {
		}
		/// <summary>
		/// Draws a check box.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawCheckBox(DrawCheckBoxArgs drawArgs) {
		}
		/// <summary>
		/// The empty drawing methods draw nothing unless a derived theme overrides them.
		/// </summary>
		public virtual void DrawComboEditImage(DrawImageArgs drawArgs) {
		}
		public virtual void DrawDropDownButton(DrawElementArgs drawArgs) {
		}
		/// <summary>
		/// Draws the focus rectangle appearance.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawFocusRectangle(DrawRectangleArgs drawArgs) {
		}
		public virtual void DrawHeader(DrawHeaderArgs drawArgs) {
		}
		public virtual void DrawHeaderButton(DrawToolBarButtonArgs drawArgs) {
		}
		public virtual void DrawHeaderSeparator(DrawRectangleArgs drawArgs) {
		}
		public virtual void DrawHeaderSortIndicator(DrawSortIndicatorArgs drawArgs) {
		}
		public virtual void DrawHeaderSplitButton(DrawToolBarSplitButtonArgs drawArgs) {
		}
		/// <summary>
		/// Draws a menu item.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawMenuItem(DrawMenuItemArgs drawArgs) {
		}
		/// <summary>
		/// Draws a submenu separator.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawMenuSeparator(DrawMenuItemArgsBase drawArgs) {
		}
		/// <summary>
		/// Draws a scrollbar for a WinForms control.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawScrollBar(DrawScrollBarArgs drawArgs) {
		}
		/// <summary>
		/// Draws a show/hide button appearance.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawShowHideButton(DrawShowHideButtonArgs drawArgs) {
		}
		/// <summary>
		/// Draws the up/down buttons of a spinner control.
		/// </summary>
		/// <param name="drawArgs"></param>
		public virtual void DrawUpDownButton(DrawUpDownButtonArgs drawArgs) {
		}
		public virtual DropDownButtonLocation DropDownButtonLocation {
			get {
				// NotImplemented tells callers that this theme does not place a drop-down button.
				return DropDownButtonLocation.NotImplemented;
			}
		}
		public virtual Color GetThemeColor(ThemeColor themeColor, ElementState state) {
			// Color.Empty means the theme has no color for this element and state.
			return Color.Empty;
		}
		public virtual Size HeaderButtonSize {
			get {
				// (-1, -1) means the theme gives no header button size.
				return new Size(-1, -1);
			}
		}
		public virtual int HeaderDropDownButtonWidth {
			get {
				return -1;
			}
		}
		public virtual int HeaderSeparatorWidth {
			get {
				return -1;
			}
		}
		/// <summary>
		/// Indicates the arrow width on a horizontal scroll bar.
		/// </summary>
		public virtual int HorizontalScrollBarArrowWidth {
			get {
				// Scroll bar metrics default to the system values, so every theme starts with the
				// native sizes.
				return SystemInformation.HorizontalScrollBarArrowWidth;
			}
		}
		/// <summary>
		/// Indicates the height of a horizontal scroll bar.
		/// </summary>
		public virtual int HorizontalScrollBarHeight {
			get {
				return SystemInformation.HorizontalScrollBarHeight;
			}
		}
		/// <summary>
		/// Indicates the size of a grid show/hide button.
		/// </summary>
		public virtual Size ShowHideButtonSize {
			get {
				return new Size(-1, -1);
			}
		}
		/// <summary>
		/// Indicates the position of the sort indicator image in grid columns.
		/// </summary>
		public virtual SortIndicatorAlignment SortIndicatorAlignment {
			get {
				// NotImplemented tells callers that this theme does not position a sort indicator.
				return SortIndicatorAlignment.NotImplemented;
			}
		}
		/// <summary>
		/// Indicates the size of a grid column sort indicator.
		/// </summary>
		public virtual Size SortIndicatorSize {
			get {
				return new Size(-1, -1);
			}
		}
		/// <summary>
		/// These notification hooks do nothing by default; a theme that caches colors or theme data
		/// can override them to refresh it.
		/// </summary>
		public virtual void SystemColorsChanged() {
		}
		public virtual void SystemThemeChanged() {
		}
		/// <summary>
		/// Indicates the height of a vertical scroll bar's arrow.
		/// </summary>
		public virtual int VerticalScrollBarArrowHeight {
			get {
				return SystemInformation.VerticalScrollBarArrowHeight;
			}
		}
		/// <summary>
		/// Indicates the width of a vertical scroll bar.
		/// </summary>
		public virtual int VerticalScrollBarWidth {
			get {
				return SystemInformation.VerticalScrollBarWidth;
			}
		}
	}
}
