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
	}
}
