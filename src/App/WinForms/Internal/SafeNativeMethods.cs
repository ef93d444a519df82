namespace App.WinForms.Internal
{
	internal static class SafeNativeMethods
	{
		/// <summary>
		/// The COM error for a member that does not exist, such as the default action of an
		/// element that has none.
		/// </summary>
		internal const int DISP_E_MEMBERNOTFOUND = unchecked((int)0x80020003);
	}
}
