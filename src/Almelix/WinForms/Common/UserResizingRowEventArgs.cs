using System;
using System.ComponentModel;
using System.Windows.Forms;

using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///	 Provides data for the <see cref='XtraListBox.UserResizingRow'/> event.
	/// </summary>
	public sealed class UserResizingRowEventArgs : CancelEventArgs {
		internal readonly int rowIndex;
		/// <summary>
		/// Starts as the user's proposed height and can be replaced by a handler.
		/// </summary>
		internal int newRowHeight;

		internal UserResizingRowEventArgs(int row, int newHeight) {
			rowIndex = row;
			// The initial height bypasses the setter's check.
			newRowHeight = newHeight;
		}

		/// <summary>
		///  Gets the row that is being sized. 0 for a top most row, 1 for the second row from the top, and so on. You can
		///  use the <see cref='XtraListBoxExtensions.GetSizingHeightFromRow'/> method to see the new row height.
		/// </summary>
		/// <value>
		///  Identifies a row being sized. 0 for a top most row, 1 for the second row from the top, and so on.
		/// </value>
		public int Row {
			get { return rowIndex; }
		}

		/// <summary>
		///  Gets or sets a value that identifies the row height. You can use this to adjust the row height (this will
		///  override the user's intent).
		/// </summary>
		/// <value>
		///  Identifies a row height, in pixels. Must be at least 3.
		/// </value>
		/// <exception cref="ArgumentException">
		///  In a set operation, the value is less than 3.
		/// </exception>
		public int NewHeight {
			get { return newRowHeight; }
			set {
				// The documented minimum is 3 pixels, and the field is left unchanged if the check
				// throws.
				ArgumentGuard.CheckArg(value, "value");
				newRowHeight = value;
			}
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			object[] args = new object[] { ArgumentGuard.IntToString(rowIndex), ArgumentGuard.IntToString(newRowHeight) };
			// Example: row 2 at 18 pixels gives "Row=2, NewHeight=18".
			return string.Format(ArgumentGuard.Culture, "Row={0}, NewHeight={1}", args);
		}
	}
}
