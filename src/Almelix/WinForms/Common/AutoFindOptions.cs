/*
 * Bit flags telling automatic find which kinds of typed characters to skip; each is its own power
 * of two, so any set combines with OR, and FlagsUITypeEditor edits it at design time.
 */
#pragma warning disable 1591

using Almelix.WinForms.Design;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Common
{
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum AutoFindOptions
	{
		None = 0x00,
		SkipLayout = 0x01, // skip characters like "+", "-", "="
		SkipLetters = 0x02,
		SkipNumbers = 0x04,
		SkipPunctuation = 0x08,
		SkipSymbols = 0x10,
		SkipWhitespace = 0x20, // skip space and tab
	}
}
