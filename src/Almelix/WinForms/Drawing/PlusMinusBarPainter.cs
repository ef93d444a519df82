using System;
using System.Drawing;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;
using Almelix.WinForms.ListControls;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Acts similarly to a ProgressIndicatorBarPainter that has a Threshold, Min, and Max.
	/// The portion of the item that is lower than the threshold color is drawn with Color1
	/// and the remainder from the threshold is drawn with Color2.
	/// </summary>
	public class PlusMinusBarPainter : AnalysisPainter
	{
		internal readonly int MinValue;
		internal readonly int MaxValue;
		internal Color FirstColor;
		internal Color SecondColor;
		/// <summary>
		/// The threshold is where the bar starts; values below it grow one way with Color1, values
		/// above it grow the other way with Color2.
		/// </summary>
		internal int ThresholdValue;

		/// <summary>
		/// Initializes a new instance of the PlusMinusBarPainter class.
		/// </summary>
		public PlusMinusBarPainter( int lineHeight, int min, int max, Color color1, Color color2 )
			: this( lineHeight, min, max, color1, color2, 0, true )
		{
		}

		/// <summary>
		/// Initializes a new instance of the PlusMinusBarPainter class.
		/// </summary>
		public PlusMinusBarPainter( int lineHeight, int min, int max, Color color1, Color color2, bool enabled )
			: this( lineHeight, min, max, color1, color2, 0, enabled )
		{
		}

		/// <summary>
		/// Initializes a new instance of the PlusMinusBarPainter class.
		/// </summary>
		public PlusMinusBarPainter( int lineHeight, int min, int max, Color color1, Color color2, int threshold )
			: this( lineHeight, min, max, color1, color2, threshold, true )
		{
		}

		/// <summary>
		/// Initializes a new instance of the PlusMinusBarPainter class.
		/// </summary>
		public PlusMinusBarPainter( int lineHeight, int min, int max, Color color1, Color color2, int threshold, bool enabled )
			: base( lineHeight, enabled )
		{
			if ( max < min )
				throw new ArgumentOutOfRangeException( "max", max, ImageResources.GetString( ResourceKeys.MinMaxMsg ) );

			// The threshold must lie inside [min, max]. The shorter constructors pass 0, so they
			// throw unless min <= 0 <= max.
			if ( threshold < min || threshold > max )
				throw new ArgumentOutOfRangeException( "threshold", threshold, ImageResources.GetString( ResourceKeys.ArgBetweenMinMaxMsg ) );

			this.MinValue = min;
			this.MaxValue = max;
			this.FirstColor = color1;
			this.SecondColor = color2;
			this.ThresholdValue = threshold;
		}

		/// <summary>
		/// Gets/sets the color to repesent the normal portion of the bar.
		/// </summary>
		[ResourceDescription( ResourceKeys.PlusMinusColor1 )]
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
		[ResourceDescription( ResourceKeys.PlusMinusColor2 )]
		[AppearanceCategory]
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
		[DataCategory]
		[ResourceDescription( ResourceKeys.Max )]
		public int Max { get { return this.MaxValue; } }

		/// <summary>
		/// Gets the minimum value of the bar.
		/// </summary>
		[ResourceDescription( ResourceKeys.Min )]
		[DataCategory]
		public int Min { get { return this.MinValue; } }

		/// <summary>
		/// Gets/sets the threshold value of the bar.
		/// </summary>
		[ResourceDescription( ResourceKeys.Threshold )]
		[DataCategory]
		public int Threshold
		{
			get { return this.ThresholdValue; }
			set
			{
				if ( this.ThresholdValue != value )
				{
					if ( value < this.MinValue || value > this.MaxValue )
						throw new ArgumentOutOfRangeException( "value", value, ImageResources.GetString( ResourceKeys.ArgBetweenMinMaxMsg ) );

					this.ThresholdValue = value;
					this.OnPropertyChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Draws the item that is specified in the event arguments.
		/// </summary>
		public override void DrawItem( DrawListItemEventArgs e )
		{
			ArgumentGuard.IfNull( e, "e" );

			if ( !this.Enabled )
				return;

			ListItemLayout layout = e.Layout;
			bool drawAfterAnalysis = this.DrawContentAfterAnalysis;
			Rectangle rect;

			// draw the background and content
			if ( drawAfterAnalysis )
				e.Draw( true, ListItemElements.All, false );
			else
				e.Draw();

			byte opacity = this.Alpha;

			// Alpha zero skips the bar but still sets Handled and draws the drop-down button.
			if ( opacity == 0 )
				goto HandleEvent;

			// the bounds of the analysis box
			rect = layout.AnalysisBounds;

			// return if there is nothing to draw
			if ( rect.Width <= 0 || rect.Height <= 0 )
				goto HandleEvent;

			// the value of the current item
			int curValue = ArgumentGuard.Within( this.MinValue, this.MaxValue, GetItemInt32( e ) );

			// return if there is nothing to draw
			if ( curValue == this.ThresholdValue )
				goto HandleEvent;

			// what color should we draw
			Color color;
			// Values equal to the threshold were already skipped, so Color2 is only used for
			// values above it.
			if ( curValue < this.ThresholdValue )
				color = this.FirstColor;
			else
				color = this.SecondColor;

			// return if there is nothing to draw
			if ( color.A == 0 )
				goto HandleEvent;

			if ( opacity < 0xFF )
			{
				// Scaling can round alpha down to zero, so it is checked again.
				color = Color.FromArgb( (int)( color.A * ( opacity / (float)0xFF ) ), color.R, color.G, color.B );

				// return if there is nothing to draw
				if ( color.A == 0 )
					goto HandleEvent;
			}

			// the bevel length
			Drawing3DStyle style = this.Style;
			int bevelLength = 0;

			if ( style != Drawing3DStyle.Flat )
			{
				bevelLength = rect.Height / 3;

				if ( bevelLength >= rect.Width )
					goto HandleEvent;

				rect.Width -= bevelLength;
			}

			// Pixels for each unit of value. If min equals max, the threshold equals the value and
			// the method has already skipped this line.
			double x = rect.Width / (double)checked( this.MaxValue - this.MinValue );

			// the width of the region
			int len;
			// The bar length is the distance from the threshold. Example: Min -50, Max 50,
			// Threshold 0, width 200 gives x = 2; a value of -10 gives len = 20.
			if ( curValue < this.ThresholdValue )
				len = checked( (int)Math.Round( ( this.ThresholdValue - curValue ) * x ) );
			else
				len = checked( (int)Math.Round( ( curValue - this.ThresholdValue ) * x ) );

			// make sure its > 0
			len = Math.Max( 1, len );

			// layout
			bool rtl = layout.RightToLeft;

			// center bar on some position
			if ( rect.Width > len )
			{
				// get left/right bounds
				int left = rect.X;
				// The unmirrored left and right edges are saved so the bar can be mirrored within
				// the full analysis bounds.
				int right = rect.Right;

				// the offset of the center of region
				int tp =  checked( (int)Math.Round( ( this.ThresholdValue - this.MinValue ) * x ) );

				// final size
				if ( curValue < this.ThresholdValue )
				{
					// A bar below the threshold ends at the threshold and grows left; if it would
					// start before the left edge, it is shortened instead of moved.
					tp -= len;
					if ( tp < 0 )
						len += tp;
					else
						rect.X = checked( rect.X + tp );
				}
				else
				{
					// A bar above the threshold starts at the threshold and is cut so it stays
					// inside the bounds.
					rect.X = checked( rect.X + tp );
					len = Math.Min( len, checked( rect.Width - tp ) );
				}

				// the width of the scale
				rect.Width = checked( len + bevelLength );

				// flip rect if right to left
				if ( rtl )
					PaintHelpers.MirrorRectangleInPlace( ref rect, left, right );
			}


			// If the bar is at least as wide as the bounds, the whole unmirrored bounds are
			// painted.
			PaintStyledRectangle( e.PaintManager, e.Graphics, rect, color, style, rtl );

			// All skip paths meet here, so the drop-down button and Handled are dealt with every
			// time the painter is enabled.
			HandleEvent:

			if ( drawAfterAnalysis )
			{
				rect = layout.contentRectangle;
				if ( rect.Width > 0 )
					e.DrawDropDownButton( rect );
			}

			// mark event as handled
			e.Handled = true;
		}
	}
}
