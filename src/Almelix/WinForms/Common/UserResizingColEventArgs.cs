using System;
using System.ComponentModel;
using System.Windows.Forms;

using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.UserResizingCol'/> event.
	/// </summary>
	public sealed class UserResizingColEventArgs : CancelEventArgs {
		internal readonly int columnIndex;
		/// <summary>
		/// Starts as the width the user is dragging to. A handler may overwrite it, and the control
		/// reads it back.
		/// </summary>
		internal int newColWidth;

		internal UserResizingColEventArgs(int col, int newWidth) {
			columnIndex = col;
			// The initial width bypasses the setter, so it is not range-checked.
			newColWidth = newWidth;
		}

		/// <summary>
		///  Gets the column header ID that is being sized. 0 for a left most column, 1 for the second column from the
		///  left, and so on. You can use the <see cref='XtraListBoxExtensions.GetSizingWidthFromCol'/> method to see the
		///  new width.
		/// </summary>
		/// <value>
		///  Identifies a column header being sized. 0 for a left most column, 1 for the second column from the left, and
		///  so on.
		/// </value>
		public int Col {
			get { return columnIndex; }
		}

		/// <summary>
		///  Gets or sets a value that identifies the column width. You can use this to adjust the column width (this will
		///  override the user's intent).
		/// </summary>
		/// <value>
		///  Identifies a column header's width, in pixels. Must be at least 1.
		/// </value>
		/// <exception cref="ArgumentOutOfRangeException">
		///  In a set operation, the value is less than 1.
		/// </exception>
		public int NewWidth {
			get { return newColWidth; }
			set {
				// The documented minimum is 1 pixel. The width changes only when the check passes.
				ArgumentGuard.CheckArgRange(value, "value");
				newColWidth = value;
			}
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			object[] args = new object[] { ArgumentGuard.IntToString(columnIndex), ArgumentGuard.IntToString(newColWidth) };
			return string.Format(ArgumentGuard.Culture, "Col={0}, NewWidth={1}", args);
		}
	}
}
