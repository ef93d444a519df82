/*
 * Two-state toggle, Off as zero and On as one.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ToggleState
	{
		Off = 0,
		On = 1,
	}
}
