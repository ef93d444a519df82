using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using App.WinForms.Internal;

namespace Almelix.WinForms.Data {
	/// <summary>
	///  A collection of column filters.
	/// </summary>
	public sealed class ColumnFilterCollection : CollectionBase, IEnumerable<ColumnFilter> {
		/// <summary>
		///  Initializes a new instance of the <see cref='ColumnFilterCollection'/> class.
		/// </summary>
		public ColumnFilterCollection() {}

		/// <summary>
		///  Adds <b>value</b> to the end of the collection.
		/// </summary>
		/// <value>
		///  The column filter to add.
		/// </value>
		public int Add(ColumnFilter value) {
			// Nulls are refused so every element can be cast to ColumnFilter and used without null
			// checks.
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			// The list allows duplicates, and the same filter can be added more than once.
			return InnerList.Add(value);
		}

		/// <summary>
		///  Gets a value indicating whether the collection contains a specified column filter.
		/// </summary>
		/// <seealso cref="IndexOf"/>
		/// <param name='value'>
		///  The column filter to locate in the collection.
		/// </param>
		/// <value>
		///  <b>true</b> if the collection contains the <b>value</b> parameter given; otherwise, <b>false</b>.
		/// </value>
		public bool Contains(ColumnFilter value) {
			// Null is never stored, so a null lookup answers false without searching.
			if (value == null) {
				return false;
			}
			return InnerList.Contains(value);
		}

		/// <summary>
		///  Copies the entire collection to a compatible one-dimensional array.
		/// </summary>
		/// <value>
		///  The target array.
		/// </value>
		/// <param name='index'>
		///  The first column filter to be copied.
		/// </param>
		public void CopyTo(ColumnFilter[] array, int index) {
			// The underlying list's CopyTo throws for a null array or for too little room from
			// index onward.
			InnerList.CopyTo(array, index);
		}

		/// <summary>
		///  Gets the index of a specified column filter in the collection,  if it is in the list.
		/// </summary>
		/// <seealso cref="Contains"/>
		/// <param name='value'>
		///  The column to locate in the collection.
		/// </param>
		/// <value>
		///  The zero-based index of the column filter <b>value</b> parameter, or -1 if it is not found.
		/// </value>
		public int IndexOf(ColumnFilter value) {
			if (value == null) {
				return -1;
			}
			// Returns the first occurrence. ColumnFilter does not override Equals, so matching is
			// by reference.
			return InnerList.IndexOf(value);
		}

		/// <summary>
		///  Inserts an element into the collection at the specified position.
		/// </summary>
		/// <param name='index'>
		///  The zero-based index at which <b>value</b> should be inserted.
		/// </param>
		/// <param name='value'>
		///  The column filter to insert.
		/// </param>
		public void Insert(int index, ColumnFilter value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			// An out-of-range index is reported against the name "value" rather than "index".
			try {
				InnerList.Insert(index, value);
			} catch (ArgumentOutOfRangeException) {
				throw new ArgumentOutOfRangeException("value");
			}
		}

		/// <summary>
		///  Removes a column filter from the collection. This uses reference equality.
		/// </summary>
		/// <param name='value'>
		///  The column filter to remove from the collection.
		/// </param>
		public void Remove(ColumnFilter value) {
			// Only the first matching occurrence is removed, and a missing filter throws instead
			// of being ignored.
			int index = IndexOf(value);
			if (index == -1) {
				throw new ArgumentOutOfRangeException("value", ImageResources.GetString(ResourceKeys.ItemNotFoundMsg));
			}
			RemoveAt(index);
		}

		/// <summary>
		///  Gets an element of the collection.
		/// </summary>
		/// <param name='index'>
		///  The zero-based index of the element in the list to get or set.
		/// </param>
		/// <value>
		///  The column filter at the specified index.
		/// </value>
		public ColumnFilter this[int index] {
			get {
				// The range is checked here so callers get ArgumentOutOfRangeException with the
				// parameter name "index".
				if ((index < 0) || (index >= Count)) {
					throw new ArgumentOutOfRangeException("index");
				}
				return (ColumnFilter)InnerList[index];
			}
			set {
				// The setter checks only the value and leaves index bounds to the underlying list.
				ArgumentGuard.CheckArg(value, "value");
				InnerList[index] = value;
			}
		}

		/// <summary>
		///  Copies the entire collection to a new array.
		/// </summary>
		/// <returns>
		///  A Copy of the collection as an array.
		/// </returns>
		public ColumnFilter[] ToArray() {
			int count = Count;
			ColumnFilter[] array = new ColumnFilter[count];
			// An empty collection skips the copy and returns a zero-length array, never null.
			if (count > 0) {
				CopyTo(array, 0);
			}
			return array;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IEnumerator IEnumerable.GetEnumerator() {
			// All three enumerators are the same type, so foreach over the concrete type avoids
			// the interface calls.
			return new ColumnFilterEnumerator(this);
		}

		IEnumerator<ColumnFilter> IEnumerable<ColumnFilter>.GetEnumerator() {
			return new ColumnFilterEnumerator(this);
		}

		/// <summary>
		///  Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>
		///  An enumerator for the entire collection.
		/// </returns>
		public ColumnFilterEnumerator GetEnumerator() {
			return new ColumnFilterEnumerator(this);
		}
	}
}
