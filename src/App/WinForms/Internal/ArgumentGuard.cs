using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Argument checks that throw the framework's exceptions, the cultures and types the library
	/// formats and compares with, and small helpers shared by the list code. Several members do
	/// the same under the names their callers use.
	/// </summary>
	internal static class ArgumentGuard
	{
		#region Fields

		/// <summary>
		/// Windows NT 5 or later, where a window can be shown with AnimateWindow.
		/// </summary>
		internal static readonly bool IsAnimateWindowSupported = Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 5;

		#endregion

		#region Cultures and types

		internal static CultureInfo Culture => CultureInfo.CurrentCulture;
		internal static CultureInfo CurrentCulture => CultureInfo.CurrentCulture;
		internal static CultureInfo FormatCulture => CultureInfo.CurrentCulture;
		internal static CultureInfo FormatProvider => CultureInfo.CurrentCulture;
		internal static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;
		internal static CultureInfo CultureInvariant => CultureInfo.InvariantCulture;
		internal static CultureInfo InvariantFormat => CultureInfo.InvariantCulture;

		/// <summary>
		/// The culture of translation-list keys when none is given, so their order does not
		/// depend on the machine.
		/// </summary>
		internal static CultureInfo DefaultCulture => CultureInfo.InvariantCulture;
		internal static Type StringType => typeof(string);
		internal static Type TypeOfString => typeof(string);
		internal static Type Int32Type => typeof(int);
		internal static Type TypeOfInt32 => typeof(int);
		internal static Type FlagsAttributeType => typeof(FlagsAttribute);
		internal static decimal DecimalZero => ArrayHelper.DecimalZero;

		#endregion

		#region Null checks

		/// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
		internal static void NotNull(object value, string name)
		{
			if (value == null)
				throw new ArgumentNullException(name);
		}

		internal static void Check(object value, string name) => NotNull(value, name);
		internal static void CheckArg(object value, string name) => NotNull(value, name);
		internal static void ThrowIfNull(object value, string name) => NotNull(value, name);
		internal static void IfNull(object value, string name) => NotNull(value, name);
		internal static void CheckNull(object value, string name) => NotNull(value, name);
		internal static void CheckNotNull(object value, string name) => NotNull(value, name);
		internal static void AssertNotNull(object value, string name) => NotNull(value, name);

		/// <summary>
		/// A rectangle is a value and cannot be missing; empty and negative areas are left to the
		/// caller, which draws nothing for them.
		/// </summary>
		internal static void Check(ref Rectangle value, string name) { }

		#endregion

		#region Enum checks

		/// <summary>
		/// A plain enum must hold one of its named values. A [Flags] enum may hold zero or any
		/// combination of them, which its ToString spells out by name, while other bits make it a
		/// number.
		/// </summary>
		/// <exception cref="InvalidEnumArgumentException"><paramref name="value"/> is not valid for its enum.</exception>
		internal static void CheckEnum(Enum value, string name)
		{
			Type type = value.GetType();
			string text = value.ToString();
			if (type.IsDefined(FlagsAttributeType, false) ? IsNumericText(text) && text != "0" : !Enum.IsDefined(type, value))
				throw new InvalidEnumArgumentException(name, ((IConvertible)value).ToInt32(InvariantCulture), type);
		}

		internal static void Check(Enum value, string name) => CheckEnum(value, name);
		internal static void CheckArg(Enum value, string name) => CheckEnum(value, name);
		internal static void CheckEnumValidity(Enum value, string name) => CheckEnum(value, name);
		internal static void CheckEnumArg(Enum value, string name) => CheckEnum(value, name);
		internal static void AssertDefined(Enum value, string name) => CheckEnum(value, name);
		internal static void ThrowIfUndefined(Enum value, string name) => CheckEnum(value, name);

		/// <summary>
		/// Whether an enum's text is a number, which ToString gives for a value that is no
		/// combination of named values.
		/// </summary>
		internal static bool IsNumericText(string text) => text.Length > 0 && (char.IsDigit(text[0]) || text[0] == '-');

		#endregion

		#region Range checks

		/// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is negative.</exception>
		internal static void CheckNotNegative(int value, string name)
		{
			if (value < 0)
				throw new ArgumentOutOfRangeException(name, value, ImageResources.GetString(ResourceKeys.ArgGreaterThanOrEqual0Msg));
		}

		internal static void NotNegative(int value, string name) => CheckNotNegative(value, name);
		internal static void CheckArgIndex(int value, string name) => CheckNotNegative(value, name);

		/// <summary>
		/// -1 stands for the default or for none.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is below -1.</exception>
		internal static void CheckNotBelowMinusOne(int value, string name)
		{
			if (value < -1)
				throw new ArgumentOutOfRangeException(name);
		}

		internal static void CheckNotLessThanMinusOne(int value, string name) => CheckNotBelowMinusOne(value, name);
		internal static void EnsureIntInRangeOrDefault(int value, string name) => CheckNotBelowMinusOne(value, name);

		/// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is below 1.</exception>
		internal static void CheckPositive(int value, string name)
		{
			if (value < 1)
				throw new ArgumentOutOfRangeException(name);
		}

		internal static void CheckArgRange(int value, string name) => CheckPositive(value, name);

		/// <summary>
		/// Limits value to min..max; when max is below min, min wins.
		/// </summary>
		internal static int Clamp(int min, int max, int value) => Math.Max(min, Math.Min(max, value));
		internal static int MinMax(int min, int max, int value) => Clamp(min, max, value);
		internal static int Within(int min, int max, int value) => Clamp(min, max, value);

		#endregion

		#region Text

		internal static bool HasText(string text) => !string.IsNullOrEmpty(text);
		internal static bool IsEffective(string text) => !string.IsNullOrEmpty(text);
		internal static bool IsNotEmpty(string text) => !string.IsNullOrEmpty(text);
		internal static bool IsSpecified(string text) => !string.IsNullOrEmpty(text);
		internal static bool IsNotBlank(string text) => !string.IsNullOrEmpty(text);
		internal static bool IsNotNullOrEmpty(string text) => !string.IsNullOrEmpty(text);

		/// <summary>
		/// Whether auto-find steps over the character: the options name the kinds of characters
		/// to skip, and layout characters are '+', '-' and '='.
		/// </summary>
		internal static bool IsDelimiter(char c, AutoFindOptions options)
		{
			return (options & AutoFindOptions.SkipLayout) != 0 && (c == '+' || c == '-' || c == '=')
				|| (options & AutoFindOptions.SkipLetters) != 0 && char.IsLetter(c)
				|| (options & AutoFindOptions.SkipNumbers) != 0 && char.IsDigit(c)
				|| (options & AutoFindOptions.SkipPunctuation) != 0 && char.IsPunctuation(c)
				|| (options & AutoFindOptions.SkipSymbols) != 0 && char.IsSymbol(c)
				|| (options & AutoFindOptions.SkipWhitespace) != 0 && (c == ' ' || c == '\t');
		}

		internal static bool IsNonSignificant(char c, AutoFindOptions options) => IsDelimiter(c, options);

		/// <summary>
		/// Reads the number written in text from start for length characters.
		/// </summary>
		internal static int ParseInt32(string text, int start, int length) => int.Parse(text.Substring(start, length), NumberStyles.Integer, InvariantCulture);

		#endregion

		#region Numbers as text

		internal static string FormatInt32(int value) => ArrayHelper.FormatInt32(value);
		internal static string IntToString(int value) => FormatInt32(value);
		internal static string FormatIndex(int value) => FormatInt32(value);
		internal static string Format(int value) => FormatInt32(value);
		internal static string ToInvariantString(int value) => FormatInt32(value);
		internal static string GetScrollPositionText(int position) => FormatInt32(position);
		internal static void WriteInt32(TextWriter writer, int value) => ArrayHelper.WriteInt32(writer, value);
		internal static string FormatUserAction(ListUserAction action, char keyChar, Keys keyData) => string.Format(FormatProvider, "UserAction={0}, UserKeyChar={1}, UserKeyData={2}", action, keyChar, keyData);

		#endregion

		#region Arrays

		internal static Array CreateArray(Type type, int length) => ArrayHelper.CreateArray(type, length);
		internal static Array CreateArray(Type type, int length, bool clear) => ArrayHelper.CreateArray(type, length);
		internal static Array RentArray(Type type, int length) => ArrayHelper.CreateArray(type, length);
		internal static int[] RentIntArray(int length) => ArrayHelper.RentArray(length);
		internal static int[] RentIntArray(int length, bool clear) => ArrayHelper.RentArray(length, clear);
		internal static int[] RentBuffer(int length, bool clear) => ArrayHelper.RentArray(length, clear);
		internal static void ReturnArray(Array array) => ArrayHelper.ReturnArray(array);
		internal static void ReturnBuffer(int[] array) => ArrayHelper.ReturnArray(array);
		internal static void ReleaseArray(Array array) => ArrayHelper.ReturnArray(array);
		internal static Array ResizeArray(Array array, int length) => ArrayHelper.Resize(array, length);

		/// <summary>
		/// See <see cref="ArrayHelper.Insert"/>.
		/// </summary>
		internal static Array Insert(Array array, int length, int index, int count) => ArrayHelper.Insert(array, length, index, count);

		/// <summary>
		/// See <see cref="ArrayHelper.MoveItem"/>.
		/// </summary>
		internal static void MoveItem(Array array, int target, int source) => ArrayHelper.MoveItem(array, target, source);

		/// <summary>
		/// See <see cref="ArrayHelper.RemoveRange"/>.
		/// </summary>
		internal static void RemoveRange(Array array, int length, int start, int count) => ArrayHelper.RemoveRange(array, length, start, count);

		/// <summary>
		/// See <see cref="ArrayHelper.RemoveIndices"/>.
		/// </summary>
		internal static void RemoveIndices(Array array, int length, int[] indices, int count) => ArrayHelper.RemoveIndices(array, length, indices, count);
		internal static void CopyArray(Array source, int sourceIndex, Array destination, int destinationIndex, int length) => ArrayHelper.CopyArray(source, sourceIndex, destination, destinationIndex, length);
		internal static IIndexedCollection Wrap(Array array, Type type) => ArrayHelper.CreateIndexedCollection(array, type);
		internal static IIndexedCollection Wrap(Array array, TypeCode typeCode) => ArrayHelper.CreateIndexedCollection(array, array.GetType().GetElementType());
		internal static IIndexedCollection CreateCollection(Array array, Type type, ImportSettings settings) => ArrayHelper.CreateIndexedCollection(array, type, settings);

		#endregion

		#region Types and values

		internal static bool TypesEqual(Type type, Type other) => type == other;

		/// <summary>
		/// Whether an array of elementType can hold an item of itemType.
		/// </summary>
		internal static bool IsCompatibleType(Type elementType, Type itemType) => elementType.IsAssignableFrom(itemType);
		internal static bool IsInstanceOf(object value, ColumnBase column) => column.elementType.IsInstanceOfType(value);

		/// <summary>
		/// Converts value to the column's type with the invariant culture and sets converted.
		/// DBNull, the value of an empty cell, stays as it is. A value that cannot be converted
		/// throws when throwOnError is set, and otherwise comes back unchanged with converted left
		/// as it was.
		/// </summary>
		internal static object ChangeType(object value, ColumnBase column, bool throwOnError, ref bool converted)
		{
			if (IsInstanceOf(value, column) || Convert.IsDBNull(value))
			{
				converted = true;
				return value;
			}
			try
			{
				value = Convert.ChangeType(value, column.elementType, InvariantCulture);
				converted = true;
			}
			catch (Exception exception) when (!throwOnError && !IsCritical(exception))
			{
			}
			return value;
		}

		/// <summary>
		/// A content type is kept in four bits of flags from unit on, one bit a type: the bit
		/// unit shifted left by its value; Text is kept as no bits at all.
		/// </summary>
		internal static ContentType GetContentType(int flags, int unit)
		{
			int stored = flags / unit & 15;
			for (int value = 0; value < 4; value++)
			{
				if (stored == 1 << value)
					return (ContentType)value;
			}
			return ContentType.Text;
		}

		/// <summary>
		/// Stores the content type as <see cref="GetContentType"/> reads it and returns whether
		/// flags changed.
		/// </summary>
		/// <exception cref="InvalidEnumArgumentException"><paramref name="value"/> is not a content type.</exception>
		internal static bool SetContentType(ref int flags, ContentType value, int unit)
		{
			CheckEnum(value, "value");
			int stored = value == ContentType.Text ? 0 : 1 << (int)value;
			int result = flags & ~(15 * unit) | stored * unit;
			if (result == flags)
				return false;
			flags = result;
			return true;
		}

		#endregion

		#region Exceptions and permissions

		/// <summary>
		/// Whether an exception must be rethrown rather than handled: one that leaves the process
		/// or the runtime in doubt, or that shows a programming error.
		/// </summary>
		internal static bool IsCritical(Exception exception)
		{
			return exception is NullReferenceException || exception is StackOverflowException
				|| exception is OutOfMemoryException || exception is ThreadAbortException
				|| exception is IndexOutOfRangeException || exception is AccessViolationException;
		}

		internal static bool IsCriticalException(Exception exception) => IsCritical(exception);
		internal static SecurityPermission UnmanagedCodePermission() => ArrayHelper.GetUnmanagedCodePermission();
		internal static SecurityPermission GetUnmanagedCodePermission() => ArrayHelper.GetUnmanagedCodePermission();

		#endregion
	}
}
