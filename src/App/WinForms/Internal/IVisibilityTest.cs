/*
 * Answers whether the item at an index is visible.
 */
using System;

namespace App.WinForms.Internal
{
	internal interface IVisibilityTest
	{
		Boolean IsVisible(Int32 index);
	}
}
