using System;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.ListControls;

namespace App.WinForms.Internal
{
	/// <summary>
	/// A scroll bar of the list: its parts laid out in bounds, its position between 0 and
	/// maxPosition, and the mapping between a point on the track and a position. The arrows are square, cut to
	/// half the bar when it is short, and the thumb is as long as the page is to the whole range.
	/// In right-to-left layout a horizontal bar runs from right to left: its first arrow stays on
	/// the left, and position 0 puts the thumb on the right.
	/// </summary>
	internal sealed class ListScrollBar
	{
		/// <summary>
		/// The highest position; MaxPosition and ScrollRange give the same value.
		/// </summary>
		internal readonly int maxPosition;

		private readonly Rectangle bounds;
		private readonly bool vertical;
		private readonly bool rightToLeft;
		private readonly int pageSize;
		private readonly int arrowLength;
		private int position;
		private int thumbStart;
		private int thumbLength;
		/// <summary>
		/// Distance from the start of the thumb to the point where the thumb was grabbed.
		/// </summary>
		private int grip;

		internal ListScrollBar(ThemeManager theme, ref Rectangle bounds, bool vertical, bool rightToLeft, int pageSize, int maximum, int position)
		{
			this.bounds = bounds;
			this.vertical = vertical;
			this.rightToLeft = rightToLeft && !vertical;
			this.pageSize = pageSize;
			this.maxPosition = maximum;
			this.arrowLength = Math.Min(vertical ? theme.VerticalScrollBarWidth : theme.HorizontalScrollBarHeight, Length / 2);
			SetPosition(position);
		}

		internal Rectangle Bounds
		{
			get { return bounds; }
		}

		internal int MaxPosition
		{
			get { return maxPosition; }
		}

		internal int ScrollRange
		{
			get { return maxPosition; }
		}

		internal int GetPosition()
		{
			return position;
		}

		/// <summary>
		/// Sets the position and moves the thumb to it.
		/// </summary>
		internal void SetPosition(int position)
		{
			this.position = position;
			int track = Length - 2 * arrowLength;
			if (maxPosition <= 0 || track <= 0)
			{
				thumbStart = arrowLength;
				thumbLength = 0;
				return;
			}
			int minimum = vertical ? SystemInformation.VerticalScrollBarThumbHeight : SystemInformation.HorizontalScrollBarThumbWidth;
			thumbLength = Math.Min(track, Math.Max(minimum, (int)((long)track * pageSize / ((long)maxPosition + pageSize))));
			int offset = (int)((long)(track - thumbLength) * position / maxPosition);
			thumbStart = arrowLength + (rightToLeft ? track - thumbLength - offset : offset);
		}

		internal void BeginThumbTrack(Point point)
		{
			grip = Coordinate(point) - thumbStart;
		}

		/// <summary>
		/// Position that puts the thumb, grabbed where BeginThumbTrack found it, under the point.
		/// </summary>
		internal int GetThumbPosition(Point point)
		{
			int free = Length - 2 * arrowLength - thumbLength;
			if (free <= 0)
			{
				return 0;
			}
			int offset = Math.Max(0, Math.Min(free, Coordinate(point) - grip - arrowLength));
			if (rightToLeft)
			{
				offset = free - offset;
			}
			return (int)(((long)offset * maxPosition + free / 2) / free);
		}

		internal ListElement ElementFromPoint(Point point)
		{
			if (!bounds.Contains(point))
			{
				return ListElement.None;
			}
			for (ListElement element = ListElement.ScrollArrow1; element <= ListElement.ScrollArrow2; element++)
			{
				if (ElementToRectangle(element).Contains(point))
				{
					return element;
				}
			}
			return ListElement.None;
		}

		internal Rectangle GetElementBounds(ListElement element)
		{
			return ElementToRectangle(element);
		}

		/// <summary>
		/// Bounds of a part of the bar; empty for a part the bar does not show.
		/// </summary>
		internal Rectangle ElementToRectangle(ListElement element)
		{
			int length = Length;
			switch (element)
			{
				case ListElement.ScrollArrow1:
					return Part(0, arrowLength);
				case ListElement.ScrollArrow2:
					return Part(length - arrowLength, arrowLength);
				case ListElement.ScrollThumb:
					return Part(thumbStart, thumbLength);
				case ListElement.ScrollTrack1:
					return Part(arrowLength, thumbStart - arrowLength);
				case ListElement.ScrollTrack2:
					return Part(thumbStart + thumbLength, length - arrowLength - thumbStart - thumbLength);
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Arguments to draw the parts of the bar that lie in clip. A part is hot under the mouse
		/// and pressed while the mouse is pressed on it; the thumb stays pressed while it is
		/// dragged. Every part is disabled when there is nothing to scroll.
		/// </summary>
		internal DrawScrollBarArgs CreateDrawArgs(PaintManager paintManager, Graphics graphics, ref Rectangle clip, ref ListHitTest hot, ref ListHitTest pressed)
		{
			ScrollBarElements elements = ScrollBarElements.None;
			ScrollBarElements element = ScrollBarElements.Arrow1;
			for (ListElement part = ListElement.ScrollArrow1; part <= ListElement.ScrollArrow2; part++)
			{
				if (ElementToRectangle(part).IntersectsWith(clip))
				{
					elements |= element;
				}
				element = (ScrollBarElements)((int)element << 1);
			}
			bool disabled = maxPosition <= 0 || paintManager.elementStateValue == ElementState.Disabled;
			return new DrawScrollBarArgs(paintManager, graphics, bounds, vertical,
				ElementToRectangle(ListElement.ScrollArrow1), ElementToRectangle(ListElement.ScrollArrow2), ElementToRectangle(ListElement.ScrollThumb),
				ElementToRectangle(ListElement.ScrollTrack1), ElementToRectangle(ListElement.ScrollTrack2), elements,
				GetState(ListElement.ScrollArrow1, disabled, ref hot, ref pressed), GetState(ListElement.ScrollArrow2, disabled, ref hot, ref pressed),
				GetState(ListElement.ScrollThumb, disabled, ref hot, ref pressed), GetState(ListElement.ScrollTrack1, disabled, ref hot, ref pressed),
				GetState(ListElement.ScrollTrack2, disabled, ref hot, ref pressed));
		}

		private ElementState GetState(ListElement part, bool disabled, ref ListHitTest hot, ref ListHitTest pressed)
		{
			if (disabled)
			{
				return ElementState.Disabled;
			}
			ListRegion region = vertical ? ListRegion.VScroll : ListRegion.HScroll;
			if (part == ListElement.ScrollThumb && pressed.HitRegion == region && pressed.ElementKind == part)
			{
				return ElementState.Pressed;
			}
			if (hot.HitRegion == region && hot.ElementKind == part)
			{
				if (pressed.HitRegion == ListRegion.None)
				{
					return ElementState.Hot;
				}
				if (pressed == hot)
				{
					return ElementState.Pressed;
				}
			}
			return ElementState.Normal;
		}

		private int Length
		{
			get { return vertical ? bounds.Height : bounds.Width; }
		}

		private int Coordinate(Point point)
		{
			return vertical ? point.Y - bounds.Y : point.X - bounds.X;
		}

		/// <summary>
		/// The part of the bar from start along its length.
		/// </summary>
		private Rectangle Part(int start, int length)
		{
			if (length <= 0)
			{
				return Rectangle.Empty;
			}
			if (vertical)
			{
				return new Rectangle(bounds.X, bounds.Y + start, bounds.Width, length);
			}
			return new Rectangle(bounds.X + start, bounds.Y, length, bounds.Height);
		}
	}
}
