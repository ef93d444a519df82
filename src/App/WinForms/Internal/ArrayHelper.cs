using System;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Array storage for the row vectors and columns. Rented arrays are new, zeroed and exactly as
	/// long as asked for; an array handed back is left to the garbage collector, so an array still
	/// referenced after it was handed back stays valid.
	/// </summary>
	internal static class ArrayHelper
	{
		private static readonly SecurityPermission unmanagedCode = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);

		internal static IFormatProvider FormatCulture => CultureInfo.CurrentCulture;
		internal static decimal DecimalZero => 0m;
		internal static SecurityPermission GetUnmanagedCodePermission() => unmanagedCode;

		/// <summary>
		/// The clear argument may be false when the caller overwrites every element; a new array
		/// is zeroed either way.
		/// </summary>
		internal static int[] RentArray(int length, bool clear) => new int[length];
		internal static int[] RentArray(int length) => new int[length];
		internal static int[] Rent(int length, bool clear) => new int[length];
		internal static Array CreateArray(Type type, int length) => Array.CreateInstance(type, length);
		internal static void ReturnArray(Array array) { }
		internal static void Return(int[] array) { }
		internal static void Release(Array array) { }

		/// <summary>
		/// Clears the array's elements so it holds no references after its contents were copied
		/// elsewhere. A null array is left alone.
		/// </summary>
		internal static void ClearArray(Array array)
		{
			if (array != null)
				Array.Clear(array, 0, array.Length);
		}

		internal static void CopyArray(Array source, int sourceIndex, Array destination, int destinationIndex, int length) => Array.Copy(source, sourceIndex, destination, destinationIndex, length);

		/// <summary>
		/// Returns a copy of the array resized to length; elements beyond the old length are
		/// zero.
		/// </summary>
		internal static Array Resize(Array array, int length)
		{
			Array resized = Array.CreateInstance(array.GetType().GetElementType(), length);
			Array.Copy(array, 0, resized, 0, Math.Min(array.Length, length));
			return resized;
		}

		/// <summary>
		/// Returns a copy of the first length elements with a gap of count zeroed elements
		/// opened at index; for example, [a b c] with index 1 and count 2 gives [a 0 0 b c].
		/// </summary>
		internal static Array Insert(Array array, int length, int index, int count)
		{
			Array result = Array.CreateInstance(array.GetType().GetElementType(), checked(length + count));
			Array.Copy(array, 0, result, 0, index);
			Array.Copy(array, index, result, checked(index + count), checked(length - index));
			return result;
		}

		/// <summary>
		/// Moves the element at source to target; the elements in between slide one place
		/// toward source. For example, [a b c d] with target 0 and source 2 gives [c a b d].
		/// </summary>
		internal static void MoveItem(Array array, int target, int source)
		{
			object item = array.GetValue(source);
			if (source < target)
				Array.Copy(array, source + 1, array, source, target - source);
			else
				Array.Copy(array, target, array, target + 1, source - target);
			array.SetValue(item, target);
		}

		/// <summary>
		/// Removes count elements at start from the first length elements: the elements after
		/// them move down, and the freed slots at the end are zeroed.
		/// </summary>
		internal static void RemoveRange(Array array, int length, int start, int count)
		{
			Array.Copy(array, checked(start + count), array, start, checked(length - start - count));
			Array.Clear(array, checked(length - count), count);
		}

		/// <summary>
		/// Removes the elements at the first count positions of indices, which are sorted
		/// ascending, from the first length elements; the rest close up in order, and the freed
		/// slots at the end are zeroed.
		/// </summary>
		internal static void RemoveIndices(Array array, int length, int[] indices, int count)
		{
			int target = count > 0 ? indices[0] : length;
			for (int i = 0; i < count; i++)
			{
				int end = i + 1 < count ? indices[i + 1] : length;
				Array.Copy(array, indices[i] + 1, array, target, end - indices[i] - 1);
				target += end - indices[i] - 1;
			}
			Array.Clear(array, target, length - target);
		}

		internal static string FormatInt32(int value) => value.ToString(CultureInfo.InvariantCulture);
		internal static void WriteInt32(TextWriter writer, int value) => writer.Write(FormatInt32(value));

		/// <summary>
		/// Two digits of a day, month or hour from 10 on.
		/// </summary>
		internal static string GetTwoDigits(int value) => value.ToString("00", CultureInfo.InvariantCulture);
		internal static IIndexedCollection CreateIndexedCollection(Array array, Type type) => new IndexedArray(array, type, null);
		internal static IIndexedCollection CreateIndexedCollection(Array array, Type type, ImportSettings settings) => new IndexedArray(array, type, settings);

		/// <summary>
		/// Reads and writes an array's elements as objects, and parses text into them by the
		/// element type and the import settings.
		/// </summary>
		private sealed class IndexedArray : IIndexedCollection
		{
			private Array array;
			private readonly Type type;
			private readonly ImportSettings settings;

			internal IndexedArray(Array array, Type type, ImportSettings settings)
			{
				this.array = array;
				this.type = type;
				this.settings = settings;
			}

			public object GetValue(int index)
			{
				return this.array.GetValue(index);
			}

			public void SetValue(int index, object value)
			{
				this.array.SetValue(value, index);
			}

			/// <summary>
			/// Dates use the settings' exact format when one is given; numbers use the settings'
			/// number style when one is set. Anything else converts with the settings' culture,
			/// and a null culture means the current one.
			/// </summary>
			public void SetText(int index, string text)
			{
				ImportSettings settings = this.settings;
				TypeCode code = Type.GetTypeCode(this.type);
				object value;
				if (settings != null && code == TypeCode.DateTime)
				{
					if (settings.dateTimeFormat != null)
						value = DateTime.ParseExact(text, settings.dateTimeFormat, settings.culture, settings.dateTimeStyle);
					else
						value = DateTime.Parse(text, settings.culture, settings.dateTimeStyle);
				}
				else if (settings != null && settings.numberStyle != NumberStyles.None && code >= TypeCode.SByte && code <= TypeCode.Decimal)
				{
					if (code == TypeCode.Single || code == TypeCode.Double)
						value = Convert.ChangeType(double.Parse(text, settings.numberStyle, settings.culture), this.type, settings.culture);
					else
						value = Convert.ChangeType(decimal.Parse(text, settings.numberStyle, settings.culture), this.type, settings.culture);
				}
				else
					value = Convert.ChangeType(text, this.type, settings == null ? null : settings.culture);
				this.array.SetValue(value, index);
			}

			public void CopyFrom(Array array)
			{
				this.array = array;
			}
		}
	}
}
