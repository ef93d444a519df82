/*
 * Turns a row's value into an Image that can be drawn and measured. An Image is returned as is, a
 * byte array or Icon is converted into an image this object keeps, and a TranslationListItem is
 * unwrapped to its Item. LoadImage does the work, and the measure methods call it, read one
 * dimension, then call Reset to dispose what was kept. At most one converted image is held at a
 * time, so a later LoadImage call can dispose an image returned earlier.
 */
using System;

using System.Drawing;

namespace App.WinForms.Internal
{
	/// <summary>
	/// ImageParser extended version to retrieve image from Object returned by overriden GetItemValue method of ListControls.
    /// </summary>
	sealed class ImageLoader : App.WinForms.Internal.DefaultItemSource
	{
        /// <summary>
        /// Bitmap made from an Icon row value; this object owns it and Reset disposes it.
        /// </summary>
        System.Drawing.Bitmap iconBitmap;
        /// <summary>
        /// Built from a byte-array row value; LoadImage returns its Picture, and Reset disposes it.
        /// </summary>
        EmbeddedImage embeddedImage;
        readonly IRowSource rowSource;

        internal ImageLoader( App.WinForms.Internal.IRowSource GridControl )
        {
            this.rowSource = GridControl;
        }

        /// <summary>
        /// Disposes and clears whichever converted image is held; Images taken straight from the
        /// row source are never stored here, so they are left alone.
        /// </summary>
        internal override void Reset()
        {
            if(this.iconBitmap != null)
            {
                this.iconBitmap.Dispose();
                this.iconBitmap= null;
            }
            if(this.embeddedImage != null)
            {
                this.embeddedImage.Dispose();
                this.embeddedImage= null;
            }
        }

        internal override int MeasureHeight(int row, App.WinForms.Internal.TextMetrics metrics)
        {
            Image image = this.LoadImage(row);
            if (image == null)
                return 0;

            int height = App.WinForms.Internal.PaintHelpers.GetImageHeight(image);
            // The converted image is not needed once its height has been read.
            this.Reset();
            return height;
        }

        internal override int MeasureWidth(int row, App.WinForms.Internal.TextMetrics metrics)
        {
            Image image = this.LoadImage(row);
            if (image == null)
                return 0;

            int width = App.WinForms.Internal.PaintHelpers.GetImageWidth(image);
            this.Reset();
            return width;
        }

        internal override Image LoadImage(int row)
        {
            Object obj = this.rowSource.GetRowValue(row);
            if (obj == null)
                return null;

            Image img = obj as Image;
            if (img != null)
                return img;

            //Check if it is what we expect to have
            byte[] bytes = obj as byte[];
            if (bytes != null)
            {
                // Releases the previous converted image so only one is ever held.
                this.Reset();
                this.embeddedImage = new App.WinForms.Internal.EmbeddedImage(bytes);
                return this.embeddedImage.Picture;
            }

            Icon icon = obj as Icon;
            if (icon != null)
            {
                this.Reset();
                this.iconBitmap = icon.ToBitmap();
                return this.iconBitmap;
            }

            //Check if we use models from business logic layer
            if(obj is Almelix.WinForms.Data.TranslationListItem)
            {
                img = ((Almelix.WinForms.Data.TranslationListItem)obj).Item as Image;
                if(img != null)
                    return img;
            }

            //We can not GetItemImage
            return null;
        }
	}
}
