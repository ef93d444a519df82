using System;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// Provides data for the <see cref="ListControlBase.DrawItem"/> event and for
	/// <see cref="IListColumnPaintProvider.DrawItem"/>. The arguments hold the state of one cell;
	/// <see cref="Draw()"/> paints it the default way.
	/// </summary>
	public sealed class DrawListItemEventArgs : EventArgs
	{
		internal readonly PaintManager paintManager;
		internal readonly Graphics graphics;
		internal readonly ThemedTextStyle textStyle;
		internal readonly ColumnLayout column;
		internal readonly ElementState cellState;
		internal readonly ListElement hotElement;
		internal readonly ElementState hotState;
		internal CheckState checkState;
		internal readonly AutoFindIndicator autoFindIndicator;
		/// <summary>
		/// The matched length minus one, so the index of the last matched character; -1 when the
		/// cell has no auto-find match.
		/// </summary>
		internal readonly int matchOffset;
		internal string itemText;
		internal Image itemImage;
		internal bool handled;

		internal DrawListItemEventArgs(PaintManager pm, Graphics g, ThemedTextStyle textStyle, ColumnLayout column, ElementState cellState, ElementState columnState, ElementState rowState,
			ListElement hotElement, ElementState hotState, bool alternate, bool selected, CheckState checkState, AutoFindIndicator autoFindIndicator, int matchOffset, string text)
		{
			this.paintManager = pm;
			this.graphics = g;
			this.textStyle = textStyle;
			this.column = column;
			this.cellState = cellState;
			this.hotElement = hotElement;
			this.hotState = hotState;
			this.checkState = checkState;
			this.autoFindIndicator = autoFindIndicator;
			this.matchOffset = matchOffset;
			this.itemText = text;
		}

		/// <summary>
		/// Gets the graphics object to draw with.
		/// </summary>
		public Graphics Graphics
		{
			get { return graphics; }
		}

		/// <summary>
		/// Gets the paint manager of the list.
		/// </summary>
		public PaintManager PaintManager
		{
			get { return paintManager; }
		}

		/// <summary>
		/// Gets or sets whether the item has been drawn, so the default drawing is skipped.
		/// </summary>
		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}

		/// <summary>
		/// Gets the layout of the item.
		/// </summary>
		public ListItemLayout Layout
		{
			get { return column.ItemLayout; }
		}

		/// <summary>
		/// Gets the value of the cell as the data source holds it.
		/// </summary>
		public object UnderlyingItem
		{
			get { return column.Column[column.ItemLayout.RowIndex]; }
		}

		/// <summary>
		/// Gets or sets the check state drawn in the check box of the item.
		/// </summary>
		public CheckState CheckState
		{
			get { return checkState; }
			set { checkState = value; }
		}

		/// <summary>
		/// Gets or sets the image drawn as the content of the item.
		/// </summary>
		public Image ItemImage
		{
			get { return itemImage; }
			set { itemImage = value; }
		}

		/// <summary>
		/// Gets or sets the text drawn as the content of the item.
		/// </summary>
		public string ItemText
		{
			get { return itemText; }
			set { itemText = value; }
		}

		/// <summary>
		/// Draws the whole item: background, lines, check box, cell button and content.
		/// </summary>
		public void Draw()
		{
			Draw(true, ListItemElements.All, true);
		}

		/// <summary>
		/// Draws parts of the item. A painter that draws content after its own analysis passes
		/// false for content and draws it later with <see cref="FillBackground"/>.
		/// </summary>
		/// <param name="background">True to fill the background and draw the lines.</param>
		/// <param name="elements">The elements to draw, among those the layout holds.</param>
		/// <param name="content">True to draw the content.</param>
		public void Draw(bool background, ListItemElements elements, bool content)
		{
			ListItemLayout layout = column.ItemLayout;
			Rectangle bounds = layout.bounds;
			if (background)
			{
				paintManager.FillBackground(graphics, ref bounds, textStyle.BackColor, true);
				// The lines belong to the item bounds: the bottom line when the row has a
				// horizontal line, the right line when the column has a vertical one.
				bool bottom = layout.HorzLineThickness > 0;
				bool right = layout.VertLineThickness > 0;
				if (bottom || right)
				{
					paintManager.DrawBorderLines(graphics, bounds, bottom, column.LineColor, column.LineStyle, right, column.LineColor, column.LineStyle);
				}
			}
			elements &= layout.Elements;
			if ((elements & ListItemElements.CheckedListCheckBox) != 0 && !layout.CheckBoxBounds.IsEmpty)
			{
				paintManager.DrawCheckBox(graphics, layout.CheckBoxBounds, PaintHelpers.ResolveElementState(cellState, ListElement.CheckedListCheckBox, hotElement, hotState), checkState);
			}
			if ((elements & ListItemElements.CellButton) != 0 && !layout.CellButtonBounds.IsEmpty)
			{
				paintManager.DrawCellButton(graphics, layout.CellButtonBounds, PaintHelpers.ResolveElementState(cellState, ListElement.CellButton, hotElement, hotState));
			}
			if (content)
			{
				FillBackground(layout.contentRectangle);
			}
		}

		/// <summary>
		/// Draws the content of the item, its image, check box or text, within the bounds.
		/// </summary>
		/// <param name="bounds">The bounds to draw the content in.</param>
		public void FillBackground(Rectangle bounds)
		{
			if (bounds.Width <= 0 || bounds.Height <= 0)
			{
				return;
			}
			if (itemImage != null)
			{
				PaintHelpers.DrawImageWithRenderMethod(graphics, itemImage, bounds, ImageRenderMethod.MiddleCenterBestFit, paintManager.rightToLeftValue,
					paintManager.drawImagesDisabledValue && cellState == ElementState.Disabled ? paintManager.GetDisabledImageAttributes() : null);
			}
			else if (column.ContentType == ContentType.CheckBox)
			{
				Size size = paintManager.CheckBoxSize;
				Rectangle box = new Rectangle(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
				paintManager.DrawCheckBox(graphics, box, PaintHelpers.ResolveElementState(cellState, ListElement.Content, hotElement, hotState), checkState);
			}
			else if (itemText != null)
			{
				// The auto-find match is shown by underlining its last matched character.
				if (autoFindIndicator == AutoFindIndicator.Underline && matchOffset >= 0 && matchOffset < itemText.Length)
				{
					PaintHelpers.DrawUnderlinedText(paintManager, graphics, ref bounds, textStyle, matchOffset, itemText);
				}
				else
				{
					paintManager.RenderText(graphics, ref bounds, textStyle, itemText);
				}
			}
		}

		/// <summary>
		/// Draws the content of the item within the bounds; the same as <see cref="FillBackground"/>.
		/// </summary>
		/// <param name="bounds">The bounds to draw the content in.</param>
		public void DrawDropDownButton(Rectangle bounds)
		{
			FillBackground(bounds);
		}
	}

	/// <summary>
	/// Provides data for the <see cref="ListControlBase.DrawHeader"/> event and for
	/// <see cref="IListColumnPaintProvider.DrawHeader"/>.
	/// </summary>
	public sealed class DrawListHeaderEventArgs : EventArgs
	{
		internal readonly PaintManager paintManager;
		internal readonly Graphics graphics;
		internal readonly TextStyle textStyle;
		internal readonly ListColumn column;
		internal readonly ListHeaderLayout layout;
		internal readonly ElementState cellState;
		internal readonly CheckState checkState;
		internal readonly Image image;
		internal readonly string text;
		internal readonly ListElement hotElement;
		internal readonly ElementState hotState;
		internal readonly bool filterActive;
		internal readonly bool filterChecked;
		internal readonly bool filterShown;
		internal readonly bool filterBySelectionShown;
		internal readonly Orientation orientation;
		internal bool handled;

		internal DrawListHeaderEventArgs(PaintManager pm, Graphics g, TextStyle textStyle, ListColumn column, ListHeaderLayout layout, ElementState cellState, ElementState columnState, ElementState rowState,
			CheckState checkState, Image image, string text, ListElement hotElement, ElementState hotState, bool filterActive, bool filterChecked, bool filterShown, bool filterBySelectionShown, Orientation orientation)
		{
			this.paintManager = pm;
			this.graphics = g;
			this.textStyle = textStyle;
			this.column = column;
			this.layout = layout;
			this.cellState = cellState;
			this.checkState = checkState;
			this.image = image;
			this.text = text;
			this.hotElement = hotElement;
			this.hotState = hotState;
			this.filterActive = filterActive;
			this.filterChecked = filterChecked;
			this.filterShown = filterShown;
			this.filterBySelectionShown = filterBySelectionShown;
			this.orientation = orientation;
		}

		/// <summary>
		/// Gets the graphics object to draw with.
		/// </summary>
		public Graphics Graphics
		{
			get { return graphics; }
		}

		/// <summary>
		/// Gets the layout of the header's elements.
		/// </summary>
		public ListHeaderLayout Layout
		{
			get { return layout; }
		}

		/// <summary>
		/// Gets or sets whether the header has been drawn, so the default drawing is skipped.
		/// </summary>
		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}

		/// <summary>
		/// Draws the header the default way: its background, sort indicator, buttons and content.
		/// </summary>
		public void Draw()
		{
			Rectangle bounds = layout.bounds;
			paintManager.DispatchDrawHeader(new DrawHeaderArgs(paintManager, graphics, bounds, cellState, paintManager.customHeaderStyleValue, HeaderType.Header), false);
			if (!layout.SortIndicatorBounds.IsEmpty && column.SortIndicator != SortIndicator.None)
			{
				paintManager.DispatchDrawHeaderSortIndicator(new DrawSortIndicatorArgs(paintManager, graphics, layout.SortIndicatorBounds, column.SortIndicator == SortIndicator.Ascending, bounds,
					paintManager.GetThemeColor(ThemeColor.HeaderGlyph, cellState)), false);
			}
			if (!layout.ShowHideBounds.IsEmpty && column.ShowHideButton != null)
			{
				paintManager.DispatchDrawShowHideButton(new DrawShowHideButtonArgs(paintManager, graphics, layout.ShowHideBounds, PaintHelpers.ResolveElementState(cellState, ListElement.ShowHideButton, hotElement, hotState),
					paintManager.GetThemeColor(ThemeColor.HeaderGlyph, cellState), orientation, column.ShowHideButton.hiddenFlag), false);
			}
			Rectangle r = layout.HeaderButton1Bounds;
			if (!r.IsEmpty && column.HeaderButton1 != null)
			{
				PaintHelpers.DrawHeaderButton(paintManager, graphics, ref r, column.HeaderButton1, cellState, ListElement.HeaderButton1, hotElement, hotState);
			}
			r = layout.HeaderButton2Bounds;
			if (!r.IsEmpty && column.HeaderButton2 != null)
			{
				PaintHelpers.DrawHeaderButton(paintManager, graphics, ref r, column.HeaderButton2, cellState, ListElement.HeaderButton2, hotElement, hotState);
			}
			bool xp = paintManager.iconSetValue == IconSet.XP;
			if (filterShown && !layout.ToggleFilterBounds.IsEmpty)
			{
				paintManager.DispatchDrawHeaderSplitButton(new DrawToolBarSplitButtonArgs(paintManager, graphics, layout.ToggleFilterBounds, ImageResources.GetBitmap(xp ? ImageKeys.s : ImageKeys.r),
					PaintHelpers.ResolveElementState(cellState, ListElement.ToggleFilterButton, hotElement, hotState), filterActive, filterChecked,
					layout.FilterMenuBounds, PaintHelpers.ResolveElementState(cellState, ListElement.FilterMenuButton, hotElement, hotState)), false);
			}
			if (filterBySelectionShown && !layout.FilterBySelectionBounds.IsEmpty)
			{
				paintManager.DispatchDrawHeaderButton(new DrawToolBarButtonArgs(paintManager, graphics, layout.FilterBySelectionBounds,
					PaintHelpers.ResolveElementState(cellState, ListElement.FilterBySelectionButton, hotElement, hotState), false, ImageResources.GetBitmap(xp ? ImageKeys.k : ImageKeys.j)), false);
			}
			if (!layout.SeparatorBounds.IsEmpty)
			{
				paintManager.DispatchDrawHeaderSeparator(new DrawRectangleArgs(paintManager, graphics, layout.SeparatorBounds), false);
			}
			r = layout.contentRectangle;
			if (r.Width > 0 && r.Height > 0)
			{
				if (image != null)
				{
					PaintHelpers.DrawImageWithRenderMethod(graphics, image, r, column.HeaderImageRenderMethod, paintManager.rightToLeftValue,
						paintManager.drawImagesDisabledValue && cellState == ElementState.Disabled ? paintManager.GetDisabledImageAttributes() : null);
				}
				else if (column.HeaderContentType == ContentType.CheckBox)
				{
					paintManager.DrawCheckBox(graphics, r, PaintHelpers.ResolveElementState(cellState, ListElement.Content, hotElement, hotState), checkState);
				}
				else if (text != null)
				{
					paintManager.RenderText(graphics, ref r, textStyle, text);
				}
			}
		}
	}

	/// <summary>
	/// Provides data for the <see cref="ListControlBase.DrawGroupHeader"/> event and for
	/// <see cref="IListColumnPaintProvider.DrawGroupHeader"/>.
	/// </summary>
	public sealed class DrawListGroupHeaderEventArgs : EventArgs
	{
		internal readonly PaintManager paintManager;
		internal readonly Graphics graphics;
		internal readonly TextStyle textStyle;
		internal readonly ListGroupHeaderSettings settings;
		internal readonly ListGroupHeaderLayout layout;
		internal readonly ElementState cellState;
		internal readonly ListElement hotElement;
		internal readonly ElementState hotState;
		internal bool handled;

		internal DrawListGroupHeaderEventArgs(PaintManager pm, Graphics g, TextStyle textStyle, ListGroupHeaderSettings settings, ListGroupHeaderLayout layout, ElementState cellState, ElementState columnState,
			ElementState rowState, ListElement hotElement, ElementState hotState)
		{
			this.paintManager = pm;
			this.graphics = g;
			this.textStyle = textStyle;
			this.settings = settings;
			this.layout = layout;
			this.cellState = cellState;
			this.hotElement = hotElement;
			this.hotState = hotState;
		}

		/// <summary>
		/// Gets the graphics object to draw with.
		/// </summary>
		public Graphics Graphics
		{
			get { return graphics; }
		}

		/// <summary>
		/// Gets the layout of the group header's elements.
		/// </summary>
		public ListGroupHeaderLayout Layout
		{
			get { return layout; }
		}

		/// <summary>
		/// Gets or sets whether the group header has been drawn, so the default drawing is skipped.
		/// </summary>
		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}

		/// <summary>
		/// Draws the group header the default way: its background, buttons and text.
		/// </summary>
		public void Draw()
		{
			paintManager.DispatchDrawHeader(new DrawHeaderArgs(paintManager, graphics, layout.bounds, cellState, paintManager.customHeaderStyleValue, HeaderType.GroupHeader), false);
			DrawButton(layout.HeaderButton1Bounds, settings.Button1, ListElement.HeaderButton1);
			DrawButton(layout.HeaderButton2Bounds, settings.Button2, ListElement.HeaderButton2);
			DrawButton(layout.HeaderButton3Bounds, settings.Button3, ListElement.HeaderButton3);
			DrawButton(layout.HeaderButton4Bounds, settings.Button4, ListElement.HeaderButton4);
			if (!layout.SeparatorBounds.IsEmpty)
			{
				paintManager.DispatchDrawHeaderSeparator(new DrawRectangleArgs(paintManager, graphics, layout.SeparatorBounds), false);
			}
			if (!layout.ShowHideBounds.IsEmpty && settings.ShowHideButton != null)
			{
				paintManager.DispatchDrawShowHideButton(new DrawShowHideButtonArgs(paintManager, graphics, layout.ShowHideBounds, PaintHelpers.ResolveElementState(cellState, ListElement.ShowHideButton, hotElement, hotState),
					paintManager.GetThemeColor(ThemeColor.GroupHeaderGlyph, cellState), Orientation.Horizontal, settings.ShowHideButton.hiddenFlag), false);
			}
			Rectangle r = layout.contentRectangle;
			if (r.Width > 0 && r.Height > 0 && settings.Text != null)
			{
				paintManager.RenderText(graphics, ref r, textStyle, settings.Text);
			}
		}

		void DrawButton(Rectangle bounds, HeaderButton button, ListElement element)
		{
			if (!bounds.IsEmpty && button != null)
			{
				PaintHelpers.DrawHeaderButton(paintManager, graphics, ref bounds, button, cellState, element, hotElement, hotState);
			}
		}
	}

	/// <summary>
	/// Provides data for the <see cref="itCombo.DrawComboEdit"/> event.
	/// </summary>
	public sealed class DrawComboEditEventArgs : EventArgs
	{
		internal readonly PaintManager paintManager;
		internal readonly Graphics graphics;
		internal readonly TextStyle textStyle;
		internal readonly Rectangle textBounds;
		internal readonly bool cueVisible;
		internal readonly bool highlighted;
		internal readonly Color backColor;
		internal readonly string text;
		internal readonly AutoFindIndicator autoFindIndicator;
		internal readonly int matchOffset;
		internal bool handled;

		/// <summary>
		/// The whole edit bounds, the indent level and the state the combo passes are not used: the
		/// edit area is drawn in its text bounds, and the text style already has the disabled colour.
		/// </summary>
		internal DrawComboEditEventArgs(PaintManager pm, Graphics g, TextStyle textStyle, Rectangle bounds, Rectangle textBounds, bool cueVisible, int indentLevel, bool highlighted, Color backColor,
			ElementState state, string text, AutoFindIndicator autoFindIndicator, int matchOffset)
		{
			this.paintManager = pm;
			this.graphics = g;
			this.textStyle = textStyle;
			this.textBounds = textBounds;
			this.cueVisible = cueVisible;
			this.highlighted = highlighted;
			this.backColor = backColor;
			this.text = text;
			this.autoFindIndicator = autoFindIndicator;
			this.matchOffset = matchOffset;
		}

		/// <summary>
		/// Gets the graphics object to draw with.
		/// </summary>
		public Graphics Graphics
		{
			get { return graphics; }
		}

		/// <summary>
		/// Gets the bounds of the edit area's text.
		/// </summary>
		public Rectangle Bounds
		{
			get { return textBounds; }
		}

		/// <summary>
		/// Gets or sets whether the edit area has been drawn, so the default drawing is skipped.
		/// </summary>
		public bool Handled
		{
			get { return handled; }
			set { handled = value; }
		}

		/// <summary>
		/// Draws the edit area the default way: the highlight and the text or cue text.
		/// </summary>
		public void Draw()
		{
			Rectangle r = textBounds;
			if (highlighted && !backColor.IsEmpty)
			{
				paintManager.FillBackground(graphics, ref r, backColor, false);
			}
			if (text == null)
			{
				return;
			}
			if (!cueVisible && autoFindIndicator == AutoFindIndicator.Underline && matchOffset >= 0 && matchOffset < text.Length)
			{
				PaintHelpers.DrawUnderlinedText(paintManager, graphics, ref r, textStyle, matchOffset, text);
			}
			else
			{
				paintManager.RenderText(graphics, ref r, textStyle, text);
			}
		}
	}

	/// <summary>
	/// Provides data for the <see cref="ListControlBase.RowPaintComplete"/> event, raised after all
	/// items of a row have been drawn.
	/// </summary>
	public sealed class ListRowPaintCompleteEventArgs : EventArgs
	{
		internal readonly PaintManager paintManager;
		internal readonly Graphics graphics;
		internal readonly Rectangle bounds;
		internal readonly int row;
		internal readonly int previousRow;
		internal readonly int nextRow;
		internal readonly bool alternate;
		internal readonly bool focused;
		internal readonly bool selected;
		internal readonly ElementState state;

		internal ListRowPaintCompleteEventArgs(PaintManager pm, Graphics g, Rectangle bounds, int row, int previousRow, int nextRow, bool alternate, bool focused, bool selected, ElementState state)
		{
			this.paintManager = pm;
			this.graphics = g;
			this.bounds = bounds;
			this.row = row;
			this.previousRow = previousRow;
			this.nextRow = nextRow;
			this.alternate = alternate;
			this.focused = focused;
			this.selected = selected;
			this.state = state;
		}

		/// <summary>
		/// Gets the graphics object to draw with.
		/// </summary>
		public Graphics Graphics
		{
			get { return graphics; }
		}

		/// <summary>
		/// Gets the paint manager of the list.
		/// </summary>
		public PaintManager PaintManager
		{
			get { return paintManager; }
		}

		/// <summary>
		/// Gets the bounds of the row.
		/// </summary>
		public Rectangle Bounds
		{
			get { return bounds; }
		}

		/// <summary>
		/// Gets the index of the row.
		/// </summary>
		public int Row
		{
			get { return row; }
		}

		/// <summary>
		/// Gets the index of the row painted above, or -1 for the first visible row.
		/// </summary>
		public int PreviousRow
		{
			get { return previousRow; }
		}

		/// <summary>
		/// Gets the index of the row painted below, or -1 for the last visible row.
		/// </summary>
		public int NextRow
		{
			get { return nextRow; }
		}

		/// <summary>
		/// Gets whether the row is an alternate row.
		/// </summary>
		public bool Alternate
		{
			get { return alternate; }
		}

		/// <summary>
		/// Gets whether the row shows the focus rectangle.
		/// </summary>
		public bool Focused
		{
			get { return focused; }
		}

		/// <summary>
		/// Gets whether the row is selected.
		/// </summary>
		public bool Selected
		{
			get { return selected; }
		}

		/// <summary>
		/// Gets the hot, pressed or normal state of the row.
		/// </summary>
		public ElementState State
		{
			get { return state; }
		}
	}
}
