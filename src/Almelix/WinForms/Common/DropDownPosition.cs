#pragma warning disable 1591

namespace Almelix.WinForms.Common
{
	public enum DropDownPosition
	{
		/// <summary>
		/// Only the Auto and RightToLeftDefault modes leave the alignment to be worked out at run
		/// time.
		/// </summary>
		Auto = 0, // automatically chosen
		AlignLeft = 1, // left edge of drop-down aligns with left edge of hot area
		AlignRight = 2, // right edge of drop-down aligns with right edge of hot area
		CenterControl = 3, // center of drop-down aligns with center of control
		CenterParent = 4, // center of drop-down aligns with center of parent
		CenterScreen = 5, // center of drop-down aligns with center of screen
		/// <summary>
		/// The alignment follows the RightToLeft setting of the parent.
		/// </summary>
		RightToLeftDefault = 6, // determined by setting of Parent.RightToLeft
	}
}
