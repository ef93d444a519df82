/*
 * Kinds of cell content: check box, image, text, or an image or string translation list.
 */
#pragma warning disable 1591

namespace Almelix.WinForms.Drawing
{
	public enum ContentType
	{
		CheckBox = 0,
		Image = 1,
		ImageTranslationList = 2,
		StringTranslationList = 3,
		Text = 4,
	}
}
