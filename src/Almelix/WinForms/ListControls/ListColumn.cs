/*
 * Wraps one column of a list control. It holds the column's display settings and sends data reads
 * and writes to a ColumnBase storage object, mapping each display row to a storage offset through
 * an ISpanLayout cast to IOffsetProvider. Most settings live in a sparse PropertyStore or as bits
 * of one flags word, and each setter asks the owning list for one of three refresh levels:
 * Repaint, UpdateLayout or UpdateMetrics. A column built with only its list is pending: until
 * Initialize supplies storage, storage settings are recorded for later and change listeners on
 * styles, buttons and translation lists are not attached; Initialize applies both, and Terminate
 * detaches the listeners and clears the references. Filter predicates, sort cursors and text
 * sources are built from the storage, wrapped in a translation or format layer when UI text is
 * requested, and row changes must pass through this class so that storage and the per-cell
 * accessible cache stay aligned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using Almelix.WinForms.Design;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// Only the list creates instances, since both constructors are internal. Public row members
	/// check the row against the storage row count, then read or write through the
	/// display-to-storage mapping.
	/// </summary>
	public sealed class ListColumn
	{
		/// <summary>
		/// Bit layout of the flags field. Most entries are single bits. HeaderContentType (960 =
		/// 64+128+256+512), ItemContentType (61440 = 4096+8192+16384+32768) and UserResizing (the
		/// four bits from 1048576 to 8388608) are masks over several bits.
		/// ItemHasStringTranslationList (32768) is one of the ItemContentType bits, so its state
		/// follows the content code stored in that field rather than being set on its own.
		/// </summary>
		static class InternalFlags {
			public const int BeginNewColumnSet =               1;
			public const int ColumnFiltersInUse =              2;
			/// <summary>
			/// Stored inverted, so the default of consuming hidden rows is a clear bit, and the
			/// flags = 0 in ResetProperties restores it.
			/// </summary>
			public const int DoNotConsumeHiddenColumnSetRows = 4;
			public const int HasButtons =                      8;
			/// <summary>
			/// HeaderHasNoBehavior and HeaderHasSimpleBehavior encode HeaderBehavior; when neither
			/// is set, the behavior is SortColumn.
			/// </summary>
			public const int HeaderHasNoBehavior =             16;
			public const int HeaderHasSimpleBehavior =         32;
			public const int HeaderContentType =               960;
			public const int SortByUIText =                    1024;
			public const int FormattedHeader =                 2048;
			public const int ItemHasStringTranslationList =    32768;
			public const int ItemContentType =                 61440;
			public const int FormattedItem =                   65536;
			/// <summary>
			/// Ascending and Descending back SortIndicator; InternalSetSortIndicator keeps at most
			/// one of them set.
			/// </summary>
			public const int Ascending =                       262144;
			public const int Descending =                      524288;
			/// <summary>
			/// One bit for each explicit UserResizing value; when none is set, the value is
			/// Inherit.
			/// </summary>
			public const int UserResizingNone =                1048576;
			public const int UserResizingCols =                2097152;
			public const int UserResizingRows =                4194304;
			public const int UserResizingBoth =                8388608;
			public const int UserResizing =                    15728640;
			/// <summary>
			/// Set only by the list-only constructor and cleared by Initialize or ResetProperties.
			/// While it is set, the refresh helpers do nothing and storage settings are deferred.
			/// </summary>
			public const int Pending =                         16777216;
			/// <summary>
			/// DueIndexed and DueNoTemporaryCaching hold Indexed and AllowTemporaryCaching values
			/// assigned while pending; Initialize applies them and clears the bits.
			/// </summary>
			public const int DueIndexed =                      33554432;
			public const int DueNoTemporaryCaching =           67108864;
		}

		/// <summary>
		/// Value storage for the column. MakeDynamic and MakeUnbound replace it with a new object
		/// that carries over culture, compare options and index state.
		/// </summary>
		ColumnBase dataSource;
		/// <summary>
		/// Maps display row numbers to storage offsets. Every row accessor casts it to
		/// IOffsetProvider and calls GetOffset before it touches dataSource.
		/// InternalSetDisplayIndex replaces it.
		/// </summary>
		ISpanLayout displayIndex;
		/// <summary>
		/// Lazily built cache of per-cell accessible objects, indexed like the rows and kept in
		/// step by the row-change methods. It is null until the first cell accessible is requested,
		/// and again after it is discarded.
		/// </summary>
		ColumnViewCache cellAccessibles;
		/// <summary>
		/// Packed InternalFlags bits for booleans, enum values and deferred state.
		/// </summary>
		int flags;
		/// <summary>
		/// Text layout for the header and the items. It starts from shared word-break formats and
		/// changes only through the TextFormatSpec.TrySet helpers, which take the field by ref.
		/// </summary>
		TextFormatSpec headerFormatSettings;
		/// <summary>
		/// Position of this column in the list's columns. Header and item text lookups use it, and
		/// it is the base for merged columns.
		/// </summary>
		int index;
		TextFormatSpec itemFormatSettings;
		internal ListControlBase list;
		string nullText;
		/// <summary>
		/// Sparse storage for rarely set values. An absent key yields the default passed to GetInt
		/// or GetColor, or null from GetObject.
		/// </summary>
		PropertyStore properties;
		StringTranslationList stringTranslationList;
		string textFormat;
		IFormatProvider textFormatProvider;
		/// <summary>
		/// Explicit width, or -1 when none is set; ActualWidth falls back from here.
		/// </summary>
		int width;

		/// <summary>
		/// Defaults shared by both internal constructors.
		/// </summary>
		ListColumn() {
			headerFormatSettings = TextFormatSpec.WordBreakTextFormat;
			itemFormatSettings = TextFormatSpec.WordBreakFromEndTextFormat;
			properties = new PropertyStore();

			width = -1;
		}

		/// <summary>
		/// Builds a column that is ready for use. Pending is not set, and the property store is
		/// new, so there are no styles or buttons whose change events need wiring.
		/// </summary>
		internal ListColumn(ListControlBase list, ColumnBase dataSource, int index, ISpanLayout displayIndex) : this() {
			this.dataSource =      dataSource;
			this.displayIndex =    displayIndex;
			this.index =           index;
			this.list =            list;
		}

		/// <summary>
		/// Builds a pending column with no storage yet; Initialize must run before any member that
		/// reads dataSource.
		/// </summary>
		internal ListColumn(ListControlBase list) : this() {
		this.list =    list;
		flags |=       InternalFlags.Pending;
		}

		/// <summary>
		/// Detaches this column's handlers from every listened object it holds, then drops its
		/// references. The finally block clears the fields even if a detach throws, so afterwards
		/// the column no longer reaches its list or storage.
		/// </summary>
		internal void Terminate() {
			try {
				// A new delegate to the same method on the same target is equal to the one
				// attached earlier, so a fresh instance is enough to unhook it.
				EventHandler e1 = new EventHandler(HandleListenedToObjectChanged);

				// Each helper gets the current object as the old side and null as the new side,
				// the reverse of the attach calls in Initialize.
				DisplayStyle.SetEventHandler(AlternateRowStyle, null, e1);
				DisplayStyle.SetEventHandler(ItemHotStyle, null, e1);
				DisplayStyle.SetEventHandler(ItemNormalStyle, null, e1);
				DisplayStyle.SetEventHandler(ItemPressedStyle, null, e1);
				DisplayStyle.SetEventHandler(SelectedRowStyle, null, e1);
				ListChangedEventHandler e2 = new ListChangedEventHandler(HandleListenedToObjectChanged);
				Data.TranslationList.TransferListChanged(ImageTranslationList, null, e2);
				Data.TranslationList.TransferListChanged(stringTranslationList, null, e2);

				ResizeEdgeHandler e3 = new ResizeEdgeHandler(HandleListenedToObjectChanged);
				ListGroupHeaderSettings.RelinkChangedHandler(GroupHeaderSettings, null, e3);
				HeaderButton.TransferChangedHandler(HeaderButton1, null, e3);
				HeaderButton.TransferChangedHandler(HeaderButton2, null, e3);
				ShowHideButton.MoveChangeHandler(ShowHideButton, null, e3);
			} finally {
				dataSource = null;
				displayIndex = null;
				headerFormatSettings = null;
				itemFormatSettings = null;
				list = null;
				nullText = null;
				properties = null;
				stringTranslationList = null;
				textFormat = null;
				textFormatProvider = null;
			}
		}

		/// <summary>
		/// Returns the group-header accessible for this column, creating it on the first call and
		/// caching it in the property store. The parent is used only at creation, so a later call
		/// with a different parent gets the first object back.
		/// </summary>
		internal ListGroupHeaderAccessible GetAccessibleObject(GroupRowAccessible parent) {
			ListGroupHeaderAccessible accessible = properties.GetObject(PropertyKey.ListColumnGroupHeaderAccessible) as ListGroupHeaderAccessible;
			if (accessible == null) {
				accessible = new ListGroupHeaderAccessible(parent, this);
				properties.SetObject(PropertyKey.ListColumnGroupHeaderAccessible, accessible);
			}
			return accessible;
		}

		/// <summary>
		/// Same caching pattern for the column-header accessible, kept under its own key.
		/// </summary>
		internal ListColumnAccessible GetAccessibleObject(ListHeaderAccessible parent) {
			ListColumnAccessible accessible = properties.GetObject(PropertyKey.ListColumnHeaderAccessible) as ListColumnAccessible;
			if (accessible == null) {
				accessible = new ListColumnAccessible(parent, this);
				properties.SetObject(PropertyKey.ListColumnHeaderAccessible, accessible);
			}
			return accessible;
		}

		/// <summary>
		/// Accessible objects per cell are created lazily and cached by row index. The cache is
		/// sized to the row count at first use and is kept in step by InsertRows, MoveRow,
		/// RemoveRows and SetRowCount.
		/// </summary>
		internal ColumnCellAccessible GetAccessibleObject(ListRowAccessible row, int rowIndex) {
			if (cellAccessibles == null) {
				// Sized to the storage row count at this moment. SetRows and
				// ReleaseCellAccessibles discard the cache instead of updating it, and it is
				// rebuilt here on next use.
				cellAccessibles = new ColumnViewCache(typeof(ColumnCellAccessible), dataSource.GetRowCount(), null);
			}

			// The cache is read through its ColumnBase view, and an empty slot yields null.
			// rowIndex is used as given, without the display-to-storage mapping.
			ColumnCellAccessible accessible = ((ColumnBase)cellAccessibles).GetValue(rowIndex) as ColumnCellAccessible;
			if (accessible == null) {
				accessible = new ColumnCellAccessible(row, this, rowIndex);
				cellAccessibles.SetValue(rowIndex, accessible);
			}

			return accessible;
		}

		/// <summary>
		/// Handler for translation-list changes. Unlike the parameterless overload it does not test
		/// Pending, but it is attached only once the column is no longer pending.
		/// </summary>
		void HandleListenedToObjectChanged(object sender, ListChangedEventArgs e) {
			if (list != null)
				((ThemedControlBase)list).Repaint();
		}

		/// <summary>
		/// Translates the kind of change a button or group-header setting reports into the list
		/// update it needs: Leading repaints, Trailing runs UpdateLayout, Both does a full
		/// layout.
		/// </summary>
		void HandleListenedToObjectChanged(ResizeEdge changedComponent) {
			if (list != null) {
				// Any other ResizeEdge value requests no update.
				switch (changedComponent) {
				case ResizeEdge.Leading: {
					((ThemedControlBase)list).Repaint();
					break;}
				case ResizeEdge.Trailing: {
					((ThemedControlBase)list).UpdateLayout();
					break;}
				case ResizeEdge.Both: {
					((ThemedControlBase)list).UpdateMetrics();
					break;}
				}
			}
		}

		/// <summary>
		/// Middle refresh level: asks the list to redo layout. Line, layout-provider and
		/// user-resizing changes use it. It is skipped while pending or when there is no list.
		/// </summary>
		void InternalInvalidate() {
			if (list != null && (flags & InternalFlags.Pending) == 0) {
				((ThemedControlBase)list).UpdateLayout();
			}
		}

		/// <summary>
		/// Strongest refresh level: asks the list to recompute metrics. Button, column-set, width
		/// and reset changes use it.
		/// </summary>
		void HandleLayoutChanged() {
			if (list != null && (flags & InternalFlags.Pending) == 0) {
				((ThemedControlBase)list).UpdateMetrics();
			}
		}

		/// <summary>
		/// Adapter that lets the parameterless repaint be attached to DisplayStyle change events.
		/// </summary>
		void HandleListenedToObjectChanged(object sender, EventArgs e) {
			HandleListenedToObjectChanged();
		}

		/// <summary>
		/// Lightest refresh level: repaint only. Most appearance setters end here. It is skipped
		/// while pending and when the list reference is null, as after Terminate.
		/// </summary>
		void HandleListenedToObjectChanged() {
			if (list != null && (flags & InternalFlags.Pending) == 0) {
				((ThemedControlBase)list).Repaint();
			}
		}

		/// <summary>
		/// Binds storage, display mapping and index. For a pending column, the first call also
		/// applies everything deferred while pending. Later calls rebuild an existing index
		/// instead.
		/// </summary>
		internal void Initialize(ColumnBase dataSource, int index, ISpanLayout displayIndex) {
			this.dataSource =   dataSource;
			this.displayIndex = displayIndex;
			this.index =        index;

			if ((flags & InternalFlags.Pending) != 0) {
				// Pending is cleared first. The attach calls below pass null as the old object,
				// matching how the setters treated old values while pending.
				flags &= ~InternalFlags.Pending;

				CultureInfo compareCultureInfo = properties.GetObject(PropertyKey.ListColumnDueCompareCultureInfo) as CultureInfo;
				// A deferred culture is applied once and removed from the store.
				if (compareCultureInfo != null) {
					dataSource.culture = compareCultureInfo;
					properties.Remove(PropertyKey.ListColumnDueCompareCultureInfo);
				}

				// -1 marks an absent value, so any stored CompareOptions value, including None, is
				// applied.
				int i = properties.GetInt(PropertyKey.ListColumnDueCompareOptions, -1);
				if (i != -1) {
					dataSource.compareOptions = (CompareOptions)i;
				}

				// Only a deferred false needs work here; assigning true while pending just clears
				// the bit.
				if ((flags & InternalFlags.DueNoTemporaryCaching) != 0) {
					dataSource.SetSortable(false);
					flags &= ~InternalFlags.DueNoTemporaryCaching;
				}

				if ((flags & InternalFlags.DueIndexed) != 0) {
					dataSource.SetIndexed(true);
					flags &= ~InternalFlags.DueIndexed;
				}

				// Attaches listeners to every object assigned while pending. The setters skipped
				// this step then, so without it those styles, buttons and lists would never
				// trigger a repaint.
				EventHandler e1 = new EventHandler(HandleListenedToObjectChanged);
				DisplayStyle.SetEventHandler(null, AlternateRowStyle, e1);
				DisplayStyle.SetEventHandler(null, ItemHotStyle, e1);
				DisplayStyle.SetEventHandler(null, ItemNormalStyle, e1);
				DisplayStyle.SetEventHandler(null, ItemPressedStyle, e1);
				DisplayStyle.SetEventHandler(null, SelectedRowStyle, e1);
				ListChangedEventHandler e2 = new ListChangedEventHandler(HandleListenedToObjectChanged);
				Data.TranslationList.TransferListChanged(null, ImageTranslationList, e2);
				Data.TranslationList.TransferListChanged(null, stringTranslationList, e2);

				ResizeEdgeHandler e3 = new ResizeEdgeHandler(HandleListenedToObjectChanged);
				ListGroupHeaderSettings.RelinkChangedHandler(null, GroupHeaderSettings, e3);
				HeaderButton.TransferChangedHandler(null, HeaderButton1, e3);
				HeaderButton.TransferChangedHandler(null, HeaderButton2, e3);
				ShowHideButton.MoveChangeHandler(null, ShowHideButton, e3);
				// Returning here skips the reindex step below, which is for a column that is bound
				// again after its first initialisation.
				return;
			}
			// For an already initialised column, indexing is switched off and back on, so the
			// storage drops its index and requests it again for the new storage and display
			// mapping.
			if (dataSource.IsIndexed())
			{
				dataSource.SetIndexed(false);
				dataSource.SetIndexed(true);
			}
		}

		/// <summary>
		/// Effective width, resolved in order: explicit Width, then PreferredWidth, then the list's
		/// PreferredColumnWidth. For example, Width -1 with PreferredWidth 80 gives 80; with both
		/// at -1 and a list preference of 100 it gives 100.
		/// </summary>
		[Browsable(false)]
		public int ActualWidth {
			get {
				int actualWidth = width;
				if (actualWidth == -1) {
					actualWidth = PreferredWidth;
					if (actualWidth == -1)
						actualWidth = list.PreferredColumnWidth;
				}
				return actualWidth;
			}
		}

		[DefaultValue(true)]
		[ResourceDescription(ResourceKeys.AllowTemporaryCaching)]
		[DataCategory]
		public bool AllowTemporaryCaching {
			// Maps to the storage's IsSortable and SetSortable.
			get {return dataSource.IsSortable();}
			// While pending, only a false value is remembered, as DueNoTemporaryCaching;
			// Initialize then calls SetSortable(false).
			set {
				if ((flags & InternalFlags.Pending) == 0)
					dataSource.SetSortable(value);
				else if (value)
					flags &= ~InternalFlags.DueNoTemporaryCaching;
				else
					flags |= InternalFlags.DueNoTemporaryCaching;
			}
		}

		[DefaultValue(typeof(DisplayStyle), null)]
		[ResourceDescription(ResourceKeys.AlternateRowStyle)]
		[DisplayStylesCategory]
		public DisplayStyle AlternateRowStyle {
			get {return properties.GetObject(PropertyKey.ListColumnAlternateRowStyle) as DisplayStyle;}
			set {SetDisplayStyle(PropertyKey.ListColumnAlternateRowStyle, value);}
		}

		/// <summary>
		/// Applies the list's default alignment for the column's element type to both header and
		/// items. It repaints only when at least one of the two TrySetAlignment calls reports a
		/// change.
		/// </summary>
		public void AutoAlign() {
			StringAlignment alignment = list.DefaultAlignmentFromType(dataSource.elementType);
			bool ok = false;

			if(TextFormatSpec.TrySetAlignment(ref this.headerFormatSettings, alignment)) {
				ok = true;
			}
			if(TextFormatSpec.TrySetAlignment(ref this.itemFormatSettings, alignment)) {
				ok = true;
			}
			if(ok) {
				HandleListenedToObjectChanged();
			}
		}

		/// <summary>
		/// Applies the same default alignment without a repaint, and skips the step entirely when
		/// the default is Near.
		/// </summary>
		internal void ResetFormatSettingsAlignment()
		{
			StringAlignment alignment = list.DefaultAlignmentFromType(dataSource.elementType);
			if(alignment != StringAlignment.Near)
			{
				TextFormatSpec.TrySetAlignment(ref this.headerFormatSettings, alignment);
				TextFormatSpec.TrySetAlignment(ref this.itemFormatSettings, alignment);
			}
		}

		/// <summary>
		/// Validates the method and passes the sizing to the row manager, with false passed through
		/// unchanged.
		/// </summary>
		public void AutoSizeWidth(AutoSizeColMethod method) {
			ArgumentGuard.CheckEnum(method, "method");
			list.GetRowManager().AutoSizeColumn(this, method, false);
		}

		/// <summary>
		/// Same, with min and max passed on to bound the result.
		/// </summary>
		public void AutoSizeWidth(AutoSizeColMethod method, int min, int max) {
			ArgumentGuard.CheckEnum(method, "method");
			list.GetRowManager().AutoSizeColumnInRange(this, method, min, max, false);
		}

		[ResourceDescription(ResourceKeys.BeginNewColumnSet)]
		[LayoutCategory]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool BeginNewColumnSet {
			// Setting the current value does nothing. With a single column-set row in the list, a
			// change requests no update.
			get {return (flags & InternalFlags.BeginNewColumnSet) != 0;}
			set {
				if (BeginNewColumnSet != value) {
					if (value)   flags |=    InternalFlags.BeginNewColumnSet;
					else         flags &= ~  InternalFlags.BeginNewColumnSet;
					if (list != null && list.ColumnSetRows > 1) HandleLayoutChanged();
				}
			}
		}

		[ResourceDescription(ResourceKeys.BoundIndex)]
		[MappingCategory]
		public int BoundIndex {
			get {return dataSource.GetBoundIndex();}
		}

		[MappingCategory]
		[ResourceDescription(ResourceKeys.BoundName)]
		public string BoundName {
			get {return dataSource.GetBoundName();}
		}

		/// <summary>
		/// Overloads without a range pass row1 0 and row2 -1, and those without options pass None;
		/// all of them end in the row manager with this column's storage.
		/// </summary>
		public object CalculateScalar(ScalarFunction function) {
			return CalculateScalar(function, 0, -1, CalculateScalarOptions.None);
		}

		public object CalculateScalar(ScalarFunction function, int row1, int row2) {
			return CalculateScalar(function, row1, row2, CalculateScalarOptions.None);
		}

		public object CalculateScalar(ScalarFunction function, CalculateScalarOptions options) {
			return CalculateScalar(function, 0, -1, options);
		}

		/// <summary>
		/// Passes a null MatchInfo array here, while the public overloads that take info reject
		/// null.
		/// </summary>
		public object CalculateScalar(ScalarFunction function, int row1, int row2, CalculateScalarOptions options) {
			return list.GetRowManager().CalculateScalar(dataSource, function, row1, row2, options, (MatchInfo[])null);
		}

		public object CalculateScalar(ScalarFunction function, CalculateScalarOptions options, MatchInfo[] info) {
			return CalculateScalar(function, 0, -1, options, info);
		}

		/// <summary>
		/// info is required here; callers without match info use the overloads that lack the
		/// parameter.
		/// </summary>
		public object CalculateScalar(ScalarFunction function, int row1, int row2, CalculateScalarOptions options, MatchInfo[] info) {
			ArgumentGuard.CheckNull(info, "info");
			return list.GetRowManager().CalculateScalar(dataSource, function, row1, row2, options, info);
		}

		[DefaultValue(typeof(CellButton), null)]
		[BehaviorCategory]
		[ResourceDescription(ResourceKeys.CellButton)]
		public CellButton CellButton {
			get {return properties.GetObject(PropertyKey.ListColumnCellButton) as CellButton;}
			set {
				// The store reports whether the value changed. Only then are the button flag
				// recomputed and the metrics updated.
				if (properties.SetObject(PropertyKey.ListColumnCellButton, value)) {
					InternalRecalcFlags();
					HandleLayoutChanged();
				}
			}
		}

		[AppearanceCategory]
		[ResourceDescription(ResourceKeys.CheckStateString)]
		[DefaultValue(null)]
		public string CheckStateString {
			// The raw string is kept as entered, and its two parts are derived into separate keys
			// for checkbox items and the header check state.
			get {return properties.GetString(PropertyKey.ListColumnCheckStateString);}
			set {
				if (properties.SetObject(PropertyKey.ListColumnCheckStateString, value)) {
					// The text before the first comma becomes the unchecked string and the text
					// after it the checked string; any further parts are ignored. For example,
					// "No,Yes" gives unchecked "No" and checked "Yes", while "Off" alone gives
					// unchecked "Off" and removes the checked string.
					if (ArgumentGuard.IsSpecified(value)) {
						var checkValues = value.Split(',');
							properties.SetObject(PropertyKey.ListColumnUncheckedString, checkValues[0]);

							if (checkValues.Length == 1)
								properties.Remove(PropertyKey.ListColumnCheckedString);
							else 
								properties.SetObject(PropertyKey.ListColumnCheckedString, checkValues[1]);
					}
					else {
						// An unspecified value removes both derived strings, so the checkbox paths
						// fall back to bool text.
						properties.Remove(PropertyKey.ListColumnCheckedString);
						properties.Remove(PropertyKey.ListColumnUncheckedString);
					}
					HandleListenedToObjectChanged();
				}
			}
		}

		/// <summary>
		/// Clears every row, starting from the first.
		/// </summary>
		public void Clear() {
			Clear(0, -1);
		}

		/// <summary>
		/// Rejects read-only storage, an empty column and a start outside the rows. A count of -1
		/// means up to the end: with 10 rows and start 3 it becomes 7, while start 3 with count 8
		/// reaches 11 and throws.
		/// </summary>
		public void Clear(int startIndex, int count) {
			if (dataSource.IsDirty())
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ReadOnlyMsg));

			int rowCount = dataSource.GetRowCount();
			if (rowCount == 0)
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NoRowsMsg));
			if (startIndex < 0 || startIndex >= rowCount)
				throw new ArgumentOutOfRangeException("startIndex");

			if (count == -1)
				count = rowCount - startIndex;
			ArgumentGuard.CheckNotNegative(count, "count");
			// checked turns an overflow of startIndex + count into an OverflowException, instead
			// of a wrapped negative sum that would pass the test.
			if (checked(startIndex + count) > rowCount)
				throw new ArgumentOutOfRangeException("count");

			// AssignRows works through the display mapping. The repaint runs in finally, so rows
			// already changed are shown even if AssignRows throws.
			try {
				dataSource.AssignRows(startIndex, count, displayIndex);
			} finally {
				HandleListenedToObjectChanged();
			}
		}

		/// <summary>
		/// Drops the filter collection entirely; reading ColumnFilters afterwards creates a fresh
		/// empty one.
		/// </summary>
		public void ClearColumnFilters() {
			properties.Remove(PropertyKey.ListColumnColumnFilters);
			flags &= ~InternalFlags.ColumnFiltersInUse;
			HandleListenedToObjectChanged();
		}

		[Browsable(false)]
		public ColumnFilterCollection ColumnFilters {
			// Reading the property creates and stores an empty collection on first use;
			// InternalColumnFilters reads without creating one.
			get {
				ColumnFilterCollection columnFilters = properties.GetObject(PropertyKey.ListColumnColumnFilters) as ColumnFilterCollection;
				if (columnFilters == null) {
					columnFilters = new ColumnFilterCollection();
					properties.SetObject(PropertyKey.ListColumnColumnFilters, columnFilters);
				}
				return columnFilters;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ColumnFiltersInUse {
			// A plain flag; neither accessor requests a refresh.
			get {return (flags & InternalFlags.ColumnFiltersInUse) != 0;}
			set {
				if (value)
					flags |= InternalFlags.ColumnFiltersInUse;
				else	
					flags &= ~InternalFlags.ColumnFiltersInUse;
			}
		}

		[DefaultValue(1)]
		[ResourceDescription(ResourceKeys.ColumnSetRows)]
		[LayoutCategory]
		[RefreshProperties(RefreshProperties.All)]
		public int ColumnSetRows {
			// The default is 1; a value of 0 passes the negative check.
			get {return properties.GetInt(PropertyKey.ListColumnColumnSetRows, 1);}
			set {
				ArgumentGuard.CheckNotNegative(value, "value");
				// SetInt reports a change against the default 1. Layout is redone only for a real
				// change while the list uses several column-set rows.
				if (properties.SetInt(PropertyKey.ListColumnColumnSetRows, value, 1) && list != null && list.ColumnSetRows > 1)
					HandleLayoutChanged();
			}
		}

		[DefaultValue(true)]
		[ResourceDescription(ResourceKeys.ConsumeHiddenColumnSetRows)]
		[LayoutCategory]
		[RefreshProperties(RefreshProperties.All)]
		public bool ConsumeHiddenColumnSetRows {
			// True when the DoNotConsume bit is clear.
			get {return (flags & InternalFlags.DoNotConsumeHiddenColumnSetRows) == 0;}
			set {
				if (ConsumeHiddenColumnSetRows != value) {
					if (value)   flags &=    ~InternalFlags.DoNotConsumeHiddenColumnSetRows;
					else         flags |=     InternalFlags.DoNotConsumeHiddenColumnSetRows;
					if (list != null && list.ColumnSetRows > 1) HandleLayoutChanged();
				}
			}
		}

		/// <summary>
		/// The row-count test comes first because IndexOf throws on an empty column; Contains
		/// returns false there instead.
		/// </summary>
		public bool Contains(object value) {
			return dataSource.GetRowCount() > 0 && IndexOf(value) != -1;
		}

		public bool Contains(object value, bool changeType, bool throwChangeTypeException) {
			return dataSource.GetRowCount() > 0 && IndexOf(value, changeType, throwChangeTypeException) != -1;
		}

		/// <summary>
		/// Copies length values from source, starting at sourceIndex, into the rows starting at
		/// destinationIndex, through the display mapping. Both start indexes must lie inside their
		/// ranges even when length is 0.
		/// </summary>
		public void CopyFrom(Array source, int sourceIndex, int destinationIndex, int length) {
			if (dataSource.IsDirty())
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ReadOnlyMsg));

			int rowCount = dataSource.GetRowCount();
			if (rowCount == 0)
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NoRowsMsg));

			ArgumentGuard.CheckNull(source, "source");
			if (source.Rank != 1)
				throw new RankException(ImageResources.GetString(ResourceKeys.RankExceptionMsg));
			ArgumentGuard.CheckNotNegative(length, "length");
			int length2 = source.Length;
			if (sourceIndex < 0 || sourceIndex >= length2)
				throw new ArgumentOutOfRangeException("sourceIndex");
			if (destinationIndex < 0 || destinationIndex >= rowCount)
				throw new ArgumentOutOfRangeException("destinationIndex");
			// checked covers both sums. For example, a source of 5 elements with sourceIndex 3 and
			// length 3 needs 6 elements and throws.
			if (checked(sourceIndex + length > length2 || destinationIndex + length > rowCount))
				throw new ArgumentOutOfRangeException("length");
			// An object[] source is accepted for any column type; any other array's element type
			// must match the column's type.
			Type type = source.GetType().GetElementType();
			if (type != typeof(object) && !ArgumentGuard.TypesEqual(dataSource.elementType, type))
				throw new InvalidCastException();

			dataSource.CopyValuesOut(source, type, sourceIndex, destinationIndex, length, displayIndex);
			// The repaint runs only after a successful copy.
			HandleListenedToObjectChanged();
		}

		/// <summary>
		/// The reverse of CopyFrom: it reads rows into the array. It has no read-only check and no
		/// repaint, since the column is not changed.
		/// </summary>
		public void CopyTo(int sourceIndex, Array destination, int destinationIndex, int length) {
			int rowCount = dataSource.GetRowCount();
			if (rowCount == 0)
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NoRowsMsg));

			ArgumentGuard.CheckNull(destination, "destination");
			if (destination.Rank != 1)
				throw new RankException(ImageResources.GetString(ResourceKeys.RankExceptionMsg));
			ArgumentGuard.CheckNotNegative(length, "length");
			int length2 = destination.Length;
			if (sourceIndex < 0 || sourceIndex >= rowCount)
				throw new ArgumentOutOfRangeException("sourceIndex");
			if (destinationIndex < 0 || destinationIndex >= length2)
				throw new ArgumentOutOfRangeException("destinationIndex");
			if (checked(sourceIndex + length > rowCount || destinationIndex + length > length2))
				throw new ArgumentOutOfRangeException("length");
			Type type = destination.GetType().GetElementType();
			// Same element-type rule as CopyFrom; CopyValuesIn gets true as its last argument
			// here, while MakeUnbound passes false.
			if (type != typeof(object) && !ArgumentGuard.TypesEqual(type, dataSource.elementType))
				throw new InvalidCastException();

			dataSource.CopyValuesIn(sourceIndex, destination, type, destinationIndex, length, displayIndex, true);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IListColumnLayoutProvider CustomLayoutProvider {
			// Setting a layout provider requests a layout update, while the paint provider below
			// only repaints.
			get {return properties.GetObject(PropertyKey.ListColumnLayoutProvider) as IListColumnLayoutProvider;}
			set {
				if (properties.SetObject(PropertyKey.ListColumnLayoutProvider, value))
					InternalInvalidate();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IListColumnPaintProvider CustomPaintProvider {
			get {return properties.GetObject(PropertyKey.ListColumnPaintProvider) as IListColumnPaintProvider;}
			set {
				if (properties.SetObject(PropertyKey.ListColumnPaintProvider, value))
					HandleListenedToObjectChanged();
			}
		}

		[DataCategory]
		[ResourceDescription(ResourceKeys.DataMode)]
		public DataMode DataMode {
			get {return dataSource.GetDataMode();}
		}

		[ResourceDescription(ResourceKeys.DataType)]
		[DataCategory]
		public Type DataType {
			get {return dataSource.elementType;}
		}

		/// <summary>
		/// The typed reads share one pattern: check the display row against the row count, map it
		/// to a storage offset, then read that offset from storage.
		/// </summary>
		public bool GetBoolean(int row) {
			CheckRowRange(row);
			return dataSource.GetBoolean(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		public byte GetByte(int row) {
			CheckRowRange(row);
			return dataSource.GetByte(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		public DateTime GetDateTime(int row) {
			CheckRowRange(row);
			return dataSource.GetDateTime(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		public decimal GetDecimal(int row) {
			CheckRowRange(row);
			return dataSource.GetDecimal(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		public double GetDouble(int row) {
			CheckRowRange(row);
			return dataSource.GetDouble(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		public short GetInt16(int row) {
			CheckRowRange(row);
			return dataSource.GetInt16(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		public int GetInt32(int row) {
			CheckRowRange(row);
			return dataSource.GetInt32(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		/// <summary>
		/// Only Text and StringTranslationList headers have text; any other header content type
		/// returns null.
		/// </summary>
		public string GetMergedHeaderText() {
			switch(HeaderContentType) {
			case ContentType.StringTranslationList:
			case ContentType.Text: {
				return list.GetRowManager().GetHeaderText(index, this);}
			default: {
				return null;}
			}
		}

		/// <summary>
		/// The row is checked before the content type, so an invalid row throws even for non-text
		/// content.
		/// </summary>
		public string GetMergedItemText(int row) {
			CheckRowRange(row);
			switch(ItemContentType) {
			case ContentType.StringTranslationList:
			case ContentType.Text: {
				return list.GetRowManager().GetItemText(index, this, row);}
			default: {
				return null;}
			}
		}

		public float GetSingle(int row) {
			CheckRowRange(row);
			return dataSource.GetSingle(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		/// <summary>
		/// Storage text, with null values replaced by the column's NullText.
		/// </summary>
		public string GetString(int row) {
			CheckRowRange(row);
			return dataSource.GetString(((IOffsetProvider)displayIndex).GetOffset(row), nullText);
		}

		/// <summary>
		/// Passes the column's NullText.
		/// </summary>
		public string GetString(int row, bool uiText) {
			return GetString(row, uiText, nullText);
		}

		public string GetString(int row, string nullText) {
			CheckRowRange(row);
			return dataSource.GetString(((IOffsetProvider)displayIndex).GetOffset(row), nullText);
		}

		/// <summary>
		/// With uiText, a translation list takes priority over TextFormat. With neither, or without
		/// uiText, the storage string is returned.
		/// </summary>
		public string GetString(int row, bool uiText, string nullText) {
			CheckRowRange(row);
			if (uiText) {
				// The storage text, with nullText for null values, is the key looked up in the
				// translation list.
				if ((flags & InternalFlags.ItemHasStringTranslationList) != 0 && stringTranslationList != null)
					return stringTranslationList.FindString(dataSource.GetString(((IOffsetProvider)displayIndex).GetOffset(row), nullText));

				if (ArgumentGuard.IsSpecified(textFormat)) {
					// The value is formatted as an object, so a TextFormat of "{0:N2}" turns
					// 3.14159 into "3.14" in a culture that uses a dot as decimal separator.
					object value = dataSource.GetValue(((IOffsetProvider)displayIndex).GetOffset(row));
					// DBNull yields nullText before any formatting.
					if (Convert.IsDBNull(value)) return nullText;

					// When no TextFormatProvider is set, ArgumentGuard.CurrentCulture is used.
					if (textFormatProvider == null)
						return string.Format(ArgumentGuard.CurrentCulture, textFormat, value);
					return string.Format(textFormatProvider, textFormat, value);
				}
			}

			return dataSource.GetString(((IOffsetProvider)displayIndex).GetOffset(row), nullText);
		}

		public object[] GetUniqueItems() {
			return GetUniqueItems(-1);
		}

		/// <summary>
		/// max is -1 for no limit or a positive count; 0 and values below -1 throw.
		/// </summary>
		public object[] GetUniqueItems(int max) {
			if (max < -1 || max == 0)
				throw new ArgumentOutOfRangeException("max", max, ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));

			if (dataSource.GetRowCount() == 0)		//there are no rows
				return new object[0];
			// A single row cannot hold duplicates, so its value is returned without sorting;
			// storage offset 0 is that row.
			if (dataSource.GetRowCount() == 1) {	//there can be only one result already
				object[] distinctValues = new object[1];
				distinctValues[0] = dataSource.GetValue(0);
				return distinctValues;
			}

			// Larger columns go to the storage, which returns its sorted objects limited by max.
			return dataSource.GetSortedObjects(max);
		}

		/// <summary>
		/// The string[] from the overload below is returned as object[] through array covariance.
		/// </summary>
		public object[] GetUniqueStrings() {
			return GetUniqueStrings(-1);
		}

		public string[] GetUniqueStrings(int max) {
			return GetUniqueStrings(max, false, nullText);
		}

		public string[] GetUniqueStrings(int max, string nullText) {
			return GetUniqueStrings(max, false, nullText);
		}

		public string[] GetUniqueStrings(int max, bool uiText) {
			return GetUniqueStrings(max, uiText, nullText);
		}

		/// <summary>
		/// The local dataSource below shadows the field, so the field is reached as this.dataSource
		/// throughout.
		/// </summary>
		public string[] GetUniqueStrings(int max, bool uiText, string nullText) {
			if (max < -1 || max == 0)
				throw new ArgumentOutOfRangeException("max", max, ImageResources.GetString(ResourceKeys.ArgMinus1orGreaterThan0Msg));

			if (this.dataSource.GetRowCount() == 0)	//there are no rows
				return new string[0];

			ColumnFilterView dataSource = GetDataSourceWithPotentialStringFormat(uiText);
			// When no translation list or format applies, the raw storage comes back, so uiText is
			// dropped and plain strings are used.
			if ((object)dataSource == (object)this.dataSource)
				uiText = false;

			// The translator turns each row into a string: formatted values for UI text, or
			// storage strings with nulls either kept or replaced by nullText.
			IDumpWriter stringTranslator;
			if (uiText)
				stringTranslator = new FormattedValueSource(dataSource, this.dataSource.GetRowCount(), nullText);
			else if (nullText == null)
				stringTranslator = new NullTextValueSource(dataSource);
			else
				stringTranslator = new NullTextReplacer(dataSource, nullText);

			// Sorting and the max limit are handled by the storage with the chosen translator.
			return this.dataSource.GetSortedStrings(max, stringTranslator, uiText);
		}

		[ResourceDescription(ResourceKeys.GroupHeaderSettings)]
		[BehaviorCategory]
		[DefaultValue(typeof(ListGroupHeaderSettings), null)]
		public ListGroupHeaderSettings GroupHeaderSettings {
			get {return properties.GetObject(PropertyKey.ListColumnGroupHeaderSettings) as ListGroupHeaderSettings;}
			set {
				// While pending, the old value counts as null and no handler is moved; Initialize
				// attaches the handler later.
				ListGroupHeaderSettings oldValue = (flags & InternalFlags.Pending) == 0 ? GroupHeaderSettings : null;
				if (oldValue != value) {
					if ((flags & InternalFlags.Pending) == 0) {
						ListGroupHeaderSettings.RelinkChangedHandler(oldValue, value, new ResizeEdgeHandler(HandleListenedToObjectChanged));
					}
					properties.SetObject(PropertyKey.ListColumnGroupHeaderSettings, value);
					if (list != null && (flags & InternalFlags.Pending) == 0)
					{
						// Column layout is invalidated first and then metrics are recomputed, the
						// same sequence Width and PreferredWidth use.
						list.Columns.InvalidateLayout();
						((ThemedControlBase)list).UpdateMetrics();
					}
				}
			}
		}

		[ResourceDescription(ResourceKeys.Alignment)]
		[AppearanceCategory]
		[DefaultValue(StringAlignment.Near)]
		public StringAlignment HeaderAlignment {
			get {return headerFormatSettings.Alignment;}
			// TrySetAlignment updates the spec in place and reports a change; only a change
			// repaints.
			set {
				if (TextFormatSpec.TrySetAlignment(ref headerFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.Behavior)]
		[BehaviorCategory]
		[DefaultValue(ListHeaderBehavior.SortColumn)]
		public ListHeaderBehavior HeaderBehavior {
			// If both behavior bits were set, None takes precedence.
			get {
				if ((flags & (InternalFlags.HeaderHasNoBehavior | InternalFlags.HeaderHasSimpleBehavior)) != 0) {
					if      ((flags & InternalFlags.HeaderHasNoBehavior) != 0)      return ListHeaderBehavior.None;
					else if ((flags & InternalFlags.HeaderHasSimpleBehavior) != 0)  return ListHeaderBehavior.Simple;
				}
				return ListHeaderBehavior.SortColumn;
			}
			set {
				// Setting the current value does nothing. Otherwise both bits are cleared in a
				// copy, and at most one is set again.
				if (HeaderBehavior != value) {
					int newFlags = flags & ~(InternalFlags.HeaderHasNoBehavior | InternalFlags.HeaderHasSimpleBehavior);
					switch(value) {
					case ListHeaderBehavior.None: {
						newFlags |= InternalFlags.HeaderHasNoBehavior;      break;}
					case ListHeaderBehavior.Simple: {
						newFlags |= InternalFlags.HeaderHasSimpleBehavior;  break;}
					default: {
						// An invalid value throws before flags is assigned, so the column keeps
						// its old behavior. In C# the position of this default among the cases
						// does not matter.
						throw new InvalidEnumArgumentException("value", (int)value, typeof(ListHeaderBehavior));}
					case ListHeaderBehavior.SortColumn: {
						break;}
					}
					flags = newFlags;
					HandleListenedToObjectChanged();
				}
			}
		}

		[ResourceDescription(ResourceKeys.ContentType)]
		[AppearanceCategory]
		[DefaultValue(ContentType.Text)]
		public ContentType HeaderContentType {
			get {
				// A zero field means Text; otherwise the content code is read from the four-bit
				// field whose unit is 64.
				return (flags & InternalFlags.HeaderContentType) != 0 ? ArgumentGuard.GetContentType(flags, 64) : ContentType.Text;
				}
			set {
				// SetContentType writes the field in flags by ref and reports whether it changed.
				if (ArgumentGuard.SetContentType(ref flags, value, 64))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.HeaderButton)]
		[DefaultValue(typeof(HeaderButton), null)]
		[BehaviorCategory]
		public HeaderButton HeaderButton1 {
			get {return properties.GetObject(PropertyKey.ListColumnHeaderButton1) as HeaderButton;}
			set {
				// Same pending pattern as GroupHeaderSettings, followed by a recount of buttons
				// and a metrics update.
				HeaderButton oldValue = (flags & InternalFlags.Pending) == 0 ? HeaderButton1 : null;
				if (oldValue != value) {
					if ((flags & InternalFlags.Pending) == 0)
						HeaderButton.TransferChangedHandler(oldValue, value, new ResizeEdgeHandler(HandleListenedToObjectChanged));
					properties.SetObject(PropertyKey.ListColumnHeaderButton1, value);
					InternalRecalcFlags();
					HandleLayoutChanged();
					}
				}
		}

		[ResourceDescription(ResourceKeys.HeaderButton)]
		[DefaultValue(typeof(HeaderButton), null)]
		[BehaviorCategory]
		public HeaderButton HeaderButton2 {
			get {return properties.GetObject(PropertyKey.ListColumnHeaderButton2) as HeaderButton;}
			set {
				// Identical to HeaderButton1, under its own property key.
				HeaderButton oldValue = (flags & InternalFlags.Pending) == 0 ? HeaderButton2 : null;
				if (oldValue != value) {
					if ((flags & InternalFlags.Pending) == 0)
						HeaderButton.TransferChangedHandler(oldValue, value, new ResizeEdgeHandler(HandleListenedToObjectChanged));
					properties.SetObject(PropertyKey.ListColumnHeaderButton2, value);
					InternalRecalcFlags();
					HandleLayoutChanged();
					}
				}
		}
		[BehaviorCategory]
		[ResourceDescription(ResourceKeys.HeaderFilterButton)]
		[DefaultValue(typeof(HeaderFilterButton), null)]
		public HeaderFilterButton HeaderFilterButton {
			get {return properties.GetObject(PropertyKey.ListColumnHeaderFilterButton) as HeaderFilterButton;}
			set {
				// Filter buttons get no change listener; a new one only updates the HasButtons
				// flag and the metrics.
				if (properties.SetObject(PropertyKey.ListColumnHeaderFilterButton, value)) {
					InternalRecalcFlags();
					HandleLayoutChanged();
				}
			}
		}

		[ResourceDescription(ResourceKeys.HeaderFilterBySelectionButton)]
		[DefaultValue(typeof(HeaderFilterBySelectionButton), null)]
		[BehaviorCategory]
		public HeaderFilterBySelectionButton HeaderFilterBySelectionButton {
			get {return properties.GetObject(PropertyKey.ListColumnHeaderFilterBySelectionButton) as HeaderFilterBySelectionButton;}
			set {
				if (properties.SetObject(PropertyKey.ListColumnHeaderFilterBySelectionButton, value)) {
					InternalRecalcFlags();
					HandleLayoutChanged();
				}
			}
		}

		[ResourceDescription(ResourceKeys.FormatFlags)]
		[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(StringFormatFlagsConverter))]
		[AppearanceCategory]
		[DefaultValue((StringFormatFlags)0)]
		public StringFormatFlags HeaderFormatFlags {
			get {return headerFormatSettings.FormatFlags;}
			set {
				if (TextFormatSpec.TrySetFormatFlags(ref headerFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.Image)]
		[AppearanceCategory]
		public Image HeaderImage {
			get {return properties.GetObject(PropertyKey.ListColumnHeaderImage) as Image;}
			set {
				if (properties.SetObject(PropertyKey.ListColumnHeaderImage, value))
					HandleListenedToObjectChanged();
			}
		}

		/// <summary>
		/// The Windows Forms designer finds ResetHeaderImage and ShouldSerializeHeaderImage by
		/// name, to reset the image and to decide whether to serialize it.
		/// </summary>
		void ResetHeaderImage() {
			HeaderImage = null;
		}
		bool ShouldSerializeHeaderImage() {
			return HeaderImage != null;
		}

		[ResourceDescription(ResourceKeys.ImageRenderMethod)]
		[DefaultValue(ImageRenderMethod.TopLeft)]
		[AppearanceCategory]
		public ImageRenderMethod HeaderImageRenderMethod {
			get {return (ImageRenderMethod)properties.GetInt(PropertyKey.ListColumnHeaderImageRenderMethod);}
			set {
				if (properties.SetEnum(PropertyKey.ListColumnHeaderImageRenderMethod, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.LineAlignment)]
		[AppearanceCategory]
		[DefaultValue(StringAlignment.Center)]
		public StringAlignment HeaderLineAlignment {
			get {return headerFormatSettings.LineAlignment;}
			set {
				if (TextFormatSpec.TrySetLineAlignment(ref headerFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.HeaderSortUIText)]
		[DataCategory]
		[DefaultValue(false)]
		public bool HeaderSortUIText {
			// The setter only stores the bit and requests no refresh.
			get {return (flags & InternalFlags.SortByUIText) != 0;}
			set {
				if (HeaderSortUIText != value) {
					if (value) flags |=    InternalFlags.SortByUIText;
					else       flags &= ~  InternalFlags.SortByUIText;
				}
			}
		}

		[ResourceDescription(ResourceKeys.TabStops)]
		[DefaultValue(null)]
		[AppearanceCategory]
		public string HeaderTabStops {
			get {return headerFormatSettings.TabStops;}
			set {
				if (TextFormatSpec.TrySetTabStops(ref headerFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.Text)]
		[DefaultValue(null)]
		[AppearanceCategory]
		public string HeaderText {
			get {return properties.GetString(PropertyKey.ListColumnHeaderText);}
			set {
				if (properties.SetObject(PropertyKey.ListColumnHeaderText, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.TextRenderMethod)]
		[AppearanceCategory]
		[DefaultValue(TextRenderMethod.Default)]
		public TextRenderMethod HeaderTextRenderMethod {
			// Only FormattedText and Default exist, and the single bit selects between them; any
			// other value throws in the setter.
			get {return (flags & InternalFlags.FormattedHeader) != 0 ? TextRenderMethod.FormattedText : TextRenderMethod.Default;}
			set {
				if (HeaderTextRenderMethod != value) {
					switch(value) {
					case TextRenderMethod.FormattedText: {
						flags |= InternalFlags.FormattedHeader;  break;}
					case TextRenderMethod.Default: {
						flags &= ~InternalFlags.FormattedHeader; break;}
					default: {
						throw new InvalidEnumArgumentException("value", (int)value, typeof(TextRenderMethod));}
					}
				}
			}
		}

		[ResourceDescription(ResourceKeys.TooltipText)]
		[DefaultValue(null)]
		[BehaviorCategory]
		public string HeaderTooltipText {
			// Stored without any refresh.
			get {return properties.GetString(PropertyKey.ListColumnHeaderTooltipText);}
			set {
				properties.SetObject(PropertyKey.ListColumnHeaderTooltipText, value);
			}
		}

		[ResourceDescription(ResourceKeys.Trimming)]
		[AppearanceCategory]
		[DefaultValue(StringTrimming.Character)]
		public StringTrimming HeaderTrimming {
			get {return headerFormatSettings.Trimming;}
			set {
				if (TextFormatSpec.TrySetTrimming(ref headerFormatSettings, value)) HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.ImageTranslationList)]
		[AppearanceCategory]
		[DefaultValue(typeof(ImageTranslationList), null)]
		[MergableProperty(false)]
		public ImageTranslationList ImageTranslationList {
			get {return properties.GetObject(PropertyKey.ListColumnImageTranslationList) as ImageTranslationList;}
			set {
				// Same pending handling as the other listened objects; the repaint after storing
				// is itself skipped while pending.
				ImageTranslationList oldValue = (flags & InternalFlags.Pending) == 0 ? ImageTranslationList : null;
				if (oldValue != value) {
					if ((flags & InternalFlags.Pending) == 0)
						Data.TranslationList.TransferListChanged((Data.TranslationList)oldValue, (Data.TranslationList)value, new ListChangedEventHandler(HandleListenedToObjectChanged));
					properties.SetObject(PropertyKey.ListColumnImageTranslationList, value);
					HandleListenedToObjectChanged();
				}
			}
		}

		[MappingCategory]
		[ResourceDescription(ResourceKeys.Index)]
		public int Index {
			// Set by the constructor, by Initialize and by SetIndex.
			get {return index;}
		}

		[DataCategory]
		[ResourceDescription(ResourceKeys.Indexed)]
		[DefaultValue(false)]
		public bool Indexed {
			// Reads the storage's index state.
			get {return dataSource.IsIndexed();}
			set {
				// While pending, the value is held in DueIndexed and applied by Initialize.
				if ((flags & InternalFlags.Pending) == 0)
					dataSource.SetIndexed(value);
				else if (value)
					flags |= InternalFlags.DueIndexed;
				else
					flags &= ~InternalFlags.DueIndexed;
			}
		}

		/// <summary>
		/// The public overloads differ only in their defaults: startIndex 0, count -1 for the rest
		/// of the rows, and no type conversion.
		/// </summary>
		public int IndexOf(object value) {
			return InternalIndexOf(value, 0, -1, false, false);
		}

		public int IndexOf(object value, bool changeType, bool throwChangeTypeException) {
			return InternalIndexOf(value, 0, -1, changeType, throwChangeTypeException);
		}

		public int IndexOf(object value, int startIndex) {
			return InternalIndexOf(value, startIndex, -1, false, false);
		}

		public int IndexOf(object value, int startIndex, int count) {
			return InternalIndexOf(value, startIndex, count, false, false);
		}

		public int IndexOf(object value, int startIndex, int count, bool changeType, bool throwChangeTypeException) {
			return InternalIndexOf(value, startIndex, count, changeType, throwChangeTypeException);
		}

		/// <summary>
		/// Forward search over count rows from startIndex. With 10 rows, startIndex 4 and count -1,
		/// it searches the 6 rows from 4 to 9.
		/// </summary>
		int InternalIndexOf(object value, int startIndex, int count, bool changeType, bool throwChangeTypeException) {
			ColumnBase dataSource = this.dataSource;
			int rowCount = dataSource.GetRowCount();
			// An empty column throws rather than returning -1.
			if (rowCount == 0)
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NoRowsMsg));

			if (startIndex < 0 || startIndex >= rowCount)
				throw new ArgumentOutOfRangeException("startIndex");
			if (count == -1)
				count = rowCount - startIndex;
			ArgumentGuard.CheckNotNegative(count, "count");
			if (checked(startIndex + count) > rowCount)
				throw new ArgumentOutOfRangeException("count");

			// DBNull is searched for only in nullable columns; any other column returns -1 at
			// once.
			if (Convert.IsDBNull(value)) {
				return dataSource.IsNullable() ? dataSource.FindValue(value, startIndex, count, displayIndex, false) : -1;
			}

			// With changeType, ArgumentGuard.ChangeType converts the value and sets converted, and
			// throwChangeTypeException is passed on to it.
			bool converted = false;
			if (changeType)
				value = ArgumentGuard.ChangeType(value, dataSource, throwChangeTypeException, ref converted);
			// A value that was neither converted nor already of the column's type is not searched
			// for; -1 is returned.
			if (converted || ArgumentGuard.IsInstanceOf(value, dataSource)) {
				return dataSource.FindValue(value, startIndex, count, displayIndex, false);
			}
			return -1;
		}

		public int LastIndexOf(object value) {
			return InternalLastIndexOf(value, -1, -1, false, false);
		}

		public int LastIndexOf(object value, bool changeType, bool throwChangeTypeException) {
			return InternalLastIndexOf(value, -1, -1, changeType, throwChangeTypeException);
		}

		public int LastIndexOf(object value, int startIndex) {
			return InternalLastIndexOf(value, startIndex, -1, false, false);
		}

		public int LastIndexOf(object value, int startIndex, int count) {
			return InternalLastIndexOf(value, startIndex, count, false, false);
		}

		public int LastIndexOf(object value, int startIndex, int count, bool changeType, bool throwChangeTypeException) {
			return InternalLastIndexOf(value, startIndex, count, changeType, throwChangeTypeException);
		}

		/// <summary>
		/// Backward search: startIndex -1 means the last row, and count -1 means every row from
		/// startIndex down to row 0.
		/// </summary>
		int InternalLastIndexOf(object value, int startIndex, int count, bool changeType, bool throwChangeTypeException) {
			ColumnBase dataSource = this.dataSource;
			int rowCount = dataSource.GetRowCount();
			if (rowCount == 0)
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NoRowsMsg));

			if (startIndex == -1)
				startIndex = rowCount - 1;
			// The default count is computed before startIndex is checked, and checked makes a
			// start of int.MaxValue throw OverflowException here.
			if (count == -1)
				count = checked(startIndex + 1);
			if (startIndex < 0 || startIndex >= rowCount)
				throw new ArgumentOutOfRangeException("startIndex");
			ArgumentGuard.CheckNotNegative(count, "count");
			// The searched rows must not go below row 0. With startIndex 5, a count of 6 ends at
			// row 0 (5 - 6 = -1 is allowed), while a count of 7 throws.
			if (startIndex - count < -1)
				throw new ArgumentOutOfRangeException("count");

			if (Convert.IsDBNull(value)) {
				return dataSource.IsNullable() ? dataSource.FindValue(value, startIndex, count, displayIndex, true) : -1;
			}

			bool converted = false;
			if (changeType)
				value = ArgumentGuard.ChangeType(value, dataSource, throwChangeTypeException, ref converted);
			if (converted || ArgumentGuard.IsInstanceOf(value, dataSource)) {
				// true selects the backward direction, against the false passed by
				// InternalIndexOf.
				return dataSource.FindValue(value, startIndex, count, displayIndex, true);
			}
			return -1;
		}

		/// <summary>
		/// Checks the row, maps it to storage, and asks the storage whether that value is DBNull.
		/// </summary>
		public bool IsDBNull(int row) {
			CheckRowRange(row);
			return dataSource.IsDBNull(((IOffsetProvider)displayIndex).GetOffset(row));
		}

		[ResourceDescription(ResourceKeys.ReadOnly)]
		[DataCategory]
		public bool IsReadOnly {
			// The same storage test that makes Clear, CopyFrom and SetItem throw.
			get {return dataSource.IsDirty();}
		}

		/// <summary>
		/// The indexer reads through the display mapping; assigning calls SetItem without type
		/// conversion.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object this[int row] {
			get {
				CheckRowRange(row);
				return dataSource.GetValue(((IOffsetProvider)displayIndex).GetOffset(row));
			}
			set {
				SetItem(row, value, false);
			}
		}

		[ResourceDescription(ResourceKeys.Alignment)]
		[AppearanceCategory]
		[DefaultValue(StringAlignment.Near)]
		public StringAlignment ItemAlignment {
			get {return itemFormatSettings.Alignment;}
			set {
				if (TextFormatSpec.TrySetAlignment(ref itemFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.ContentType)]
		[AppearanceCategory]
		[DefaultValue(ContentType.Text)]
		public ContentType ItemContentType {
			get {
				// Item content uses the four-bit field whose unit is 4096; zero means Text.
				return (flags & InternalFlags.ItemContentType) != 0 ? ArgumentGuard.GetContentType(flags, 4096) : ContentType.Text;
			}
			set {
				if (ArgumentGuard.SetContentType(ref flags, value, 4096))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.FormatFlags)]
		[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(StringFormatFlagsConverter))]
		[AppearanceCategory]
		[DefaultValue((StringFormatFlags)0)]
		public StringFormatFlags ItemFormatFlags {
			get {return itemFormatSettings.FormatFlags;}
			set {
				if (TextFormatSpec.TrySetFormatFlags(ref itemFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.RowHotStyle)]
		[DisplayStylesCategory]
		[DefaultValue(typeof(DisplayStyle), null)]
		public DisplayStyle ItemHotStyle {
			get {return properties.GetObject(PropertyKey.ListItemHotStyle) as DisplayStyle;}
			set {SetDisplayStyle(PropertyKey.ListItemHotStyle, value);}
		}

		[ResourceDescription(ResourceKeys.ImageRenderMethod)]
		[DefaultValue(ImageRenderMethod.TopLeft)]
		[AppearanceCategory]
		public ImageRenderMethod ItemImageRenderMethod {
			get {return (ImageRenderMethod)properties.GetInt(PropertyKey.ListColumnItemImageRenderMethod);}
			set {
				if (properties.SetEnum(PropertyKey.ListColumnItemImageRenderMethod, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.LineAlignment)]
		[AppearanceCategory]
		[DefaultValue(StringAlignment.Near)]
		public StringAlignment ItemLineAlignment {
			get {return itemFormatSettings.LineAlignment;}
			set {
				if (TextFormatSpec.TrySetLineAlignment(ref itemFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.RowNormalStyle)]
		[DisplayStylesCategory]
		[DefaultValue(typeof(DisplayStyle), null)]
		public DisplayStyle ItemNormalStyle {
			get {return properties.GetObject(PropertyKey.ListItemNormalStyle) as DisplayStyle;}
			set {SetDisplayStyle(PropertyKey.ListItemNormalStyle, value);}
		}

		[ResourceDescription(ResourceKeys.RowPressedStyle)]
		[DisplayStylesCategory]
		[DefaultValue(typeof(DisplayStyle), null)]
		public DisplayStyle ItemPressedStyle {
			get {return properties.GetObject(PropertyKey.ListItemPressedStyle) as DisplayStyle;}
			set {SetDisplayStyle(PropertyKey.ListItemPressedStyle, value);}
		}

		[ResourceDescription(ResourceKeys.TabStops)]
		[AppearanceCategory]
		[DefaultValue(null)]
		public string ItemTabStops {
			get {return itemFormatSettings.TabStops;}
			set {
				if (TextFormatSpec.TrySetTabStops(ref itemFormatSettings, value))
					HandleListenedToObjectChanged();
			}
		}

		[ResourceDescription(ResourceKeys.TextRenderMethod)]
		[AppearanceCategory]
		[DefaultValue(TextRenderMethod.Default)]
		public TextRenderMethod ItemTextRenderMethod {
			get {return (flags & InternalFlags.FormattedItem) != 0 ? TextRenderMethod.FormattedText : TextRenderMethod.Default;}
			set {
				if (ItemTextRenderMethod != value) {
					switch(value) {
					case TextRenderMethod.FormattedText: {
						flags |= InternalFlags.FormattedItem;  break;}
					case TextRenderMethod.Default: {
						flags &= ~InternalFlags.FormattedItem; break;}
					default: {
						throw new InvalidEnumArgumentException("value", (int)value, typeof(TextRenderMethod));}
					}
				}
			}
		}

		[ResourceDescription(ResourceKeys.Trimming)]
		[AppearanceCategory]
		[DefaultValue(StringTrimming.Character)]
		public StringTrimming ItemTrimming {
			get {return itemFormatSettings.Trimming;}
			set {
				if (TextFormatSpec.TrySetTrimming(ref itemFormatSettings, value)) HandleListenedToObjectChanged();
			}
		}

		[NotifyChanged]
		[ResourceDescription(ResourceKeys.Key)]
		[MappingCategory]
		[DefaultValue(null)]
		public string Key {
			get {return properties.GetString(PropertyKey.ListColumnKey);}
			set {
				// Stored without any refresh.
				properties.SetObject(PropertyKey.ListColumnKey, value);
			}
		}

		[ResourceDescription(ResourceKeys.LineColor)]
		[AppearanceCategory]
		[TypeConverter(typeof(ColorWithEmptyConverter))]
		[DefaultValue(typeof(Color), "")]
		public Color LineColor {
			// Color.Empty is the default passed to the store, and a change requests a layout
			// update.
			get {return properties.GetColor(PropertyKey.ListColumnLineColor, Color.Empty);}
			set {
				if (properties.SetColor(PropertyKey.ListColumnLineColor, value, Color.Empty))
					InternalInvalidate();
			}
		}

		[ResourceDescription(ResourceKeys.LineStyle)]
		[DefaultValue(LineStyle.Solid)]
		[AppearanceCategory]
		public LineStyle LineStyle {
			// Line style changes also go through layout, since the line thickness depends on the
			// style.
			get {return (LineStyle)properties.GetInt(PropertyKey.ListColumnLineStyle);}
			set {
				if (properties.SetEnum(PropertyKey.ListColumnLineStyle, value))
					InternalInvalidate();
			}
		}

		/// <summary>
		/// Replaces the storage with a DynamicColumnData that reads from the given source and is
		/// sized to the row manager's total rows. Culture, compare options and index state carry
		/// over, while the display mapping and the cell accessible cache stay as they are.
		/// </summary>
		public void MakeDynamic(ISimpleColumnDataSource dataSource) {
			ArgumentGuard.CheckNull(dataSource, "dataSource");
			ArgumentGuard.CheckNull(dataSource.DataType, "dataSource.DataType");

			DynamicColumnData newDataSource = new DynamicColumnData(dataSource.DataType, list.GetRowManager().TotalRows(), dataSource);
			newDataSource.culture = this.dataSource.culture;
			newDataSource.compareOptions = this.dataSource.compareOptions;
			((ColumnBase)newDataSource).SetIndexed(this.dataSource.IsIndexed());
			this.dataSource = newDataSource;
		}

		/// <summary>
		/// Converts the column to unbound storage that holds the same values; a column that is
		/// already unbound is left alone.
		/// </summary>
		public void MakeUnbound() {
			if (dataSource.GetDataMode() != DataMode.Unbound) {
				Type dataType = dataSource.elementType;
				// Starts from empty storage of the same element type.
				ColumnBase newDataSource = ListColumnCollection.CreateDataSource(dataType, 0, null);
				ListRowManager rowManager = list.GetRowManager();
				int rowCount = rowManager.TotalRows();
				// A nullable column is wrapped as UnboundColumnData around the new array storage
				// and the old storage, sized to the total rows.
				if (dataSource.IsNullable()) {
					newDataSource = new UnboundColumnData(dataType, rowCount, (object)newDataSource as ArrayStorage, this.dataSource);
				}
				else if (rowCount > 0)
				{
					// A non-nullable column with rows is only resized when the old storage holds
					// no rows; otherwise every old value is copied.
					if (dataSource.GetRowCount() == 0) newDataSource.SetRowCount(rowCount);
					else {
						Array rows = ArgumentGuard.CreateArray(dataType, rowCount);
						// The copy uses the identity layout, so values keep storage order rather
						// than display order, matching the offsets the unchanged display mapping
						// points at.
						dataSource.CopyValuesIn(0, rows, dataType, 0, rowCount, Defaults.IdentityLayout, false);
						((object)newDataSource as ArrayStorage).ReplaceBuffer(rows);
					}
				}
				// Settings are copied once the data is in place.
				newDataSource.compareOptions = this.dataSource.compareOptions;
				newDataSource.culture = this.dataSource.culture;
				newDataSource.SetIndexed(this.dataSource.IsIndexed());

				// A bound column is detached in the row manager while this.dataSource still refers
				// to the old storage; the swap comes last.
				if (dataSource.GetDataMode() == DataMode.Bound) {
					rowManager.ClearBoundColumn(this);
				}
				this.dataSource = newDataSource;
			}
		}

		[DefaultValue(null)]
		[DataCategory]
		[ResourceDescription(ResourceKeys.NullText)]
		public string NullText {
			get {return nullText;}
			set {
				// String.Equals handles null on either side, and only a real change repaints.
				if (!String.Equals(nullText, value)) {
					this.nullText = value;
					HandleListenedToObjectChanged();
				}
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[ResourceDescription(ResourceKeys.PreferredWidth)]
		[LayoutCategory]
		[DefaultValue(-1)]
		public int PreferredWidth {
			get {return properties.GetInt(PropertyKey.ListColumnPreferredWidth, -1);}
			set {
				// The effective width is read before validation and storage, so the update below
				// runs only if the change is visible. With an explicit Width of 120, changing
				// PreferredWidth leaves ActualWidth at 120 and requests nothing.
				int oldWidth = ActualWidth;
				// -1 clears the preference; values below -1 throw.
				ArgumentGuard.CheckNotBelowMinusOne(value, "value");
				properties.SetInt(PropertyKey.ListColumnPreferredWidth, value, -1);
				if (list != null && (flags & InternalFlags.Pending) == 0 && oldWidth != ActualWidth) {
					list.Columns.InvalidateLayout();
					((ThemedControlBase)list).UpdateMetrics();
				}
			}
		}

		/// <summary>
		/// Returns the column to its defaults: the storage is reset, both formats and every stored
		/// property are replaced, and flags go to 0, which also clears Pending and every Due bit.
		/// </summary>
		public void ResetProperties() {
			dataSource.Reset();
			headerFormatSettings = TextFormatSpec.WordBreakTextFormat;
			itemFormatSettings = TextFormatSpec.WordBreakFromEndTextFormat;
			nullText = null;
			// The new store drops all styles, buttons, filters and cached header accessibles at
			// once.
			properties = new PropertyStore();

			// This runs after the new store exists, so the bound name lands in it as the header
			// text; a bound index of -1 leaves the header empty.
			if (dataSource.GetBoundIndex() != -1) {
				InternalSetHeaderText(dataSource.GetBoundName());
			}

			flags = 0;
			stringTranslationList = null;
			textFormat = null;
			textFormatProvider = null;
			width = -1;

			// flags is 0 by now, so the metrics update runs whenever the column has a list.
			HandleLayoutChanged();
		}

		[DefaultValue(typeof(DisplayStyle), null)]
		[ResourceDescription(ResourceKeys.SelectedRowStyle)]
		[DisplayStylesCategory]
		public DisplayStyle SelectedRowStyle {
			get {return properties.GetObject(PropertyKey.ListColumnSelectedRowStyle) as DisplayStyle;}
			set {SetDisplayStyle(PropertyKey.ListColumnSelectedRowStyle, value);}
		}

		/// <summary>
		/// Installs one painter as both layout and paint provider. If the layout slot changed, only
		/// the layout update is requested; the repaint runs only when just the paint slot changed.
		/// </summary>
		public void SetAnalysisPainter(AnalysisPainter painter) {
			bool invalidateColumns = false;
			bool invalidateView = false;
			if (properties.SetObject(PropertyKey.ListColumnLayoutProvider, painter))
				invalidateColumns = true;
			if (properties.SetObject(PropertyKey.ListColumnPaintProvider, painter))
				invalidateView = true;
			if (invalidateColumns) {
				InternalInvalidate();
				return;
			}
			if (invalidateView) {
				this.HandleListenedToObjectChanged();
			}
		}

		/// <summary>
		/// Write path: read-only and row checks, optional conversion, store at the mapped offset,
		/// repaint.
		/// </summary>
		public void SetItem(int row, object value, bool changeType) {
			CheckAndBreakupRowRange(row);

			if (changeType) {
				bool converted = false;
				// This conversion always throws on failure, unlike IndexOf, where the caller
				// chooses.
				value = ArgumentGuard.ChangeType(value, dataSource, true, ref converted);
			}
			dataSource.SetValue(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		/// <summary>
		/// The typed overloads skip conversion and call the matching typed setter on the storage.
		/// </summary>
		public void SetItem(int row, bool value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetBoolean(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, byte value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetByte(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, DateTime value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetDateTime(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, decimal value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetDecimal(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, double value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetDouble(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, short value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetInt16(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, int value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetInt32(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, float value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetSingle(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		public void SetItem(int row, string value) {
			CheckAndBreakupRowRange(row);

			dataSource.SetString(((IOffsetProvider)displayIndex).GetOffset(row), value);
			HandleListenedToObjectChanged();
		}

		[ResourceDescription(ResourceKeys.ShowHideButton)]
		[DefaultValue(typeof(ShowHideButton), null)]
		[BehaviorCategory]
		public ShowHideButton ShowHideButton {
			get {return properties.GetObject(PropertyKey.ListColumnShowHideButton) as ShowHideButton;}
			set {
				// Same pending pattern as the header buttons. This button also supplies
				// ItemMergeFormat for merged item text.
				ShowHideButton oldValue = (flags & InternalFlags.Pending) == 0 ? ShowHideButton : null;
				if (oldValue != value) {
					if ((flags & InternalFlags.Pending) == 0)
						ShowHideButton.MoveChangeHandler(oldValue, value, new ResizeEdgeHandler(HandleListenedToObjectChanged));
					properties.SetObject(PropertyKey.ListColumnShowHideButton, value);
					InternalRecalcFlags();
					HandleLayoutChanged();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Drawing.SortIndicator SortIndicator {
			// Ascending is tested first, so it wins if both bits are set.
			get {return (flags & InternalFlags.Ascending) != 0 ? Drawing.SortIndicator.Ascending : (flags & InternalFlags.Descending) != 0 ? Drawing.SortIndicator.Descending : Drawing.SortIndicator.None;}
			set {
				if (SortIndicator != value) {
					// Only a change reaches InternalSetSortIndicator, which rejects invalid
					// values.
					InternalSetSortIndicator(value);
					HandleListenedToObjectChanged();
				}
			}
		}

		[TypeConverter(typeof(CultureInfoNoneConverter))]
		[DefaultValue(null)]
		[DataCategory]
		[ResourceDescription(ResourceKeys.StringCompareCultureInfo)]
		public CultureInfo StringCompareCultureInfo {
			// Reads the storage directly; while pending, an assigned value waits in the store
			// until Initialize applies it.
			get {return dataSource.culture;}
			set {
				if ((flags & InternalFlags.Pending) == 0)
					dataSource.culture = value;
				else
					properties.SetObject(PropertyKey.ListColumnDueCompareCultureInfo, value);
			}
		}

		[DefaultValue(CompareOptions.None)]
		[Editor(typeof(FlagsUITypeEditor), typeof(UITypeEditor))]
		[DataCategory]
		[ResourceDescription(ResourceKeys.StringCompareOptions)]
		public CompareOptions StringCompareOptions {
			get {
				return dataSource.compareOptions;
			}
			// Outside pending, the value is validated only when it differs from the current one.
			// While pending it is always validated and saved as an int, with -1 as the absent
			// marker that Initialize reads.
			set {
				if ((flags & InternalFlags.Pending) == 0) {
					if (dataSource.compareOptions != value) {
						ArgumentGuard.CheckEnum(value, "value");
						dataSource.compareOptions = value;
					}
				}
				else {
					ArgumentGuard.CheckEnum(value, "value");
					properties.SetInt(PropertyKey.ListColumnDueCompareOptions, (int)value, -1);
				}
			}
		}

		[AppearanceCategory]
		[ResourceDescription(ResourceKeys.StringTranslationList)]
		[DefaultValue(typeof(StringTranslationList), null)]
		[MergableProperty(false)]
		public StringTranslationList StringTranslationList {
			// Held in its own field rather than in the property store, so ResetProperties and
			// Terminate clear it separately.
			get {return stringTranslationList;}
			set {
				// When not pending, the list-change handler moves from the old list to the new
				// one, and a repaint follows.
				if (this.stringTranslationList != value) {
					if ((flags & InternalFlags.Pending) == 0)
						Data.TranslationList.TransferListChanged((Data.TranslationList)stringTranslationList, (Data.TranslationList)value, new ListChangedEventHandler(HandleListenedToObjectChanged));
					stringTranslationList = value;
					HandleListenedToObjectChanged();
				}
			}
		}

		[TypeConverter(typeof(StringConverter))]
		[DefaultValue(null)]
		[DataCategory]
		[ResourceDescription(ResourceKeys.Tag)]
		public object Tag {
			// Arbitrary user data, stored without any refresh.
			get {return properties.GetObject(PropertyKey.ListColumnTag);}
			set {
				properties.SetObject(PropertyKey.ListColumnTag, value);
			}
		}

		[ResourceDescription(ResourceKeys.TextFormat)]
		[AppearanceCategory]
		[DefaultValue(null)]
		public string TextFormat {
			get {return textFormat;}
			set {
				// Any change, including clearing to null, repaints. GetString reads the format on
				// each call, and text sources pick it up when they are next built.
				if (!String.Equals(textFormat, value)) {
					this.textFormat = value;
					HandleListenedToObjectChanged();
				}
			}
		}

		[ResourceDescription(ResourceKeys.TextFormatProvider)]
		[TypeConverter(typeof(CultureInfoNoneConverter))]
		[AppearanceCategory]
		[DefaultValue(null)]
		public IFormatProvider TextFormatProvider {
			get {return textFormatProvider;}
			set {
				// Compared by reference, so a different but equivalent provider still counts as a
				// change.
				if (textFormatProvider != value) {
					this.textFormatProvider = value;
					HandleListenedToObjectChanged();
				}
			}
		}

		/// <summary>
		/// Moves the current explicit width into the preferred width and clears the explicit one.
		/// With Width 150, PreferredWidth becomes 150 and Width -1, and ActualWidth stays 150, so
		/// no update runs. With Width -1, the preference is cleared and the list's default may take
		/// over.
		/// </summary>
		public void UpdatePreferredWidthResetWidth() {
			int oldWidth = ActualWidth;
			properties.SetInt(PropertyKey.ListColumnPreferredWidth, width, -1);
			width = -1;
			if (oldWidth != ActualWidth) {
				HandleLayoutChanged();
			}
		}

		[ResourceDescription(ResourceKeys.UserResizing)]
		[DefaultValue(UserResizing.Inherit)]
		[BehaviorCategory]
		public UserResizing UserResizing {
			get {
				// The bits are tested from None to Both; the setter keeps at most one of them set.
				if ((flags & InternalFlags.UserResizing) != 0) {
					if      ((flags & InternalFlags.UserResizingNone) != 0) return UserResizing.None;
					else if ((flags & InternalFlags.UserResizingCols) != 0) return UserResizing.Cols;
					else if ((flags & InternalFlags.UserResizingRows) != 0) return UserResizing.Rows;
					else if ((flags & InternalFlags.UserResizingBoth) != 0) return UserResizing.Both;
				}
				return UserResizing.Inherit;
			}
			set {
				if (UserResizing != value) {
					// All four bits are cleared in a copy, and Inherit leaves them clear.
					int newFlags = flags & ~InternalFlags.UserResizing;
					switch(value) {
					case UserResizing.None: {
						newFlags |= InternalFlags.UserResizingNone;  break;}
					case UserResizing.Cols: {
						newFlags |= InternalFlags.UserResizingCols;  break;}
					case UserResizing.Rows: {
						newFlags |= InternalFlags.UserResizingRows;  break;}
					case UserResizing.Both: {
						newFlags |= InternalFlags.UserResizingBoth;  break;}
					default: {
						// An invalid value throws before flags is assigned.
						throw new InvalidEnumArgumentException("value", (int)value, typeof(UserResizing));}
					case UserResizing.Inherit: {
						break;}
					}
					flags = newFlags;
					InternalInvalidate();
				}
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(-1)]
		[LayoutCategory]
		[ResourceDescription(ResourceKeys.Width)]
		public int Width {
			get {return width;}
			set {
				// An equal value returns early, before validation.
				if (width != value) {
					int oldWidth = ActualWidth;
					ArgumentGuard.CheckNotBelowMinusOne(value, "value");
					this.width = value;
					// As with PreferredWidth, the update depends on ActualWidth changing; setting
					// Width to -1 when the preference equals the old width changes nothing
					// visible.
					if (list != null && (flags & InternalFlags.Pending) == 0 && oldWidth != ActualWidth) {
						list.Columns.InvalidateLayout();
						((ThemedControlBase)list).UpdateMetrics();
					}
				}
			}
		}

		/// <summary>
		/// Stores the width without validation, pending check or refresh.
		/// </summary>
		internal void InternalSetWidth(int width) {
			this.width = width;
		}

		internal UserResizing InternalUserResizing {
			// Resolves Inherit to the list's setting; any explicit value stands.
			get {
				UserResizing ur = UserResizing;
				if (ur == UserResizing.Inherit) ur = list.UserResizing;
				return ur;
			}
		}

		internal ColumnFilterCollection InternalColumnFilters {
			get {return properties.GetObject(PropertyKey.ListColumnColumnFilters) as ColumnFilterCollection;}
		}

		internal ColumnBase InternalDataSource {
			get {return dataSource;}
		}

		/// <summary>
		/// Builds the per-item source used to show cells, chosen by ItemContentType. A new object
		/// is built on every call.
		/// </summary>
		internal DefaultItemSource InternalCreateDisplayElementTextEvaluator(int specificViewDisplayIndex, ListColumnCollection columns) {
			switch(ItemContentType) {
			case ContentType.CheckBox: {
				// Checkbox items compare storage text, with nulls replaced by NullText when set,
				// against the checked and unchecked strings from CheckStateString, or against
				// bool.TrueString and bool.FalseString.
				if (ArgumentGuard.IsSpecified(properties.GetString(PropertyKey.ListColumnCheckStateString))) {
					return new CheckStateSelector(GetStringSource(false), properties.GetString(PropertyKey.ListColumnCheckedString), properties.GetString(PropertyKey.ListColumnUncheckedString));
				}
				else {
					return new CheckStateSelector(GetStringSource(false), bool.TrueString, bool.FalseString);
				}
				}
			// Image content reads images straight from storage.
			case ContentType.Image: {
				return new ImageLoader(dataSource);
				}
			case ContentType.ImageTranslationList: {
				ImageTranslationList imageTranslationList = ImageTranslationList;
				// Without a translation list there is no source, and null is returned.
				if (imageTranslationList == null) return null;

				return new TranslatedImageSource(GetStringSource(false), imageTranslationList);
				}
			default: {
				string evaluatorMergeFormat = null;
				// specificViewDisplayIndex counts the following columns to merge into this one.
				// The merge needs ShowHideButton.ItemMergeFormat; without a format the count drops
				// to 0 and only this column is used.
				if (specificViewDisplayIndex > 0) {
					evaluatorMergeFormat = ShowHideButton.ItemMergeFormat;
					if (!ArgumentGuard.IsSpecified(evaluatorMergeFormat))
						specificViewDisplayIndex = 0;
				}

				// Slot 0 holds this column's UI text, and slot i the column i places after it. For
				// example, specificViewDisplayIndex 2 merges the columns at index, index + 1 and
				// index + 2.
				IDumpWriter[] dataSources = new IDumpWriter[specificViewDisplayIndex + 1];
				dataSources[0] = GetStringSource(true);
				if (specificViewDisplayIndex > 0)
				for (int i = 1; i <= specificViewDisplayIndex; ++i) {
					dataSources[i] = columns[index + i].GetStringSource(true);
				}
				return new CompositeTextSource(dataSources, specificViewDisplayIndex + 1, evaluatorMergeFormat, ItemTextRenderMethod);
				}
			}
		}

		/// <summary>
		/// Builds a row cursor for one sort key. With uiText, it compares formatted or
		/// translated strings ordinally or by culture, following the column's compare options.
		/// Unformatted string-backed columns reuse the native cursor.
		/// </summary>
		internal IRowBuffer CreateRowBuffer(bool uiText, CursorOptions options) {
			if (uiText) {
				// The format or translation layer, or the raw storage when neither applies.
				ColumnFilterView source = GetDataSourceWithPotentialStringFormat(true);
				if ((object)source == (object)dataSource) {
					// A raw string-backed column sorts with its own cursor.
					if (dataSource.IsStringBacked())
						return dataSource.CreateCursor(options);
					// A raw column that is not string-backed falls back to text built from its
					// values.
					uiText = false;
				}
				IDumpWriter stringSource;
				if (uiText || !dataSource.IsStringBacked() || dataSource.HasCursor(options)) {
					// PreloadValues selects FormattedValueSource over FormattedNullTextSource;
					// both get the row count and nullText.
					if ((options & CursorOptions.PreloadValues) == 0)
						stringSource = new FormattedNullTextSource(source, dataSource.GetRowCount(), nullText);
					else
						stringSource = new FormattedValueSource(source, dataSource.GetRowCount(), nullText);
				}
				else if (nullText == null)
					stringSource = new NullTextValueSource(source);
				else
					stringSource = new NullTextReplacer(source, nullText);

				// Ordinal compare options give a plain string comparer; any other options give
				// culture-aware comparison with the column's options and culture.
				if (dataSource.compareOptions == CompareOptions.Ordinal)
					return new StringCellComparer(stringSource);
				return new CultureStringCellComparer(stringSource, dataSource.compareOptions, dataSource.culture);
			}
			// Without uiText, the storage's own cursor is used.
			return dataSource.CreateCursor(options);
		}

		internal IDumpWriter GetStringSource(bool uiText) {
			return GetStringSource(uiText, nullText);
		}

		/// <summary>
		/// A null nullText keeps null values; otherwise each null is replaced by the given text,
		/// the same choice GetUniqueStrings makes.
		/// </summary>
		internal IDumpWriter GetStringSource(bool uiText, string nullText) {
			if (nullText == null)
				return new NullTextValueSource(GetDataSourceWithPotentialStringFormat(uiText));
			return new NullTextReplacer(GetDataSourceWithPotentialStringFormat(uiText), nullText);
		}

		internal TextFormatSpec InternalHeaderFormat {
			get {return headerFormatSettings;}
		}

		internal TextFormatSpec InternalItemFormat {
			get {return itemFormatSettings;}
		}

		internal int InternalLineThickness {
			// 0 when the line color is fully transparent, which includes the default Color.Empty;
			// otherwise the thickness of LineStyle.
			get {return LineColor.A > 0 ? PaintHelpers.GetLineThickness(LineStyle) : 0;}
		}

		/// <summary>
		/// Builds a filter test that compares each row with a typed value.
		/// </summary>
		internal IVisibilityTest InternalCreateComparer(object value, CompareMethod compareMethod) {
			// A null value on a reference-type column becomes a test against no value; on a
			// value-type column, null goes on to conversion.
			if (value == null && !dataSource.IsValueType()) {
				return InternalCreateComparerNoValue(compareMethod);
			}

			bool converted = false;
			// This conversion never throws; a value that cannot be converted ends as
			// EmptyPredicate below.
			value = ArgumentGuard.ChangeType(value, dataSource, false, ref converted);
			if (converted || ArgumentGuard.IsInstanceOf(value, dataSource)) {
				CursorOptions cursorFlags = CursorOptions.ValueSearch;
				// Equality methods are rewritten to their compare forms and add EqualityOnly, so
				// GetCursorForValue can answer with an equality comparer.
				switch (compareMethod) {
				case CompareMethod.EqualTo: {
					cursorFlags |= CursorOptions.EqualityOnly;
					compareMethod = CompareMethod.CompareEqual;
					break;}
				case CompareMethod.NotEqualTo: {
					cursorFlags |= CursorOptions.EqualityOnly;
					compareMethod = CompareMethod.CompareNotEqual;
					break;}
				}
				// The cursor carries the search value, and each ordering method is tested against
				// the opposite compare result: CompareLessThan with GreaterThan and
				// CompareGreaterThan with LessThan. The OrEqual predicate types cover the
				// inclusive forms.
				IRowBuffer tempComparer = dataSource.GetCursorForValue(cursorFlags, value);
				switch (compareMethod) {
				case CompareMethod.CompareLessThan: {
					return new ResultComparePredicate(tempComparer, CompareResult.GreaterThan);}
				case CompareMethod.CompareLessThanOrEqual: {
					return new ResultComparePredicateOrEqual(tempComparer, CompareResult.GreaterThan);}
				case CompareMethod.CompareEqual: {
					return new ResultComparePredicate(tempComparer, CompareResult.Equal);}
				case CompareMethod.CompareGreaterThan: {
					return new ResultComparePredicate(tempComparer, CompareResult.LessThan);}
				case CompareMethod.CompareGreaterThanOrEqual: {
					return new ResultComparePredicateOrEqual(tempComparer, CompareResult.LessThan);}
				// CompareNotEqual, the rewritten NotEqualTo and any other method all get the
				// negated test.
				default: {
					return new NegatedPredicate(tempComparer);}
				}
			}
			else {
				// A value that cannot become the column's type gets EmptyPredicate.
				return new EmptyPredicate();
			}
		}

		/// <summary>
		/// String filter over the column's text, either raw or as UI text.
		/// </summary>
		internal IVisibilityTest InternalCreateComparer(string value, CompareMethod compareMethod, bool uiText) {
			if (value == null) {
				return InternalCreateComparerNoValue(compareMethod);
			}

			IDumpWriter dataView = GetStringSource(uiText);
			switch(compareMethod) {
			// Equality and inequality use direct string predicates; only the ordering methods need
			// a comparer.
			case CompareMethod.EqualTo: {
				return new EqualsPredicate(dataView, value);}
			case CompareMethod.NotEqualTo: {
				return new NotEqualsPredicate(dataView, value);}
			default: {
				IRowBuffer tempComparer;
				if (dataSource.compareOptions == CompareOptions.Ordinal)
					tempComparer = new StringCellComparer(dataView);
				else
					tempComparer = new CultureStringCellComparer(dataView, dataSource.compareOptions, dataSource.culture);
				// The search value is set once on the comparer, and the predicates then test each
				// row against it.
				tempComparer.SetSearchValue(value);

				switch (compareMethod) {
				case CompareMethod.CompareLessThan: {
					return new ResultComparePredicate(tempComparer, CompareResult.GreaterThan);}
				case CompareMethod.CompareLessThanOrEqual: {
					return new ResultComparePredicateOrEqual(tempComparer, CompareResult.GreaterThan);}
				case CompareMethod.CompareEqual: {
					return new ResultComparePredicate(tempComparer, CompareResult.Equal);}
				case CompareMethod.CompareGreaterThan: {
					return new ResultComparePredicate(tempComparer, CompareResult.LessThan);}
				case CompareMethod.CompareGreaterThanOrEqual: {
					return new ResultComparePredicateOrEqual(tempComparer, CompareResult.LessThan);}
				default: {
					return new NegatedPredicate(tempComparer);}
				}
				}
			}
		}

		/// <summary>
		/// A string or Regex filter is passed, together with the text source, to
		/// NegatablePredicate.
		/// </summary>
		internal IVisibilityTest InternalCreateComparer(string value, bool uiText) {
			return new NegatablePredicate(GetStringSource(uiText), value);
		}

		internal IVisibilityTest InternalCreateComparer(System.Text.RegularExpressions.Regex value, bool uiText) {
			return new NegatablePredicate(GetStringSource(uiText), value);
		}

		/// <summary>
		/// The callback filter gets the raw storage, not a text source.
		/// </summary>
		internal IVisibilityTest InternalCreateComparer(MatchItemCallback value) {
			return new MatchItemPredicate(dataSource, value);
		}

		/// <summary>
		/// Tests against a missing value, using a comparer with no search value. CompareLessThan
		/// gets EmptyPredicate, EqualTo and CompareEqual share the Equal test, and NotEqualTo falls
		/// through to the negated one.
		/// </summary>
		IVisibilityTest InternalCreateComparerNoValue(CompareMethod compareMethod) {
			if (compareMethod == CompareMethod.CompareLessThan) {
				return new EmptyPredicate();
			}
			IRowBuffer tempComparer = new CellComparerBase(dataSource);
			switch (compareMethod) {
			case CompareMethod.CompareLessThanOrEqual: {
				return new ResultComparePredicateOrEqual(tempComparer, CompareResult.GreaterThan);}
			case CompareMethod.CompareEqual:
			case CompareMethod.EqualTo: {
				return new ResultComparePredicate(tempComparer, CompareResult.Equal);}
			case CompareMethod.CompareGreaterThan: {
				return new ResultComparePredicate(tempComparer, CompareResult.LessThan);}
			case CompareMethod.CompareGreaterThanOrEqual: {
				return new ResultComparePredicateOrEqual(tempComparer, CompareResult.LessThan);}
			default: {
				return new NegatedPredicate(tempComparer);}
			}
		}

		/// <summary>
		/// Chooses the view for UI text: translation list first, then TextFormat, otherwise the raw
		/// storage. Callers detect the last case by comparing the result's reference with
		/// dataSource.
		/// </summary>
		ColumnFilterView GetDataSourceWithPotentialStringFormat(bool uiText) {
			if (uiText) {
				if ((flags & InternalFlags.ItemHasStringTranslationList) != 0 && stringTranslationList != null)
					return new TranslatedTextSource(dataSource, stringTranslationList);
				string currentTextFormat = textFormat;
				if (ArgumentGuard.IsSpecified(currentTextFormat)) {
					bool standardFormatStringHasBeenFound = false;
					// A format of exactly "{0:X}" on a DateTime column is reduced to the
					// single specifier X for the date formatter. For example, "{0:d}" becomes "d".
					if (dataSource.IsDateTime() && currentTextFormat.Length == 5 && currentTextFormat[0] == '{' && currentTextFormat[1] == '0' && currentTextFormat[2] == ':' && currentTextFormat[4] == '}') {
						currentTextFormat = currentTextFormat.Substring(3, 1);
						standardFormatStringHasBeenFound = true;
					}
					// A null TextFormatProvider falls back to ArgumentGuard.CurrentCulture.
					IFormatProvider currentFormatProvider = textFormatProvider;
					if (currentFormatProvider == null) currentFormatProvider = ArgumentGuard.CurrentCulture;

					if (standardFormatStringHasBeenFound) {
						return new DateTimeFormatter(dataSource, currentTextFormat, currentFormatProvider);
					}
					else {
						// Any other format, such as "{0:N2}" or a date format with extra text,
						// goes to ColumnFormatter unchanged.
						return new ColumnFormatter(dataSource, currentTextFormat, currentFormatProvider);
					}
				}
			}
			return dataSource;
		}

		/// <summary>
		/// Maintained by InternalRecalcFlags whenever a button property changes.
		/// </summary>
		internal bool InternalHasButtons {
			get {return (flags & InternalFlags.HasButtons) != 0;}
		}

		// The members above under the names the row manager, the combo and the accessibles use.
		internal ColumnBase GetColumnData() {return dataSource;}
		/// <summary>
		/// GetColumnData and GetData return the current storage, which MakeDynamic and MakeUnbound
		/// can replace.
		/// </summary>
		internal ColumnBase GetData() {return dataSource;}
		internal IDumpWriter CreateDumpWriter(bool uiText, string nullText) {return GetStringSource(uiText, nullText);}
		internal IDumpWriter ResolveItemContent(bool uiText) {return GetStringSource(uiText);}
		/// <summary>
		/// Both item-source names build a new evaluator on every call.
		/// </summary>
		internal DefaultItemSource FindStringCachedItem(int specificViewDisplayIndex, ListColumnCollection columns) {return InternalCreateDisplayElementTextEvaluator(specificViewDisplayIndex, columns);}
		internal DefaultItemSource GetItemSource(int specificViewDisplayIndex, ListColumnCollection columns) {return InternalCreateDisplayElementTextEvaluator(specificViewDisplayIndex, columns);}
		/// <summary>
		/// The header check-state and image names derive their result from the header text on each
		/// call.
		/// </summary>
		internal CheckState GetHeaderCheckState() {return InternalGetCheckState();}
		internal Image GetHeaderImageFromList() {return InternalGetImage();}
		internal Image GetHeaderTranslatedImage() {return InternalGetImage();}
		internal TextFormatSpec GetHeaderFormat() {return headerFormatSettings;}
		internal TextFormatSpec GetHeaderTextFormat() {return headerFormatSettings;}
		internal TextFormatSpec GetItemTextFormat() {return itemFormatSettings;}
		internal UserResizing GetUserResizing() {return InternalUserResizing;}
		/// <summary>
		/// Stores the width without validation or refresh.
		/// </summary>
		internal void SetAutoSizedWidth(int width) {InternalSetWidth(width);}

		/// <summary>
		/// The width of the vertical line of the items: the thickness of the line style, or 0 when
		/// the line color is fully transparent.
		/// </summary>
		internal int ItemLineThickness() {
			return LineColor.A > 0 ? PaintHelpers.GetLineThickness(LineStyle) : 0;
		}

		/// <summary>
		/// Replaces the rows with count imported values.
		/// </summary>
		internal void SetData(int count, Array values, Type type) {
			// SetRowCount resizes the storage and the cell cache; SetRows then loads the values
			// and discards the cache.
			SetRowCount(count);
			SetRows(count, values, type);
		}

		/// <summary>
		/// HasButtons is set when any of the six button properties is non-null, and cleared
		/// otherwise.
		/// </summary>
		void InternalRecalcFlags() {
			if (CellButton != null || HeaderButton1 != null || HeaderButton2 != null || HeaderFilterButton != null || HeaderFilterBySelectionButton != null || ShowHideButton != null) {
				flags |= InternalFlags.HasButtons;
				return;
			}
			flags &= ~InternalFlags.HasButtons;
		}

		/// <summary>
		/// Derives the header check state from the header text. With CheckStateString "No,Yes", the
		/// header "No" gives Unchecked, "Yes" gives Checked and anything else Indeterminate.
		/// Without it, "False" and "True" are matched ordinally, and an unspecified header is
		/// Indeterminate.
		/// </summary>
		internal CheckState InternalGetCheckState() {
			string headerText = HeaderText;
			if (ArgumentGuard.IsSpecified(headerText)) {
				if (ArgumentGuard.IsSpecified(properties.GetString(PropertyKey.ListColumnCheckStateString))) {
					if (String.CompareOrdinal(headerText, properties.GetString(PropertyKey.ListColumnUncheckedString)) == 0) {
						return CheckState.Unchecked;
					}
					// string.Equals(string) is also ordinal, so both tests need an exact match
					// including case.
					if (headerText.Equals(properties.GetString(PropertyKey.ListColumnCheckedString))) {
						return CheckState.Checked;
					}
					return CheckState.Indeterminate;
				}
				if (String.CompareOrdinal(headerText, Boolean.FalseString) == 0)
					return CheckState.Unchecked;
				if (String.CompareOrdinal(headerText, Boolean.TrueString) == 0)
					return CheckState.Checked;
			}
			return CheckState.Indeterminate;
		}

		/// <summary>
		/// Looks up the header text in the image translation list; returns null when there is no
		/// list.
		/// </summary>
		internal Image InternalGetImage() {
			ImageTranslationList imageTranslationList = ImageTranslationList;
			return imageTranslationList != null ? imageTranslationList.FindImage(HeaderText) : null;
		}

		/// <summary>
		/// Returns the header text translated through the string translation list when one is set,
		/// and unchanged otherwise.
		/// </summary>
		internal string InternalGetText() {
			if (stringTranslationList != null)
				return stringTranslationList.FindString(HeaderText);
			return HeaderText;
		}

		/// <summary>
		/// Row-change notifications from the list. Each one applies the same change to the storage
		/// and, when it exists, to the cell accessible cache, so cached accessibles stay on their
		/// rows.
		/// </summary>
		internal void InsertRows(int row, int count) {
			dataSource.SetPair(row, count);
			if (cellAccessibles != null) cellAccessibles.SetPair(row, count);
		}

		internal void MoveRow(int target, int source) {
			dataSource.OnRangeChanged(target, source);
			if (cellAccessibles != null) cellAccessibles.OnRangeChanged(target, source);
		}

		/// <summary>
		/// rowCount is passed through, and start and count give a contiguous range.
		/// </summary>
		internal void RemoveRows(int rowCount, int start, int count) {
			dataSource.RemoveRange(rowCount, start, count);
			if (cellAccessibles != null) cellAccessibles.RemoveRange(rowCount, start, count);
		}

		/// <summary>
		/// Same, for a set of offsets instead of a range.
		/// </summary>
		internal void RemoveRows(int rowCount, int[] offsets, int count) {
			dataSource.RemoveIndices(rowCount, offsets, count);
			if (cellAccessibles != null) cellAccessibles.RemoveIndices(rowCount, offsets, count);
		}

		/// <summary>
		/// Drops the cache; the next cell request rebuilds it sized to the current row count.
		/// </summary>
		internal void ReleaseCellAccessibles() {
			cellAccessibles = null;
		}

		/// <summary>
		/// Row accessors use the new mapping from now on.
		/// </summary>
		internal void InternalSetDisplayIndex(ISpanLayout displayIndex) {
			this.displayIndex = displayIndex;
		}

		/// <summary>
		/// Sets the header text without a repaint.
		/// </summary>
		internal void InternalSetHeaderText(string text) {
			properties.SetObject(PropertyKey.ListColumnHeaderText, text);
		}

		/// <summary>
		/// Merged item text and header lookups use the new index from now on.
		/// </summary>
		internal void SetIndex(int index) {
			this.index = index;
		}

		internal void SetRowCount(int rowCount) {
			dataSource.SetRowCount(rowCount);
			if (cellAccessibles != null) {
				// Zero rows drops the cache instead of shrinking it; a later request rebuilds it.
				if (rowCount == 0) {
					cellAccessibles = null;
				}
				else {
					((ColumnBase)cellAccessibles).SetRowCount(rowCount);
				}
			}
		}

		/// <summary>
		/// Loads the array through the display mapping and then drops the cell cache, whatever its
		/// size.
		/// </summary>
		internal void SetRows(int row, Array values, Type type) {
			dataSource.LoadArray(row, values, type, displayIndex);
			cellAccessibles = null;
		}
		
		/// <summary>
		/// Sets exactly one of the two sort bits, or clears both. &amp; binds tighter than |, so
		/// Ascending becomes (flags without Descending) | Ascending.
		/// </summary>
		internal void InternalSetSortIndicator(Drawing.SortIndicator sortIndicator) {
			switch (sortIndicator) {
			case Drawing.SortIndicator.Ascending: {
				flags = flags & ~InternalFlags.Descending | InternalFlags.Ascending;
				break;}
			case Drawing.SortIndicator.Descending: {
				flags = flags & ~InternalFlags.Ascending | InternalFlags.Descending;
				break;}
			case Drawing.SortIndicator.None: {
				flags &= ~(InternalFlags.Ascending | InternalFlags.Descending);
				break;}
			default: {
				// An invalid value throws with the parameter name value and leaves flags
				// unchanged.
				throw new InvalidEnumArgumentException("value", (int)sortIndicator, typeof(Drawing.SortIndicator));}
			}
		}

		/// <summary>
		/// Write-side check: read-only storage is tested first, then the row range, so read-only is
		/// reported even for a bad row.
		/// </summary>
		void CheckAndBreakupRowRange(int row) {
			if (dataSource.IsDirty())
				throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ReadOnlyMsg));
			if (row < 0 || row >= dataSource.GetRowCount())
				throw new ArgumentOutOfRangeException("row");
		}

		/// <summary>
		/// Read-side check, limited to the row range.
		/// </summary>
		void CheckRowRange(int row) {
			if (row < 0 || row >= dataSource.GetRowCount())
				throw new ArgumentOutOfRangeException("row");
		}

		/// <summary>
		/// Stores a display style under the given key and moves the change handler from the old
		/// style to the new one. While pending, the old style counts as null and no handler moves;
		/// Initialize attaches it later.
		/// </summary>
		void SetDisplayStyle(PropertyKey ip, DisplayStyle displayStyle) {
			DisplayStyle oldDisplayStyle = (flags & InternalFlags.Pending) == 0 ? properties.GetObject(ip) as DisplayStyle : null;
			if (oldDisplayStyle != displayStyle) {
				if ((flags & InternalFlags.Pending) == 0)
					DisplayStyle.SetEventHandler(oldDisplayStyle, displayStyle, new EventHandler(HandleListenedToObjectChanged));
				properties.SetObject(ip, displayStyle);
				HandleListenedToObjectChanged();
			}
		}
	} //ListColumn


} //ListControls
