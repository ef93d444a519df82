#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	/// <summary>
	/// Specifies optional visual indicator for automatic find.
	/// </summary>
	public enum AutoFindIndicator
	{
		/// <summary>
		/// No visual indicator.
		/// </summary>
		None = 0,
		/// <summary>
		/// Underline cell contents when there is a match.
		/// </summary>
		Underline = 1,
	}
}
