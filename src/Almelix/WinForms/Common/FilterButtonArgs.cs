/*
 * Identifies the three header filter buttons and where a filter menu's entries come from, and
 * declares the handler type for filter button clicks.
 */
#pragma warning disable 1591

using System.Windows.Forms;

namespace Almelix.WinForms.Common
{
	public enum FilterButtonId
	{
		FilterBySelectionButton = 0,
		FilterMenuButton = 1,
		ToggleFilterButton = 2,
	}

	public enum FilterButtonMenuSource
	{
		CustomMenu = 0,
		StaticStringArray = 1,
		UniqueList = 2,
	}

	public delegate void FilterButtonClickEventHandler(object sender, FilterButtonClickEventArgs e);
}
