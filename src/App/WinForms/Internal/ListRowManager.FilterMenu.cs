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
private void ApplyColumnFilter(int A_0, string A_1, ListUserAction A_2, char A_3, Keys A_4)
{
ListColumn ht;

	ht = this.columnCollection.items[A_0];

ColumnFilterCollection ia;

	ia=ht.ColumnFilters;

	// Any existing filters on the column are replaced, so after this the column holds exactly one
	// filter.
	ia.Clear();

	ia.Add(new ColumnFilter(A_1,true));
	ht.ColumnFiltersInUse=true;

	this.ApplyColumnFilters(A_2,A_3,A_4);
	return;
}

	internal void ShowHeaderFilterMenu(int A_0)
{
	this.EnsureRows();

	this.EnsureReady();

	// Preconditions in order: rows ready, control ready, index in range, and the column has a
	// filter button. Only then is header visibility checked, so each failure raises its own
	// message.
	this.ValidateColumnBounds(A_0);

	if(this.columnCollection.items[A_0].HeaderFilterButton==null)
		throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ShowHeaderFilterButtonMenuMsg));

	switch(this.GetCellVisibility(A_0))
	{
		case Visibility.Hidden:
			throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.HeaderHiddenMsg));

		case Visibility.OffScreen:
			throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.HeaderOffScreenMsg));

		default:
ListHeaderLayout @if;
			@if=GetHeaderLayout(A_0);

			this.ShowFilterMenu(A_0,@if.ToggleFilterBounds,@if.FilterMenuBounds);

			break;
	}

	return;
}

private void ShowFilterMenu(int A_0, Rectangle A_1, Rectangle A_2)
{
ListColumn ht;

	ht=this.columnCollection.items[A_0];

OwnerDrawContextMenu ia;
	ia=null;

PaintManager id;

	id=((ThemedControlBase)this.owner).CreatePaintManager(ElementState.Normal);

HeaderFilterButton @if;

	@if=ht.HeaderFilterButton;

CustomMenu @in;
string[] @is;

	switch(@if.menuSourceValue)
	{
		case FilterButtonMenuSource.CustomMenu:
			@in=@if.customMenuValue;

			if(@in!=null)
			{
				if(@in.Count>0)
					ia=new OwnerDrawContextMenu(id,@in);
			}

			break;


		case FilterButtonMenuSource.StaticStringArray:
			// Strings cached on the button are reused. When none are cached, up to 100 unique
			// values are read once and stored, so later openings skip the scan.
			@is=@if.staticStrings;

			if(@is==null)
			{
				@is=ht.GetUniqueStrings(100,true);

				@if.staticStrings=@is;
			}

			if(@is!=null)
			{
				if(@is.Length > 0)
					ia=new OwnerDrawContextMenu(id,A_0,@is,new EventHandler(this.OnUniqueFilterMenuItemClick));
			}

			break;

		case FilterButtonMenuSource.UniqueList:
string[] on;
			// Unlike the static source, the unique list is rebuilt on every opening and never
			// cached.
			on=ht.GetUniqueStrings(100,true);

			if(on!=null)
			{
				if(on.Length>0)
				{
					ia=new OwnerDrawContextMenu(id,A_0,on,new EventHandler(this.OnUniqueFilterMenuItemClick));

					ArgumentGuard.ReturnArray(on);
					on=null;
				}
			}

			break;
	}

	// An empty or absent menu source shows nothing and does not throw.
	if(ia==null)
		return;

int or;

Control pm;
	pm=this.GetHostControl();

Graphics tm;
	tm=pm.CreateGraphics();

	// The graphics object is used only to measure the menu width and is disposed even when
	// measuring throws.
	try
	{
		or=ia.GetMenuWidth(tm);
	}
	finally
	{
		if(tm!=null)
			((IDisposable)tm).Dispose();
	}

Point @add;
int @and, bdv, bdw;

	if(A_1.Width>0&&A_2.Width>0)
	{
		@and=Math.Min(A_1.X,A_2.X);
		bdv=Math.Max(A_1.Right,A_2.Right);

		bdw=Math.Max(A_1.Bottom,A_2.Bottom);
		// Both rectangles give the menu span: leftmost left edge to rightmost right edge, and one
		// pixel below the lower bottom so the menu opens just under the header.
		bdw=checked(bdw+1);
	}
	else if(A_1.Width>0)
	{
		@and=A_1.X;

		bdv=A_1.Right;

		bdw=checked(A_1.Bottom+1);
	}
	else if(A_2.Width>0)
	{
		@and=A_2.X;

		bdv=A_2.Right;

		bdw=checked(A_2.Bottom+1);
	}
	else
	{
		// With no toggle or menu rectangle there is no header area to anchor to, so the menu opens
		// at the current cursor in host client coordinates.
		@add=this.GetCursorPosition();

		ia.Show(pm,@add);
		return;
	}

	@add=new Point(@and,bdw);

	// The left and right edges are converted to screen coordinates one at a time, because the fit
	// test below is against the screen working area.
	@add=pm.PointToScreen(@add);

	@and=@add.X;

	@add.X=bdv;
	@add.Y=bdw;

	@add=pm.PointToScreen(@add);

	bdv=@add.X;

Rectangle bdx;
	bdx=Screen.FromControl(pm).WorkingArea;

	if(this.IsRightToLeft()==true)
	{
		// Right-to-left aligns the menu's right edge with the span's right edge. If that would
		// start left of zero, it falls back to the left edge, or is centred on the working area
		// when the left edge would also overflow. For example, width 1000 and menu 300 give X =
		// 350.
		@add.X=checked(bdv-or);

		if(@add.X<0)
		{
			if(checked(@and+or)>bdx.Width)
				@add.X=checked(bdx.Width-or)/2;
			else
				@add.X=@and;
		}
	}
	else
	{
		@add.X=@and;

		// Left-to-right aligns to the left edge first and only right-aligns or centres when the
		// menu would run past the working area width. Note that the test uses the working area's
		// Width and not its Right.
		if(checked(@and+or)>bdx.Width)
		{
			if(checked(bdv-or)<0)
				@add.X=checked(bdx.Width-or)/2;
			else
				@add.X=checked(bdv-or);
		}
	}

	// Show takes client coordinates, so the chosen screen point is converted back to the host.
	@add=pm.PointToClient(@add);

	ia.Show(pm,@add);
	return;
}

	/// <summary>
	/// Bit 256 set means filtering is disabled, so this returns true while filtering is enabled.
	/// </summary>
	internal bool GetFilterEnabled()
{
	return((this.Flags&256)==0);
}

	internal void SetFilterEnabled(bool A_0)
{
	if(this.GetFilterEnabled()!=A_0)
	{
		if(A_0==true)
		{
			// Only re-enabling asks the owner for a layout pass. Disabling just sets the bit.
			this.Flags&=~256;
			((ThemedControlBase)this.owner).UpdateMetrics();
		}
		else
			this.Flags|=256;
	}
	return;
}

	internal Button GetDesignerButton()
{
	return this.Properties.GetObject(ComponentKey.ActionButton) as Button;
}

private Rectangle GetButtonBounds()
{

Rectangle ht;

	// With no item area, the button area is the client area minus the bands taken from the top,
	// minus the bottom band and the scroll strip. In right-to-left the strip is on the left, so X
	// also moves right.
	if(ItemBounds.Height>0)
		ht=this.ItemBounds;
	else
	{
		ht=this.ClientArea;

		if(this.GroupHeaderBounds.Height>0)
		{
			ht.Y=checked(ht.Y+GroupHeaderBounds.Height);
			ht.Height=checked(ht.Height-GroupHeaderBounds.Height);
		}

		if(this.ColumnHeaderBounds.Height>0)
		{
			ht.Y=checked(ht.Y+ColumnHeaderBounds.Height);
			ht.Height=checked(ht.Height-ColumnHeaderBounds.Height);
		}

		if(this.HorizontalScrollBounds.Height>0)
			ht.Height=checked(ht.Height-HorizontalScrollBounds.Height);

		if(this.VerticalScrollBounds.Width>0)
		{
			ht.Width=checked(ht.Width-VerticalScrollBounds.Width);

			if(this.IsRightToLeft()==true)
				ht.X=checked(ht.X+VerticalScrollBounds.Width);
		}
	}

	return ht;
}

private void LayoutDesignerButton()
{
Button ht;

	ht = this.Properties.GetObject(ComponentKey.ActionButton) as Button;

Rectangle ia;

	ia = GetButtonBounds();

	if(ia.Width > 0 && ia.Height > 0)
	{
		if(ia.Width > 4 && ia.Height > 4)
			ia.Inflate(-4, -4);

		// The button is fixed at 100 by 24, anchored bottom-left inside a 4-pixel inset. It is
		// placed only when one default row plus 24 fits. Otherwise an existing button collapses to
		// an empty rectangle, and no new one is created.
		if(ia.Height >= checked(this.DefaultRowHeight + 24) && ia.Width >= 100)
		{
			ia = checked(Rectangle.FromLTRB(ia.X, ia.Bottom - 24, ia.X + 100, ia.Bottom));
		}
		else
		{
			// A zero or negative area falls through with the bounds unchanged, so the button is
			// still created or moved.
			if(ht == null)
				return;

			ia = Rectangle.Empty;
		}
	}

bool id;

	id = false;

	if(ht == null)
	{
		ht = new Button();
		ht.Cursor = Cursors.Arrow;
		ht.FlatStyle = FlatStyle.System;
		ht.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)0));
		
		ht.Size = new Size(100, 24);

		ht.Text = ImageResources.GetString(ResourceKeys.DesignerVerb);

		this.Properties.SetObject(ComponentKey.ActionButton, ht);

		id = true;
	}

	ht.SetBounds(ia.X, ia.Y, ia.Width, ia.Height);

	// The click handler is attached only when the button is first created, so repeated layouts
	// never subscribe it twice.
	if(id)
	{
		this.owner.SuspendLayoutBase();

		try
		{
			this.owner.Controls.Add(ht);
		}
		finally
		{
			this.owner.ResumeLayoutBase();
		}

		ht.Click += new EventHandler(this.owner.OnSettingsVerbClick);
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
Control ht;
	ht = this.GetHostControl();

	if(ht == null)
		return Point.Empty;

	return(ht.PointToClient(Control.MousePosition));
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

protected virtual void OnSelectionChanged(ISpanLayout A_0, ISpanLayout A_1) {}

protected virtual void OnRowsReversed() {}

protected virtual void OnColumnResized(int A_0, int A_1) {}

protected virtual void OnIndexChanged(int A_0, int A_1) {}

protected virtual void OnRangeChanged(int A_0, int A_1) {}

internal virtual void HandleUserAction(ListUserAction A_0)
{
	if(A_0!=ListUserAction.AutoFindKeyPress)
		this.ClearTypeAhead();

	if(ArgumentGuard.HasText(this.BindingInfo2.BindingMember))
	{
		if(this.ActiveColumn!=null)
			this.owner.OnBoundItemChanged(EventArgs.Empty);
	}
	else
	{
int ht;
		ht=this.BoundCol;

		if(ht>=0&&ht<this.columnCollection.count)
			this.owner.OnBoundItemChanged(EventArgs.Empty);
	}

	return;
}

protected virtual void OnColumnChanged(int A_0) {}

	protected virtual bool IsListStyle()
{
	return true;
}

protected void UpdateHitTestAndTooltip()
{
bool ht;

	// When layout is not deferred, handlers stored on the owner are invoked directly. Otherwise
	// the owner's On methods raise the events.
	ht=this.owner.IsLayoutDeferred();

ListHitTestChangedEventArgs ia;
ListHitTestChangedEventHandler id;

	if(ht==false)
	{
		id=((ThemedControlBase)this.owner).GetHandler(HandlerKey.HitTestChanged) as ListHitTestChangedEventHandler;

		if(id!=null)
		{
			ia=new ListHitTestChangedEventArgs(this.HitTest);
			id(this.owner,ia);
			id=null;
		}
	}
	else
	{
		ia=new ListHitTestChangedEventArgs(this.HitTest);
		this.owner.OnHitTestChanged(ia);
	}

string jo;
	jo=null;

SetListTooltipEventArgs @in;
	@in=null;

	// Tooltips are computed only while no mouse button is held. During a drag the tooltip is set
	// to null.
	if(Control.MouseButtons==MouseButtons.None)
	{
		jo=this.GetTooltipText();

	// SetTooltip event.

		if(ht==false)
		{
			SetListTooltipEventHandler @if;

			@if = ((ThemedControlBase)this.owner).GetHandler(HandlerKey.SetTooltip) as SetListTooltipEventHandler;

			if(@if!=null)
			{
				@in = new SetListTooltipEventArgs(this.HitTest);

				if(jo != null)
					@in.tooltipText = jo;

				@if(this.owner,@in);
				@if=null;
			}
		}
		else
		{
			@in = new SetListTooltipEventArgs(this.HitTest);

			if(jo!=null)
				@in.tooltipText=jo;

			this.owner.OnSetTooltip(@in);
		}
	}

	// A handler may replace the tooltip text, and its value wins over the computed one.
	if(@in != null)
	{
		if(@in.tooltipText != jo)
			jo = @in.tooltipText;
	}

	this.SetTooltip(jo);
	return;
}

	internal SortState GetColumnFilterState(ListColumn A_0)
{
	if(this.rowCount > 0)
	{
ColumnFilterCollection ht;
		ht=A_0.InternalColumnFilters;

		if(ht!=null&&ht.Count>0)
		{
			// SortState is reused to mean filter state here: Descending means filters exist and
			// are in use, Ascending means they exist but are not applied, and Unsorted means there
			// are no rows or no filters.
			if(this.ActiveFilters.Count()>0&&A_0.ColumnFiltersInUse==true)
				return SortState.Descending;

			return SortState.Ascending;
		}
	}

	return SortState.Unsorted;
}

private string GetTooltipText()
{
ListColumnCollection ht;

	ht=this.columnCollection;

ListGroupHeaderSettings ia;
ShowHideButton id;
ListColumn @if;
ShowHideButton @in;
SortState @is;

	switch(this.HitTest.Region)
	{
		case ListRegion.GroupHeaderRow:
			// Without group column indexes, group header settings come from column 0.
			if(this.GroupColumnIndexes==null)
				ia=ht.items[0].GroupHeaderSettings;
			else
				ia=ht.items[this.GroupColumnIndexes[this.HitTest.MouseCol]].GroupHeaderSettings;

			if(ia==null)
				return null;

ListElement @or;
			@or=this.HitTest.Element;

			switch(@or)
			{
				case ListElement.HeaderButton1:
					return ia.Button1.TooltipText;

				case ListElement.HeaderButton2:
					return ia.Button2.TooltipText;

				case ListElement.HeaderButton3:
					return ia.Button3.TooltipText;

				case ListElement.HeaderButton4:
					return ia.Button4.TooltipText;

				case ListElement.ShowHideButton:
					id=ia.ShowHideButton;

					if(id.hiddenFlag==true)
						return id.ShowTooltipText;

					return id.HideTooltipText;
			}

			break;


		case ListRegion.HeaderRow:
			@if=ht.items[this.HitTest.MouseCol];

			switch(this.HitTest.Element)
			{
				case ListElement.Analysis:
					break;

				case ListElement.FilterMenuButton:
					break;

				case ListElement.SortIndicator:
					break;

				case ListElement.None:
				case ListElement.Content:
					return @if.HeaderTooltipText;

				case ListElement.HeaderButton1:
					return @if.HeaderButton1.TooltipText;

				case ListElement.HeaderButton2:
					return @if.HeaderButton2.TooltipText;

				case ListElement.FilterBySelectionButton:
					return@if.HeaderFilterBySelectionButton.TooltipText;

				case ListElement.ShowHideButton:
					@in=@if.ShowHideButton;

					if(@in.hiddenFlag==true)
						return @in.ShowTooltipText;

					return @in.HideTooltipText;

				case ListElement.ToggleFilterButton:
					@is=GetColumnFilterState(@if);

					if(@is==SortState.Ascending)
						return@if.HeaderFilterButton.ApplyFilterTooltipText;

					if(@is==SortState.Descending)
						return@if.HeaderFilterButton.RemoveFilterTooltipText;

					break;
			}

			break;

		case ListRegion.ListRows:
			if(this.HitTest.Element==ListElement.CellButton)
				return ht.items[this.HitTest.MouseCol].CellButton.TooltipText;

			break;
	}

	return null;
}

	protected virtual void SetTooltip(string A_0)
{
	((ThemedControlBase)this.owner).SetToolTipText(this.owner,A_0);
	return;
}

private IVisibilityTest BuildFindMatchers(FindInfo[] A_0)
{
int ht;
	ht = A_0.Length;

IVisibilityTest[] ia;
	ia = new IVisibilityTest[ht];

	for(int id = 0; id < ht; id++)
	{
FindInfo @if;
	@if = A_0[id];

ListColumn @in;

	@in = this.columnCollection.items[((ColInfo)@if).colIndex];

		switch(@if.filterType)
		{
			case FindMatchInfoType.Compare:
				ia[id] = @in.InternalCreateComparer(@if.CompareTo,@if.CompareMethod);
				break;

			case FindMatchInfoType.CompareString:
				ia[id] = @in.InternalCreateComparer(@if.CompareToString,@if.CompareMethod,@if.CompareUIText);
				break;

			case FindMatchInfoType.Regex:
				ia[id] = @in.InternalCreateComparer(@if.Regex,@if.CompareUIText);
				break;

			case FindMatchInfoType.RegularExpression:
				ia[id] = @in.InternalCreateComparer(@if.RegularExpression,@if.CompareUIText);
				break;

			case FindMatchInfoType.MatchItemCallback:
MatchInfo is1;

			is1=((object)@if) as MatchInfo;
				ia[id] = @in.InternalCreateComparer(is1.MatchItemCallback);
				break;
		}
	}

	// A single condition is returned as is. Several are wrapped in a composite matcher. An empty
	// array still produces a composite with zero entries.
	if(ht == 1)
		return ia[0];

	return(new CompositeRowMatcher(ht,ia));
}

	internal string GetHeaderText(int A_0, ListColumn A_1)
{
string ht;

	// Unmerged columns, and merged ones without a merge format, return their own text. Content
	// types other than these two fall through to the merge path.
	if(this.ItemIndexes==null||this.ItemIndexes[A_0]==0)
	{
		if(A_1.HeaderContentType==ContentType.Text)
			return A_1.HeaderText;

		if(A_1.HeaderContentType==ContentType.StringTranslationList)
			return A_1.InternalGetText();
	}

	ht=A_1.ShowHideButton.HeaderMergeFormat;

	if(!ArgumentGuard.HasText(ht))
	{
		if(A_1.HeaderContentType==ContentType.Text)
			return A_1.HeaderText;

		if(A_1.HeaderContentType==ContentType.StringTranslationList)
			return A_1.InternalGetText();
	}

int ia;
	ia=this.ItemIndexes[A_0];

string[] id;
	// A merge span of n covers this column plus the next n columns. Their texts fill format slots
	// {0}..{n}, so a span of 2 with format "{0} {1} {2}" joins three headers. The result is then
	// unescaped.
	id=new string[checked(ia+1)];

	for(int @if=0; @if<=ia; @if=checked(@if+1))
	{
ListColumn @in;

		if(@if>0)
			@in=this.columnCollection.items[checked(A_0+@if)];
		else
			@in=A_1;

		A_1=@in;

		if(@in.HeaderContentType==ContentType.Text)
			id[@if]=@in.HeaderText;
		else if(@in.HeaderContentType==ContentType.StringTranslationList)
			id[@if]=@in.InternalGetText();
	}

	return Regex.Unescape(string.Format(ArgumentGuard.InvariantCulture,ht,(object[])id));
}

	internal string GetItemText(int A_0, ListColumn A_1, int A_2)
{
string ht;

	if(this.ItemIndexes==null||this.ItemIndexes[A_0]==0)
	{
		if(A_1.ItemContentType==ContentType.Text||A_1.ItemContentType==ContentType.StringTranslationList)
			return A_1.GetString(A_2,true);
	}

	ht=A_1.ShowHideButton.ItemMergeFormat;

	if(!ArgumentGuard.HasText(ht))
	{
		if(A_1.ItemContentType==ContentType.Text||A_1.ItemContentType==ContentType.StringTranslationList)
			return A_1.GetString(A_2,true);
	}

int ia;
	ia=this.ItemIndexes[A_0];

string[] id;
	id=new string[checked(ia+1)];

	for(int @if=0; @if<=ia; @if=checked(@if+1))
	{
		if(@if>0)
			A_1=this.columnCollection.items[checked(A_0+@if)];

		if(A_1.ItemContentType==ContentType.Text||A_1.ItemContentType==ContentType.StringTranslationList)
			id[@if]=A_1.GetString(A_2,true);
	}

	return Regex.Unescape(string.Format(ArgumentGuard.InvariantCulture,ht,(object[])id));
}

private void SetDisplayStyle(ComponentKey A_0, DisplayStyle A_1)
{
DisplayStyle ht;
	ht=this.Properties.GetObject(A_0) as DisplayStyle;

	// A reference-equal style is a no-op, which avoids moving the change handler and repainting.
	if((object)ht==(object)A_1)
		return;

	DisplayStyle.SetEventHandler(ht,A_1,new EventHandler(this.HandleStyleChanged));

	this.Properties.SetObject(A_0,A_1);

	if(this.ItemBounds.Width>0&&this.HasHiddenRows())
		((ThemedControlBase)this.owner).InvalidateRegion(this.ItemBounds);

	return;
}
}
}
