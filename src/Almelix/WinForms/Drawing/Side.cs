/*
 * Names the four sides of a rectangle, numbered clockwise from the left.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum Side
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3,
	}
}
