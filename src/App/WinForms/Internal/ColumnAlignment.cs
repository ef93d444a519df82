/*
 * Horizontal alignment for column content: left, center, right, justify or fill.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ColumnAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2,
		Justify = 3,
		Fill = 4
	};
}
