namespace Almelix.WinForms.Drawing {
	using App.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Text;

	/// <summary>
	/// Provides standard tags for formatted text.
	/// </summary>
	public sealed class FormattedTextBuilder {
		/// <summary>
		/// Indicates that the <see cref="FormattedTextBuilder"/>'s property values have changed.
		/// </summary>
		[PropertyChangedCategory]
		public event EventHandler PropertyChanged;
		/// <summary>
		/// Rebuilds Flags, StartTag and EndTag from the current settings before raising
		/// PropertyChanged, so handlers always see the updated tags.
		/// </summary>
		private void OnPropertyChanged(EventArgs e) {
			// Keeps only the style bits; Font, ForeColor and Highlight are set again below from
			// the stored values, so a cleared value drops its bit.
			var newFlags = flags & (FormattedTextFlags.Bold | FormattedTextFlags.Italic | 
			                        FormattedTextFlags.Strikeout | FormattedTextFlags.Subscript | 
			                        FormattedTextFlags.Superscript | FormattedTextFlags.Underline);
			if (font != null) {
				newFlags |= FormattedTextFlags.Font;
			}
			if (foreColor != Color.Empty) {
				newFlags |= FormattedTextFlags.ForeColor;
			}
			if (highlight != Color.Empty) {
				newFlags |= FormattedTextFlags.Highlight;
			}
			// With no markup, both tags become null and the tagging methods return their text
			// unchanged.
			if (newFlags == FormattedTextFlags.None) {
				flags = FormattedTextFlags.None;
				startTag = null;
				endTag = null;
			} else {
				var textStartTag = new StringBuilder();
				var textEndTag = new StringBuilder();
				if ((newFlags & FormattedTextFlags.Bold) != 0) {
					textStartTag.Append(BoldStartTag);
					// End tags are inserted at the front so they close in reverse order. For
					// example, Bold with Italic gives "<b><i>" and "</i></b>".
					textEndTag.Insert(0, BoldEndTag);
				}
				if ((newFlags & FormattedTextFlags.Font) != 0) {
					textStartTag.Append(FontStartTag(font));
					textEndTag.Insert(0, FontEndTag);
				}
				if ((newFlags & FormattedTextFlags.ForeColor) != 0) {
					textStartTag.Append(ForeColorStartTag(foreColor));
					textEndTag.Insert(0, ForeColorEndTag);
				}
				if ((newFlags & FormattedTextFlags.Highlight) != 0) {
					textStartTag.Append(HighlightStartTag(highlight));
					textEndTag.Insert(0, HighlightEndTag);
				}
				if ((newFlags & FormattedTextFlags.Italic) != 0) {
					textStartTag.Append(ItalicStartTag);
					textEndTag.Insert(0, ItalicEndTag);
				}
				if ((newFlags & FormattedTextFlags.Strikeout) != 0) {
					textStartTag.Append(StrikeoutStartTag);
					textEndTag.Insert(0, StrikeoutEndTag);
				}
				if ((newFlags & FormattedTextFlags.Subscript) != 0) {
					textStartTag.Append(SubscriptStartTag);
					textEndTag.Insert(0, SubscriptEndTag);
				}
				if ((newFlags & FormattedTextFlags.Superscript) != 0) {
					textStartTag.Append(SuperscriptStartTag);
					textEndTag.Insert(0, SuperscriptEndTag);
				}
				if ((newFlags & FormattedTextFlags.Underline) != 0) {
					textStartTag.Append(UnderlineStartTag);
					textEndTag.Insert(0, UnderlineEndTag);
				}
				flags = newFlags;
				startTag = textStartTag.ToString();
				endTag = textEndTag.ToString();
			}
			if (PropertyChanged != null) {
				PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Performs tagging on a string by encapsulating its substring.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="substring"></param>
		/// <returns></returns>
		public string TagSubstring(string text, string substring) {
			ArgumentGuard.NotNull(text, "text");
			ArgumentGuard.NotNull(substring, "substring");
			// Does nothing when no markup is set, because StartTag and EndTag are null then.
			if (flags != FormattedTextFlags.None) {
				if (text.IndexOf(substring) >= 0) {
					// Replace wraps every occurrence, not just the first, and the match is ordinal
					// and case-sensitive.
					text = text.Replace(substring, StartTag + substring + EndTag);
				}
			}
			return text;
		}

		/// <summary>
		/// Performs tagging on a string by inserting open and close tags between characters at the specified position and length.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="startIndex"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public string TagSubstring(string text, int startIndex, int length) {
			ArgumentGuard.NotNull(text, "text");
			var textLength = text.Length;
			// An empty text always throws, because no startIndex is valid for it.
			if (startIndex < 0 || startIndex >= textLength) {
				throw new ArgumentOutOfRangeException("startIndex");
			}
			// A length of -1 means tag everything from startIndex to the end of the text.
			if (length == -1) {
				length = textLength - startIndex;
			}
			ArgumentGuard.NotNegative(length, "length");
			if (startIndex + length > textLength) {
				throw new ArgumentOutOfRangeException("length");
			}
			if (flags != FormattedTextFlags.None) {
				// The 40 is only an initial capacity for the added tags; the builder grows if they
				// are longer.
				StringBuilder whole = new StringBuilder(textLength + 40);
				if (startIndex > 0) {
					whole.Append(text.Substring(0, startIndex));
				}
				whole.Append(StartTag);
				whole.Append(text.Substring(startIndex, length));
				whole.Append(EndTag);
				int endLen = (startIndex + length);
				if (endLen < textLength) {
					whole.Append(text.Substring(startIndex + length, textLength - (startIndex + length)));
				}
				return whole.ToString();
			}
			return text;
		}

		/// <summary>
		/// Performs tagging on a string by encapsulating its ordered list of substrings.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="substrings"></param>
		/// <returns></returns>
		public string TagSubstrings(string text, string[] substrings) {
			ArgumentGuard.NotNull(text, "text");
			ArgumentGuard.NotNull((object)substrings, "substrings");
			// Each substring is applied to text that earlier passes have already tagged, so a
			// later substring can match inside tags added before it.
			if (flags != FormattedTextFlags.None && substrings.Length > 0) {
				foreach (var substring in substrings) {
					// Null and empty entries are skipped, because replacing an empty string would
					// not work.
					if (ArgumentGuard.IsNotNullOrEmpty(substring)) {
						if (text.IndexOf(substring) >= 0) {
							text = text.Replace(substring, StartTag + substring + EndTag);
						}
					}
				}
			}
			return text;
		}

		private Color foreColor;
		private FormattedTextFlags flags;
		private Font font;
		private Color highlight;
		private string startTag;
		private string endTag;

		/// <summary>
		/// Gets or sets whether the value of <see cref="Font"/> is bold.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(false)]
		[ResourceDescription(ResourceKeys.Bold)]
		public bool Bold {
			get {
				return (flags & FormattedTextFlags.Bold) != FormattedTextFlags.None;
			}
			set {
				if (this.Bold != value) {
					if (value) {
						flags |= FormattedTextFlags.Bold;
					} else {
						flags &= ~FormattedTextFlags.Bold;
					}
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates the end tags that are concatenated.
		/// </summary>
		[Browsable(false)]
		public string EndTag {
			get {
				return endTag;
			}
		}

		/// <summary>
		/// Gets a <see cref="FormattedTextFlags"/> that indicate what markup the <see cref="FormattedTextBuilder"/> contains.
		/// </summary>
		[Browsable(false)]
		public FormattedTextFlags Flags {
			get {
				return flags;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Font"/> to use in the markup.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(typeof(Font), "")]
		[TypeConverter(typeof(FontNoneConverter))]
		[ResourceDescription(ResourceKeys.Font)]
		public Font Font {
			get {
				return font;
			}
			set {
				if (font != value) {
					font = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color to use in the markup.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(typeof(Color), "")]
		[TypeConverter(typeof(ColorWithEmptyConverter))]
		[ResourceDescription(ResourceKeys.ForeColor)]
		public Color ForeColor {
			get {
				return foreColor;
			}
			set {
				if (foreColor != value) {
					foreColor = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the highlight color to use in the markup.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(typeof(Color), "")]
		[TypeConverter(typeof(ColorWithEmptyConverter))]
		[ResourceDescription(ResourceKeys.Highlight)]
		public Color Highlight {
			get {
				return highlight;
			}
			set {
				if (highlight != value) {
					highlight = value;
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the <see cref="Font"/> is italic.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(false)]
		[ResourceDescription(ResourceKeys.Italic)]
		public bool Italic {
			get {
				return (flags & FormattedTextFlags.Italic) != FormattedTextFlags.None;
			}
			set {
				if (this.Italic != value) {
					if (value) {
						flags |= FormattedTextFlags.Italic;
					} else {
						flags &= ~FormattedTextFlags.Italic;
					}
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates the start tags that are concatenated.
		/// </summary>
		[Browsable(false)]
		public string StartTag {
			get {
				return startTag;
			}
		}

		/// <summary>
		/// Gets or sets whether the text is drawn with a line through the middle.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(false)]
		[ResourceDescription(ResourceKeys.Strikeout)]
		public bool Strikeout {
			get {
				return (flags & FormattedTextFlags.Strikeout) != FormattedTextFlags.None;
			}
			set {
				if (this.Strikeout != value) {
					if (value) {
						flags |= FormattedTextFlags.Strikeout;
					} else {
						flags &= ~FormattedTextFlags.Strikeout;
					}
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the text is subscripted.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[ResourceDescription(ResourceKeys.Subscript)]
		public bool Subscript {
			get {
				return (flags & FormattedTextFlags.Subscript) != FormattedTextFlags.None;
			}
			set {
				if (this.Subscript != value) {
					if (value) {
						// Subscript and superscript exclude each other, so setting one clears the
						// other; RefreshProperties lets the designer show both changes.
						flags = (flags | FormattedTextFlags.Subscript) & ~FormattedTextFlags.Superscript;
					} else {
						flags &= ~FormattedTextFlags.Subscript;
					}
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the text is superscripted.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		[ResourceDescription(ResourceKeys.Superscript)]
		public bool Superscript {
			get {
				return (flags & FormattedTextFlags.Superscript) != FormattedTextFlags.None;
			}
			set {
				if (this.Superscript != value) {
					if (value) {
						// Setting superscript clears subscript, keeping the two mutually
						// exclusive.
						flags = (flags | FormattedTextFlags.Superscript) & ~FormattedTextFlags.Subscript;
					} else {
						flags &= ~FormattedTextFlags.Superscript;
					}
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the <see cref="Font"/> is underlined.
		/// </summary>
		[AppearanceCategory]
		[DefaultValue(false)]
		[ResourceDescription(ResourceKeys.Underline)]
		public bool Underline {
			get {
				return (flags & FormattedTextFlags.Underline) != FormattedTextFlags.None;
			}
			set {
				if (this.Underline != value) {
					if (value) {
						flags |= FormattedTextFlags.Underline;
					} else {
						flags &= ~FormattedTextFlags.Underline;
					}
					OnPropertyChanged(EventArgs.Empty);
				}
			}
		}

		#region Tags, statics

		/// <summary>
		/// Gets the standard closing tag for bold text.
		/// </summary>
		public static string BoldEndTag {
			get {
				return "</b>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for bold text.
		/// </summary>
		public static string BoldStartTag {
			get {
				return "<b>";
			}
		}

		/// <summary>
		/// Gets the standard closing tag for custom fonts.
		/// </summary>
		public static string FontEndTag {
			get {
				return "</font>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for custom fonts.
		/// </summary>
		/// <param name="value"></param>
		public static string FontStartTag(Font value) {
			ArgumentGuard.NotNull((object)value, "value");
			var converter = new FontConverter();
			// The invariant converter makes the font text the same under every UI culture.
			return "<font value=\"" + converter.ConvertToInvariantString(value) + "\">";
		}

		/// <summary>
		/// Gets the standard closing tag for custom fore colors.
		/// </summary>
		public static string ForeColorEndTag {
			get {
				return "</forecolor>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for custom fore colors.
		/// </summary>
		/// <param name="value"></param>
		public static string ForeColorStartTag(Color value) {
			var converter = new ColorConverter();
			// The invariant converter keeps the color text independent of culture.
			return "<forecolor value=\"" + converter.ConvertToInvariantString(value) + "\">";
		}

		/// <summary>
		/// Gets the standard closing tag for custom highlight colors.
		/// </summary>
		public static string HighlightEndTag {
			get {
				return "</highlight>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for custom highlight colors.
		/// </summary>
		/// <param name="value"></param>
		public static string HighlightStartTag(Color value) {
			var converter = new ColorConverter();
			return "<highlight value=\"" + converter.ConvertToInvariantString(value) + "\">";
		}

		/// <summary>
		/// Gets the standard closing tag for italic text.
		/// </summary>
		public static string ItalicEndTag {
			get {
				return "</i>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for italic text.
		/// </summary>
		public static string ItalicStartTag {
			get {
				return "<i>";
			}
		}

		/// <summary>
		/// Gets the standard closing tag for strikeout text.
		/// </summary>
		public static string StrikeoutEndTag {
			get {
				return "</strike>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for strikeout text.
		/// </summary>
		public static string StrikeoutStartTag {
			get {
				return "<strike>";
			}
		}

		/// <summary>
		/// Gets the standard closing tag for subscripted text.
		/// </summary>
		public static string SubscriptEndTag {
			get {
				return "</sub>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for subscripted text.
		/// </summary>
		public static string SubscriptStartTag {
			get {
				return "<sub>";
			}
		}

		/// <summary>
		/// Gets the standard closing tag for superscripted text.
		/// </summary>
		public static string SuperscriptEndTag {
			get {
				return "</sup>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for superscripted text.
		/// </summary>
		public static string SuperscriptStartTag {
			get {
				return "<sup>";
			}
		}

		/// <summary>
		/// Gets the standard closing tag for underlined text.
		/// </summary>
		public static string UnderlineEndTag {
			get {
				return "</u>";
			}
		}

		/// <summary>
		/// Gets the standard opening tag for underlined text.
		/// </summary>
		public static string UnderlineStartTag {
			get {
				return "<u>";
			}
		}

		#endregion
	}
}
