using System;
using System.Collections.Generic;
using System.Globalization;

namespace App.WinForms.Internal
	{
	/// <summary>
	/// Base of the cursors over a typed array of row values. The search value is the one given to
	/// Add, or, when a key array is given, the key at the current index, which h moves on. An
	/// array handed over by SetArray belongs to the cursor and goes back to the pool on Reset.
	/// </summary>
	internal abstract class ArrayComparer : IRowBuffer
		{
		private Array	Owned;

		protected int	Current;


		internal void SetArray (Array values)
			{
			this.Owned = values;
			}


		public void Reset()
			{
			if (this.Owned != null)
				{
				ArgumentGuard.ReleaseArray (this.Owned);
				this.Owned = null;
				}
			}


		public abstract int CompareRows (int leftRow, int rightRow);

		public abstract int CompareToSearchValue (int row);

		public abstract void SetSearchValue (object value);


		public void MoveToKeyAfter (int index)
			{
			this.Current = index + 1;
			}
		}


	/// <summary>
	/// Compares the elements of a T array, with the results clamped to -1..1. A search value of
	/// another type than T leaves the search value as it was.
	/// </summary>
	internal abstract class TypedArrayComparer<T> : ArrayComparer
		{
		private readonly T[]	Values;
		private readonly T[]	Keys;

		private T		Key;


		protected TypedArrayComparer (T[] values, T[] keys)
			{
			this.Values = values;
			this.Keys = keys;
			}


		protected virtual int Compare (T left, T right)
			{
			return Comparer<T>.Default.Compare (left, right);
			}


		public override int CompareRows (int leftRow, int rightRow)
			{
			return Math.Sign (this.Compare (this.Values[leftRow], this.Values[rightRow]));
			}


		public override int CompareToSearchValue (int row)
			{
			T	key = this.Keys == null ? this.Key : this.Keys[this.Current];

			return Math.Sign (this.Compare (key, this.Values[row]));
			}


		public override void SetSearchValue (object value)
			{
			if (value is T)
				{
				this.Key = (T) value;
				}
			}
		}


	internal sealed class BooleanComparer : TypedArrayComparer<bool>
		{
		internal BooleanComparer (bool[] values, bool[] keys) : base (values, keys)
			{
			}
		}


	internal sealed class ByteComparer : TypedArrayComparer<byte>
		{
		internal ByteComparer (byte[] values, byte[] keys) : base (values, keys)
			{
			}
		}


	internal sealed class DateTimeComparer : TypedArrayComparer<DateTime>
		{
		internal DateTimeComparer (DateTime[] values, DateTime[] keys) : base (values, keys)
			{
			}
		}


	internal sealed class DecimalComparer : TypedArrayComparer<decimal>
		{
		internal DecimalComparer (decimal[] values, decimal[] keys) : base (values, keys)
			{
			}
		}


	/// <summary>
	/// NaN sorts before every other value, as double.CompareTo orders it.
	/// </summary>
	internal sealed class DoubleComparer : TypedArrayComparer<double>
		{
		internal DoubleComparer (double[] values, double[] keys) : base (values, keys)
			{
			}
		}


	internal sealed class Int16Comparer : TypedArrayComparer<short>
		{
		internal Int16Comparer (short[] values, short[] keys) : base (values, keys)
			{
			}
		}


	internal sealed class Int32Comparer : TypedArrayComparer<int>
		{
		internal Int32Comparer (int[] values, int[] keys) : base (values, keys)
			{
			}
		}


	internal sealed class Int64Comparer : TypedArrayComparer<long>
		{
		internal Int64Comparer (long[] values, long[] keys) : base (values, keys)
			{
			}

		internal Int64Comparer (long[] values) : base (values, null)
			{
			}
		}


	internal sealed class SingleComparer : TypedArrayComparer<float>
		{
		internal SingleComparer (float[] values, float[] keys) : base (values, keys)
			{
			}
		}


	/// <summary>
	/// Ordinal order; null sorts before any string.
	/// </summary>
	internal sealed class OrdinalStringComparer : TypedArrayComparer<string>
		{
		internal OrdinalStringComparer (string[] values, string[] keys) : base (values, keys)
			{
			}

		protected override int Compare (string left, string right)
			{
			return string.CompareOrdinal (left, right);
			}
		}


	/// <summary>
	/// The culture's order under the given options; null sorts before any string.
	/// </summary>
	internal sealed class CultureStringComparer : TypedArrayComparer<string>
		{
		private readonly CompareInfo		Comparer;
		private readonly CompareOptions	Options;


		internal CultureStringComparer (string[] values, string[] keys, CompareOptions options, CultureInfo culture) : base (values, keys)
			{
			// With no culture supplied, the same default as CultureStringCellComparer is used.
			if (culture == null)
				{
				culture = ArgumentGuard.InvariantCulture;
				}

			this.Comparer = culture.CompareInfo;
			this.Options = options;
			}

		protected override int Compare (string left, string right)
			{
			return this.Comparer.Compare (left, right, this.Options);
			}
		}
	}
