using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Turns an image into PNG bytes and back, for the images kept in an ImageTranslationList.
	/// </summary>
	internal static class ImageSerializer
	{
		internal static byte[] Serialize(Image image)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// The image reads from its stream for as long as it lives, so the stream is left open.
		/// </summary>
		internal static Image Deserialize(byte[] bytes)
		{
			return Image.FromStream(new MemoryStream(bytes));
		}
	}
}
