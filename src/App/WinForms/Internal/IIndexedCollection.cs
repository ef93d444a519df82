/*
 * Index-based access to a collection: get or set a value, set text at an index, or copy from an
 * array; DefaultMember names Item.
 */
using System;
using System.Reflection;

namespace App.WinForms.Internal
{
	[DefaultMemberAttribute("Item")]
	internal interface IIndexedCollection
	{
		[System.Runtime.CompilerServices.SpecialName]
		Object GetValue(Int32 index);
		[System.Runtime.CompilerServices.SpecialName]
		void SetValue(Int32 index, Object value);
		void SetText(Int32 index, String text);
		void CopyFrom(Array array);
	}
}
