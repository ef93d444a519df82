#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum ImageRenderMethod
	{
		/// <summary>
		/// The nine aligned placements come first, in reading order; TopLeft is zero, the default
		/// of the column properties.
		/// </summary>
		TopLeft = 0,
		TopCenter = 1,
		TopRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		BottomLeft = 6,
		BottomCenter = 7,
		BottomRight = 8,
		Stretch = 9,
		Tile = 10,
		BestFit = 11,
		MiddleCenterBestFit = 12,
	}
}
