namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;

	/// <summary>
	/// A theme part drawn at any size by its sizing margins: the corners keep their size, the
	/// edges and the centre are stretched, or tiled when the theme asks for tiling.
	/// </summary>
	internal sealed class ThemedImage : CachedImage
	{
		private readonly bool stretch;
		private readonly int leftWidth;
		private readonly int topHeight;
		private readonly int rightWidth;
		private readonly int bottomHeight;

		internal ThemedImage(Bitmap image, bool stretch, int leftWidth, int topHeight, int rightWidth, int bottomHeight)
			: base(image)
		{
			this.stretch = stretch;
			this.leftWidth = leftWidth;
			this.topHeight = topHeight;
			this.rightWidth = rightWidth;
			this.bottomHeight = bottomHeight;
		}

		internal override void Draw(Graphics graphics, Rectangle bounds)
		{
			Bitmap image = GetImage();
			GraphicsState state = null;
			// A negative width asks for a mirrored image: the slices are laid out in the positive
			// rectangle under a transform that mirrors it in place.
			if (bounds.Width < 0)
			{
				bounds = new Rectangle(bounds.Right, bounds.Y, -bounds.Width, bounds.Height);
				state = graphics.Save();
				graphics.TranslateTransform(bounds.Left + bounds.Right, 0);
				graphics.ScaleTransform(-1, 1);
			}
			// Margins larger than the bounds or the image are cut down so the slices never overlap.
			int left = Math.Min(this.leftWidth, Math.Min(bounds.Width, image.Width) / 2);
			int right = Math.Min(this.rightWidth, Math.Min(bounds.Width, image.Width) - left);
			int top = Math.Min(this.topHeight, Math.Min(bounds.Height, image.Height) / 2);
			int bottom = Math.Min(this.bottomHeight, Math.Min(bounds.Height, image.Height) - top);
			int[] sourceX = { 0, left, image.Width - right, image.Width };
			int[] sourceY = { 0, top, image.Height - bottom, image.Height };
			int[] targetX = { bounds.Left, bounds.Left + left, bounds.Right - right, bounds.Right };
			int[] targetY = { bounds.Top, bounds.Top + top, bounds.Bottom - bottom, bounds.Bottom };
			using (ImageAttributes attributes = new ImageAttributes())
			{
				// Flipped wrapping keeps stretched slices from blending in pixels past their edges.
				attributes.SetWrapMode(WrapMode.TileFlipXY);
				for (int row = 0; row < 3; row++)
				{
					for (int column = 0; column < 3; column++)
					{
						Rectangle source = Rectangle.FromLTRB(sourceX[column], sourceY[row], sourceX[column + 1], sourceY[row + 1]);
						Rectangle target = Rectangle.FromLTRB(targetX[column], targetY[row], targetX[column + 1], targetY[row + 1]);
						if (source.Width > 0 && source.Height > 0)
						{
							// Corners are never scaled; only edges and centre follow the sizing mode.
							DrawSlice(graphics, image, source, target, attributes, this.stretch || (row != 1 && column != 1));
						}
					}
				}
			}
			if (state != null)
			{
				graphics.Restore(state);
			}
		}

		/// <summary>
		/// Draws one slice stretched to its target, or repeated at its own size across it, the
		/// last tile of each row and column cut to what is left.
		/// </summary>
		private static void DrawSlice(Graphics graphics, Bitmap image, Rectangle source, Rectangle target, ImageAttributes attributes, bool stretch)
		{
			int stepX = stretch ? target.Width : source.Width;
			int stepY = stretch ? target.Height : source.Height;
			for (int y = target.Top; y < target.Bottom; y += stepY)
			{
				for (int x = target.Left; x < target.Right; x += stepX)
				{
					int width = Math.Min(stepX, target.Right - x);
					int height = Math.Min(stepY, target.Bottom - y);
					graphics.DrawImage(image, new Rectangle(x, y, width, height), source.X, source.Y,
						stretch ? source.Width : width, stretch ? source.Height : height, GraphicsUnit.Pixel, attributes);
				}
			}
		}
	}
}
