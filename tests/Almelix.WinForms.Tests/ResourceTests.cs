using System;
using System.Drawing;
using App.WinForms.Internal;
using Xunit;

namespace Almelix.WinForms.Tests
{
	public class ResourceTests
	{
		[Fact]
		public void EveryResourceKeyHasItsTextAndFormatsTakeTheirArguments()
		{
			foreach (ResourceKeys key in Enum.GetValues(typeof(ResourceKeys)))
			{
				// The key name is used as the failure message, which shows which key has no text.
				Assert.False(string.IsNullOrEmpty(ImageResources.GetString(key)), key.ToString());
			}
			// The format has to place both of its arguments.
			string cell = string.Format(ImageResources.GetString(ResourceKeys.accName_Cell), "Name", "3");
			Assert.Contains("Name", cell);
			Assert.Contains("3", cell);
		}

		[Fact]
		public void EachImageKeyLoadsItsBitmapOnce()
		{
			Bitmap list = ImageResources.GetBitmap(ImageKeys.ListIcon);
			Assert.Equal(new Size(16, 16), list.Size);
			// Both keys must return the same Bitmap instance, not two separate loads.
			Assert.Same(list, ImageResources.GetBitmap(ImageKeys.m));

			Assert.NotSame(ImageResources.GetBitmap(ImageKeys.ShowHideHorizontal), ImageResources.GetBitmap(ImageKeys.ShowHideVertical));
		}
	}
}
