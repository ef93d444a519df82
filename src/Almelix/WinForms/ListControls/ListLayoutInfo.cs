#region Namespaces

using System;
using System.Resources;

using Almelix.WinForms.Common;
using App.WinForms.Internal;

#endregion

#pragma warning disable 1591

namespace Almelix.WinForms.ListControls
{
  /// <summary>
  /// The ListLayoutInfo class provides information about the layout of a List control. 
  /// </summary>
  public sealed class ListLayoutInfo
  {
    /// <summary>
    /// Holds the owning control. Every member reads a fresh layout view from it instead of caching
    /// the manager.
    /// </summary>
    private ListControlBase m_listControl;

    internal ListLayoutInfo(ListControlBase list)
    {
      m_listControl = list;
    }

    /// <summary>
    /// Gets the bottom-most row that is fully or partially visible. 
    /// </summary>
    public int BottomRow
    {
      get
      {
        // EnsureReady runs before every query so the results reflect the current layout, not
        // values from before the last change.
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        return internalLayout.BottomRow();
      }
    }

    /// <summary>
    /// Gets a value indicating whether the last row shown is only partially visible.
    /// </summary>
    public bool BottomRowIsPartiallyVisible
    {
      get
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();

        // When CurrentRow is -1 there is no top row, so no bottom row can be partial.
        if (internalLayout.GetTopRow() == -1)
          return false;

        return internalLayout.CanScrollVertically();
      }
    }

    /// <summary>
    /// Gets the visibility of a column.
    /// </summary>
    /// <param name="col">The index of a column.</param>
    /// <returns>The visibility.</returns>
    public Visibility GetColumnVisibility(int col)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnBounds(col);

      // All visibility and layout queries require GetHostControl to be non-null, and throw
      // InvalidOperationException with the not-visible message otherwise.
      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }

      // The engine's names differ: its GetRowVisibility is the column test, GetColumnVisibility
      // the group header test and GetGroupVisibility the row test.
      return internalLayout.GetRowVisibility(col);
    }

    /// <summary>
    /// Gets the first column of a group header.
    /// </summary>
    /// <param name="anyColInGroup">The index of a visible column in the group.</param>
    /// <returns>Returns the column index of the first column in the group
    /// to which the supplied index belongs.</returns>
    public int GetGroupHeaderFirstCol(int anyColInGroup)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      // Uses ValidateColumnIndex rather than ValidateColumnBounds, like the other group-header
      // queries.
      internalLayout.ValidateColumnIndex(anyColInGroup);
      // The group id is the first column of the group. For example, if columns 3 to 5 form a
      // group, passing 4 returns 3.
      return internalLayout.GetGroupId(anyColInGroup);
    }

    /// <summary>
    /// Gets the layout information for a group header.
    /// </summary>
    /// <param name="anyColInGroup">The index of a visible column in the group.</param>
    /// <returns>The layout information.</returns>
    public ListGroupHeaderLayout GetGroupHeaderLayout(int anyColInGroup)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnIndex(anyColInGroup);

      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }

      Visibility vis = internalLayout.GetColumnVisibility(anyColInGroup);

      // Layouts exist only for visible headers. Hidden and OffScreen each throw with their own
      // message, and any other visibility continues.
      switch (vis)
      {
        case Visibility.Hidden:
          throw new InvalidOperationException(
            ImageResources.GetString(ResourceKeys.GroupHeaderHiddenMsg));
        case Visibility.OffScreen:
          throw new InvalidOperationException(
            ImageResources.GetString(ResourceKeys.GroupHeaderOffScreenMsg));
      }

      // Layouts are keyed by the first column of the group, so any member column is resolved to
      // that first column.
      int beginCol = internalLayout.GetGroupId(anyColInGroup);
      return internalLayout.GetGroupHeaderLayout(beginCol);
    }
    /// <summary>
    /// Gets the visibility of a group header.
    /// </summary>
    /// <param name="anyColInGroup">The index of a visible column in the group.</param>
    /// <returns>The visibility.</returns>
    public Visibility GetGroupHeaderVisibility(int anyColInGroup)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnIndex(anyColInGroup);

      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }
      return internalLayout.GetColumnVisibility(anyColInGroup);
    }

    /// <summary>
    /// Gets the layout information for a column header.
    /// </summary>
    /// <param name="col">The index of a column.</param>
    /// <returns>The layout information.</returns>
    public ListHeaderLayout GetHeaderLayout(int col)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnBounds(col);

      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }

      // A column header's visibility is taken from the cell visibility of that column.
      Visibility vis = internalLayout.GetCellVisibility(col);

      switch (vis)
      {
        case Visibility.Hidden:
          throw new InvalidOperationException(
            ImageResources.GetString(ResourceKeys.HeaderHiddenMsg));
        case Visibility.OffScreen:
          throw new InvalidOperationException(
            ImageResources.GetString(ResourceKeys.HeaderOffScreenMsg));
      }

      return internalLayout.GetHeaderLayout(col);
    }

    /// <summary>
    /// Gets the visibility of a column header.
    /// </summary>
    /// <param name="col">The index of a column.</param>
    /// <returns>The visibility.</returns>
    public Visibility GetHeaderVisibility(int col)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnBounds(col);

      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }
      return internalLayout.GetCellVisibility(col);
    }

    /// <summary>
    /// Gets the layout information for a data element.
    /// </summary>
    /// <param name="col">The index of a column.</param>
    /// <param name="row">The index of a data row.</param>
    /// <returns>The layout information.</returns>
    public ListItemLayout GetItemLayout(int col, int row)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnBounds(col);
      internalLayout.ValidateRowIndex(row);

      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }

      // The row is the display index checked by ValidateRowIndex. Hidden and OffScreen items throw
      // instead of returning a layout.
      Visibility vis = internalLayout.GetItemVisibility(col, row);

      switch (vis)
      {
        case Visibility.Hidden:
          throw new InvalidOperationException(
            ImageResources.GetString(ResourceKeys.ItemHiddenMsg));
        case Visibility.OffScreen:
          throw new InvalidOperationException(
            ImageResources.GetString(ResourceKeys.ItemOffScreenMsg));
      }

      return internalLayout.GetItemLayout(col, row);
    }

    /// <summary>
    /// Gets the visibility of a data element.
    /// </summary>
    /// <param name="col">The index of a column.</param>
    /// <param name="row">The index of a data row.</param>
    /// <returns>The visibility.</returns>
    public Visibility GetItemVisibility(int col, int row)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnBounds(col);
      internalLayout.ValidateRowIndex(row);

      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }

      return internalLayout.GetItemVisibility(col, row);
    }

    /// <summary>
    /// Gets the visibility of a data row.
    /// </summary>
    /// <param name="row">The index of a data row.</param>
    /// <returns>The visibility.</returns>
    public Visibility GetRowVisibility(int row)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateRowIndex(row);

      if (internalLayout.GetHostControl() == null)
      {
        throw new InvalidOperationException(
          ImageResources.GetString(ResourceKeys.DropDownNotVisibleMsg));
      }

      return internalLayout.GetGroupVisibility(row);
    }

    /// <summary>
    /// Gets a value indicating whether the horizontal scroll bar is shown.
    /// </summary>
    public bool HScrollVisible
    {
      get
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        return (internalLayout.GetHorizontalScrollBar() != null);
      }
    }

    /// <summary>
    /// Indicates whether the data is sorted.
    /// </summary>
    public bool IsSorted
    {
      get
      {
        // Sorting is reported when at least one sort entry exists. This property does not call
        // EnsureReady first.
        return m_listControl.GetRowManager().RowOrder.GetCount() > 0;
      }
    }

    /// <summary>
    /// Gets or sets the left-most column that is fully or partially visible.
    /// </summary>
    public int LeftCol
    {
      get 
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        return internalLayout.LeftColumn();
      }
      // The new left column is passed through without range checking here. MaxLeftCol gives the
      // upper limit.
      set
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        internalLayout.SetLeftColumn(value);
      }
    }

    /// <summary>
    /// Gets the maximum value for the LeftCol property.
    /// </summary>
    public int MaxLeftCol
    {
      get 
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        return internalLayout.LastColumn();
      }
    }

    /// <summary>
    /// Gets the maximum value for the TopRow property.
    /// </summary>
    public int MaxTopRow
    {
      get 
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        return internalLayout.LastRow();
      }
    }

    /// <summary>
    /// Gets the right-most column that is fully or partially visible. 
    /// </summary>
    public int RightCol
    {
      get 
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        return internalLayout.RightColumn();
      }
    }

    /// <summary>
    /// Gets a value indicating whether the last column shown is only partially visible.
    /// </summary>
    public bool RightColIsPartiallyVisible
    {
      get
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();

        // When LeftColumn is -1 no columns are shown, so nothing can be partially visible.
        if (internalLayout.LeftColumn() == -1)
          return false;

        return internalLayout.LastColLeftIsPartial();
      }
    }

    /// <summary>
    /// If a column is not visible, scrolls the layout so that it is 
    /// visible as much as possible.
    /// </summary>
    /// <param name="col">The index of the column to scroll into view.</param>
    public void ScrollColIntoView(int col)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateColumnBounds(col);
      internalLayout.EnsureColumnVisible(col);
    }

    /// <summary>
    /// If a data row is not visible, scrolls the layout so that it is 
    /// visible as much as possible.
    /// </summary>
    /// <param name="row">The index of the data row to scroll into view.</param>
    public void ScrollRowIntoView(int row)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.EnsureReady();
      internalLayout.ValidateRowIndex(row);
      internalLayout.EnsureRowVisible(row);
    }

    /// <summary>
    /// Converts a row index from the presented order to the data store order.
    /// </summary>
    /// <param name="displayRow">The index of the row.</param>
    /// <returns>Returns the translated index value.</returns>
    public int ToDataRow(int displayRow)
    {
      // Row translation skips EnsureReady, so it uses the current data order even if a layout
      // update is still pending.
      ListRowManager internalLayout = m_listControl.GetRowManager();
      internalLayout.ValidateRowIndex(displayRow);
      // Converts a display position to a data position through the offset provider. For example,
      // with a descending sort of three rows, display row 0 maps to data row 2.
      return ((IOffsetProvider)internalLayout.RowOrder).GetOffset(displayRow);
    }

    /// <summary>
    /// Converts a row index from the data store order to the presented order.
    /// </summary>
    /// <param name="dataRow">The index of the row.</param>
    /// <returns>Returns the translated index value.</returns>
    public int ToDisplayRow(int dataRow)
    {
      ListRowManager internalLayout = m_listControl.GetRowManager();
      // The data row is checked with the same row validation used for display rows, so both use
      // the same valid range.
      internalLayout.ValidateRowIndex(dataRow);
      return internalLayout.ToDisplayRow(dataRow);
    }

    /// <summary>
    /// Gets or sets the top-most row that is fully or partially visible. 
    /// </summary>
    public int TopRow
    {
      get 
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();        
        return internalLayout.GetTopRow();
      }
      set
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        // Setting TopRow scrolls the rows. MaxTopRow gives the largest value allowed.
        internalLayout.SetTopRow(value);
      }
    }

    /// <summary>
    /// Gets a value indicating whether the vertical scroll bar is 
    /// shown.
    /// </summary>
    public bool VScrollVisible
    {
      get
      {
        ListRowManager internalLayout = m_listControl.GetRowManager();
        internalLayout.EnsureReady();
        return (internalLayout.GetVerticalScrollBar() != null);
      }
    }
  }
}
