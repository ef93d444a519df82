/*
 * Whether drawing uses visual styles, the classic look, or chooses automatically.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum ThemeStyle
	{
		Auto = 0,
		Classic = 1,
		UseVisualStyles = 2,
	}
}
