using System;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.UserResizedCol'/> event.
	/// </summary>
	public sealed class UserResizedColEventArgs : EventArgs {
		/// <summary>
		/// Only the index is carried. Handlers read the resulting width from the control itself.
		/// </summary>
		internal readonly int columnIndex;

		internal UserResizedColEventArgs(int col) {
			// The index is stored without range validation.
			columnIndex = col;
		}

		/// <summary>
		///  Gets the column header ID that was sized. 0 for a left most column, 1 for the second column from the left,
		///  and so on. You can use the <see cref='XtraListBoxExtensions.GetSizingWidthFromCol'/> method to see the new
		///  column width.
		/// </summary>
		/// <value>
		///  Identifies a column header being sized. 0 for a left most column, 1 for the second column from the left, and
		///  so on.
		/// </value>
		public int Col {
			get { return columnIndex; }
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			object[] args = new object[] { ArgumentGuard.IntToString(columnIndex) };
			// Example: column 0 gives "Col=0".
			return string.Format(ArgumentGuard.Culture, "Col={0}", args);
		}
	}
}
