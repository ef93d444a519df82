/*
 * Gives the ImageState for an index, alone or with an IOffsetProvider passed in.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.WinForms.Internal
{
	internal interface IStyleProvider
	{
		ImageState GetStyle(Int32 index);
		ImageState GetStyleWithOffset(Int32 index, IOffsetProvider offsetProvider);
	}
}
