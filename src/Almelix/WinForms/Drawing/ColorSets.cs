using System;
using System.ComponentModel;
using System.Drawing;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Represents a set of colors.
	/// </summary>
	[TypeConverter( typeof( ExpandableObjectConverter ) )]
	public abstract class ColorSet
	{
		/// <summary>
		/// Uses explicit add and remove with Delegate.Combine and Remove; removing a handler that
		/// was never added leaves the list unchanged.
		/// </summary>
		EventHandler propertyChanged;

		/// <summary>
		/// Gets the color at the specified index.
		/// </summary>
		/// <param name="index">The index of the member of the set to retrieve the color from.</param>
		public abstract Color GetColor( int index );

		/// <summary>
		/// Raised when a member of the collection has been modified.
		/// </summary>
		[PropertyChangedCategory]
		public event EventHandler PropertyChanged
		{
			add { this.propertyChanged = Delegate.Combine( this.propertyChanged, value ) as EventHandler; }
			remove { this.propertyChanged = Delegate.Remove( this.propertyChanged, value ) as EventHandler; }
		}

		/// <summary>
		/// Raised when a member of the collection has been modified.
		/// </summary>
		protected void OnPropertyChanged( EventArgs e )
		{
			// The check allows for no subscribers. Reading the field twice is not atomic when
			// handlers are removed on another thread.
			if ( this.propertyChanged != null )
				this.propertyChanged( this, e );
		}
	}

	/// <summary>
	/// Represents a color set that uses an array to return colors.
	/// </summary>
	public sealed class ArrayColorSet : ColorSet
	{
		readonly Color[] colors;

		/// <summary>
		/// Initializes a new instance of the ArrayColorSet class.
		/// </summary>
		public ArrayColorSet( Color[] colors )
		{
			ArgumentGuard.IfNull( colors, "colors" );

			// An empty array is refused because GetColor divides by the length, which would fail
			// on zero.
			if ( colors.Length == 0 )
				throw new ArgumentOutOfRangeException( "colors", ImageResources.GetString( ResourceKeys.ArrayContainsNoMembersMsg ) );

			// The caller's array is kept without a copy, so changing its contents later changes
			// the set and raises no PropertyChanged.
			this.colors = colors;
		}

		/// <summary>
		/// Initializes a new instance of the ArrayColorSet class.
		/// </summary>
		/// <param name="startColor">The first color in the array.</param>
		/// <param name="length">The number of colors to put in the array.</param>
		/// <param name="hueIncrement">The increment applied to find the next color's hue.</param>
		/// <param name="saturationIncrement">The increment applied to find the next color's saturation.</param>
		/// <param name="lightIncrement">The increment applied to find the next color's lightness.</param>
		public ArrayColorSet( Color startColor, int length, int hueIncrement, int saturationIncrement, int lightIncrement )
		{
			// These constructors do not check the array GetColors returns; a length of zero would
			// make GetColor fail.
			this.colors = DrawingSupport.GetColors( startColor, length, hueIncrement, saturationIncrement, lightIncrement );
		}

		/// <summary>
		/// Initializes a new instance of the ArrayColorSet class.
		/// </summary>
		/// <param name="length">The number of colors to return as a set.</param>
		/// <param name="contrast">The color of the items that will use this color set.</param>
		public ArrayColorSet( int length, Color contrast )
		{
			this.colors = DrawingSupport.GetColors( length, contrast );
		}

		/// <summary>
		/// Initializes a new instance of the ArrayColorSet class.
		/// </summary>
		/// <param name="length">The number of colors to return as a set.</param>
		/// <param name="contrast">The color of the items that will use this color set.</param>
		/// <param name="seed">A value for determining wheather the increment value should count up or down.</param>
		public ArrayColorSet( int length, Color contrast, int seed )
		{
			this.colors = DrawingSupport.GetColors( length, contrast, seed );
		}

		/// <summary>
		/// Gets the inner array of the color set.
		/// </summary>
		[AppearanceCategory]
		[ResourceDescription( ResourceKeys.Colors )]
		public Color[] Colors { get { return this.colors; } }

		/// <summary>
		/// Gets the color at the specified index.
		/// </summary>
		/// <param name="index">The index of the member of the set to retrieve the color from.</param>
		public override Color GetColor( int index )
		{
			if ( index < 0 )
				throw new ArgumentOutOfRangeException( "index", index, ImageResources.GetString( ResourceKeys.ArgGreaterThanOrEqual0Msg ) );

			// Indexes wrap around the array; for example, with 3 colours, index 7 returns
			// colours[1].
			index = index % this.colors.Length;

			return this.colors[ index ];
		}

		/// <summary>
		/// Overridden. See Object.ToString.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public override string ToString()
		{
			return "ArrayColorSet";
		}
	}
}
