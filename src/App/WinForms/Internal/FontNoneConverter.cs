using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace App.WinForms.Internal
{
/// <summary>
/// Provides a type converter to convert <see cref="Font"/> objects to and from various other representations.
/// </summary>
internal sealed class FontNoneConverter: FontConverter
{
	/// <summary>
	/// Converts the given object to the <see cref="Font"/> type.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
	/// <param name="value">The <see cref="Object"/> to convert.</param>
	/// <returns>An <see cref="Object"/> that represents the converted <paramref name="value"/>.</returns>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		// Null, an empty string or "(None)" give a null font. Any other text is parsed by the base
		// FontConverter.
		if (value == null)
		{
			return null;
		}
		string s = value as string;
		if (s != null)
		{
			if (s.Length == 0 || string.CompareOrdinal(s, "(None)") == 0)
			{
				return null;
			}
		}
		return base.ConvertFrom(context, culture, value);
	}
	/// <summary>
	/// Converts the given value object to the specified type.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="culture">A <see cref="CultureInfo"/>. If null is passed, the current culture is assumed.</param>
	/// <param name="value">The <see cref="Object"/> to convert.</param>
	/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
	/// <returns>An <see cref="Object"/> that represents the converted value.</returns>
	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		// Only a null font becomes "(None)". Any other value or target type is handled by the base
		// converter.
		if (value == null && destinationType == ArgumentGuard.StringType)
		{
			return "(None)";
		}
		return base.ConvertTo(context, culture, value, destinationType);
	}
}
}
