using System;
using System.ComponentModel;
using System.Windows.Forms;
using Almelix.WinForms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.UserAutoResizingCol'/> event.
	/// </summary>
	public sealed class UserAutoResizingColEventArgs : CancelEventArgs {
		/// <summary>
		/// Writable so a handler can switch the method; the raising code reads it back after the
		/// event.
		/// </summary>
		internal AutoSizeColMethod resizeMethod;
		internal readonly int columnIndex;
		/// <summary>
		/// Stays 0 until a handler sets it, so a 0 means no width override was given.
		/// </summary>
		internal int newWidthValue;

		internal UserAutoResizingColEventArgs(int col, AutoSizeColMethod autoResizeMethod) {
			columnIndex = col;
			resizeMethod = autoResizeMethod;
		}

		/// <summary>
		///  Gets or sets a value that identifies how to auto-resize, either to use the size that fits the content or to
		///  use the current width. This property allows you to change the auto-resize method. If it equals
		///  <see cref='AutoSizeColMethod.None'/> the column won't auto-resize. If it equals
		///  <see cref='AutoSizeColMethod.ToFitContent'/> you can set <see cref='NewWidth'/> to your preferred width. If it
		///  equals <see cref='AutoSizeColMethod.UseCurrentWidth'/> you can set <see cref='NewWidth'/> to a value, to set a
		///  column to a different width (this will override the user's intent during the auto-resize operation).
		/// </summary>
		/// <seealso cref="AutoSizeColMethod"/>
		/// <value>
		///  Identifies how to auto-resize, either to use the size that fits the content or to use the current width.
		/// </value>
		public AutoSizeColMethod AutoResizeMethod {
			get { return resizeMethod; }
			set {
				// A value equal to the current one skips validation and is a no-op.
				if (resizeMethod != value) {
					// The value is checked before it is assigned, so a rejected value leaves the
					// old method in place.
					ArgumentGuard.CheckArg(value, "value");
					resizeMethod = value;
				}
			}
		}

		/// <summary>
		///  Returns the column header being auto-resized.
		/// </summary>
		/// <value>
		///  Identifies a column header being selected. 0 for a left-most column, 1 for the second column from the left, and
		///  so on.
		/// </value>
		public int Col {
			get { return columnIndex; }
		}

		/// <summary>
		///  Gets or sets a value that identifies the column width. When <see cref='AutoResizeMethod'/> equals
		///  <see cref='AutoSizeColMethod.ToFitContent'/> you can set <b>NewWidth</b> to your preferred width. When
		///  <see cref='AutoResizeMethod'/> equals <see cref='AutoSizeColMethod.UseCurrentWidth'/> you can set
		///  <b>NewWidth</b> to a value, to override the column width selection.
		/// </summary>
		/// <value>
		///  Identifies a column header's width, in pixels. Must be at least 1.
		/// </value>
		/// <exception cref="ArgumentOutOfRangeException">
		///  In a set operation, the value is less than 1.
		/// </exception>
		public int NewWidth {
			get { return newWidthValue; }
			set {
				// The docs require at least 1 pixel and report ArgumentOutOfRangeException when
				// that is not met. The value is stored only after the check passes.
				ArgumentGuard.CheckArgRange(value, "value");
				newWidthValue = value;
			}
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			// NewWidth is left out of the string, which shows only the column and the method.
			object[] args = new object[] { ArgumentGuard.IntToString(columnIndex), resizeMethod.ToString() };
			return string.Format(ArgumentGuard.Culture, "Col={0}, AutoResizeMethod={1}", args);
		}
	}
}
