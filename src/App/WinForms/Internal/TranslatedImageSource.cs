/*
 * Shows a row as the image found by passing its text to an ImageTranslationList. Measurement
 * ignores the text metrics and uses that image's size, looking the image up again on every call.
 */
namespace App.WinForms.Internal
{
	using System.Drawing;
	using Almelix.WinForms.Drawing;

internal sealed class TranslatedImageSource : DefaultItemSource
{
	// Methods
	internal TranslatedImageSource(IDumpWriter values, ImageTranslationList converter)
	{
		this.values = values;
		this.converter = converter;
	}

	internal override int MeasureHeight(int index, TextMetrics metrics)
	{
		return PaintHelpers.GetImageHeight(this.LoadImage(index));
	}

	internal override int MeasureWidth(int index, TextMetrics metrics)
	{
		return PaintHelpers.GetImageWidth(this.LoadImage(index));
	}

	internal override Image LoadImage(int index)
	{
		return converter.FindImage(values.GetText(index));
	}

	// Fields
	private readonly IDumpWriter values;
	private readonly ImageTranslationList converter;
}
}
