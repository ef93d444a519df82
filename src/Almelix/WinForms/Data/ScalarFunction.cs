#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// Position results are 1-based. The sample and population variants differ only by the n-1 or n
	/// divisor.
	/// </summary>
	public enum ScalarFunction
	{
		/// <summary>
		/// Returns the number of visible rows.
		/// </summary>
		Count = 0,
		/// <summary>
		/// Returns the highest numerical value.
		/// </summary>
		Max = 1,
		/// <summary>
		/// Returns the 1-based row number which contains the highest numerical value.
		/// </summary>
		MaxPosition = 2,
		/// <summary>
		/// Returns the arithmetic mean.
		/// </summary>
		Mean = 3,
		/// <summary>
		/// Returns the median value.
		/// </summary>
		Median = 4,
		/// <summary>
		/// Returns the lowest numerical value.
		/// </summary>
		Min = 5,
		/// <summary>
		/// Returns the 1-based row number which contains the lowest numerical value.
		/// </summary>
		MinPosition = 6,
		/// <summary>
		/// Returns the most common value.
		/// </summary>
		Mode = 7,
		/// <summary>
		/// Returns the percent of contribution of each value to the sum of all values.
		/// </summary>
		Percent = 8,
		/// <summary>
		/// Returns Max - Min.
		/// </summary>
		Range = 9,
		/// <summary>
		/// Returns the standard deviation. Differs from StdDevP in formula only; this
		/// function divides the variance by n - 1 instead of by n.
		/// </summary>
		StdDev = 10,
		/// <summary>
		/// Returns the standard deviation. Differs from StdDev in formula only; this
		/// function divides the variance by n instead of by n - 1.
		/// </summary>
		StdDevP = 11,
		/// <summary>
		/// Returns the sum of all values.
		/// </summary>
		Sum = 12,
		/// <summary>
		/// Returns the count of unique values in the visible column.
		/// </summary>
		UniqueCount = 13,
		/// <summary>
		/// Returns the variance. Differs from VarP in formula only; this function divides
		/// the sum of squared deviations by n - 1 instead of by n.
		/// </summary>
		Var = 14,
		/// <summary>
		/// Returns the variance. Differs from Var in formula only; this function divides
		/// the sum of squared deviations by n instead of by n - 1.
		/// </summary>
		VarP = 15,
	}
}
