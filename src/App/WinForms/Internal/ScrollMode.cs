/*
 * Scrolling setting: off, automatic, or always on.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ScrollMode
	{
		Off = 0,
		Auto = 1,
		Always = 2,
	}
}
