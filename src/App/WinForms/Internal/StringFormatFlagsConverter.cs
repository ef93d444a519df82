using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace App.WinForms.Internal
{
/// <summary>
/// Provides a type converter for converting <see cref="StringFormatFlags"/> values to and from various other representations.
/// </summary>
internal sealed class StringFormatFlagsConverter: TypeConverter
{
	/// <summary>
	/// Returns whether this converter can convert an object of the given type to
	/// the type of this converter, using the specified context.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <param name="type">A <b>Type</b> that represents the type you want to convert from.</param>
	/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
	{
		return type == ArgumentGuard.StringType;
	}
	/// <summary>
	/// Returns whether this converter can convert the object to the specified type.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <param name="type">A <b>Type</b> that represents the type you want to convert to.</param>
	/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
	public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
	{
		return type == ArgumentGuard.StringType;
	}
	/// <summary>
	/// Converts the given object to the <see cref="StringFormatFlags"/> type.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <param name="culture">The <b>CultureInfo</b> to use as the current culture.</param>
	/// <param name="value">The <b>Object</b> to convert.</param>
	/// <returns>An <b>Object</b> that represents the converted <b>value</b>.</returns>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		if (value == null)
		{
			// Null, an empty string or "None" all mean no flags, the value 0.
			return (StringFormatFlags) 0;
		}
		string s = value as string;
		if (s != null)
		{
			if (s.Length == 0 || string.CompareOrdinal(s, "None") == 0)
			{
				return (StringFormatFlags) 0;
			}
			// Parsing is case-sensitive. Enum.Parse also accepts comma-separated names, for
			// example "NoWrap, LineLimit".
			return Enum.Parse(typeof(StringFormatFlags), s, false);
		}
		throw new NotSupportedException();
	}
	/// <summary>
	/// Converts the given value object to the specified type.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <param name="culture">A <b>CultureInfo</b>. If null is passed, the current culture is assumed.</param>
	/// <param name="value">The <b>Object</b> to convert.</param>
	/// <param name="destinationType">The <b>Type</b> to convert the <paramref name="value"/> parameter to.</param>
	/// <returns>An <b>Object</b> that represents the converted <paramref name="value"/>.</returns>
	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
	{
		if (destinationType == ArgumentGuard.StringType)
		{
			// Throws if the value is not a StringFormatFlags. Zero shows as "None", matching what
			// ConvertFrom accepts.
			if ((StringFormatFlags) value == 0)
			{
				return "None";
			}
			return value.ToString();
		}
		throw new NotSupportedException();
	}
	/// <summary>
	/// Gets whether this object supports a standard set of values that can be picked from a list.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <returns><b>true</b> if if <see cref="TypeConverter.GetStandardValues()"/> should be called to find a common set of values that the object
	/// supports; otherwise, <b>false</b>.</returns>
	public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
	{
		return true;
	}
	/// <summary>
	/// Gets a collection of standard values collection for the data type this validator is designed for.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <returns>A StandardValueCollection that holds a standard set of valid values.</returns>
	public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
	{
		if (StringFormatFlagsConverter.standardValues == null)
		{
			// The standard list leaves out four flags. It also makes sure zero is the first entry.
			StringFormatFlags[] values = Enum.GetValues(typeof(StringFormatFlags)) as StringFormatFlags[];
			int count = values.Length;
			ArrayList list = new ArrayList(values);
			list.Remove(StringFormatFlags.DirectionRightToLeft);
			list.Remove(StringFormatFlags.FitBlackBox);
			list.Remove(StringFormatFlags.MeasureTrailingSpaces);
			list.Remove(StringFormatFlags.NoClip);
			// Count tracks the final length. If zero is already defined, four entries go and
			// nothing is added (-4); otherwise four go and one is added (-3). For example, 10
			// values without zero give 7.
			if (list.Contains((StringFormatFlags) 0))
			{
				count -= 4;
			}
			else
			{
				list.Insert(0, (StringFormatFlags) 0);
				count -= 3;
			}
			values = new StringFormatFlags[count];
			list.CopyTo(0, values, 0, count);
			StringFormatFlagsConverter.standardValues = new StandardValuesCollection(values);
		}
		return StringFormatFlagsConverter.standardValues;
	}

	// Standard value collection.

	private static StandardValuesCollection standardValues;
}
}
