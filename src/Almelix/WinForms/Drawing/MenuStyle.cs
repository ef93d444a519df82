/*
 * Three menu rendering styles, numbered 0 to 2 in the order declared.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum MenuStyle
	{
		OfficeXP = 0,
		Office2003 = 1,
		Office2007 = 2
	}
}
