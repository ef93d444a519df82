/*
 * Names a part of an element's rendering, from background to overlay, with None as zero.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum RenderPart
	{
		None = 0,
		Background = 1,
		Border = 2,
		Glyph = 3,
		Text = 4,
		Focus = 5,
		Overlay = 6,
	}
}
