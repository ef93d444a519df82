namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.IO;

	/// <summary>
	/// Encapsulates an image that was loaded from a byte array.
	/// </summary>
	internal sealed class EmbeddedImage : IDisposable
	{
		/// <summary>
		/// Constructor; instances of this class are always created from
		/// image data, so there is no parameterless constructor.
		/// </summary>
		/// <param name="rawValue">An array of bytes that encodes the image</param>
		internal EmbeddedImage(byte[] rawValue)
		{
			try
			{
				// Data longer than 78 bytes that starts with bytes 21 and 28 is first read as a
				// picture starting after a 78-byte header.
				if (rawValue.Length > 78 && rawValue[0] == 21 && rawValue[1] == 28)
				{
					try
					{
						this.underlyingStream = new MemoryStream(rawValue, 78, checked(rawValue.Length - 78));
						this.loadedImage = Image.FromStream(this.underlyingStream);
					}
					catch (ArgumentException)
					{
						// If the header form fails to load, the state is cleared so the whole
						// array is tried as a plain image below.
						this.Release();
					}
				}
				if (this.loadedImage == null)
				{
					// The stream stays open for the life of the image, since GDI+ images read from
					// their source stream while they are in use.
					this.underlyingStream = new MemoryStream(rawValue);
					this.loadedImage = Image.FromStream(this.underlyingStream);
				}
			}
			catch (ArgumentException)
			{
				// Unreadable data leaves Picture null instead of throwing.
				this.Release();
			}
		}

		/// <summary>
		/// Releases the underlying stream and image
		/// </summary>
		public void Dispose()
		{
			this.Release();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Provide accessor to the underlying image
		/// </summary>
		internal Image Picture
		{
			get { return this.loadedImage; }
		}

		/// <summary>
		/// Releases the image and its underlying stream.
		/// </summary>
		private void Release()
		{
			if (this.loadedImage != null)
			{
				this.loadedImage.Dispose();
				this.loadedImage = null;
			}
			if (this.underlyingStream != null)
			{
				this.underlyingStream.Close();
				this.underlyingStream = null;
			}
		}

		private Image loadedImage = null;
		private Stream underlyingStream = null;
	}
}
