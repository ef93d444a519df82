#pragma warning disable 1591

namespace App.WinForms.Internal
{
	/// <summary>
	/// PropertyStore keeps handler, component and property keys and KnownColor values (1 to 174) in
	/// one key space, and a store keeps one bit of a 64-bit mask for each key modulo 64. Handler keys
	/// therefore start at 192 and stay below 256, so no two keys of one store share a bit.
	/// </summary>
	internal enum HandlerKey
	{
		BorderStyleChanged = 192,
		ControlReset = 193,
		DrawComboEdit = 194,
		DrawItem = 195,
		DropDownWidthChanged = 196,
		LayoutReady = 197,
		ListDropped = 198,
		ListHidden = 199,
		MemberChanged = 200,
		NotInList = 201,
		ProcessShortcut = 202,
		RowPaintComplete = 203,
		SetTooltip = 204,
		HitTestChanged = 205,
		RowStateChanged = 206,
		ContentChanged = 207,
		SelectedIndexChanging = 208,
		RowCheckStateChanging = 209,
		HeaderSort = 210,
		HeaderButtonClick = 211,
		CellButtonClick = 212,
		ShowHideButtonClick = 213,
		FilterButtonClick = 214,
		UniqueFilterMenuItemClick = 215,
		ShowListContextMenu = 216,
		SetAccessibleText = 217,
		DrawHeader = 218,
		DrawGroupHeader = 219,
		UserResizingCol = 220,
		UserResizedCol = 221,
		UserAutoResizingCol = 222,
		UserResizingRow = 223,
		UserResizedRow = 224,
		UserAutoResizingRow = 225,
		DataSourceChanged = 226,
		DataMemberChanged = 227,
		BoundMemberChanged = 228,
		BoundItemChanged = 229,
		ReadOnlyChanged = 230
	}
}
