#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ThemeColorScheme
	{
		/// <summary>
		/// Default is zero, so a default-initialised field means Default.
		/// </summary>
		Invalid = -1,
		/// <summary>
		/// this value must always be zero
		/// </summary>
		Default = 0,
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4
	}
}
