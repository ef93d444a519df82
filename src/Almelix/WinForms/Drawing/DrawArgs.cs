using System;
using System.Drawing;
using System.Windows.Forms;
using App.WinForms.Internal;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Arguments used for drawing events in a PaintManager.
	/// </summary>
	public abstract class DrawArgs
	{
		/// <summary>
		/// Both the paint manager and graphics come from the owner's paint event; these args keep
		/// them and neither own nor dispose them.
		/// </summary>
		internal readonly PaintManager OwnerPaintManager;
		internal readonly Graphics Canvas;
		/// <summary>
		/// Painters set this to tell the paint manager that its default drawing is not needed.
		/// </summary>
		internal bool HandledFlag;

		internal DrawArgs( PaintManager pm, Graphics g )
		{
			this.OwnerPaintManager = pm;
			this.Canvas = g;
		}

		/// <summary>
		/// Gets the grahpics object to draw with.
		/// </summary>
		public Graphics Graphics { get { return this.Canvas; } }

		/// <summary>
		/// Gets/sets if the drawing event was handled by the paint manager.
		/// </summary>
		public bool Handled
		{
			get { return this.HandledFlag; }
			set { this.HandledFlag = value; }
		}

		/// <summary>
		/// Gets the associated PaintManager.
		/// </summary>
		public PaintManager PaintManager { get { return this.OwnerPaintManager; } }
	}

	/// <summary>
	/// Arguments used for drawing events in a PaintManager.
	/// </summary>
	public class DrawRectangleArgs : DrawArgs
	{
		internal readonly Rectangle RectangleValue;

		internal DrawRectangleArgs( PaintManager pm, Graphics g, Rectangle r )
			: base( pm, g )
		{
			this.RectangleValue = r;
		}

		/// <summary>
		/// Gets the bounds of the element being drawn.
		/// </summary>
		public Rectangle Rectangle { get { return this.RectangleValue; } }
	}

	/// <summary>
	/// Arguments used for drawing a border in a PaintManager.
	/// </summary>
	public sealed class DrawBorderArgs : DrawRectangleArgs
	{
		internal readonly BorderStyle BorderStyleValue;

		internal DrawBorderArgs( PaintManager pm, Graphics g, Rectangle r, BorderStyle borderStyle )
			: base( pm, g, r )
		{
			this.BorderStyleValue = borderStyle;
		}

		/// <summary>
		/// Gets the border style to draw.
		/// </summary>
		public BorderStyle BorderStyle { get { return this.BorderStyleValue; } }
	}

	/// <summary>
	/// Arguments used for drawing an element in a PaintManager.
	/// </summary>
	public class DrawElementArgs : DrawRectangleArgs
	{
		internal readonly ElementState ElementStateValue;

		internal DrawElementArgs( PaintManager pm, Graphics g, Rectangle r, ElementState state )
			: base( pm, g, r )
		{
			this.ElementStateValue = state;
		}

		/// <summary>
		/// Gets the state of the element to draw.
		/// </summary>
		public ElementState State { get { return this.ElementStateValue; } }
	}

	/// <summary>
	/// Arguments used for drawing a check box in a PaintManager.
	/// </summary>
	public sealed class DrawCheckBoxArgs : DrawElementArgs
	{
		internal readonly CheckState CheckStateValue;
		internal DrawCheckBoxArgs( PaintManager pm, Graphics g, Rectangle r, ElementState state, CheckState checkState )
			: base( pm, g, r, state )
		{
			this.CheckStateValue = checkState;
		}

		/// <summary>
		/// Gets the check state to draw.
		/// </summary>
		public CheckState CheckState { get { return this.CheckStateValue; } }
	}

	/// <summary>
	/// Arguments used for drawing a header in a PaintManager.
	/// </summary>
	public sealed class DrawHeaderArgs : DrawElementArgs
	{
		internal bool CustomStyleFlag;
		/// <summary>
		/// Private unlike the other fields; it can only be reached through Type.
		/// </summary>
		private readonly HeaderType type;

		internal DrawHeaderArgs( PaintManager pm, Graphics g, Rectangle r, ElementState state, bool customStyle, HeaderType type )
			: base( pm, g, r, state )
		{
			this.CustomStyleFlag = customStyle;
			this.type = type;
		}

		/// <summary>
		/// Gets if the draw a style that suggests no custom settings have been applied.
		/// </summary>
		public bool CustomStyle { get { return this.CustomStyleFlag; } }

		/// <summary>
		/// Gets the type of header that is being drawn.
		/// </summary>
		public HeaderType Type { get { return this.type; } }
	}

	/// <summary>
	/// Arguments used for drawing an image in a PaintManager.
	/// </summary>
	public sealed class DrawImageArgs : DrawElementArgs
	{
		internal Image ImageValue;
		internal ImageRenderMethod RenderMethodValue;

		internal DrawImageArgs( PaintManager pm, Graphics g, Rectangle r, ElementState state, Image image, ImageRenderMethod renderMethod )
			: base( pm, g, r, state )
		{
			this.ImageValue = image;
			this.RenderMethodValue = renderMethod;
		}

		/// <summary>
		/// Gets/sets the image to draw.
		/// </summary>
		public Image Image
		{
			get { return this.ImageValue; }
			set { this.ImageValue = value; }
		}

		/// <summary>
		/// Gets/sets the image render method to draw the image with.
		/// </summary>
		public ImageRenderMethod RenderMethod
		{
			get { return this.RenderMethodValue; }
			set
			{
				if ( this.RenderMethodValue != value )
				{
					// The check only runs when the value differs from the current one.
					ArgumentGuard.IfNull( value, "value" );
					this.RenderMethodValue = value;
				}
			}
		}

		/// <summary>
		/// Draws the image in the current rectangle with the current image and render method.
		/// </summary>
		public void Draw()
		{
			this.Draw( this.RectangleValue );
		}

		/// <summary>
		/// Draws the image in the specified rectangle with the current image and render method.
		/// </summary>
		public void Draw( Rectangle rect )
		{
			if ( this.ImageValue != null && rect.Width > 0 && rect.Height > 0 )
			{
				System.Drawing.Imaging.ImageAttributes attributes = null;

				// Images are greyed out only when the element is disabled and the paint manager is
				// set to draw disabled images.
				if ( ElementStateValue == ElementState.Disabled && OwnerPaintManager.drawImagesDisabledValue )
					attributes = OwnerPaintManager.GetDisabledImageAttributes();

				// The paint manager's right-to-left setting is passed on so render methods that
				// depend on alignment are mirrored.
				PaintHelpers.DrawImageWithRenderMethod( Canvas, ImageValue, rect, RenderMethodValue, OwnerPaintManager.rightToLeftValue, attributes );
			}
		}
	}

	/// <summary>
	/// Arguments used for drawing a menu item in a PaintManager.
	/// </summary>
	public class DrawMenuItemArgsBase : DrawArgs
	{
		internal readonly Rectangle BoundsValue;
		internal readonly Rectangle SidebarRectangleValue;
		internal readonly Rectangle TextRectangleValue;

		internal DrawMenuItemArgsBase( PaintManager pm, Graphics g, Rectangle bounds, Rectangle sidebarRectangle, Rectangle textRectangle )
			: base( pm, g )
		{
			this.BoundsValue = bounds;
			this.SidebarRectangleValue = sidebarRectangle;
			this.TextRectangleValue = textRectangle;
		}

		/// <summary>
		/// Gets the bounds of the menu item
		/// </summary>
		public Rectangle Bounds { get { return this.BoundsValue; } }

		/// <summary>
		/// Gets the bounds of the sidebar.
		/// </summary>
		public Rectangle SidebarRectangle { get { return this.SidebarRectangleValue; } }

		/// <summary>
		/// Gets the bounds of the text.
		/// </summary>
		public Rectangle TextRectangle { get { return this.TextRectangleValue; } }
	}

	/// <summary>
	/// Arguments used for drawing a menu item in a PaintManager.
	/// </summary>
	public sealed class DrawMenuItemArgs : DrawMenuItemArgsBase
	{
		internal readonly bool CheckedFlag;
		internal readonly Font FontValue;
		private readonly int itemId;
		internal readonly Image ItemImage;
		internal readonly Rectangle ImageRectangleValue;
		internal readonly Shortcut ShortcutValue;
		internal readonly ElementState StateValue;
		internal readonly string TextValue;

		internal DrawMenuItemArgs( PaintManager pm, Graphics g, Rectangle bounds, Rectangle sidebarRectangle, 
			Rectangle imageRectangle, Rectangle textRectangle, Font font, bool itemChecked, int itemId, 
			Image itemImage, string itemText, ElementState state, Shortcut shortcut )
			: base( pm, g, bounds, sidebarRectangle, textRectangle )
		{
			this.CheckedFlag = itemChecked;
			this.FontValue = font;
			this.itemId = itemId;
			this.ItemImage = itemImage;
			this.ImageRectangleValue = imageRectangle;
			this.ShortcutValue = shortcut;
			this.StateValue = state;
			this.TextValue = itemText;
		}

		/// <summary>
		/// Gets if the menu item is checked.
		/// </summary>
		public bool Checked { get { return this.CheckedFlag; } }

		/// <summary>
		///Gets the Id of the associated menuitem.
		/// </summary>
		public int Id { get { return this.itemId; } }

		/// <summary>
		/// Gets the image of the menu item.
		/// </summary>
		public Image Image { get { return this.ItemImage; } }

		/// <summary>
		/// Gets the rectangle of the image in the menuitem.
		/// </summary>
		public Rectangle ImageRectangle { get { return this.ImageRectangleValue; } }

		/// <summary>
		/// Gets the shortcut of the menu item.
		/// </summary>
		public Shortcut Shortcut { get { return this.ShortcutValue; } }

		/// <summary>
		/// Gets the state of the menu item.
		/// </summary>
		public ElementState State { get { return this.StateValue; } }

		/// <summary>
		/// Gets the text to display in the menuitem.
		/// </summary>
		public string Text { get { return this.TextValue; } }
	}

	/// <summary>
	/// Arguments used for drawing a scrollbar in a PaintManager.
	/// </summary>
	public sealed class DrawScrollBarArgs : DrawArgs
	{
		internal readonly Rectangle Arrow1Rectangle;
		internal readonly Rectangle Arrow2Rectangle;
		internal readonly Rectangle BoundsRectangle;
		internal readonly Rectangle ThumbRectangle;
		internal readonly Rectangle Track1Rectangle;
		internal readonly Rectangle Track2Rectangle;
		internal readonly ElementState ArrowState1Value;
		internal readonly ElementState ArrowState2Value;
		internal ScrollBarElements ElementsValue;
		internal readonly ElementState ThumbStateValue;
		internal readonly ElementState TrackState1Value;
		internal readonly ElementState TrackState2Value;
		internal readonly bool VerticalFlag;

		internal DrawScrollBarArgs( PaintManager pm, Graphics g, Rectangle bounds, bool vertical, 
			Rectangle arrow1, Rectangle arrow2, Rectangle thumbRectangle, Rectangle track1, Rectangle track2,
			ScrollBarElements elements,	ElementState arrowState1, ElementState arrowState2, ElementState thumbState, 
			ElementState trackState1, ElementState trackState2)
			: base( pm, g )
		{
			this.Arrow1Rectangle = arrow1;
			this.Arrow2Rectangle = arrow2;
			this.ArrowState1Value = arrowState1;
			this.ArrowState2Value = arrowState2;
			this.BoundsRectangle = bounds;
			this.ElementsValue = elements;
			this.ThumbRectangle = thumbRectangle;
			this.ThumbStateValue = thumbState;
			this.Track1Rectangle = track1;
			this.Track2Rectangle = track2;
			this.TrackState1Value = trackState1;
			this.TrackState2Value = trackState2;
			this.VerticalFlag = vertical;
		}

		/// <summary>
		/// Gets the rectangle of the first arrow. As with all rectangle of an element, this region
		/// represents the entire area the element will occupy.
		/// </summary>
		public Rectangle Arrow1 { get { return this.Arrow1Rectangle; } }

		/// <summary>
		/// Gets the rectangle of the second arrow. As with all rectangle of an element, this region
		/// represents the entire area the element will occupy.
		/// </summary>
		public Rectangle Arrow2 { get { return this.Arrow2Rectangle; } }

		/// <summary>
		/// Gets the state of the first arrow.
		/// </summary>
		public ElementState ArrowState1 { get { return this.ArrowState1Value; } }

		/// <summary>
		/// Gets the state of the second arrow.
		/// </summary>
		public ElementState ArrowState2 { get { return this.ArrowState2Value; } }

		/// <summary>
		/// Gets the bounds of the entire scrollbar.
		/// </summary>
		public Rectangle Bounds { get { return this.BoundsRectangle; } }

		/// <summary>
		/// Gets/sets the elements to draw.
		/// </summary>
		public ScrollBarElements Elements
		{
			get { return this.ElementsValue; }
			set
			{
				if ( value != this.ElementsValue )
				{
					// Like RenderMethod, this is only checked when the value actually changes.
					ArgumentGuard.IfNull( value, "value" );

					this.ElementsValue = value;
				}
			}
		}

		/// <summary>
		/// Gets the rectange of the thumb. As with all rectangle of an element, this region
		/// represents the entire area the element will occupy.
		/// </summary>
		public Rectangle Thumb { get { return this.ThumbRectangle; } }

		/// <summary>
		/// Gets the state of the thumb.
		/// </summary>
		public ElementState ThumbState { get { return this.ThumbStateValue; } }

		/// <summary>
		/// Gets the rectangle of the first track. As with all rectangle of an element, this region
		/// represents the entire area the element will occupy.
		/// </summary>
		public Rectangle Track1 { get { return this.Track1Rectangle; } }

		/// <summary>
		/// Gets the rectangle of the second track. As with all rectangle of an element, this region
		/// represents the entire area the element will occupy.
		/// </summary>
		public Rectangle Track2 { get { return this.Track2Rectangle; } }

		/// <summary>
		/// Gets the state of the first track.
		/// </summary>
		public ElementState TrackState1 { get { return this.TrackState1Value; } }

		/// <summary>
		/// Gets the state of the second track.
		/// </summary>
		public ElementState TrackState2 { get { return this.TrackState2Value; } }

		/// <summary>
		/// Gets if the scrollbar is a vertical or horizontal scrollbar.
		/// </summary>
		public bool Vertical { get { return this.VerticalFlag; } }

		/// <summary>
		/// Draws the elements indicated by the parameter in the associated graphics.
		/// </summary>
		public void Draw( ScrollBarElements elements )
		{
			ArgumentGuard.IfNull( elements, "elements" );

			// A new args object is built so this one's Elements and Handled are not changed; only
			// the element mask differs.
			DrawScrollBarArgs args = new DrawScrollBarArgs( this.OwnerPaintManager, this.Canvas, this.BoundsRectangle,
				this.VerticalFlag, this.Arrow1Rectangle, this.Arrow2Rectangle, 
				this.ThumbRectangle, this.Track1Rectangle, this.Track2Rectangle,
				elements, this.ArrowState1Value, this.ArrowState2Value, this.ThumbStateValue, this.TrackState1Value, this.TrackState2Value);
			
			this.OwnerPaintManager.GetActivePainter().DrawScrollBar( args );
		}
	}

	/// <summary>
	/// Arguments used for drawing a show hide button in a PaintManager.
	/// </summary>
	public sealed class DrawShowHideButtonArgs : DrawElementArgs
	{
		internal Color GlyphColorValue;
		internal readonly bool HideFlag;
		internal readonly Orientation OrientationValue;

		internal DrawShowHideButtonArgs( PaintManager pm, Graphics g, Rectangle r, ElementState state, Color glyphColor, Orientation orientation, bool hide )
			: base( pm, g, r, state )
		{
			this.GlyphColorValue = glyphColor;
			this.HideFlag = hide;
			this.OrientationValue = orientation;
		}

		/// <summary>
		/// Gets/sets the color of the glyph.
		/// </summary>
		public Color GlyphColor
		{
			get { return this.GlyphColorValue; }
			set { this.GlyphColorValue = value; }
		}

		/// <summary>
		/// Gets if the show hide button will be hiding a neighboring element or showing it.
		/// </summary>
		public bool Hide { get { return this.HideFlag; } }

		/// <summary>
		/// Gets the orientation of of the sizebar.
		/// </summary>
		public Orientation Orientation { get { return this.OrientationValue; } }

		/// <summary>
		/// Draws the background of the header button.
		/// </summary>
		public void DrawBackground()
		{
			// The glyph is not drawn with the header-button background: no stuck state and no
			// image.
			DrawToolBarButtonArgs args = new DrawToolBarButtonArgs( this.OwnerPaintManager, this.Canvas, this.RectangleValue, this.ElementStateValue, false, null );
			OwnerPaintManager.GetActivePainter().DrawHeaderButton( args );
		}
	}

	/// <summary>
	/// Arguments used for drawing a sort indicator in a PaintManager.
	/// </summary>
	public sealed class DrawSortIndicatorArgs : DrawRectangleArgs
	{
		internal readonly bool AscendingFlag;
		internal readonly Rectangle BoundsValue;
		internal Color GlyphColorValue;

		internal DrawSortIndicatorArgs( PaintManager pm, Graphics g, Rectangle r, bool ascending, Rectangle bounds, Color glyphColor )
			: base( pm, g, r )
		{
			this.AscendingFlag = ascending;
			this.BoundsValue = bounds;
			this.GlyphColorValue = glyphColor;
		}

		/// <summary>
		/// Gets if the indicator represents an ascending or descending sortorder.
		/// </summary>
		public bool Ascending { get { return this.AscendingFlag; } }

		/// <summary>
		/// Gets the bounds of the entire header.
		/// </summary>
		public Rectangle Bounds { get { return this.BoundsValue; } }

		/// <summary>
		/// Gets/sets the color of the glyph to draw.
		/// </summary>
		public Color GlyphColor
		{
			get { return this.GlyphColorValue; }
			set { this.GlyphColorValue = value; }
		}
	}

	/// <summary>
	/// Arguments used for drawing a toolbar button in a PaintManager.
	/// </summary>
	public sealed class DrawToolBarButtonArgs : DrawElementArgs
	{
		internal Image ImageValue;
		internal readonly bool StuckFlag;

		internal DrawToolBarButtonArgs( PaintManager pm, Graphics g, Rectangle r, ElementState state, bool stuck, Image image )
			: base( pm, g, r, state )
		{
			this.ImageValue = image;
			this.StuckFlag = stuck;
		}

		/// <summary>
		/// Gets/sets the image of the toolbar button.
		/// </summary>
		public Image Image
		{
			get { return this.ImageValue; }
			set { this.ImageValue = value; }
		}

		/// <summary>
		/// Gets if the toolbar button is stuck.
		/// </summary>
		public bool Stuck { get { return this.StuckFlag; } }

		/// <summary>
		/// Draws the background of the button.
		/// </summary>
		public void DrawBackground()
		{
			// The image is left out so the background is drawn without it; DrawImage draws the
			// image separately.
			DrawToolBarButtonArgs args = new DrawToolBarButtonArgs( this.OwnerPaintManager, this.Canvas, this.RectangleValue, this.ElementStateValue, this.StuckFlag, null );
			OwnerPaintManager.GetActivePainter().DrawHeaderButton( args );
		}

		/// <summary>
		/// Draws the image of the toolbar button using ImageRenderMethod.MiddleCenterBestFit.
		/// </summary>
		public void DrawImage()
		{
			this.DrawImage( this.RectangleValue );
		}

		/// <summary>
		/// Draws the image of the toolbar button in the indicated rectangle.
		/// </summary>
		public void DrawImage( Rectangle rect )
		{
			if ( this.ImageValue != null && rect.Width > 0 && rect.Height > 0 )
			{
				System.Drawing.Imaging.ImageAttributes attributes = null;
				// Disabled greying depends on this button's own state and on the paint manager's
				// setting.
				if ( ElementStateValue == ElementState.Disabled && OwnerPaintManager.drawImagesDisabledValue )
					attributes = OwnerPaintManager.GetDisabledImageAttributes();

				PaintHelpers.DrawImageWithRenderMethod( Canvas, ImageValue, rect, ImageRenderMethod.MiddleCenterBestFit, OwnerPaintManager.rightToLeftValue, attributes );
			}
		}
	}

	/// <summary>
	/// Arguments used for drawing a toolbar split button in a PaintManager.
	/// </summary>
	public class DrawToolBarSplitButtonArgs : DrawArgs
	{
		internal Image ButtonImageValue;
		internal readonly Rectangle ButtonRectangleValue;
		internal readonly ElementState ButtonStateValue;
		internal readonly Rectangle DropDownButtonRectangleValue;
		internal readonly ElementState DropDownButtonStateValue;
		internal readonly bool ButtonActiveFlag;
		internal readonly bool ButtonCheckedFlag;

		internal DrawToolBarSplitButtonArgs(PaintManager pm, Graphics g, Rectangle buttonRectangle, Image buttonImage, ElementState buttonState,
			bool buttonActive, bool buttonChecked, Rectangle dropDownButtonRectangle, ElementState dropDownButtonState )
			: base( pm, g )
		{
			this.ButtonActiveFlag = buttonActive;
			this.ButtonCheckedFlag = buttonChecked;
			this.ButtonImageValue = buttonImage;
			this.ButtonRectangleValue = buttonRectangle;
			this.ButtonStateValue = buttonState;
			this.DropDownButtonRectangleValue = dropDownButtonRectangle;
			this.DropDownButtonStateValue = dropDownButtonState;
		}

		/// <summary>
		/// Gets if the button is in the active state.
		/// </summary>
		public bool ButtonActive { get { return this.ButtonActiveFlag; } }

		/// <summary>
		/// Gets if the button is in the checked state.
		/// </summary>
		public bool ButtonChecked { get { return this.ButtonCheckedFlag; } }

		/// <summary>
		/// Gets/sets the image to draw on the button.
		/// </summary>
		public Image ButtonImage
		{
			get { return this.ButtonImageValue; }
			set { this.ButtonImageValue = value; }
		}

		/// <summary>
		/// Gets the Rectangle of the button.
		/// </summary>
		public Rectangle ButtonRectangle { get { return this.ButtonRectangleValue; } }

		/// <summary>
		/// Gets the state of the button.
		/// </summary>
		public ElementState ButtonState { get { return this.ButtonStateValue; } }

		/// <summary>
		/// Gets the rectangle of the dropdown button.
		/// </summary>
		public Rectangle DropDownButtonRectangle { get { return this.DropDownButtonRectangleValue; } }

		/// <summary>
		/// Gets the state of the dropdown button.
		/// </summary>
		public ElementState DropDownButtonState { get { return this.DropDownButtonStateValue; } }

		/// <summary>
		/// Draws the background of the entire button.
		/// </summary>
		public virtual void DrawBackground()
		{
			// The image is passed as null so only the background of both parts is drawn.
			DrawToolBarSplitButtonArgs args = new DrawToolBarSplitButtonArgs( this.OwnerPaintManager, this.Canvas, 
				this.ButtonRectangleValue, null, this.ButtonStateValue, this.ButtonActiveFlag, this.ButtonCheckedFlag, 
				this.DropDownButtonRectangleValue, this.DropDownButtonStateValue );

			OwnerPaintManager.GetActivePainter().DrawHeaderSplitButton( args );
		}

		/// <summary>
		/// Draws the image of the toolbar button using ImageRenderMethod.MiddleCenterBestFit, if an image is provided.
		/// </summary>
		public void DrawImage()
		{
			this.DrawImage( this.ButtonRectangleValue );
		}

		/// <summary>
		/// Draws the image of the toolbar button in the indicated rectangle, if an image is provided.
		/// </summary>
		public void DrawImage( Rectangle rect )
		{
			if ( this.ButtonImageValue != null && rect.Width > 0 && rect.Height > 0 )
			{
				System.Drawing.Imaging.ImageAttributes attributes = null;

				// Greying follows the main button's state, not the drop-down part's state.
				if ( ButtonStateValue == ElementState.Disabled && OwnerPaintManager.drawImagesDisabledValue )
					attributes = OwnerPaintManager.GetDisabledImageAttributes();

				PaintHelpers.DrawImageWithRenderMethod( Canvas, this.ButtonImageValue, rect, ImageRenderMethod.MiddleCenterBestFit, OwnerPaintManager.rightToLeftValue, attributes );
			}
		}
	}


	/// <summary>
	/// Arguments used for drawing an up-down control in a PaintManager.
	/// </summary>
	public sealed class DrawUpDownButtonArgs : DrawArgs
	{
		internal readonly Rectangle DownRectangle;
		internal readonly ElementState DownButtonStateValue;
		internal readonly Rectangle UpRectangle;
		internal readonly ElementState UpButtonStateValue;

		internal DrawUpDownButtonArgs( PaintManager pm, Graphics g, Rectangle upRect, Rectangle downRect, ElementState upButtonState, 
			ElementState downButtonState )
			: base( pm, g )
		{
			this.DownRectangle = downRect;
			this.DownButtonStateValue = downButtonState;
			this.UpRectangle = upRect;
			this.UpButtonStateValue = upButtonState;
		}

		/// <summary>
		/// Gets the rectangle of the down button. As with all rectangle of an element, this region
		/// represents the entire area the element will occupy.
		/// </summary>
		public Rectangle DownButtonRectangle { get { return this.DownRectangle; } }

		/// <summary>
		/// Gets the state of the down button.
		/// </summary>
		public ElementState DownButtonState { get { return this.DownButtonStateValue; } }

		/// <summary>
		/// Gets the rectangle of the up button. As with all rectangle of an element, this region
		/// represents the entire area the element will occupy.
		/// </summary>
		public Rectangle UpButtonRectangle { get { return this.UpRectangle; } }

		/// <summary>
		/// Gets the state of the up button.
		/// </summary>
		public ElementState UpButtonState { get { return this.UpButtonStateValue; } }
	}
}
