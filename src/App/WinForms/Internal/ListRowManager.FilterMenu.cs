/*
 * Opens, positions and fills header filter menus, lays out the designer action button, reports
 * hit-test and tooltip changes, builds find matchers, and composes merged header and cell text for
 * the row manager. ShowHeaderFilterMenu checks the column, then hands the header layout rectangles
 * to ShowFilterMenu. ShowFilterMenu builds an owner-drawn menu from one of three sources, measures
 * it, and places it below those rectangles within the screen's working area.
 * UpdateHitTestAndTooltip raises the hit-test notification, gets text from GetTooltipText, lets a
 * SetTooltip handler change it, and then applies it. Bit 256 of Flags turns filtering off, and the
 * Properties store holds the designer button and the display styles.
 */
namespace App.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;

	using Almelix.WinForms.Common;
	using Almelix.WinForms.Drawing;
	using Almelix.WinForms.Data;
	using Almelix.WinForms.ListControls;

internal partial class ListRowManager
{
/// <summary>
/// Removes every filter on the column and adds one new filter built from pattern. It marks the
/// column's filters as in use and then reapplies all column filters, passing on the user action and
/// key data.
/// </summary>
private void ApplyColumnFilter(int columnIndex, string pattern, ListUserAction action, char keyChar, Keys keyData)
{
ListColumn column;

	column = this.columnCollection.items[columnIndex];

ColumnFilterCollection filters;

	filters=column.ColumnFilters;

	filters.Clear();

	filters.Add(new ColumnFilter(pattern,true));
	column.ColumnFiltersInUse=true;

	this.ApplyColumnFilters(action,keyChar,keyData);
	return;
}

	/// <summary>
	/// Runs row and readiness checks and the column bounds check first. It throws
	/// InvalidOperationException if the column has no filter button, or if its header is hidden or
	/// off screen. For any other visibility it opens the menu, anchored to the header layout's
	/// toggle and menu rectangles.
	/// </summary>
	internal void ShowHeaderFilterMenu(int columnIndex)
{
	this.EnsureRows();

	this.EnsureReady();

	this.ValidateColumnBounds(columnIndex);

	if(this.columnCollection.items[columnIndex].HeaderFilterButton==null)
		throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ShowHeaderFilterButtonMenuMsg));

	switch(this.GetCellVisibility(columnIndex))
	{
		case Visibility.Hidden:
			throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.HeaderHiddenMsg));

		case Visibility.OffScreen:
			throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.HeaderOffScreenMsg));

		default:
ListHeaderLayout headerLayout;
			headerLayout=GetHeaderLayout(columnIndex);

			this.ShowFilterMenu(columnIndex,headerLayout.ToggleFilterBounds,headerLayout.FilterMenuBounds);

			break;
	}

	return;
}

/// <summary>
/// Builds the menu, measures its width with a temporary Graphics, and picks a screen X that keeps
/// it inside the working area. The menu is shown relative to the host control.
/// </summary>
private void ShowFilterMenu(int columnIndex, Rectangle toggleBounds, Rectangle menuBounds)
{
ListColumn column;

	column=this.columnCollection.items[columnIndex];

OwnerDrawContextMenu menu;
	menu=null;

PaintManager paintManager;

	paintManager=((ThemedControlBase)this.owner).CreatePaintManager(ElementState.Normal);

HeaderFilterButton filterButton;

	filterButton=column.HeaderFilterButton;

CustomMenu customMenu;
string[] cachedStrings;

	// If the chosen source gives nothing (a null or empty custom menu, or a null or empty string
	// array), menu stays null and the method returns without showing anything.
	switch(filterButton.menuSourceValue)
	{
		case FilterButtonMenuSource.CustomMenu:
			customMenu=filterButton.customMenuValue;

			if(customMenu!=null)
			{
				if(customMenu.Count>0)
					menu=new OwnerDrawContextMenu(paintManager,customMenu);
			}

			break;


		// Unique strings are computed only while staticStrings is null, and are then kept on the
		// button. Later openings reuse the stored array without reading the column again.
		case FilterButtonMenuSource.StaticStringArray:
			cachedStrings=filterButton.staticStrings;

			if(cachedStrings==null)
			{
				cachedStrings=column.GetUniqueStrings(100,true);

				filterButton.staticStrings=cachedStrings;
			}

			if(cachedStrings!=null)
			{
				if(cachedStrings.Length > 0)
					menu=new OwnerDrawContextMenu(paintManager,columnIndex,cachedStrings,new EventHandler(this.OnUniqueFilterMenuItemClick));
			}

			break;

		// Recomputes the unique strings on every opening. A non-empty array is passed to
		// ArgumentGuard.ReturnArray after the menu has been built from it.
		case FilterButtonMenuSource.UniqueList:
string[] uniqueStrings;
			uniqueStrings=column.GetUniqueStrings(100,true);

			if(uniqueStrings!=null)
			{
				if(uniqueStrings.Length>0)
				{
					menu=new OwnerDrawContextMenu(paintManager,columnIndex,uniqueStrings,new EventHandler(this.OnUniqueFilterMenuItemClick));

					ArgumentGuard.ReturnArray(uniqueStrings);
					uniqueStrings=null;
				}
			}

			break;
	}

	if(menu==null)
		return;

int menuWidth;

Control host;
	host=this.GetHostControl();

Graphics graphics;
	// This Graphics only measures the menu. The finally block disposes it even if GetMenuWidth
	// throws.
	graphics=host.CreateGraphics();

	try
	{
		menuWidth=menu.GetMenuWidth(graphics);
	}
	finally
	{
		if(graphics!=null)
			graphics.Dispose();
	}

Point location;
int left, right, top;

	// When both rectangles have width, the anchor spans both horizontally and starts one pixel
	// below the lower bottom edge. Example: toggle X 10..30 with bottom 20, and menu X 30..50 with
	// bottom 22, give left 10, right 50 and top 23.
	if(toggleBounds.Width>0&&menuBounds.Width>0)
	{
		left=Math.Min(toggleBounds.X,menuBounds.X);
		right=Math.Max(toggleBounds.Right,menuBounds.Right);

		top=Math.Max(toggleBounds.Bottom,menuBounds.Bottom);
		top=checked(top+1);
	}
	else if(toggleBounds.Width>0)
	{
		left=toggleBounds.X;

		right=toggleBounds.Right;

		top=checked(toggleBounds.Bottom+1);
	}
	else if(menuBounds.Width>0)
	{
		left=menuBounds.X;

		right=menuBounds.Right;

		top=checked(menuBounds.Bottom+1);
	}
	else
	{
		// When neither rectangle has width, the menu opens at the mouse position in host client
		// coordinates, and no edge adjustment is made.
		location=this.GetCursorPosition();

		menu.Show(host,location);
		return;
	}

	// Left/top and right/top are converted to screen coordinates separately. After the second
	// call, location holds the screen position of the anchor's right edge and its top.
	location=new Point(left,top);

	location=host.PointToScreen(location);

	left=location.X;

	location.X=right;
	location.Y=top;

	location=host.PointToScreen(location);

	right=location.X;

Rectangle workingArea;
	workingArea=Screen.FromControl(host).WorkingArea;

	// In right-to-left layout the menu's right edge lines up with the anchor's right edge. If that
	// makes X negative, it aligns left instead; if that would pass the working-area width, it is
	// centred. Example: width 800, menu 300, right 200 gives -100, then left 150 gives 450 <= 800,
	// so X = 150.
	if(this.IsRightToLeft()==true)
	{
		location.X=checked(right-menuWidth);

		if(location.X<0)
		{
			if(checked(left+menuWidth)>workingArea.Width)
				location.X=checked(workingArea.Width-menuWidth)/2;
			else
				location.X=left;
		}
	}
	else
	{
		// In left-to-right layout the menu lines up left. If it would pass the working-area width,
		// it aligns right, and if that makes X negative it is centred. Example: width 800 and menu
		// 300 centre at (800-300)/2 = 250.
		location.X=left;

		if(checked(left+menuWidth)>workingArea.Width)
		{
			if(checked(right-menuWidth)<0)
				location.X=checked(workingArea.Width-menuWidth)/2;
			else
				location.X=checked(right-menuWidth);
		}
	}

	// Show expects coordinates relative to the host, so the screen point is converted back.
	location=host.PointToClient(location);

	menu.Show(host,location);
	return;
}

	/// <summary>
	/// Filtering counts as enabled while bit 256 of Flags is clear.
	/// </summary>
	internal bool GetFilterEnabled()
{
	return((this.Flags&256)==0);
}

	/// <summary>
	/// Does nothing when the state is unchanged. Enabling clears the bit and calls UpdateMetrics;
	/// disabling only sets the bit.
	/// </summary>
	internal void SetFilterEnabled(bool enabled)
{
	if(this.GetFilterEnabled()!=enabled)
	{
		if(enabled==true)
		{
			this.Flags&=~256;
			((ThemedControlBase)this.owner).UpdateMetrics();
		}
		else
			this.Flags|=256;
	}
	return;
}

	/// <summary>
	/// Returns null when no button is stored under ActionButton, or when the stored object is not a
	/// Button.
	/// </summary>
	internal Button GetDesignerButton()
{
	return this.Properties.GetObject(ComponentKey.ActionButton) as Button;
}

/// <summary>
/// Uses ItemBounds when it has height. Otherwise it takes the client area minus the group header
/// and column header at the top, the horizontal scrollbar at the bottom and the vertical
/// scrollbar's width. In right-to-left layout the vertical scrollbar is on the left, so X also
/// moves. Example: client 0,0,200x150, column header 20, both scrollbars 17, left-to-right, gives
/// 0,20,183x113.
/// </summary>
private Rectangle GetButtonBounds()
{

Rectangle bounds;

	if(ItemBounds.Height>0)
		bounds=this.ItemBounds;
	else
	{
		bounds=this.ClientArea;

		if(this.GroupHeaderBounds.Height>0)
		{
			bounds.Y=checked(bounds.Y+GroupHeaderBounds.Height);
			bounds.Height=checked(bounds.Height-GroupHeaderBounds.Height);
		}

		if(this.ColumnHeaderBounds.Height>0)
		{
			bounds.Y=checked(bounds.Y+ColumnHeaderBounds.Height);
			bounds.Height=checked(bounds.Height-ColumnHeaderBounds.Height);
		}

		if(this.HorizontalScrollBounds.Height>0)
			bounds.Height=checked(bounds.Height-HorizontalScrollBounds.Height);

		if(this.VerticalScrollBounds.Width>0)
		{
			bounds.Width=checked(bounds.Width-VerticalScrollBounds.Width);

			if(this.IsRightToLeft()==true)
				bounds.X=checked(bounds.X+VerticalScrollBounds.Width);
		}
	}

	return bounds;
}

/// <summary>
/// Creates the button on first use and keeps it in Properties. It is placed 100x24 at the
/// bottom-left of the area after a 4-pixel inset. If the area is too small, an existing button is
/// collapsed to an empty rectangle, and no button is created.
/// </summary>
private void LayoutDesignerButton()
{
Button button;

	button = this.Properties.GetObject(ComponentKey.ActionButton) as Button;

Rectangle bounds;

	bounds = GetButtonBounds();

	if(bounds.Width > 0 && bounds.Height > 0)
	{
		if(bounds.Width > 4 && bounds.Height > 4)
			bounds.Inflate(-4, -4);

		// The area needs room for a default row plus the 24-pixel button, and at least 100 pixels
		// of width. Example: 300x200 after the inset with DefaultRowHeight 20 passes (200 >= 44),
		// giving X..X+100 by Bottom-24..Bottom.
		if(bounds.Height >= checked(this.DefaultRowHeight + 24) && bounds.Width >= 100)
		{
			bounds = checked(Rectangle.FromLTRB(bounds.X, bounds.Bottom - 24, bounds.X + 100, bounds.Bottom));
		}
		else
		{
			if(button == null)
				return;

			bounds = Rectangle.Empty;
		}
	}

bool created;

	created = false;

	if(button == null)
	{
		button = new Button();
		button.Cursor = Cursors.Arrow;
		button.FlatStyle = FlatStyle.System;
		button.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)0));
		
		button.Size = new Size(100, 24);

		button.Text = ImageResources.GetString(ResourceKeys.DesignerVerb);

		this.Properties.SetObject(ComponentKey.ActionButton, button);

		created = true;
	}

	button.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);

	// Only a newly created button is added to the owner's controls (with layout suspended) and
	// gets its Click handler. Repeated layout calls therefore never attach the handler twice.
	if(created)
	{
		this.owner.SuspendLayoutBase();

		try
		{
			this.owner.Controls.Add(button);
		}
		finally
		{
			this.owner.ResumeLayoutBase();
		}

		button.Click += new EventHandler(this.owner.OnSettingsVerbClick);
	}

	return;
}

	protected virtual bool CanEditContent()
{
	return true;
}

	protected virtual BorderStyle GetBorderStyle()
{
	return this.owner.BorderStyle;
}

	internal virtual ScrollMode GetFocusMode()
{
	if(this.owner.Focused==true)
		return(ScrollMode.Auto);

	return(ScrollMode.Off);
}

	protected virtual int GetDefaultIndex()
{
	return -1;
}

	private Point GetCursorPosition()
{
Control host;
	host = this.GetHostControl();

	// With no host control the cursor position falls back to Point.Empty.
	if(host == null)
		return Point.Empty;

	return(host.PointToClient(Control.MousePosition));
}

	internal virtual Control GetHostControl()
{
	return this.owner;
}

protected virtual void OnBindingMemberChanged()
{
	((itList)this.owner).OnAutoFindMemberChanged(EventArgs.Empty);
	return;
}

internal virtual void FocusRectVisible() {}

protected virtual void OnSelectionChanged(ISpanLayout newLayout, ISpanLayout oldLayout) {}

protected virtual void OnRowsReversed() {}

protected virtual void OnColumnResized(int index, int count) {}

protected virtual void OnIndexChanged(int newIndex, int oldIndex) {}

protected virtual void OnRangeChanged(int start, int count) {}

/// <summary>
/// Every action other than AutoFindKeyPress clears the type-ahead text. The bound-item notification
/// is raised when a binding member is set and its column has resolved, or, with no binding member,
/// when BoundCol is a valid column index.
/// </summary>
internal virtual void HandleUserAction(ListUserAction action)
{
	if(action!=ListUserAction.AutoFindKeyPress)
		this.ClearTypeAhead();

	if(ArgumentGuard.HasText(this.BoundMemberInfo.BindingMember))
	{
		if(this.BoundMemberColumn!=null)
			this.owner.OnBoundItemChanged(EventArgs.Empty);
	}
	else
	{
int boundColumnIndex;
		boundColumnIndex=this.BoundCol;

		if(boundColumnIndex>=0&&boundColumnIndex<this.columnCollection.count)
			this.owner.OnBoundItemChanged(EventArgs.Empty);
	}

	return;
}

protected virtual void OnColumnChanged(int index) {}

	protected virtual bool IsListStyle()
{
	return true;
}

/// <summary>
/// When layout is not deferred, registered handlers are fetched and called directly; when it is
/// deferred, the owner's OnHitTestChanged and OnSetTooltip are called instead. Tooltip text is only
/// looked up while no mouse button is pressed; otherwise SetTooltip receives null.
/// </summary>
protected void UpdateHitTestAndTooltip()
{
bool layoutDeferred;

	layoutDeferred=this.owner.IsLayoutDeferred();

ListHitTestChangedEventArgs hitTestArgs;
ListHitTestChangedEventHandler hitTestHandler;

	if(layoutDeferred==false)
	{
		hitTestHandler=((ThemedControlBase)this.owner).GetHandler(HandlerKey.HitTestChanged) as ListHitTestChangedEventHandler;

		if(hitTestHandler!=null)
		{
			hitTestArgs=new ListHitTestChangedEventArgs(this.HitTest);
			hitTestHandler(this.owner,hitTestArgs);
			hitTestHandler=null;
		}
	}
	else
	{
		hitTestArgs=new ListHitTestChangedEventArgs(this.HitTest);
		this.owner.OnHitTestChanged(hitTestArgs);
	}

string tooltipText;
	tooltipText=null;

SetListTooltipEventArgs tooltipArgs;
	tooltipArgs=null;

	if(Control.MouseButtons==MouseButtons.None)
	{
		tooltipText=this.GetTooltipText();

	// SetTooltip event.

		if(layoutDeferred==false)
		{
			SetListTooltipEventHandler tooltipHandler;

			tooltipHandler = ((ThemedControlBase)this.owner).GetHandler(HandlerKey.SetTooltip) as SetListTooltipEventHandler;

			if(tooltipHandler!=null)
			{
				tooltipArgs = new SetListTooltipEventArgs(this.HitTest);

				if(tooltipText != null)
					tooltipArgs.tooltipText = tooltipText;

				tooltipHandler(this.owner,tooltipArgs);
				tooltipHandler=null;
			}
		}
		else
		{
			tooltipArgs = new SetListTooltipEventArgs(this.HitTest);

			if(tooltipText!=null)
				tooltipArgs.tooltipText=tooltipText;

			this.owner.OnSetTooltip(tooltipArgs);
		}
	}

	// A SetTooltip handler may replace the text, even with null, and its value wins over the
	// computed one.
	if(tooltipArgs != null)
	{
		if(tooltipArgs.tooltipText != tooltipText)
			tooltipText = tooltipArgs.tooltipText;
	}

	this.SetTooltip(tooltipText);
	return;
}

	/// <summary>
	/// Uses SortState as three states. Unsorted means there are no rows or no filters. Descending
	/// means the column has filters, they are in use, and filters are active. Ascending means the
	/// column has filters that are not applied. GetTooltipText maps Ascending to the apply tooltip
	/// and Descending to the remove tooltip.
	/// </summary>
	internal SortState GetColumnFilterState(ListColumn column)
{
	if(this.rowCount > 0)
	{
ColumnFilterCollection filters;
		filters=column.InternalColumnFilters;

		if(filters!=null&&filters.Count>0)
		{
			if(this.ActiveFilters.Count()>0&&column.ColumnFiltersInUse==true)
				return SortState.Descending;

			return SortState.Ascending;
		}
	}

	return SortState.Unsorted;
}

/// <summary>
/// Chooses text by hit-test region and element, and returns null for elements that have no tooltip.
/// </summary>
private string GetTooltipText()
{
ListColumnCollection columns;

	columns=this.columnCollection;

ListGroupHeaderSettings groupSettings;
ShowHideButton groupShowHideButton;
ListColumn column;
ShowHideButton columnShowHideButton;
SortState filterState;

	switch(this.HitTest.Region)
	{
		case ListRegion.GroupHeaderRow:
			// Without GroupColumnIndexes, group header settings come from column 0. Otherwise
			// MouseCol is mapped through GroupColumnIndexes to the real column.
			if(this.GroupColumnIndexes==null)
				groupSettings=columns.items[0].GroupHeaderSettings;
			else
				groupSettings=columns.items[this.GroupColumnIndexes[this.HitTest.MouseCol]].GroupHeaderSettings;

			if(groupSettings==null)
				return null;

ListElement element;
			element=this.HitTest.Element;

			switch(element)
			{
				case ListElement.HeaderButton1:
					return groupSettings.Button1.TooltipText;

				case ListElement.HeaderButton2:
					return groupSettings.Button2.TooltipText;

				case ListElement.HeaderButton3:
					return groupSettings.Button3.TooltipText;

				case ListElement.HeaderButton4:
					return groupSettings.Button4.TooltipText;

				case ListElement.ShowHideButton:
					groupShowHideButton=groupSettings.ShowHideButton;

					if(groupShowHideButton.hiddenFlag==true)
						return groupShowHideButton.ShowTooltipText;

					return groupShowHideButton.HideTooltipText;
			}

			break;


		case ListRegion.HeaderRow:
			column=columns.items[this.HitTest.MouseCol];

			switch(this.HitTest.Element)
			{
				// The analysis, filter menu and sort indicator elements give no tooltip here and
				// fall through to null.
				case ListElement.Analysis:
					break;

				case ListElement.FilterMenuButton:
					break;

				case ListElement.SortIndicator:
					break;

				case ListElement.None:
				case ListElement.Content:
					return column.HeaderTooltipText;

				case ListElement.HeaderButton1:
					return column.HeaderButton1.TooltipText;

				case ListElement.HeaderButton2:
					return column.HeaderButton2.TooltipText;

				case ListElement.FilterBySelectionButton:
					return column.HeaderFilterBySelectionButton.TooltipText;

				case ListElement.ShowHideButton:
					columnShowHideButton=column.ShowHideButton;

					if(columnShowHideButton.hiddenFlag==true)
						return columnShowHideButton.ShowTooltipText;

					return columnShowHideButton.HideTooltipText;

				case ListElement.ToggleFilterButton:
					filterState=GetColumnFilterState(column);

					if(filterState==SortState.Ascending)
						return column.HeaderFilterButton.ApplyFilterTooltipText;

					if(filterState==SortState.Descending)
						return column.HeaderFilterButton.RemoveFilterTooltipText;

					break;
			}

			break;

		case ListRegion.ListRows:
			if(this.HitTest.Element==ListElement.CellButton)
				return columns.items[this.HitTest.MouseCol].CellButton.TooltipText;

			break;
	}

	return null;
}

	protected virtual void SetTooltip(string text)
{
	((ThemedControlBase)this.owner).SetToolTipText(this.owner,text);
	return;
}

/// <summary>
/// Builds one matcher per FindInfo against its column, choosing the comparer overload by filter
/// type. A single matcher is returned as it is; two or more, or none, are wrapped in a
/// CompositeRowMatcher. An unlisted filter type leaves a null entry.
/// </summary>
private IVisibilityTest BuildFindMatchers(FindInfo[] findInfos)
{
int count;
	count = findInfos.Length;

IVisibilityTest[] matchers;
	matchers = new IVisibilityTest[count];

	for(int i = 0; i < count; i++)
	{
FindInfo findInfo;
	findInfo = findInfos[i];

ListColumn column;

	column = this.columnCollection.items[((ColInfo)findInfo).colIndex];

		switch(findInfo.filterType)
		{
			case FindMatchInfoType.Compare:
				matchers[i] = column.InternalCreateComparer(findInfo.CompareTo,findInfo.CompareMethod);
				break;

			case FindMatchInfoType.CompareString:
				matchers[i] = column.InternalCreateComparer(findInfo.CompareToString,findInfo.CompareMethod,findInfo.CompareUIText);
				break;

			case FindMatchInfoType.Regex:
				matchers[i] = column.InternalCreateComparer(findInfo.Regex,findInfo.CompareUIText);
				break;

			case FindMatchInfoType.RegularExpression:
				matchers[i] = column.InternalCreateComparer(findInfo.RegularExpression,findInfo.CompareUIText);
				break;

			case FindMatchInfoType.MatchItemCallback:
MatchInfo matchInfo;

			matchInfo=((object)findInfo) as MatchInfo;
				matchers[i] = column.InternalCreateComparer(matchInfo.MatchItemCallback);
				break;
		}
	}

	if(count == 1)
		return matchers[0];

	return(new CompositeRowMatcher(count,matchers));
}

	/// <summary>
	/// ItemIndexes[columnIndex] counts the following columns merged into this header. Without
	/// merging, or without a HeaderMergeFormat, the column's own text is returned. Otherwise the
	/// texts of columnIndex through columnIndex+n are formatted with the invariant culture and then
	/// unescaped. Example: n=1, format "{0} / {1}", texts "First" and "Last" give "First / Last".
	/// </summary>
	internal string GetHeaderText(int columnIndex, ListColumn column)
{
string mergeFormat;

	if(this.ItemIndexes==null||this.ItemIndexes[columnIndex]==0)
	{
		if(column.HeaderContentType==ContentType.Text)
			return column.HeaderText;

		if(column.HeaderContentType==ContentType.StringTranslationList)
			return column.InternalGetText();
	}

	mergeFormat=column.ShowHideButton.HeaderMergeFormat;

	if(!ArgumentGuard.HasText(mergeFormat))
	{
		if(column.HeaderContentType==ContentType.Text)
			return column.HeaderText;

		if(column.HeaderContentType==ContentType.StringTranslationList)
			return column.InternalGetText();
	}

int mergedCount;
	mergedCount=this.ItemIndexes[columnIndex];

string[] texts;
	texts=new string[checked(mergedCount+1)];

	for(int i=0; i<=mergedCount; i=checked(i+1))
	{
ListColumn textColumn;

		if(i>0)
			textColumn=this.columnCollection.items[checked(columnIndex+i)];
		else
			textColumn=column;

		column=textColumn;

		if(textColumn.HeaderContentType==ContentType.Text)
			texts[i]=textColumn.HeaderText;
		else if(textColumn.HeaderContentType==ContentType.StringTranslationList)
			texts[i]=textColumn.InternalGetText();
	}

	// Entries for other content types stay null, and string.Format renders them as empty.
	// Regex.Unescape turns escape sequences in the result, such as \t, into characters.
	return Regex.Unescape(string.Format(ArgumentGuard.InvariantCulture,mergeFormat,(object[])texts));
}

	/// <summary>
	/// Works like GetHeaderText, but uses the row's cell strings from GetString and the
	/// ItemMergeFormat.
	/// </summary>
	internal string GetItemText(int columnIndex, ListColumn column, int row)
{
string mergeFormat;

	if(this.ItemIndexes==null||this.ItemIndexes[columnIndex]==0)
	{
		if(column.ItemContentType==ContentType.Text||column.ItemContentType==ContentType.StringTranslationList)
			return column.GetString(row,true);
	}

	mergeFormat=column.ShowHideButton.ItemMergeFormat;

	if(!ArgumentGuard.HasText(mergeFormat))
	{
		if(column.ItemContentType==ContentType.Text||column.ItemContentType==ContentType.StringTranslationList)
			return column.GetString(row,true);
	}

int mergedCount;
	mergedCount=this.ItemIndexes[columnIndex];

string[] texts;
	texts=new string[checked(mergedCount+1)];

	for(int i=0; i<=mergedCount; i=checked(i+1))
	{
		if(i>0)
			column=this.columnCollection.items[checked(columnIndex+i)];

		if(column.ItemContentType==ContentType.Text||column.ItemContentType==ContentType.StringTranslationList)
			texts[i]=column.GetString(row,true);
	}

	return Regex.Unescape(string.Format(ArgumentGuard.InvariantCulture,mergeFormat,(object[])texts));
}

/// <summary>
/// Returns early when the same style object is already stored. Otherwise it passes the old style,
/// the new style and HandleStyleChanged to DisplayStyle.SetEventHandler, stores the new style, and
/// repaints the item area only when it has width and rows are shown.
/// </summary>
private void SetDisplayStyle(ComponentKey key, DisplayStyle style)
{
DisplayStyle oldStyle;
	oldStyle=this.Properties.GetObject(key) as DisplayStyle;

	if((object)oldStyle==(object)style)
		return;

	DisplayStyle.SetEventHandler(oldStyle,style,new EventHandler(this.HandleStyleChanged));

	this.Properties.SetObject(key,style);

	if(this.ItemBounds.Width>0&&this.HasShownRows())
		((ThemedControlBase)this.owner).InvalidateRegion(this.ItemBounds);

	return;
}
}
}
