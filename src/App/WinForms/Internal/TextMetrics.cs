namespace App.WinForms.Internal
{
	using System;

	/// <summary>
	/// Measures text laid out in a fixed item width; implemented for GDI and for GDI+ rendering.
	/// </summary>
	internal interface TextMetrics : IDisposable
	{
		int MeasureHeight(string text, int length);

		int MeasureWidth(string text, int length);
	}
}
