/*
 * Sort priority from First to Fifth, with None as zero.
 */
namespace App.WinForms.Internal
{
	internal enum SortOrder
	{
		None = 0,
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
		Fifth = 5,
	}
}
