/*
 * Holds the state behind a list control: per-row stores (check states, selection bits, row
 * heights, cached accessible rows), layout metrics, and a large set of options. Boolean options
 * live as bits in Flags, and other options live in a PropertyStore keyed by ComponentKey, where
 * each read supplies its default. Most setters first check that the value really changed, then ask
 * the owner to repaint, recompute metrics, redo layout or invalidate a region, depending on how
 * far the change reaches. When BindingMember or BoundMember is set, CurrentIndex and BoundCol read
 * as -1. Dispose detaches style handlers and the action button, then drops every reference, so the
 * manager cannot be used after it.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using Almelix.WinForms.Common;
	using Almelix.WinForms.Drawing;
	using Almelix.WinForms.ListControls;
	
	internal partial class ListRowManager
	{
		/// <summary>
		/// Each bit of Flags holds one option. 1 hides headers and 2 turns off user sorting, so
		/// both are stored inverted. 4 selects type-ahead find, 8 shows keyboard cues, 32
		/// alternating rows, 64 owner draw, 128 three-state check boxes, 1024 hides the focus
		/// rectangle, 2048 and 4096 the menu style, 8192 auto-size, 32768 read-only, and 262144,
		/// 524288 and 1048576 the resize mode.
		/// </summary>
		protected ListScrollBar HorizontalScrollBar;
		private ListControlBase owner;
		protected Timer RefreshTimer;
		protected ListScrollBar VerticalScrollBar;
		protected ListColumnCollection columnCollection;
		/// <summary>
		/// Null while the checked list is off. CheckedList tests for null, so the field itself is
		/// the on/off switch.
		/// </summary>
		private CheckStateStore checkStates;
		protected BitSet ActiveFilters;
		private CellStateSet rowHeights;
		/// <summary>
		/// Null in the None and One selection modes. In the multi modes it is a BitSet indexed by
		/// displayOrder offsets rather than raw row indexes.
		/// </summary>
		private BitSet Selection;
		protected ISpanLayout displayOrder;
		/// <summary>
		/// Created on first use by GetCachedItem, sized to rowCount at that moment.
		/// </summary>
		private ColumnViewCache objectCache;
		private ColumnViewCache rowCache;
		protected int Flags;
		protected int stateFlags;
		protected PropertyStore Properties;
		protected int rowCount;
		private DisplayStyle SelectedRowStyle;
		protected ListColumn BoundColumn;
		protected BindingMemberInfo BindingInfo;
		protected ListColumn BoundMemberColumn;
		protected BindingMemberInfo BoundMemberInfo;
		protected Rectangle ListBounds;
		private int DefaultRowHeight;
		private int GroupHeaderHeight;
		private int HeaderRowHeight;
		private int RowHeight;
		protected Rectangle GroupHeaderBounds;
		protected Rectangle ColumnHeaderBounds;
		protected ListHitTest HitTest;
		protected Rectangle HorizontalScrollBounds;
		protected Rectangle ClientArea;
		protected ListHitTest CurrentHitTest;
		protected Rectangle ItemBounds;
		protected Rectangle VerticalScrollBounds;
		private PixelSpan[] ColumnSpans;
		protected int[] ColumnWidths;
		private int[] SetStartColumns;
		private int[] RowSpans;
		private int[] RowOffsets;
		private int[] GroupColumnIndexes;
		protected int[] ItemIndexes;
		private bool[] VerticalColumns;
		private int requestedLeftOffset;
		private int leftColumnOffset;
		/// <summary>
		/// The field starts at 1, so the HighlightColor and HeaderLineStyle setters skip re-layout
		/// until a column set has more than one row.
		/// </summary>
		private int ColumnSetRows = 1;
		/// <summary>
		/// Fields that start at -1 mean no row, column or width has been chosen or computed yet.
		/// </summary>
		private int anchorIndex = -1;
		protected int selectedIndex = -1;
		private SelectionMode selectionMode = SelectionMode.One;
		private int ContentWidth = -1;
		private int requestedLeftColumn = -1;
		private int requestedTopRow = -1;
		private int lastVisibleRow = -1;
		private int leftColumn = -1;
		private int lastScrollableColumn = -1;
		private int lastTopRow = -1;
		private int firstScrollableColumn = -1;
		protected int firstShownRow = -1;
		private int lastVisibleColumn = -1;
		private int firstVisibleRow = -1;
	
		#region ListRowManager() constructor
		/// <summary>
		/// Starts with no filters, the identity display order, an empty column collection built
		/// over that order, and the system highlight colors for the selected row.
		/// </summary>
		internal ListRowManager(ListControlBase owner)
		{
			this.ActiveFilters = new BitSet(0);
			this.displayOrder = Defaults.Identity;
			this.owner = owner;
			this.CurrentHitTest = this.HitTest = new ListHitTest(ListRegion.None);
			this.Properties = new PropertyStore();
			SelectedRowStyle = new DisplayStyle(SystemColors.Highlight, SystemColors.HighlightText);
			this.columnCollection = new ListColumnCollection(owner, 0, displayOrder, true);
			// Attaches HandleStyleChanged to the new selected-row style. Passing null as the first
			// argument means no old style needs detaching.
			DisplayStyle.SetEventHandler(null, SelectedRowStyle, new EventHandler(this.HandleStyleChanged));
		}
		#endregion
	
		private void HandleStyleChanged(object sender, EventArgs e)
		{
			((ThemedControlBase)this.owner).Repaint();
		}
	
		/// <summary>
		/// Clears the field before stopping the timer, so a second call finds null and does
		/// nothing.
		/// </summary>
		protected void DisposeTimer()
		{
			Timer timer = this.RefreshTimer;
			if (timer != null)
			{
				this.RefreshTimer = null;
				timer.Enabled = false;
				timer.Tick -= new EventHandler(this.OnScrollTimerTick);
				timer.Dispose();
			}
		}
	
		#region [Dispose] Method
		/// <summary>
		/// Undoes what the constructor and the setters attached, in this order: timer, style
		/// handlers, action button and data source, column collection, then all references.
		/// </summary>
		internal virtual void Dispose()
		{
			this.DisposeTimer();

			// The handler the styles were given when they were set.
			EventHandler cfgChangeHandler = new EventHandler(this.HandleStyleChanged);
			// A new EventHandler over the same instance and method compares equal to the one
			// attached earlier, so it can remove that earlier handler.
			DisplayStyle.SetEventHandler(this.BaseStyle, null, cfgChangeHandler);
			DisplayStyle.SetEventHandler(this.SelectedStyle, null, cfgChangeHandler);
			DisplayStyle.SetEventHandler(this.FocusStyle, null, cfgChangeHandler);
			DisplayStyle.SetEventHandler(this.ErrorStyle, null, cfgChangeHandler);
			DisplayStyle.SetEventHandler(this.SelectedRowStyle, null, cfgChangeHandler);
			if (this.Properties != null)
			{
				// The button is removed from the store and its Click handler detached before it is
				// taken out of the owner's controls and disposed.
				Button pushButton = this.Properties.GetObject(ComponentKey.ActionButton) as Button;
				if (pushButton != null)
				{
					this.Properties.Remove(ComponentKey.ActionButton);
					pushButton.Click -= new EventHandler(this.owner.OnSettingsVerbClick);
					this.owner.SuspendLayout();
					this.owner.Controls.Remove(pushButton);
					pushButton.Dispose();
				}
				// Runs before Properties.Clear, so detaching the source can still read the stored
				// properties.
				this.DetachSource(false);
				this.Properties.Clear();
			}
			if (this.columnCollection != null)
			{
				this.columnCollection.Dispose();
				this.columnCollection = null;
			}
			this.checkStates = null;
			this.ActiveFilters = null;
			this.rowHeights = null;
			this.Selection = null;
			this.displayOrder = null;
			this.objectCache = null;
			this.rowCache = null;
			this.HorizontalScrollBar = null;
			this.owner = null;
			this.Properties = null;
			this.SelectedRowStyle = null;
			this.RefreshTimer = null;
			this.VerticalScrollBar = null;
			this.SetStartColumns = null;
			this.RowSpans = null;
			this.RowOffsets = null;
			this.ColumnWidths = null;
			this.GroupColumnIndexes = null;
			this.ItemIndexes = null;
			this.VerticalColumns = null;
			this.ColumnSpans = null;
		}
		#endregion
	
		#region GetCachedItem(ListAccessible, int) Method
		/// <summary>
		/// Builds each accessible row object once per index and returns the same object on later
		/// calls for that index.
		/// </summary>
		internal ListRowAccessible GetCachedItem(ListAccessible container, int index)
		{
			if (this.objectCache == null)
				this.objectCache = new ColumnViewCache(typeof(ListRowAccessible), rowCount, null);
			ListRowAccessible cell = ((ColumnBase)this.objectCache).GetValue(index) as ListRowAccessible;
			if (cell == null)
			{
				cell = new ListRowAccessible(container, index);
				this.objectCache.SetValue(index, cell);
			}
			return cell;
		}
		#endregion
	
		#region Flags mgmt
		#region HeadersVisible
		/// <summary>
		/// Bit 1 set means hidden, so headers show by default when Flags is 0.
		/// </summary>
		internal bool HeadersVisible
		{
			get { return (this.Flags & 1) == 0; }
			set
			{
				if (value)
					this.Flags &= ~1;
				else
					this.Flags |= 1;
			}
		}
		#endregion
	
		#region UserSortEnabled Property
		internal bool UserSortEnabled
		{
			get { return ((Flags & 2) == 0); }
			set
			{
				if (value)
				{
					this.Flags &= ~2;
				}
				else
				{
					this.Flags |= 2;
				}
			}
		}
		#endregion

		#region BackgroundImage
		internal Image BackgroundImage
		{
			get { return this.Properties.GetObject(ComponentKey.BackgroundImage) as Image; }
			set { this.Properties.SetObject(ComponentKey.BackgroundImage, value); }
		}
		#endregion

		#region RenderMode
		/// <summary>
		/// Repaints only when the mode actually changed and a background image exists for the mode
		/// to affect.
		/// </summary>
		internal ImageRenderMethod RenderMode
		{
			get { return (ImageRenderMethod)this.Properties.GetInt(ComponentKey.RenderMode); }
			set
			{
				if (this.Properties.SetEnum(ComponentKey.RenderMode, value) && this.BackgroundImage != null)
					((ThemedControlBase)this.owner).Repaint();
			}
		}
		#endregion
	
		#region HighlightColor
		internal Color HighlightColor
		{
			get { return Properties.GetColor(ComponentKey.HighlightColor, Color.Empty); }
			set
			{
				// Re-layout only when the color actually changed and the current state can show
				// it: more than one row per column set, at least one column, and shown rows.
				if (Properties.SetColor(ComponentKey.HighlightColor, value, Color.Empty) && this.ColumnSetRows > 1 && columnCollection.count > 0 && this.HasShownRows())
					((ThemedControlBase)this.owner).UpdateMetrics();
			}
		}
		#endregion
	
		#region HeaderLineStyle
		/// <summary>
		/// Read with a default of 2. Re-layout needs the same conditions as HighlightColor: a real
		/// change, more than one row per column set, at least one column, and shown rows.
		/// </summary>
		internal LineStyle HeaderLineStyle
		{
			get { return (LineStyle)this.Properties.GetInt(ComponentKey.HeaderLineStyle, 2); }
			set
			{
				if (Properties.SetEnum(ComponentKey.HeaderLineStyle, value, 2) && this.ColumnSetRows > 1 && columnCollection.count > 0 && this.HasShownRows())
					((ThemedControlBase)this.owner).UpdateMetrics();
			}
		}
		#endregion
	
		#region OwnerDraw
		internal bool OwnerDraw
		{
			get { return (this.Flags & 64) != 0; }
			set
			{
				if (value)
					this.Flags |= 64;
				else
					this.Flags &= ~64;
			}
		}
		#endregion

		#region HeaderFont
		internal Font HeaderFont
		{
			get { return this.Properties.GetObject(ComponentKey.HeaderFont) as Font; }
			set
			{
				// Re-layout only when the font changed, columns exist, GetColumnHeaders returns
				// true, and the group header height is not zero.
				if (this.Properties.SetObject(ComponentKey.HeaderFont, value) && columnCollection.count > 0 && this.GetColumnHeaders() && this.GetGroupHeaderHeight() != 0)
					((ThemedControlBase)this.owner).UpdateMetrics();
			}
		}
		#endregion

		#region ItemFont
		internal Font ItemFont
		{
			get { return this.Properties.GetObject(ComponentKey.ItemFont) as Font; }
			set
			{
				// Same as HeaderFont, except the test is on GetHeaderHeight rather than the group
				// header height.
				if (this.Properties.SetObject(ComponentKey.ItemFont, value) && columnCollection.count > 0 && this.GetColumnHeaders() && this.GetHeaderHeight() != 0)
					((ThemedControlBase)this.owner).UpdateMetrics();
			}
		}
		#endregion
	
		#region AlternatingRows
		internal bool AlternatingRows
		{
			get { return ((this.Flags & 32) != 0); }
			set
			{
				// Repaints only on an actual change, so setting the current value costs nothing.
				if (AlternatingRows != value)
				{
					if (value)
						this.Flags |= 32;
					else
						this.Flags &= ~32;
					((ThemedControlBase)this.owner).Repaint();
				}
			}
		}
		#endregion
	
		#region SelectionBackColor
		internal Color SelectionBackColor
		{
			get { return Properties.GetColor(ComponentKey.SelectionBackColor, Color.Empty); }
			set
			{
				// No re-layout while there are no columns or no shown rows. The new color is still
				// stored.
				if (Properties.SetColor(ComponentKey.SelectionBackColor, value, Color.Empty) && columnCollection.count > 0 && this.HasShownRows())
					((ThemedControlBase)this.owner).UpdateMetrics();
			}
		}
		#endregion
	
		#region CellLineStyle
		internal LineStyle CellLineStyle
		{
			get { return (LineStyle)this.Properties.GetInt(ComponentKey.CellLineStyle, 2); }
			set
			{
				if (Properties.SetEnum(ComponentKey.CellLineStyle, value, 2) && columnCollection.count > 0 && this.HasShownRows())
					((ThemedControlBase)this.owner).UpdateMetrics();
			}
		}
		#endregion

		#region MenuStyle
		internal MenuStyle MenuStyle
		{
			get
			{
				// Bit 2048 is tested first. If neither bit is set the style is OfficeXP. The
				// setter never leaves both bits set.
				if ((this.Flags & 2048) != 0)
					return MenuStyle.Office2003;
				if ((this.Flags & 4096) != 0)
					return MenuStyle.Office2007;
				else
					return MenuStyle.OfficeXP;
			}
			set
			{
				if (this.MenuStyle != value)
				{
					switch (value)
					{
						case MenuStyle.OfficeXP:
							this.Flags &= ~(2048 | 4096);
							break;
								
						case MenuStyle.Office2003:
							this.Flags &= ~4096;
							this.Flags |= 2048;
							break;
								
						case MenuStyle.Office2007:
							this.Flags &= ~2048;
							this.Flags |= 4096;
							break;
	
						default:
							throw new InvalidEnumArgumentException("value", (int)value, typeof(MenuStyle));
					}
				}
			}
		}
		#endregion

		#region ShowsFocusRectangle Property
		internal bool ShowsFocusRectangle
		{
			get { return ((this.Flags & 1024) == 0); }
			set
			{
				if (value)
					this.Flags &= ~1024;
				else
					this.Flags |= 1024;
			}
		}
	
		protected bool FocusRectEnabled()
		{
			return ((this.Flags & 1024) == 0);
		}
		#endregion
		#endregion
	
		#region Hit Testing
		/// <summary>
		/// Decides which of the old top and bottom hits need their hot state recomputed (calcTop,
		/// calcBottom) or only their grid lines redrawn (the WithGridLines flags).
		/// </summary>
		protected void ComputeHotStates(ref ListHitTest oldTopHit, ref ListHitTest oldBottomHit, ref bool calcTop, ref bool calcTopWithGridLines, ref bool focusCell,
			ref bool calcBottom, ref bool calcBottomWithGridLines, ref bool positionCell)
		{
			// With a selected style, both hits must fall in ListRows on the same row. Otherwise
			// both calc flags are cleared and the method returns early, and the grid line flags
			// stay as the caller passed them.
			if (this.SelectedStyle != null)
			{
				focusCell = (oldTopHit.region == ListRegion.ListRows);
				positionCell = (oldBottomHit.region == ListRegion.ListRows);
				if ((!focusCell) || (!positionCell) || (oldTopHit.index != oldBottomHit.index))
				{
					calcTop = calcBottom = false;
					return;
				}
			}

			// A row hit that carries extra flags on a column that is not interactive asks only for
			// a grid line redraw.
			if ((oldTopHit.region == ListRegion.ListRows) && (oldTopHit.extraFlags != ListHitTestExFlags.None) && (!this.IsInteractiveElement(oldTopHit.col, ListElement.None)))
			{
				calcTop = false;
				calcTopWithGridLines = true;
			}
			else
			{
				calcTop = this.IsInteractiveHit(ref oldTopHit);
			}
			if ((oldBottomHit.region == ListRegion.ListRows) && (oldBottomHit.extraFlags != ListHitTestExFlags.None) && (!this.IsInteractiveElement(oldBottomHit.col, ListElement.None)))
			{
				calcBottom = false;
				calcBottomWithGridLines = true;
			}
			else
			{
				calcBottom = this.IsInteractiveHit(ref oldBottomHit);
			}

			// A column with its own ItemHotStyle turns off the recompute for a hit on that column.
			if ((calcTop) || (calcBottom))
			{
				ListColumn col;
				if (calcTop)
				{
					col = columnCollection.columns[oldTopHit.col];
					if (col.ItemHotStyle != null)
						calcTop = false;
				}
				if (calcBottom)
				{
					col = columnCollection.columns[oldBottomHit.col];
					if (col.ItemHotStyle != null)
						calcBottom = false;
				}
			}
		}
		#endregion

		#region Binding member / CurrentIndex mgmt
		#region CurrentIndex Property
		/// <summary>
		/// Reads as -1 whenever BindingMember has text. Because the setter compares against this
		/// getter, setting -1 in that state does nothing.
		/// </summary>
		internal int CurrentIndex
		{
			get
			{
				if (ArgumentGuard.HasText(BindingInfo.BindingMember))
					return -1;
				return this.Properties.GetInt(ComponentKey.CurrentIndex);
			}
			set
			{
				if (this.CurrentIndex != value)
				{
					ArgumentGuard.EnsureIntInRangeOrDefault(value, "value");
					this.Properties.SetInt(ComponentKey.CurrentIndex, value);
					// Each real change clears the type-ahead text and invalidates the items
					// through ListIndexChanged.
					this.ListIndexChanged();
				}
			}
		}
		#endregion

		#region ListIndexChanged() Method
		protected virtual void ListIndexChanged()
		{
			this.ClearTypeAhead();
			this.InvalidateItems();
		}
		#endregion
		#endregion
	
		#region AutoFind
		#region AutoFindIndicator Property
		internal AutoFindIndicator AutoFindIndicator
		{
			get { return (AutoFindIndicator)this.Properties.GetInt(ComponentKey.AutoFindIndicator, 1); }
			set
			{
				if (this.Properties.SetEnum(ComponentKey.AutoFindIndicator, value, 1))
					this.InvalidateItems();
			}
		}
		#endregion

		#region BindingMember Property
		internal string BindingMember
		{
			get
			{
				if (ArgumentGuard.HasText(this.BindingInfo.BindingMember))
					return BindingInfo.BindingMember;
				else
					return null;
			}
			// On a real change, CurrentIndex is removed so it falls back to its default.
			// BindingInfo is stored before RebindBoundColumns runs, so the rebinding sees the new
			// member.
			set
			{
				BindingMemberInfo newInfo = new BindingMemberInfo(value);
				if (!newInfo.Equals(this.BindingInfo))
				{
					this.Properties.Remove(ComponentKey.CurrentIndex);
					this.BindingInfo = newInfo;
					this.ClearTypeAhead();
					this.RebindBoundColumns();
					this.OnBindingMemberChanged();
					this.InvalidateItems();
				}
			}
		}
		#endregion

		#region AutoFindMethod Property
		internal ListAutoFindMethod AutoFindMethod
		{
			get {
				if ((this.Flags & 4) != 0)
					return ListAutoFindMethod.TypeAhead;
				else
					return ListAutoFindMethod.Standard;
			}
			// Switching back to Standard also calls ResetIfPending. Switching to TypeAhead only
			// sets bit 4.
			set
			{
				if (this.AutoFindMethod != value)
				{
					switch (value)
					{
						case ListAutoFindMethod.TypeAhead:
							this.Flags |= 4;
							break;
						case ListAutoFindMethod.Standard:
							this.Flags &= ~4;
							this.ResetIfPending();
							break;
						default:
							throw new InvalidEnumArgumentException("value", (int)value, typeof(ListAutoFindMethod));
					}
				}
			}
		}
		#endregion
	
		#region AutoFindFlags Property
		internal AutoFindOptions AutoFindFlags
		{
			get { return (AutoFindOptions)this.Properties.GetInt(ComponentKey.AutoFindFlags, 0); }
			set { this.Properties.SetEnum(ComponentKey.AutoFindFlags, value, 0); }
		}
		#endregion
	
		#region MatchPrefix() Method
		/// <summary>
		/// Compares only the first criteria-length characters, ignoring case with the invariant
		/// culture. Example: criteria "ab" and s "Abc" return true with length 2. An s shorter than
		/// the criteria returns false with length 0.
		/// </summary>
		protected bool MatchPrefix(string s, ref int length)
		{
			string currentCriteria = this.Properties.GetString(ComponentKey.TypeAheadText);
			int criteriaLength = currentCriteria.Length;
			if (s.Length >= criteriaLength && String.Compare(s, 0, currentCriteria, 0, criteriaLength, true, ArgumentGuard.InvariantCulture) == 0)
			{
				length = criteriaLength;
				return true;
			}
			length = 0;
			return false;
		}
		#endregion

		#region GetItemEditor [virtual] Method
		/// <summary>
		/// Returns null when there are no rows or no columns, or when CurrentIndex is -1 with no
		/// AutoFindMember column, or not below the column count. With useCache set, text columns first try the string cache,
		/// starting at ItemIndexes[listIndex], or 0 when there is no index map.
		/// </summary>
		protected virtual IDumpWriter GetItemEditor(bool useCache)
		{
			ListColumnCollection columns = this.columnCollection;
			if (rowCount == 0 || columns.count == 0)
				return null;
			// Example: with CurrentIndex -1 and BoundColumn at index 3, the editor comes from
			// column 3, provided 3 is below the column count.
			int listIndex = this.CurrentIndex;
			// While AutoFindMember is set, CurrentIndex is -1 and the text comes from its column.
			if (listIndex == -1 && BoundColumn != null)
				listIndex = BoundColumn.Index;
			if (listIndex == -1 || listIndex >= columns.count)
				return null;
		
			IDumpWriter content = null;
			if (useCache)
			{
				switch (columns.columns[listIndex].ItemContentType)
				{
					case ContentType.StringTranslationList:
					case ContentType.Text:
						int startIndex = this.ItemIndexes == null ? 0 : this.ItemIndexes[listIndex];
						content = columns.columns[listIndex].FindStringCachedItem(startIndex, columns);
						break;
				}
			}
			// Falls back to ResolveItemContent when the cache was not asked for, the column is not
			// a text type, or the cache found nothing.
			if (content == null)
				content = columns.columns[listIndex].ResolveItemContent(useCache);
			return content;
		}
		#endregion
		#endregion

		protected virtual bool IsEditable
		{
			get { return true; }
		}

		#region CheckedList Property
		/// <summary>
		/// The checked list is on exactly when checkStates exists. Toggling it rebuilds the store at
		/// the current rowCount or discards it, and triggers a layout only while a checked list column
		/// is set.
		/// </summary>
		internal bool CheckedList
		{
			get { return this.checkStates != null; }
			set
			{
				if (this.CheckedList != value)
				{
					if (value)
					{
						this.checkStates = new CheckStateStore(rowCount);
					}
					else
					{
						this.checkStates.Clear();
						this.checkStates = null;
					}
					if (this.CheckedListCol != -1)
						((ThemedControlBase)this.owner).UpdateLayout();
				}
			}
		}
		#endregion

		#region CheckedListCol Property
		/// <summary>
		/// Stored under ComponentKey.HotRow with a default of -1, meaning no column. Layout is
		/// redone only while CheckedList is on, the same test in reverse of the CheckedList setter,
		/// so a layout happens only once both are set.
		/// </summary>
		internal int CheckedListCol
		{
			get { return this.Properties.GetInt(ComponentKey.HotRow, -1); }
			set
			{
				if (this.CheckedListCol != value)
				{
					ArgumentGuard.EnsureIntInRangeOrDefault(value, "value");
					this.Properties.SetInt(ComponentKey.HotRow, value, -1);
					if (this.CheckedList)
						((ThemedControlBase)this.owner).UpdateLayout();
				}
			}
		}
		#endregion

		#region ShowKeyboardCues Property
		internal bool ShowKeyboardCues
		{
			get { return ((this.Flags & 8) != 0); }
			set
			{
				if (value)
					this.Flags |= 8;
				else
					this.Flags &= ~8;
			}
		}
		#endregion
	
		#region PageSize
		internal int PageSize
		{ // negative value: no fixed page size
			// Only -1 or a positive value is accepted. Example: 0 and -5 throw, while -1 and 20
			// are stored.
			get { return this.Properties.GetInt(ComponentKey.PageSize, -1); }
			set
			{
				if (value < -1 || value == 0)
					throw new ArgumentOutOfRangeException("value", value, ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));
				this.Properties.SetInt(ComponentKey.PageSize, value, -1);
			}
		}
		#endregion
	
		#region AutoSize
		internal bool AutoSize
		{
			get { return ((this.Flags & 8192) != 0); }
			set
			{
				if (value)
					this.Flags |= 8192;
				else
					this.Flags &= ~8192;
			}
		}
		#endregion
	
		#region ReadOnly Property
		internal bool ReadOnly
		{
			get { return ((this.Flags & 32768) != 0); }
			set
			{
				if (value)
					this.Flags |= 32768;
				else
					this.Flags &= ~32768;
			}
		}
		#endregion

		#region SelectionMode Property
		internal SelectionMode SelectionMode
		{
			get { return this.selectionMode; }
			set
			{
				// The three outcome flags choose one notification after the switch. None with a
				// row selected reports both SelectedIndex and SelectedRows.
				if (this.selectionMode != value)
				{
					bool selectionCleared = false;
					bool pluralItemsCleared = false;
					switch (value)
					{
						case SelectionMode.None:
							if (this.Selection != null)
							{
								this.Selection.Clear();
								this.Selection = null;
							}
							if (this.selectedIndex != -1)
							{
								this.selectedIndex = -1;
								selectionCleared = true;
							}
							break;
							
						case SelectionMode.One:
							if (this.Selection != null)
							{
								// Example: leaving MultiExtended with three bits set gives a count
								// of 3, which is more than 1, so SelectedRows is reported.
								// selectedIndex itself is kept.
								pluralItemsCleared = (this.Selection.Count() > 1);
								this.Selection.Clear();
								this.Selection = null;
							}
							break;
		
						case SelectionMode.MultiSimple:
						case SelectionMode.MultiExtended:
							if (this.Selection == null)
								this.Selection = new BitSet(rowCount);
							// This test reads the old mode because selectionMode is assigned only
							// after the switch. Only a move from One seeds the new set with the
							// current row, and the row is stored at its offset from displayOrder
							// rather than at its raw index.
							if (this.selectionMode == SelectionMode.One && this.selectedIndex != -1)
								this.Selection.SetBit(((IOffsetProvider)this.displayOrder).GetOffset(this.selectedIndex), true);
							break;
							
						default:
							throw new InvalidEnumArgumentException("value", (int)value, typeof(SelectionMode));
					}
					// Pending state is reset before the new mode is stored, and the owner is
					// notified only after it is stored.
					ResetPendingState();
					this.selectionMode = value;
					if (selectionCleared)
					{
						owner.ReportChange(null, ListRowStateChangedFlags.SelectedIndex | ListRowStateChangedFlags.SelectedRows, false, false);
					}
					else if (pluralItemsCleared)
					{
						owner.ReportChange(null, ListRowStateChangedFlags.SelectedRows, false, false);
					}
					else
						((ThemedControlBase)this.owner).Repaint();
				}
			}
		}
		#endregion
	
		#region AutoSizeColumns Property
		internal AutoSizeColMethod AutoSizeColumns
		{
			get { return (AutoSizeColMethod)this.Properties.GetInt(ComponentKey.AutoSizeColumns, 2); }
			set { this.Properties.SetEnum(ComponentKey.AutoSizeColumns, value, 2); }
		}
		#endregion
	
		#region AutoSizeRows
		internal AutoSizeRowsOptions GetAutoSizeRows()
		{
			return (AutoSizeRowsOptions)this.Properties.GetInt(ComponentKey.AutoSizeRows, 2);
		}

		internal void AutoSizeRows(AutoSizeRowsOptions value)
		{
			this.Properties.SetEnum(ComponentKey.AutoSizeRows, value, 2);
		}
		#endregion

		#region ResizeMode Property
		/// <summary>
		/// The three bits are exclusive. If none is set the mode is Cols.
		/// </summary>
		internal UserResizing ResizeMode
		{
			get
			{
				if ((this.Flags & 1835008) != 0)
				{
					if ((this.Flags & 262144) != 0)
						return UserResizing.None;
					if ((this.Flags & 524288) != 0)
						return UserResizing.Rows;
					if ((this.Flags & 1048576) != 0)
						return UserResizing.Both;
				}
				return UserResizing.Cols;
			}
			set
			{
				// Inherit is stored as None. Example: setting Both clears 1835008, which is the
				// sum of the three mode bits, then sets 1048576 and redoes the layout.
				if (value == UserResizing.Inherit)
					value = UserResizing.None;
				if (this.ResizeMode != value)
				{
					int tempFlags = this.Flags & ~1835008;
					
					switch (value)
					{
						case UserResizing.None:
							tempFlags |= 262144;
							break;
							
						case UserResizing.Rows:
							tempFlags |= 524288;
							break;
							
						case UserResizing.Both:
							tempFlags |= 1048576;
							break;
		
						case UserResizing.Cols:
							break;
	
						default:
							throw new InvalidEnumArgumentException("value", (int)value, typeof(UserResizing));
					}
		
					this.Flags = tempFlags;
					((ThemedControlBase)this.owner).UpdateLayout();
				}
			}
		}
		#endregion

		#region BoundCol Property
		/// <summary>
		/// Like CurrentIndex, BoundCol reads as -1 while BoundMember is set. Setting it to -1 in
		/// that state is a no-op, and any other value throws.
		/// </summary>
		internal int BoundCol
		{
			get
			{
				if (ArgumentGuard.HasText(this.BoundMemberInfo.BindingMember))
					return -1;
				return this.Properties.GetInt(ComponentKey.BoundRow, -1);
			}
			set
			{
				if (ArgumentGuard.HasText(this.BoundMemberInfo.BindingMember))
				{
					if (value == -1)
						return;
					throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NotWhenBoundMemberMsg));
				}
				if (this.BoundCol != value)
				{
					ArgumentGuard.EnsureIntInRangeOrDefault(value, "value");
					Properties.SetInt(ComponentKey.BoundRow, value, -1);
					this.owner.OnBoundItemChanged(EventArgs.Empty);
				}
			}
		}
		#endregion
	
		#region BoundMember Property
		internal string BoundMember
		{
			get
			{
				if (ArgumentGuard.HasText(this.BoundMemberInfo.BindingMember))
					return BoundMemberInfo.BindingMember;
				return null;
			}
			set
			{
				BindingMemberInfo newInfo = new BindingMemberInfo(value);
				if (!newInfo.Equals(BoundMemberInfo))
				{
					// Removing BoundRow makes BoundCol fall back to -1 for when BoundMember is
					// cleared again.
					this.Properties.Remove(ComponentKey.BoundRow);
					this.BoundMemberInfo = newInfo;
					this.RebindBoundColumns();
					this.owner.OnBoundMemberChanged(EventArgs.Empty);
				}
			}
		}
		#endregion
	
		#region SelectedValue Property
		/// <summary>
		/// The value is read from the selected row of a column chosen in one of two ways:
		/// BoundMemberColumn when BoundMember is set, otherwise the column at BoundCol. It is null
		/// when nothing is selected or BoundCol is outside 0..count-1.
		/// </summary>
		internal object SelectedValue
		{
			get
			{
				if (this.selectedIndex != -1)
				{
					if (ArgumentGuard.HasText(this.BoundMemberInfo.BindingMember))
					{
						if (BoundMemberColumn != null)
							return BoundMemberColumn[this.selectedIndex];
						return null;
					}
					int boundRow = this.BoundCol;
					ListColumnCollection columns = this.columnCollection;
					if (boundRow >= 0 && boundRow < columns.count)
						return columns.columns[boundRow][this.selectedIndex];
				}
				return null;
			}
			// Ignored when selectionMode is None. The value is looked up in the same column the
			// getter reads. If there are no rows or no match, si stays -1, which clears the
			// selection. SelectRowWithKeys runs only when the found row differs from
			// selectedIndex.
			set
			{
				if (selectionMode != SelectionMode.None)
				{
					if (ArgumentGuard.HasText(this.BoundMemberInfo.BindingMember))
					{
						if (BoundMemberColumn != null)
						{
							int si = -1;
							if (rowCount > 0)
								si = BoundMemberColumn.IndexOf(value);
							if (this.selectedIndex != si)
								this.SelectRowWithKeys(si, ListUserAction.None, '\0', Keys.None, true);
						}
						return;
					}
					int boundRow = this.BoundCol;
					ListColumnCollection columns = this.columnCollection;
					if (boundRow >= 0 && boundRow < columns.count)
					{
						int si = -1;
						if (rowCount > 0)
							si = columns.columns[boundRow].IndexOf(value);
						if (this.selectedIndex != si)
							this.SelectRowWithKeys(si, ListUserAction.None, '\0', Keys.None, true);
					}
				}
			}
		}
		#endregion

		#region Display Styles
		#region BaseStyle Property
		internal DisplayStyle BaseStyle
		{
			get { return this.Properties.GetObject(ComponentKey.BaseStyle) as DisplayStyle; }
			set { this.SetDisplayStyle(ComponentKey.BaseStyle, value); }
		}
		#endregion
	
		#region SelectedStyle Property
		internal DisplayStyle SelectedStyle
		{
			get { return this.Properties.GetObject(ComponentKey.SelectedStyle) as DisplayStyle; }
			set { this.SetDisplayStyle(ComponentKey.SelectedStyle, value); }
		}
		#endregion
	
		#region FocusStyle Property
		internal DisplayStyle FocusStyle
		{
			get { return this.Properties.GetObject(ComponentKey.FocusStyle) as DisplayStyle; }
			set { this.SetDisplayStyle(ComponentKey.FocusStyle, value); }
		}
		#endregion
	
		#region ErrorStyle Property
		internal DisplayStyle ErrorStyle
		{
			get { return this.Properties.GetObject(ComponentKey.ErrorStyle) as DisplayStyle; }
			set { this.SetDisplayStyle(ComponentKey.ErrorStyle, value); }
		}
		#endregion

		#region Style Property
		internal DisplayStyle Style
		{
			get { return this.SelectedRowStyle; }
			set
			{
				// The handler moves from the old style to the new one before the field is
				// replaced. The item area is then invalidated only if it has width and rows are
				// shown.
				if (SelectedRowStyle != value)
				{
					DisplayStyle.SetEventHandler(this.SelectedRowStyle, value, new EventHandler(this.HandleStyleChanged));
					SelectedRowStyle = value;
					if ((this.ItemBounds.Width > 0) && this.HasShownRows())
						((ThemedControlBase)this.owner).InvalidateRegion(this.ItemBounds);
				}
			}
		}
		#endregion
		#endregion

		#region CheckedListThreeState
		internal bool CheckedListThreeState
		{
			get { return ((this.Flags & 128) != 0); }
			set
			{
				// Bit 128 means three states are on, so the default state with the bit clear
				// cycles through two states.
				if (this.CheckedListThreeState != value)
				{
					if (value)
						this.Flags |= 128;
					else
						this.Flags &= ~128;
					// Invalidates only when a check column is set, the item area has width, and
					// the checked list is on.
					if (this.CheckedListCol != -1 && this.ItemBounds.Width > 0 && this.CheckedList)
						((ThemedControlBase)this.owner).InvalidateRegion(this.ItemBounds);
				}
			}
		}
		#endregion

		#region MouseWheelScrollDelay Property
		/// <summary>
		/// Defaults to 400 when nothing is stored. There is no setter here.
		/// </summary>
		internal int MouseWheelScrollDelay
		{
			get { return this.Properties.GetInt(ComponentKey.MouseWheelScrollDelay, 400); }
		}
		#endregion
	}
}
