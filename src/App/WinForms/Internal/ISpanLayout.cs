using System.Windows.Forms;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Extends IOffsetProvider with operations that change a span at a given index.
	/// </summary>
	internal interface ISpanLayout : IOffsetProvider
	{
		void InsertRows(int row, int count);
		void MoveRow(int rowCount, int target, int source);
		void MoveDisplayPosition(int rowCount, int target, int source);
		void RemoveRows(int position, int count);
		/// <summary>
		/// Number of leading display positions the layout maps; every later position shows the row
		/// of the same index. GetCount() is the same number.
		/// </summary>
		int GetMappedCount();
		int GetCount();
		/// <summary>
		/// Display position of a data row, the inverse of GetOffset.
		/// </summary>
		int IndexOf(int row);
		/// <summary>
		/// Drops the rows from count on and keeps the order of the others.
		/// </summary>
		void Truncate(int count);
	}
}
