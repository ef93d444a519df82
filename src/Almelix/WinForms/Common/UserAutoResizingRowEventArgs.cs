using System;
using System.ComponentModel;
using System.Windows.Forms;

using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.UserAutoResizingRow'/> event.
	/// </summary>
	public sealed class UserAutoResizingRowEventArgs : CancelEventArgs {
		/// <summary>
		/// This is a bitmask, so a handler may add or remove individual flags before the control
		/// reads it back.
		/// </summary>
		internal AutoSizeRowsOptions resizeFlags;
		internal readonly int columnIndex;
		internal readonly int rowIndex;
		/// <summary>
		/// Stays 0 unless a handler sets it, and the docs say it is ignored unless the flags call
		/// for value fit.
		/// </summary>
		internal int newHeightValue;

		internal UserAutoResizingRowEventArgs(int col, int row, AutoSizeRowsOptions autoResizeFlags) {
			resizeFlags = autoResizeFlags;
			columnIndex = col;
			rowIndex = row;
		}

		/// <summary>
		///  Gets or sets a bitmask of <see cref='AutoSizeRows'/> options that specify how to auto-resize the row. You can
		///  remove or add flags to this media.
		/// </summary>
		/// <seealso cref="AutoSizeRowsOptions"/>
		/// <value>
		///  A bitmask of <see cref='AutoSizeRows'/> options that specify how to auto-resize the row.
		/// </value>
		public AutoSizeRowsOptions AutoResizeFlags {
			get { return resizeFlags; }
			set {
				// Reassigning the same mask skips the check entirely.
				if (resizeFlags != value) {
					// Validation comes before assignment, so an invalid mask leaves the previous
					// flags untouched.
					ArgumentGuard.CheckArg(value, "value");
					resizeFlags = value;
				}
			}
		}

		/// <summary>
		///  Returns the column header being auto-resized.
		/// </summary>
		/// <value>
		///  Identifies a column header being selected. 0 for a left most column, 1 for the second column from the left, and
		///  so on.
		/// </value>
		public int Col {
			get { return columnIndex; }
		}

		/// <summary>
		///  Gets or sets a value that identifies the row height when the row is sizing to fit value. When
		///  <see cref='AutoResizeFlags'/> equals AutoSizeRowsOptions.ValueFit, this value indicates the preferred height
		///  (it can be overridden). Otherwise, the value of this property is ignored.
		/// </summary>
		/// <value>
		///  Identifies a row height, in pixels. Must be at least 3.
		/// </value>
		/// <exception cref="ArgumentException">
		///  In a set operation, the value is less than 3.
		/// </exception>
		public int NewHeight {
			get { return newHeightValue; }
			set {
				// The documented minimum is 3 pixels, with ArgumentException on failure. The field
				// is written only after the check.
				ArgumentGuard.CheckArg(value, "value");
				newHeightValue = value;
			}
		}

		/// <summary>
		///  Returns the row being auto-resized.
		/// </summary>
		/// <value>
		///  Identifies a row being selected. 0 for a top most row, 1 for the second row from the top, and so on.
		/// </value>
		public int Row {
			get { return rowIndex; }
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			object[] args = new object[] {
			                             	ArgumentGuard.IntToString(columnIndex),
			                             	ArgumentGuard.IntToString(rowIndex),
			                             	resizeFlags.ToString()
			                             };
			// The flags are formatted by name, so a combined mask lists each set flag separated by
			// commas.
			return string.Format(ArgumentGuard.Culture, "Col={0}, Row={1}, AutoResizeFlags={2}", args);
		}
	}
}
