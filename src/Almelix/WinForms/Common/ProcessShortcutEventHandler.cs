/*
 * Declares the handler signature for shortcut processing, taking ProcessShortcutEventArgs.
 */
#pragma warning disable 1591

using System.Windows.Forms;

namespace Almelix.WinForms.Common
{
	public delegate void ProcessShortcutEventHandler(object sender, ProcessShortcutEventArgs e);
}
