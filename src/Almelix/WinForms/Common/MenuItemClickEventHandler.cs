/*
 * Declares the handler signature for menu item clicks, taking MenuItemClickEventArgs.
 */
#pragma warning disable 1591

using System.Windows.Forms;

namespace Almelix.WinForms.Common
{
	public delegate void MenuItemClickEventHandler(object sender, MenuItemClickEventArgs e);
}
