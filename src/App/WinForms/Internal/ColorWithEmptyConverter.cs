using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace App.WinForms.Internal
{
/// <summary>
/// Provides a type converter to convert <see cref="Color"/> objects to and from various other representations.
/// </summary>
internal sealed class ColorWithEmptyConverter: ColorConverter
{
	/// <summary>
	/// Converts the given object to the <see cref="Color"/> type.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="culture">The <b>CultureInfo</b> to use as the current culture.</param>
	/// <param name="value">The <b>Object</b> to convert.</param>
	/// <returns>An <b>Object</b> that represents the converted <b>value</b>.</returns>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		// A null value, an empty string or the exact word "Empty" all become Color.Empty. Other
		// text is parsed by the base ColorConverter.
		if (value == null)
		{
			return Color.Empty;
		}
		string s = value as string;
		if (s != null)
		{
			if (s.Length == 0 || string.CompareOrdinal(s, "Empty") == 0)
			{
				return Color.Empty;
			}
		}
		return base.ConvertFrom(context, culture, value);
	}
	/// <summary>
	/// Converts the given value to the type specified by the destination type.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <param name="culture">The <b>CultureInfo</b> to use as the current culture.</param>
	/// <param name="value">The <b>Object</b> to convert.</param>
	/// <param name="destinationType">The type you want to convert to.</param>
	/// <returns>An <b>Object</b> that represents the converted <b>value</b>.</returns>
	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		if (destinationType == ArgumentGuard.StringType)
		{
			// Assumes the value is a Color whenever a string is asked for; a null or other type
			// throws on the cast.
			Color color = (Color) value;
			if (color.IsEmpty)
			{
				return "Empty";
			}
		}
		return base.ConvertTo(context, culture, value, destinationType);
	}
	/// <summary>
	/// Gets a collection of standard values collection for the data type this validator is designed for.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <returns>A <b>StandardValueCollection</b> that holds a standard set of valid values.</returns>
	public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
	{
		// The list is built once and shared by every instance. If two threads build it at the same
		// moment, one result simply replaces the other.
		if (ColorWithEmptyConverter.standardValues == null)
		{
			StandardValuesCollection values = base.GetStandardValues(context);
			Color[] colors = new Color[values.Count + 1];
			// The base colors are copied starting at slot 1, so slot 0 is left free for
			// Color.Empty.
			values.CopyTo(colors, 1);
			// If the base list already holds Empty, it is used as it is. Otherwise Empty goes
			// first; for example 141 base colors give 142 values.
			if (Array.IndexOf(colors, Color.Empty, 1, values.Count) != -1)
			{
				ColorWithEmptyConverter.standardValues = values;
			}
			else
			{
				colors[0] = Color.Empty;
				ColorWithEmptyConverter.standardValues = new StandardValuesCollection(colors);
			}
		}
		return ColorWithEmptyConverter.standardValues;
	}

	// Standard values collection.

	private static StandardValuesCollection standardValues;
}
}
