/*
 * Text matching for search: a plain test on a substring range, and one taking a typed key,
 * pattern, index, culture comparison, case flag and AutoFindOptions.
 */
using System;
using System.Globalization;
using Almelix.WinForms.Common;

namespace App.WinForms.Internal
{
	internal interface ISearchMatcher
	{
		bool MatchText(String text, Int32 start, Int32 length);
		bool MatchTextWithOptions(ref String text, Int32 position, Char key, String pattern, Int32 index, CompareInfo compareInfo, Boolean ignoreCase, AutoFindOptions options);
	}
}
