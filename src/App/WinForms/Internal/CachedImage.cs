namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;

	/// <summary>
	/// A rendered theme part kept in the shared image cache, which disposes it with its bitmap.
	/// </summary>
	internal class CachedImage : IDisposable
	{
		private readonly Bitmap image;

		internal CachedImage(Bitmap image)
		{
			this.image = image;
		}

		internal Bitmap GetImage()
		{
			return this.image;
		}

		/// <summary>
		/// Draws the whole image into the bounds. A negative width, as the right-to-left callers
		/// pass, draws it mirrored.
		/// </summary>
		internal virtual void Draw(Graphics graphics, Rectangle bounds)
		{
			graphics.DrawImage(this.image, bounds, 0, 0, this.image.Width, this.image.Height, GraphicsUnit.Pixel);
		}

		public void Dispose()
		{
			this.image.Dispose();
		}
	}
}
