using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using App.WinForms.Internal;

namespace Almelix.WinForms.Data {
	/// <summary>
	///  Iterates over the elements in a read-only collection.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public sealed class ColumnFilterEnumerator : IEnumerator<ColumnFilter> {
		/// <summary>
		/// The enumerator reads the live collection, so changes made during enumeration are seen
		/// and not detected.
		/// </summary>
		private ColumnFilterCollection _col;
		private int _index;

		internal ColumnFilterEnumerator(ColumnFilterCollection col) {
			_col = col;
			// -1 marks "before the first element", and Current throws until MoveNext has been
			// called.
			_index = -1;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object IEnumerator.Current {
			get { return Current; }
		}

		/// <summary>
		///  Releases the resources used by the <see cref='ColumnFilterEnumerator'/>.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Dispose() {}

		ColumnFilter IEnumerator<ColumnFilter>.Current {
			get { return Current; }
		}

		/// <summary>
		///  Gets the current column filter in the enumerated collection.
		/// </summary>
		/// <value>
		///  The current column filter.
		/// </value>
		/// <exception cref="InvalidOperationException">
		///  The enumerator has not started enumerating the collection, or it reached the end of the collection.
		/// </exception>
		public ColumnFilter Current {
			get {
				if (_index == -1) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationNotStartedMsg));
				}
				// Count marks "past the end", which MoveNext never goes beyond.
				if (_index == _col.Count) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationEndedMsg));
				}
				return _col[_index];
			}
		}

		/// <summary>
		///  Advances the enumerator to the next column filter of the collection.
		/// </summary>
		/// <value>
		///  <b>true</b> if the enumerator was successfully advanced to the next element; <b>false</b> if the enumerator has
		///  passed the end of the collection.
		/// </value>
		public bool MoveNext() {
			// Once the index reaches Count it stays there, so repeated calls keep returning false.
			if (_index < _col.Count) {
				_index++;
				return _index < _col.Count;
			} else {
				return false;
			}
		}

		/// <summary>
		///  Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		public void Reset() {
			_index = -1;
		}
	}
}
