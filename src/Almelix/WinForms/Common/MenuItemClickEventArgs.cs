using System.ComponentModel;
using System.Windows.Forms;

using App.WinForms.Internal;

namespace Almelix.WinForms.Common {
	/// <summary>
	///  Provides data for the <see cref='XtraListBox.MenuItemClick'/> event.
	/// </summary>
	public sealed class MenuItemClickEventArgs : CancelEventArgs {
		/// <summary>
		/// The ID is kept exactly as raised, with no range check.
		/// </summary>
		internal readonly int itemId;
		internal readonly string itemText;

		internal MenuItemClickEventArgs(int id, string text) {
			itemId = id;
			// Stored as given. The property docs say it is empty when a sub-pane menu is shown, so
			// callers should not rely on it being non-empty.
			itemText = text;
		}

		/// <summary>
		///  Gets the menu ID corresponding to the choice made by the user.
		/// </summary>
		/// <value>
		///  The menu ID corresponding to the choice made by the user.
		/// </value>
		public int Id {
			get { return itemId; }
		}

		/// <summary>
		///  Gets the text that was shown for the custom menu item. This helps identify the menu item, since each column
		///  can add a custom menu item, and might have separate behavior associated with it. This property is empty if a
		///  sub-pane menu is being shown (see <see cref='ControlExtensions.ShowSubPanesMenu'/>).
		/// </summary>
		/// <value>
		///  The text that was shown for the custom menu item.
		/// </value>
		public string Text {
			get { return itemText; }
		}

		/// <summary>
		///  Returns a string representation for this object.
		/// </summary>
		public override string ToString() {
			object[] args = new object[] {
			                             	ArgumentGuard.IntToString(itemId),
			                             	itemText
			                             };

			// A null or empty Text shows up as nothing after "Text=".
			return string.Format(ArgumentGuard.Culture, "Id={0}, Text={1}", args);
		}
	}
}
