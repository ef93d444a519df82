/*
 * Flags for the five scrollbar parts in screen order, arrow, track, thumb, track, arrow; All is
 * 0x1F, every part's bit combined.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Drawing.Design;
using Almelix.WinForms.Design;

namespace Almelix.WinForms.Drawing
{
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum ScrollBarElements
	{
		None = 0x00,
		Arrow1 = 0x01,
		Track1 = 0x02,
		Thumb = 0x04,
		Track2 = 0x08,
		Arrow2 = 0x10,
		All = 0x1F
	}
}
