using System.Windows.Forms;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Extends IOffsetProvider with operations that change a span at a given index.
	/// </summary>
	internal interface ISpanLayout : IOffsetProvider
	{
		void SetSpan(int index, int value);
		void SetSpanWithLength(int index, int start, int length);
		void MoveSpan(int index, int source, int target);
		void ExtendSpan(int index, int value);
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
