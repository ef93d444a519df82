#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum CursorOptions
	{
		/// <summary>
		/// No option bits: a cursor that reads the column in place, with no preloading.
		/// </summary>
		None = 0,
		ValueSearch = 1,
		EqualityOnly = 2,
		DateTimeAsTicks = 4,
		ForceColumnCursor = 8,
		PreloadValues = 16,
	}
}
