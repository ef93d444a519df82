#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum ThemeColor
	{
		/// <summary>
		/// the border around each cell.
		/// </summary>
		Border = 0,
		/// <summary>
		/// Members without summaries are still part of the numbered sequence.
		/// </summary>
		BorderFill = 1,
		/// <summary>
		/// button text on the filter and show/hide buttons on headers.
		/// </summary>
		ButtonText = 2,
		GroupHeaderGlyph = 3,
		GroupHeaderText = 4,
		HeaderHot = 5,
		HeaderGlyph = 6,
		HeaderText = 7,
		ToolBarButtonGlyph = 8,
		ToolBarButtonText = 9,
	}
}
