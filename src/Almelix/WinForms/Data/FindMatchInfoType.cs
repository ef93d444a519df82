/*
 * Kinds of match test for a find; values are implicit, so reordering members renumbers them.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Data
{
	public enum FindMatchInfoType
	{
		Compare,
		CompareString,
		MatchItemCallback,
		Regex,
		RegularExpression
	}
}
