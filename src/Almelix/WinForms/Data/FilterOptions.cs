/*
 * Flags for applying a filter, combinable with OR; ClearExistingFilter is the only bit defined
 * besides None.
 */
#pragma warning disable 1591

using Almelix.WinForms.Design;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Almelix.WinForms.Data
{
	[Flags()]
	[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
	public enum FilterOptions
	{
		None = 0x00,
		ClearExistingFilter = 0x01,
	}
}
