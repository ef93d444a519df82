/*
 * Chooses between the Classic and XP icon sets.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum IconSet
	{
		Classic = 0,
		XP = 1,
	}
}
