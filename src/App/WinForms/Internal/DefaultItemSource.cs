/*
 * Base for per-row item sources with do-nothing defaults: zero width and height, Indeterminate
 * check state, no image, null text and an empty dump. Subclasses override only what they supply,
 * and GetImage and Release forward to the virtual LoadImage and Reset, so overrides are reached
 * through them as well.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace App.WinForms.Internal
{
	internal abstract class DefaultItemSource : IDumpWriter
	{
		internal DefaultItemSource()
		{
		}
		internal virtual void Reset()
		{
		}
		internal virtual int MeasureWidth(int row, TextMetrics metrics)
		{
			return 0;
		}
		internal virtual int MeasureHeight(int row, TextMetrics metrics)
		{
			return 0;
		}
		internal virtual CheckState GetCheckState(int row)
		{
			return CheckState.Indeterminate;
		}
		internal virtual Image LoadImage(int row)
		{
			return null;
		}
		/// <summary>
		/// The same picture as LoadImage.
		/// </summary>
		internal Image GetImage(int row)
		{
			return this.LoadImage(row);
		}
		/// <summary>
		/// The same as Reset.
		/// </summary>
		internal void Release()
		{
			this.Reset();
		}
		public virtual string GetText(int row)
		{
			return null;
		}
		public virtual void WriteDump(int row, TextWriter writer)
		{
		}
	}
}
