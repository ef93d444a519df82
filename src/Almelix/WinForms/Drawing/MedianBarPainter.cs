using System;
using System.Drawing;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;
using Almelix.WinForms.ListControls;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Acts similarly to a HorizontalProgressBarPainter that has a Min, Max and Median. The portion of the item that is
	/// lower or equal to the median color is drawn with Color1 and the remainder from
	/// the median to the Max value is drawn with Color2. The Median is drawn with MedianColor.
	/// </summary>
	public class MedianBarPainter : AnalysisPainter
	{
		/// <summary>
		/// Min and Max are fixed at construction, so only Median needs re-checking against them
		/// when it changes.
		/// </summary>
		internal readonly int MinValue;
		internal readonly int MaxValue;
		internal int MedianValue;
		internal Color FirstColor;
		internal Color SecondColor;
		internal Color MedianColorValue;

		/// <summary>
		/// Initializes a new instance of the MedianBarPainter class.
		/// </summary>
		public MedianBarPainter( int lineHeight, int min, int max, int median, Color color1, Color color2, Color medianColor )
			: this( lineHeight, min, max, median, color1, color2, medianColor, true )
		{
		}

		/// <summary>
		/// Initializes a new instance of the MedianBarPainter class.
		/// </summary>
		public MedianBarPainter( int lineHeight, int min, int max, int median, Color color1, Color color2, Color medianColor, bool enabled )
			: base( lineHeight, enabled )
		{
			// Min equal to Max is allowed; DrawItem then never divides by the zero range, because
			// any value is either at or below Min or clamped to Max.
			if ( max < min )
				throw new ArgumentOutOfRangeException( "max", max, ImageResources.GetString( ResourceKeys.MinMaxMsg ) );

			// The median must lie inside the closed range [min, max]; the Median setter enforces
			// the same rule later.
			if ( median < min || median > max )
				throw new ArgumentOutOfRangeException( "median", median, ImageResources.GetString( ResourceKeys.ArgBetweenMinMaxMsg ) );

			this.FirstColor = color1;
			this.SecondColor = color2;
			this.MedianColorValue = medianColor;
			this.MinValue = min;
			this.MaxValue = max;
			this.MedianValue = median;
		}

		/// <summary>
		/// Gets/sets the color to repesent the normal portion of the bar.
		/// </summary>
		[ResourceDescription( ResourceKeys.MedianColor1 )]
		[AppearanceCategory]
		public virtual Color Color1
		{
			get { return this.FirstColor; }
			set
			{
				if ( this.FirstColor != value )
				{
					this.FirstColor = value;
					this.OnPropertyChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets/sets the color to repesent the excessive portion of the bar.
		/// </summary>
		[AppearanceCategory]
		[ResourceDescription( ResourceKeys.MedianColor2 )]
		public virtual Color Color2
		{
			get { return this.SecondColor; }
			set
			{
				if ( this.SecondColor != value )
				{
					this.SecondColor = value;
					this.OnPropertyChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets the maximum value of the bar.
		/// </summary>
		[ResourceDescription( ResourceKeys.Max )]
		[DataCategory]
		public int Max { get { return this.MaxValue; } }

		/// <summary>
		/// Gets/sets the median value of the bar.
		/// </summary>
		[ResourceDescription( ResourceKeys.Median )]
		[DataCategory]
		public int Median
		{
			get { return this.MedianValue; }
			set
			{
				if ( this.MedianValue != value )
				{
					// Setting the current value again skips validation and raises no change event.
					if ( value < this.MinValue || value > this.MaxValue )
						throw new ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.ArgBetweenMinMaxMsg ) );

					this.MedianValue = value;
					this.OnPropertyChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets/sets the color to repesent the median value.
		/// </summary>
		[ResourceDescription( ResourceKeys.MedianColor )]
		[AppearanceCategory]
		public virtual Color MedianColor
		{
			get { return this.MedianColorValue; }
			set
			{
				if ( this.MedianColorValue != value )
				{
					this.MedianColorValue = value;
					this.OnPropertyChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Gets the minimum value of the bar.
		/// </summary>
		[ResourceDescription( ResourceKeys.Min )]
		[DataCategory]
		public int Min { get { return this.MinValue; } }

		/// <summary>
		/// Draws the item that is specified in the event arguments.
		/// </summary>
		public override void DrawItem( DrawListItemEventArgs e )
		{
			ArgumentGuard.IfNull( e, "e" );

			// A disabled painter returns without setting Handled, so the caller's default drawing
			// still runs.
			if ( !this.Enabled )
				return;

			ListItemLayout layout = e.Layout;
			Rectangle rect;

			// When content is drawn after the analysis bar, the first pass leaves out part of the
			// item so the bar does not cover it; the drop-down button is drawn after the bar.
			bool drawAfterAnalysis = this.DrawContentAfterAnalysis;
			// draw the background and content
			if ( drawAfterAnalysis )
				e.Draw( true, ListItemElements.All, false );
			else
				e.Draw();

			// Alpha scales every bar colour; zero skips the bar but still reaches the drop-down
			// button and Handled.
			byte opacity = this.Alpha;
			if ( opacity == 0 )
				goto HandleEvent;

			// the bounds of the analysis box
			rect = layout.AnalysisBounds;

			// return if there is nothing to draw
			if ( rect.Width <= 0 || rect.Height <= 0 )
				goto HandleEvent;

			// the value of the current item
			int curValue = GetItemInt32( e );

			// return if there is nothing to draw
			if ( curValue <= this.MinValue )
				goto HandleEvent;

			// clamp the value at the end
			if ( curValue > this.MaxValue )
				curValue = this.MaxValue;

			// the bevel length
			Drawing3DStyle style = this.Style;
			// The bevel takes a third of the height from the width, so the styled end cap stays
			// inside the bounds; with Height 30, the bevel is 10 pixels.
			int bevelLength = 0;

			if ( style != Drawing3DStyle.Flat )
			{
				bevelLength = rect.Height / 3;

				// If the bevel would use up the whole width, no bar is drawn.
				if ( bevelLength >= rect.Width )
					goto HandleEvent;

				rect.Width -= bevelLength;
			}

			// the value we are drawing up to
			int len = Math.Min( curValue, this.MedianValue );

			// mirror left/right
			bool rtl = layout.RightToLeft;

			// first draw item with value from min to current with color1
			Rectangle r1 = rect;

			// scale the width
			if ( len < this.MaxValue )
				r1.Width = checked( (int)Math.Round( r1.Width * ( ( len - this.MinValue ) / (double)( this.MaxValue - this.MinValue ) ) ) );

			// The bevel is added back after scaling so the first segment keeps its end cap.
			// Example: Min 0, Max 100, Median 40, width 200, no bevel gives a 40/100*200 = 80
			// pixel first segment.
			r1.Width += bevelLength;

			// flip other rect if rtl
			if ( rtl )
				PaintHelpers.MirrorRectangleInPlace( ref r1, rect.X, rect.Right );

			Color color = this.FirstColor;

			// draw the portion that is lower than the median
			if ( color.A != 0 )
			{
				// Example: a colour with A 200 and Alpha 128 gets A = (int)(200 * 128/255) = 100.
				if ( opacity < 0xFF )
					color = Color.FromArgb( (int)( color.A * ( opacity / (float)0xFF ) ), color.R, color.G, color.B );

				if ( color.A > 0 )
					PaintStyledRectangle( e.PaintManager, e.Graphics, r1, color, style, rtl );
			}

			// draw the portion that is larger than the median
			if ( curValue >= this.MedianValue )
			{
				// draw a line that represents the median
				if ( style == Drawing3DStyle.Flat )
				{
					color = this.MedianColorValue;
					// No marker is drawn when it has the same colour as the first segment, because
					// it would not show.
					if ( color.A != 0 && color != this.FirstColor )
					{
						if ( opacity < 0xFF )
							color = Color.FromArgb( (int)( color.A * ( opacity / (float)0xFF ) ), color.R, color.G, color.B );
						if ( color.A > 0 )
						{
							Pen pen = e.PaintManager.PenFromCache( color );
							// With right-to-left layout the marker sits on the left edge of the
							// mirrored segment, otherwise on the right edge.
							if ( rtl )
								e.Graphics.DrawLine( pen, r1.X, r1.Y, r1.X, r1.Bottom - 1 );
							else
								e.Graphics.DrawLine( pen, r1.Right - 1, r1.Y, r1.Right - 1, r1.Bottom - 1 );
						}
					}
				}

				// draw the portion of the bar that is larger than the median
				if ( len < curValue )
				{
					// the color of the portion above the median
					color = this.SecondColor;

					// anything to draw?
					if ( color.A != 0 )
					{
						// the fraction of the remaining width to fill
						double x = ( curValue - len ) / (double)( this.MaxValue - len );

						// adjust the width to remove the bevel
						if ( bevelLength > 0 )
							r1.Width--;

						// create the rect
						if ( !rtl )
							r1.X += r1.Width - bevelLength;

						// The second segment fills the same share of the remaining width that the
						// value covers of the median-to-max range. Example: width 200, first
						// segment 80, median 40, value 70, Max 100 gives x = 30/60 and a width of
						// 60.
						r1.Width = (int)Math.Round( ( rect.Width - r1.Width ) * x ) + bevelLength;

						// restore X coordinate
						if ( rtl )
							r1.X -= r1.Width - bevelLength;

						// adjust the color
						if ( opacity < 0xFF )
							color = Color.FromArgb( (int)( color.A * ( opacity / (float)0xFF ) ), color.R, color.G, color.B );

						// are we drawing it?
						if ( color.A == 0 )
							goto HandleEvent;

						// draw it
						PaintStyledRectangle( e.PaintManager, e.Graphics, r1, color, style, rtl );
					}
				}
			}

			// Every path after the first drawing pass ends here, so the drop-down button and
			// Handled are always dealt with.
			HandleEvent:

			if ( drawAfterAnalysis )
			{
				// Only content with width greater than zero gets the drop-down button.
				rect = layout.contentRectangle;
				if ( rect.Width > 0 )
					e.DrawDropDownButton( rect );
			}

			// mark event as handled
			e.Handled = true;
		}
	}
}
