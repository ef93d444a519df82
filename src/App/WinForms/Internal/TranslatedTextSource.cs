/*
 * Wraps another column view and passes whatever value it returns through a StringTranslationList.
 * Both GetValue forms translate in the same way; the second writes the result to the supplied
 * writer instead of returning it.
 */
namespace App.WinForms.Internal
{
	using System.IO;
	using Almelix.WinForms.Drawing;

internal sealed class TranslatedTextSource : ColumnFilterView
{
	// Methods
	internal TranslatedTextSource(ColumnFilterView source, StringTranslationList converter)
	{
		this.target = source;
		this.converter = converter;
	}

	string ColumnFilterView.GetValue(int index, string defaultValue)
	{
		string value = this.target.GetValue(index, defaultValue);
		value = this.converter.FindString(value);
		return value;
	}

	void ColumnFilterView.GetValue(int index, string defaultValue, TextWriter output)
	{
		string text = this.target.GetValue(index, defaultValue);
		text = this.converter.FindString(text);
		output.Write(text);
	}

	// Fields
	private readonly ColumnFilterView target;
	private readonly StringTranslationList converter;
}
}
