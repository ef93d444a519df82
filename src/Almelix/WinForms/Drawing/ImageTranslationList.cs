#pragma warning disable 1591
namespace Almelix.WinForms.Drawing {
	using App.WinForms.Internal;
	using Almelix.WinForms.Data;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Globalization;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Text;

	/// <summary>
	/// Represents a collection of <see cref="Image"/> objects.
	/// </summary>
	[Serializable]
	[Editor(typeof(ImageTranslationEditor), typeof(UITypeEditor))]
	public sealed class ImageTranslationList : TranslationList, ICloneable, IEnumerable<Image>, ISerializable {
		/// <summary>
		/// Creates a new instance of the <see cref="ImageTranslationList"/> class.
		/// </summary>
		public ImageTranslationList() {
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ImageTranslationList"/> class.
		/// </summary>
		public ImageTranslationList(CompareOptions stringCompareOptions) :
			base(stringCompareOptions, ArgumentGuard.DefaultCulture) {
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ImageTranslationList"/> class.
		/// </summary>
		public ImageTranslationList(CompareOptions stringCompareOptions, CultureInfo stringCompareCultureInfo) :
			base(stringCompareOptions, stringCompareCultureInfo) {
		}

		/// <summary>
		/// Adds an item to the <see cref="ImageTranslationList"/>.
		/// </summary>
		/// <param name="key">The string associated to this key will be used in localization.</param>
		/// <param name="item">The image to render.</param>
		/// <returns>The position into which the new element was inserted.</returns>
		public int Add(string key, Image item) {
			return this.Add(new TranslationListItem(key, item));
		}

		/// <summary>
		/// Removes all items from the <see cref="ImageTranslationList"/> and optionally disposes them.
		/// </summary>
		/// <param name="disposeImages">Specify <b>true</b>&#160;to also dispose of the images.</param>
		public void Clear(bool disposeImages) {
			// The count is checked first, so an empty list is left as it is and Clear is not
			// called.
			if (this.itemCount > 0) {
				if (disposeImages) {
					var last = this.itemCount - 1;
					for (var i = 0; i <= last; i++) {
						// The images are disposed before the list is cleared, because afterwards
						// they can no longer be reached by index.
						this[i].Dispose();
					}
				}
				Clear();
			}
		}

		#region ICloneable, IEnumerable<Image> Members

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		object ICloneable.Clone() {
			return this.Clone();
		}
		/// <summary>
		/// Creates a new <see cref="ImageTranslationList"/> instance with the same contents of this collection.
		/// </summary>
		/// <returns>A new <b>ImageTranslationList</b>.</returns>
		public ImageTranslationList Clone() {
			// The clone compares its keys with the compare options and culture of this list.
			var collection = new ImageTranslationList(this.compareOptions,
				this.compareInfo == null ? null : CultureInfo.GetCultureInfo(this.compareInfo.Name));
			var last = this.itemCount - 1;
			for (var i = 0; i <= last; i++) {
				// Each image is cloned, so the copy owns separate Image objects, and disposing one
				// list's images does not affect the other.
				collection.Add(this.GetKey(i), this[i].Clone() as Image);
			}
			return collection;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		IEnumerator IEnumerable.GetEnumerator() {
			return new ImageTranslationListEnumerator(this);
		}
		IEnumerator<Image> IEnumerable<Image>.GetEnumerator() {
			return new ImageTranslationListEnumerator(this);
		}

		/// <summary>
		/// Returns an enumerator which can be used to iterate over the elements in this collection. 
		/// </summary>
		/// <returns>The enumerator.</returns>
		public ImageTranslationListEnumerator GetEnumerator() {
			return new ImageTranslationListEnumerator(this);
		}

		#endregion

		/// <summary>
		/// Gets the image at the specified position.
		/// </summary>
		public Image this[int index] {
			get {
				return this.GetItem(index) as Image;
			}
		}

		/// <summary>
		/// Gets the image associated with the specified key.
		/// </summary>
		public Image this[string key] {
			get {
				return this.GetItem(key) as Image;
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override string ToString() {
			return "ImageTranslationList";
		}

		#region Serialization

		/// <summary>
		/// The format is an Int32 count, then for each item a length-prefixed key string, an Int32
		/// byte length and the image bytes. The reading constructor must follow the same order.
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
					// The length is written first so the reader knows how many bytes belong to
					// this image.
					var bytes = ImageSerializer.Serialize(items[i].Item as Image);
					var len = bytes.Length;
					w.Write(len);
					w.Write(bytes, 0, len);
				}
			}
			return ms.ToArray();
		}
		/// <summary>
		/// Reads the layout written by ToBytes. With a count of 0 or less, no items array is
		/// created.
		/// </summary>
		internal ImageTranslationList(byte[] bytes) {
			var ms = new MemoryStream(bytes);
			var r = new BinaryReader(ms, Encoding.Unicode);
			this.itemCount = r.ReadInt32();
			if (this.itemCount > 0) {
				var items = new TranslationListItem[this.itemCount];
				var last = this.itemCount - 1;
				for (var i = 0; i <= last; i++) {
					var key = r.ReadString();
					var len = r.ReadInt32();
					// ReadBytes can return fewer bytes than asked for if the stream is short, and
					// that shorter array is passed on as it is.
					var itemBytes = r.ReadBytes(len);
					var item = ImageSerializer.Deserialize(itemBytes);
					items[i] = new TranslationListItem(key, item);
				}
				this.items = items;
			}
		}
		private ImageTranslationList(SerializationInfo info, StreamingContext context)
			: this((byte[])info.GetValue("Data", typeof(byte[]))) {
		}
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("Data", this.ToBytes());
		}

		#endregion

		internal Image FindImage(string compareValue) {
			var index = this.IndexOf(compareValue);
			// Returns null when the key is not found, rather than throwing.
			if (index == -1) {
				return null;
			}
			return this.GetItem(index) as Image;
		}
	}
	/// <summary>
	/// Provides functionality for enumerating the items in an <see cref="ImageTranslationList"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public sealed class ImageTranslationListEnumerator : IEnumerator<Image> {
		private int position;
		private readonly ImageTranslationList collection;

		internal ImageTranslationListEnumerator(ImageTranslationList translationList) {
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

		Image IEnumerator<Image>.Current {
			get {
				return this.Current;
			}
		}
		/// <summary>
		/// Gets the current image.
		/// </summary>
		public Image Current {
			get {
				if (this.position == -1) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationNotStartedMsg));
				}
				// Once MoveNext has passed the end, the position stays at itemCount, so Current
				// throws until Reset is called.
				if (this.position == this.collection.itemCount) {
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.EnumerationEndedMsg));
				}
				return this.collection[this.position];
			}
		}
		/// <summary>
		/// Gets the key of the current image.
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
			// The position stops at itemCount, so calling MoveNext again after the end keeps
			// returning false.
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
