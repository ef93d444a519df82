/*
 * Declares the handler signature for header sort events, taking HeaderSortEventArgs.
 */
#pragma warning disable 1591

using System.Windows.Forms;

namespace Almelix.WinForms.Common
{
	public delegate void HeaderSortEventHandler(object sender, HeaderSortEventArgs e);
}
