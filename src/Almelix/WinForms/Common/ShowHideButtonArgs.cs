/*
 * Tells whether a show/hide button sits on a group header or a header, and declares its click
 * handler type.
 */
#pragma warning disable 1591

using System.Windows.Forms;

namespace Almelix.WinForms.Common
{
	public enum ShowHideButtonLocation
	{
		GroupHeader = 0,
		Header = 1,
	}

	public delegate void ShowHideButtonClickEventHandler(object sender, ShowHideButtonClickEventArgs e);
}
