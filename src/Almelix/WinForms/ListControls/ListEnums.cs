#pragma warning disable 1591

using System;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// The parts of a list or combo that hit testing tells apart. None is 0, and the five scroll
	/// bar parts are 21 to 25 in the order of their accessible child ids (arrow, track, thumb,
	/// track, arrow).
	/// </summary>
	public enum ListElement
	{
		None = 0,
		Content = 1,
		CellButton = 2,
		CheckedListCheckBox = 3,
		HeaderButton1 = 4,
		HeaderButton2 = 5,
		HeaderButton3 = 6,
		HeaderButton4 = 7,
		ShowHideButton = 8,
		SortIndicator = 9,
		FilterBySelectionButton = 10,
		FilterMenuButton = 11,
		ToggleFilterButton = 12,
		Analysis = 13,
		Separator = 14,
		ToolBar = 15,
		CustomRectangle1 = 16,
		CustomRectangle2 = 17,
		CustomRectangle3 = 18,
		CustomRectangle4 = 19,
		HSizeGrip = 20,
		ScrollArrow1 = 21,
		ScrollTrack1 = 22,
		ScrollThumb = 23,
		ScrollTrack2 = 24,
		ScrollArrow2 = 25,
		VSizeGrip = 26,
		DropDownButton = 27,
		UpButton = 28,
		DownButton = 29,
		EditImage = 30,
		EditText = 31,
		EditContent = 32,
	}

	/// <summary>
	/// The areas of a list or combo.
	/// </summary>
	public enum ListRegion
	{
		None = 0,
		ListRows = 1,
		HeaderRow = 2,
		GroupHeaderRow = 3,
		HScroll = 4,
		VScroll = 5,
		ListUnused = 6,
		ListBorder = 7,
		Combo = 8,
		ComboUnused = 9,
		ComboBorder = 10,
	}

	[Flags]
	public enum ListRowStateChangedFlags
	{
		None = 0x00,
		SelectedIndex = 0x01,
		SelectedRows = 0x02,
		CurrentRow = 0x04,
		FilteredRows = 0x08,
		CheckState = 0x10,
		SortCleared = 0x20,
		SortCompleted = 0x40,
	}

	[Flags]
	public enum ListHeaderElements
	{
		None = 0x000,
		HeaderButton1 = 0x001,
		HeaderButton2 = 0x002,
		ToggleFilterButton = 0x004,
		FilterMenuButton = 0x008,
		FilterBySelectionButton = 0x010,
		Separator = 0x020,
		ToolBar = 0x040,
		ShowHideButton = 0x080,
		SortIndicator = 0x100,
	}

	[Flags]
	public enum ListGroupHeaderElements
	{
		None = 0x00,
		HeaderButton1 = 0x01,
		HeaderButton2 = 0x02,
		HeaderButton3 = 0x04,
		HeaderButton4 = 0x08,
		Separator = 0x10,
		ToolBar = 0x20,
		ShowHideButton = 0x40,
	}

	[Flags]
	public enum ListItemElements
	{
		None = 0x00,
		CheckedListCheckBox = 0x01,
		CellButton = 0x02,
		Analysis = 0x04,
		All = 0x07,
	}

	/// <summary>
	/// What the user did to cause a change, reported with the key data where a key was used.
	/// </summary>
	public enum ListUserAction
	{
		None = 0,
		Mouse = 1,
		MouseWheel = 2,
		KeyDown = 3,
		DialogKey = 4,
		AutoFindKeyPress = 5,
		SpaceKeyPress = 6,
		EditText = 7,
		Paste = 8,
		FilterButton = 9,
		FilterBySelectionButton = 10,
		UniqueFilterMenuItem = 11,
		Accessibility = 12,
	}

	public enum ListHeaderBehavior
	{
		None = 0,
		Simple = 1,
		SortColumn = 2,
	}

	public enum ListGroupHeaderBehavior
	{
		None = 0,
		Simple = 1,
	}

	public enum ListAutoFindMethod
	{
		Standard = 0,
		TypeAhead = 1,
	}

	/// <summary>
	/// BestFit is 0, the value the combo stores by default.
	/// </summary>
	public enum ListDropDownAutoResizeMethod
	{
		BestFit = 0,
		None = 1,
		Control = 2,
	}

	[Flags]
	public enum ListHitTestExFlags
	{
		None = 0x00,
	}
}
