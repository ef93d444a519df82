/*
 * Computes and queries the geometry of a list control whose columns can be stacked into column
 * sets several sub-rows tall. AssignColumnSets fills the per-column arrays: ColumnWidths with -1
 * for a stacked column, SetStartColumns, RowOffsets and RowSpans. The queries below all read these
 * arrays. PerformLayout measures, then ApplyBounds sizes the list, clamps the requested left
 * column and top row into their scrollable ranges, fills ColumnSpans and builds both scroll bars.
 * The hit-test, bounds, visibility and paging helpers then read that shared state. ResetLayout
 * returns the rented arrays and clears the state, so the queries depend on a completed layout
 * (IsLaidOut).
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;
using Almelix.WinForms;
using Almelix.WinForms.Drawing;
using Almelix.WinForms.Common;
using Almelix.WinForms.ListControls;
namespace App.WinForms.Internal
{
    internal partial class ListRowManager
    {
        /// <summary>
        /// Groups columns 0..lastColumn into stacked sets of ColumnSetRows rows each. A set starts
        /// at a visible column when the previous set is full or the column has BeginNewColumnSet.
        /// On return, SetStartColumns holds each column's set start (-1 if hidden), RowOffsets
        /// its first row inside the set, and RowSpans how many rows it covers. ColumnWidths is
        /// changed in place: a column that does not start a set becomes -1.
        /// </summary>
        private void AssignColumnSets(int capacity, int lastColumn, int[] followingCounts)
        {
            int column;
            int remaining = 0;
            int setStart;
            int rows;
            ListColumnCollection columns = columnCollection;
            // The three output arrays are replaced on each call, and only indexes 0..lastColumn
            // are written below. ColumnWidths must already hold each column's width, with -1
            // marking a hidden column.
            SetStartColumns = ArgumentGuard.RentIntArray(capacity);
            RowSpans = ArgumentGuard.RentIntArray(capacity);
            RowOffsets = ArgumentGuard.RentIntArray(capacity);
            ListColumn listColumn;
            // Any setWidth other than 0 asks for the merge pass at the end, which widens each
            // set-start column from its stacked members. The two scratch arrays exist only in that
            // case.
            ColumnSetWidth setWidth = GetColumnSetWidth();
            int[] setStarts = null;
            int[] widths = null;
            if (setWidth != 0)
            {
                setStarts = ArgumentGuard.RentIntArray(capacity);
                widths = ArgumentGuard.RentIntArray(capacity);
            }
            // setStart stays -1 until the first visible column opens a set, so the merge pass
            // skips columns recorded before that point.
            setStart = -1;
            for (column = 0; column <= lastColumn; column++)
            {
                listColumn = columns.items[column];
                // remaining counts the rows still free in the current set. When it is zero the set
                // is full, and a new set begins with ColumnSetRows free rows.
                if (remaining == 0 || listColumn.BeginNewColumnSet)
                {
                    remaining = ColumnSetRows;
                }
                // A hidden column continues before remaining is reduced, so it never uses up rows.
                // If a set opens on a hidden column, remaining is still ColumnSetRows at the next
                // visible column, and that column becomes the set start.
                if (remaining == ColumnSetRows && ColumnWidths[column] != -1)
                {
                    setStart = column;
                }
                if (setWidth != 0)
                {
                    // These are recorded before ColumnWidths is overwritten below, so the merge
                    // pass still sees each column's own width.
                    setStarts[column] = setStart;
                    widths[column] = ColumnWidths[column];
                }
                // A hidden column gets no set start, offset or span here and is left out of the
                // row accounting.
                if (ColumnWidths[column] == -1)
                {
                    SetStartColumns[column] = -1;
                    continue;
                }
                SetStartColumns[column] = setStart;
                // This column was stacked under an earlier set start. Marking it -1 makes later
                // scans treat it as not occupying its own horizontal slot. Its row offset is how
                // many rows the set has already used. Example: ColumnSetRows 3, remaining 1 gives
                // offset 2.
                if (remaining != ColumnSetRows)
                {
                    ColumnWidths[column] = -1;
                    RowOffsets[column] = ColumnSetRows - remaining;
                }
                // rows starts as the column's own requested row count. It may grow by ItemIndexes
                // below, and it is then capped at the rows still free in the set.
                rows = listColumn.ColumnSetRows;
                bool extendsSet;
                // extendsSet is true only when the column has following columns (a positive
                // ItemIndexes or followingCounts entry) and its span would still leave free rows
                // in the set. It is decided before rows is enlarged.
                if (ItemIndexes != null && ItemIndexes[column] > 0)
                {
                    extendsSet = remaining > rows;
                    if (listColumn.ConsumeHiddenColumnSetRows)
                    {
                        // checked makes an overflowing sum throw OverflowException instead of
                        // wrapping to a negative row count.
                        checked { rows += ItemIndexes[column]; }
                    }
                }
                else if (followingCounts != null && followingCounts[column] > 0)
                {
                    extendsSet = remaining > rows;
                }
                else
                {
                    extendsSet = false;
                }
                // Example: remaining 2 and rows 3 give a span of 2 and leave remaining 0, so the
                // next column opens a new set.
                rows = Math.Min(remaining, rows);
                RowSpans[column] = rows;
                remaining -= rows;
                // Only a column that leaves free rows after its span goes on to the look-ahead
                // below.
                if (!extendsSet)
                {
                    continue;
                }
                // This looks ahead at most followingCounts[column] columns. A column with
                // BeginNewColumnSet ends the scan. The first column with a positive ActualWidth
                // marks this column in VerticalColumns and also ends it.
                for (rows = 1; rows <= followingCounts[column]; rows++)
                {
                    listColumn = columns.items[column + rows];
                    if (listColumn.BeginNewColumnSet)
                    {
                        break;
                    }
                    if (listColumn.ActualWidth > 0)
                    {
                        if (VerticalColumns == null)
                        {
                            // VerticalColumns is created on first use, so it stays null when no
                            // column is marked.
                            VerticalColumns = ArgumentGuard.CreateArray(typeof(bool), capacity) as bool[];
                        }
                        VerticalColumns[column] = true;
                        break;
                    }
                }
            }
            // The second pass runs right to left. remaining counts the rows already taken by later
            // columns of the same set, so the last column of each set can be stretched to fill the
            // gap down to the set's bottom.
            remaining = 0;
            for (column = lastColumn; column >= 0; column--)
            {
                if (RowSpans[column] > 0)
                {
                    // The gap is the rows between this column's end and the rows taken by later
                    // columns in its set. Example: ColumnSetRows 3, offset 0, span 1, with nothing
                    // after it, gives a gap of 2, so the span becomes 3.
                    setStart = checked(ColumnSetRows - RowOffsets[column] - RowSpans[column] - remaining);
                    checked { RowSpans[column] += setStart; }
                    checked { remaining += RowSpans[column]; }
                    // Once a full set has been counted, the running total goes back to zero, so
                    // the next column to the left is measured against its own set.
                    if (remaining == ColumnSetRows)
                    {
                        remaining = 0;
                    }
                }
            }
            // Each stacked column widens its set start. WidestColInSet compares against the
            // column's ActualWidth, and the other mode compares against the width recorded before
            // stacking. Example: a set start of 80 with a member of 120 becomes 120.
            if (setWidth != 0)
            {
                for (column = 0; column <= lastColumn; column++)
                {
                    remaining = setStarts[column];
                    // Set-start columns are skipped, and so are columns recorded before any set
                    // opened (-1).
                    if (remaining != -1 && column != remaining)
                    {
                        if (setWidth == ColumnSetWidth.WidestColInSet)
                        {
                            ColumnWidths[remaining] = Math.Max(ColumnWidths[remaining], columns.items[column].ActualWidth);
                        }
                        else
                        {
                            ColumnWidths[remaining] = Math.Max(ColumnWidths[remaining], widths[column]);
                        }
                    }
                }
                // The scratch arrays are handed back once the merge is done; nothing later reads
                // them.
                ArgumentGuard.ReturnArray(setStarts);
                ArgumentGuard.ReturnArray(widths);
            }
        }

        internal virtual void ResetLayout()
        {
            // Flag bits 0x80 and 0x100 are cleared on every call, even when no layout is held.
            stateFlags &= -385;
            // Without the layout-valid bit there are no arrays or bounds to release, so the rest
            // is skipped.
            if ((stateFlags & 0x20) == 0)
                return ;
            stateFlags &= -33;
            // Each field is set to null before its array goes to ReturnArray, so no field keeps
            // pointing at a returned array. The same pattern repeats for every array below.
            Array array = SetStartColumns;
            if (array != null)
            {
                SetStartColumns = null;
                ArgumentGuard.ReturnArray(array);
            }
            array = RowSpans;
            if (array != null)
            {
                RowSpans = null;
                ArgumentGuard.ReturnArray(array);
            }
            array = RowOffsets;
            if (array != null)
            {
                RowOffsets = null;
                ArgumentGuard.ReturnArray(array);
            }
            array = ColumnWidths;
            if (array != null)
            {
                ColumnWidths = null;
                ArgumentGuard.ReturnArray(array);
            }
            array = GroupColumnIndexes;
            if (array != null)
            {
                GroupColumnIndexes = null;
                ArgumentGuard.ReturnArray(array);
            }
            array = ItemIndexes;
            if (array != null)
            {
                ItemIndexes = null;
                ArgumentGuard.ReturnArray(array);
            }
            array = VerticalColumns;
            if (array != null)
            {
                VerticalColumns = null;
                ArgumentGuard.ReturnArray(array);
            }
            array = ColumnSpans;
            if (array != null)
            {
                ColumnSpans = null;
                ArgumentGuard.ReturnArray(array);
            }
            // ContentWidth -1 is the value ApplyBounds treats as no usable width. The -1 indexes
            // mean no scroll range or top row has been computed.
            ContentWidth = -1;
            DefaultRowHeight = 0;
            GroupHeaderHeight = 0;
            HeaderRowHeight = 0;
            RowHeight = 0;
            lastScrollableColumn = -1;
            lastTopRow = -1;
            firstScrollableColumn = -1;
            firstShownRow = -1;
            // All layout rectangles go back to empty, so the visibility tests that check a zero
            // width report Hidden until the next layout.
            ListBounds = Rectangle.Empty;
            GroupHeaderBounds = Rectangle.Empty;
            ColumnHeaderBounds = Rectangle.Empty;
            HorizontalScrollBounds = Rectangle.Empty;
            ClientArea = Rectangle.Empty;
            ItemBounds = Rectangle.Empty;
            VerticalScrollBounds = Rectangle.Empty;
            // The scroll bars are dropped as well. ApplyBounds builds new ones on each layout.
            HorizontalScrollBar = null;
            VerticalScrollBar = null;
            // The column-resize state is also cleared, since it depends on the layout being
            // discarded.
            ClearResizeState();
            return ;
        }

        internal bool IsLaidOut()
        {
            return (stateFlags & 0x20) != 0;
        }

        internal virtual void PerformLayout()
        {
            // Bit 0x1000 is set only while a layout runs, so a call that arrives during a layout
            // returns at once instead of nesting. No layout is done while IsHeaderVisible returns
            // true.
            if (IsHeaderVisible() || ((stateFlags & 0x1000) != 0))
                return ;
            stateFlags |= 4096;
            try
            {
                MeasureLayout();
                // fitHeight is set only when filtering is enabled and the owner is not docked
                // Left, Right or Fill. Those dock styles stretch the control vertically, so its
                // height is not computed from rows.
                bool fitHeight = false;
                Size size = owner.ClientRectangle.Size;
                if (GetFilterEnabled())
                {
                    switch (owner.Dock)
                    {
                        case DockStyle.Left:
                        case DockStyle.Right:
                        case DockStyle.Fill:
                            break;
                        default:
                            fitHeight = true;
                            break;
                    }
                }
                // A fitted height shows ListRows rows.
                ApplyBounds(size, false, fitHeight, GetListRows(), -1, 0);
                // When ApplyBounds chose a different size, through a fitted height, the owner is
                // resized to match. Only the size is specified, so the location stays put.
                if (size != ListBounds.Size)
                {
                    owner.SetBounds(0, 0, ListBounds.Width, ListBounds.Height, BoundsSpecified.Size);
                }
                // Marks the layout as valid. ResetLayout and IsLaidOut test this bit.
                stateFlags |= 32;
            }
            finally
            {
                // The finally block clears the guard bit even if the layout throws, so later
                // layouts are not blocked.
                stateFlags &= -4097;
            }
            return ;
        }

        protected bool ApplyBounds(Size size, bool layoutFlag, bool fitHeight, int visibleRows, int minWidth, int top)
        {
            // The numeric value of the border style is used as a border thickness in pixels on
            // each side.
            int border = (int)GetBorderStyle();
            int height;
            if (fitHeight)
            {
                // Fitted height example: group header 20, header row 18, ColumnSetRows 2, row 16
                // and 5 visible rows give 20 + 36 + 160 = 216, plus twice the border.
                height = GroupHeaderHeight;
                checked { height += HeaderRowHeight * ColumnSetRows; }
                checked { height += RowHeight * ColumnSetRows * visibleRows; }
                // The height is never less than DefaultRowHeight + 4, so zero rows or zero header
                // heights still leave some height.
                height = Math.Max(height, checked(DefaultRowHeight + 4));
                checked { height += border * 2; }
                size.Height = height;
            }
            ListBounds.Size = size;
            ListBounds.Y = top;
            // A size that is not larger than both borders leaves ClientArea and the scroll bar
            // areas as they were.
            if (checked(size.Width > border * 2 && size.Height > border * 2))
            {
                ClientArea = ListBounds;
                // Negative inflation shrinks the client area by the border on every side.
                checked { ClientArea.Inflate(0 - border, 0 - border); }
                LayoutScrollBars(layoutFlag, fitHeight);
                // If ListBounds is narrower than minWidth after the scroll-bar layout, it is
                // forced to minWidth with the input height, and the scroll bars are laid out again
                // with layoutFlag false. PerformLayout passes -1, so its layouts never take this
                // branch.
                if (ListBounds.Width < minWidth)
                {
                    ListBounds.Height = size.Height;
                    ListBounds.Width = minWidth;
                    ClientArea = ListBounds;
                    checked { ClientArea.Inflate(0 - border, 0 - border); }
                    LayoutScrollBars(false, fitHeight);
                }
            }
            int columnCount = columnCollection.count;
            bool designMode = owner.IsDesignMode();
            int previousStart;
            // ContentWidth -1 means there is no usable width, so no horizontal window is computed.
            if (ContentWidth == -1)
            {
                leftColumnOffset = 0;
                leftColumn = -1;
                lastVisibleColumn = -1;
            }
            else
            {
                // firstScrollableColumn is the first column with a slot of its own.
                // lastScrollableColumn is the furthest column still worth scrolling to.
                firstScrollableColumn = FindNthColumnFrom(0, 1);
                lastScrollableColumn = FindLastScrollableColumn();
                // In design mode the view is pinned to the first slotted column with no pixel
                // offset.
                if (designMode)
                {
                    requestedLeftColumn = firstScrollableColumn;
                    leftColumn = firstScrollableColumn;
                    requestedLeftOffset = 0;
                    leftColumnOffset = 0;
                }
                else
                {
                    // previousStart lets a saved pixel offset carry over only when the left column
                    // stays the same.
                    previousStart = leftColumn;
                    // The request is first clamped to a real column index and then into the
                    // scrollable range. Example: a request of 9 with range 2..6 gives 6.
                    requestedLeftColumn = ArgumentGuard.Clamp(0, checked(columnCount - 1), requestedLeftColumn);
                    leftColumn = ArgumentGuard.Clamp(firstScrollableColumn, lastScrollableColumn, requestedLeftColumn);
                    // A clamp can land on a stacked column (width -1); the left column then moves
                    // to the next slotted column.
                    if (ColumnWidths[leftColumn] == -1)
                    {
                        leftColumn = FindNthColumnFrom(leftColumn, 1);
                    }
                    if (leftColumn == previousStart)
                    {
                        // An offset at least as wide as the column would scroll past it entirely,
                        // so it is reset to 0.
                        if (requestedLeftOffset >= ColumnWidths[leftColumn])
                        {
                            leftColumnOffset = 0;
                        }
                        else
                        {
                            leftColumnOffset = requestedLeftOffset;
                        }
                    }
                    else
                    {
                        requestedLeftOffset = 0;
                        leftColumnOffset = 0;
                    }
                }
                // lastVisibleColumn depends on leftColumnOffset, so it is computed only after the
                // offset is settled.
                lastVisibleColumn = FindVisibleEndColumn(leftColumn);
                // ColumnSpans is rebuilt at full column count each pass. ArrangeColumns fills it.
                ColumnSpans = ArgumentGuard.CreateArray(typeof(PixelSpan), columnCount) as PixelSpan[];
                ArrangeColumns();
            }
            // Without item height, or in design mode, no rows are visible, and the -1 values make
            // GetItemVisibility and GetGroupVisibility report Hidden.
            if (designMode || ItemBounds.Height <= 0)
            {
                firstVisibleRow = -1;
                lastVisibleRow = -1;
            }
            else
            {
                // firstShownRow and lastTopRow are the lowest and highest possible top rows.
                // The saved top row is clamped between them, and a hidden row is skipped forward.
                firstShownRow = FindNthVisibleRow(0, 1);
                lastTopRow = FindLastRowFromEnd();
                requestedTopRow = ArgumentGuard.Clamp(0, checked(rowCount - 1), requestedTopRow);
                firstVisibleRow = ArgumentGuard.Clamp(firstShownRow, lastTopRow, requestedTopRow);
                if (IsRowHidden(firstVisibleRow))
                {
                    firstVisibleRow = FindNthVisibleRow(firstVisibleRow, 1);
                }
                // lastVisibleRow may be a row that is only partly shown.
                lastVisibleRow = GetRowEndFrom(firstVisibleRow);
            }
            ThemeManager theme = owner.GetThemeManager();
            // A zero-width vertical scroll area means there is no vertical scroll bar object at
            // all.
            if (VerticalScrollBounds.Width <= 0)
            {
                VerticalScrollBar = null;
            }
            else if (lastTopRow > firstShownRow && !designMode)
            {
                int pageSize;
                // Hidden rows are subtracted so the scroll positions count only shown rows.
                // Example: firstShownRow 0, lastTopRow 10, 2 hidden rows between: a maximum of 8.
                int maximum = checked(lastTopRow - firstShownRow - CountHiddenRows(firstShownRow, lastTopRow));
                // pageSize is the number of shown rows that fit from row 0: the last row reached,
                // minus the hidden rows before it, plus one. Example: rows 0..9 reached with 1
                // hidden gives 9 - 1 + 1 = 9.
                pageSize = GetRowEndFrom(0);
                checked { pageSize -= CountHiddenRows(0, pageSize); }
                checked { pageSize += 1; }
                int position;
                // At the last possible top row, the thumb is set exactly to the maximum, whatever
                // the hidden-row count.
                if (firstVisibleRow == lastTopRow)
                {
                    position = maximum;
                }
                else if (firstVisibleRow > firstShownRow)
                {
                    position = checked(firstVisibleRow - firstShownRow - CountHiddenRows(firstShownRow, firstVisibleRow));
                }
                else
                {
                    position = 0;
                }
                VerticalScrollBar = new ListScrollBar(theme, ref VerticalScrollBounds, true, false, pageSize, maximum, position);
            }
            else
            {
                // When there is nothing to scroll, the bar is still created, but with page,
                // maximum and position all 0.
                VerticalScrollBar = new ListScrollBar(theme, ref VerticalScrollBounds, true, false, 0, 0, 0);
            }
            if (HorizontalScrollBounds.Width <= 0)
            {
                HorizontalScrollBar = null;
            }
            else if (!designMode && (lastScrollableColumn > firstScrollableColumn || (lastVisibleColumn != -1 && ColumnWidths[lastVisibleColumn] > ContentWidth)))
            {
                // The page is the width of the first screen, the maximum is the scroll range from
                // SumWidthsToEnd, and the position is the width already scrolled past.
                HorizontalScrollBar = new ListScrollBar(theme, ref HorizontalScrollBounds, false, IsRightToLeft(), SumFirstPageWidths(), SumWidthsToEnd(), SumWidthsBeforeScroll());
            }
            else
            {
                HorizontalScrollBar = new ListScrollBar(theme, ref HorizontalScrollBounds, false, IsRightToLeft(), 0, 0, 0);
            }
            if (designMode)
            {
                LayoutDesignerButton();
            }
            // It always returns true; the caller only sees the updated fields.
            return true;
        }

        private int GetRowEndFrom(int startRow)
        {
            // The last row of the list is its own end.
            if (startRow == checked(rowCount - 1))
            {
                return startRow;
            }
            int height = ItemBounds.Height;
            int rows;
            if (rowHeights == null)
            {
                // Uniform rows count partial bands too. Example: height 100, RowHeight 20 and
                // ColumnSetRows 1 give (99 / 20) + 1 = 5 rows, so start 3 ends at 7. Height 101
                // gives 6.
                rows = checked((height - 1) / (RowHeight * ColumnSetRows) + 1);
                if (HasHiddenRows())
                {
                    return FindNthVisibleRow(startRow, rows);
                }
                // The end is capped at the last row index.
                return checked(Math.Min(rowCount - 1, startRow + rows - 1));
            }
            int lastFound = startRow;
            for (int row = startRow; row < rowCount; row++)
            {
                if (row != startRow)
                {
                    // After the first step, row jumps to the next shown row; -1 means no shown row
                    // remains, so the last row counted is the end.
                    row = FindNthVisibleRow(row, 1);
                    if (row == -1)
                    {
                        return lastFound;
                    }
                }
                // Each row takes its height times ColumnSetRows. Reaching zero or below means this
                // row touches the bottom edge and ends the view.
                checked { height -= GetRowHeight(row) * ColumnSetRows; }
                if (height <= 0)
                {
                    return row;
                }
                lastFound = row;
            }
            return lastFound;
        }

        /// <summary>
        /// Converts a pixel offset from the first slot into a column and the offset left within it.
        /// Stacked columns (-1) add no width. Ends at lastScrollableColumn even if offset remains.
        /// </summary>
        private void FindColumnAtOffset(int offset, ref int column, ref int remainder)
        {
            // Example: widths 50, 30, 40 and offset 60 give 60 - 50 = 10 at the second column,
            // whose width 30 is more than 10, so column 1 with remainder 10. An offset equal to a
            // width moves on to the next column with remainder 0.
            column = firstScrollableColumn;
            while (column < lastScrollableColumn)
            {
                int width = ColumnWidths[column];
                if (width != -1)
                {
                    if (width > offset)
                    {
                        break;
                    }
                    checked { offset -= width; }
                }
                checked { column += 1; }
            }
            remainder = offset;
            return ;
        }

        /// <summary>
        /// Walks columns from the right, summing widths, to find the leftmost column from which the
        /// right-hand columns still fill ContentWidth. When a column overflows, the previous column
        /// that fit is preferred.
        /// </summary>
        private int FindLastScrollableColumn()
        {
            // Example: ContentWidth 100 and widths from the right of 40, 50, 30 give 60, then 10,
            // then -20. The column of width 50 is returned, so the last two columns stay fully in
            // view.
            int remaining = ContentWidth;
            int candidate = -1;
            for (int column = columnCollection.count - 1; column >= firstScrollableColumn; column--)
            {
                if (ColumnWidths[column] != -1)
                {
                    remaining -= ColumnWidths[column];
                    if (remaining == 0)
                    {
                        return column;
                    }
                    if (remaining < 0)
                    {
                        if (candidate == -1)
                        {
                            // If the rightmost slotted column alone is wider than the view, that
                            // column is returned.
                            return column;
                        }
                        return candidate;
                    }
                    candidate = column;
                }
            }
            // When all columns fit in the view, scrolling never moves past the first slotted
            // column.
            return firstScrollableColumn;
        }

        /// <summary>
        /// Finds the highest top row from which the remaining rows still fill the item area. The
        /// rule for an overflowing row matches FindLastScrollableColumn.
        /// </summary>
        private int FindLastRowFromEnd()
        {
            int height = ItemBounds.Height;
            int rows;
            if (rowHeights == null)
            {
                // Only whole rows count here (integer division), with at least 1 so a very short
                // area still scrolls row by row.
                rows = Math.Max(height / checked(RowHeight * ColumnSetRows), 1);
                if (HasHiddenRows())
                {
                    // With hidden rows, the top row is found by counting that many shown rows back
                    // from the last row.
                    return FindNthVisibleRowBackward(checked(rowCount - 1), rows);
                }
                // Example: 20 rows, 5 per page gives top row 15, never less than firstShownRow.
                return Math.Max(firstShownRow, checked(rowCount - 1 - rows + 1));
            }
            int candidate = -1;
            for (int row = rowCount - 1; row >= firstShownRow; row--)
            {
                // row jumps back to the nearest shown row at or before it.
                row = FindNthVisibleRowBackward(row, 1);
                if (row == -1)
                {
                    // When no shown row remains above, the last row that fit is returned; this is
                    // -1 if none did.
                    return candidate;
                }
                checked { height -= GetRowHeight(row) * ColumnSetRows; }
                if (height == 0)
                {
                    return row;
                }
                if (height < 0)
                {
                    if (candidate == -1)
                    {
                        return row;
                    }
                    return candidate;
                }
                candidate = row;
            }
            return firstShownRow;
        }

        private int FindVisibleEndColumn(int column)
        {
            // The last column is its own end.
            int lastColumn = checked(columnCollection.count - 1);
            if (column == lastColumn)
            {
                return column;
            }
            // The pixels scrolled off the left column free that much width on the right. Example:
            // ContentWidth 100, offset 10 and widths 60, 40, 30 give 50, 10, -20, so the third
            // column is the end.
            int remaining = checked(ContentWidth + leftColumnOffset);
            int candidate = column;
            for (; column <= lastColumn; column++)
            {
                if (ColumnWidths[column] != -1)
                {
                    checked { remaining -= ColumnWidths[column]; }
                    if (remaining <= 0)
                    {
                        return column;
                    }
                    candidate = column;
                }
            }
            // If every later column fits, the last slotted column seen is the end.
            return candidate;
        }

        protected int GetScrollTargetRow(int row)
        {
            int target = firstVisibleRow;
            // lastRowIndex is the last shown row of the whole list; any row at or past it scrolls
            // to lastTopRow.
            int lastRowIndex = FindNthVisibleRowBackward(checked(rowCount - 1), 1);
            // Asking for the current top row keeps the view where it is.
            if (row != firstVisibleRow)
            {
                if (row <= firstShownRow)
                {
                    target = firstShownRow;
                }
                else if (row >= lastRowIndex)
                {
                    target = lastTopRow;
                }
                else if (row < firstVisibleRow)
                {
                    // A row above the view becomes the new top row.
                    target = Math.Max(firstShownRow, row);
                }
                else if (row > lastVisibleRow)
                {
                    // For a row below the view, FindNthVisibleRow(row, 2) is the next shown row
                    // after it. FindPreviousRowFromTop then backs up one page from there, so the
                    // requested row ends at the bottom of the view.
                    target = FindNthVisibleRow(row, 2);
                    target = Math.Max(firstShownRow, FindPreviousRowFromTop(target));
                }
                else if (row == lastVisibleRow && CanScrollVertically() && firstVisibleRow < lastTopRow)
                {
                    // The row is the last visible row but is cut off (CanScrollVertically), so the
                    // view moves down by one shown row.
                    target = FindNthVisibleRow(firstVisibleRow, 2);
                }
            }
            return target;
        }

        internal Rectangle GetGroupHeaderBounds()
        {
            return GroupHeaderBounds;
        }

        internal Rectangle GetColumnHeaderBounds()
        {
            return ColumnHeaderBounds;
        }

        internal ListGroupHeaderLayout GetGroupHeaderLayout(int column)
        {
            ListGroupHeaderLayout layout = null;
            // layout starts as null and is passed by ref; the result is whatever LayoutGroupHeader
            // leaves in it. GetHeaderLayout and GetItemLayout follow the same pattern.
            LayoutGroupHeader(owner.GetThemeManager(), ref layout, column);
            return layout;
        }

        internal ListHeaderLayout GetHeaderLayout(int column)
        {
            ListHeaderLayout layout = null;
            LayoutHeader(owner.GetThemeManager(), ref layout, column, columnCollection.items[column]);
            return layout;
        }

        internal ListItemLayout GetItemLayout(int column, int row)
        {
            Rectangle bounds;
            // A stacked column has no span of its own, so it takes the horizontal span of its
            // set-start column.
            if (ColumnWidths[column] != -1)
            {
                bounds = ColumnSpans[column].ToRectangle(ItemBounds.Y);
            }
            else
            {
                bounds = ColumnSpans[SetStartColumns[column]].ToRectangle(ItemBounds.Y);
            }
            int current;
            if (HasRowHeights())
            {
                // With variable heights, y advances by the band of each shown row from
                // firstVisibleRow up to row. Hidden rows are skipped by FindNthVisibleRow, and
                // landing on row stops the walk.
                for (current = firstVisibleRow; current < row; current++)
                {
                    if (current != firstVisibleRow && current != lastVisibleRow)
                    {
                        current = FindNthVisibleRow(current, 1);
                        if (current == row)
                        {
                            break;
                        }
                    }
                    bounds.Y += GetRowHeight(current) * ColumnSetRows;
                }
                bounds.Height = GetRowHeight(row);
            }
            else
            {
                // Uniform rows example: firstVisibleRow 10, row 13, RowHeight 20 and ColumnSetRows
                // 2 put the band 3 × 40 = 120 pixels down.
                checked { bounds.Y = bounds.Y + (row - firstVisibleRow) * (RowHeight * ColumnSetRows); }
                bounds.Height = RowHeight;
            }
            if (ColumnSetRows > 1)
            {
                // Inside a band, the cell moves down RowOffsets sub-rows and covers RowSpans of
                // them. Example: sub-row height 20, offset 1 and span 2 give y + 20 and height 40.
                checked { bounds.Y += bounds.Height * RowOffsets[column]; }
                checked { bounds.Height *= RowSpans[column]; }
            }
            if (bounds.Bottom > ItemBounds.Bottom)
            {
                // A cell that crosses the bottom of the item area is clipped to it.
                checked { bounds.Height -= bounds.Bottom - ItemBounds.Bottom; }
            }
            ListItemLayout layout = null;
            bool showButton = false;
            ListColumn listColumn = columnCollection.items[column];
            int lineThickness = 0;
            // The cell button is shown only for the current row, on a column that has a
            // CellButton, while the owner has focus.
            if (row == CurrentRow() && listColumn.CellButton != null && owner.Focused)
            {
                showButton = true;
            }
            // A cell whose span reaches the band's bottom, or any cell when there is one sub-row,
            // gets the cell line thickness. The exception is the last visible row when it touches
            // the bottom of the item area. Inner sub-row cells use HeaderLineStyle instead. A
            // fully transparent color gives thickness 0.
            if (ColumnSetRows == 1 || checked(ColumnSetRows - RowSpans[column] - RowOffsets[column]) == 0)
            {
                if (row < lastVisibleRow || bounds.Bottom < ItemBounds.Bottom)
                {
                    Color lineColor = SelectionBackColor;
                    if (lineColor.A > 0)
                    {
                        lineThickness = PaintHelpers.GetLineThickness(CellLineStyle);
                    }
                }
            }
            else if (HighlightColor.A > 0)
            {
                lineThickness = PaintHelpers.GetLineThickness(HeaderLineStyle);
            }
            LayoutItem(owner.GetThemeManager(), bounds, ref layout, listColumn.CustomLayoutProvider, column, row, lineThickness, listColumn.ItemLineThickness(), showButton, (CheckedList && column == CheckedListCol));
            return layout;
        }

        /// <summary>
        /// Row band rectangle covering all ColumnSetRows sub-rows, clipped to the item area.
        /// </summary>
        internal Rectangle GetRowBounds(int row)
        {
            // This is the same row walk as GetItemLayout, but it has no per-column offset, so the
            // band spans the full width of the item area.
            Rectangle bounds = ItemBounds;
            bounds.Height = 0;
            if (HasRowHeights())
            {
                for (int current = firstVisibleRow; current < row; current++)
                {
                    if (current != firstVisibleRow && current != lastVisibleRow)
                    {
                        current = FindNthVisibleRow(current, 1);
                        if (current == row)
                        {
                            break;
                        }
                    }
                    bounds.Y += GetRowHeight(current) * ColumnSetRows;
                }
                bounds.Height = GetRowHeight(row);
            }
            else
            {
                checked { bounds.Y = bounds.Y + (row - firstVisibleRow) * (RowHeight * ColumnSetRows); }
                bounds.Height = RowHeight;
            }
            if (ColumnSetRows > 1)
            {
                // The band covers all sub-rows: one sub-row height times ColumnSetRows.
                checked { bounds.Height *= ColumnSetRows; }
            }
            if (bounds.Bottom > ItemBounds.Bottom)
            {
                checked { bounds.Height -= bounds.Bottom - ItemBounds.Bottom; }
            }
            return bounds;
        }

        internal Rectangle Bounds()
        {
            return ListBounds;
        }

        internal bool IsRowRendered(int column)
        {
            // Only a stacked column can report false here: with one sub-row, or with a zero span,
            // it has no space of its own.
            if (ColumnWidths[column] == -1)
            {
                if (ColumnSetRows == 1 || RowSpans[column] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        internal bool HasVisibleColumnGroup(int column)
        {
            // Without a group header area, no group is visible.
            if (GroupHeaderBounds.Width == 0)
            {
                return false;
            }
            int[] groups = GroupColumnIndexes;
            // Without group indexes, all columns are treated as one group, so any slotted column
            // makes it visible.
            if (groups == null)
            {
                if (HasAnySlottedColumn())
                {
                    return true;
                }
                return false;
            }
            // A group counts as visible when at least one of its members has its own horizontal
            // slot.
            int group = groups[column];
            for (int index = 0; index < columnCollection.count; index++)
            {
                if (groups[index] == group && ColumnWidths[index] != -1)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool IsCellRendered(int column)
        {
            // Same rule as IsRowRendered, plus false whenever there is no column header area.
            if (ColumnHeaderBounds.Width == 0)
            {
                return false;
            }
            if (ColumnWidths[column] == -1)
            {
                if (ColumnSetRows == 1 || RowSpans[column] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stacked columns take their horizontal visibility from their set-start column through
        /// SetStartColumns.
        /// </summary>
        internal Visibility GetRowVisibility(int column)
        {
            // A -1 value here means no horizontal window was computed in the last layout.
            if (leftColumn == -1 || ContentWidth == -1)
            {
                return Visibility.Hidden;
            }
            if (ColumnWidths[column] == -1)
            {
                if (ColumnSetRows == 1 || RowSpans[column] == 0)
                {
                    return Visibility.Hidden;
                }
                // A stacked column checks its own index against leftColumn, and its set start
                // against lastVisibleColumn.
                if (column < leftColumn || SetStartColumns[column] > lastVisibleColumn)
                {
                    return Visibility.OffScreen;
                }
            }
            else if (column < leftColumn || column > lastVisibleColumn)
            {
                return Visibility.OffScreen;
            }
            return Visibility.Visible;
        }

        internal Visibility GetColumnVisibility(int column)
        {
            // Without a window or a group header area, every group is Hidden.
            if (leftColumn == -1 || GroupHeaderBounds.Width == 0)
            {
                return Visibility.Hidden;
            }
            int[] groups = GroupColumnIndexes;
            if (groups == null)
            {
                if (HasAnySlottedColumn())
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
            // The visible window is searched for a slotted member first, then the whole list. A
            // group whose slotted members all lie outside the window is OffScreen, and one with no
            // slotted member is Hidden.
            int group = groups[column];
            for (int index = leftColumn; index <= lastVisibleColumn; index++)
            {
                if (groups[index] == group && ColumnWidths[index] != -1 && index >= leftColumn && index <= lastVisibleColumn)
                {
                    return Visibility.Visible;
                }
            }
            for (int index = 0; index < columnCollection.count; index++)
            {
                if (groups[index] == group && ColumnWidths[index] != -1)
                {
                    return Visibility.OffScreen;
                }
            }
            return Visibility.Hidden;
        }

        internal Visibility GetCellVisibility(int column)
        {
            // Same rules as GetRowVisibility, but gated on the column header area instead of
            // ContentWidth.
            if (leftColumn == -1 || ColumnHeaderBounds.Width == 0)
            {
                return Visibility.Hidden;
            }
            if (ColumnWidths[column] == -1)
            {
                if (ColumnSetRows == 1 || RowSpans[column] == 0)
                {
                    return Visibility.Hidden;
                }
                if (column < leftColumn || SetStartColumns[column] > lastVisibleColumn)
                {
                    return Visibility.OffScreen;
                }
            }
            else if (column < leftColumn || column > lastVisibleColumn)
            {
                return Visibility.OffScreen;
            }
            return Visibility.Visible;
        }

        internal Visibility GetItemVisibility(int column, int row)
        {
            if (leftColumn == -1 || firstVisibleRow == -1 || ItemBounds.Width == 0)
            {
                return Visibility.Hidden;
            }
            // A hidden row is Hidden in every column, before any column test.
            if (IsRowHidden(row))
            {
                return Visibility.Hidden;
            }
            if (ColumnWidths[column] == -1)
            {
                if (ColumnSetRows == 1 || RowSpans[column] == 0)
                {
                    return Visibility.Hidden;
                }
                if (column < leftColumn || SetStartColumns[column] > lastVisibleColumn)
                {
                    return Visibility.OffScreen;
                }
            }
            else if (column < leftColumn || column > lastVisibleColumn)
            {
                return Visibility.OffScreen;
            }
            // After the column passes, the row must lie within the visible row range.
            if (row < firstVisibleRow || row > lastVisibleRow)
            {
                return Visibility.OffScreen;
            }
            return Visibility.Visible;
        }

        internal Visibility GetGroupVisibility(int row)
        {
            // Same as GetItemVisibility without the column tests: only the row range matters.
            if (leftColumn == -1 || firstVisibleRow == -1 || ItemBounds.Width == 0)
            {
                return Visibility.Hidden;
            }
            if (IsRowHidden(row))
            {
                return Visibility.Hidden;
            }
            if (row < firstVisibleRow || row > lastVisibleRow)
            {
                return Visibility.OffScreen;
            }
            return Visibility.Visible;
        }

        private bool HasAnySlottedColumn()
        {
            for (int column = 0; column < columnCollection.count; column++)
            {
                if (ColumnWidths[column] != -1)
                {
                    return true;
                }
            }
            return false;
        }

        private int FindPreviousSlottedColumn(int column)
        {
            // This scans down from column inclusive and returns -1 when no slotted column is
            // found.
            for (; column >= 0; column--)
            {
                if (ColumnWidths[column] != -1)
                {
                    return column;
                }
            }
            return -1;
        }

        private int FindNthColumnFrom(int column, int count)
        {
            // Counts slotted columns from column inclusive. Example: widths -1, 50, -1, 40 with
            // start 0 and count 2 give 3. A count of 0 or less never reaches zero and gives -1.
            for (; column < columnCollection.count; column++)
            {
                if (ColumnWidths[column] != -1)
                {
                    count--;
                    if (count == 0)
                    {
                        return column;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns a group index for a point in the group header, a column index for the column
        /// header or item area, or -1 for a miss.
        /// </summary>
        private int HitTestItem(Point point, int row)
        {
            int column;
            if (GroupHeaderBounds.Contains(point))
            {
                // Group hits are tested across the visible slot columns. Without group indexes,
                // every column belongs to group 0.
                for (column = leftColumn; column <= lastVisibleColumn; column++)
                {
                    if (ColumnSpans[column].Contains(point.X))
                    {
                        if (GroupColumnIndexes == null)
                        {
                            return 0;
                        }
                        return GroupColumnIndexes[column];
                    }
                }
            }
            int offset;
            int rowHeight;
            int index;
            if (ColumnHeaderBounds.Contains(point))
            {
                for (column = leftColumn; column <= lastVisibleColumn; column++)
                {
                    if (ColumnSpans[column].Contains(point.X))
                    {
                        // With one sub-row, the slot column is the hit.
                        if (ColumnSetRows == 1)
                        {
                            return column;
                        }
                        // The y offset inside the header walks this set: the slot column, then the
                        // stacked columns after it (RowOffsets > 0), each taking rowHeight ×
                        // RowSpans. Example: header row 18, spans 1 and 2, offset 25 gives 25 - 18
                        // = 7, which falls in the second column.
                        offset = checked(point.Y - ColumnHeaderBounds.Y);
                        rowHeight = HeaderRowHeight;
                        for (index = column; index < columnCollection.count; index++)
                        {
                            if (index == column || RowOffsets[index] > 0)
                            {
                                if (offset < checked(rowHeight * RowSpans[index]))
                                {
                                    return index;
                                }
                                checked { offset -= rowHeight * RowSpans[index]; }
                            }
                        }
                    }
                }
            }
            for (column = leftColumn; column <= lastVisibleColumn; column++)
            {
                if (ColumnSpans[column].Contains(point.X))
                {
                    if (ColumnSetRows == 1)
                    {
                        return column;
                    }
                    // Uniform rows: the modulo gives the offset inside the band of whichever row
                    // holds the point. Example: offset 130, RowHeight 20 and ColumnSetRows 3 give
                    // 130 % 60 = 10.
                    if (rowHeights == null)
                    {
                        rowHeight = RowHeight;
                        offset = checked((point.Y - ItemBounds.Y) % (rowHeight * ColumnSetRows));
                    }
                    else
                    {
                        // Variable rows: the bands of the shown rows above row are subtracted, and
                        // rowHeight becomes that row's sub-row height.
                        rowHeight = GetRowHeight(row);
                        offset = checked(point.Y - ItemBounds.Y);
                        for (index = firstVisibleRow; index < row; index++)
                        {
                            index = FindNthVisibleRow(index, 1);
                            if (index < row)
                            {
                                checked { offset -= GetRowHeight(index) * ColumnSetRows; }
                            }
                        }
                    }
                    for (index = column; index < columnCollection.count; index++)
                    {
                        if (index == column || RowOffsets[index] > 0)
                        {
                            if (offset < checked(rowHeight * RowSpans[index]))
                            {
                                return index;
                            }
                            checked { offset -= rowHeight * RowSpans[index]; }
                        }
                    }
                }
            }
            return -1;
        }

        private int HitTestRow(Point point)
        {
            int row;
            if (HasRowHeights())
            {
                // With explicit heights, bands are stacked from the top of the item area until one
                // contains the point; a point below them all gives -1.
                if (rowHeights != null)
                {
                    int top = ItemBounds.Y;
                    for (row = firstVisibleRow; row <= lastVisibleRow; row++)
                    {
                        row = FindNthVisibleRow(row, 1);
                        if (row == -1)
                        {
                            return -1;
                        }
                        int height = checked(GetRowHeight(row) * ColumnSetRows);
                        if (point.Y >= top && point.Y < checked(top + height))
                        {
                            return row;
                        }
                        checked { top += height; }
                    }
                    return -1;
                }
                // When one band is at least as tall as the item area, only the first visible row
                // can be hit.
                if (checked(RowHeight * ColumnSetRows) >= ItemBounds.Height)
                {
                    return firstVisibleRow;
                }
                // Example: offset 45, RowHeight 20 and ColumnSetRows 1 give band 2, which is the
                // third shown row from firstVisibleRow.
                row = checked((point.Y - ItemBounds.Y) / (RowHeight * ColumnSetRows));
                if (row == 0)
                {
                    return firstVisibleRow;
                }
                // The band index is compared with the number of shown rows. Hidden rows are then
                // skipped by FindNthVisibleRow.
                if (row >= checked(lastVisibleRow - firstVisibleRow + 1 - CountHiddenRows(firstVisibleRow, lastVisibleRow)))
                {
                    return -1;
                }
                return FindNthVisibleRow(firstVisibleRow, checked(row + 1));
            }
            if (checked(RowHeight * ColumnSetRows) >= ItemBounds.Height)
            {
                return firstVisibleRow;
            }
            // With no hidden rows or varying heights, the band index maps straight to a row; a
            // point past lastVisibleRow is a miss.
            row = checked(firstVisibleRow + (point.Y - ItemBounds.Y) / (RowHeight * ColumnSetRows));
            if (row > lastVisibleRow)
            {
                return -1;
            }
            return row;
        }

        internal bool CanScrollVertically()
        {
            // A single visible row never counts as scrollable.
            if (lastVisibleRow == firstVisibleRow)
            {
                return false;
            }
            int height = ItemBounds.Height;
            // The bands of the shown rows in the window are summed; going below zero means the
            // last one is cut off.
            if (HasRowHeights())
            {
                for (int row = firstVisibleRow; row <= lastVisibleRow; row++)
                {
                    if (row != firstVisibleRow && row != lastVisibleRow)
                    {
                        row = FindNthVisibleRow(row, 1);
                    }
                    height -= GetRowHeight(row) * ColumnSetRows;
                }
                return height < 0;
            }
            // Example: rows 10..14 at 20 pixels need 100, more than a height of 90, so the view
            // can scroll.
            return height < checked((lastVisibleRow - firstVisibleRow + 1) * (RowHeight * ColumnSetRows));
        }

        /// <summary>
        /// True when the visible columns together are wider than ContentWidth. With a single visible
        /// column this returns false.
        /// </summary>
        internal bool LastColLeftIsPartial()
        {
            if (lastVisibleColumn == leftColumn)
            {
                return false;
            }
            // Example: ContentWidth 100 with visible widths 60 and 50 leaves -10, so the last
            // column is partly hidden.
            int remaining = ContentWidth;
            for (int column = leftColumn; column <= lastVisibleColumn; column++)
            {
                if (ColumnWidths[column] != -1)
                {
                    checked { remaining -= ColumnWidths[column]; }
                }
            }
            return remaining < 0;
        }

        /// <summary>
        /// Scroll range: the full widths before lastScrollableColumn, plus the part of
        /// lastScrollableColumn wider than the view.
        /// </summary>
        private int SumWidthsToEnd()
        {
            // Example: widths 100 and 80 before lastScrollableColumn, which is 150 wide with
            // ContentWidth 120, give 180 + 30 = 210.
            int total = 0;
            int width;
            for (int column = firstScrollableColumn; column < lastScrollableColumn; column++)
            {
                width = ColumnWidths[column];
                if (width != -1)
                {
                    checked { total += width; }
                }
            }
            width = ColumnWidths[lastScrollableColumn];
            if (width > ContentWidth)
            {
                checked { total += width - ContentWidth; }
            }
            return total;
        }

        private int SumWidthsBeforeScroll()
        {
            // This is the horizontal thumb position: the slotted widths scrolled past plus the
            // pixel offset into leftColumn.
            int total = 0;
            for (int column = firstScrollableColumn; column < leftColumn; column++)
            {
                int width = ColumnWidths[column];
                if (width != -1)
                {
                    checked { total += width; }
                }
            }
            checked { total += leftColumnOffset; }
            return total;
        }

        private int SumFirstPageWidths()
        {
            // This is the horizontal page size: the slotted widths up to the end column found from
            // column 0. It can exceed ContentWidth by the part of a partly shown column.
            int total = 0;
            int endColumn = FindVisibleEndColumn(0);
            for (int column = 0; column <= endColumn; column++)
            {
                int width = ColumnWidths[column];
                if (width != -1)
                {
                    checked { total += width; }
                }
            }
            return total;
        }

        internal ListScrollBar GetHorizontalScrollBar()
        {
            return HorizontalScrollBar;
        }

        private bool ExceedsWidth(int available)
        {
            // Slotted widths are subtracted from available, and true is returned as soon as the
            // result goes negative. A negative input returns true at the first column.
            for (int column = 0; column < columnCollection.count; column++)
            {
                int width = ColumnWidths[column];
                if (width != -1)
                {
                    checked { available -= width; }
                }
                if (available < 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool NeedsScrollbar(int available)
        {
            // A list with one row, or at most one shown row, never needs a vertical scroll bar.
            if (rowCount == 1 || GetShownRowCount() <= 1)
            {
                return false;
            }
            // Variable heights: true only once a second shown row has been counted and the bands
            // no longer fit, so one tall row alone never triggers it.
            if (HasRowHeights())
            {
                int counted = 0;
                for (int row = 0; row < rowCount; row++)
                {
                    row = FindNthVisibleRow(row, 1);
                    if (row == -1)
                    {
                        return false;
                    }
                    counted++;
                    checked { available -= GetRowHeight(row) * ColumnSetRows; }
                    if (counted > 1 && available < 0)
                    {
                        return true;
                    }
                }
                return false;
            }
            // A zero RowHeight would divide by zero below, so it counts as no need.
            if (RowHeight == 0)
            {
                return false;
            }
            // Example: available 100, RowHeight 20 and ColumnSetRows 1 fit 5 rows, so a rowCount
            // of 6 or more needs a bar.
            return rowCount > available / checked(RowHeight * ColumnSetRows);
        }

        internal ListScrollBar GetVerticalScrollBar()
        {
            return VerticalScrollBar;
        }

        /// <summary>
        /// Returns the last row of a page that starts just after row, keeping whole bands when it
        /// can, as FindLastRowFromEnd does.
        /// </summary>
        private int FindNextRow(int row)
        {
            int pageRows;
            if (HasRowHeights())
            {
                if (rowHeights != null)
                {
                    int height = ItemBounds.Height;
                    int candidate = -1;
                    row++;
                    for (; row < rowCount; row++)
                    {
                        row = FindNthVisibleRow(row, 1);
                        if (row == -1)
                        {
                            // When no shown row remains, the page ends at the last row index.
                            return rowCount - 1;
                        }
                        checked { height -= GetRowHeight(row) * ColumnSetRows; }
                        if (height == 0)
                        {
                            return row;
                        }
                        if (height < 0)
                        {
                            if (candidate == -1)
                            {
                                return row;
                            }
                            return candidate;
                        }
                        candidate = row;
                    }
                    return rowCount - 1;
                }
                // Uniform heights with hidden rows skipped: the page counts pageRows shown rows
                // starting at row + 1.
                pageRows = Math.Max(ItemBounds.Height / checked(RowHeight * ColumnSetRows), 1);
                row = FindNthVisibleRow(checked(row + 1), pageRows);
                if (row == -1)
                {
                    return rowCount - 1;
                }
                return row;
            }
            // Example: row 10 with 5 whole rows per page gives 15, capped at the last row.
            pageRows = Math.Max(ItemBounds.Height / checked(RowHeight * ColumnSetRows), 1);
            return checked(Math.Min(rowCount - 1, row + pageRows));
        }

        /// <summary>
        /// Page-left target: the leftmost column from which the columns before leftColumn fill one
        /// view width. The scan stops above firstScrollableColumn, which is the default.
        /// </summary>
        private int FindPageLeftColumn()
        {
            if (leftColumn <= firstScrollableColumn)
            {
                return firstScrollableColumn;
            }
            // Example: ContentWidth 100 with columns of 40 then 70 to the left of leftColumn give
            // 60, then -10, so the column of width 40 is returned.
            int remaining = ContentWidth;
            int candidate = -1;
            for (int column = leftColumn - 1; column > firstScrollableColumn; column--)
            {
                if (ColumnWidths[column] != -1)
                {
                    checked { remaining -= ColumnWidths[column]; }
                    if (remaining == 0)
                    {
                        return column;
                    }
                    if (remaining < 0)
                    {
                        if (candidate == -1)
                        {
                            return column;
                        }
                        return candidate;
                    }
                    candidate = column;
                }
            }
            return firstScrollableColumn;
        }

        /// <summary>
        /// Page-right target. When the view overflows, the last visible column becomes the start;
        /// otherwise the next slotted column does. The result is capped at lastScrollableColumn.
        /// </summary>
        private int FindPageRightColumn()
        {
            if (leftColumn >= lastScrollableColumn)
            {
                return lastScrollableColumn;
            }
            if (LastColLeftIsPartial())
            {
                return Math.Min(lastScrollableColumn, lastVisibleColumn);
            }
            // The next slotted column after the view becomes the new left column, but not beyond
            // lastScrollableColumn.
            int next = FindNthColumnFrom(checked(lastVisibleColumn + 1), 1);
            return Math.Min(lastScrollableColumn, next);
        }

        /// <summary>
        /// Walks back from row - 1 until one view height is used, and returns the highest top row
        /// whose page still ends before row. If the start of the list is reached, it returns 0.
        /// </summary>
        private int FindPreviousRowFromTop(int row)
        {
            int pageRows;
            if (HasRowHeights())
            {
                if (rowHeights != null)
                {
                    int height = ItemBounds.Height;
                    int candidate = -1;
                    row--;
                    for (; row >= 0; row--)
                    {
                        row = FindNthVisibleRowBackward(row, 1);
                        if (row == -1)
                        {
                            return 0;
                        }
                        height -= GetRowHeight(row) * ColumnSetRows;
                        if (height == 0)
                        {
                            return row;
                        }
                        if (height < 0)
                        {
                            if (candidate == -1)
                            {
                                return row;
                            }
                            return candidate;
                        }
                        candidate = row;
                    }
                    return 0;
                }
                pageRows = Math.Max(ItemBounds.Height / checked(RowHeight * ColumnSetRows), 1);
                row = FindNthVisibleRowBackward(checked(row - 1), pageRows);
                if (row == -1)
                {
                    return 0;
                }
                return row;
            }
            // Example: row 20 with 5 whole rows per page gives 15, and the result is never below
            // 0.
            pageRows = Math.Max(ItemBounds.Height / checked(RowHeight * ColumnSetRows), 1);
            return Math.Max(0, checked(row - pageRows));
        }
    }
}
