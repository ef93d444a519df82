#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum DropDownButtonLocation
	{
		/// <summary>
		/// -1 means the element has no drop-down button.
		/// </summary>
		NotImplemented = -1, // no drop down button
		Default = 0,
		AlignEdge = 1,
		InflateFixed3D = 2,
	}
}
