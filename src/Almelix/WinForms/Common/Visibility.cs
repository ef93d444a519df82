/*
 * Three states for an element: hidden, present but off screen, or visible.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Common
{
	public enum Visibility
	{
		Hidden = 0,
		OffScreen = 1,
		Visible = 2,
	}
}
