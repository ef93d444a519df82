#pragma warning disable 1591

using System.Windows.Forms;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// Each handler type takes the sender and its own event data class, so a handler fits only the
	/// event whose arguments it names. Events ending in Changing carry their arguments before the
	/// change applies.
	/// </summary>
	public delegate void DrawListItemEventHandler(object sender, DrawListItemEventArgs e);

	public delegate void DrawListHeaderEventHandler(object sender, DrawListHeaderEventArgs e);

	public delegate void DrawListGroupHeaderEventHandler(object sender, DrawListGroupHeaderEventArgs e);

	public delegate void DrawComboEditEventHandler(object sender, DrawComboEditEventArgs e);

	public delegate void ListRowPaintCompleteEventHandler(object sender, ListRowPaintCompleteEventArgs e);

	public delegate void ListRowStateChangedEventHandler(object sender, ListRowStateChangedEventArgs e);

	public delegate void ListContentChangedEventHandler(object sender, ListContentChangedEventArgs e);

	public delegate void ListSelectedIndexChangingEventHandler(object sender, ListSelectedIndexChangingEventArgs e);

	public delegate void ListRowCheckStateChangingEventHandler(object sender, ListRowCheckStateChangingEventArgs e);

	public delegate void ListHitTestChangedEventHandler(object sender, ListHitTestChangedEventArgs e);

	public delegate void SetListTooltipEventHandler(object sender, SetListTooltipEventArgs e);

	public delegate void ShowListContextMenuEventHandler(object sender, ShowListContextMenuEventArgs e);
}
