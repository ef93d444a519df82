/*
 * Visual state of a drawn element: normal, hot, pressed or disabled.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum ElementState
	{
		Normal = 0,
		Hot = 1,
		Pressed = 2,
		Disabled = 3,
	}
}
