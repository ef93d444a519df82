using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;

using Almelix.WinForms.Drawing;

namespace App.WinForms.Internal
{
/// <summary>
/// Converter for nullable DisplayStyle properties: null shows as "(None)", and a style is written
/// in designer code with the shortest matching constructor.
/// </summary>
internal sealed class DisplayStyleConverter: ExpandableObjectConverter
{
	/// <summary>
	/// Returns whether this converter can convert an object of the given type to
	/// the type of this converter, using the specified context.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
	/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		return sourceType == ArgumentGuard.StringType;
	}
	/// <summary>
	/// Returns whether this converter can convert the object to the specified type,
	/// using the specified context.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
	/// <returns><b>true</b> if this converter can perform the conversion; otherwise, <b>false</b>.</returns>
	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		return destinationType == ArgumentGuard.StringType || destinationType == typeof(InstanceDescriptor);
	}
	/// <summary>
	/// Converts the given value to the type of this converter,
	/// using the specified context and culture information.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
	/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
	/// <param name="value">The <see cref="object"/> to convert.</param>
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
			// The comparison is ordinal and case-sensitive, so only the exact text "(None)" or an
			// empty string resets the value to null. Any other text throws.
			if (s.Length == 0 || string.CompareOrdinal(s, "(None)") == 0)
			{
				return null;
			}
		}
		throw new NotSupportedException();
	}
	/// <summary>
	/// Converts the given value object to the specified type,
	/// using the specified context and culture information.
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
			return value.ToString();
		}
		if (destinationType == typeof(InstanceDescriptor))
		{
			DisplayStyle displayStyle = value as DisplayStyle;
			if (displayStyle != null)
			{
				Type displayStyleType = typeof(DisplayStyle);
				Type colorType = typeof(Color);
				// With no font only the two colors are written, even if they are empty.
				if (displayStyle.Font == null)
				{
					ConstructorInfo constructor = displayStyleType.GetConstructor(new Type[] {colorType, colorType});
					return new InstanceDescriptor(constructor, new object[] {displayStyle.BackColor, displayStyle.ForeColor});
				}
				// When both colors are empty, only the font constructor is used, which keeps the
				// generated code short.
				if (displayStyle.BackColor.IsEmpty && displayStyle.ForeColor.IsEmpty)
				{
					ConstructorInfo constructor = displayStyleType.GetConstructor(new Type[] {typeof(Font)});
					return new InstanceDescriptor(constructor, new object[] { displayStyle.Font });
				}
				else
				{
					ConstructorInfo constructor = displayStyleType.GetConstructor(new Type[] {colorType, colorType, typeof(Font)});
					return new InstanceDescriptor(constructor, new object[] {displayStyle.BackColor, displayStyle.ForeColor, displayStyle.Font});
				}
			}
		}

		throw new NotSupportedException();
	}
}
}
