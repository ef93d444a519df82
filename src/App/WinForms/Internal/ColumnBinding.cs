using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// An existing column to be bound again when a data source is rebound with its layout kept.
	/// index is the column's place in the collection it came from.
	/// </summary>
	internal sealed class ColumnBinding
	{
		internal readonly ListColumn column;

		internal ColumnBinding(ListColumn column, int index)
		{
			this.column = column;
		}
	}
}
