#pragma warning disable 1591

namespace App.WinForms.Internal
{
	/// <summary>
	/// Identifies a cached part image. The value is the low byte of the key of the shared image
	/// cache, so the themed parts and the recoloured glyphs must keep distinct values below 256.
	/// </summary>
	internal enum ThemePart
	{
		Button = 0,
		CheckBox = 1,
		ComboDropDown = 2,
		HeaderItem = 3,
		ScrollArrow = 4,
		ScrollGripperHorizontal = 5,
		ScrollGripperVertical = 6,
		ScrollThumbHorizontal = 7,
		ScrollThumbVertical = 8,
		ScrollTrackBottom = 9,
		ScrollTrackLeft = 10,
		ScrollTrackRight = 11,
		ScrollTrackTop = 12,
		SpinDown = 13,
		SpinUp = 14,
		ToolBarButton = 15,
		ToolBarSeparator = 16,
		ToolBarSplitButton = 17,
		ToolBarSplitDropDown = 18,
		CheckMark = 19,
		ShowHideHorizontal = 20,
		ShowHideVertical = 21,
	}
}
