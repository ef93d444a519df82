using System;
using System.ComponentModel;
using System.Globalization;

namespace App.WinForms.Internal
{
/// <summary>
/// Provides a type converter to convert Culture Info objects to and from various other representations.
/// </summary>
internal sealed class CultureInfoNoneConverter: CultureInfoConverter
{
	/// <summary>
	/// Converts the given object to the <see cref="CultureInfo"/> type.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
	/// <param name="value">The <see cref="Object"/> to convert.</param>
	/// <returns>An <see cref="Object"/> that represents the converted <paramref name="value"/>.</returns>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		// Null, an empty string or "(None)" give a null culture. Other text goes to the base
		// CultureInfoConverter.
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
		// A null culture shows as "(None)" so it can be read back as null by ConvertFrom.
		if (destinationType == ArgumentGuard.StringType && value == null)
		{
			return "(None)";
		}
		return base.ConvertTo(context, culture, value, destinationType);
	}
}

/// <summary>
/// Provides a type converter to convert nullable objects to and from various other representations.
/// </summary>
internal sealed class OptionalExpandableConverter: ExpandableObjectConverter
{
	/// <summary>
	/// Returns whether this converter can convert an object of the given type to
	/// the type of this converter, using the specified context.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="type">A <see cref="Type"/> that represents the type you want to convert from.</param>
	/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
	{
		// Only strings are accepted, and of those only the null marker actually converts.
		return type == ArgumentGuard.StringType;
	}
	/// <summary>
	/// Returns whether this converter can convert the object to the specified type,
	/// using the specified context.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="type">A <see cref="Type"/> that represents the type you want to convert to.</param>
	/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
	public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
	{
		return type == ArgumentGuard.StringType;
	}
	/// <summary>
	/// Converts the given value to the type of this converter.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
	/// <param name="value">The <see cref="Object"/> to convert.</param>
	/// <returns>An <see cref="Object"/> that represents the converted value.</returns>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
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
		// Any non-empty text other than "(None)", and any value that is not a string, cannot be
		// turned into an object.
		throw new NotSupportedException();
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
		if (destinationType == ArgumentGuard.StringType)
		{
			if (value == null)
			{
				return "(None)";
			}
			// A non-null value is shown by its ToString text. That text cannot be converted back.
			return value.ToString();
		}
		throw new NotSupportedException();
	}
}

/// <summary>
/// Provides a type converter to convert nullable objects to and from various other representations.
/// </summary>
internal sealed class OptionalTypeConverter: TypeConverter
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
	/// Returns whether this converter can convert the object to the specified type,
	/// using the specified context.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <param name="type">A <b>Type</b> that represents the type you want to convert to.</param>
	/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
	public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
	{
		return type == ArgumentGuard.StringType;
	}
	/// <summary>
	/// Converts the given value to the type of this converter.
	/// </summary>
	/// <param name="context">An <b>ITypeDescriptorContext</b> that provides a format context.</param>
	/// <param name="culture">The <b>CultureInfo</b> to use as the current culture.</param>
	/// <param name="value">The <b>Object</b> to convert.</param>
	/// <returns>An <b>Object</b> that represents the converted <b>value</b>.</returns>
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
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
		// Any other text or type is rejected, so this converter can only clear a value, never
		// create one.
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
			if (value == null)
			{
				return "(None)";
			}
			// The displayed text is one-way only, because ConvertFrom rejects anything except the
			// null marker.
			return value.ToString();
		}
		throw new NotSupportedException();
	}
}
}
