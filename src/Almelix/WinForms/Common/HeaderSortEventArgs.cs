using System.ComponentModel;
using System.Windows.Forms;

using App.WinForms.Internal;
using Almelix.WinForms.Common;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.HeaderSort'/> event.
	/// </summary>
	public sealed class HeaderSortEventArgs : CancelEventArgs {
		/// <summary>
		/// Zero-based index of the clicked column header, as passed in by the control raising the
		/// event.
		/// </summary>
		internal readonly int colIndex;
		internal readonly bool ascending;
		internal readonly bool sortUiText;

		/// <summary>
		/// The parameter order is column, direction, text mode; the constructor keeps no other
		/// state.
		/// </summary>
		internal HeaderSortEventArgs(int col, bool ascending, bool sortUIText) {
			this.ascending = ascending;
			colIndex = col;
			sortUiText = sortUIText;
		}

		/// <summary>
		///  Gets the column header IDs that have been clicked.
		/// </summary>
		/// <value>
		///  Identifies a column header being clicked on. 0 for a left most column, 1 for the second column from the left,
		///  and so on.
		/// </value>
		public int Col {
			get { return colIndex; }
		}

		/// <summary>
		///  Gets a value indicating whether to sort in ascending order or in descending order. 
		/// </summary>
		/// <value>
		///  <b>true</b> to sort in ascending order, <b>false</b> to sort in descending order.
		/// </value>
		public bool Ascending {
			get { return ascending; }
		}

		/// <summary>
		///  Gets a value indicating whether to sort with non-displayed text. 
		/// </summary>
		/// <value>
		///  <b>true</b> to sort with column text representations, which typically correspond to what's displayed in the
		///  column, <b>false</b> to sort with column values.
		/// </value>
		public bool SortUIText {
			get { return sortUiText; }
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			// The numbers and booleans are formatted with the library culture, so the text does
			// not change with the thread culture.
			object[] args = new object[] {
			                             	ArgumentGuard.IntToString(colIndex),
			                             	ascending.ToString(ArgumentGuard.Culture),
			                             	sortUiText.ToString(ArgumentGuard.Culture)
			                             };

			// Example: column 2 sorted descending by value gives "Col=2, Ascending=False,
			// SortUIText=False".
			return string.Format(ArgumentGuard.Culture, "Col={0}, Ascending={1}, SortUIText={2}", args);
		}
	}
}
