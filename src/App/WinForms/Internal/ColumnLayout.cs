using System;
using System.Drawing;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// What the painter needs to draw the cells of one column slot: the column's styles, source and
	/// providers, the slot's horizontal span and its line, and the item layout reused from row to
	/// row.
	/// </summary>
	internal sealed class ColumnLayout
	{
		internal readonly ListColumn Column;
		internal readonly PixelSpan Span;
		internal readonly Color LineColor;
		internal readonly LineStyle LineStyle;
		internal ListItemLayout ItemLayout;

		private readonly DefaultItemSource valueSource;
		private readonly bool showsFocus;
		private readonly bool ownRow;
		private readonly bool innerBand;

		/// <summary>
		/// mergedCount is the number of following columns merged into this one's text. ownRow is
		/// false for a slot that borrows the span of another; innerBand marks a slot with bands
		/// left below it, whose bottom line stays at the end of the list.
		/// </summary>
		internal ColumnLayout(ListColumn column, ListColumnCollection columns, int mergedCount, bool showsFocus, Color lineColor, LineStyle lineStyle, bool ownRow, bool innerBand, PixelSpan span)
		{
			this.Column = column;
			this.Span = span;
			this.LineColor = lineColor;
			this.LineStyle = lineStyle;
			this.valueSource = column.InternalCreateDisplayElementTextEvaluator(mergedCount, columns);
			this.showsFocus = showsFocus;
			this.ownRow = ownRow;
			this.innerBand = innerBand;
		}

		internal DefaultItemSource GetValueSource()
		{
			return valueSource;
		}

		internal bool ShowsFocus()
		{
			return showsFocus;
		}

		internal bool IsOwnRow()
		{
			return ownRow;
		}

		internal bool IsGroupColumn()
		{
			return innerBand;
		}

		/// <summary>
		/// True for the column that carries the check box of a checked list.
		/// </summary>
		internal bool HasCheckBox()
		{
			return Column.list.CheckedList && Column.Index == Column.list.CheckedListCol;
		}

		/// <summary>
		/// Thickness of the line below the cell.
		/// </summary>
		internal int IndentLevel
		{
			get { return LineColor.A > 0 ? PaintHelpers.GetLineThickness(LineStyle) : 0; }
		}

		/// <summary>
		/// Thickness of the line beside the cell.
		/// </summary>
		internal int SubItemIndex
		{
			get { return Column.InternalLineThickness; }
		}

		internal ContentType ContentType
		{
			get { return Column.ItemContentType; }
		}

		internal TextFormatSpec BaseTextStyle
		{
			get { return Column.InternalItemFormat; }
		}

		internal TextRenderMethod TextFormat
		{
			get { return Column.ItemTextRenderMethod; }
		}

		internal DisplayStyle ItemStyle
		{
			get { return Column.ItemNormalStyle; }
		}

		internal DisplayStyle AlternateStyle
		{
			get { return Column.AlternateRowStyle; }
		}

		internal DisplayStyle SelectedStyle
		{
			get { return Column.SelectedRowStyle; }
		}

		internal DisplayStyle HotStyle
		{
			get { return Column.ItemHotStyle; }
		}

		internal DisplayStyle PressedStyle
		{
			get { return Column.ItemPressedStyle; }
		}

		internal IListColumnLayoutProvider LayoutProvider
		{
			get { return Column.CustomLayoutProvider; }
		}

		internal IListColumnPaintProvider CustomPaintProvider
		{
			get { return Column.CustomPaintProvider; }
		}
	}
}
