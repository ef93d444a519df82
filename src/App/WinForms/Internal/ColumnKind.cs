#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ColumnKind
	{
		/// <summary>
		/// The zero value is guaranteed to be Default.
		/// </summary>
		Invalid = -1,
		/// <summary>
		/// this value must always be zero
		/// </summary>
		Default = 0,
		Kind1 = 1,
		Kind2 = 2,
		Kind3 = 3,
		Kind4 = 4,
		Kind5 = 5,
		Kind6 = 6,
		Kind7 = 7,
		Kind8 = 8,
		Kind9 = 9,
		Kind10 = 10,
		Kind11 = 11
	}
}
