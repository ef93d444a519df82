/*
 * Kinds of content change: add-item completion, bound item change, row move, insertion or removal.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	public enum ContentChangedType
	{
		AddItemComplete = 0,
		BoundItemChanged = 1,
		RowMoved = 2,
		RowsInserted = 3,
		RowsRemoved = 4,
	}
}
