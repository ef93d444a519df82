/*
 * Whether an index sorts with its internal comparison or with a CompareItemsCallback.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	public enum IndexSortInfoType
	{
		Internal = 0,
		CompareItemsCallback = 1,
	}
}
