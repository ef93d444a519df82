/*
 * Gives a handle to one row of a list control, holding only the owning list and the row index.
 * Every property and method forwards to the list. Some calls are row-level, such as GetRowHeight
 * or SetSelected. Others go to the column at a given index, passing the stored row. The handle
 * keeps no cell data or state of its own. Because the index is fixed at construction, the handle
 * keeps referring to that index number whatever later happens to the list's rows.
 */
using System;
using System.Windows.Forms;
using Almelix.WinForms.Common;
using App.WinForms.Internal;

namespace Almelix.WinForms.ListControls
{
    public sealed class ListRow
    {
        // ==============================================================
        // = Member data =
        // ==============================================================

        ListControlBase _list;
        /// <summary>
        /// Row index as passed to the constructor, returned unchanged by Index.
        /// </summary>
        int _row;

        // ==============================================================
        // = Constructors =
        // ==============================================================

        internal ListRow(ListControlBase list, int row)
        {
            _list = list;
            _row = row;
        }

        // ==============================================================
        // = Properties =
        // ==============================================================

        public int ActualHeight
        {
            // ActualHeight reads GetActualRowHeight and has no setter. Height below uses the
            // separate GetRowHeight and SetRowHeight pair.
            get { return _list.GetActualRowHeight(_row); }
        }

        public CheckState CheckState
        {
            // Reading and writing both go through the list with this row index. The three
            // read-only Is properties further down report parts of the same state.
            get { return _list.GetCheckState(_row); }
            set { _list.SetCheckState(_row, value); }
        }

        /// <summary>
        /// Returns the item at the specified column index (converted to boolean).
        /// </summary>
        /// <param name="col">The column index.</param>
        public bool GetBoolean(int col)
        {
            // The typed getters pick the column through _list[col] and then ask that column for
            // the value at this row, so col is resolved by the list's column indexer.
            return _list[col].GetBoolean(_row);
        }

        /// <summary>
        /// Returns the item at the specified column index (converted to byte).
        /// </summary>
        /// <param name="col">The column index.</param>
        public byte GetByte(int col)
        {
            return _list[col].GetByte(_row);
        }

        /// <summary>
        /// The remaining typed getters follow the same column-then-row pattern, each calling the
        /// matching column getter with this row.
        /// </summary>
        public DateTime GetDateTime(int col)
        {
            return _list[col].GetDateTime(_row);
        }

        public decimal GetDecimal(int col)
        {
			return _list[col].GetDecimal(_row);
        }

        public double GetDouble(int col)
        {
			return _list[col].GetDouble(_row);
        }

        public Int16 GetInt16(int col)
        {
			return _list[col].GetInt16(_row);
        }

        public Int32 GetInt32(int col)
        {
			return _list[col].GetInt32(_row);
        }

        public float GetSingle(int col)
        {
			return _list[col].GetSingle(_row);
        }

        /// <summary>
        /// The GetString overloads pass uiText and nullText unchanged to the column overload of the
        /// same shape.
        /// </summary>
        public string GetString(int col)
        {
			return _list[col].GetString(_row);
        }

        public string GetString(int col, bool uiText)
        {
			return _list[col].GetString(_row, uiText);
        }

        public string GetString(int col, string nullText)
        {
			return _list[col].GetString(_row, nullText);
        }

        public string GetString(int col, bool uiText, string nullText)
        {
			return _list[col].GetString(_row, uiText, nullText);
        }

        public int Height
        {
            get
            {
                return _list.GetRowHeight(_row);
            }
            set
            {
                // Row height is stored by the list. This setter only forwards the value with the
                // row index.
                _list.SetRowHeight(_row, value);
            }
        }

        public object this[int col]
        {
            // The getter reads _list[col][_row]. The setter always passes false for changeType, so
            // use SetItem to pass true.
            get { return _list[col][_row]; }
            set { _list[col].SetItem(_row, value, false); }
        }

        /// <summary>
        /// IsChecked, IsIndeterminate and IsUnchecked are read-only. Change the state through
        /// CheckState.
        /// </summary>
        public bool IsChecked
        {
            get { return _list.IsChecked(_row); }
        }

        public bool IsFiltered
        {
            get { return _list.IsFiltered(_row); }
            // Setting IsFiltered calls Filter on the list with this row and the new value.
            set { _list.Filter(_row, value); }
        }

        public bool IsIndeterminate
        {
            get { return _list.IsIndeterminate(_row); }
        }

        public bool IsSelected
        {
            get { return _list.IsSelected(_row); }
            // Selection is read and written through the list. The row itself keeps no selection
            // flag.
            set { _list.SetSelected(_row, value); }
        }

        public bool IsUnchecked
        {
            get { return _list.IsUnchecked(_row); }
        }

        public int Index
        {
            get { return _row; }
        }

        // ==============================================================
        // = Methods =
        // ==============================================================

        public void SetItem(int col, object value, bool changeType)
        {
            // Does the same as the indexer setter but lets the caller choose changeType.
            _list[col].SetItem(_row, value, changeType);
        }
    }
}
