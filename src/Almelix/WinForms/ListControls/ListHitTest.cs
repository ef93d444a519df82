/*
 * An immutable record of what a point in a list control hit: a region, an element kind, a column
 * and row index, and two rectangles. Constructors that take no column or row set both to -1 and,
 * when given no rectangles, leave them empty. Equality and hashing use only region, element,
 * column and row. GetElementStates treats this value as the mouse position and compares it with a
 * pressed hit to pick the state of a column, row, cell and element being drawn. ToString leaves
 * out column and row while they are -1.
 */
using System.ComponentModel;
using System.Drawing;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
	[ImmutableObject(true)]
	public struct ListHitTest
	{
		internal readonly int MouseColumn;
		internal readonly int MouseRowIndex;
		internal readonly ListElement ElementKind;
		internal readonly Rectangle ElementBounds;
		internal readonly Rectangle ElementRectangle;
		internal readonly ListRegion HitRegion;
		
		internal ListHitTest (ListRegion region)
		{
			// A column or row of -1 means none was hit. ToString and GetElementStates rely on
			// this.
			this.MouseColumn = -1;
			this.MouseRowIndex = -1;
			this.ElementKind = ListElement.None;
			this.ElementBounds = Rectangle.Empty;
			this.ElementRectangle = Rectangle.Empty;
			this.HitRegion = region;
		}

		/// <summary>
		/// Column and row stay -1, so two hits made here compare by region and element only.
		/// </summary>
		internal ListHitTest (ListRegion region, ListElement element, Rectangle elementBounds, Rectangle elementRectangle)
		{
			this.MouseColumn = -1;
			this.MouseRowIndex = -1;
			this.ElementKind = element;
			this.ElementBounds = elementBounds;
			this.ElementRectangle = elementRectangle;
			this.HitRegion = region;
		}

		internal ListHitTest (ListRegion region, ListElement element, int mouseCol, int mouseRow, Rectangle elementBounds, Rectangle elementRectangle)
		{
			this.MouseColumn = mouseCol;
			this.MouseRowIndex = mouseRow;
			this.ElementKind = element;
			this.ElementBounds = elementBounds;
			this.ElementRectangle = elementRectangle;
			this.HitRegion = region;
		}
		
		public ListElement Element {
			get {
				return this.ElementKind;
			}
		}

		// The same fields under the names the row manager, the combo and the accessibles use.
		internal ListRegion region { get { return this.HitRegion; } }
		internal int col { get { return this.MouseColumn; } }
		internal int Column { get { return this.MouseColumn; } }
		internal int ColumnIndex { get { return this.MouseColumn; } }
		internal int index { get { return this.MouseRowIndex; } }
		internal int Row { get { return this.MouseRowIndex; } }
		internal int RowIndex { get { return this.MouseRowIndex; } }
		internal Rectangle Bounds { get { return this.ElementBounds; } }

		/// <summary>
		/// No extra hit information is recorded, so a hit never carries extra flags.
		/// </summary>
		internal ListHitTestExFlags extraFlags { get { return ListHitTestExFlags.None; } }

		/// <summary>
		/// The rectangles take no part in equality: two hits in the same region, element, column
		/// and row are equal even when their bounds differ.
		/// </summary>
		public static bool operator== (ListHitTest item1, ListHitTest item2)
		{
			if (item1.HitRegion == item2.HitRegion && item1.ElementKind == item2.ElementKind && item1.MouseColumn == item2.MouseColumn && item1.MouseRowIndex == item2.MouseRowIndex) {
				return true;
			}
			return false;
		}

		public static bool operator!= (ListHitTest item1, ListHitTest item2)
		{
			if (item1.HitRegion != item2.HitRegion || item1.ElementKind != item2.ElementKind || item1.MouseColumn != item2.MouseColumn || item1.MouseRowIndex != item2.MouseRowIndex) {
				return true;
			}
			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Equals (object obj)
		{
			return obj is ListHitTest && this == (ListHitTest)obj;
		}
		
		/// <summary>
		/// Mixes the same four fields that == compares, so values that compare equal hash equal;
		/// unchecked lets the multiply-by-31 chain wrap instead of throwing on overflow.
		/// </summary>
		public override int GetHashCode ()
		{
			unchecked {
				int hash = this.HitRegion.GetHashCode ();
				hash = hash * 31 + this.ElementKind.GetHashCode ();
				hash = hash * 31 + this.MouseColumn;
				hash = hash * 31 + this.MouseRowIndex;
				return hash;
			}
		}

		public int MouseCol {
			get {
				return this.MouseColumn;
			}
		}

		public int MouseRow {
			get {
				return this.MouseRowIndex;
			}
		}

		public ListRegion Region {
			get {
				return this.HitRegion;
			}
		}

		/// <summary>
		/// Has no condition beyond the region check, so any hit in a row, header or scrollbar
		/// region counts as valid, whatever its column or row.
		/// </summary>
		internal bool IsValid ()
		{
			return this.IsRowOrScrollbarRegion ();
		}

		internal bool IsRowOrScrollbarRegion ()
		{
			switch (this.HitRegion) {
			case ListRegion.GroupHeaderRow:
			case ListRegion.HeaderRow:
			case ListRegion.HScroll:
			case ListRegion.ListRows:
			case ListRegion.VScroll:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// All four states start as Disabled or Normal and change only when this hit lies in the
		/// region being drawn; the callers' own values are always overwritten.
		/// </summary>
		internal void GetElementStates (ListRegion region, bool disabled, int column, int row, ListHitTest pressed, ref ElementState columnState, ref ElementState rowState, ref ElementState cellState, ref ElementState elementState)
		{
			if (disabled) {
				columnState = ElementState.Disabled;
				rowState = ElementState.Disabled;
				cellState = ElementState.Disabled;
				elementState = ElementState.Disabled;
			} else {
				columnState = ElementState.Normal;
				rowState = ElementState.Normal;
				cellState = ElementState.Normal;
				elementState = ElementState.Normal;
				if (this.HitRegion == region) {
					// With no press in progress (pressed region None), hovering marks a matching
					// column or row Hot.
					if (pressed.HitRegion == ListRegion.None) {
						if (this.MouseColumn == column) {
							columnState = ElementState.Hot;
						}
						if (this.MouseRowIndex == row) {
							rowState = ElementState.Hot;
						}
					} else if (this.HitRegion == pressed.HitRegion) {
						// A press shows only while the mouse and the press agree: pressed on
						// column 2, then moved to column 3, column 2 goes back to Normal.
						if (this.MouseColumn == column && pressed.MouseColumn == column) {
							columnState = ElementState.Pressed;
						}
						if (this.MouseRowIndex == row && pressed.MouseRowIndex == row) {
							rowState = ElementState.Pressed;
						}
					}
					// For content or no element, the cell takes a state only when column and row
					// agree, e.g. column Hot but row Normal leaves the cell Normal.
					if ((this.ElementKind == ListElement.Content || this.ElementKind == ListElement.None)
						&& (pressed.ElementKind == ListElement.Content || pressed.ElementKind == ListElement.None)) {
						if (columnState == rowState) {
							cellState = columnState;
						}
					} else if (this.MouseColumn == column && this.MouseRowIndex == row) {
						if (pressed.HitRegion == ListRegion.None) {
							elementState = ElementState.Hot;
						} else if (pressed == this) {
							elementState = ElementState.Pressed;
						}
					}
				}
			}
		}
		
		public override string ToString ()
		{
			// Row -1 with column 2 prints "Col=2" and no row; once the row is set, both print, so
			// a row with column -1 shows "Col=-1".
			if (this.MouseRowIndex == -1) {
				if (this.MouseColumn == -1) {
					object[] values = new object[] { this.HitRegion, this.ElementKind };
					return string.Format(ArgumentGuard.InvariantCulture, "Region={0}, Element={1}", values);
				} else {
					object[] values = new object[] { this.HitRegion, this.ElementKind, ArgumentGuard.FormatInt32(this.MouseColumn) };
					return string.Format(ArgumentGuard.InvariantCulture, "Region={0}, Element={1}, Col={2}", values);
				}
			} else {
				object[] values = new object[] { this.HitRegion, this.ElementKind, ArgumentGuard.FormatInt32(this.MouseColumn), ArgumentGuard.FormatInt32(this.MouseRowIndex) };
				return string.Format(ArgumentGuard.InvariantCulture, "Region={0}, Element={1}, Col={2}, Row={3}", values);
			}
		}
	}
}
