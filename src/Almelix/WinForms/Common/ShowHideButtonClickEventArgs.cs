using System;
using System.ComponentModel;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.ShowHideButtonClick'/> event.
	/// </summary>
	public sealed class ShowHideButtonClickEventArgs : CancelEventArgs {
		/// <summary>
		/// Holds the requested state. It cannot be changed here; a handler vetoes it through Cancel
		/// instead.
		/// </summary>
		internal readonly bool hideFlag;
		internal readonly int buttonIndex;
		internal readonly ShowHideButtonLocation buttonLocation;

		/// <summary>
		/// The index only means something for pane locations, and the code stores it without
		/// checking the location.
		/// </summary>
		internal ShowHideButtonClickEventArgs(int index, ShowHideButtonLocation location, bool hide) {
			hideFlag = hide;
			buttonIndex = index;
			buttonLocation = location;
		}

		/// <summary>
		///  Indicates whether to hide or show the pane. This can be changed by the user. Subscribers of this event can
		///  override the user's choice by canceling the event.
		/// </summary>
		/// <value>
		///  <b>true</b> if to hide the pane; <b>false</b> if to show the pane.
		/// </value>
		public bool Hide {
			get { return hideFlag; }
		}

		/// <value>
		///  When used in the context of a specific pane, indicates the left side pane or right side pane index. Undefined
		///  when used in the context of a header control.
		/// </value>
		public int Index {
			// The value is passed through unchanged, and the docs call it undefined for the
			// header-control location.
			get { return buttonIndex; }
		}

		/// <summary>
		///  Gets a value indicating where the user clicked. This allows you to separately handle the location that applies
		///  to a single pane, or the location that applies to a header control.
		/// </summary>
		/// <value>
		///  Indicates where the user clicked. This allows you to separately handle the location that applies to a single
		///  pane, or the location that applies to a header control.
		/// </value>
		public ShowHideButtonLocation Location {
			get { return buttonLocation; }
		}

		/// <summary>
		///  Returns a string representation of this object.
		/// </summary>
		public override string ToString() {
			// These booleans use the default ToString, unlike the culture-formatted bools in
			// HeaderSortEventArgs.
			object[] args = new object[] {
			                             	buttonLocation.ToString(),
			                             	ArgumentGuard.IntToString(buttonIndex),
			                             	hideFlag.ToString()
			                             };
			// Example: "Location=Pane, Index=1, Hide=True" style output, where Location is the
			// enum name.
			return string.Format(ArgumentGuard.Culture, "Location={0}, Index={1}, Hide={2}", args);
		}
	}
}
