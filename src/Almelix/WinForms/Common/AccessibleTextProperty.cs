/*
 * Selects one of four accessible texts of an element: default action, description, name or value.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Common
{
	public enum AccessibleTextProperty
	{
		DefaultAction = 0,
		Description = 1,
		Name = 2,
		Value = 3,
	}
}
