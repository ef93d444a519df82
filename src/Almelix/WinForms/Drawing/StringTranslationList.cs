namespace Almelix.WinForms.Drawing {
	using App.WinForms.Internal;
	using Almelix.WinForms.Data;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Globalization;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Text;

	/// <summary>
	/// Represents a collection of <see cref="string"/> objects.
	/// </summary>
	[Serializable]
	[Editor(typeof(StringTranslationEditor), typeof(UITypeEditor))]
	public sealed class StringTranslationList : TranslationList, ICloneable, IEnumerable<string>, ISerializable {
		#region Constructors

		/// <summary>
		/// Creates a new instance of the <see cref="StringTranslationList"/> class.
		/// </summary>
		public StringTranslationList() {
		}

		/// <summary>
		/// Creates a new instance of the <see cref="StringTranslationList"/> class.
		/// </summary>
		public StringTranslationList(CompareOptions stringCompareOptions) : base(
			stringCompareOptions, ArgumentGuard.DefaultCulture) {
		}

		/// <summary>
		/// Creates a new instance of the <see cref="StringTranslationList"/> class.
		/// </summary>
		public StringTranslationList(CompareOptions stringCompareOptions, CultureInfo stringCompareCultureInfo)
			: base(stringCompareOptions, stringCompareCultureInfo) {
		}
		#endregion

		/// <summary>
		/// Adds an item to the <see cref="StringTranslationList"/>.
		/// </summary>
		/// <param name="key">The string associated to this key will be used in localization.</param>
		/// <param name="item">The string to render.</param>
		/// <returns>The position into which the new element was inserted.</returns>
		public int Add(string key, string item) {
			return this.Add(new TranslationListItem(key, item));
		}

		#region ICloneable, IEnumerable<string> Members

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object ICloneable.Clone() {
			return this.Clone();
		}
		/// <summary>
		/// Creates a new <see cref="StringTranslationList"/> instance with the same contents of this collection.
		/// </summary>
		/// <returns>A new <b>StringTranslationList</b>.</returns>
		public StringTranslationList Clone() {
			// The clone compares its keys as this list does; the strings themselves are shared,
			// because strings are immutable.
			var collection = new StringTranslationList(this.compareOptions,
				this.compareInfo == null ? null : CultureInfo.GetCultureInfo(this.compareInfo.Name));
			var last = this.itemCount - 1;
			for (var i = 0; i <= last; i++) {
				collection.Add(this.GetKey(i), this[i]);
			}
			return collection;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IEnumerator IEnumerable.GetEnumerator() {
			return new StringTranslationListEnumerator(this);
		}
		IEnumerator<string> IEnumerable<string>.GetEnumerator() {
			return new StringTranslationListEnumerator(this);
		}

		/// <summary>
		/// Returns an enumerator which can be used to iterate over the elements in this collection. 
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator GetEnumerator() {
			// This public overload returns the non-generic IEnumerator, so a foreach over this
			// type gives object items.
			return new StringTranslationListEnumerator(this);
		}

		#endregion

		/// <summary>
		/// Gets the string at the specified position.
		/// </summary>
		public string this[int index] {
			get {
				return this.GetItem(index) as string;
			}
		}

		/// <summary>
		/// Gets the string associated with the specified key.
		/// </summary>
		public string this[string key] {
			get {
				return this.GetItem(key) as string;
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override string ToString() {
			return "StringTranslationList";
		}

		#region Serialization

		/// <summary>
		/// The format is an Int32 count, then a key string and a value string for each item. The
		/// reading constructor must read them in the same order.
		/// </summary>
		internal byte[] ToBytes() {
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms, Encoding.Unicode);
			w.Write(this.itemCount);
			if (this.itemCount > 0) {
				var items = this.items;
				var last = this.itemCount - 1;
				for (var i = 0; i <= last; i++) {
					w.Write(items[i].Key);
					// BinaryWriter.Write(string) throws on null, so every item must hold a
					// non-null string.
					w.Write(items[i].Item as string);
				}
			}
			return ms.ToArray();
		}
		internal StringTranslationList(byte[] bytes) {
			var ms = new MemoryStream(bytes);
			var r = new BinaryReader(ms, Encoding.Unicode);
			this.itemCount = r.ReadInt32();
			if (this.itemCount > 0) {
				var items = new TranslationListItem[this.itemCount];
				var last = this.itemCount - 1;
				for (var i = 0; i <= last; i++) {
					// Arguments are evaluated left to right, so the first ReadString is the key
					// and the second is the value.
					items[i] = new TranslationListItem(r.ReadString(), r.ReadString());
				}
				this.items = items;
			}
		}
		private StringTranslationList(SerializationInfo info, StreamingContext context)
			: this((byte[])info.GetValue("Data", typeof(byte[]))) {
		}
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("Data", this.ToBytes());
		}
		#endregion

		internal string FindString(string compareValue) {
			var index = this.IndexOf(compareValue);
			// Returns null when the key is not found.
			if (index == -1) {
				return null;
			}
			return this.GetItem(index) as string;
		}
	}

	/// <summary>
	/// Provides functionality for enumerating the items in a <see cref="StringTranslationList"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public sealed class StringTranslationListEnumerator : IEnumerator<string> {
		private int position;
		private readonly StringTranslationList collection;

		internal StringTranslationListEnumerator(StringTranslationList translationList) {
			collection = translationList;
			this.position = -1;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object IEnumerator.Current {
			get {
				return this.Current;
			}
		}
		/// <summary>
		/// Permits a class to clean up resources before garbage collection. Currently is empty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Dispose() {
			// do nothing
		}

		string IEnumerator<string>.Current {
			get {
				return this.Current;
			}
		}
		/// <summary>
		/// Gets the current string.
		/// </summary>
		public string Current {
			get {
				if (this.position == -1) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationNotStartedMsg));
				}
				// After the end the position stays at itemCount, so Current throws until Reset is
				// called.
				if (this.position == this.collection.itemCount) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationEndedMsg));
				}
				return this.collection[this.position];
			}
		}
		/// <summary>
		/// Gets the key of the current string.
		/// </summary>
		public string Key {
			get {
				if (this.position == -1) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationNotStartedMsg));
				}
				if (this.position == this.collection.itemCount) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationEndedMsg));
				}
				return this.collection.GetKey(this.position);
			}
		}
		/// <summary>
		/// Advances the enumerator to the next item in the collection.
		/// </summary>
		/// <returns><b>true</b> if the enumerator was successfully advanced to the next element; <b>false</b> if the enumerator has passed the end of the collection.</returns>
		public bool MoveNext() {
			// The position stops at itemCount, so MoveNext stays false after the end.
			if (this.position < this.collection.itemCount) {
				this.position++;
				return this.position < this.collection.itemCount;
			}
			return false;
		}
		/// <summary>
		/// Sets the enumerator to its initial position.
		/// </summary>
		public void Reset() {
			this.position = -1;
		}
	}
}
#pragma warning restore 1591
