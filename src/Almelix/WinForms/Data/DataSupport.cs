using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Data {
	/// <summary>
	///  Support methods for string and DateTime data. Includes methods for converting DateTime to Integer parts, escaping
	///  special XML characters, and writing XML.
	/// </summary>
	public static class DataSupport {
		/// <summary>
		///  Compares part of the date/time value to another date/time value (to when the part is only a portion of the
		///  date time value).
		/// </summary>
		public static int CompareDateTimeParts(DateTime date1, DateTime date2, DateTimePart part) {
			// Only the selected part is compared. For example, with Month, 3 Jan 2020 and 9 Jan
			// 1999 compare as equal (0).
			int val1 = DateTimeToInt32(date1, part);
			int val2 = DateTimeToInt32(date2, part);

			if (val1 < val2) {
				return -1;
			} else if (val1 > val2) {
				return 1;
			} else {
				return 0;
			}
		}

		/// <summary>
		///  Converts part of a DateTime value to an integer.
		/// </summary>
		/// <exception cref="InvalidEnumArgumentException">
		///  The <paramref name="part"/> parameter value is not a defined value.
		/// </exception>
		/// <param name='date'>
		///  The value of <paramref name="date"/> is converted to an integer.
		/// </param>
		/// <returns>
		///  The Integer result of conversion of <paramref name="date"/>.
		/// </returns>
		public static int DateTimeToInt32(DateTime date, DateTimePart part) {
			switch (part) {
				case DateTimePart.Day:
					return date.Day;

				case DateTimePart.DayOfWeekStartMonday:
					// Shifts the week so that Monday is 0 and Sunday is 6. For example, Sunday (0)
					// gives (0 + 6) % 7 = 6.
					return ((int)date.DayOfWeek + 6) % 7;

				case DateTimePart.DayOfWeekStartSunday:
					return (int)date.DayOfWeek;

				case DateTimePart.DayOfYear:
					return date.DayOfYear;

				case DateTimePart.Hour:
					return date.Hour;

				case DateTimePart.Millisecond:
					return date.Millisecond;

				case DateTimePart.Minute:
					return date.Minute;

				case DateTimePart.MinuteOfDay:
					// Minutes since midnight, from 0 to 1439. For example, 13:45 gives 825.
					return checked((date.Hour * 60) + date.Minute);

				case DateTimePart.Month:
					return date.Month;

				case DateTimePart.Second:
					return date.Second;

				case DateTimePart.Year:
					return date.Year;

				default:
					// Undefined enum values are rejected and not mapped to a default.
					throw new InvalidEnumArgumentException("part", (int)part, typeof(DateTimePart));
			}
		}

		/// <summary>
		///  Escapes XML string characters in <paramref name="text"/> so that they may be used as part of constructing an XML
		///  attribute value.
		/// </summary>
		public static string EscapeXmlAttributeText(string text) {
			int count;
			// Null and empty text are returned as they are, and no writer is allocated.
			if ((text == null) || ((count = text.Length) == 0)) {
				return text;
			}

			// Skip unescapable characters, if any
			int pos;
			char val = '\0';
			// Scans the prefix that needs no escaping. When the loop stops early, val holds the
			// first character that must be escaped.
			for (pos = 0; (pos < count) && IsXmlAttributeTextCopyable(val = text[pos], true, '"'); pos = checked(pos + 1)) {}

			// Done?
			if (pos == count) {
				// When nothing needs escaping, the same string instance is returned.
				return text;
			}

			// Copy segment-by-segment from source to buffer, until the end of the segment finds an invalid character. Then
			// process the invalid character, and repeat until the whole thing is copied.
			StringWriter textWriter = new StringWriter(new StringBuilder(count), ArgumentGuard.Culture);
			// pos and val must come from the scan above, since WriteEscapedText starts by escaping
			// val at pos.
			WriteEscapedText(textWriter, text, count, pos, val, true, '"');
			return textWriter.ToString();
		}

		/// <summary>
		///  Escapes XML string characters in <paramref name="text"/> so that they may be used as part of constructing an XML
		///  attribute value.
		/// </summary>
		public static string EscapeXmlAttributeText(string text, char attributeQualifier) {
			int count;
			if ((text == null) || ((count = text.Length) == 0)) {
				return text;
			}

			// Skip unescapable characters, if any
			int pos;
			char val = '\0';
			// Same as the overload above, except that only the given qualifier quote is escaped;
			// the other quote kind passes through.
			for (pos = 0;
			     (pos < count) && IsXmlAttributeTextCopyable(val = text[pos], true, attributeQualifier);
			     pos = checked(pos + 1)) {}

			// Done?
			if (pos == count) {
				return text;
			}

			// Copy segment-by-segment from source to buffer, until the end of the segment finds an invalid character. Then
			// process the invalid character, and repeat until the whole thing is copied.
			StringWriter textWriter = new StringWriter(new StringBuilder(count), ArgumentGuard.Culture);
			WriteEscapedText(textWriter, text, count, pos, val, true, attributeQualifier);
			return textWriter.ToString();
		}


		/// <summary>
		///  Escapes XML string character entities in text so that they may be used as part of constructing an XML element
		///  value.
		/// </summary>
		public static string EscapeXmlElementText(String text) {
			int count;
			if ((text == null) || ((count = text.Length) == 0)) {
				return text;
			}

			// Skip unescapable characters, if any
			int pos;
			char val = '\0';
			// Element text passes quotes and line breaks through. Only markup characters, controls
			// and surrogates are escaped.
			for (pos = 0; (pos < count) && IsXmlAttributeTextCopyable(val = text[pos], false, '\0'); pos = checked(pos + 1)) {}

			// Done?
			if (pos == count) {
				return text;
			}

			// Copy segment-by-segment from source to buffer, until the end of the segment finds an invalid character. Then
			// process the invalid character, and repeat until the whole thing is copied.
			StringWriter textWriter = new StringWriter(new StringBuilder(count), ArgumentGuard.Culture);
			WriteEscapedText(textWriter, text, count, pos, val, false, '\0');
			return textWriter.ToString();
		}

		/// <summary>
		/// Writes nothing for null or empty text, and unlike the Escape methods it never returns
		/// null.
		/// </summary>
		public static void WriteXmlAttributeText(TextWriter textWriter, string text) {
			ArgumentGuard.CheckArg(textWriter, "textWriter");

			if (text == null) {
				return;
			}

			int count;
			if ((count = text.Length) <= 0) {
				return;
			}

			int pos;
			char val = '\0';
			// The fast path writes the original string in one call when no escaping is needed.
			for (pos = 0; (pos < count) && IsXmlAttributeTextCopyable(val = text[pos], true, '"'); pos = checked(pos + 1)) {}

			if (pos == count) {
				textWriter.Write(text);
			} else {
				WriteEscapedText(textWriter, text, count, pos, val, true, '"');
			}
		}

		public static void WriteXmlAttributeText(TextWriter textWriter, string text, char attributeQualifier) {
			ArgumentGuard.CheckArg(textWriter, "textWriter");

			if (text == null) {
				return;
			}

			int count;
			if ((count = text.Length) <= 0) {
				return;
			}

			int pos;
			char val = '\0';
			for (pos = 0;
			     (pos < count) && IsXmlAttributeTextCopyable(val = text[pos], true, attributeQualifier);
			     pos = checked(pos + 1)) {}

			if (pos == count) {
				textWriter.Write(text);
			} else {
				WriteEscapedText(textWriter, text, count, pos, val, true, attributeQualifier);
			}
		}

		/// <summary>
		/// This is the streaming form of EscapeXmlElementText and applies the same character rules.
		/// </summary>
		public static void WriteXmlElementText(TextWriter textWriter, string text) {
			ArgumentGuard.CheckArg(textWriter, "textWriter");

			if (text == null) {
				return;
			}

			int count;
			if ((count = text.Length) <= 0) {
				return;
			}

			int pos;
			char val = '\0';
			for (pos = 0; (pos < count) && IsXmlAttributeTextCopyable(val = text[pos], false, '\0'); pos = checked(pos + 1)) {}

			if (pos == count) {
				textWriter.Write(text);
			} else {
				WriteEscapedText(textWriter, text, count, pos, val, false, '\0');
			}
		}

		/// <summary>
		/// A single cached 256-character buffer shared by all calls.
		/// </summary>
		private static char[] _charBuf;

		private static void WriteEscapedText(TextWriter textWriter, string text, int count, int pos, char val, bool escapeQuotes, char attributeQualifier) {
			// The buffer is taken out of the cache while in use, so a nested or concurrent call
			// allocates its own buffer instead of sharing it.
			char[] chBuf = Interlocked.Exchange(ref _charBuf, null);
			if (chBuf == null) {
				chBuf = new char[256];
			}

			int segstart = 0;
			// Writes the unescaped prefix found by the caller's scan.
			if (pos > 0) {
				WriteTextByBuffer(textWriter, text, 0, pos, chBuf);
				segstart = pos;
			}

			do {
				// Escapes one character, or two for a surrogate pair, and advances pos by that
				// count.
				pos += WriteXmlValidAsciiChar(textWriter, text, count, val, pos);
				segstart = pos;

				// Skip copy-able characters
				for (;
				     (pos < count) && IsXmlAttributeTextCopyable(val = text[pos], escapeQuotes, attributeQualifier);
				     pos = checked(pos + 1)) {}

				if (pos > segstart) {
					WriteTextByBuffer(textWriter, text, segstart, checked(pos - segstart), chBuf);
					segstart = pos;
				}
			} while (segstart < count);

			// The buffer goes back into the cache only on normal completion. If an invalid
			// surrogate throws, the buffer is dropped and reallocated later.
			_charBuf = chBuf;
		}

		private static bool IsXmlAttributeTextCopyable(char ch, bool escapeQuotes, char attributeQualifier) {
			// This range covers '?' up to the start of the surrogates, which includes letters and
			// all non-ASCII below U+D800 and excludes '<', '>' and '&'.
			if ((ch >= '?') && (ch <= '\uD7FF')) {
				return true;
			}

			if (ch == ' ') {
				return true;
			}

			// Covers '(' through ';', meaning digits, ':' and most punctuation.
			if ((ch >= '(') && (ch <= ';')) {
				return true;
			}

			// Covers the private-use area up to U+FFFD. U+FFFE and U+FFFF fall through and get
			// escaped.
			if ((ch >= '\uE000') && (ch <= '\uFFFD')) {
				return true;
			}

			switch (ch) {
				case '"':
				case '\'':
					// Only the quote that delimits the attribute needs escaping. Element text
					// never escapes either quote.
					return !escapeQuotes || ch != attributeQualifier;

				case '\r':
				case '\n':
					// Line breaks are escaped in attributes, because parsers normalize raw line
					// breaks in attribute values to spaces.
					return !escapeQuotes;

				case '\t':
				case '!':
				case '#':
				case '$':
				case '%':
				case '=':
					return true;

				// Everything else is escaped, including '<', '>', '&' and control characters other
				// than tab.
				default:
					return false;
			}
		}

		private static void WriteXmlCharacter(TextWriter textWriter, char c) {
			textWriter.Write('&');
			textWriter.Write('#');
			textWriter.Write('x');
			// Writes a hexadecimal character reference. For example, '\n' becomes "&#xA;" and
			// U+0001 becomes "&#x1;".
			textWriter.Write(((int)c).ToString("X", ArgumentGuard.Culture));
			textWriter.Write(';');
		}

		private static int WriteXmlValidAsciiChar(TextWriter textWriter, string text, int count, char val, int pos) {
			switch (val) {
				case '\n':
				case '\r':
					// Numeric references keep line breaks intact when the attribute value is read
					// back.
					WriteXmlCharacter(textWriter, val);
					break;

				case '<':
					textWriter.Write("&lt;");
					break;

				case '>':
					textWriter.Write("&gt;");
					break;

				case '&':
					textWriter.Write("&amp;");
					break;

				case '"':
					textWriter.Write("&quot;");
					break;

				case '\'':
					textWriter.Write("&apos;");
					break;

				default:

					// test for surrogates
					if (val >= '\uD800') {
						// A high surrogate must be followed by its low half inside the string, and
						// the pair is written as raw characters.
						if (val <= '\uDBFF') {
							// ensure we have more of the pair available in the current buffer
							if (checked(pos + 1) < count) {
								WriteXmlSurrogatePair(textWriter, val, text[pos + 1]);
								// Both halves were consumed, so the caller skips two positions.
								return 2;
							} else {
								// A high surrogate at the very end of the text has no partner and
								// is rejected.
								throw new ArgumentException(ImageResources.GetString(ResourceKeys.SurrogatePairInvalidMsg));
							}
						} else if (val <= '\uDFFF') {
							// unmatched second character in surrogate pair
							throw new ArgumentException(ImageResources.GetString(ResourceKeys.SurrogatePairInvalidMsg));
						}
					}

					// Remaining characters, such as controls, U+FFFE and U+FFFF, are written as
					// numeric references.
					WriteXmlCharacter(textWriter, val);
					break;
			}

			return 1;
		}

		private static void WriteTextByBuffer(TextWriter textWriter, string text, int pos, int count, char[] chBuf) {
			// Copy the string into chBuf, and write that out to textWriter. Repeat until count characters are copied.
			while (count > 0) {
				// Copies in chunks of at most 256 characters, the buffer size allocated in
				// WriteEscapedText.
				int segcopy = Math.Min(count, 256);
				text.CopyTo(pos, chBuf, 0, segcopy);
				textWriter.Write(chBuf, 0, segcopy);
				pos = checked(pos + segcopy);
				count = checked(count - segcopy);
			}
		}

		/// <param name='high'>
		///  high surrogate of a surrogate pair
		/// </param>
		private static void WriteXmlSurrogatePair(TextWriter textWriter, char high, char low) {
			// The second character must be a low surrogate (U+DC00 to U+DFFF), or the pair is
			// rejected.
			if ((low >= '\uDC00') && (low <= '\uDFFF')) {
				textWriter.Write(high);
				textWriter.Write(low);
			} else {
				throw new ArgumentException(ImageResources.GetString(ResourceKeys.SurrogatePairInvalidMsg));
			}
		}
	}
}
