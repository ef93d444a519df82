/*
 * Three drawing styles for 3D elements: flat, solid or translucent.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum Drawing3DStyle
	{
		Flat = 0,
		Solid = 1,
		Translucent = 2
	}
}
