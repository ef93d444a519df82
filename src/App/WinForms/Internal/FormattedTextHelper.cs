/*
 * Draws text containing inline tags for bold, font, fore color, highlight, italic, strikeout,
 * subscript, superscript and underline, and can also strip those tags to give plain text. DrawText
 * first runs Parse. Parse turns the regex matches into Token objects, each holding the text that
 * comes before its tag, pairs each closing tag with its opening tag, and collects flags for the
 * tag kinds used. When only fore color, highlight, strikeout or underline tags occur,
 * DrawWithRegions draws the joined plain text and paints regions that GDI+ measures for each
 * segment. Otherwise DrawWithLayout feeds the segments to TextLayout, which wraps them into
 * TextRun pieces and draws them in Render. Opening tokens store the state they replace, so the
 * matching closing tag can restore it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using Almelix.WinForms.Drawing;

// ReSharper disable once CheckNamespace
namespace App.WinForms.Internal
{
	internal static class FormattedTextHelper
	{
		/// <summary>
		/// Capture groups 1 to 18 follow the order of TagKind, so the Token constructor maps group
		/// n+1 to TagKind n. The value groups use .+?, so a value tag with an empty value is not
		/// matched at all.
		/// </summary>
		private static readonly Regex TagRegex = new Regex("(<b>)|(</b>)|<font value=\"(.+?)\">|(</font>)|<forecolor value=\"(.+?)\">|(</forecolor>)|<highlight value=\"(.+?)\">|(</highlight>)|(<i>)|(</i>)|(<strike>)|(</strike>)|(<sub>)|(</sub>)|(<sup>)|(</sup>)|(<u>)|(</u>)", RegexOptions.Compiled);

		/// <summary>
		/// Returns false without drawing in these cases: the text has no tags, Parse reports a
		/// negative count, run layout is needed but FontMeasure.CanLayoutRuns reports false, or
		/// DrawWithLayout fits nothing. Neither drawing method assigns bounds, even though it is
		/// passed by ref.
		/// </summary>
		internal static bool DrawText(PaintManager paintManager, Graphics graphics, ref Rectangle bounds, string text, Color foreColor, Font font, TextFormatSpec format)
		{
			Token[] tokens = null;
			int tokenCount = 0;
			int segmentCount = 0;
			string trailingText = null;
			string plainText = null;
			FormattedTextFlags flags = FormattedTextFlags.None;
			Parse(text, ref tokens, ref tokenCount, ref flags, ref plainText, ref segmentCount, ref trailingText);
			bool result;

			// Parse leaves 0 when there are no tags. It sets -1 when every tag trails the text or
			// no opening tag remains, and -2 when the text is nothing but tags.
			switch (tokenCount)
			{
				case -2:
				case -1:
				case 0:
					return false;

				default:
					try
					{
						// The other tag kinds (bold, font, italic, subscript, superscript) select
						// a font of another size, weight or slant for part of the text, so they
						// need run-by-run layout.
						if ((flags & ~(FormattedTextFlags.ForeColor | FormattedTextFlags.Highlight | FormattedTextFlags.Strikeout | FormattedTextFlags.Underline)) == 0)
						{
							result = DrawWithRegions(paintManager, graphics, ref bounds, foreColor, font, format, flags, tokens, tokenCount, plainText, segmentCount, trailingText);
						}
						else if (FontMeasure.CanLayoutRuns())
						{
							result = DrawWithLayout(paintManager, graphics, ref bounds, foreColor, font, format, tokens, tokenCount, trailingText);
						}
						else { return false; }
					}
					finally { ArgumentGuard.ReturnArray(tokens); }
					break;
			}
			return result;
		}

		/// <summary>
		/// Appends each token's preceding text in the current state, then applies that token's tag,
		/// and finally appends the trailing text and renders. Returns false only when a piece fails
		/// to fit before any run exists. If later text runs out of room, the runs gathered so far
		/// are still rendered and the trailing text is skipped.
		/// </summary>
		private static bool DrawWithLayout(PaintManager paintManager, Graphics graphics, ref Rectangle bounds, Color foreColor, Font font, TextFormatSpec format, Token[] tokens, int tokenCount, string trailingText)
		{
			using (TextLayout layout = new TextLayout(paintManager, graphics, bounds, foreColor, font, format))
			{
				ColorConverter colorConverter = null;
				bool complete = true;
				for (int index = 0; index < tokenCount; index++)
				{
					Token token = tokens[index];
					if (token.TextLength > 0 && !layout.AppendText(token.Text, token.TextLength))
					{
						if (!layout.HasRuns()) { return false; }
						complete = false;
						break;
					}
					// Each opening token keeps the state it overrides in its own Saved field.
					// Nested tags of one kind therefore unwind in order as their closers restore
					// them.
					if (token.IsOpening)
					{
						switch (token.Kind)
						{
							case TagKind.Bold: token.SavedStyle = layout.Style; layout.Style |= FontStyle.Bold; break;
							// SetFont also refreshes the ascent and line height that later text on
							// new lines uses.
							case TagKind.Font: token.SavedFont = layout.GetFont(); layout.SetFont(paintManager.GetCachedFontFromText(token.Value)); break;
							case TagKind.ForeColor:
								token.SavedColor = layout.ForeColor;
								// One ColorConverter is created on first need and shared by all
								// color tags in this call.
								if (colorConverter == null) { colorConverter = new ColorConverter(); }
								layout.ForeColor = (Color)colorConverter.ConvertFromInvariantString(token.Value);
								break;
							case TagKind.Highlight:
								token.SavedColor = layout.HighlightColor;
								if (colorConverter == null) { colorConverter = new ColorConverter(); }
								layout.HighlightColor = (Color)colorConverter.ConvertFromInvariantString(token.Value);
								break;
							case TagKind.Italic: token.SavedStyle = layout.Style; layout.Style |= FontStyle.Italic; break;
							case TagKind.Strikeout: token.SavedStyle = layout.Style; layout.Style |= FontStyle.Strikeout; break;
							case TagKind.Subscript: token.SavedScript = layout.Script; layout.Script = ScriptMode.Subscript; break;
							case TagKind.Superscript: token.SavedScript = layout.Script; layout.Script = ScriptMode.Superscript; break;
							case TagKind.Underline: token.SavedStyle = layout.Style; layout.Style |= FontStyle.Underline; break;
						}
					}
					else
					{
						// A closing token that Parse could not pair has no Opening and changes
						// nothing. Otherwise the state saved by its opening token is restored,
						// whatever was opened in between.
						token = token.Opening;
						if (token != null)
						{
							switch (token.Kind)
							{
								case TagKind.Bold:
								case TagKind.Italic:
								case TagKind.Strikeout:
								case TagKind.Underline: layout.Style = token.SavedStyle; break;
								case TagKind.Font: layout.SetFont(token.SavedFont); break;
								case TagKind.ForeColor: layout.ForeColor = token.SavedColor; break;
								case TagKind.Highlight: layout.HighlightColor = token.SavedColor; break;
								// Subscript and Superscript are the only opening kinds left for
								// default.
								default: layout.Script = token.SavedScript; break;
							}
						}
					}
				}
				// trailingText is the text after the last tag Parse kept; tags at the very end of
				// the input were already dropped there.
				if (complete) { layout.AppendText(trailingText, trailingText.Length); }
				layout.Render();
			}
			return true;
		}

		/// <summary>
		/// Measures each non-empty segment of plainText as a character range and fills its region
		/// with the current highlight. When a fore color, strikeout or underline tag occurs, it
		/// redraws the whole string clipped to that region in the segment's own color and style.
		/// When only highlight tags occur, the string is drawn once at the end, over the fills.
		/// </summary>
		private static bool DrawWithRegions(PaintManager paintManager, Graphics graphics, ref Rectangle bounds, Color foreColor, Font font, TextFormatSpec format, FormattedTextFlags flags, Token[] tokens, int tokenCount, string plainText, int segmentCount, string trailingText)
		{
			bool highlight = (flags & FormattedTextFlags.Highlight) != 0;
			bool overdraw = (flags & (FormattedTextFlags.ForeColor | FormattedTextFlags.Strikeout | FormattedTextFlags.Underline)) != 0;
			StringFormat stringFormat = paintManager.GetStringFormat(format);
			Color currentForeColor = foreColor;
			Color currentHighlight = Color.Empty;
			FontStyle baseStyle = font.Style;
			FontStyle currentStyle = baseStyle;
			CharacterRange[] ranges = null;
			ColorConverter colorConverter = null;
			Token token = null;
			Region[] regions = null;
			// SetMeasurableCharacterRanges changes the format it is called on. The ranges
			// therefore go into this copy, which is disposed below, and stringFormat, which is
			// never disposed here, stays as GetStringFormat returned it.
			StringFormat measureFormat = new StringFormat(stringFormat);
			Brush brush;
			Font drawFont;
			Font styledFont = null;
			try
			{
				bool measureNeeded = true;
				int rangeIndex = 0;
				int charOffset = 0;
				for (int index = 0; index <= tokenCount; index++)
				{
					// GDI+ accepts at most 32 measurable ranges per format, so segments are
					// measured in batches of 32. A batch is built before the first segment and
					// again once the 32nd segment of the current batch has been drawn.
					if (measureNeeded && rangeIndex % 32 == 0)
					{
						// segmentCount counts the segments not yet measured, trailing text
						// included. For example, 40 segments give a batch of 32, then a batch of 8
						// after segmentCount drops to 8.
						int batchSize = Math.Min(segmentCount, 32);
						// A full-size array from an earlier batch is reused. A short last batch
						// gets an array of its exact size, because MeasureCharacterRanges returns
						// one region per range and the drawing loop indexes them by rangeIndex.
						if (batchSize < 32 || ranges == null)
						{
							if (ranges != null)
							{
								CharacterRange[] oldRanges = ranges;
								ranges = null;
								ArgumentGuard.ReturnArray(oldRanges);
							}
							ranges = ArgumentGuard.CreateArray(typeof(CharacterRange), batchSize) as CharacterRange[];
						}
						rangeIndex = 0;
						// Tokens with no preceding text get no range, which matches the drawing
						// loop: it skips them without advancing rangeIndex.
						for (int next = index; next < tokenCount; next++)
						{
							token = tokens[next];
							int length = token.TextLength;
							if (length > 0)
							{
								ranges[rangeIndex].First = charOffset;
								ranges[rangeIndex].Length = length;
								charOffset += length;
								++rangeIndex;
								if (rangeIndex == batchSize) { break; }
							}
						}
						// The trailing text takes the slot after the last token range, even when
						// it is empty, because segmentCount counted it from the start.
						if (rangeIndex < batchSize)
						{
							ranges[rangeIndex].First = charOffset;
							ranges[rangeIndex].Length = trailingText.Length;
						}
						measureFormat.SetMeasurableCharacterRanges(ranges);
						if (regions != null)
						{
							foreach (Region region in regions) { region.Dispose(); }
							regions = null;
						}
						// Regions are measured in the untagged font against the full bounds, so
						// each one covers where its segment falls in plainText as DrawString lays
						// it out.
						regions = graphics.MeasureCharacterRanges(plainText, font, bounds, measureFormat);
						segmentCount -= batchSize;
						measureNeeded = false;
						rangeIndex = 0;
					}
					string segment;
					if (index < tokenCount)
					{
						token = tokens[index];
						segment = token.Text;
					}
					else
					{
						segment = trailingText;
					}
					// segment is null for a token with no preceding text; such a token skips
					// drawing and uses up no region.
					if (segment != null)
					{
						bool fillHighlight = highlight && currentHighlight.A > 0;
						// Text in the same color as the current highlight is not drawn, because it
						// would not show against the fill.
						bool drawText = overdraw && currentForeColor.A > 0 && currentForeColor != currentHighlight;
						if ((drawText || fillHighlight) && !regions[rangeIndex].IsEmpty(graphics))
						{
							if (fillHighlight)
							{
								brush = paintManager.SolidBrushFromCache(currentHighlight);
								graphics.FillRegion(brush, regions[rangeIndex]);
							}
							if (drawText)
							{
								// Drawing the whole string clipped to one segment's region shows
								// only that segment, in its own color and style, at exactly the
								// position it has in the unclipped layout.
								Region savedClip = graphics.Clip;
								graphics.SetClip(regions[rangeIndex], CombineMode.Intersect);
								try
								{
									drawFont = font;
									if (currentStyle != baseStyle)
									{
										if (styledFont == null || styledFont.Style != currentStyle)
										{
											styledFont = paintManager.GetCachedFont(drawFont, drawFont.Size, currentStyle);
										}
										drawFont = styledFont;
									}
									brush = paintManager.SolidBrushFromCache(currentForeColor);
									graphics.DrawString(plainText, drawFont, brush, bounds, stringFormat);
								}
								finally
								{
									if (savedClip == null) { graphics.ResetClip(); }
									else { graphics.SetClip(savedClip, CombineMode.Replace); }
								}
							}
						}
						// Each region is disposed right after use; the finally block later
						// disposes the whole last batch again.
						regions[rangeIndex].Dispose();
						measureNeeded = true;
						rangeIndex++;
					}

					// The extra pass at index == tokenCount handles only the trailing text, so
					// there is no tag left to apply.
					if (index == tokenCount) { break; }

					// Only these four kinds can reach here, because DrawText sends text with any
					// other opening kind to DrawWithLayout.
					if (token.IsOpening)
					{
						switch (token.Kind)
						{
							case TagKind.ForeColor:
								token.SavedColor = currentForeColor;
								if (colorConverter == null)
								{
									colorConverter = new ColorConverter();
								}
								currentForeColor = (Color)colorConverter.ConvertFromInvariantString(token.Value);
								break;
							case TagKind.Highlight:
								token.SavedColor = currentHighlight;
								if (colorConverter == null)
								{
									colorConverter = new ColorConverter();
								}
								currentHighlight = (Color)colorConverter.ConvertFromInvariantString(token.Value);
								break;
							case TagKind.Strikeout: token.SavedStyle = currentStyle; currentStyle |= FontStyle.Strikeout; break;
							case TagKind.Underline: token.SavedStyle = currentStyle; currentStyle |= FontStyle.Underline; break;
						}
					}
					else
					{
						token = token.Opening;
						if (token != null)
						{
							switch (token.Kind)
							{
								case TagKind.ForeColor: currentForeColor = token.SavedColor; break;
								case TagKind.Highlight: currentHighlight = token.SavedColor; break;
								case TagKind.Strikeout:
								case TagKind.Underline: currentStyle = token.SavedStyle; break;
							}
						}
					}
				}
				// Without fore color, strikeout or underline tags the loop drew no text, so the
				// string goes out in one call over the highlight fills. currentForeColor still
				// equals foreColor at this point.
				if (!overdraw && currentForeColor.A > 0)
				{
					brush = paintManager.SolidBrushFromCache(currentForeColor);
					graphics.DrawString(plainText, font, brush, bounds, stringFormat);
				}
			}

			finally
			{
				measureFormat.Dispose();
				if (regions != null) { foreach (Region region in regions) { region.Dispose(); } }
			}

			ArgumentGuard.ReturnArray(ranges);

			return true;
		}

		/// <summary>
		/// Fills tokens with every match but lowers tokenCount to exclude tags at the very end of
		/// the text; those tags stay in the array only so they are returned with it. Each kept
		/// token's Text holds the characters between the previous tag and this one, or null if
		/// there are none. Example: "a&lt;b&gt;bc&lt;/b&gt;" drops the trailing &lt;/b&gt;, and
		/// textEnd becomes 6. The &lt;b&gt; token gets Text "a", trailingText is "bc", segmentCount
		/// is 2, and plainText is "abc".
		/// </summary>
		private static void Parse(string text, ref Token[] tokens, ref int tokenCount, ref FormattedTextFlags flags, ref string plainText, ref int segmentCount, ref string trailingText)
		{
			MatchCollection matches = TagRegex.Matches(text);
			tokenCount = matches.Count;
			if (tokenCount == 0) { return; }
			tokens = ArgumentGuard.CreateArray(typeof(Token), tokenCount) as Token[];
			for (int index = 0; index < tokenCount; index++)
			{
				tokens[index] = new Token(matches[index]);
			}
			matches = null;
			int length;
			Token token;
			int textEnd = text.Length;
			for (int index = tokenCount - 1; index >= 0; index--)
			{
				token = tokens[index];
				// Tags are walked from the end. A tag whose end reaches textEnd is trailing, so it
				// is cut off and textEnd shrinks by its length.
				if (textEnd > checked(token.Index + token.Length)) { break; }
				textEnd -= token.Length;
				--tokenCount;
			}
			// Only tags were present, so nothing is left to draw.
			if (textEnd == 0)
			{
				tokenCount = -2;
				return;
			}
			// Every tag trailed the text, so the text that remains has no markup.
			if (tokenCount == 0)
			{
				tokenCount = -1;
				return;
			}
			bool hasOpening = false;
			for (int index = 0; index < tokenCount; index++)
			{
				if (tokens[index].IsOpening)
				{
					hasOpening = true;
					break;
				}
			}
			// Text that has only closing tags has nothing to format.
			if (!hasOpening)
			{
				tokenCount = -1;
				return;
			}
			int position = 0;
			int totalLength = 0;
			// segmentCount starts at 1 for the trailing text, which is counted even when it is
			// empty.
			segmentCount = 1;
			for (int index = 0; index < tokenCount; index++)
			{
				token = tokens[index];
				if (token.Index > position)
				{
					length = checked(token.Index - position);
					token.Text = text.Substring(position, length);
					token.TextLength = length;
					totalLength += length;
					++segmentCount;
				}
				position = checked(token.Index + token.Length);
				if (token.IsOpening)
				{
					switch (token.Kind)
					{
						case TagKind.Bold: flags |= FormattedTextFlags.Bold; break;
						case TagKind.Font: flags |= FormattedTextFlags.Font; break;
						case TagKind.ForeColor: flags |= FormattedTextFlags.ForeColor; break;
						case TagKind.Highlight: flags |= FormattedTextFlags.Highlight; break;
						case TagKind.Italic: flags |= FormattedTextFlags.Italic; break;
						case TagKind.Strikeout: flags |= FormattedTextFlags.Strikeout; break;
						case TagKind.Subscript: flags |= FormattedTextFlags.Subscript; break;
						case TagKind.Superscript: flags |= FormattedTextFlags.Superscript; break;
						case TagKind.Underline: flags |= FormattedTextFlags.Underline; break;
					}
				}
				else
				{
					// Each closing kind sits directly after its opening kind in TagKind, so
					// subtracting 1 gives the kind to pair with. The nearest earlier unmatched
					// opener of that kind wins; a closer with none keeps Opening null.
					TagKind openingKind = (TagKind)checked((int)token.Kind - 1);
					for (int previous = checked(index - 1); previous >= 0; previous--)
					{
						Token candidate = tokens[previous];
						if (candidate.Kind == openingKind && !candidate.IsMatched)
						{
							token.Opening = candidate;
							candidate.IsMatched = true;
							break;
						}
					}
				}
			}
			length = checked(textEnd - position);
			trailingText = text.Substring(position, length);
			totalLength += length;
			// No token had text before it, so plainText is simply the trailing text.
			if (segmentCount == 1)
			{
				plainText = trailingText;
				return;
			}
			// The builder is sized to totalLength, which is exactly the length of the joined
			// segments.
			System.Text.StringBuilder builder = new System.Text.StringBuilder(totalLength);
			for (int index = 0; index < tokenCount; index++)
			{
				builder.Append(tokens[index].Text);
			}
			builder.Append(trailingText);
			plainText = builder.ToString();
		}

		/// <summary>
		/// Removes every tag, trailing ones included, unlike Parse, and returns null instead of an
		/// empty string.
		/// </summary>
		internal static string ToPlainText(string text)
		{
			string result = TagRegex.Replace(text, String.Empty);
			if (result == null || result.Length == 0) { return null; }
			return result;
		}

		/// <summary>
		/// The order must match the capture groups of TagRegex, and each closing kind must directly
		/// follow its opening kind, because both Token and Parse compute with these positions.
		/// </summary>
		private enum TagKind
		{
			Bold, BoldEnd, Font, FontEnd, ForeColor, ForeColorEnd, Highlight, HighlightEnd, Italic,
			ItalicEnd, Strikeout, StrikeoutEnd, Subscript, SubscriptEnd, Superscript, SuperscriptEnd, Underline, UnderlineEnd
		}

		private enum ScriptMode
		{
			Normal, Subscript, Superscript
		}

		/// <summary>
		/// Wraps one regex match. Index, Length, Kind, Value and IsOpening come from the match.
		/// Opening, IsMatched, Text and TextLength are set by Parse. The Saved fields are written
		/// when a drawing method applies an opening tag and read back when its closer is reached.
		/// </summary>
		private sealed class Token
		{
			internal readonly int Index;
			internal readonly bool IsOpening;
			internal readonly int Length;
			internal readonly String Value;
			internal readonly TagKind Kind;
			internal bool IsMatched;
			internal Token Opening;
			internal string Text;
			internal int TextLength;
			internal Color SavedColor;
			internal Font SavedFont;
			internal System.Drawing.FontStyle SavedStyle;
			internal ScriptMode SavedScript;

			internal Token(Match match)
			{
				Index = match.Index;
				Length = match.Length;
				GroupCollection groups = match.Groups;
				// The first group that matched gives the kind. A non-participating group has
				// length 0. Closing kinds leave IsOpening false and Value null.
				for (int index = 0; index <= 17; index++)
				{
					Group group = groups[checked(index + 1)];
					if (group.Length != 0)
					{
						Kind = (TagKind)index;
						switch (Kind)
						{
							case TagKind.Bold:
							case TagKind.Italic:
							case TagKind.Strikeout:
							case TagKind.Subscript:
							case TagKind.Superscript:
							case TagKind.Underline:
								IsOpening = true;
								break;
							case TagKind.Font:
							case TagKind.ForeColor:
							case TagKind.Highlight:
								IsOpening = true;
								Value = group.ToString();
								break;
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Keeps a pen position (x, y) inside bounds and turns appended text into TextRun objects,
		/// each with a measured rectangle and a line index. In horizontal text x moves along a line
		/// and y steps down by the line height. With DirectionVertical, y moves along a line and x
		/// steps by the line height: to the right, or to the left when right-to-left. The caller
		/// sets Style, ForeColor, HighlightColor and Script between AppendText calls, and they
		/// apply to the next text. Render aligns and draws the runs once, then releases the run
		/// array.
		/// </summary>
		private sealed class TextLayout : IDisposable
		{
			private static readonly Regex LineBreakRegex = new Regex("\r\n|\n", RegexOptions.Compiled);
			private readonly PaintManager paintManager;
			private readonly Graphics graphics;
			private Font baseFont;
			private int fontAscent;
			private int fontLineHeight;
			internal FontStyle Style;
			internal Color ForeColor;
			internal Color HighlightColor;
			internal ScriptMode Script;
			/// <summary>
			/// These are one-entry caches. The styled font and its metrics are reused while the
			/// base font reference and the combined style stay the same, which saves a font lookup
			/// and an ascent measurement for each run.
			/// </summary>
			private object cachedStyleSourceFont;
			private object cachedStyledFont;
			private int cachedStyledAscent;
			private int cachedStyledLineHeight;
			private object cachedScriptSourceFont;
			private object cachedScriptFont;
			private readonly TextFormatSpec formatSpec;
			private readonly bool vertical;
			private readonly bool lineLimit;
			private readonly bool noWrap;
			private readonly bool rightToLeft;
			private StringFormat subscriptMeasureFormat;
			private StringFormat measureFormat;
			private object subscriptDrawFormat;
			private object drawFormat;
			private readonly CharacterRange[] singleRange;
			private readonly Rectangle bounds;
			private readonly int left;
			private readonly int right;
			private readonly int top;
			private readonly int bottom;
			private int x;
			private int y;
			private int lineIndex;
			private int lineHeight;
			private int previousLineHeight;
			private TextRun[] runs;
			private int runCount;

			/// <summary>
			/// SetFont runs first so that fontAscent and fontLineHeight are set before any
			/// AppendText. The pen starts at the top-left corner of bounds, or the top-right when
			/// right-to-left.
			/// </summary>
			internal TextLayout(PaintManager paintManager, Graphics graphics, Rectangle bounds, Color foreColor, Font font, TextFormatSpec formatSpec)
			{
				this.graphics = graphics;
				this.paintManager = paintManager;
				ForeColor = foreColor;
				SetFont(font);
				HighlightColor = Color.Empty;
				Script = ScriptMode.Normal;
				this.formatSpec = formatSpec;
				if ((formatSpec.FormatFlags & StringFormatFlags.DirectionVertical) != 0) { vertical = true; }
				if ((formatSpec.FormatFlags & StringFormatFlags.LineLimit) != 0) { lineLimit = true; }
				if ((formatSpec.FormatFlags & StringFormatFlags.NoWrap) != 0) { noWrap = true; }
				this.bounds = bounds;
				rightToLeft = paintManager.rightToLeftValue;
				singleRange = new CharacterRange[1];
				left = bounds.X;
				right = bounds.Right;
				top = bounds.Y;
				bottom = bounds.Bottom;
				x = !rightToLeft ? left : right;
				y = top;
			}

			/// <summary>
			/// Only the two measure formats are created here with new. The draw formats come from
			/// paintManager.GetStringFormat and are not disposed.
			/// </summary>
			public void Dispose()
			{
				if (subscriptMeasureFormat != null)
				{
					subscriptMeasureFormat.Dispose();
					subscriptMeasureFormat = null;
				}
				if (measureFormat != null)
				{
					measureFormat.Dispose();
					measureFormat = null;
				}
				GC.SuppressFinalize(this);
			}

			internal Font GetFont() { return baseFont; }

			internal void SetFont(Font font)
			{
				baseFont = font;
				fontAscent = FontMeasure.GetAscent(font, graphics, ref fontLineHeight);
			}

			internal bool HasRuns() { return runCount > 0; }

			/// <summary>
			/// Picks the font for the current Script and Style and raises lineHeight to that font's
			/// height. It then appends each piece between \n or \r\n breaks and starts a new line
			/// after each break. For example, "ab\ncd" appends "ab", moves to a new line, then
			/// appends "cd". Returns false once the pen has no room left or a piece cannot be
			/// placed, and the callers stop appending then.
			/// </summary>
			internal bool AppendText(string text, int length)
			{
				Font font = baseFont;
				Font cachedFont;
				int ascent = fontAscent;
				int height = fontLineHeight;
				float size;
				// Sub- and superscript fonts keep the base ascent and height. In Render a
				// superscript run therefore shares the top of the base text, while the far-aligned
				// subscript format pushes a subscript run to the bottom of its line.
				if (Script != ScriptMode.Normal)
				{
					cachedFont = cachedScriptFont as Font;
					if (object.ReferenceEquals(cachedScriptSourceFont, font) && cachedFont.Style == (font.Style | Style))
					{
						font = cachedFont;
					}
					else
					{
						cachedScriptSourceFont = font;
						size = (float)Math.Round(font.Size);
						// The size is the rounded base size minus 2, but not below the smaller of
						// the base size and 4. So 9pt gives 7pt, 5pt gives 4pt, and 3pt stays 3pt.
						size = Math.Max(size - 2, Math.Min(font.Size, 4));
						font = paintManager.GetCachedFont(font, size, font.Style | Style);
						cachedScriptFont = font;
					}
				}
				else if (Style != font.Style)
				{
					cachedFont = cachedStyledFont as Font;
					if (object.ReferenceEquals(cachedStyleSourceFont, font) && cachedFont.Style == (font.Style | Style))
					{
						font = cachedFont;
						ascent = cachedStyledAscent;
						height = cachedStyledLineHeight;
					}
					else
					{
						cachedStyleSourceFont = font;
						font = paintManager.GetCachedFont(font, font.Size, font.Style | Style);
						ascent = FontMeasure.GetAscent(font, graphics, ref height);
						cachedStyledFont = font;
						cachedStyledAscent = ascent;
						cachedStyledLineHeight = height;
					}
				}
				// previousLineHeight lets WrapSegment start a new line with the height the line
				// had before this text raised it.
				previousLineHeight = lineHeight;
				lineHeight = Math.Max(lineHeight, height);
				int start = 0;
				for (Match match = LineBreakRegex.Match(text); match.Success; match = match.NextMatch())
				{
					if (match.Index > start && !SkipAtLineEnd() && !AppendSegment(text, start, checked(match.Index - start), font, ascent, height, false)) { return false; }
					if (!NewLine(lineHeight)) { return false; }
					start = checked(match.Index + match.Length);
				}
				// No break matched, so the whole text is passed with start -1, which tells
				// AppendSegment to use it without Substring.
				if (start == 0)
				{
					if (!SkipAtLineEnd() && !AppendSegment(text, -1, length, font, ascent, height, false)) { return false; }
				}
				else if (length > start && !AppendSegment(text, start, checked(length - start), font, ascent, height, false)) { return false; }
				// Text that ends exactly at the far edge moves the pen to the next line when
				// wrapping is on.
				if (NeedsWrap() && !NewLine(lineHeight)) { return false; }
				return HasRoom();
			}

			/// <summary>
			/// Measures the segment from the pen, adds a run if it is visible and intersects
			/// bounds, then moves the pen to the measured end. With wrapping on, it first measures
			/// in a rectangle two lines deep. Empty bounds mean there is no room on this line. A
			/// height above height + 2 means the text wrapped, and it goes to WrapSegment if enough
			/// lines remain. With lastAttempt, the run that fits is added and false ends the
			/// layout.
			/// </summary>
			private bool AppendSegment(string text, int start, int length, Font font, int ascent, int height, bool lastAttempt)
			{
				// singleRange.First stays 0, so the range always covers the whole segment.
				singleRange[0].Length = length;
				string segment;
				StringFormat format = GetMeasureFormat();
				Rectangle measured = Rectangle.Empty;
				Rectangle layoutRectangle = Rectangle.Empty;
				Region[] regions = null;
				bool alreadyMeasured = false;
				if (start == -1) { segment = text; }
				else { segment = text.Substring(start, length); }
				// available is the room left across lines: below the pen for horizontal text, or
				// in the line-advance direction for vertical text.
				int available = !vertical ? checked(bottom - y) : !rightToLeft ? checked(right - x) : checked(x - left);
				int required;
				if (!lastAttempt && !noWrap)
				{
					format.SetMeasurableCharacterRanges(singleRange);
					layoutRectangle = GetAvailableRectangle(checked(height * 2));
					regions = graphics.MeasureCharacterRanges(segment, font, layoutRectangle, format);
					measured = Rectangle.Truncate(regions[0].GetBounds(graphics));
					regions[0].Dispose();
					if (measured.IsEmpty)
					{
						if (AtLineStart() || !NewLine(lineHeight)) { return false; }
						return AppendSegment(segment, -1, length, font, ascent, height, false);
					}
					if (!vertical ? measured.Height > checked(height + 2) : measured.Width > checked(height + 2))
					{
						// With LineLimit, two full lines must remain before a wrap. Otherwise the
						// part that fits on this line is drawn as the last run.
						required = lineLimit ? checked(lineHeight * 2) : lineHeight;
						if (available >= required) { return WrapSegment(segment, length, font, ascent, height); }
						lastAttempt = true;
					}
					else { alreadyMeasured = !(Script == ScriptMode.Subscript); }
				}
				if (!alreadyMeasured)
				{

					if (Script == ScriptMode.Subscript) { format = GetSubscriptMeasureFormat(); }
					format.SetMeasurableCharacterRanges(singleRange);
					// This one-line rectangle is stored as the run's LayoutRectangle and later
					// used to draw it.
					layoutRectangle = GetAvailableRectangle(height);
					regions = graphics.MeasureCharacterRanges(segment, font, layoutRectangle, format);
					measured = Rectangle.Truncate(regions[0].GetBounds(graphics));
					regions[0].Dispose();
					if (measured.IsEmpty)
					{
						// With NoWrap, a piece that does not fit fills the rest of the line. The
						// pen jumps to the line end, so SkipAtLineEnd drops the later pieces on
						// this line.
						if (noWrap)
						{
							if (!vertical) { x = !rightToLeft ? right : left; }
							else { y = bottom; }
							return true;
						}
						return false;
					}
				}
				bool visible = HighlightColor.A > 0 || ForeColor.A > 0;
				// With LineLimit, a line that has less than a full height left is laid out but not
				// stored, so it is never drawn.
				if (visible && lineLimit && available < height) { visible = false; }
				if (visible && bounds.IntersectsWith(measured))
				{
					// The run array grows in steps of 4 whenever runCount reaches a multiple of 4.
					if (runs == null) { runs = ArgumentGuard.CreateArray(typeof(TextRun), 4) as TextRun[]; }
					else if (runCount % 4 == 0) { runs = ArgumentGuard.ResizeArray(runs, checked(runCount + 4)) as TextRun[]; }
					runs[runCount] = new TextRun(font, ForeColor, HighlightColor, measured, layoutRectangle, segment, ascent, lineIndex, Script);
					runCount = checked(runCount + 1);
				}
				if (lastAttempt) { return false; }
				// The pen moves to the measured far edge: measured.Right for left-to-right,
				// measured.X for right-to-left, or measured.Bottom for vertical text.
				if (!vertical) { x = checked(x + (!rightToLeft ? checked(measured.Right - x) : checked(measured.X - x))); }
				else { y = checked(y + (measured.Bottom - y)); }
				return HasRoom();
			}

			/// <summary>
			/// Returns the space from the pen to the end of the line in the line direction, extent
			/// deep across lines. For example, horizontal left-to-right text with x 30, right 100,
			/// y 10 and extent 16 gives (30, 10, 70, 16).
			/// </summary>
			private Rectangle GetAvailableRectangle(int extent)
			{
				if (!vertical)
				{
					if (!rightToLeft) { return new Rectangle(x, y, checked(right - x), extent); }
					return new Rectangle(left, y, checked(x - left), extent);
				}
				if (!rightToLeft) { return new Rectangle(x, y, extent, checked(bottom - y)); }
				return checked(new Rectangle(x - extent, y, extent, bottom - y));
			}

			/// <summary>
			/// On failure the pen has already moved, but lineIndex and lineHeight stay unchanged;
			/// callers treat false as the end of layout. On success lineHeight resets to the base
			/// font height for the new line.
			/// </summary>
			private bool NewLine(int advance)
			{
				if (!vertical) { y = checked(y + advance); }
				else { x = checked(x + (!rightToLeft ? advance : checked(0 - advance))); }
				if (!HasRoom()) { return false; }
				lineIndex = checked(lineIndex + 1);
				lineHeight = fontLineHeight;
				if (!vertical) { x = !rightToLeft ? left : right; }
				else { y = top; }
				return true;
			}

			/// <summary>
			/// Measures each character as its own range, 32 per batch, in a two-line rectangle. It
			/// finds the first character that is clipped or sits on a different line from the first
			/// character. The break then moves back to the word start that
			/// FontMeasure.FindWordStart returns. A word start of 0 is taken only when the pen is
			/// not at line start, so an overlong word at line start is split at the character
			/// instead. The part before the break is appended, a new line is started, and the rest
			/// goes through AppendSegment, which may wrap again.
			/// </summary>
			private bool WrapSegment(string text, int length, Font font, int ascent, int height)
			{
				StringFormat format;
				Rectangle charBounds, layoutRectangle;
				CharacterRange[] ranges = null;
				Region[] regions;
				int remaining = length;
				int offset = 0;
				int linePosition = -1;
				format = GetMeasureFormat();
				layoutRectangle = GetAvailableRectangle(checked(height * 2));
				int batchSize;
				while (remaining > 0)
				{
					batchSize = Math.Min(remaining, 32);
					if (batchSize < 32 || ranges == null)
					{
						ranges = ArgumentGuard.CreateArray(typeof(CharacterRange), batchSize) as CharacterRange[];
						for (int index = 0; index < batchSize; index++)
						{
							ranges[index].First = checked(offset + index);
							ranges[index].Length = 1;
						}
					}
					else
					{
						for (int index = 0; index < batchSize; index++)
						{
							ranges[index].First = checked(offset + index);
						}
					}
					format.SetMeasurableCharacterRanges(ranges);
					regions = graphics.MeasureCharacterRanges(text, font, layoutRectangle, format);
					try
					{
						bool breakFound = false;
						for (int index = 0; index < batchSize; index++)
						{
							charBounds = Rectangle.Truncate(regions[index].GetBounds(graphics));
							regions[index].Dispose();
							if (charBounds.IsEmpty)
							{
								breakFound = true;
							}
							else if (linePosition == -1)
							{
								linePosition = !vertical ? charBounds.Y : charBounds.X;
							}
							else if (!vertical ? charBounds.Y != linePosition : charBounds.X != linePosition)
							{
								breakFound = true;
							}
							if (breakFound)
							{
								foreach (Region region in regions) { region.Dispose(); }
								regions = null;
								int breakIndex = checked(offset + index);
								int wordBreak = FontMeasure.FindWordStart(text, checked(breakIndex + 1));
								if (wordBreak != -1)
								{
									if (wordBreak > 0 || !AtLineStart()) { breakIndex = wordBreak; }
								}
								// breakIndex 0 means none of the segment fits here. A new line is
								// started with the height from before this text, or, if there is
								// no room, what fits is drawn as a last attempt.
								if (breakIndex == 0)
								{
									if (NewLine(previousLineHeight)) { return AppendSegment(text, -1, length, font, ascent, height, false); }
									return AppendSegment(text, -1, length, font, ascent, height, true);
								}
								if (!AppendSegment(text, 0, breakIndex, font, ascent, height, false)) { return false; }
								if (!NewLine(lineHeight)) { return false; }
								return AppendSegment(text, breakIndex, checked(length - breakIndex), font, ascent, height, false);
							}
						}
					}
					finally
					{
						if (regions != null) { foreach (Region region in regions) { region.Dispose(); } }
						// The counters step by a full 32 even after a short batch, which only ever
						// comes last.
						remaining = checked(remaining - 32);
						offset = checked(offset + 32);
						if (remaining < 32) { ArgumentGuard.ReturnArray(ranges); }
					}
				}
				return false;
			}

			/// <summary>
			/// Applies Alignment by shifting each line's runs and LineAlignment by one offset for
			/// the whole block. It then draws each line, moving its runs so they share the line's
			/// largest ascent. This relies on runs being in line order, as AppendSegment adds them.
			/// The run array is returned afterwards, so Render draws only once.
			/// </summary>
			internal void Render()
			{
				if (runCount == 0) { return; }
				StringAlignment alignment;

				int offsetX = 0;
				int offsetY = 0;
				alignment = formatSpec.Alignment;
				if (alignment != StringAlignment.Near)
				{
					if (!vertical) { AlignLinesHorizontally(alignment); }
					else { AlignLinesVertically(alignment); }
				}
				alignment = formatSpec.LineAlignment;
				if (alignment != StringAlignment.Near)
				{
					if (!vertical) { offsetY = GetVerticalOffset(alignment); }
					else { offsetX = GetHorizontalOffset(alignment); }
				}
				int index, currentLine = -1, maxAscent = 0, maxRight = 0;
				StringFormat defaultFormat = GetDrawFormat();
				StringFormat runFormat;
				for (index = 0; index < runCount; ++index)
				{
					TextRun run = runs[index];
					if (run.LineIndex > currentLine)
					{
						currentLine = run.LineIndex;
						maxAscent = run.Ascent;
						if (vertical) { maxRight = run.Bounds.Right; }
						for (int next = index + 1; next < runCount; ++next)
						{
							TextRun other = runs[next];
							if (other.LineIndex > currentLine) { break; }
							maxAscent = Math.Max(maxAscent, other.Ascent);
							if (vertical) { maxRight = Math.Max(maxRight, other.Bounds.Right); }
						}
					}
					int baselineShift;
					// For example, on a line with ascents 14 and 10 the second run moves down 4,
					// so both baselines meet. Vertical text also lines up the runs' right edges.
					if (!vertical) { baselineShift = checked(maxAscent - run.Ascent); }
					else { baselineShift = checked(maxRight - run.Bounds.Right - (maxAscent - run.Ascent)); }
					if (run.Script == ScriptMode.Subscript) { runFormat = GetSubscriptDrawFormat(); }
					else { runFormat = defaultFormat; }
					if (!vertical) { run.Draw(paintManager, graphics, runFormat, offsetX, checked(offsetY + baselineShift)); }
					else { run.Draw(paintManager, graphics, runFormat, checked(offsetX + baselineShift), offsetY); }
				}
				Array runArray = runs;
				runs = null;
				ArgumentGuard.ReturnArray(runArray);
			}

			/// <summary>
			/// Keeps a margin of 4 pixels before the far edge across lines. For example, with
			/// bottom 100, layout continues only while y is below 96.
			/// </summary>
			private bool HasRoom()
			{
				if (!vertical) { return y < checked(bottom - 4); }
				if (rightToLeft) { return x > checked(left + 4); }
				return x < checked(right - 4);
			}

			private bool AtLineEnd()
			{
				if (!vertical) { return rightToLeft ? x == left : x == right; }
				return y == bottom;
			}

			private bool AtLineStart()
			{
				if (!vertical) { return rightToLeft ? x == right : x == left; }
				return y == top;
			}

			/// <summary>
			/// Moves the block so its lowest run ends at bottom for Far, or halfway there for
			/// Center. For example, bottom 100 and a lowest run bottom of 60 give 40 or 20.
			/// </summary>
			private int GetVerticalOffset(StringAlignment alignment)
			{
				int maxBottom = 0;
				for (int index = 0; index < runCount; ++index) { maxBottom = Math.Max(maxBottom, runs[index].Bounds.Bottom); }
				if (alignment == StringAlignment.Far) { return checked(bottom - maxBottom); }
				return checked(bottom - maxBottom) / 2;
			}

			/// <summary>
			/// Does the same for vertical text along x, using the outermost run edge in the
			/// line-advance direction.
			/// </summary>
			private int GetHorizontalOffset(StringAlignment alignment)
			{
				int edge;
				edge = !rightToLeft ? runs[0].Bounds.Right : runs[0].Bounds.X;
				for (int index = 1; index < runCount; ++index)
				{
					edge = !rightToLeft ? Math.Max(edge, runs[index].Bounds.Right) : Math.Min(edge, runs[index].Bounds.X);
				}
				edge = !rightToLeft ? checked(right - edge) : checked(left - edge);
				if (alignment == StringAlignment.Far) { return edge; }
				return edge / 2;
			}

			/// <summary>
			/// LineAlignment Far puts subscript text at the bottom of its one-line layout
			/// rectangle.
			/// </summary>
			private StringFormat GetSubscriptDrawFormat()
			{
				if (subscriptDrawFormat == null)
				{
					TextFormatSpec spec = formatSpec;
					spec = TextFormatSpec.CreateFull(StringAlignment.Near, spec.FormatFlags, StringAlignment.Far, spec.TabStops, spec.Trimming);
					subscriptDrawFormat = paintManager.GetStringFormat(spec);
				}
				return subscriptDrawFormat as StringFormat;
			}

			private StringFormat GetSubscriptMeasureFormat()
			{
				if (subscriptMeasureFormat == null)
				{
					TextFormatSpec spec = formatSpec;
					if (noWrap && spec.Trimming != StringTrimming.None)
					{
						spec = TextFormatSpec.CreateFull(StringAlignment.Near, spec.FormatFlags, StringAlignment.Far, spec.TabStops, StringTrimming.None);
						subscriptMeasureFormat = new StringFormat(paintManager.GetStringFormat(spec));
					}
					else { subscriptMeasureFormat = new StringFormat(GetSubscriptDrawFormat()); }
				}
				return subscriptMeasureFormat;
			}

			/// <summary>
			/// This is a copy because SetMeasurableCharacterRanges changes its format. With NoWrap
			/// and trimming set, measuring uses no trimming, while drawing keeps the spec's
			/// trimming.
			/// </summary>
			private StringFormat GetMeasureFormat()
			{
				if (measureFormat == null)
				{
					TextFormatSpec spec = formatSpec;
					if (noWrap && spec.Trimming != StringTrimming.None)
					{
						spec = TextFormatSpec.CreateFull(StringAlignment.Near, spec.FormatFlags, StringAlignment.Near, spec.TabStops, StringTrimming.None);
						measureFormat = new StringFormat(paintManager.GetStringFormat(spec));
					}
					else { measureFormat = new StringFormat(GetDrawFormat()); }
				}
				return measureFormat;
			}

			/// <summary>
			/// Both alignments are Near because Render applies alignment itself by moving the runs.
			/// </summary>
			private StringFormat GetDrawFormat()
			{
				if (drawFormat == null)
				{
					TextFormatSpec spec = formatSpec;
					spec = TextFormatSpec.CreateFull(StringAlignment.Near, spec.FormatFlags, StringAlignment.Near, spec.TabStops, spec.Trimming);
					drawFormat = paintManager.GetStringFormat(spec);
				}
				return drawFormat as StringFormat;
			}

			private bool SkipAtLineEnd()
			{
				if (noWrap && AtLineEnd()) { return true; }
				return false;
			}

			private bool NeedsWrap()
			{
				if (!noWrap && AtLineEnd()) { return true; }
				return false;
			}

			/// <summary>
			/// For each line, finds its far edge and shifts its runs by the gap to the edge of
			/// bounds, halved for Center. Right-to-left lines use the leftmost X and move left.
			/// </summary>
			private void AlignLinesHorizontally(StringAlignment alignment)
			{
				int currentLine = -1;
				for (int index = 0; index < runCount; ++index)
				{
					TextRun first = runs[index];
					if (first.LineIndex > currentLine)
					{
						currentLine = first.LineIndex;
						int shift = !rightToLeft ? first.Bounds.Right : first.Bounds.X;
						for (int next = index + 1; next < runCount; ++next)
						{
							TextRun run = runs[next];
							if (run.LineIndex > currentLine) { break; }
							shift = !rightToLeft ? Math.Max(shift, run.Bounds.Right) : Math.Min(shift, run.Bounds.X);
						}
						shift = !rightToLeft ? checked(right - shift) : checked(left - shift);
						if (alignment == StringAlignment.Center) { shift /= 2; }
						for (int next = index; next < runCount; ++next)
						{
							TextRun run = runs[next];
							if (run.LineIndex > currentLine) { break; }
							run.Bounds.X = checked(run.Bounds.X + shift);
							run.LayoutRectangle.X = checked(run.LayoutRectangle.X + shift);
						}
					}
				}
			}

			/// <summary>
			/// Does the same along y for vertical text: each column moves down by the gap below its
			/// lowest run, halved unless Far.
			/// </summary>
			private void AlignLinesVertically(StringAlignment alignment)
			{
				int currentLine = -1;
				for (int index = 0; index < runCount; ++index)
				{
					TextRun first = runs[index];
					if (first.LineIndex > currentLine)
					{
						currentLine = first.LineIndex;
						int shift = first.Bounds.Bottom;
						for (int next = index + 1; next < runCount; ++next)
						{
							TextRun run = runs[next];
							if (run.LineIndex > currentLine) { break; }
							shift = Math.Max(shift, run.Bounds.Bottom);
						}
						if (alignment == StringAlignment.Far) { shift = checked(bottom - shift); }
						else { shift = checked(bottom - shift) / 2; }
						for (int next = index; next < runCount; ++next)
						{
							TextRun run = runs[next];
							if (run.LineIndex > currentLine) { break; }
							run.Bounds.Y = checked(run.Bounds.Y + shift);
							run.LayoutRectangle.Y = checked(run.LayoutRectangle.Y + shift);
						}
					}
				}
			}
		}

		/// <summary>
		/// Bounds is the measured text box, used for the highlight fill and for alignment.
		/// LayoutRectangle is the rectangle the text was measured in, and drawing into it puts the
		/// glyphs where they were measured.
		/// </summary>
		private sealed class TextRun
		{
			private readonly Font font;
			private readonly Color foreColor;
			private readonly Color highlightColor;
			private readonly string text;
			internal Rectangle Bounds;
			internal Rectangle LayoutRectangle;
			internal int Ascent;
			internal int LineIndex;
			internal ScriptMode Script;

			internal TextRun(Font font, Color foreColor, Color highlightColor, Rectangle bounds, Rectangle layoutRectangle, string text, int ascent, int lineIndex, ScriptMode script)
			{
				this.font = font;
				this.foreColor = foreColor;
				this.highlightColor = highlightColor;
				this.text = text;
				Bounds = bounds;
				LayoutRectangle = layoutRectangle;
				Ascent = ascent;
				LineIndex = lineIndex;
				Script = script;
			}

			/// <summary>
			/// The offsets are added to the stored rectangles themselves, so a second Draw would
			/// move the run again.
			/// </summary>
			internal void Draw(PaintManager paintManager, Graphics graphics, StringFormat format, int offsetX, int offsetY)
			{
				Bounds.Offset(offsetX, offsetY);
				LayoutRectangle.Offset(offsetX, offsetY);
				Brush brush;
				if (highlightColor.A > 0)
				{
					brush = paintManager.SolidBrushFromCache(highlightColor);
					graphics.FillRectangle(brush, Bounds);
				}
				if (foreColor.A > 0 && foreColor != highlightColor)
				{
					brush = paintManager.SolidBrushFromCache(foreColor);
					graphics.DrawString(text, font, brush, LayoutRectangle, format);
				}
			}
		}
	}
}
