/*
 * Handler types for user resizing of columns and rows, one each for the auto-resizing, resizing
 * and resized events, plus UserResizing, which says which directions users may resize.
 */
#pragma warning disable 1591


namespace Almelix.WinForms.Common
{
	public delegate void UserAutoResizingColEventHandler(object sender, UserAutoResizingColEventArgs e);
	public delegate void UserAutoResizingRowEventHandler(object sender, UserAutoResizingRowEventArgs e);
	public delegate void UserResizedColEventHandler(object sender, UserResizedColEventArgs e);
	public delegate void UserResizedRowEventHandler(object sender, UserResizedRowEventArgs e);

	public enum UserResizing
	{
		None = 0,
		Cols = 1,
		Rows = 2,
		/// <summary>
		/// Both is 3, the OR of Cols and Rows, though the enum is not marked as flags; Inherit is a
		/// separate value.
		/// </summary>
		Both = 3,
		Inherit = 4,
	}

	public delegate void UserResizingColEventHandler(object sender, UserResizingColEventArgs e);
	public delegate void UserResizingRowEventHandler(object sender, UserResizingRowEventArgs e);
}
