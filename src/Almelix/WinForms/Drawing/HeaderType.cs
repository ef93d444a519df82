/*
 * Distinguishes a group header from an ordinary header.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum HeaderType
	{
		GroupHeader = 0,
		Header = 1
	}
}
