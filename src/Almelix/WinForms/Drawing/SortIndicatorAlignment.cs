#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum SortIndicatorAlignment
	{
		/// <summary>
		/// -1 means sort indicators are not shown.
		/// </summary>
		NotImplemented = -1, // sort indicators are not shown
		AlignContent = 0,
		Top = 1,
		Middle = 2,
		Bottom = 3,
	}
}
