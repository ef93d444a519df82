/*
 * Turns the text a source gives for a row into a check box state: an exact ordinal match with the
 * checked text gives Checked, with the unchecked text Unchecked, and anything else, including text
 * that ArgumentGuard.HasText rejects, gives Indeterminate.
 */
using System.Windows.Forms;

namespace App.WinForms.Internal
{
	internal sealed class CheckStateSelector : DefaultItemSource
	{
		private readonly string checkedText;
		private readonly IDumpWriter source;
		private readonly string uncheckedText;
		internal CheckStateSelector(IDumpWriter source, string checkedText, string uncheckedText)
		{
			this.source = source;
			this.checkedText = checkedText;
			this.uncheckedText = uncheckedText;
		}
		/// <summary>
		/// Checked is tested first, so if both texts are equal a match yields Checked, and the
		/// comparison is case-sensitive.
		/// </summary>
		internal override CheckState GetCheckState(int row)
		{
			string text = source.GetText(row);
			if (ArgumentGuard.HasText(text))
			{
				if (string.CompareOrdinal(checkedText, text) == 0)
				{
					return CheckState.Checked;
				}
				if (string.CompareOrdinal(uncheckedText, text) == 0)
				{
					return CheckState.Unchecked;
				}
			}
			return CheckState.Indeterminate;
		}
	}
}
