/*
 * Button drawing states; Normal through Disabled share ElementState's numbers, and Stuck adds 4.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ButtonStyle
	{
		Normal = 0,
		Hot = 1,
		Pressed = 2,
		Disabled = 3,
		Stuck = 4,
	}
}
