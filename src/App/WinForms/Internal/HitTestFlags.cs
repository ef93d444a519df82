#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum HitTestFlags
	{
		/// <summary>
		/// Values are single bits.
		/// </summary>
		None = 0,
		Value1 = 1,
		Value2 = 2,
		Value4 = 4,
		Value8 = 8,
		Value16 = 16,
	}
}
