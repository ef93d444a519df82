using System;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.UserResizedRow'/> event.
	/// </summary>
	public sealed class UserResizedRowEventArgs : EventArgs {
		/// <summary>
		/// Only the row index is carried; the new height has to be queried from the control.
		/// </summary>
		internal readonly int rowIndex;

		internal UserResizedRowEventArgs(int row) {
			// The row index is stored without validation.
			rowIndex = row;
		}

		/// <summary>
		///  Gets the row that was sized. 0 for a top most row, 1 for the second row from the top, and so on. You can use
		///  the <see cref='XtraListBoxExtensions.GetSizingHeightFromRow'/> method to see the new row height.
		/// </summary>
		/// <value>
		///  Identifies a row being sized. 0 for a top most row, 1 for the second row from the top, and so on.
		/// </value>
		public int Row {
			get { return rowIndex; }
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			object[] args = new object[] { ArgumentGuard.IntToString(rowIndex) };
			// Example: row 4 gives "Row=4".
			return string.Format(ArgumentGuard.Culture, "Row={0}", args);
		}
	}
}
