#pragma warning disable 1591


namespace Almelix.WinForms.Common
{
	/// <summary>
	/// Declares the handler signature for setting accessible text, taking
	/// SetAccessibleTextEventArgs.
	/// </summary>
	public delegate void SetAccessibleTextEventHandler(object sender, SetAccessibleTextEventArgs e);
}
