#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// return true if match, otherwise false
	/// </summary>
	public delegate bool MatchRowCallback(int dataRow, int displayRow);
}
