using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Data;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
	/// <summary>
	/// Provides the base class of the list controls <see cref="itList"/> and <see cref="itCombo"/>:
	/// binding, columns, rows, selection and their events. The work is done by the row manager that
	/// each control creates for itself.
	/// </summary>
	[ToolboxItem(false)]
	[Designer(typeof(Almelix.WinForms.Design.ListControlDesigner))]
	public abstract class ListControlBase : ThemedControlBase
	{
		private ListRowManager rowManager;
		private AccessibilityProvider accessibilityProvider;
		private bool autoAlignColumns = true;
		private bool autoSizeColumns = true;
		private bool customHeaderStyle;

		internal ListControlBase()
		{
			_CreateImpl();
		}

		/// <summary>
		/// Creates the row manager of the control: itList creates a list helper and itCombo a combo
		/// helper.
		/// </summary>
		internal abstract ListRowManager CreateListHelper();

		internal void _CreateImpl()
		{
			rowManager = CreateListHelper();
		}

		internal ListRowManager GetRowManager()
		{
			return rowManager;
		}

		/// <summary>
		/// Releases the resources used by the control.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The row manager is released first and dropped, so nothing reaches it while the
			// control is torn down.
			ListRowManager rows = rowManager;
			rowManager = null;
			if (disposing && rows != null)
			{
				rows.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Notification

		/// <summary>
		/// Reports a change of the content or the row states: raises ContentChanged for e, lays out
		/// again when the rows shown changed, repaints, lets the row manager follow a new selected
		/// index (the bound item, the combo text), and raises RowStateChanged for the flags.
		/// </summary>
		internal void ReportChange(ListContentChangedEventArgs e, ListRowStateChangedFlags flags, ListUserAction action, char keyChar, Keys keyData, bool rowListChanged, bool repaint)
		{
			if (e != null)
			{
				OnContentChanged(e);
			}
			if (rowListChanged)
			{
				UpdateMetrics();
			}
			else if (repaint || e != null || flags != ListRowStateChangedFlags.None)
			{
				Repaint();
			}
			if ((flags & ListRowStateChangedFlags.SelectedIndex) != 0)
			{
				rowManager.HandleUserAction(action);
			}
			if (flags != ListRowStateChangedFlags.None)
			{
				OnRowStateChanged(new ListRowStateChangedEventArgs(flags, action, keyChar, keyData));
			}
		}

		internal void ReportChange(ListContentChangedEventArgs e, ListRowStateChangedFlags flags, bool rowListChanged, bool repaint)
		{
			ReportChange(e, flags, ListUserAction.None, '\0', Keys.None, rowListChanged, repaint);
		}

		/// <summary>
		/// A row of the data source moved.
		/// </summary>
		internal void OnSourceRowMoved(int newIndex, int oldIndex)
		{
			ReportChange(new ListContentChangedEventArgs(ContentChangedType.RowMoved, newIndex, oldIndex, 1), rowManager.MoveRows(newIndex, oldIndex), false, false);
		}

		/// <summary>
		/// Rows were inserted into the data source.
		/// </summary>
		internal void OnSourceRowsInserted(int index, int count)
		{
			ReportChange(new ListContentChangedEventArgs(ContentChangedType.RowsInserted, index, -1, count), rowManager.InsertRows(index, count), true, false);
		}

		/// <summary>
		/// Rows were removed from the data source.
		/// </summary>
		internal void OnSourceRowsRemoved(int index, int count)
		{
			ReportChange(new ListContentChangedEventArgs(ContentChangedType.RowsRemoved, index, -1, count), rowManager.RemoveRows(index, count), true, false);
		}

		/// <summary>
		/// Click handler of the designer button: opens the settings dialog of the list.
		/// </summary>
		internal void OnSettingsVerbClick(object sender, EventArgs e)
		{
			using (ListControlSettingsForm form = new ListControlSettingsForm(this))
			{
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// True while the list is filled from its data source; the row manager holds painting
		/// suspended for exactly that time.
		/// </summary>
		internal bool IsFilling()
		{
			return (stateFlags & 0x10) != 0;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnBindingContextChanged(EventArgs e)
		{
			// A source set before the control had a BindingContext is only stored: bind it now.
			rowManager.RefreshBinding();
			base.OnBindingContextChanged(e);
		}

		#endregion
		#region Layout and painting

		internal override bool IsLayoutReadyCore()
		{
			return rowManager != null && rowManager.IsLaidOut();
		}

		/// <summary>
		/// Size, font, border or theme changed: the list is laid out again and repainted.
		/// </summary>
		internal override void UpdateMetrics()
		{
			// The layout pass drops the old layout itself; a resize it causes comes back here and
			// is ignored by the pass already running.
			if (rowManager != null && CanLayout())
			{
				rowManager.PerformLayout();
				Repaint();
				// itCombo's Repaint repaints only its drop-down list; this repaints the control.
				base.Repaint();
			}
		}

		/// <summary>
		/// Focus, enabled or visible state changed: the hot tracking is renewed and the list
		/// repainted.
		/// </summary>
		internal override void UpdateLayout()
		{
			if (rowManager != null && IsLayoutReadyCore())
			{
				rowManager.UpdateHotTracking(App.WinForms.Internal.SortOrder.Third);
			}
		}

		/// <summary>
		/// A list whose layout was dropped is laid out before it is repainted.
		/// </summary>
		internal override void Repaint()
		{
			if (rowManager != null && !IsLayoutReadyCore() && CanLayout())
			{
				rowManager.PerformLayout();
			}
			base.Repaint();
		}

		/// <summary>
		/// Brings the layout up to date before an accessibility client acts on the list.
		/// </summary>
		internal void PrepareAccessibleAction()
		{
			if (!IsLayoutReadyCore() && CanLayout())
			{
				rowManager.PerformLayout();
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override CreateParams CreateParams
		{
			get
			{
				// The lists' Text may be null; their window gets an empty caption then.
				CreateParams cp = base.CreateParams;
				cp.Caption = cp.Caption ?? string.Empty;
				return cp;
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (rowManager != null && IsLayoutReadyCore())
			{
				rowManager.PaintBackground(pevent);
			}
			else
			{
				base.OnPaintBackground(pevent);
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnPaint(PaintEventArgs e)
		{
			// The pending invalidation is being painted: the next Repaint invalidates again.
			ClearDeferredInvalidate();
			if (rowManager != null && IsLayoutReadyCore())
			{
				rowManager.PaintListRows(e);
			}
			base.OnPaint(e);
		}

		#endregion
		#region Input

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override bool IsInputKey(Keys keyData)
		{
			return rowManager.IsNavigationKey(keyData) || base.IsInputKey(keyData);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled)
			{
				if (rowManager.IsNavigationKey(e.KeyData))
				{
					e.Handled = rowManager.HandleNavigationKey(e.KeyData);
				}
				else if (rowManager.IsSelectAllKey(e.KeyData))
				{
					e.Handled = rowManager.HandleKeyUp(e.KeyData);
				}
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled)
			{
				rowManager.HandleKeyPress(e);
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			return rowManager.ProcessShortcutKey(keyData) || base.ProcessDialogKey(keyData);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			rowManager.HandleMouseDown(e);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			rowManager.HandleMouseDrag();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			rowManager.HandleMouseUp();
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			rowManager.UpdateHotTracking(App.WinForms.Internal.SortOrder.None);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			rowManager.OnMouseWheelScroll(e);
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void WndProc(ref Message m)
		{
			// WM_CONTEXTMENU goes to the row manager, which shows the menu of the element under
			// the mouse.
			if (m.Msg == 0x7B)
			{
				rowManager.HandleContextMenu(ref m);
				return;
			}
			base.WndProc(ref m);
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the data source of the list.
		/// </summary>
		/// <value>
		/// A DataTable, DataView, DataSet, IList, array or <see cref="T:ISimpleTabularDataSource" />.
		/// The default value is null.
		/// </value>
		/// <seealso cref="P:ListControlBase.DataMember" />
		[DataCategory]
		[DefaultValue(null)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[AttributeProvider(typeof(IListSource))]
		public object DataSource
		{
			get { return rowManager.GetDataSource(); }
			set { rowManager.SetDataSource(value); }
		}

		/// <summary>
		/// Gets or sets the list or table of the data source that the list shows.
		/// </summary>
		/// <value>
		/// The name of a list or table in the data source. The default value is null.
		/// </value>
		[DataCategory]
		[DefaultValue(null)]
		[Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		public string DataMember
		{
			get { return rowManager.GetDataMember(); }
			set { rowManager.SetDataMember(value); }
		}

		/// <summary>
		/// Gets or sets the property or setting that <see cref="P:ListControlBase.BoundItem" /> is read from.
		/// </summary>
		/// <value>
		/// A field, property, or setting of the rows. The default value is null.
		/// </value>
		[DataCategory]
		[DefaultValue(null)]
		[Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		public string BoundMember
		{
			get { return rowManager.BoundMember; }
			set { rowManager.BoundMember = value; }
		}

		/// <summary>
		/// Gets or sets the value of the bound member in the selected row. Setting it selects the
		/// row that holds the value.
		/// </summary>
		/// <value>
		/// The value of the selected row, or null when no row is selected.
		/// </value>
		[Browsable(false)]
		[Bindable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object BoundItem
		{
			get { return rowManager.SelectedValue; }
			set { rowManager.SelectedValue = value; }
		}

		/// <summary>
		/// Gets the columns of the list.
		/// </summary>
		/// <value>
		/// The <see cref="T:ListColumnCollection" /> of the list.
		/// </value>
		[Browsable(false)]
		public ListColumnCollection Columns
		{
			get { return rowManager.Columns; }
		}

		/// <summary>
		/// Gets the column at the specified index.
		/// </summary>
		/// <param name="col">The zero-based index of the column.</param>
		public ListColumn this[int col]
		{
			get { return rowManager.Columns[col]; }
		}

		/// <summary>
		/// Gets the number of rows in the list.
		/// </summary>
		/// <value>
		/// The number of rows.
		/// </value>
		[Browsable(false)]
		public int Rows
		{
			get { return rowManager.RowCount; }
		}

		/// <summary>
		/// Gets or sets the index of the selected row.
		/// </summary>
		/// <value>
		/// The zero-based index of the selected row, or -1 when no row is selected.
		/// </value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedIndex
		{
			get { return rowManager.SelectedIndex(); }
			set
			{
				if (value == -1)
				{
					rowManager.ClearSelection();
				}
				else
				{
					rowManager.SelectRow(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether columns of a new data source are aligned to their data type.
		/// </summary>
		/// <value>
		/// True to align numbers and dates to the right. The default value is true.
		/// </value>
		[LayoutCategory]
		[DefaultValue(true)]
		public bool AutoAlignColumns
		{
			get { return autoAlignColumns; }
			set { autoAlignColumns = value; }
		}

		/// <summary>
		/// Gets or sets whether columns bound to the data source are sized to their content.
		/// </summary>
		/// <value>
		/// True to size the bound columns to their content. The default value is true.
		/// </value>
		[LayoutCategory]
		[DefaultValue(true)]
		public bool AutoSizeColumns
		{
			get { return autoSizeColumns; }
			set { autoSizeColumns = value; }
		}

		/// <summary>
		/// Gets or sets the provider of the accessible texts of the list.
		/// </summary>
		/// <value>
		/// An <see cref="T:AccessibilityProvider" />, or null for the default texts. The default value is null.
		/// </value>
		[Browsable(false)]
		[DefaultValue(null)]
		public AccessibilityProvider AccessibilityProvider
		{
			get { return accessibilityProvider; }
			set { accessibilityProvider = value; }
		}

		/// <summary>
		/// Gets or sets whether the list is read only.
		/// </summary>
		/// <value>
		/// True if the user cannot change the list. The default value is false.
		/// </value>
		[BehaviorCategory]
		[DefaultValue(false)]
		[ResourceDescription(ResourceKeys.ReadOnly)]
		public bool ReadOnly
		{
			get { return rowManager.ReadOnly; }
			set
			{
				if (rowManager.ReadOnly != value)
				{
					rowManager.ReadOnly = value;
					OnReadOnlyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets how typed characters find rows.
		/// </summary>
		/// <value>
		/// One of the <see cref="T:ListAutoFindMethod" /> values.
		/// The default value is <see cref="F:ListAutoFindMethod.Standard" />.
		/// </value>
		[BehaviorCategory]
		[DefaultValue(ListAutoFindMethod.Standard)]
		public ListAutoFindMethod AutoFindMethod
		{
			get { return rowManager.AutoFindMethod; }
			set { rowManager.AutoFindMethod = value; }
		}

		/// <summary>
		/// Gets or sets whether the column headers are shown.
		/// </summary>
		/// <value>
		/// True to show the column headers. The default value is false.
		/// </value>
		[AppearanceCategory]
		[DefaultValue(false)]
		public bool ColumnHeaders
		{
			get { return rowManager.GetColumnHeaders(); }
			set { rowManager.SetColumnHeaders(value); }
		}

		/// <summary>
		/// Gets or sets the height of the column headers.
		/// </summary>
		/// <value>
		/// The height in pixels, or a negative number of text lines. The default value is 28.
		/// </value>
		[LayoutCategory]
		[DefaultValue(28)]
		public int HeaderHeight
		{
			get { return rowManager.GetHeaderHeight(); }
			set { rowManager.SetHeaderHeight(value); }
		}

		/// <summary>
		/// Gets or sets the height of the rows.
		/// </summary>
		/// <value>
		/// The height in pixels, or a negative number of text lines. The default value is -1.
		/// </value>
		[LayoutCategory]
		[DefaultValue(-1)]
		public int PreferredRowHeight
		{
			get { return rowManager.GetPreferredRowHeight(); }
			set { rowManager.SetPreferredRowHeight(value); }
		}

		/// <summary>
		/// Gets or sets the number of rows the list shows when it sizes itself.
		/// </summary>
		/// <value>
		/// The number of rows. The default value is 8.
		/// </value>
		[LayoutCategory]
		[DefaultValue(8)]
		public int ListRows
		{
			get { return rowManager.GetListRows(); }
			set { rowManager.SetListRows(value); }
		}

		/// <summary>
		/// Gets or sets whether the height of the list fits whole rows.
		/// </summary>
		/// <value>
		/// True to fit the height to whole rows. The default value is true.
		/// </value>
		[LayoutCategory]
		[DefaultValue(true)]
		public bool IntegralHeight
		{
			get { return rowManager.GetFilterEnabled(); }
			set { rowManager.SetFilterEnabled(value); }
		}

		/// <summary>
		/// Gets or sets when the scroll bars are shown.
		/// </summary>
		/// <value>
		/// One of the <see cref="T:ScrollBarVisibility" /> values.
		/// </value>
		[AppearanceCategory]
		public ScrollBarVisibility ScrollBarVisibility
		{
			get { return rowManager.GetScrollBarVisibility(); }
			set { rowManager.SetScrollBarVisibility(value); }
		}

		/// <summary>
		/// Gets or sets whether the headers are drawn in the custom style.
		/// </summary>
		/// <value>
		/// True to draw the headers in the custom style. The default value is false.
		/// </value>
		[AppearanceCategory]
		[DefaultValue(false)]
		public bool CustomHeaderStyle
		{
			get { return customHeaderStyle; }
			set
			{
				if (customHeaderStyle != value)
				{
					customHeaderStyle = value;
					Repaint();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the list raises its drawing events.
		/// </summary>
		/// <value>
		/// True to raise <see cref="E:ListControlBase.DrawItem" />, <see cref="E:ListControlBase.DrawHeader" />,
		/// <see cref="E:ListControlBase.DrawGroupHeader" />, <see cref="E:ListControlBase.RowPaintComplete" />
		/// and itCombo's DrawComboEdit. The default value is false.
		/// </value>
		[BehaviorCategory]
		[DefaultValue(false)]
		public bool OwnerDraw
		{
			get { return rowManager.OwnerDraw; }
			set
			{
				rowManager.OwnerDraw = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the font of the column headers.
		/// </summary>
		/// <value>
		/// The font of the column headers, or null for the font of the control. The default value is null.
		/// </value>
		[AppearanceCategory]
		[DefaultValue(null)]
		public Font HeaderFont
		{
			get { return rowManager.ItemFont; }
			set { rowManager.ItemFont = value; }
		}

		/// <summary>
		/// Gets or sets the font of the group headers.
		/// </summary>
		/// <value>
		/// The font of the group headers, or null for the font of the control. The default value is null.
		/// </value>
		[AppearanceCategory]
		[DefaultValue(null)]
		public Font GroupHeaderFont
		{
			get { return rowManager.HeaderFont; }
			set { rowManager.HeaderFont = value; }
		}

		/// <summary>
		/// Gets or sets the height of the group headers, shown above the column headers of the
		/// columns that have <see cref="P:ListColumn.GroupHeaderSettings" />.
		/// </summary>
		/// <value>
		/// The height in pixels, a negative number of text lines, or 0 for no group headers. The
		/// default value is 0.
		/// </value>
		[LayoutCategory]
		[DefaultValue(0)]
		public int GroupHeaderHeight
		{
			get { return rowManager.GetGroupHeaderHeight(); }
			set { rowManager.SetGroupHeaderHeight(value); }
		}

		/// <summary>
		/// Gets or sets the style of the menus the list shows.
		/// </summary>
		/// <value>
		/// One of the <see cref="T:MenuStyle" /> values. The default value is <see cref="F:MenuStyle.OfficeXP" />.
		/// </value>
		[AppearanceCategory]
		[DefaultValue(MenuStyle.OfficeXP)]
		public MenuStyle MenuStyle
		{
			get { return rowManager.MenuStyle; }
			set { rowManager.MenuStyle = value; }
		}

		/// <summary>
		/// Gets or sets whether the list shows check boxes.
		/// </summary>
		/// <value>
		/// True to show a check box in each row. The default value is false.
		/// </value>
		[BehaviorCategory]
		[DefaultValue(false)]
		public bool CheckedList
		{
			get { return rowManager.CheckedList; }
			set { rowManager.CheckedList = value; }
		}

		/// <summary>
		/// Gets or sets the column that shows the check boxes.
		/// </summary>
		/// <value>
		/// The zero-based index of the column. The default value is -1.
		/// </value>
		[BehaviorCategory]
		[DefaultValue(-1)]
		public int CheckedListCol
		{
			get { return rowManager.CheckedListCol; }
			set { rowManager.CheckedListCol = value; }
		}

		/// <summary>
		/// Gets or sets whether the check boxes have an indeterminate state.
		/// </summary>
		/// <value>
		/// True for three-state check boxes. The default value is false.
		/// </value>
		[BehaviorCategory]
		[DefaultValue(false)]
		public bool CheckedListThreeState
		{
			get { return rowManager.CheckedListThreeState; }
			set { rowManager.CheckedListThreeState = value; }
		}

		/// <summary>
		/// Gets or sets the number of rows each column set takes.
		/// </summary>
		/// <value>
		/// The number of rows of a column set. The default value is 1.
		/// </value>
		[LayoutCategory]
		[DefaultValue(1)]
		[ResourceDescription(ResourceKeys.ColumnSetRows)]
		public int ColumnSetRows
		{
			get { return rowManager.GetColumnSetRows(); }
			set { rowManager.SetColumnSetRows(value); }
		}

		/// <summary>
		/// Gets or sets the width of the columns that have no width of their own.
		/// </summary>
		/// <value>
		/// The width in pixels. The default value is 75.
		/// </value>
		[LayoutCategory]
		[DefaultValue(75)]
		public int PreferredColumnWidth
		{
			get { return rowManager.GetPreferredColumnWidth(); }
			set { rowManager.SetPreferredColumnWidth(value); }
		}

		/// <summary>
		/// Gets or sets what the user can resize with the mouse.
		/// </summary>
		/// <value>
		/// One of the <see cref="T:UserResizing" /> values.
		/// </value>
		[BehaviorCategory]
		[ResourceDescription(ResourceKeys.UserResizing)]
		public UserResizing UserResizing
		{
			get { return rowManager.ResizeMode; }
			set { rowManager.ResizeMode = value; }
		}

		/// <summary>
		/// Gets or sets whether the columns are kept when a new data source is set.
		/// </summary>
		/// <value>
		/// True to keep the columns and their settings. The default value is false.
		/// </value>
		[DataCategory]
		[DefaultValue(false)]
		public bool RetainLayout
		{
			get { return rowManager.GetRetainLayout(); }
			set { rowManager.SetRetainLayout(value); }
		}

		#endregion
		#region Rows

		/// <summary>
		/// Removes all rows and, unless the columns are kept, all columns, and then makes the
		/// specified number of empty rows.
		/// </summary>
		/// <param name="rows">The number of rows after the reset.</param>
		/// <param name="keepColumns">True to keep a column structure for the rows.</param>
		public void Clear(int rows, bool keepColumns)
		{
			rowManager.ResetRows(rows, keepColumns);
			ReportChange(null, ListRowStateChangedFlags.SelectedIndex | ListRowStateChangedFlags.SelectedRows | ListRowStateChangedFlags.CurrentRow, true, false);
		}

		/// <summary>
		/// Deselects all rows.
		/// </summary>
		public void ClearSelectedRows()
		{
			rowManager.ClearSelection();
		}

		/// <summary>
		/// Gets the text of a cell before the column's format is applied.
		/// </summary>
		/// <param name="col">The zero-based index of the column.</param>
		/// <param name="row">The zero-based index of the row.</param>
		/// <returns>The text of the cell's value, unformatted.</returns>
		public string GetString(int col, int row)
		{
			return this[col].GetString(row);
		}

		/// <summary>
		/// Gets a row of the list, with its values and its check, selection and filter state.
		/// </summary>
		/// <param name="row">The zero-based index of the row.</param>
		/// <returns>The <see cref="T:ListRow" /> of the row.</returns>
		public ListRow GetListRow(int row)
		{
			return rowManager.GetRow(row);
		}

		internal bool IsChecked(int row)
		{
			return rowManager.IsRowChecked(row);
		}

		internal bool IsUnchecked(int row)
		{
			return rowManager.IsRowUnchecked(row);
		}

		internal bool IsIndeterminate(int row)
		{
			return rowManager.IsRowIndeterminate(row);
		}

		internal bool IsFiltered(int row)
		{
			return rowManager.IsRowFiltered(row);
		}

		internal bool IsSelected(int row)
		{
			return rowManager.IsRowSelected(row);
		}

		internal CheckState GetCheckState(int row)
		{
			return rowManager.GetCheckState(row);
		}

		internal void SetCheckState(int row, CheckState state)
		{
			if (rowManager.SetCheckState(row, state))
			{
				ReportChange(null, ListRowStateChangedFlags.CheckState, false, false);
			}
		}

		internal void Filter(int row, bool filtered)
		{
			if (rowManager.SetFiltered(row, filtered))
			{
				ReportChange(null, ListRowStateChangedFlags.FilteredRows, true, false);
			}
		}

		internal void SetSelected(int row, bool selected)
		{
			ReportChange(null, rowManager.SetRowSelected(row, selected), false, false);
		}

		internal int GetRowHeight(int row)
		{
			return rowManager.GetStoredRowHeight(row);
		}

		internal int GetActualRowHeight(int row)
		{
			return rowManager.GetRowHeight(row);
		}

		internal void SetRowHeight(int row, int height)
		{
			if (rowManager.SetRowHeight(row, row, height))
			{
				UpdateMetrics();
			}
		}

		internal StringAlignment DefaultAlignmentFromType(Type type)
		{
			// Numbers and dates read best right-aligned; text and everything else stays left.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
				case TypeCode.DateTime:
					return StringAlignment.Far;
				default:
					return StringAlignment.Near;
			}
		}

		/// <summary>
		/// Sorts by one column, as a click on its header does.
		/// </summary>
		internal void Sort(int col, bool ascending, bool sortUIText)
		{
			SortByColumns(new SortInfo(col, ascending, sortUIText));
		}

		/// <summary>
		/// Finds the first row whose text starts with the specified characters.
		/// </summary>
		/// <param name="startsWith">The text to find. If a row is found, this parameter is updated with the row text of the row.</param>
		/// <param name="key">The final character in <i>startsWith</i>.</param>
		/// <param name="options">A combination of <see cref="T:AutoFindRowOptions" /> values.</param>
		/// <returns>The matching row, or -1 if no match is found.</returns>
		public virtual int AutoFindRow(ref string startsWith, char key, AutoFindRowOptions options)
		{
			return rowManager.FindRowByText(ref startsWith, key, options);
		}

		/// <summary>
		/// Gets the accessible text that a SetAccessibleText handler supplies, or null.
		/// </summary>
		internal string GetAccessibleText(AccessibleTextProperty property, AccessibleElement element, int col, int row)
		{
			SetAccessibleTextEventArgs e = new SetAccessibleTextEventArgs(property, element, col, row);
			OnSetAccessibleText(e);
			return e.newText;
		}

		#endregion
		#region Engine operations

		/// <summary>
		/// Finds the first row that matches all of the specified conditions.
		/// </summary>
		/// <param name="options">A combination of <see cref="T:FindOptions" /> values.</param>
		/// <param name="row1">The first row to search.</param>
		/// <param name="row2">The last row to search, or -1 for the last row.</param>
		/// <param name="findInfos">The conditions a row has to match.</param>
		/// <returns>The matching row, or -1 if no match is found.</returns>
		public int FindRow(FindOptions options, int row1, int row2, params FindInfo[] findInfos)
		{
			return rowManager.FindRow(options, row1, row2, findInfos);
		}

		/// <summary>
		/// Finds all rows that match all of the specified conditions.
		/// </summary>
		/// <param name="options">A combination of <see cref="T:FindOptions" /> values.</param>
		/// <param name="findInfos">The conditions a row has to match.</param>
		/// <returns>The matching rows.</returns>
		public int[] FindAllRows(FindOptions options, params FindInfo[] findInfos)
		{
			return rowManager.FindAllRows(options, findInfos);
		}

		/// <summary>
		/// Finds the next cell whose text matches a regular expression.
		/// </summary>
		/// <param name="regex">The regular expression to match.</param>
		/// <param name="text">The pattern of the regular expression, used when <i>regex</i> is null.</param>
		/// <param name="displayText">True to match the text the list shows; false to match the value.</param>
		/// <param name="options">A combination of <see cref="T:FindOptions" /> values.</param>
		/// <param name="col">The column to start at; updated with the column of the match.</param>
		/// <param name="row">The row to start at; updated with the row of the match.</param>
		/// <returns>True if a matching cell was found; otherwise false.</returns>
		public bool FindByRegex(Regex regex, string text, bool displayText, FindOptions options, ref int col, ref int row)
		{
			return rowManager.FindByRegex(regex, text, displayText, options, ref col, ref row);
		}

		/// <summary>
		/// Sorts the rows by one or more columns.
		/// </summary>
		/// <param name="sortInfos">The columns to sort by, the first one first.</param>
		public void SortByColumns(params SortInfo[] sortInfos)
		{
			ReportChange(null, rowManager.SortByColumns(sortInfos), false, false);
		}

		/// <summary>
		/// Sorts the rows with a callback that compares two rows.
		/// </summary>
		/// <param name="callback">The callback that compares two rows.</param>
		/// <param name="ascending">True to sort in ascending order.</param>
		public void SortByCallback(CompareRowsCallback callback, bool ascending)
		{
			ReportChange(null, rowManager.SortByCallback(callback, ascending), false, false);
		}

		/// <summary>
		/// Gets the order the rows would have when sorted by one or more columns, without sorting
		/// them.
		/// </summary>
		/// <param name="indexInfos">The columns to sort by, the first one first.</param>
		/// <returns>The row indexes in sorted order.</returns>
		public int[] SortByIndexes(params IndexInfo[] indexInfos)
		{
			return rowManager.SortByIndexes(indexInfos);
		}

		/// <summary>
		/// Filters the rows with a callback that tells which rows match.
		/// </summary>
		/// <param name="options">A combination of <see cref="T:FilterOptions" /> values.</param>
		/// <param name="callback">The callback that tells whether a row matches.</param>
		public void Filter(FilterOptions options, MatchRowCallback callback)
		{
			rowManager.Filter(options, callback);
		}

		/// <summary>
		/// Filters the rows by one or more conditions.
		/// </summary>
		/// <param name="options">A combination of <see cref="T:FilterOptions" /> values.</param>
		/// <param name="infos">The conditions a row has to match.</param>
		public void FilterByMatches(FilterOptions options, params MatchInfo[] infos)
		{
			rowManager.FilterByMatches(options, infos);
		}

		/// <summary>
		/// Filters the rows by the column filters in use, or shows all rows again when no column
		/// filter is in use.
		/// </summary>
		/// <seealso cref="P:ListColumn.ColumnFilters" />
		/// <seealso cref="P:ListColumn.ColumnFiltersInUse" />
		public void ApplyColumnFilters()
		{
			rowManager.ApplyColumnFilters(ListUserAction.None, '\0', Keys.None);
		}

		/// <summary>
		/// Gets the number of rows that are filtered out.
		/// </summary>
		/// <value>
		/// The number of filtered rows.
		/// </value>
		[Browsable(false)]
		public int FilteredCount
		{
			get { return rowManager.FilteredCount(); }
		}

		/// <summary>
		/// Sets the check state of the rows that match the specified conditions.
		/// </summary>
		/// <param name="infos">The conditions a row has to match.</param>
		/// <param name="state">The check state to set.</param>
		/// <param name="filtered">True to change filtered rows as well.</param>
		public void SetCheckStateByMatch(MatchInfo[] infos, CheckState state, bool filtered)
		{
			if (rowManager.SetCheckStateByMatch(infos, state, filtered))
			{
				ReportChange(null, ListRowStateChangedFlags.CheckState, false, false);
			}
		}

		/// <summary>
		/// Sets the check state of a range of rows.
		/// </summary>
		/// <param name="row1">The zero-based index of the first row.</param>
		/// <param name="row2">The last row, or -1 for the last row.</param>
		/// <param name="state">The check state to set.</param>
		public void SetCheckStateRange(int row1, int row2, CheckState state)
		{
			if (rowManager.SetCheckStateRange(row1, row2, state))
			{
				ReportChange(null, ListRowStateChangedFlags.CheckState, false, false);
			}
		}

		/// <summary>
		/// Sets the check states of a range of rows from an array.
		/// </summary>
		/// <param name="row">The zero-based index of the first row.</param>
		/// <param name="count">The number of rows.</param>
		/// <param name="states">The check states of the rows.</param>
		public void SetCheckStates(int row, int count, CheckState[] states)
		{
			if (rowManager.SetCheckStates(row, count, states))
			{
				ReportChange(null, ListRowStateChangedFlags.CheckState, false, false);
			}
		}

		/// <summary>
		/// Sets the check state of the specified rows.
		/// </summary>
		/// <param name="rows">The zero-based indexes of the rows.</param>
		/// <param name="state">The check state to set.</param>
		public void SetCheckStates(int[] rows, CheckState state)
		{
			if (rowManager.SetCheckStatesAt(rows, state))
			{
				ReportChange(null, ListRowStateChangedFlags.CheckState, false, false);
			}
		}

		/// <summary>
		/// Exports a range of cells to a writer through an export object.
		/// </summary>
		/// <param name="writer">The writer to export to.</param>
		/// <param name="col1">The first column to export.</param>
		/// <param name="row1">The first row to export.</param>
		/// <param name="col2">The last column to export, or -1 for the last column.</param>
		/// <param name="row2">The last row to export, or -1 for the last row.</param>
		/// <param name="options">A combination of <see cref="T:ExportOptions" /> values.</param>
		/// <param name="export">The object that writes the headers and rows.</param>
		/// <param name="nullText">The text written for an empty cell, or null for the NullText of its column.</param>
		public void ExportRows(TextWriter writer, int col1, int row1, int col2, int row2, ExportOptions options, IListExport export, string nullText)
		{
			rowManager.ExportRows(writer, col1, row1, col2, row2, options, export, nullText);
		}

		/// <summary>
		/// Exports a range of cells to a writer as formatted text.
		/// </summary>
		/// <param name="writer">The writer to export to.</param>
		/// <param name="col1">The first column to export.</param>
		/// <param name="row1">The first row to export.</param>
		/// <param name="col2">The last column to export, or -1 for the last column.</param>
		/// <param name="row2">The last row to export, or -1 for the last row.</param>
		/// <param name="options">A combination of <see cref="T:ExportOptions" /> values.</param>
		/// <param name="headerFormat">The format of the header line.</param>
		/// <param name="columnFormat">The format of a header field.</param>
		/// <param name="rowFormat">The format of a row.</param>
		/// <param name="footerFormat">The format of the footer line.</param>
		/// <param name="nullText">The text written for an empty cell, or null for the NullText of its column.</param>
		/// <param name="autoBuildRowFormat">True to build the row format from the exported columns.</param>
		/// <param name="textQualifier">The text that encloses a field.</param>
		/// <param name="separator">The text between two fields.</param>
		public void ExportText(TextWriter writer, int col1, int row1, int col2, int row2, ExportOptions options, string headerFormat, string columnFormat, string rowFormat,
			string footerFormat, string nullText, bool autoBuildRowFormat, string textQualifier, string separator)
		{
			rowManager.ExportText(writer, col1, row1, col2, row2, options, headerFormat, columnFormat, rowFormat, footerFormat, nullText, autoBuildRowFormat, textQualifier, separator);
		}

		/// <summary>
		/// Replaces the rows of an unbound list with rows read from a string.
		/// </summary>
		/// <param name="items">The text to read.</param>
		/// <param name="fieldSeparator">The text between two fields.</param>
		/// <param name="rowSeparator">The text between two rows.</param>
		/// <param name="settings">How each column is read, or null.</param>
		public void ImportFromString(string items, string fieldSeparator, string rowSeparator, ImportSettings[] settings)
		{
			rowManager.ImportFromString(items, fieldSeparator, rowSeparator, settings);
			UpdateMetrics();
		}

		/// <summary>
		/// Replaces the rows of an unbound list with rows read from a reader.
		/// </summary>
		/// <param name="reader">The reader to read.</param>
		/// <param name="fieldSeparator">The text between two fields.</param>
		/// <param name="rowSeparator">The text between two rows.</param>
		/// <param name="settings">How each column is read, or null.</param>
		public void ImportFromReader(TextReader reader, string fieldSeparator, string rowSeparator, ImportSettings[] settings)
		{
			rowManager.ImportFromReader(reader, fieldSeparator, rowSeparator, settings);
			UpdateMetrics();
		}

		/// <summary>
		/// Sets the heights of a range of rows to fit the contents of their cells.
		/// </summary>
		/// <param name="options">A combination of <see cref="T:AutoSizeRowsOptions" /> values.</param>
		/// <param name="col1">The first column to measure.</param>
		/// <param name="col2">The last column to measure, or -1 for the last column.</param>
		/// <param name="row1">The first row to size.</param>
		/// <param name="row2">The last row to size, or -1 for the last row.</param>
		public void AutoSizeRows(AutoSizeRowsOptions options, int col1, int col2, int row1, int row2)
		{
			rowManager.AutoSizeRows(options, col1, col2, row1, row2);
		}

		#endregion
		#region Events

		/// <summary>
		/// Raised after the state of rows changed: the selection, the current row, the filter, the
		/// check states or the sort.
		/// </summary>
		[BehaviorCategory]
		public event ListRowStateChangedEventHandler RowStateChanged
		{
			add { AddHandler(HandlerKey.RowStateChanged, value); }
			remove { RemoveHandler(HandlerKey.RowStateChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.RowStateChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ListRowStateChangedEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnRowStateChanged(ListRowStateChangedEventArgs e)
		{
			ListRowStateChangedEventHandler h = GetHandler(HandlerKey.RowStateChanged) as ListRowStateChangedEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the rows of the data source changed.
		/// </summary>
		[DataCategory]
		public event ListContentChangedEventHandler ContentChanged
		{
			add { AddHandler(HandlerKey.ContentChanged, value); }
			remove { RemoveHandler(HandlerKey.ContentChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.ContentChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ListContentChangedEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnContentChanged(ListContentChangedEventArgs e)
		{
			ListContentChangedEventHandler h = GetHandler(HandlerKey.ContentChanged) as ListContentChangedEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised before the selected index changes; the change can be canceled.
		/// </summary>
		[BehaviorCategory]
		public event ListSelectedIndexChangingEventHandler SelectedIndexChanging
		{
			add { AddHandler(HandlerKey.SelectedIndexChanging, value); }
			remove { RemoveHandler(HandlerKey.SelectedIndexChanging, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.SelectedIndexChanging" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ListSelectedIndexChangingEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnSelectedIndexChanging(ListSelectedIndexChangingEventArgs e)
		{
			ListSelectedIndexChangingEventHandler h = GetHandler(HandlerKey.SelectedIndexChanging) as ListSelectedIndexChangingEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised before the check state of a row changes; the change can be canceled.
		/// </summary>
		[BehaviorCategory]
		public event ListRowCheckStateChangingEventHandler RowCheckStateChanging
		{
			add { AddHandler(HandlerKey.RowCheckStateChanging, value); }
			remove { RemoveHandler(HandlerKey.RowCheckStateChanging, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.RowCheckStateChanging" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ListRowCheckStateChangingEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnRowCheckStateChanging(ListRowCheckStateChangingEventArgs e)
		{
			ListRowCheckStateChangingEventHandler h = GetHandler(HandlerKey.RowCheckStateChanging) as ListRowCheckStateChangingEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when the user clicks a column header that sorts; the sort can be canceled.
		/// </summary>
		[BehaviorCategory]
		public event HeaderSortEventHandler HeaderSort
		{
			add { AddHandler(HandlerKey.HeaderSort, value); }
			remove { RemoveHandler(HandlerKey.HeaderSort, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.HeaderSort" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:HeaderSortEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnHeaderSort(HeaderSortEventArgs e)
		{
			HeaderSortEventHandler h = GetHandler(HandlerKey.HeaderSort) as HeaderSortEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when a header button is clicked.
		/// </summary>
		[BehaviorCategory]
		public event HeaderButtonClickEventHandler HeaderButtonClick
		{
			add { AddHandler(HandlerKey.HeaderButtonClick, value); }
			remove { RemoveHandler(HandlerKey.HeaderButtonClick, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.HeaderButtonClick" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:HeaderButtonClickEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnHeaderButtonClick(HeaderButtonClickEventArgs e)
		{
			HeaderButtonClickEventHandler h = GetHandler(HandlerKey.HeaderButtonClick) as HeaderButtonClickEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when a cell button is clicked.
		/// </summary>
		[BehaviorCategory]
		public event CellButtonClickEventHandler CellButtonClick
		{
			add { AddHandler(HandlerKey.CellButtonClick, value); }
			remove { RemoveHandler(HandlerKey.CellButtonClick, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.CellButtonClick" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:CellButtonClickEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnCellButtonClick(CellButtonClickEventArgs e)
		{
			CellButtonClickEventHandler h = GetHandler(HandlerKey.CellButtonClick) as CellButtonClickEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when a show/hide button is clicked.
		/// </summary>
		[BehaviorCategory]
		public event ShowHideButtonClickEventHandler ShowHideButtonClick
		{
			add { AddHandler(HandlerKey.ShowHideButtonClick, value); }
			remove { RemoveHandler(HandlerKey.ShowHideButtonClick, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.ShowHideButtonClick" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ShowHideButtonClickEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnShowHideButtonClick(ShowHideButtonClickEventArgs e)
		{
			ShowHideButtonClickEventHandler h = GetHandler(HandlerKey.ShowHideButtonClick) as ShowHideButtonClickEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when a filter button of a column header is clicked.
		/// </summary>
		[BehaviorCategory]
		public event FilterButtonClickEventHandler FilterButtonClick
		{
			add { AddHandler(HandlerKey.FilterButtonClick, value); }
			remove { RemoveHandler(HandlerKey.FilterButtonClick, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.FilterButtonClick" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:FilterButtonClickEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnFilterButtonClick(FilterButtonClickEventArgs e)
		{
			FilterButtonClickEventHandler h = GetHandler(HandlerKey.FilterButtonClick) as FilterButtonClickEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when an item of the menu of unique values of a column filter is clicked.
		/// </summary>
		[BehaviorCategory]
		public event MenuItemClickEventHandler UniqueFilterMenuItemClick
		{
			add { AddHandler(HandlerKey.UniqueFilterMenuItemClick, value); }
			remove { RemoveHandler(HandlerKey.UniqueFilterMenuItemClick, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.UniqueFilterMenuItemClick" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:MenuItemClickEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnUniqueFilterMenuItemClick(MenuItemClickEventArgs e)
		{
			MenuItemClickEventHandler h = GetHandler(HandlerKey.UniqueFilterMenuItemClick) as MenuItemClickEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised before the list shows its context menu, so the menu can be changed or replaced.
		/// </summary>
		[BehaviorCategory]
		public event ShowListContextMenuEventHandler ShowListContextMenu
		{
			add { AddHandler(HandlerKey.ShowListContextMenu, value); }
			remove { RemoveHandler(HandlerKey.ShowListContextMenu, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.ShowListContextMenu" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ShowListContextMenuEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnShowContextMenu(ShowListContextMenuEventArgs e)
		{
			ShowListContextMenuEventHandler h = GetHandler(HandlerKey.ShowListContextMenu) as ShowListContextMenuEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when a shortcut key is pressed, before the list processes it.
		/// </summary>
		[BehaviorCategory]
		public event ProcessShortcutEventHandler ProcessShortcut
		{
			add { AddHandler(HandlerKey.ProcessShortcut, value); }
			remove { RemoveHandler(HandlerKey.ProcessShortcut, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.ProcessShortcut" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ProcessShortcutEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnProcessShortcut(ProcessShortcutEventArgs e)
		{
			ProcessShortcutEventHandler h = GetHandler(HandlerKey.ProcessShortcut) as ProcessShortcutEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when the element under the mouse changes.
		/// </summary>
		[BehaviorCategory]
		public event ListHitTestChangedEventHandler HitTestChanged
		{
			add { AddHandler(HandlerKey.HitTestChanged, value); }
			remove { RemoveHandler(HandlerKey.HitTestChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.HitTestChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ListHitTestChangedEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnHitTestChanged(ListHitTestChangedEventArgs e)
		{
			ListHitTestChangedEventHandler h = GetHandler(HandlerKey.HitTestChanged) as ListHitTestChangedEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when the list needs the tooltip text of the element under the mouse.
		/// </summary>
		[BehaviorCategory]
		public event SetListTooltipEventHandler SetTooltip
		{
			add { AddHandler(HandlerKey.SetTooltip, value); }
			remove { RemoveHandler(HandlerKey.SetTooltip, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.SetTooltip" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:SetListTooltipEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnSetTooltip(SetListTooltipEventArgs e)
		{
			SetListTooltipEventHandler h = GetHandler(HandlerKey.SetTooltip) as SetListTooltipEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised when an accessibility client asks for a text, so the text can be supplied.
		/// </summary>
		[AccessibilityCategory]
		public event SetAccessibleTextEventHandler SetAccessibleText
		{
			add { AddHandler(HandlerKey.SetAccessibleText, value); }
			remove { RemoveHandler(HandlerKey.SetAccessibleText, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.SetAccessibleText" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:SetAccessibleTextEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnSetAccessibleText(SetAccessibleTextEventArgs e)
		{
			SetAccessibleTextEventHandler h = GetHandler(HandlerKey.SetAccessibleText) as SetAccessibleTextEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised for each item the list draws; a handler can draw the item itself.
		/// </summary>
		[AppearanceCategory]
		public event DrawListItemEventHandler DrawItem
		{
			add { AddHandler(HandlerKey.DrawItem, value); }
			remove { RemoveHandler(HandlerKey.DrawItem, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.DrawItem" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:DrawListItemEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnDrawItem(DrawListItemEventArgs e)
		{
			DrawListItemEventHandler h = GetHandler(HandlerKey.DrawItem) as DrawListItemEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised for each column header the list draws; a handler can draw the header itself.
		/// </summary>
		[AppearanceCategory]
		public event DrawListHeaderEventHandler DrawHeader
		{
			add { AddHandler(HandlerKey.DrawHeader, value); }
			remove { RemoveHandler(HandlerKey.DrawHeader, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.DrawHeader" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:DrawListHeaderEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnDrawHeader(DrawListHeaderEventArgs e)
		{
			DrawListHeaderEventHandler h = GetHandler(HandlerKey.DrawHeader) as DrawListHeaderEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised for each group header the list draws; a handler can draw the group header itself.
		/// </summary>
		[AppearanceCategory]
		public event DrawListGroupHeaderEventHandler DrawGroupHeader
		{
			add { AddHandler(HandlerKey.DrawGroupHeader, value); }
			remove { RemoveHandler(HandlerKey.DrawGroupHeader, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.DrawGroupHeader" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:DrawListGroupHeaderEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnDrawGroupHeader(DrawListGroupHeaderEventArgs e)
		{
			DrawListGroupHeaderEventHandler h = GetHandler(HandlerKey.DrawGroupHeader) as DrawListGroupHeaderEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after all items of a row have been drawn.
		/// </summary>
		[AppearanceCategory]
		public event ListRowPaintCompleteEventHandler RowPaintComplete
		{
			add { AddHandler(HandlerKey.RowPaintComplete, value); }
			remove { RemoveHandler(HandlerKey.RowPaintComplete, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.RowPaintComplete" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ListRowPaintCompleteEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnRowPaintComplete(ListRowPaintCompleteEventArgs e)
		{
			ListRowPaintCompleteEventHandler h = GetHandler(HandlerKey.RowPaintComplete) as ListRowPaintCompleteEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised while the user drags a column border.
		/// </summary>
		[LayoutCategory]
		public event UserResizingColEventHandler UserResizingCol
		{
			add { AddHandler(HandlerKey.UserResizingCol, value); }
			remove { RemoveHandler(HandlerKey.UserResizingCol, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.UserResizingCol" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:UserResizingColEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnUserResizingCol(UserResizingColEventArgs e)
		{
			UserResizingColEventHandler h = GetHandler(HandlerKey.UserResizingCol) as UserResizingColEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the user resized a column.
		/// </summary>
		[LayoutCategory]
		public event UserResizedColEventHandler UserResizedCol
		{
			add { AddHandler(HandlerKey.UserResizedCol, value); }
			remove { RemoveHandler(HandlerKey.UserResizedCol, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.UserResizedCol" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:UserResizedColEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnUserResizedCol(UserResizedColEventArgs e)
		{
			UserResizedColEventHandler h = GetHandler(HandlerKey.UserResizedCol) as UserResizedColEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised before a column is sized to its content by a double click on its border.
		/// </summary>
		[LayoutCategory]
		public event UserAutoResizingColEventHandler UserAutoResizingCol
		{
			add { AddHandler(HandlerKey.UserAutoResizingCol, value); }
			remove { RemoveHandler(HandlerKey.UserAutoResizingCol, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.UserAutoResizingCol" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:UserAutoResizingColEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnUserAutoResizingCol(UserAutoResizingColEventArgs e)
		{
			UserAutoResizingColEventHandler h = GetHandler(HandlerKey.UserAutoResizingCol) as UserAutoResizingColEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised while the user drags a row border.
		/// </summary>
		[LayoutCategory]
		public event UserResizingRowEventHandler UserResizingRow
		{
			add { AddHandler(HandlerKey.UserResizingRow, value); }
			remove { RemoveHandler(HandlerKey.UserResizingRow, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.UserResizingRow" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:UserResizingRowEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnUserResizingRow(UserResizingRowEventArgs e)
		{
			UserResizingRowEventHandler h = GetHandler(HandlerKey.UserResizingRow) as UserResizingRowEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the user resized a row.
		/// </summary>
		[LayoutCategory]
		public event UserResizedRowEventHandler UserResizedRow
		{
			add { AddHandler(HandlerKey.UserResizedRow, value); }
			remove { RemoveHandler(HandlerKey.UserResizedRow, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.UserResizedRow" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:UserResizedRowEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnUserResizedRow(UserResizedRowEventArgs e)
		{
			UserResizedRowEventHandler h = GetHandler(HandlerKey.UserResizedRow) as UserResizedRowEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised before a row is sized to its content by a double click on its border.
		/// </summary>
		[LayoutCategory]
		public event UserAutoResizingRowEventHandler UserAutoResizingRow
		{
			add { AddHandler(HandlerKey.UserAutoResizingRow, value); }
			remove { RemoveHandler(HandlerKey.UserAutoResizingRow, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.UserAutoResizingRow" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:UserAutoResizingRowEventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnUserAutoResizingRow(UserAutoResizingRowEventArgs e)
		{
			UserAutoResizingRowEventHandler h = GetHandler(HandlerKey.UserAutoResizingRow) as UserAutoResizingRowEventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the <see cref="P:ListControlBase.DataSource" /> property has changed.
		/// </summary>
		[PropertyChangedCategory]
		public event EventHandler DataSourceChanged
		{
			add { AddHandler(HandlerKey.DataSourceChanged, value); }
			remove { RemoveHandler(HandlerKey.DataSourceChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.DataSourceChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnDataSourceChanged(EventArgs e)
		{
			EventHandler h = GetHandler(HandlerKey.DataSourceChanged) as EventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the <see cref="P:ListControlBase.DataMember" /> property has changed.
		/// </summary>
		[PropertyChangedCategory]
		public event EventHandler DataMemberChanged
		{
			add { AddHandler(HandlerKey.DataMemberChanged, value); }
			remove { RemoveHandler(HandlerKey.DataMemberChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.DataMemberChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnDataMemberChanged(EventArgs e)
		{
			EventHandler h = GetHandler(HandlerKey.DataMemberChanged) as EventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the <see cref="P:ListControlBase.BoundMember" /> property has changed.
		/// </summary>
		[PropertyChangedCategory]
		public event EventHandler BoundMemberChanged
		{
			add { AddHandler(HandlerKey.BoundMemberChanged, value); }
			remove { RemoveHandler(HandlerKey.BoundMemberChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.BoundMemberChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnBoundMemberChanged(EventArgs e)
		{
			EventHandler h = GetHandler(HandlerKey.BoundMemberChanged) as EventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the <see cref="P:ListControlBase.BoundItem" /> property has changed.
		/// </summary>
		[PropertyChangedCategory]
		public event EventHandler BoundItemChanged
		{
			add { AddHandler(HandlerKey.BoundItemChanged, value); }
			remove { RemoveHandler(HandlerKey.BoundItemChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.BoundItemChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnBoundItemChanged(EventArgs e)
		{
			EventHandler h = GetHandler(HandlerKey.BoundItemChanged) as EventHandler;
			if (e != null && h != null) h(this, e);
		}

		/// <summary>
		/// Raised after the <see cref="P:ListControlBase.ReadOnly" /> property has changed.
		/// </summary>
		[PropertyChangedCategory]
		public event EventHandler ReadOnlyChanged
		{
			add { AddHandler(HandlerKey.ReadOnlyChanged, value); }
			remove { RemoveHandler(HandlerKey.ReadOnlyChanged, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ListControlBase.ReadOnlyChanged" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual internal void OnReadOnlyChanged(EventArgs e)
		{
			EventHandler h = GetHandler(HandlerKey.ReadOnlyChanged) as EventHandler;
			if (e != null && h != null) h(this, e);
		}

		#endregion
	}
}
