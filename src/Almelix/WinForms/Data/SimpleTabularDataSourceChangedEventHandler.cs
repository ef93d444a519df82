/*
 * Declares the type of ISimpleTabularDataSource's DataSourceChanged event, taking
 * SimpleTabularDataSourceChangedEventArgs.
 */
#pragma warning disable 1591

using Almelix.WinForms.Drawing;
using App.WinForms.Internal;
using System.Windows.Forms;

namespace Almelix.WinForms.Data
{
	public delegate void SimpleTabularDataSourceChangedEventHandler(object sender, SimpleTabularDataSourceChangedEventArgs e);
}
