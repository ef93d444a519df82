using System.Drawing;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// Lays out the header, group header and items of a column, and tells which of their elements
	/// respond to the user.
	/// </summary>
	public interface IListColumnLayoutProvider
	{
		/// <summary>
		/// Gets a value indicating whether the item layout is the same for all items.
		/// </summary>
		bool ConstantItemLayout { get; }

		/// <summary>
		/// Gets a value indicating whether the specified element responds to the user.
		/// </summary>
		/// <param name="element">The element to check.</param>
		bool ElementIsInteractive(ListElement element);

		/// <summary>
		/// Determines whether a point lies within an element.
		/// </summary>
		/// <param name="element">The element to test.</param>
		/// <param name="rect">The bounds of the element.</param>
		/// <param name="point">The point to test.</param>
		bool HitTestElement(ListElement element, Rectangle rect, Point point);

		/// <summary>
		/// Sets the layout of a group header.
		/// </summary>
		/// <param name="groupHeaderLayout">The group header layout to set.</param>
		void SetGroupHeaderLayout(ListGroupHeaderLayout groupHeaderLayout);

		/// <summary>
		/// Sets the layout of a header.
		/// </summary>
		/// <param name="headerLayout">The header layout to set.</param>
		void SetHeaderLayout(ListHeaderLayout headerLayout);

		/// <summary>
		/// Sets the layout of an item.
		/// </summary>
		/// <param name="itemLayout">The item layout to set.</param>
		void SetItemLayout(ListItemLayout itemLayout);
	}

	/// <summary>
	/// Paints the items, the header and the group header of a column in place of, or on top of,
	/// the default drawing.
	/// </summary>
	public interface IListColumnPaintProvider
	{
		/// <summary>
		/// Draws an item. Setting <see cref="DrawListItemEventArgs.Handled"/> skips the default drawing.
		/// </summary>
		/// <param name="e">The item to draw.</param>
		void DrawItem(DrawListItemEventArgs e);

		/// <summary>
		/// Draws a column header. Setting <see cref="DrawListHeaderEventArgs.Handled"/> skips the default drawing.
		/// </summary>
		/// <param name="e">The header to draw.</param>
		void DrawHeader(DrawListHeaderEventArgs e);

		/// <summary>
		/// Draws a group header. Setting <see cref="DrawListGroupHeaderEventArgs.Handled"/> skips the default drawing.
		/// </summary>
		/// <param name="e">The group header to draw.</param>
		void DrawGroupHeader(DrawListGroupHeaderEventArgs e);
	}
}
