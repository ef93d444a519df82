using Almelix.WinForms;
using App.WinForms.Internal;

namespace Almelix.WinForms.Data {
	/// <summary>
	///  Contains a column index. A base class for column-level types.
	/// </summary>
	public class ColInfo {
		internal readonly int colIndex;

		internal ColInfo(int col) {
			// A bad column index is rejected here, so every FindInfo holds a checked column.
			ArgumentGuard.CheckArgIndex(col, "col");
			colIndex = col;
		}

		/// <summary>
		///  Gets the column index.
		/// </summary>
		/// <value>
		///  The column index.
		/// </value>
		public int Col {
			get { return colIndex; }
		}
	}
}
