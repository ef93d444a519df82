/*
 * Names each part of the grid that accessibility code can single out, from cells, headers and
 * group headers to combo parts, rows and scrollbar pieces, numbered 0 to 41 without gaps.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Common
{
	public enum AccessibleElement
	{
		Cell = 0,
		CellButton = 1,
		CellCheckedListCheckBox = 2,
		CellContent = 3,
		Combo = 4,
		ComboDropDownButton = 5,
		ComboEdit = 6,
		ComboUpDownButton = 7,
		ComboUpButton = 8,
		ComboDownButton = 9,
		GroupHeaderRow = 10,
		GroupHeader = 11,
		GroupHeaderButton1 = 12,
		GroupHeaderButton2 = 13,
		GroupHeaderButton3 = 14,
		GroupHeaderButton4 = 15,
		GroupHeaderContent = 16,
		GroupHeaderShowHideButton = 17,
		HeaderRow = 18,
		Header = 19,
		HeaderButton1 = 20,
		HeaderButton2 = 21,
		HeaderContent = 22,
		HeaderFilterBySelectionButton = 23,
		HeaderFilterMenuButton = 24,
		HeaderShowHideButton = 25,
		HeaderToggleFilterButton = 26,
		/// <summary>
		/// Each scrollbar lists its pieces in screen order, arrow, track, thumb, track, arrow, the
		/// same order as the ScrollBarElements flags.
		/// </summary>
		HScroll = 27,
		HScrollArrow1 = 28,
		HScrollTrack1 = 29,
		HScrollThumb = 30,
		HScrollTrack2 = 31,
		HScrollArrow2 = 32,
		List = 33,
		Row = 34,
		SelectedRows = 35,
		VScroll = 36,
		VScrollArrow1 = 37,
		VScrollTrack1 = 38,
		VScrollThumb = 39,
		VScrollTrack2 = 40,
		VScrollArrow2 = 41,
	}
}
