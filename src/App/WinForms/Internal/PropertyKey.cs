#pragma warning disable 1591

namespace App.WinForms.Internal
{
	/// <summary>
	/// Keys of the ListColumn property store: 320 to 383, apart from the handler and component keys
	/// and KnownColor values, one mask bit each (see HandlerKey).
	/// </summary>
	internal enum PropertyKey
	{
		/// <summary>
		/// Every key needs its own value within 320 to 383, because each one owns a single mask
		/// bit. The last key here is 353, which leaves 354 to 383 free.
		/// </summary>
		ListColumnAlternateRowStyle = 320,
		ListColumnCellButton = 321,
		ListColumnCheckStateString = 322,
		ListColumnCheckedString = 323,
		ListColumnColumnFilters = 324,
		ListColumnColumnSetRows = 325,
		ListColumnDueCompareCultureInfo = 326,
		ListColumnDueCompareOptions = 327,
		ListColumnGroupHeaderAccessible = 328,
		ListColumnGroupHeaderSettings = 329,
		ListColumnHeaderAccessible = 330,
		ListColumnHeaderButton1 = 331,
		ListColumnHeaderButton2 = 332,
		ListColumnHeaderFilterButton = 333,
		ListColumnHeaderFilterBySelectionButton = 334,
		ListColumnHeaderImage = 335,
		ListColumnHeaderImageRenderMethod = 336,
		ListColumnHeaderText = 337,
		ListColumnHeaderTooltipText = 338,
		ListColumnImageTranslationList = 339,
		ListColumnItemImageRenderMethod = 340,
		ListColumnKey = 341,
		ListColumnLayoutProvider = 342,
		ListColumnLineColor = 343,
		ListColumnLineStyle = 344,
		ListColumnPaintProvider = 345,
		ListColumnPreferredWidth = 346,
		ListColumnSelectedRowStyle = 347,
		ListColumnShowHideButton = 348,
		ListColumnTag = 349,
		ListColumnUncheckedString = 350,
		ListItemHotStyle = 351,
		ListItemNormalStyle = 352,
		ListItemPressedStyle = 353
	}
}
