#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// you must return -1, 0, or 1 (do not return -2)
	/// </summary>
	public delegate int CompareRowsCallback(int dataRow1, int displayRow1, int dataRow2, int displayRow2);
}
