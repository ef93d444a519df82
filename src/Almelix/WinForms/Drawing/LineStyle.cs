/*
 * Line styles; Solid through DashDotDot use the same numbers as
 * System.Drawing.Drawing2D.DashStyle, and two double styles follow.
 */
#pragma warning disable 1591

using System.Drawing.Drawing2D;

namespace Almelix.WinForms.Drawing
{
	public enum LineStyle : int
	{
		Dash = 1,
		DashDot = 3,
		DashDotDot = 4,
		Dot = 2,
		Solid = 0,

		// double separators
		DoubleSolid = 5,
		DoubleLine = 6,
	}
}
