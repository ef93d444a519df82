/*
 * Flags for which rows automatic find looks at and which text it matches; Default turns on both
 * defined bits.
 */
#pragma warning disable 1591

using System;
using Almelix.WinForms.Design;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Common
{
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum AutoFindRowOptions
	{
		None = 0x00,
		IgnoreFilteredRows = 0x01,
		UIText = 0x02,
		Default = 0x03, // IgnoreFilteredRows | UIText
	}
}
