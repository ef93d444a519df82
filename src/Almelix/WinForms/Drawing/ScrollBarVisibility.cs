/*
 * Whether scrollbars appear as needed, or the horizontal, vertical or both always show.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum ScrollBarVisibility
	{
		Auto = 0,
		BothAlwaysVisible = 1,
		HorzAlwaysVisible = 2,
		VertAlwaysVisible = 3
	}
}
