/*
 * Selects one part of a date and time; day of week comes in Monday-first and Sunday-first forms.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	public enum DateTimePart
	{
		Day = 0,
		DayOfWeekStartMonday = 1,
		DayOfWeekStartSunday = 2,
		DayOfYear = 3,
		Hour = 4,
		Millisecond = 5,
		Minute = 6,
		MinuteOfDay = 7,
		Month = 8,
		Second = 9,
		Year = 10,
	}
}
