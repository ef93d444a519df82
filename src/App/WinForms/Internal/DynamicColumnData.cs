using System;
using Almelix.WinForms.Data;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Column whose values live in an ISimpleColumnDataSource; rows are read, written, inserted and
	/// removed through the source.
	/// </summary>
	internal sealed class DynamicColumnData : ColumnBase {
		private readonly ISimpleColumnDataSource source;

		internal DynamicColumnData(Type type, int count, ISimpleColumnDataSource source) : base(type, count) {
			this.source = source;
			if (source.AllowDBNull) {
				flags |= 1;
			}
		}

		internal override DataMode GetDataMode() {
			return DataMode.Dynamic;
		}

		public override object GetValue(int index) {
			return source.GetItem(index);
		}

		public override string GetString(int index, string nullText) {
			return source.GetString(index, nullText);
		}

		internal override void SetValue(int index, object value) {
			source.SetItem(index, value);
		}

		/// <summary>
		/// Clears count rows from start; rows below the mapped count are addressed through the
		/// layout.
		/// </summary>
		internal override void AssignRows(int start, int count, ISpanLayout layout) {
			if (start >= layout.GetMappedCount()) {
				source.Clear(start, count);
				return;
			}
			for (int index = start; index < start + count; ++index) {
				source.Clear(((IOffsetProvider)layout).GetOffset(index), 1);
			}
		}

		internal override void SetLength(int length) {
			source.SetRows(length);
			base.SetLength(length);
		}

		internal override void SetPair(int index, int count) {
			source.InsertRowsAt(index, count);
			base.SetLength(length + count);
		}

		internal override void RemoveRange(int totalLength, int start, int count) {
			source.RemoveRowsAt(totalLength, start, count);
		}

		/// <summary>
		/// Removes the rows at the ascending indices, last first, so the earlier indices stay
		/// valid.
		/// </summary>
		internal override void RemoveIndices(int totalLength, int[] indices, int count) {
			for (int index = count - 1; index >= 0; --index) {
				source.RemoveRowsAt(totalLength, indices[index], 1);
				--totalLength;
			}
		}
	}
}
