/*
 * Supplies a row's display text from one or more IDumpWriter sources, and measures it and matches
 * it for search. With one source the text is passed through unchanged. With several, each source's
 * text for the row fills a shared argument array that the composite format merges, and
 * Regex.Unescape then runs on the result. When formatted-text rendering is on, any text containing
 * '<' is turned into plain text before it is measured or compared. The argument array and the
 * lazily set prefix flags are instance state reused by every call, so calls overwrite each other's
 * values.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using Almelix.WinForms.Common;
	using Almelix.WinForms.Drawing;

internal sealed class CompositeTextSource : DefaultItemSource, ISearchMatcher
{
	// Methods
	internal CompositeTextSource(IDumpWriter[] sources, int sourceCount, string format, TextRenderMethod renderMethod)
	{
		this.sources = sources;
		this.itemCount = sourceCount;
		if (sourceCount > 1)
		{
			this.matchingArgs = new string[sourceCount];
			this.itemFormat = format;
		}
		this.formattedText = (renderMethod == TextRenderMethod.FormattedText);
	}

	/// <summary>
	/// Returns 0 for null or empty text, and for formatted text whose plain-text form is null;
	/// otherwise the metrics receive the text actually measured.
	/// </summary>
	internal override int MeasureHeight(int index, TextMetrics metrics)
	{
		string text = this.GetText(index);
		int itemLength;
		if ((text == null) || ((itemLength = text.Length) == 0))
		{
			return 0;
		}
		if (this.formattedText)
		{
			// Must apply HTML-strip first; we want to strip it to allow wysiwyg search.
			if (text.IndexOf('<') != -1)
			{
				text = FormattedTextHelper.ToPlainText(text);
				if (text == null)
				{
					return 0;
				}
				itemLength = text.Length;
			}
		}
		return metrics.MeasureHeight(text, itemLength);
	}

	/// <summary>
	/// Returns the text width measured for the row, treated the same way as the height.
	/// </summary>
	internal override int MeasureWidth(int index, TextMetrics metrics)
	{
		string text = this.GetText(index);
		int itemLength;
		if ((text == null) || ((itemLength = text.Length) == 0))
		{
			return 0;
		}
		if (this.formattedText)
		{
			// Must apply HTML-strip first; we want to strip it to allow wysiwyg search.
			if (text.IndexOf('<') != -1)
			{
				text = FormattedTextHelper.ToPlainText(text);
				if (text == null)
				{
					return 0;
				}
				// The length must be refreshed after stripping, because the metrics receive it
				// separately from the string.
				itemLength = text.Length;
			}
		}
		return metrics.MeasureWidth(text, itemLength);
	}

	public override string GetText(int index)
	{
		if (itemCount == 1)
		{
			return this.sources[0].GetText(index);
		}

		for (int i = 0; i < this.itemCount; i++)
		{
			matchingArgs[i] = sources[i].GetText(index);
		}
		// Example: format "{0} ({1})" with texts "Oslo" and "NO" gives "Oslo (NO)", and any
		// backslash escapes in the merged string are then unescaped.
		return Regex.Unescape(string.Format(ArgumentGuard.CurrentCulture, this.itemFormat, matchingArgs));
	}

	/// <summary>
	/// Returns true only when the row's display text has searchString's length and equals it
	/// ordinally. With several sources and a format beginning with "{0}", it first tests the first
	/// source alone, which can reject a row before any formatting.
	/// </summary>
	bool ISearchMatcher.MatchText(string searchString, int searchLength, int index)
	{
		string nextString = sources[0].GetText(index);
		if (this.itemCount > 1)
		{
			// The StartsWith test depends only on the readonly format, so it runs once and the
			// checking flag remembers it.
			if (!this.checking)
			{
				this.can_compare = this.itemFormat.StartsWith("{0}");
				this.checking = true;
			}
			// When the format starts with "{0}", the first source's text opens the composed text,
			// so a first text longer than the search, or differing from its start, cannot match.
			// Example: format "{0} - {1}", first text "Apple", search "Ap" of length 2: 5 > 2, so
			// the result is false at once.
			if (this.can_compare)
			{
				// Must apply HTML-strip first; we want to strip it to allow wysiwyg search.
				if (this.formattedText && nextString != null && nextString.IndexOf('<') != -1)
				{
					nextString = FormattedTextHelper.ToPlainText(nextString);
				}
				if (nextString != null)
				{
					int itextLength = nextString.Length;
					if (itextLength > searchLength)
					{
						return false;
					}
					if (itextLength > 0 && string.CompareOrdinal(searchString, 0, nextString, 0, itextLength) != 0)
					{
						return false;
					}
				}
			}
			// The first argument is the possibly stripped text from the prefix test, not a fresh
			// read of the source.
			this.matchingArgs[0] = nextString;
			for (int i = 1; i < this.itemCount; i++)
			{
				this.matchingArgs[i] = this.sources[i].GetText(index);
			}
			nextString = Regex.Unescape(string.Format(ArgumentGuard.CurrentCulture, this.itemFormat, this.matchingArgs));
		}
		// Must apply HTML-strip first; we want to strip it to allow wysiwyg search.
		if (this.formattedText && nextString != null && nextString.IndexOf('<') != -1)
		{
			nextString = FormattedTextHelper.ToPlainText(nextString);
		}
		if (nextString == null || searchLength != nextString.Length)
		{
			return false;
		}
		return string.CompareOrdinal(searchString, nextString) == 0;
	}

	/// <summary>
	/// Incremental find. It succeeds when the row text starts with searchString (case ignored
	/// through ci) and the character at searchLength matches the first character of found; when
	/// trim is set, characters accepted by IsNonSignificant are skipped first. On success,
	/// searchString grows to the text up to and including that character. Example: text "New York",
	/// searchString "New", found "y"; if the space at 3 is skipped, start becomes 4, 'Y' matches
	/// and searchString becomes "New Y".
	/// </summary>
	bool ISearchMatcher.MatchTextWithOptions(ref string searchString, int searchLength, char searchChar, string found, int index, CompareInfo ci, bool trim, AutoFindOptions compareOptions)
	{
		string text = this.sources[0].GetText(index);
		int count;
		// start begins right after the typed prefix and only moves forward; a position reached in
		// the first-source test carries over into the composed-text test.
		int start = searchLength;
		bool startWithLast = false;
		if (this.itemCount > 1)
		{
			if (!this.checking)
			{
				this.can_compare = this.itemFormat.StartsWith("{0}");
				this.checking = true;
			}
			if (this.can_compare)
			{
				// Must apply HTML-strip first; we want to strip it to allow wysiwyg search.
				if (this.formattedText && text != null && text.IndexOf('<') != -1)
				{
					text = FormattedTextHelper.ToPlainText(text);
				}
				// First, we want to make sure the sub-item with which we
				// can do an initial match actually matches or our work below is bogus.
				if (text != null)
				{
					count = text.Length;
					if (searchLength < count)
					{
						if (searchLength > 0)
						{
							if (ci.Compare(text, 0, searchLength, searchString, 0, searchLength, CompareOptions.IgnoreCase) != 0)
							{
								return false;
							}
							// Records that the prefix already matched, so the composed-text check
							// below does not repeat it.
							startWithLast = true;
						}
						if (trim)
						{
							for (; start < count && ArgumentGuard.IsNonSignificant(text[start], compareOptions); start++) ;
						}
						// The first source alone decides the result when a character remains after
						// the skipped ones; if skipping ran off its end, the composed text decides
						// instead.
						if (start < count)
						{
							if (ci.Compare(text, start, 1, found, 0, 1, CompareOptions.IgnoreCase) == 0)
							{
								searchString = text.Substring(0, start + 1);
								return true;
							}
							return false;
						}
					}
					else if (count > 0
					         && searchLength > 0
					         && ci.Compare(text, 0, count, searchString, 0, count, CompareOptions.IgnoreCase) !=
					         0)
					{
						return false;
					}
				}
			}
			this.matchingArgs[0] = text;
			for (int i = 1; i < this.itemCount; i++)
			{
				this.matchingArgs[i] = this.sources[i].GetText(index);
			}
			text = Regex.Unescape(string.Format(ArgumentGuard.CurrentCulture, this.itemFormat, this.matchingArgs));
		}
		// Must apply HTML-strip first; we want to strip it to allow wysiwyg search.
		if (this.formattedText && text != null && text.IndexOf('<') != -1)
		{
			text = FormattedTextHelper.ToPlainText(text);
		}
		if (text == null)
		{
			return false;
		}
		count = text.Length;
		// A match needs at least one character past the typed prefix, so text no longer than
		// searchLength fails.
		if (searchLength >= count)
		{
			return false;
		}
		if (!startWithLast && searchLength > 0 && ci.Compare(text, 0, searchLength, searchString, 0, searchLength, CompareOptions.IgnoreCase) != 0)
		{
			return false;
		}
		if (trim)
		{
			for (; start < count && ArgumentGuard.IsNonSignificant(text[start], compareOptions); start++) ;
		}
		if (start < count && ci.Compare(text, start, 1, found, 0, 1, CompareOptions.IgnoreCase) == 0)
		{
			searchString = text.Substring(0, start + 1);
			return true;
		}
		return false;
	}

	private readonly IDumpWriter[] sources;
	private readonly string[] matchingArgs;
	private readonly int itemCount;
	private readonly string itemFormat;
	private readonly bool formattedText;
	private bool can_compare;
	private bool checking;
}
}
