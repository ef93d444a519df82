/*
 * Which edge a resize affects: leading, trailing or both.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ResizeEdge
	{
		Leading = 0,
		Trailing = 1,
		Both = 2
	}
}
