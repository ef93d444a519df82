/*
 * Image states; Disabled is 2 here but 3 in ElementState, so the two enums don't convert by
 * number.
 */
#pragma warning disable 1591

namespace App.WinForms.Internal
{
	internal enum ImageState
	{
		Normal = 0,
		Hot = 1,
		Disabled = 2
	}
}
