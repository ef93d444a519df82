/*
 * Declares the item comparison callback and enums for comparison methods and results;
 * CompareResult's NotComparable is -2, outside the -1 to 1 range that callbacks must return.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	/// <summary>
	/// you must return -1, 0, or 1 (do not return -2)
	/// </summary>
	public delegate int CompareItemsCallback(object value1, object value2);

	public enum CompareMethod
	{
		CompareEqual = 0,
		CompareGreaterThan = 1,
		CompareGreaterThanOrEqual = 2,
		CompareLessThan = 3,
		CompareLessThanOrEqual = 4,
		CompareNotEqual = 5,
		EqualTo = 6,
		NotEqualTo = 7
	}

	public enum CompareResult
	{
		LessThan = -1,
		Equal = 0,
		GreaterThan = 1,
		NotComparable = -2
	}
}
