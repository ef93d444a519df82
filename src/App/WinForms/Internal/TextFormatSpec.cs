/*
 * Describes text layout options as immutable values and turns them into a GDI+ StringFormat,
 * TextRenderer flags or a measuring object. The nine plain alignment pairs share cached instances,
 * two ellipsis styles are singletons, and any other combination becomes a CustomFormatSpec;
 * CreateFull chooses among them. The TrySet methods never modify a spec: they rebuild one through
 * CreateFull with one field changed, replace the reference and report whether anything changed.
 * Properties a style does not override fall back to the base defaults: Near alignment, no flags,
 * no hotkey prefix, no tab stops and Character trimming.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Text;
	using System.Windows.Forms;

	[ImmutableObject(true)]
	internal abstract partial class TextFormatSpec
	{
		/// <summary>
		/// The private constructor limits subclasses to the nested types.
		/// </summary>
		private TextFormatSpec()
		{
		}

		internal static TextFormatSpec CreateAligned(StringAlignment alignment, StringAlignment lineAlignment)
		{
			return AlignmentPairStyle.CreateAligned(alignment, lineAlignment);
		}

		internal static TextFormatSpec CreateFull(StringAlignment alignment, StringFormatFlags formatFlags,
		                                          StringAlignment lineAlignment, string tabStops, StringTrimming trimming)
		{
			// These are exactly the defaults an alignment pair reports, so the cached pair is
			// equivalent; only a null tabStops qualifies, and an empty string yields a custom
			// spec.
			if (formatFlags == 0 && tabStops == null && trimming == StringTrimming.Character)
			{
				return AlignmentPairStyle.CreateAligned(alignment, lineAlignment);
			}
			return new CustomFormatSpec(alignment, formatFlags, lineAlignment, tabStops, trimming);
		}

		internal virtual StringAlignment Alignment
		{
			get { return StringAlignment.Near; }
		}

		internal virtual StringFormatFlags FormatFlags
		{
			get { return 0; }
		}

		internal virtual HotkeyPrefix HotkeyPrefix
		{
			get { return HotkeyPrefix.None; }
		}

		/// <summary>
		/// The slot of a shared format in the paint manager's format array: 0 to 8 for the
		/// alignment pairs, 9 and 10 for the two ellipsis styles, Invalid for a custom spec, which
		/// is cached by Key instead.
		/// </summary>
		internal abstract ColumnKind Kind
		{
			get;
		}

		internal virtual string Key
		{
			get { return null; }
		}

		internal virtual StringAlignment LineAlignment
		{
			get { return StringAlignment.Near; }
		}

		internal virtual string TabStops
		{
			get { return null; }
		}

		internal virtual StringTrimming Trimming
		{
			get { return StringTrimming.Character; }
		}

		internal static bool TrySetAlignment(ref TextFormatSpec format, StringAlignment value)
		{
			// The enum is validated only when the value differs, so setting the current value
			// returns false with no check and no allocation.
			if (format.Alignment != value)
			{
				ArgumentGuard.CheckEnumValidity(value, "value");
				format = TextFormatSpec.CreateFull(value, format.FormatFlags, format.LineAlignment, format.TabStops, format.Trimming);
				return true;
			}
			return false;
		}

		internal static bool TrySetFormatFlags(ref TextFormatSpec format, StringFormatFlags value)
		{
			// These four flags are never stored; right-to-left comes instead from the rightToLeft
			// argument of ToStringFormat and ToTextFormatFlags. Because they are stripped before
			// the comparison, a value made only of them, set on a spec with no flags, returns
			// false.
			value &= ~(StringFormatFlags.DirectionRightToLeft | StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip);
			if (format.FormatFlags != value)
			{
				ArgumentGuard.CheckEnumValidity(value, "value");
				format = TextFormatSpec.CreateFull(format.Alignment, value, format.LineAlignment, format.TabStops, format.Trimming);
				return true;
			}
			return false;
		}

		internal static bool TrySetLineAlignment(ref TextFormatSpec format, StringAlignment value)
		{
			if (format.LineAlignment != value)
			{
				ArgumentGuard.CheckEnumValidity(value, "value");
				format = TextFormatSpec.CreateFull(format.Alignment, format.FormatFlags, value, format.TabStops, format.Trimming);
				return true;
			}
			return false;
		}

		internal static bool TrySetTabStops(ref TextFormatSpec format, string value)
		{
			// A non-empty value is normalized by FormatTabStops before the comparison, so the
			// formatted form is what gets compared and stored; tab stops get no enum check.
			if (ArgumentGuard.IsNotEmpty(value))
			{
				value = PaintHelpers.FormatTabStops(value);
			}
			if (!string.Equals(format.TabStops, value))
			{
				format = TextFormatSpec.CreateFull(format.Alignment, format.FormatFlags, format.LineAlignment, value, format.Trimming);
				return true;
			}
			return false;
		}

		internal static bool TrySetTrimming(ref TextFormatSpec format, StringTrimming value)
		{
			if (format.Trimming != value)
			{
				ArgumentGuard.CheckEnumValidity(value, "value");
				format = TextFormatSpec.CreateFull(format.Alignment, format.FormatFlags, format.LineAlignment, format.TabStops, value);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a new StringFormat from a copy of the generic default and sets only the
		/// properties that differ from it; the caller owns the result and must dispose it.
		/// Right-to-left is added here rather than kept in the spec.
		/// </summary>
		internal StringFormat ToStringFormat(bool rightToLeft)
		{
			StringFormat format = new StringFormat(StringFormat.GenericDefault);
			if (this.Alignment != StringAlignment.Near)
			{
				format.Alignment = this.Alignment;
			}
			if (rightToLeft)
			{
				format.FormatFlags |= (this.FormatFlags | StringFormatFlags.DirectionRightToLeft);
			}
			else if (this.FormatFlags != 0)
			{
				format.FormatFlags |= this.FormatFlags;
			}

			// HotkeyPrefix None leaves the default value in place, so only Show and Hide are
			// assigned.
			switch (this.HotkeyPrefix)
			{
				case HotkeyPrefix.Show:
				case HotkeyPrefix.Hide:
					format.HotkeyPrefix = this.HotkeyPrefix;
					break;
			}
			if (this.LineAlignment != StringAlignment.Near)
			{
				format.LineAlignment = this.LineAlignment;
			}
			// The tab-stop string is parsed into an initial offset and an array of stops for
			// SetTabStops.
			if (ArgumentGuard.IsNotEmpty(this.TabStops))
			{
				float initialOffset = 0f;
				float[] tabs = null;
				PaintHelpers.ParseTabStops(this.TabStops, ref initialOffset, ref tabs);
				format.SetTabStops(initialOffset, tabs);
			}
			if (this.Trimming != StringTrimming.Character)
			{
				format.Trimming = this.Trimming;
			}
			return format;
		}

		/// <summary>
		/// The GDI+ measurer takes ownership of the StringFormat built here and disposes it. The
		/// GDI measurer gets the TextRenderer flags without PreserveGraphicsClipping.
		/// </summary>
		internal TextMetrics CreateMeasurer(Graphics graphics, Font font, bool rightToLeft, bool gdiPlus, int itemWidth)
		{
			if (gdiPlus)
			{
				return new GdiPlusTextMeasurer(graphics, font, this.ToStringFormat(rightToLeft), itemWidth);
			}
			TextFormatFlags flags = this.ToTextFormatFlags(rightToLeft) & ~TextFormatFlags.PreserveGraphicsClipping;
			return new GdiTextMeasurer(graphics, font, flags, itemWidth);
		}

		/// <summary>
		/// Near alignment on either axis, and Character, Word or None trimming, add no flag.
		/// Example: FarEllipsisTextFormat without right-to-left gives PreserveGraphicsClipping,
		/// NoPadding, Right, WordBreak, TextBoxControl, NoPrefix, VerticalCenter and EndEllipsis.
		/// </summary>
		internal TextFormatFlags ToTextFormatFlags(bool rightToLeft)
		{
			TextFormatFlags flags = TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding;
			if (rightToLeft)
			{
				flags |= TextFormatFlags.RightToLeft;
			}

			StringAlignment align = this.Alignment;
			switch (align)
			{
				case StringAlignment.Center:
					flags |= TextFormatFlags.HorizontalCenter;
					break;
				case StringAlignment.Far:
					flags |= TextFormatFlags.Right;
					break;
			}
			// Wrapping is the default: WordBreak is set unless NoWrap is present.
			if ((this.FormatFlags & StringFormatFlags.NoWrap) != 0)
			{
				flags |= TextFormatFlags.SingleLine;
			}
			else
			{
				flags |= TextFormatFlags.WordBreak;
			}
			// LineLimit adds WordBreak again, so a spec with both NoWrap and LineLimit carries
			// SingleLine and WordBreak together.
			if ((this.FormatFlags & StringFormatFlags.LineLimit) != 0)
			{
				flags |= TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
			}
			// Show adds no flag here.
			switch (this.HotkeyPrefix)
			{
				case HotkeyPrefix.Hide:
					flags |= TextFormatFlags.HidePrefix;
					break;
				case HotkeyPrefix.None:
					flags |= TextFormatFlags.NoPrefix;
					break;
			}
			switch (this.LineAlignment)
			{
				case StringAlignment.Center:
					flags |= TextFormatFlags.VerticalCenter;
					break;
				case StringAlignment.Far:
					flags |= TextFormatFlags.Bottom;
					break;
			}
			// Tab positions cannot be expressed as flags, so only tab expansion is switched on.
			if (ArgumentGuard.IsNotEmpty(this.TabStops))
			{
				flags |= TextFormatFlags.ExpandTabs;
			}
			switch (this.Trimming)
			{
				case StringTrimming.EllipsisCharacter:
					flags |= TextFormatFlags.EndEllipsis;
					break;
				case StringTrimming.EllipsisPath:
					flags |= TextFormatFlags.PathEllipsis;
					break;
				case StringTrimming.EllipsisWord:
					flags |= TextFormatFlags.WordEllipsis;
					break;
			}
			return flags;
		}

		internal static TextFormatSpec CenteredTextFormat
		{
			get { return AlignmentPairStyle.CreateAligned(StringAlignment.Center, StringAlignment.Center); }
		}

		internal static TextFormatSpec EllipsisLineLimitTextFormat
		{
			get { return EllipsisLineLimitStyle.Instance; }
		}

		internal static TextFormatSpec FarEllipsisTextFormat
		{
			get { return FarEllipsisStyle.Instance; }
		}

		/// <summary>
		/// This is only the cached Near/Center alignment pair with no flags; word breaking comes
		/// from ToTextFormatFlags because NoWrap is absent.
		/// </summary>
		internal static TextFormatSpec WordBreakTextFormat
		{
			get { return AlignmentPairStyle.CreateAligned(StringAlignment.Near, StringAlignment.Center); }
		}

		/// <summary>
		/// Likewise, this is the cached Near/Near pair.
		/// </summary>
		internal static TextFormatSpec WordBreakFromEndTextFormat
		{
			get { return AlignmentPairStyle.CreateAligned(StringAlignment.Near, StringAlignment.Near); }
		}

		/// <summary>
		/// A singleton style: Near alignment, centered vertically, LineLimit, ellipsis trimming and
		/// shown hotkey prefixes.
		/// </summary>
		private sealed class EllipsisLineLimitStyle : TextFormatSpec
		{
			private EllipsisLineLimitStyle()
			{
			}

			internal override StringFormatFlags FormatFlags
			{
				get { return StringFormatFlags.LineLimit; }
			}

			internal override StringAlignment LineAlignment
			{
				get { return StringAlignment.Center; }
			}

			internal override HotkeyPrefix HotkeyPrefix
			{
				get { return HotkeyPrefix.Show; }
			}

			internal override ColumnKind Kind
			{
				get { return ColumnKind.Kind9; }
			}

			internal override StringTrimming Trimming
			{
				get { return StringTrimming.EllipsisCharacter; }
			}

			internal static EllipsisLineLimitStyle Instance
			{
				get { return instance; }
			}

			private static EllipsisLineLimitStyle instance = new EllipsisLineLimitStyle();
		}

		/// <summary>
		/// A singleton like the line-limit style, but aligned Far and with the hotkey prefix left
		/// at None.
		/// </summary>
		private sealed class FarEllipsisStyle : TextFormatSpec
		{
			private FarEllipsisStyle()
			{
			}

			internal override StringAlignment Alignment
			{
				get { return StringAlignment.Far; }
			}

			internal override StringFormatFlags FormatFlags
			{
				get { return StringFormatFlags.LineLimit; }
			}

			internal override ColumnKind Kind
			{
				get { return ColumnKind.Kind10; }
			}

			internal override StringAlignment LineAlignment
			{
				get { return StringAlignment.Center; }
			}

			internal override StringTrimming Trimming
			{
				get { return StringTrimming.EllipsisCharacter; }
			}

			internal static FarEllipsisStyle Instance
			{
				get { return instance; }
			}

			private static FarEllipsisStyle instance = new FarEllipsisStyle();
		}

		/// <summary>
		/// One instance per pair of horizontal and vertical alignment, created on first request and
		/// then reused, so equal pairs are the same object.
		/// </summary>
		private sealed class AlignmentPairStyle : TextFormatSpec
		{
			private readonly StringAlignment alignment;
			private readonly StringAlignment lineAlignment;

			private AlignmentPairStyle(StringAlignment alignment, StringAlignment lineAlignment)
			{
				this.alignment = alignment;
				this.lineAlignment = lineAlignment;
			}

			internal override StringAlignment Alignment
			{
				get { return this.alignment; }
			}

			internal override ColumnKind Kind
			{
				get { return (ColumnKind)checked((int)this.alignment * 3 + (int)this.lineAlignment); }
			}

			internal override StringAlignment LineAlignment
			{
				get { return this.lineAlignment; }
			}

			internal static AlignmentPairStyle CreateAligned(StringAlignment alignment, StringAlignment lineAlignment)
			{
				// StringAlignment values run from 0 to 2, so alignment*3 + lineAlignment gives 0
				// to 8; Far with Center gives 2*3+1 = 7. Kind uses the same formula, so the cache
				// index and the slot agree.
				int index = checked((int)alignment * 3 + (int)lineAlignment);
				AlignmentPairStyle style = cache[index];
				if (cache[index] == null)
				{
					style = new AlignmentPairStyle(alignment, lineAlignment);
					cache[index] = style;
				}
				return style;
			}

			private static AlignmentPairStyle[] cache = new AlignmentPairStyle[9];
		}

		/// <summary>
		/// Holds any combination the shared styles do not cover. Its flags are stripped of the same
		/// four bits as in TrySetFormatFlags, and its hotkey prefix is always None.
		/// </summary>
		private class CustomFormatSpec : TextFormatSpec
		{
			private readonly StringAlignment alignment;
			private readonly StringFormatFlags formatFlags;
			private readonly StringAlignment lineAlignment;
			private readonly string tabStops;
			private readonly StringTrimming trimming;
			private string key;

			internal CustomFormatSpec(StringAlignment alignment, StringFormatFlags formatFlags, StringAlignment lineAlignment, string tabStops, StringTrimming trimming)
			{
				this.alignment = alignment;
				formatFlags &= ~(StringFormatFlags.DirectionRightToLeft | StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip);
				this.formatFlags = formatFlags;
				this.lineAlignment = lineAlignment;
				this.tabStops = tabStops;
				this.trimming = trimming;
			}

			internal override StringAlignment Alignment
			{
				get { return this.alignment; }
			}

			internal override StringFormatFlags FormatFlags
			{
				get { return this.formatFlags; }
			}

			internal override HotkeyPrefix HotkeyPrefix
			{
				get { return HotkeyPrefix.None; }
			}

			internal override ColumnKind Kind
			{
				get { return ColumnKind.Invalid; }
			}

			internal override string Key
			{
				get
				{
					// The key is built once and cached, which holds because every field it reads
					// is readonly.
					if (this.key == null)
					{
						this.key = this.BuildKey();
					}
					return this.key;
				}
			}

			internal override StringAlignment LineAlignment
			{
				get { return this.lineAlignment; }
			}

			internal override string TabStops
			{
				get { return this.tabStops; }
			}

			internal override StringTrimming Trimming
			{
				get { return this.trimming; }
			}

			/// <summary>
			/// Packs the fields into a string so that equal specs give equal keys. The second char
			/// holds alignment at bit 8, line alignment at bit 10 and trimming at bit 12. The next
			/// two chars hold the low and high 16 bits of the flags, and the tab-stop string is
			/// appended. Example: Center, Far, Word gives 256 + 2048 + 8192 = 10496 in the second
			/// char.
			/// </summary>
			private string BuildKey()
			{
				char[] chars = new char[4];
				chars[0] = '\u0003';
				chars[1] = (char)((int)this.alignment << 8 | (int)this.lineAlignment << 10 | (int)this.trimming << 12);
				chars[2] = (char)((int)this.formatFlags & 65535);
				chars[3] = (char)((int)this.formatFlags >> 16 & 65535);
				return new string(chars) + this.tabStops;
			}
		}
	}
}
