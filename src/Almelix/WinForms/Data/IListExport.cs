/*
 * Writes export output to a TextWriter: header texts through one method, and each row's values
 * with its row index through the other.
 */
#pragma warning disable 1591

using System.IO;
using System.Windows.Forms;
using Almelix.WinForms.Common;

namespace Almelix.WinForms.Data
{
	public interface IListExport
	{
		void WriteHeaders(TextWriter textWriter, string[] values);

		void WriteRow(TextWriter textWriter, int row, string[] values);
	}
}
