namespace App.WinForms.Internal
{
	/// <summary>
	/// Flags the licence provider records for the running process.
	/// </summary>
	internal static class RuntimeFlags
	{
		/// <summary>
		/// Set when the licence lets the controls run in evaluation mode. It is only recorded
		/// here; the licence checks themselves stay with the licence provider.
		/// </summary>
		internal static bool EvaluationMode;

		internal static void SetEvaluationMode(bool value)
		{
			EvaluationMode = value;
		}
	}
}
