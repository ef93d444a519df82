/*
 * Applies one setting or action to every column in a span of a ListColumnCollection, both ends
 * included, so callers can style, size or clear several columns with one call. Each bulk method
 * finds the owning list control through the first column in the span. It then wraps its loop in a
 * suspend and a resume on that list. Appearance settings use SuspendPaint and ResumePaint, while
 * width and sizing changes use SuspendLayout and ResumeLayout. The resume call sits in a finally
 * block, so the list is resumed even when a column throws partway through. The span can also be
 * walked with foreach through ListColumnEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using Almelix.WinForms.Drawing;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListColumnRange : IEnumerable<ListColumn>
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ListColumnCollection _columns;
        /// <summary>
        /// First and last column indices, both included. Most methods below read
        /// _columns[_colA].list before looping, so _colA has to be a valid index in _columns when
        /// they are called.
        /// </summary>
        int _colA;
        int _colZ;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListColumnRange(ListColumnCollection columns, int col1, int col2)
        {
            _columns = columns;
            _colA = col1;
            _colZ = col2;
        }

        // ==============================================================
        // = Methods =
        // ==============================================================

        public void AutoAlign()
        {
            // Only the list that owns the first column is suspended and resumed. The loop writes
            // to the other columns without checking which list owns them.
            ListControlBase list = _columns[_colA].list;
            try
            {
                // SuspendPaint is called inside the try, so the ResumePaint in the finally runs
                // even if SuspendPaint itself throws.
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    // Columns are processed in ascending index order. For span 1..3 this means
                    // three AutoAlign calls, all made while painting is suspended.
                    _columns[i].AutoAlign();
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        public void AutoSizeWidth(AutoSizeColMethod method)
        {
            // Forwards with visibleColumnsOnly set to false, so every column in the span is sized,
            // including columns whose ActualWidth is zero.
            this.AutoSizeWidth(method, false);
        }

        public void AutoSizeWidth
        (
            AutoSizeColMethod method,
            bool              visibleColumnsOnly
        )
        {
            // The enum check runs before SuspendLayout. If it throws, the list has not been
            // suspended and nothing needs resuming.
            ArgumentGuard.CheckEnumArg(method, "method");

            ListControlBase list = _columns[_colA].list;
            // Sizing is handed to the list's row manager. Each call gets the column, the method
            // and true.
            ListRowManager itsa = list.GetRowManager();
            // SuspendLayout is called before the try, unlike the paint methods. ResumeLayout
            // therefore runs only when the suspend call itself returned normally.
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    ListColumn col = _columns[i];
                    // When visibleColumnsOnly is true, a column with an ActualWidth of zero or
                    // less is skipped. For example, widths 80, 0 and 45 mean only the first and
                    // third columns are sized.
                    if (!visibleColumnsOnly || col.ActualWidth > 0)
                        itsa.AutoSizeColumn(col, method, true);
                }
            }
            finally
            {
                // InvalidateLayout on the collection runs before ResumeLayout, so the list resumes
                // with the column layout already invalidated. Both calls sit in the finally, so
                // they also run when a sizing call throws.
                _columns.InvalidateLayout();
                list.ResumeLayout();
            }
        }

        /// <summary>
        /// Same flow as the two-argument overload, except that each column goes to
        /// AutoSizeColumnInRange. min and max are passed through unchanged, and this method does
        /// not compare them itself.
        /// </summary>
        public void AutoSizeWidth
        (
            AutoSizeColMethod method,
            bool              visibleColumnsOnly,
            int               min,
            int               max
        )
        {
            ArgumentGuard.CheckEnumArg(method, "method");

            ListControlBase list = _columns[_colA].list;
            ListRowManager itsa = list.GetRowManager();
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    ListColumn col = _columns[i];
                    if (!visibleColumnsOnly || col.ActualWidth > 0)
                        itsa.AutoSizeColumnInRange(col, method, min, max, true);
                }
            }
            finally
            {
                _columns.InvalidateLayout();
                list.ResumeLayout();
            }
        }

        /// <summary>
        /// Calls the parameterless Clear on each column in the span while painting is suspended.
        /// What gets cleared is up to ListColumn.Clear.
        /// </summary>
        public void Clear()
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    // An exception from one column stops the loop. Earlier columns stay cleared,
                    // later ones are left unchanged, and ResumePaint still runs.
                    _columns[i].Clear();
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// The same startIndex and count go unchanged to every column, so each column clears the
        /// same sub-range. Any range checking is left to ListColumn.Clear.
        /// </summary>
        public void Clear(int startIndex, int count)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].Clear(startIndex, count);
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Clears column filters one column at a time under paint suspension. The loop stops at the
        /// first column that throws.
        /// </summary>
        public void ClearColumnFilters()
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ClearColumnFilters();
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Writes -1 to each PreferredWidth, which is the same as calling SetPreferredWidth(-1).
        /// Width properties use layout suspension rather than paint suspension.
        /// </summary>
        public void ResetPreferredWidth()
        {
            ListControlBase list = _columns[_colA].list;
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].PreferredWidth = -1;
                }
            }
            finally
            {
                list.ResumeLayout();
            }
        }

        /// <summary>
        /// Calls each column's ResetProperties inside a single layout suspension, like the width
        /// methods, rather than a paint suspension.
        /// </summary>
        public void ResetProperties()
        {
            ListControlBase list = _columns[_colA].list;
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ResetProperties();
                }
            }
            finally
            {
                list.ResumeLayout();
            }
        }

        /// <summary>
        /// Writes -1 to each Width, which is the same as calling SetWidth(-1).
        /// </summary>
        public void ResetWidth()
        {
            ListControlBase list = _columns[_colA].list;
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].Width = -1;
                }
            }
            finally
            {
                list.ResumeLayout();
            }
        }

        /// <summary>
        /// The same DisplayStyle value is passed to the AlternateRowStyle of every column in the
        /// span.
        /// </summary>
        public void SetAlternateRowStyle(DisplayStyle value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].AlternateRowStyle = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Passes one painter reference to every column's SetAnalysisPainter. A null painter is
        /// forwarded like any other value.
        /// </summary>
        public void SetAnalysisPainter(AnalysisPainter painter)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].SetAnalysisPainter(painter);
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Every column in the span gets the same layout provider object, so one provider instance
        /// serves all of these columns.
        /// </summary>
        public void SetCustomLayoutProvider(IListColumnLayoutProvider value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].CustomLayoutProvider = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// As with the layout provider, one paint provider object is assigned to every column in
        /// the span.
        /// </summary>
        public void SetCustomPaintProvider(IListColumnPaintProvider value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].CustomPaintProvider = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Sets PreferredWidth on each column under layout suspension. Passing -1 does the same as
        /// ResetPreferredWidth.
        /// </summary>
        public void SetPreferredWidth(int value)
        {
            ListControlBase list = _columns[_colA].list;
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].PreferredWidth = value;
                }
            }
            finally
            {
                list.ResumeLayout();
            }
        }

        /// <summary>
        /// The header setters from here on share the paint-suspension pattern and differ only in
        /// which ListColumn property they write.
        /// </summary>
        public void SetHeaderAlignment(StringAlignment value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].HeaderAlignment = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// The same ListHeaderBehavior value is written to every column in the span.
        /// </summary>
        public void SetHeaderBehavior(ListHeaderBehavior value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].HeaderBehavior = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Header content type is set separately from item content type, which SetItemContentType
        /// handles.
        /// </summary>
        public void SetHeaderContentType(ContentType value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].HeaderContentType = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// The flags value is assigned as a whole, replacing each column's header flags rather than
        /// combining with them.
        /// </summary>
        public void SetHeaderFormatFlags(StringFormatFlags value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].HeaderFormatFlags = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Sets the header line alignment, which is separate from the header alignment written by
        /// SetHeaderAlignment.
        /// </summary>
        public void SetHeaderLineAlignment(StringAlignment value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].HeaderLineAlignment = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Uses '|' as the delimiter, so "Name|Age" supplies headers for a two-column span.
        /// </summary>
        public void SetHeaderText(string value)
        {
            SetHeaderText(value, '|');
        }

        public void SetHeaderText(string value, char delimiter)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();

                // A null or empty value sets every header in the span to null without splitting,
                // so no piece count is required.
                if (value == null || value.Length == 0)
                {
                    for (int i=_colA; i <= _colZ; i++)
                    {
                        _columns[i].HeaderText = null;
                    }
                }
                else
                {
                    // Split keeps empty pieces, so "A||C" gives three pieces and the middle column
                    // gets an empty header rather than null.
                    string[] pieces = value.Split(delimiter);
                    // The count check runs before any header is written. A mismatch throws
                    // ArgumentOutOfRangeException and leaves all headers unchanged. For span 2..4,
                    // "Name|Age|City" gives three pieces and passes, while "Name|Age" throws.
                    if (pieces.Length != _colZ - _colA + 1)
                        throw new ArgumentOutOfRangeException("value");
                    // p steps through the pieces while i steps through the columns, so piece 0
                    // goes to column _colA, piece 1 to _colA + 1, and so on.
                    for (int i=_colA,p=0; i <= _colZ; i++,p++)
                    {
                        _columns[i].HeaderText = pieces[p];
                    }
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Writes the same trimming mode to each column's header.
        /// </summary>
        public void SetHeaderTrimming(StringTrimming value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].HeaderTrimming = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// The item setters from here on mirror the header setters but write the Item properties of
        /// each column.
        /// </summary>
        public void SetItemAlignment(StringAlignment value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemAlignment = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Item content type is independent of the header content type set by SetHeaderContentType.
        /// </summary>
        public void SetItemContentType(ContentType value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemContentType = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// The flags value replaces each column's item flags rather than being combined with them.
        /// </summary>
        public void SetItemFormatFlags(StringFormatFlags value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemFormatFlags = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Writes ItemLineAlignment on every column, separately from ItemAlignment.
        /// </summary>
        public void SetItemLineAlignment(StringAlignment value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemLineAlignment = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Writes the same item trimming mode to every column under paint suspension.
        /// </summary>
        public void SetItemTrimming(StringTrimming value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemTrimming = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// The same Color is written to LineColor on each column in the span.
        /// </summary>
        public void SetLineColor(Color value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].LineColor = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Writes LineStyle on each column. LineColor is set separately by SetLineColor.
        /// </summary>
        public void SetLineStyle(LineStyle value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].LineStyle = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// NullText is assigned exactly as given, null included, to every column.
        /// </summary>
        public void SetNullText(string value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].NullText = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// The three item-state style setters, hot, normal and pressed, each write one DisplayStyle
        /// value to all columns in the span.
        /// </summary>
        public void SetItemHotStyle(DisplayStyle value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemHotStyle = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        public void SetItemNormalStyle(DisplayStyle value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemNormalStyle = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        public void SetItemPressedStyle(DisplayStyle value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].ItemPressedStyle = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Writes SelectedRowStyle on each column. AlternateRowStyle is set separately by
        /// SetAlternateRowStyle.
        /// </summary>
        public void SetSelectedRowStyle(DisplayStyle value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].SelectedRowStyle = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Unlike the other setters, this method and SetStringCompareOptions neither look up the
        /// owning list nor suspend painting or layout. They write the value straight to each
        /// column.
        /// </summary>
        public void SetStringCompareCultureInfo(System.Globalization.CultureInfo value)
        {
            for (int i=_colA; i <= _colZ; i++)
            {
                _columns[i].StringCompareCultureInfo = value;
            }
        }

        public void SetStringCompareOptions(System.Globalization.CompareOptions value)
        {
            for (int i=_colA; i <= _colZ; i++)
            {
                _columns[i].StringCompareOptions = value;
            }
        }

        /// <summary>
        /// The same format string goes to every column. How it is applied to values is up to
        /// ListColumn.
        /// </summary>
        public void SetTextFormat(string value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].TextFormat = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// One format provider object is shared by all columns in the span.
        /// </summary>
        public void SetTextFormatProvider(IFormatProvider value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].TextFormatProvider = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Writes the same UserResizing value to each column under paint suspension.
        /// </summary>
        public void SetUserResizing(UserResizing value)
        {
            ListControlBase list = _columns[_colA].list;
            try
            {
                list.SuspendPaint();
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].UserResizing = value;
                }
            }
            finally
            {
                list.ResumePaint();
            }
        }

        /// <summary>
        /// Every column gets the same width. For span 0..2 and a value of 120, columns 0, 1 and 2
        /// each get a Width of 120.
        /// </summary>
        public void SetWidth(int value)
        {
            ListControlBase list = _columns[_colA].list;
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].Width = value;
                }
            }
            finally
            {
                list.ResumeLayout();
            }
        }

        /// <summary>
        /// Calls the column method of the same name on each column, inside one layout suspension.
        /// </summary>
        public void UpdatePreferredWidthResetWidth()
        {
            ListControlBase list = _columns[_colA].list;
            list.SuspendLayout();
            try
            {
                for (int i=_colA; i <= _colZ; i++)
                {
                    _columns[i].UpdatePreferredWidthResetWidth();
                }
            }
            finally
            {
                list.ResumeLayout();
            }
        }

        // ==============================================================
        // = IEnumerable<ListColumn> implementation =
        // ==============================================================

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Both interface forms forward to the public GetEnumerator, so every way of
            // enumerating walks the same span.
            return this.GetEnumerator();
        }

        IEnumerator<ListColumn> IEnumerable<ListColumn>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// foreach binds to this public method by pattern, so a loop over the range gets a
        /// ListColumnEnumerator directly. Each call starts a new enumerator positioned before the
        /// first column.
        /// </summary>
        public ListColumnEnumerator GetEnumerator()
        {
            return new ListColumnEnumerator(_columns, _colA, _colZ);
        }
    }
}
