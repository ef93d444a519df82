/*
 * Whether text is drawn the default way or as formatted text.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum TextRenderMethod
	{
		Default = 0,
		FormattedText = 1,
	}
}
