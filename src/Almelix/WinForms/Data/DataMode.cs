#pragma warning disable 1591


namespace Almelix.WinForms.Data
{
	public enum DataMode
	{
		/// <summary>
		/// Unbound, the internal data set, is numbered last at 3.
		/// </summary>
		Bound = 0,
		BoundPlaceholder = 1,
		Dynamic = 2,
		/// <summary>
		/// You use the standard API to interact with an internal data set.
		/// </summary>
		Unbound = 3,
	}
}
