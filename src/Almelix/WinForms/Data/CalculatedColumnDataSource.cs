using System;

using App.WinForms.Internal;

namespace Almelix.WinForms.Data {
	/// <summary>
	///  A data source that supplies calculated values. The values are sequentially incremented integers, based on the
	///  data row number.
	/// </summary>
	public sealed class CalculatedColumnDataSource : ISimpleColumnDataSource {
		/// <summary>
		/// Never zero: both constructors guarantee a nonzero increment, which CompareItems relies
		/// on for its direction.
		/// </summary>
		private readonly long _increment;
		private readonly long _seed;

		/// <summary>
		///  Initializes a new instance of the <see cref='CalculatedColumnDataSource'/> class. The calculated values -- the
		///  resulting row numbers -- start with a value of 1 and are incremented by 1.
		/// </summary>
		public CalculatedColumnDataSource() {
			// The default sequence is 1, 2, 3 and so on, starting at data row 0.
			_increment = 1;
			_seed = 1;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref='CalculatedColumnDataSource'/> class. The calculated values have
		///  a seed of <b>seed</b> and are incremented by <b>increment</b>. <b>increment</b> can be positive or negative,
		///  but must be nonzero.
		/// </summary>
		public CalculatedColumnDataSource(long seed, long increment) {
			// A zero increment would give every row the same value and leave the sort order
			// undefined, so it is rejected up front.
			if (increment == 0) {
				throw new ArgumentException(ImageResources.GetString(ResourceKeys.IncrementMsg));
			}

			_increment = increment;
			_seed = seed;
		}

		/// <summary>
		///  The amount each calculated value is incremented by. Must be nonzero.
		/// </summary>
		public long Increment {
			get { return _increment; }
		}

		/// <summary>
		///  The seed for the first calculated value.
		/// </summary>
		public long Seed {
			get { return _seed; }
		}

		/// <summary>
		/// Every row has a computed value, so DBNull is never produced.
		/// </summary>
		public bool AllowDBNull {
			get { return false; }
		}

		/// <summary>
		/// Values are derived from the row number and cannot be stored, so every mutating member
		/// throws.
		/// </summary>
		public void Clear(int dataRow, int count) {
			throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
		}

		/// <summary>
		/// Values rise or fall strictly with the row number, so rows are compared by index and no
		/// value is computed. A negative increment reverses the order.
		/// </summary>
		public int CompareItems(int dataRow1, int dataRow2) {
			if (dataRow1 == dataRow2) {
				return 0;
			}

			if (_increment > 0) {
				return (dataRow1 < dataRow2) ? -1 : 1;
			} else {
				return (dataRow1 < dataRow2) ? 1 : -1;
			}
		}

		public Type DataType {
			get { return typeof(long); }
		}

		public object GetItem(int dataRow) {
			// Value = seed + row * increment. For example, seed 10 and increment -2 give 4 at row
			// 3. The checked arithmetic throws OverflowException instead of wrapping.
			return checked(_seed + (dataRow * _increment));
		}

		public string GetString(int dataRow, string nullText) {
			// Computed the same way as GetItem. nullText is unused because the value is never
			// null.
			return (checked(_seed + (dataRow * _increment))).ToString(ArgumentGuard.Culture);
		}

		public void InsertRowsAt(int dataRow, int count) {
			throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
		}

		public bool IsReadOnly {
			get { return true; }
		}

		public void MoveRow(int newIndex, int oldIndex) {
			throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
		}

		public bool RequireTemporaryCaching {
			get { return false; }
		}

		public void RemoveRowsAt(int currentRows, int dataRow, int count) {
			throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
		}

		public void SetItem(int dataRow, object value) {
			throw new NotSupportedException(ImageResources.GetString(ResourceKeys.MethodNotSupportedMsg));
		}

		/// <summary>
		/// The row count does not affect the values, which are pure functions of the row index.
		/// </summary>
		public void SetRows(int rows) {
			// Nothing to do
		}

		public bool SupportsCompareItems {
			get { return true; }
		}
	}
}
