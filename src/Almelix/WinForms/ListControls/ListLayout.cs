using System;
using System.ComponentModel;
using System.Drawing;
using App.WinForms.Internal;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// Represents the layout of a <see cref="IListColumnLayout"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public abstract class ListLayout : LayoutBase
	{
		internal int ColumnIndex;

		internal ListLayout(ThemeManager tm, Rectangle bounds, bool rightToLeft, int col)
			: base(tm, bounds, rightToLeft)
		{
			this.ColumnIndex = col;
		}

		/// <summary>
		/// Gets the zero-based index of the column being laid out.
		/// </summary>
		public int Col
		{
			get { return ColumnIndex; }
		}

		/// <summary>
		/// Gets which element, if any, is at the point.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="layoutProvider"></param>
		public virtual ListElement ElementFromPoint(Point point, IListColumnLayoutProvider layoutProvider)
		{
			// Content element:
			if (contentRectangle.Contains(point))
				return ListElement.Content;

			// Custom elements:
			if ((layoutFlags & 2) != 0)
			{
				if (IsPointInElement(customRectangle1, point, layoutProvider, ListElement.CustomRectangle1))
					return ListElement.CustomRectangle1;
				if (IsPointInElement(customRectangle2, point, layoutProvider, ListElement.CustomRectangle2))
					return ListElement.CustomRectangle2;
				if (IsPointInElement(customRectangle3, point, layoutProvider, ListElement.CustomRectangle3))
					return ListElement.CustomRectangle3;
				if (IsPointInElement(customRectangle4, point, layoutProvider, ListElement.CustomRectangle4))
					return ListElement.CustomRectangle4;
			}
			return ListElement.None;
		}

		/// <summary>
		/// The provider, when given, can reject a point inside the rectangle, for non-rectangular
		/// shapes. Without a provider, containment alone decides.
		/// </summary>
		internal static bool IsPointInElement(Rectangle normRect, Point point, IListColumnLayoutProvider layoutProvider, ListElement element)
		{
			if (normRect.Contains(point))
			{
				if (layoutProvider == null)
					return true;

				return layoutProvider.HitTestElement(element, normRect, point);
			}

			return false;
		}

		/// <summary>
		/// Gets the rectangle corresponding to the specified element.
		/// </summary>
		/// <param name="element">Element.</param>
		public virtual Rectangle ElementToRectangle(ListElement element)
		{
			switch (element)
			{
				// Rectangle elements:
				case ListElement.CustomRectangle1: return customRectangle1;
				case ListElement.CustomRectangle2: return customRectangle2;
				case ListElement.CustomRectangle3: return customRectangle3;
				case ListElement.CustomRectangle4: return customRectangle4;
				case ListElement.Content: return contentRectangle;
				// Unknown elements fall back to the full layout bounds.
				default: return bounds;
			}
		}

		internal void SetBoundsAndColumn(Rectangle bounds, int col)
		{
			this.bounds = bounds;
			ColumnIndex = col;
		}
	}

	/// <summary>
	/// Represents the layout of a <see cref="IListColumnLayout"/> group header.
	/// </summary>
	public sealed class ListGroupHeaderLayout : ListLayout
	{
		ListGroupHeaderElements mElements;
		internal Rectangle HeaderButton1Bounds;
		internal Rectangle HeaderButton2Bounds;
		internal Rectangle HeaderButton3Bounds;
		internal Rectangle HeaderButton4Bounds;
		internal Rectangle SeparatorBounds;
		internal Rectangle ShowHideBounds;
		internal Rectangle ToolBarBounds;

		// The button rectangles under the names the shortcut handling uses.
		internal Rectangle Button1Bounds { get { return HeaderButton1Bounds; } }
		internal Rectangle Button2Bounds { get { return HeaderButton2Bounds; } }
		internal Rectangle Button3Bounds { get { return HeaderButton3Bounds; } }
		internal Rectangle Button4Bounds { get { return HeaderButton4Bounds; } }

		internal ListGroupHeaderLayout(ThemeManager tm, Rectangle bounds, bool rightToLeft, int col, ListGroupHeaderElements elements)
			: base(tm, bounds, rightToLeft, col)
		{
			mElements = elements;
		}

		/// <summary>
		/// Gets or sets the rectangle of the header button #1 element, relative to the client area.
		/// This property is only valid when the <see cref="ListGroupHeaderElements.HeaderButton1"/> element is present.
		/// </summary>
		public Rectangle HeaderButton1Rectangle
		{
			get { return HeaderButton1Bounds; }
			set
			{
				HeaderButton1Bounds = value;
				// Every setter recomputes the flag so that hit testing sees the new rectangle, or
				// ignores it once it is set to empty.
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the header button #2 element, relative to the client area.
		/// This property is only valid when the <see cref="ListGroupHeaderElements.HeaderButton2"/> element is present.
		/// </summary>
		public Rectangle HeaderButton2Rectangle
		{
			get { return HeaderButton2Bounds; }
			set
			{
				HeaderButton2Bounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the header button #3 element, relative to the client area.
		/// This property is only valid when the <see cref="ListGroupHeaderElements.HeaderButton3"/> element is present.
		/// </summary>
		public Rectangle HeaderButton3Rectangle
		{
			get { return HeaderButton3Bounds; }
			set
			{
				HeaderButton3Bounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the header button #4 element, relative to the client area.
		/// This property is only valid when the <see cref="ListGroupHeaderElements.HeaderButton4"/> element is present.
		/// </summary>
		public Rectangle HeaderButton4Rectangle
		{
			get { return HeaderButton4Bounds; }
			set
			{
				HeaderButton4Bounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets which element, if any, is at the point.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="layoutProvider"></param>
		public override ListElement ElementFromPoint(Point point, IListColumnLayoutProvider layoutProvider)
		{
			// Points outside the bounds never match, even if an element rectangle was set to
			// extend past them.
			if (!bounds.Contains(point))
				return ListElement.None;

			// Base elements take priority over this layout's own buttons.
			ListElement column = base.ElementFromPoint(point, layoutProvider);
			if (column != ListElement.None)
				return column;

			// Visibility button element:
			if ((layoutFlags & 4) != 0)
				if (this.ShowHideBounds.Contains(point))
					return ListElement.ShowHideButton;

			// Tool button elements:
			if ((layoutFlags & 8) != 0)
				if (HeaderButton1Bounds.Contains(point))
					return ListElement.HeaderButton1;
				else if (HeaderButton2Bounds.Contains(point))
					return ListElement.HeaderButton2;
				else if (HeaderButton3Bounds.Contains(point))
					return ListElement.HeaderButton3;
				else if (HeaderButton4Bounds.Contains(point))
					return ListElement.HeaderButton4;
				else if (SeparatorBounds.Contains(point))
					return ListElement.Separator;
				else if (ToolBarBounds.Contains(point))
					return ListElement.ToolBar;

			return ListElement.None;
		}

		/// <summary>
		/// Gets a value that indicates the optional elements to render.
		/// </summary>
		public ListGroupHeaderElements Elements
		{
			get { return mElements; }
		}

		/// <summary>
		/// Gets the rectangle corresponding to the specified element.
		/// </summary>
		/// <param name="element">Element.</param>
		public override Rectangle ElementToRectangle(ListElement element)
		{
			switch (element)
			{
				// Tool elements:
				case ListElement.HeaderButton1: return HeaderButton1Bounds;
				case ListElement.HeaderButton2: return HeaderButton2Bounds;
				case ListElement.HeaderButton3: return HeaderButton3Bounds;
				case ListElement.HeaderButton4: return HeaderButton4Bounds;
				case ListElement.Separator: return SeparatorBounds;
				case ListElement.ShowHideButton: return ShowHideBounds;
				case ListElement.ToolBar: return ToolBarBounds;
				default: return base.ElementToRectangle(element);
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the separator element, relative to the client area.
		/// This property is only valid when the <see cref="ListGroupHeaderElements.Separator"/> element is present.
		/// </summary>
		public Rectangle SeparatorRectangle
		{
			get { return SeparatorBounds; }
			set
			{
				SeparatorBounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the show/hide element, relative to the client area.
		/// This property is only valid when the <see cref="ListGroupHeaderElements.ShowHideButton"/> element is present.
		/// </summary>
		public Rectangle ShowHideButtonRectangle
		{
			get { return ShowHideBounds; }
			set
			{
				ShowHideBounds = value;
				CheckVisibilityButtonElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the toolbar.
		/// This property is only valid when the <see cref="ListGroupHeaderElements.ToolBar"/> element is present.
		/// </summary>
		public Rectangle ToolBarRectangle
		{
			get { return ToolBarBounds; }
			set
			{
				ToolBarBounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Empties the layout.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			// Rectangles are reset only when their flag is set; rectangles behind a clear flag are
			// assumed already empty.
			if ((layoutFlags & 4) != 0)
			{
				this.ShowHideBounds = Rectangle.Empty;
				layoutFlags &= ~4;
			}

			if ((layoutFlags & 8) != 0)
			{
				HeaderButton1Bounds = Rectangle.Empty;
				HeaderButton2Bounds = Rectangle.Empty;
				HeaderButton3Bounds = Rectangle.Empty;
				HeaderButton4Bounds = Rectangle.Empty;
				SeparatorBounds = Rectangle.Empty;
				ToolBarBounds = Rectangle.Empty;
				layoutFlags &= ~8;
			}
		}

		/// <summary>
		/// Sets the layout using the default bounds using the specified elements.
		/// </summary>
		public override void SetDefaultLayout()
		{
			// Shrink bounds for visual:
			Rectangle newBounds = Rectangle.Inflate(bounds, -4, -2);
			// Leaves the layout untouched when the 4 by 2 pixel padding uses up the whole area.
			if (newBounds.Width <= 0 || newBounds.Height <= 0)
				return;

			// Add header button tool elements:
			if ((mElements & (ListGroupHeaderElements.HeaderButton1 | ListGroupHeaderElements.HeaderButton2 | ListGroupHeaderElements.HeaderButton3 | ListGroupHeaderElements.HeaderButton4)) != 0)
				AddGroupHeaderButtons(ref newBounds);

			// Add visibility button element:
			if ((mElements & ListGroupHeaderElements.ShowHideButton) != 0)
				if (newBounds.Width > 0)
					AddVisibilityButton(ref newBounds);

			// Add client area element:
			ResolveRectangle(ref newBounds, ref contentRectangle);
		}

		/// <summary>
		/// Bounds are set before Clear, and elements are replaced after, so no stale rectangles or
		/// flags survive reuse.
		/// </summary>
		internal void ResetLayout(Rectangle bounds, int col, ListGroupHeaderElements elements)
		{
			base.SetBoundsAndColumn(bounds, col);
			Clear();
			mElements = elements;
		}

		internal override void ApplyLayout()
		{
			base.ApplyLayout();

			// After the base layout is applied, rectangles that count as empty are normalized and
			// the flag is recomputed, so the flag is cleared when nothing visible remains.
			if ((layoutFlags & 4) != 0)
			{
				// Short rectangles:
				NormalizeEmpty(ref ShowHideBounds);
				CheckVisibilityButtonElement();
			}

			if ((layoutFlags & 8) != 0)
			{
				// Short rectangles:
				NormalizeEmpty(ref HeaderButton1Bounds);
				NormalizeEmpty(ref HeaderButton2Bounds);
				NormalizeEmpty(ref HeaderButton3Bounds);
				NormalizeEmpty(ref HeaderButton4Bounds);
				NormalizeEmpty(ref SeparatorBounds);
				NormalizeEmpty(ref ToolBarBounds);
				CheckToolButtonsElement();
			}
		}

		// Returns the new bounds.
		void AddVisibilityButton(ref Rectangle bounds)
		{
			Rectangle button = Rectangle.Empty;
			AlignRectangle(ref bounds, themeManager.ShowHideButtonSize, ContentAlignment.TopRight, 4, ref button);
			ResolveRectangle(ref button, ref ShowHideBounds);
			CheckVisibilityButtonElement();
		}

		// Returns the new bounds.
		void AddGroupHeaderButtons(ref Rectangle bounds)
		{
			Rectangle headerButton1 = Rectangle.Empty;
			Rectangle headerButton2 = Rectangle.Empty;
			Rectangle headerButton3 = Rectangle.Empty;
			Rectangle headerButton4 = Rectangle.Empty;
			Rectangle separator = Rectangle.Empty;
			Rectangle toolBar = Rectangle.Empty;

			Size headerSize = themeManager.HeaderButtonSize;

			// Add base elements:
			if ((mElements & ListGroupHeaderElements.HeaderButton1) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref headerButton1);
			// Each later button is added only while width remains. When space runs out, the last
			// buttons in this order are the ones dropped.
			if (bounds.Width > 0 && (mElements & ListGroupHeaderElements.HeaderButton2) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref headerButton2);
			if (bounds.Width > 0 && (mElements & ListGroupHeaderElements.HeaderButton3) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref headerButton3);
			if (bounds.Width > 0 && (mElements & ListGroupHeaderElements.HeaderButton4) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref headerButton4);

			if (bounds.Width > 0)
			{
				// Separator and toolbar exist only when at least one button actually got width.
				if (headerButton1.Width > 0 || headerButton2.Width > 0 || headerButton3.Width > 0 || headerButton4.Width > 0)
				{
					// Add Separator:
					headerSize.Height = ArgumentGuard.MinMax(0, Math.Max(0, headerSize.Height - 6), bounds.Height);
					headerSize.Width = themeManager.HeaderSeparatorWidth;
					if ((mElements & ListGroupHeaderElements.Separator) != 0)
						AlignRectangle(
							ref bounds, headerSize,
							ContentAlignment.MiddleLeft, 0, ref separator);
					else
					{
						// Reduce space used by the separator, but not by the toolbar:
						int width = Math.Min(2, bounds.Width);
						bounds.X += width;
						bounds.Width -= width;
					}

					// Add ToolBar:
					if ((mElements & ListGroupHeaderElements.ToolBar) != 0)
					{
						// The toolbar spans the buttons and the separator from the padded left
						// edge of the whole header, so it also covers the 2-pixel gap left when no
						// separator is drawn. The trim below keeps it at most 4 pixels taller than
						// the separator, split evenly top and bottom.
						toolBar = Rectangle.Inflate(this.bounds, -4, -2);
						toolBar.Width = headerButton1.Width + headerButton2.Width + headerButton3.Width + headerButton4.Width + separator.Width;
						int extra = toolBar.Height - headerSize.Height;
						if (extra > 4)
							toolBar.Inflate(0, 0 - (extra - 4) / 2);
					}
				}
			}

			// Short rectangles:
			ResolveRectangle(ref headerButton1, ref HeaderButton1Bounds);
			ResolveRectangle(ref headerButton2, ref HeaderButton2Bounds);
			ResolveRectangle(ref headerButton3, ref HeaderButton3Bounds);
			ResolveRectangle(ref headerButton4, ref HeaderButton4Bounds);
			ResolveRectangle(ref separator, ref SeparatorBounds);
			ResolveRectangle(ref toolBar, ref this.ToolBarBounds);
			CheckToolButtonsElement();
		}

		void CheckVisibilityButtonElement()
		{
			if (!ShowHideBounds.IsEmpty)
				layoutFlags |= 4;
			else
				layoutFlags &= ~4;
		}

		/// <summary>
		/// Bit 8 is set while any tool rectangle is non-empty, and is cleared only when all of them
		/// are empty.
		/// </summary>
		void CheckToolButtonsElement()
		{
			if (!this.ToolBarBounds.IsEmpty || !HeaderButton1Bounds.IsEmpty || !HeaderButton2Bounds.IsEmpty || !HeaderButton3Bounds.IsEmpty || !HeaderButton4Bounds.IsEmpty || !SeparatorBounds.IsEmpty)
				layoutFlags |= 8;
			else
				layoutFlags &= ~8;
		}
	}

	/// <summary>
	/// Represents the layout of a <see cref="IListColumnLayout"/> column's header.
	/// </summary>
	public sealed class ListHeaderLayout : ListLayout
	{
		ListHeaderElements mElements;
		internal Rectangle FilterBySelectionBounds;
		internal Rectangle FilterMenuBounds;
		internal Rectangle HeaderButton1Bounds;
		internal Rectangle HeaderButton2Bounds;
		internal Rectangle SeparatorBounds;
		internal Rectangle ShowHideBounds;
		internal Rectangle SortIndicatorBounds;
		internal Rectangle ToggleFilterBounds;
		internal Rectangle ToolBarBounds;

		// The button rectangles under the names the shortcut handling uses; the filter button is
		// the toggle part of the filter split button.
		internal Rectangle Button1Bounds { get { return HeaderButton1Bounds; } }
		internal Rectangle Button2Bounds { get { return HeaderButton2Bounds; } }
		internal Rectangle FilterBounds { get { return ToggleFilterBounds; } }

		internal ListHeaderLayout(ThemeManager tm, Rectangle bounds, bool rightToLeft, int col, ListHeaderElements elements)
			: base(tm, bounds, rightToLeft, col)
		{
			mElements = elements;
		}

		/// <summary>
		/// Gets or sets the rectangle of the filter by selection button element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.FilterBySelectionButton"/> element is present.
		/// </summary>
		public Rectangle FilterBySelectionButtonRectangle
		{
			get { return FilterBySelectionBounds; }
			set
			{
				FilterBySelectionBounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the filter menu button element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.FilterMenuButton"/> element is present.
		/// </summary>
		public Rectangle FilterMenuButtonRectangle
		{
			get { return FilterMenuBounds; }
			set
			{
				FilterMenuBounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the header button #1 element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.HeaderButton1"/> element is present.
		/// </summary>
		public Rectangle HeaderButton1Rectangle
		{
			get { return HeaderButton1Bounds; }
			set
			{
				HeaderButton1Bounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the header button #2 element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.HeaderButton2"/> element is present.
		/// </summary>
		public Rectangle HeaderButton2Rectangle
		{
			get { return HeaderButton2Bounds; }
			set
			{
				HeaderButton2Bounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the toggle filter button element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.ToggleFilterButton"/> element is present.
		/// </summary>
		public Rectangle ToggleFilterButtonRectangle
		{
			get { return ToggleFilterBounds; }
			set
			{
				ToggleFilterBounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets which element, if any, is at the point.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="layoutProvider"></param>
		public override ListElement ElementFromPoint(Point point, IListColumnLayoutProvider layoutProvider)
		{
			if (!bounds.Contains(point))
				return ListElement.None;

			ListElement column = base.ElementFromPoint(point, layoutProvider);
			if (column != ListElement.None)
				return column;

			// Button elements:
			if ((layoutFlags & 4) != 0)
				if (this.ShowHideBounds.Contains(point))
					return ListElement.ShowHideButton;
				else if (SortIndicatorBounds.Contains(point))
					return ListElement.SortIndicator;

			// Tool button elements:
			if ((layoutFlags & 8) != 0)
				if (FilterBySelectionBounds.Contains(point))
					return ListElement.FilterBySelectionButton;
				else if (FilterMenuBounds.Contains(point))
					return ListElement.FilterMenuButton;
				else if (HeaderButton1Bounds.Contains(point))
					return ListElement.HeaderButton1;
				else if (HeaderButton2Bounds.Contains(point))
					return ListElement.HeaderButton2;
				else if (ToggleFilterBounds.Contains(point))
					return ListElement.ToggleFilterButton;
				else if (SeparatorBounds.Contains(point))
					return ListElement.Separator;
				else if (ToolBarBounds.Contains(point))
					return ListElement.ToolBar;

			return ListElement.None;
		}

		/// <summary>
		/// Gets a value that indicates the optional elements to render.
		/// </summary>
		public ListHeaderElements Elements
		{
			get { return mElements; }
		}

		/// <summary>
		/// Gets the rectangle corresponding to the specified element.
		/// </summary>
		/// <param name="element">Element.</param>
		public override Rectangle ElementToRectangle(ListElement element)
		{
			switch (element)
			{
				// Tool elements:
				case ListElement.FilterBySelectionButton: return FilterBySelectionBounds;
				case ListElement.FilterMenuButton: return FilterMenuBounds;
				case ListElement.HeaderButton1: return HeaderButton1Bounds;
				case ListElement.HeaderButton2: return HeaderButton2Bounds;
				case ListElement.Separator: return SeparatorBounds;

				// Button elements:
				case ListElement.ShowHideButton: return ShowHideBounds;
				case ListElement.SortIndicator: return SortIndicatorBounds;
				case ListElement.ToggleFilterButton: return ToggleFilterBounds;

				// Toolbar element:
				case ListElement.ToolBar: return ToolBarBounds;

				// Base case:
				default:
					return base.ElementToRectangle(element); ;
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the separator element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.Separator"/> element is present.
		/// </summary>
		public Rectangle SeparatorRectangle
		{
			get { return SeparatorBounds; }
			set
			{
				SeparatorBounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the show/hide element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.ShowHideButton"/> element is present.
		/// </summary>
		public Rectangle ShowHideButtonRectangle
		{
			get { return ShowHideBounds; }
			set
			{
				ShowHideBounds = value;
				CheckButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the sort indicator element, relative to the client area.
		/// This property is only valid when the <see cref="ListHeaderElements.SortIndicator"/> element is present.
		/// </summary>
		public Rectangle SortIndicatorRectangle
		{
			get { return SortIndicatorBounds; }
			set
			{
				SortIndicatorBounds = value;
				CheckButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the toolbar.
		/// This property is only valid when the <see cref="ListHeaderElements.ToolBar"/> element is present.
		/// </summary>
		public Rectangle ToolBarRectangle
		{
			get { return ToolBarBounds; }
			set
			{
				ToolBarBounds = value;
				CheckToolButtonsElement();
			}
		}

		/// <summary>
		/// Empties the layout.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			if ((layoutFlags & 4) != 0)
			{
				this.ShowHideBounds = Rectangle.Empty;
				SortIndicatorBounds = Rectangle.Empty;
				layoutFlags &= ~4;
			}

			if ((layoutFlags & 8) != 0)
			{
				FilterBySelectionBounds = Rectangle.Empty;
				FilterMenuBounds = Rectangle.Empty;
				HeaderButton1Bounds = Rectangle.Empty;
				HeaderButton2Bounds = Rectangle.Empty;
				SeparatorBounds = Rectangle.Empty;
				ToggleFilterBounds = Rectangle.Empty;
				ToolBarBounds = Rectangle.Empty;
				layoutFlags &= ~8;
			}
		}

		/// <summary>
		/// Sets the layout using the default bounds using the specified elements.
		/// </summary>
		public override void SetDefaultLayout()
		{
			// Shrink bounds for visual:
			Rectangle newBounds = Rectangle.Inflate(bounds, -4, -2);
			// Leaves the layout untouched when the 4 by 2 pixel padding uses up the whole area.
			if (newBounds.Width <= 0 || newBounds.Height <= 0)
				return;

			// Add header button tool elements:
			if ((mElements & (ListHeaderElements.FilterMenuButton | ListHeaderElements.FilterBySelectionButton | ListHeaderElements.HeaderButton1 | ListHeaderElements.HeaderButton2 | ListHeaderElements.ToggleFilterButton)) != 0)
				AddHeaderButtons(ref newBounds);

			// Add buttons elements:
			if ((mElements & (ListHeaderElements.ShowHideButton | ListHeaderElements.SortIndicator)) != 0)
				if (newBounds.Width > 0)
					AddVisibilityOrSortButtons(ref newBounds);

			// Add client area element:
			ResolveRectangle(ref newBounds, ref contentRectangle);
		}

		internal void ResetLayout(Rectangle bounds, int col, ListHeaderElements elements)
		{
			base.SetBoundsAndColumn(bounds, col);
			Clear();
			mElements = elements;
		}

		internal override void ApplyLayout()
		{
			base.ApplyLayout();

			if ((layoutFlags & 4) != 0)
			{
				NormalizeEmpty(ref ShowHideBounds);
				NormalizeEmpty(ref SortIndicatorBounds);
				CheckButtonsElement();
			}

			if ((layoutFlags & 8) != 0)
			{
				// Short rectangles:
				NormalizeEmpty(ref FilterBySelectionBounds);
				NormalizeEmpty(ref FilterMenuBounds);
				NormalizeEmpty(ref HeaderButton1Bounds);
				NormalizeEmpty(ref HeaderButton2Bounds);
				NormalizeEmpty(ref ToggleFilterBounds);
				NormalizeEmpty(ref SeparatorBounds);
				NormalizeEmpty(ref ToolBarBounds);
				CheckToolButtonsElement();
			}
		}

		// Returns the new bounds.
		void AddVisibilityOrSortButtons(ref Rectangle bounds)
		{
			bool showVisibilityButton = (mElements & ListHeaderElements.ShowHideButton) != 0;
			bool showSortButton = (mElements & ListHeaderElements.SortIndicator) != 0;
			Rectangle showVisibilityRect = Rectangle.Empty;
			Rectangle showSortRect = Rectangle.Empty;
			Size visibilitySize = Size.Empty;
			Size sortSize = Size.Empty;
			if (showVisibilityButton)
			{
				visibilitySize = themeManager.ShowHideButtonSize;
				// A theme size with zero or negative width or height drops the element entirely.
				if (visibilitySize.Width <= 0 || visibilitySize.Height <= 0)
					showVisibilityButton = false;
			}
			if (showSortButton)
			{
				sortSize = themeManager.SortIndicatorSize;
				if (sortSize.Width <= 0 || sortSize.Height <= 0)
					showSortButton = false;
			}

			if (showVisibilityButton && showSortButton && bounds.Width >= visibilitySize.Width && bounds.Width >= sortSize.Width &&
				bounds.Height >= visibilitySize.Height + sortSize.Height + 2)
			{
				showVisibilityRect = Rectangle.FromLTRB(bounds.Right - visibilitySize.Width, bounds.Y, bounds.Right, bounds.Y + visibilitySize.Height);
				showSortRect = Rectangle.FromLTRB(bounds.Right - sortSize.Width, showVisibilityRect.Bottom + 2, bounds.Right, bounds.Bottom);
				// The content loses the wider of the two sizes, then up to 4 pixels of spacing,
				// never more than is left, so the width cannot go negative.
				bounds.Width -= Math.Max(visibilitySize.Width, sortSize.Width);
				bounds.Width -= Math.Min(bounds.Width, 4);

				// Centres the sort indicator vertically by trimming 4 pixels from top and bottom
				// when that still leaves its full height, otherwise 2. In the 22-pixel example, 22
				// >= 8 + 8, so it shrinks to 14.
				if (showSortRect.Height >= sortSize.Height + 2 * 4)
					showSortRect.Inflate(0, -4);
				else if (showSortRect.Height >= sortSize.Height + 2 * 2)
					showSortRect.Inflate(0, -2);
			}
			else
			{
				// Align independently:
				if (showVisibilityButton)
					AlignRectangle(
						ref bounds, visibilitySize,
						ContentAlignment.TopRight, 4, ref showVisibilityRect);
				if (showSortButton)
				{
					visibilitySize.Width = sortSize.Width;
					// Reuses visibilitySize as the sort slot, sort width by full remaining height,
					// so the indicator can then be centred within that height below.
					visibilitySize.Height = Math.Max(visibilitySize.Height, bounds.Height);
					AlignRectangle(
						ref bounds, visibilitySize,
						ContentAlignment.TopRight, 4, ref showSortRect);

					if (showSortRect.Height >= sortSize.Height + 2 * 4)
						showSortRect.Inflate(0, -4);
					else if (showSortRect.Height >= sortSize.Height + 2 * 2)
						showSortRect.Inflate(0, -2);
				}
			}

			// Short rectangles:
			ResolveRectangle(ref showVisibilityRect, ref ShowHideBounds);
			ResolveRectangle(ref showSortRect, ref SortIndicatorBounds);
			CheckButtonsElement();
		}

		// Returns the new bounds.
		void AddHeaderButtons(ref Rectangle bounds)
		{
			Rectangle filterBySelection = Rectangle.Empty;
			Rectangle filterMenu = Rectangle.Empty;
			Rectangle headerButton1 = Rectangle.Empty;
			Rectangle headerButton2 = Rectangle.Empty;
			Rectangle separator = Rectangle.Empty;
			Rectangle toggleFilter = Rectangle.Empty;
			Rectangle toolBar = Rectangle.Empty;
			Size sizeToolButton = Size.Empty;
			Size headerSize = themeManager.HeaderButtonSize;

			// Add base elements:
			if ((mElements & ListHeaderElements.HeaderButton1) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref headerButton1);
			// Order on screen is button 1, button 2, toggle filter, filter menu, filter by
			// selection. Once width runs out the later ones are skipped.
			if (bounds.Width > 0 && (mElements & ListHeaderElements.HeaderButton2) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref headerButton2);
			if (bounds.Width > 0 && (mElements & ListHeaderElements.ToggleFilterButton) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref toggleFilter);
			if (bounds.Width > 0 && (mElements & ListHeaderElements.FilterMenuButton) != 0)
			{
				sizeToolButton = headerSize;
				// The filter menu button keeps the header button height but uses the narrower
				// drop-down width.
				sizeToolButton.Width = themeManager.HeaderDropDownButtonWidth;
				AlignRectangle(
					ref bounds, sizeToolButton,
					ContentAlignment.MiddleLeft, 0, ref filterMenu);
			}
			if (bounds.Width > 0 && (mElements & ListHeaderElements.FilterBySelectionButton) != 0)
				AlignRectangle(
					ref bounds, headerSize,
					ContentAlignment.MiddleLeft, 0, ref filterBySelection);

			if (bounds.Width > 0)
			{
				if (headerButton1.Width > 0 || headerButton2.Width > 0 || toggleFilter.Width > 0 || filterMenu.Width > 0 || filterBySelection.Width > 0)
				{
					// Add Separator:
					sizeToolButton = headerSize;
					// The separator is 6 pixels shorter than a header button, clamped so it is
					// never negative and never taller than the space left.
					sizeToolButton.Height = ArgumentGuard.MinMax(0, Math.Max(0, sizeToolButton.Height - 6), bounds.Height);
					sizeToolButton.Width = themeManager.HeaderSeparatorWidth;
					if ((mElements & ListHeaderElements.Separator) != 0)
					{
						AlignRectangle(
							ref bounds, sizeToolButton,
							ContentAlignment.MiddleLeft, 0, ref separator);
					}
					else
					{
						// Reduce space used by the separator, but not by the toolbar:
						bounds.X += Math.Min(2, bounds.Width);
						bounds.Width -= Math.Min(2, bounds.Width);
					}

					// Add ToolBar:
					if ((mElements & ListHeaderElements.ToolBar) != 0)
					{
						// The toolbar spans the buttons and the separator from the padded left
						// edge of the whole header, not from the shrinking bounds. Because of this
						// it also covers the gap left when no separator is drawn. For example,
						// with a 30-pixel-high header the padded height is 26. With a 20-pixel
						// button height the separator height is 14, so extra is 12, and the
						// toolbar is trimmed by (12 - 4) / 2 = 4 on each side, leaving 18.
						toolBar = Rectangle.Inflate(this.bounds, -4, -2);
						toolBar.Width = (headerButton1.Width + headerButton2.Width + toggleFilter.Width + filterMenu.Width + filterBySelection.Width + separator.Width);
						int extra = toolBar.Height - sizeToolButton.Height;
						if (extra > 4)
							toolBar.Inflate(0, 0 - (extra - 4) / 2);
					}
				}
			}

			// Short rectangles:
			ResolveRectangle(ref filterBySelection, ref this.FilterBySelectionBounds);
			ResolveRectangle(ref filterMenu, ref FilterMenuBounds);
			ResolveRectangle(ref headerButton1, ref HeaderButton1Bounds);
			ResolveRectangle(ref headerButton2, ref HeaderButton2Bounds);
			ResolveRectangle(ref separator, ref SeparatorBounds);
			ResolveRectangle(ref toggleFilter, ref this.ToggleFilterBounds);
			ResolveRectangle(ref toolBar, ref this.ToolBarBounds);
			CheckToolButtonsElement();
		}

		/// <summary>
		/// Bit 4 covers the show/hide and sort rectangles together.
		/// </summary>
		void CheckButtonsElement()
		{
			if (!ShowHideBounds.IsEmpty || !SortIndicatorBounds.IsEmpty)
				layoutFlags |= 4;
			else
				layoutFlags &= ~4;
		}

		/// <summary>
		/// Bit 8 is set while any tool rectangle is non-empty, and is cleared only when all of them
		/// are empty.
		/// </summary>
		void CheckToolButtonsElement()
		{
			if (!this.ToolBarBounds.IsEmpty || !HeaderButton1Bounds.IsEmpty || !HeaderButton2Bounds.IsEmpty || !FilterBySelectionBounds.IsEmpty ||
				!FilterMenuBounds.IsEmpty || !this.ToggleFilterBounds.IsEmpty || !SeparatorBounds.IsEmpty)
				layoutFlags |= 8;
			else
				layoutFlags &= ~8;
		}
	}

	/// <summary>
	/// Represents the layout of a <see cref="IListColumnLayout"/> item.
	/// </summary>
	public sealed class ListItemLayout : ListLayout
	{
		internal int RowIndex;
		internal int HorzLineThickness;
		internal ListItemElements VisibleElements;
		internal int VertLineThickness;
		internal Rectangle AnalysisBounds;
		internal Rectangle CellButtonBounds;
		internal Rectangle CheckBoxBounds;

		internal ListItemLayout(ThemeManager tm, Rectangle bounds, bool rightToLeft, int col, ListItemElements elements, int row, int horzLineHeight, int vertLineWidth)
			: base(tm, bounds, rightToLeft, col)
		{
			this.HorzLineThickness = horzLineHeight;
			VisibleElements = elements;
			this.RowIndex = row;
			this.VertLineThickness = vertLineWidth;
		}

		/// <summary>
		/// Gets or sets the rectangle of the analysis element, relative to the client area.
		/// This property is only valid when the <see cref="ListItemElements.Analysis"/> element is present.
		/// </summary>
		public Rectangle AnalysisRectangle
		{
			get { return AnalysisBounds; }
			set
			{
				// Setting an empty rectangle clears bit 1, so analysis is no longer hit-tested.
				AnalysisBounds = value;
				CheckAnalysisElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the cell button element, relative to the client area.
		/// This property is only valid when the <see cref="ListItemElements.CellButton"/> element is present.
		/// </summary>
		public Rectangle CellButtonRectangle
		{
			get { return CellButtonBounds; }
			set
			{
				CellButtonBounds = value;
				CheckButtonsElement();
			}
		}

		/// <summary>
		/// Gets or sets the rectangle of the check box element, relative to the client area.
		/// This property is only valid when the <see cref="ListItemElements.CheckedListCheckBox"/> element is present.
		/// </summary>
		public Rectangle CheckedListCheckBoxRectangle
		{
			get { return CheckBoxBounds; }
			set
			{
				CheckBoxBounds = value;
				CheckButtonsElement();
			}
		}

		/// <summary>
		/// Gets the height of the horizontal line, as supplied to the constructor.
		/// </summary>
		public int HorzLineHeight
		{
			get { return HorzLineThickness; }
		}

		/// <summary>
		/// Gets which element, if any, is at the point.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="layoutProvider"></param>
		public override ListElement ElementFromPoint(Point point, IListColumnLayoutProvider layoutProvider)
		{
			if (!bounds.Contains(point))
				return ListElement.None;

			ListElement column = base.ElementFromPoint(point, layoutProvider);
			if (column != ListElement.None)
				return column;

			// Check elements:
			if ((layoutFlags & 5) != 0)
				if ((layoutFlags & 1) != 0 && AnalysisBounds.Contains(point))
					return ListElement.Analysis;
				else if ((layoutFlags & 4) != 0)
					if (CellButtonBounds.Contains(point))
						return ListElement.CellButton;
					else if (CheckBoxBounds.Contains(point))
						return ListElement.CheckedListCheckBox;

			return ListElement.None;
		}

		/// <summary>
		/// Gets a value that indicates the optional elements to render.
		/// </summary>
		public ListItemElements Elements
		{
			get { return VisibleElements; }
		}

		/// <summary>
		/// Gets the rectangle corresponding to the specified element.
		/// </summary>
		/// <param name="element">Element.</param>
		public override Rectangle ElementToRectangle(ListElement element)
		{
			switch (element)
			{
				case ListElement.Analysis: return AnalysisBounds;
				case ListElement.CellButton: return CellButtonBounds;
				case ListElement.CheckedListCheckBox: return CheckBoxBounds;
				default: return base.ElementToRectangle(element);
			}
		}

		/// <summary>
		/// Gets the zero-based row index as supplied to the constructor.
		/// </summary>
		public int Row
		{
			get { return RowIndex; }
		}

		/// <summary>
		/// Gets the width of the vertical line attached to the left edge, as supplied
		/// to the constructor.
		/// </summary>
		public int VertLineWidth
		{
			get { return VertLineThickness; }
		}

		/// <summary>
		/// Empties the layout.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			// Rectangles are reset only when their flag is set; rectangles behind a clear flag are
			// assumed already empty.
			if ((layoutFlags & 1) != 0)
			{
				AnalysisBounds = Rectangle.Empty;
				layoutFlags &= ~1;
			}

			if ((layoutFlags & 4) != 0)
			{
				CellButtonBounds = Rectangle.Empty;
				CheckBoxBounds = Rectangle.Empty;
				layoutFlags &= ~4;
			}
		}

		/// <summary>
		/// Sets the layout using the default bounds using the specified elements.
		/// </summary>
		public override void SetDefaultLayout()
		{
			// Take space for lines out of size:
			Rectangle newBounds = Rectangle.Inflate(bounds, -4, -2);
			// The row's horizontal line and the left vertical line are taken out of the padded
			// area before anything is placed.
			newBounds.Height -= HorzLineThickness;
			newBounds.Width -= VertLineThickness;
			// Leaves the layout untouched when padding and lines use up all the space.
			if (newBounds.Width <= 0 || newBounds.Height <= 0)
				return;

			// Add check elements:
			if ((VisibleElements & ListItemElements.All) != 0)
				AddChecksOrAnalysis(ref newBounds);

			// Add client area element:
			ResolveRectangle(ref newBounds, ref contentRectangle);
		}

		/// <summary>
		/// Moves an existing item layout vertically for a new row without laying it out again. Only
		/// Y positions shift; widths, heights and the vertical line thickness stay as they are.
		/// </summary>
		internal void OffsetLayout(int row, int horzLineHeight, int verLineOffset)
		{
			bounds.Y += verLineOffset;
			this.HorzLineThickness = horzLineHeight;
			this.RowIndex = row;
			OffsetTop(ref contentRectangle, verLineOffset);

			// Mask 7 skips all per-element work when no analysis, custom or button rectangles are
			// in use.
			if ((layoutFlags & 7) != 0)
			{
				if ((layoutFlags & 1) != 0)
					OffsetTop(ref AnalysisBounds, verLineOffset);

				if ((layoutFlags & 2) != 0)
				{
					// The custom rectangles belong to the base layout but must move with the row
					// like the rest.
					OffsetTop(ref customRectangle1, verLineOffset);
					OffsetTop(ref customRectangle2, verLineOffset);
					OffsetTop(ref customRectangle3, verLineOffset);
					OffsetTop(ref customRectangle4, verLineOffset);
				}

				if ((layoutFlags & 4) != 0)
				{
					OffsetTop(ref CellButtonBounds, verLineOffset);
					OffsetTop(ref CheckBoxBounds, verLineOffset);
				}
			}
		}

		/// <summary>
		/// Bounds are set before Clear, and elements and line sizes are replaced after, so no stale
		/// rectangles or flags survive reuse.
		/// </summary>
		internal void ResetLayout(Rectangle bounds, int col, ListItemElements elements, int row, int horzLineHeight, int vertLineWidth)
		{
			base.SetBoundsAndColumn(bounds, col);
			Clear();
			VisibleElements = elements;
			HorzLineThickness = horzLineHeight;
			RowIndex = row;
			VertLineThickness = vertLineWidth;
		}

		internal override void ApplyLayout()
		{
			base.ApplyLayout();

			// After the base layout is applied, empty rectangles are normalized and the flags
			// recomputed, so hit tests skip elements that ended up empty.
			if ((layoutFlags & 1) != 0)
			{
				NormalizeEmpty(ref AnalysisBounds);
				CheckAnalysisElement();
			}

			if ((layoutFlags & 4) != 0)
			{
				// Short rectangles:
				NormalizeEmpty(ref CellButtonBounds);
				NormalizeEmpty(ref CheckBoxBounds);
				CheckButtonsElement();
			}
		}

		// Returns the new bounds
		void AddChecksOrAnalysis(ref Rectangle bounds)
		{
			Rectangle cellButton = Rectangle.Empty;
			Rectangle checkbox = Rectangle.Empty;

			// Add checkbox element:
			if ((VisibleElements & ListItemElements.CheckedListCheckBox) != 0)
				AlignRectangle(
					ref bounds, themeManager.CheckBoxSize,
					ContentAlignment.MiddleLeft, 4, ref checkbox);

			// Add cell button element:
			if ((VisibleElements & ListItemElements.CellButton) != 0 && bounds.Width > 0)
			{
				// Widens the area by 3 pixels and grows it 1 pixel up and down while the cell
				// button is placed, so the button reaches closer to the cell edge. Both changes
				// are undone right after, so the content area is unaffected.
				bounds.Width += 3;
				bounds.Inflate(0, 1);
				// The cell button takes the full height of the temporarily grown area.
				Size size = new Size(themeManager.CellButtonWidth, bounds.Height);
				AlignRectangle(
					ref bounds, size,
					ContentAlignment.TopRight, 4, ref cellButton);
				bounds.Width -= 3;
				bounds.Inflate(0, -1);
			}

			// Short rectangles:
			ResolveRectangle(ref cellButton, ref CellButtonBounds);
			ResolveRectangle(ref checkbox, ref CheckBoxBounds);
			CheckButtonsElement();
		}

		void CheckAnalysisElement()
		{
			if (!AnalysisBounds.IsEmpty)
				layoutFlags |= 1;
			else
				layoutFlags &= ~1;
		}

		/// <summary>
		/// Bit 4 covers the cell button and the check box together.
		/// </summary>
		void CheckButtonsElement()
		{
			if (!CellButtonBounds.IsEmpty || !CheckBoxBounds.IsEmpty)
				layoutFlags |= 4;
			else
				layoutFlags &= ~4;
		}
	}
}
