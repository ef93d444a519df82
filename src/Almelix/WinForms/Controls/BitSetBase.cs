namespace Almelix.WinForms.Controls
{
	/// <summary>
	/// Base of the per-row bit sets.
	/// </summary>
	internal abstract class BitSetBase
	{
	}
}
