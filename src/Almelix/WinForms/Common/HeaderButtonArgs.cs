/*
 * Identifies the header buttons, four on group headers and two on headers, their three states, and
 * declares the handler type for their clicks.
 */
#pragma warning disable 1591

using System.Windows.Forms;

namespace Almelix.WinForms.Common
{
	public enum HeaderButtonId
	{
		GroupHeader1 = 0,
		GroupHeader2 = 1,
		GroupHeader3 = 2,
		GroupHeader4 = 3,
		Header1 = 4,
		Header2 = 5,
	}

	public enum HeaderButtonState
	{
		Enabled = 0,
		Disabled = 1,
		Stuck = 2,
	}

	public delegate void HeaderButtonClickEventHandler(object sender, HeaderButtonClickEventArgs e);
}
