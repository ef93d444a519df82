namespace Almelix.WinForms.Drawing {
	using App.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;

	/// <summary>
	/// Describes the colors and font of list rows and cells. Empty colors and a null font leave the
	/// values of the list in place.
	/// </summary>
	[Editor(typeof(CloneableValueEditor), typeof(UITypeEditor))]
	[TypeConverter(typeof(DisplayStyleConverter))]
	public sealed class DisplayStyle : ICloneable {
		/// <summary>
		/// Initializes a new instance of the <see cref="DisplayStyle"/> class with empty colors and
		/// no font.
		/// </summary>
		public DisplayStyle() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DisplayStyle"/> class with the specified
		/// colors.
		/// </summary>
		/// <param name="backColor">The background color.</param>
		/// <param name="foreColor">The foreground color.</param>
		public DisplayStyle(Color backColor, Color foreColor) {
			backColorValue = backColor;
			foreColorValue = foreColor;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DisplayStyle"/> class with the specified
		/// font.
		/// </summary>
		/// <param name="font">The font.</param>
		public DisplayStyle(Font font) {
			fontValue = font;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DisplayStyle"/> class with the specified
		/// colors and font.
		/// </summary>
		/// <param name="backColor">The background color.</param>
		/// <param name="foreColor">The foreground color.</param>
		/// <param name="font">The font.</param>
		public DisplayStyle(Color backColor, Color foreColor, Font font) {
			backColorValue = backColor;
			foreColorValue = foreColor;
			fontValue = font;
		}

		/// <summary>
		/// Gets or sets the background color; <see cref="Color.Empty"/> keeps the list's color.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(typeof(Color), "")]
		[TypeConverter(typeof(ColorWithEmptyConverter))]
		[ResourceDescription(ResourceKeys.BackColor)]
		public Color BackColor {
			get {
				return backColorValue;
			}
			set {
				if (backColorValue != value) {
					backColorValue = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color; <see cref="Color.Empty"/> keeps the list's color.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(typeof(Color), "")]
		[TypeConverter(typeof(ColorWithEmptyConverter))]
		[ResourceDescription(ResourceKeys.ForeColor)]
		public Color ForeColor {
			get {
				return foreColorValue;
			}
			set {
				if (foreColorValue != value) {
					foreColorValue = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the font; <b>null</b> keeps the list's font.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(typeof(Font), "")]
		[TypeConverter(typeof(FontNoneConverter))]
		[ResourceDescription(ResourceKeys.Font)]
		public Font Font {
			get {
				return fontValue;
			}
			set {
				if (fontValue != value) {
					fontValue = value;
					OnChanged();
				}
			}
		}

		/// <summary>
		/// Returns a copy of this style. The copy has no change listeners.
		/// </summary>
		/// <returns>A new <see cref="DisplayStyle"/> with the same colors and font.</returns>
		public object Clone() {
			return new DisplayStyle(backColorValue, foreColorValue, fontValue);
		}

		/// <summary>
		/// Moves a change listener from the old style to the new one; either may be null.
		/// </summary>
		internal static void SetEventHandler(DisplayStyle oldStyle, DisplayStyle newStyle, EventHandler handler) {
			if (oldStyle != null) {
				oldStyle.changed -= handler;
			}
			if (newStyle != null) {
				newStyle.changed += handler;
			}
		}

		private void OnChanged() {
			EventHandler handler = changed;
			if (handler != null) {
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The background color, foreground color and font, read directly by the painters.
		/// </summary>
		internal Color backColorValue;
		internal Color foreColorValue;
		internal Font fontValue;
		private EventHandler changed;
	}
}
