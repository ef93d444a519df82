/*
 * Event-argument types that carry the column, the row where relevant, the bounds and the identity
 * of a clicked cell, filter or header button. Each copies its constructor values into readonly
 * fields, exposes them through read-only properties, and formats them with a culture-invariant
 * ToString.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using App.WinForms.Internal;



namespace Almelix.WinForms.Common
{
	#region CellButtonClickEventHandler
	public sealed class CellButtonClickEventArgs : EventArgs
	{
		/// <summary>
		/// Set only by the internal constructor and backing the public properties, so a created
		/// instance does not change.
		/// </summary>
		internal readonly Rectangle ButtonBounds;
		internal readonly int ColumnIndex, RowIndex;




		internal CellButtonClickEventArgs(int col, int row, Rectangle buttonRectangle)
		{
			ButtonBounds = buttonRectangle;
			ColumnIndex = col;
			RowIndex = row;
		}


		public Rectangle ButtonRectangle { get { return ButtonBounds; } }
		public int Col { get { return ColumnIndex; } }
		public int Row { get { return RowIndex; } }



		/// <summary>
		/// Produces "Col=…, Row=…" using the invariant culture, so the text does not vary with the
		/// user's locale.
		/// </summary>
		public override string ToString()
		{
			return String.Format(
				ArgumentGuard.CultureInvariant, 
				"Col={0}, Row={1}", 
				ArgumentGuard.Format(ColumnIndex), 
				ArgumentGuard.Format(RowIndex));
		}
	}
	#endregion CellButtonClickEventHandler

	#region FilterButtonClickEventHandler
	/// <summary>
	/// Derives from CancelEventArgs, so handlers also get a Cancel flag that the code raising the
	/// event can inspect.
	/// </summary>
	public sealed class FilterButtonClickEventArgs : CancelEventArgs
	{
		internal readonly Rectangle ButtonBounds;
		internal readonly int ColumnIndex;
		internal readonly FilterButtonId Identifier;
		/// <summary>
		/// Null unless the four-argument constructor supplied selection text.
		/// </summary>
		internal readonly string SelectedText;



		/// <summary>
		/// Leaves SelectedText null; for FilterBySelectionButton, ToString then prints an empty
		/// SelectionText.
		/// </summary>
		internal FilterButtonClickEventArgs(int col, FilterButtonId id, Rectangle buttonRectangle)
		{
			Identifier = id;
			ButtonBounds = buttonRectangle;
			ColumnIndex = col;
		}
		internal FilterButtonClickEventArgs(int col, FilterButtonId id, Rectangle buttonRectangle, string selectionText)
		{
			Identifier = id;
			ButtonBounds = buttonRectangle;
			ColumnIndex = col;
			SelectedText = selectionText;
		}


		public Rectangle ButtonRectangle { get { return ButtonBounds; } }
		public int Col { get { return ColumnIndex; } }
		public FilterButtonId Id { get { return Identifier; } }
		public string SelectionText { get { return SelectedText; } }



		/// <summary>
		/// The selection text is shown only for FilterBySelectionButton, for example "Col=1,
		/// Id=FilterBySelectionButton, SelectionText=abc".
		/// </summary>
		public override string ToString()
		{
			return 
				Identifier != FilterButtonId.FilterBySelectionButton? 
				String.Format(
					ArgumentGuard.CultureInvariant, 
					"Col={0}, Id={1}", 
					ArgumentGuard.Format(ColumnIndex),
					Identifier.ToString()):
				String.Format(
					ArgumentGuard.CultureInvariant, 
					"Col={0}, Id={1}, SelectionText={2}",
					ArgumentGuard.Format(ColumnIndex),
					Identifier.ToString(),
					SelectedText);
		}
	}
	#endregion FilterButtonClickEventHandler

	#region HeaderButtonClickEventHandler
	/// <summary>
	/// Carries the column, the button bounds and which header button was clicked.
	/// </summary>
	public sealed class HeaderButtonClickEventArgs : EventArgs
	{
		internal readonly Rectangle ButtonBounds;
		internal readonly int ColumnIndex;
		internal readonly HeaderButtonId Identifier;




		/// <summary>
		/// The parameter order differs from FilterButtonClickEventArgs: here the rectangle comes
		/// before the id.
		/// </summary>
		internal HeaderButtonClickEventArgs(int col, Rectangle buttonRectangle, HeaderButtonId id)
		{
			ButtonBounds = buttonRectangle;
			ColumnIndex = col;
			Identifier = id;
		}


		public Rectangle ButtonRectangle { get { return ButtonBounds; } }
		public int Col { get { return ColumnIndex; } }
		public HeaderButtonId Id { get { return Identifier; } }



		/// <summary>
		/// Same invariant "Col=…, Id=…" pattern as the filter arguments, without any selection
		/// text.
		/// </summary>
		public override string ToString()
		{
			return String.Format(
				ArgumentGuard.CultureInvariant, 
				"Col={0}, Id={1}", 
				ArgumentGuard.Format(ColumnIndex),
				Identifier.ToString());
		}
	}
	#endregion HeaderButtonClickEventHandler
}
