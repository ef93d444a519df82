/*
 * Moves row data in and out of the list and manages the list's binding to an external data source.
 * Export walks a rectangle of the current display order and maps each view position to a data row.
 * It applies optional filters and hands cell text to an export sink. Import parses delimited text
 * from a string or a reader into one typed buffer per unbound column; ResizeImportBuffers then
 * trims those buffers, resets scroll, selection, check, filter and layout state, and installs the
 * buffers. Binding classifies the source and builds a fresh column collection inside
 * ApplyDataSourceCore; only after that succeeds does it swap the collection in and rebuild row
 * state sized to the new row count, while per-column rebinding and name lookups go through the
 * stored CurrencyManager and its item properties.
 */
namespace App.WinForms.Internal {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;
    using Almelix.WinForms.Common;
    using Almelix.WinForms.Data;
    using Almelix.WinForms.ListControls;

    internal partial class ListRowManager {

        /// <summary>
        /// Writes the inclusive column range firstColumn..lastColumn and view range
        /// firstRow..lastRow. Rows are view positions, converted to data rows through displayOrder
        /// before filtering or reading. The same values array is reused for the headers and for
        /// every row, so an export whose WriteRow keeps the array would see it overwritten by the
        /// next row.
        /// </summary>
        private void ExportRows(TextWriter writer, int firstColumn, int firstRow, int lastColumn, int lastRow, ExportOptions options, string format, IListExport export) {
            int index;
            // For example firstColumn 2 and lastColumn 4 give 3, and values[0..2] hold columns 2,
            // 3 and 4. The checked subtraction throws on overflow rather than wrapping.
            int columnCount = checked(lastColumn - firstColumn + 1);
            string[] values = new string[columnCount];
            // Headers are written before the filter chain is built, so they appear even when the
            // method returns early below.
            if ((options & ExportOptions.IncludeHeaders) != 0) {
                index = firstColumn;
                for (; index <= lastColumn; index++) {
                    values[index - firstColumn] = columnCollection.Items[index].HeaderText;
                }
                export.WriteHeaders(writer, values);
            }
            IVisibilityTest filter = null;
            // Any row-restricting option builds a visibility test from the active filters,
            // selection and check states; when BuildFilterChain returns true the method returns
            // with no rows written. Otherwise filter stays null and every row in range is written.
            if ((options & (ExportOptions.CheckedRowsOnly | ExportOptions.IgnoreFilteredRows | ExportOptions.IndeterminateRowsOnly | ExportOptions.SelectedRowsOnly | ExportOptions.UncheckedRowsOnly)) != 0
                && RowSearch.BuildFilterChain(rowCount, false, (options & ExportOptions.IgnoreFilteredRows) != 0, (options & ExportOptions.SelectedRowsOnly) != 0, (options & ExportOptions.CheckedRowsOnly) != 0, (options & ExportOptions.IndeterminateRowsOnly) != 0, (options & ExportOptions.UncheckedRowsOnly) != 0, (IRowSource)null, ActiveFilters, Selection, checkStates, ref filter)) {
                return;
            }
            bool escapeXml = (options & ExportOptions.EscapeXml) != 0;
            bool uiText = (options & ExportOptions.UIText) != 0;
            // One dump writer per exported column formats cell text in the requested format, as UI
            // text when UIText is set; a null writer yields a null cell.
            IDumpWriter[] writers = new IDumpWriter[columnCount];
            index = firstColumn;
            for (; index <= lastColumn; index++) {
                writers[index - firstColumn] = columnCollection.Items[index].CreateDumpWriter(uiText, format);
            }
            RowWriter rowWriter;
            int written = 0;
            // The per-cell path is taken whenever XML escaping is requested or the export is not a
            // RowWriter; otherwise the RowWriter receives the dump writers and the data row and
            // produces the row text itself.
            if (escapeXml || (rowWriter = export as RowWriter) == null) {
                index = firstRow;
                for (; index <= lastRow; index++) {
                    // Maps the view position to its data row, so a sorted or rearranged order is
                    // exported as displayed.
                    int row = ((IOffsetProvider)displayOrder).GetOffset(index);
                    if (filter == null || filter.IsVisible(row)) {
                        for (int column = 0; column < columnCount; column++) {
                            values[column] = writers[column] == null ? null : writers[column].GetText(row);
                            if (escapeXml) {
                                values[column] = DataSupport.EscapeXmlElementText(values[column]);
                            }
                        }
                        // written counts only rows that pass the filter, so the export receives
                        // consecutive output numbers starting at 0 even when data rows are
                        // skipped.
                        export.WriteRow(writer, written, values);
                        written++;
                    }
                }
                return;
            }
            index = firstRow;
            for (; index <= lastRow; index++) {
                int row = ((IOffsetProvider)displayOrder).GetOffset(index);
                if (filter == null || filter.IsVisible(row)) {
                    // This path passes the data row, not the output row number, to the RowWriter.
                    rowWriter.WriteRow(writer, row, writers);
                    written++;
                }
            }
        }

        /// <summary>
        /// Imports delimited text into unbound columns only; a bound control or bound column is
        /// rejected before any parsing. A null or empty separator has length 0 and disables that
        /// kind of split: with no field separator each row's text goes to the first column, and
        /// with no row separator everything lands in row 0.
        /// </summary>
        internal void ImportFromString(string items, string fieldSeparator, string rowSeparator, ImportSettings[] settings) {
            if (GetDataSource() != null) {
                throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NotWhenBoundMsg));
            }
            columnCollection.CheckUnbound();
            ArgumentGuard.NotNull(items, "items");
            int columnCount = columnCollection.ItemCount;
            // settings, when given, must supply one entry per column, matched by index.
            if (settings != null && settings.Length != columnCount) {
                throw new ArgumentOutOfRangeException("settings", ImageResources.GetString(ResourceKeys.ArrayLengthMsg));
            }
            int fieldSeparatorLength = 0;
            int rowSeparatorLength = 0;
            if (fieldSeparator != null) {
                fieldSeparatorLength = fieldSeparator.Length;
            }
            if (rowSeparator != null) {
                rowSeparatorLength = rowSeparator.Length;
            }
            ParseDelimitedString(items, fieldSeparator, rowSeparator, settings, fieldSeparatorLength, rowSeparatorLength);
        }

        /// <summary>
        /// Same contract as ImportFromString but reads from a TextReader; a reader whose Peek
        /// already reports end of input is rejected as out of range.
        /// </summary>
        internal void ImportFromReader(TextReader textReader, string fieldSeparator, string rowSeparator, ImportSettings[] settings) {
            if (GetDataSource() != null) {
                throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.NotWhenBoundMsg));
            }
            columnCollection.CheckUnbound();
            try {
                if (textReader.Peek() == -1) {
                    throw new ArgumentOutOfRangeException("textReader");
                }
            } catch (ArgumentNullException) {
                throw new ArgumentNullException("textReader");
            }
            int columnCount = columnCollection.ItemCount;
            if (settings != null && settings.Length != columnCount) {
                throw new ArgumentOutOfRangeException("settings", ImageResources.GetString(ResourceKeys.ArrayLengthMsg));
            }
            int fieldSeparatorLength = 0;
            int rowSeparatorLength = 0;
            if (fieldSeparator != null) {
                fieldSeparatorLength = fieldSeparator.Length;
            }
            if (rowSeparator != null) {
                rowSeparatorLength = rowSeparator.Length;
            }
            // The streaming parser recognises a separator by its first character plus at most one
            // Peek, so a separator longer than two characters forces the whole input into a string
            // and through the string parser.
            if (fieldSeparatorLength > 2 || rowSeparatorLength > 2) {
                string text = textReader.ReadToEnd();
                ParseDelimitedString(text, fieldSeparator, rowSeparator, settings, fieldSeparatorLength, rowSeparatorLength);
                return;
            }
            ParseDelimitedReader(textReader, fieldSeparator, rowSeparator, settings, fieldSeparatorLength, rowSeparatorLength);
        }

        /// <summary>
        /// Scans text while keeping the next known positions of the field and row separators,
        /// searching again only once position has moved past them; -1 means a search is needed at
        /// the start and "not found" afterwards. Example with field "," and row "\n" over two
        /// columns: "a,b\nc" stores "a" and "b" in row 0, the separator at 3 moves to row 1, and
        /// the tail "c" is stored after the loop as row 1 column 0, giving 2 rows.
        /// </summary>
        private void ParseDelimitedString(string text, string fieldSeparator, string rowSeparator, ImportSettings[] settings, int fieldSeparatorLength, int rowSeparatorLength) {
            int columnCount = columnCollection.ItemCount;
            int column;
            // Each column gets a buffer of the column's DataType and an indexed collection over it
            // that converts field text into that type, using that column's ImportSettings when
            // supplied.
            Type[] types = new Type[columnCount];
            Array[] buffers = new Array[columnCount];
            IIndexedCollection[] collections = new IIndexedCollection[columnCount];
            int capacity = 10;
            Type type;
            for (column = 0; column < columnCount; column++) {
                type = columnCollection.Items[column].DataType;
                types[column] = type;
                buffers[column] = Array.CreateInstance(type, capacity);
                if (settings == null) {
                    collections[column] = ArgumentGuard.CreateCollection(buffers[column], type, (ImportSettings)null);
                } else {
                    collections[column] = ArgumentGuard.CreateCollection(buffers[column], type, settings[column]);
                }
            }
            // A one-character separator is searched with the char overload of IndexOf; longer ones
            // use the string overload.
            char fieldChar = '\0';
            bool singleFieldChar = false;
            char rowChar = '\0';
            bool singleRowChar = false;
            if (fieldSeparatorLength > 0 && fieldSeparatorLength == 1) {
                fieldChar = fieldSeparator[0];
                singleFieldChar = true;
            }
            if (rowSeparatorLength > 0 && rowSeparatorLength == 1) {
                rowChar = rowSeparator[0];
                singleRowChar = true;
            }
            int length = text.Length;
            // With no separator of a kind, its next position is set to length, which position
            // never exceeds inside the loop, so no search is made for it.
            int nextField = fieldSeparatorLength > 0 ? -1 : length;
            int nextRow = rowSeparatorLength > 0 ? -1 : length;
            int position = 0;
            int fieldIndex = 0;
            int rowIndex = 0;
            int lastRow = -1;
            string value;
            while (position < length) {
                // A search is made only when position is beyond the last found field separator; a
                // separator exactly at position is handled by the next check.
                if (position > nextField) {
                    if (singleFieldChar) {
                        nextField = text.IndexOf(fieldChar, position, length - position);
                    } else {
                        nextField = text.IndexOf(fieldSeparator, position, length - position);
                    }
                }
                // A field separator right at position marks an empty field: that cell is left
                // unset and the field index advances, so "a,,b" puts b in the third column.
                if (position == nextField) {
                    fieldIndex++;
                    position += fieldSeparatorLength;
                } else {
                    if (position > nextRow) {
                        if (singleRowChar) {
                            nextRow = text.IndexOf(rowChar, position, length - position);
                        } else {
                            nextRow = text.IndexOf(rowSeparator, position, length - position);
                        }
                    }
                    // A row separator resets to the first field and starts the next row; the
                    // buffers grow before any value is written to that row.
                    if (position == nextRow) {
                        fieldIndex = 0;
                        rowIndex++;
                        // Capacity grows tenfold up to 1000 and by 1.6 after that: 10, 100, 1000,
                        // 10000, 16000, 25600.
                        if (rowIndex == capacity) {
                            if (capacity <= 1000) {
                                capacity *= 10;
                            } else {
                                capacity = (int)(capacity * 1.6);
                            }
                            for (column = 0; column < columnCount; column++) {
                                Array grown = Array.CreateInstance(types[column], capacity);
                                // Only rows 0..rowIndex-1 can hold values yet, so copying rowIndex
                                // elements keeps all stored data; CopyFrom repoints each
                                // collection at the enlarged buffer so later SetText calls land in
                                // it.
                                Array.Copy(buffers[column], 0, grown, 0, rowIndex);
                                buffers[column] = grown;
                                collections[column].CopyFrom(grown);
                            }
                        }
                        position += rowSeparatorLength;
                    } else if (nextField != -1 && (nextRow == -1 || nextField < nextRow)) {
                        // Fields beyond the column count are skipped, though their separators
                        // still advance position.
                        if (fieldIndex < columnCount) {
                            value = text.Substring(position, nextField - position);
                            collections[fieldIndex].SetText(rowIndex, value);
                            // lastRow records the last row that actually received text, so empty
                            // rows after a final row separator are not counted.
                            lastRow = rowIndex;
                        }
                        fieldIndex++;
                        position = nextField + fieldSeparatorLength;
                    } else if (nextRow == -1) {
                        break;
                    } else {
                        // The field ends at the row separator; position stops on that separator so
                        // the next iteration takes the row-separator branch.
                        if (fieldIndex < columnCount) {
                            value = text.Substring(position, nextRow - position);
                            collections[fieldIndex].SetText(rowIndex, value);
                            lastRow = rowIndex;
                        }
                        position = nextRow;
                    }
                }
            }
            // Stores any text left after the last separator; with no separators found at all this
            // puts the whole string in row 0, column 0.
            if (length > position && fieldIndex < columnCount) {
                value = text.Substring(position, checked(length - position));
                collections[fieldIndex].SetText(rowIndex, value);
                lastRow = rowIndex;
            }
            // lastRow + 1 is the number of imported rows, 0 when no value was stored.
            ResizeImportBuffers(capacity, checked(lastRow + 1), types, buffers);
        }

        /// <summary>
        /// Streams characters one at a time, collecting field text in a growing char buffer and
        /// matching separators by their first character, confirmed with Peek for two-character
        /// separators.
        /// </summary>
        private void ParseDelimitedReader(TextReader reader, string fieldSeparator, string rowSeparator, ImportSettings[] settings, int fieldSeparatorLength, int rowSeparatorLength) {
            int columnCount = columnCollection.ItemCount;
            int column;
            Type[] types = new Type[columnCount];
            Array[] buffers = new Array[columnCount];
            IIndexedCollection[] collections = new IIndexedCollection[columnCount];
            int capacity = 10;
            Type type;
            for (column = 0; column < columnCount; column = checked(column + 1)) {
                type = columnCollection.Items[column].DataType;
                types[column] = type;
                buffers[column] = Array.CreateInstance(type, capacity);
                if (settings == null) {
                    collections[column] = ArgumentGuard.CreateCollection(buffers[column], type, (ImportSettings)null);
                } else {
                    collections[column] = ArgumentGuard.CreateCollection(buffers[column], type, settings[column]);
                }
            }
            // The first and optional second character of each separator as ints; -1 marks an
            // absent separator, which no character returned by Read can equal, and an absent
            // second character, which makes the first character alone a match.
            int fieldFirst = -1;
            int fieldSecond = -1;
            int rowFirst = -1;
            int rowSecond = -1;
            if (fieldSeparatorLength > 0) {
                fieldFirst = fieldSeparator[0];
                if (fieldSeparatorLength == 2) {
                    fieldSecond = fieldSeparator[1];
                }
            }
            if (rowSeparatorLength > 0) {
                rowFirst = rowSeparator[0];
                if (rowSeparatorLength == 2) {
                    rowSecond = rowSeparator[1];
                }
            }
            int bufferSize = 50;
            char[] buffer = new char[bufferSize];
            int bufferLength = 0;
            int fieldIndex = 0;
            int rowIndex = 0;
            int lastRow = -1;
            while (true) {
                int ch = reader.Read();
                if (ch == -1) {
                    break;
                }
                // Field separators are tested before row separators, so when both begin with the
                // same character the field separator wins if its second character follows.
                if (ch == fieldFirst) {
                    // When the second character does not follow, the first is not a separator here
                    // and falls through to the row test and then to ordinary text.
                    if (fieldSecond == -1 || fieldSecond == reader.Peek()) {
                        // An empty buffer stores nothing, leaving that cell unset, as an empty
                        // field does in the string parser.
                        if (bufferLength > 0) {
                            if (fieldIndex < columnCount) {
                                string fieldValue = new string(buffer, 0, bufferLength);
                                collections[fieldIndex].SetText(rowIndex, fieldValue);
                                lastRow = rowIndex;
                            }
                            bufferLength = 0;
                        }
                        fieldIndex = checked(fieldIndex + 1);
                        if (fieldSecond == -1) {
                            continue;
                        }
                        // Consumes the second separator character already confirmed by Peek.
                        reader.Read();
                        continue;
                    }
                }
                if (ch == rowFirst) {
                    if (rowSecond == -1 || rowSecond == reader.Peek()) {
                        if (bufferLength > 0) {
                            if (fieldIndex < columnCount) {
                                string rowValue = new string(buffer, 0, bufferLength);
                                collections[fieldIndex].SetText(rowIndex, rowValue);
                                lastRow = rowIndex;
                            }
                            bufferLength = 0;
                        }
                        fieldIndex = 0;
                        rowIndex = checked(rowIndex + 1);
                        // Same growth and copy as in ParseDelimitedString: 10, 100, 1000, 10000,
                        // then 1.6 times.
                        if (rowIndex == capacity) {
                            if (capacity <= 1000) {
                                capacity = checked(capacity * 10);
                            } else {
                                capacity = checked((int)(capacity * 1.6));
                            }
                            for (column = 0; column < columnCount; column = checked(column + 1)) {
                                Array grown = Array.CreateInstance(types[column], capacity);
                                Array.Copy(buffers[column], 0, grown, 0, rowIndex);
                                buffers[column] = grown;
                                collections[column].CopyFrom(grown);
                            }
                        }
                        if (rowSecond == -1) {
                            continue;
                        }
                        reader.Read();
                        continue;
                    }
                }
                // Characters of fields past the last column are dropped without buffering.
                if (fieldIndex < columnCount) {
                    buffer[bufferLength] = (char)ch;
                    bufferLength = checked(bufferLength + 1);
                    // The buffer doubles as soon as it fills, 50 to 100 to 200, so there is always
                    // room for the next character.
                    if (bufferLength == bufferSize) {
                        bufferSize = checked(bufferSize * 2);
                        char[] larger = new char[bufferSize];
                        Array.Copy(buffer, 0, larger, 0, bufferLength);
                        buffer = larger;
                    }
                }
            }
            // Flushes a final field that had no trailing separator.
            if (bufferLength > 0 && fieldIndex < columnCount) {
                string lastValue = new string(buffer, 0, bufferLength);
                collections[fieldIndex].SetText(rowIndex, lastValue);
                lastRow = rowIndex;
            }
            ResizeImportBuffers(capacity, checked(lastRow + 1), types, buffers);
        }

        /// <summary>
        /// Finishes an import by trimming clearly oversized buffers, then resetting the list's row
        /// state and handing each column its buffer. count is the number of rows to keep; capacity
        /// is the current buffer length.
        /// </summary>
        private void ResizeImportBuffers(int capacity, int count, Type[] types, Array[] buffers) {
            int columnCount = buffers.Length;
            int column;
            Array trimmed;
            // Trims only with at least 8 spare slots and under 80% use. Example: count 15 of
            // capacity 100 leaves 85 spare at 15% use, so each buffer is copied to length 15;
            // count 95 of 100 leaves only 5 spare and is kept, the column then being told that
            // just 95 rows are valid.
            if (count > 0 && checked(capacity - count) >= 8 && (double)count / (double)capacity < 0.800000011920929 && count > 0 && count != capacity) {
                for (column = 0; column < columnCount; column = checked(column + 1)) {
                    trimmed = Array.CreateInstance(types[column], count);
                    Array.Copy(buffers[column], 0, trimmed, 0, count);
                    buffers[column] = trimmed;
                }
            }
            ResetScrollState();
            // countChanged decides whether the check, filter and selection stores must also be
            // resized to the new count rather than only cleared.
            bool countChanged = count != rowCount;
            rowCount = count;
            // The anchor row starts at the first row only when rows exist and the control has
            // focus; otherwise no row is current.
            if (count > 0 && owner.Focused) {
                anchorIndex = 0;
            } else {
                anchorIndex = -1;
            }
            selectedIndex = -1;
            if (checkStates != null) {
                checkStates.Clear();
                if (countChanged) {
                    checkStates.SetLength(count);
                }
            }
            ActiveFilters.TryClear();
            if (countChanged) {
                ActiveFilters.Truncate(count);
            }
            if (rowHeights != null) {
                rowHeights.Release();
                rowHeights = null;
            }
            if (Selection != null) {
                Selection.TryClear();
                if (countChanged) {
                    Selection.Truncate(count);
                }
            }
            objectCache = null;
            rowCache = null;
            // The identity layout is installed before the old layout is released, so the field
            // does not keep a released layout, and imported rows appear in data order.
            ISpanLayout oldLayout = displayOrder;
            displayOrder = Defaults.IdentityLayout;
            ((IOffsetProvider)oldLayout).Release();
            ListColumnCollection columns = columnCollection;
            columns.SetLayout(displayOrder);
            columns.InvalidateCaches();
            columns.InvalidateLayout();
            // With rows, each column takes its buffer, the row count and its type; with no rows
            // the columns only need emptying, and only when the count actually changed.
            if (count > 0) {
                for (column = 0; column < columnCount; column = checked(column + 1)) {
                    columns.Items[column].SetData(count, buffers[column], types[column]);
                }
            } else if (countChanged) {
                for (column = 0; column < columnCount; column = checked(column + 1)) {
                    columns.Items[column].SetRowCount(0);
                }
            }
            // Type-ahead and pending state are cleared only when the property store holds entries.
            if (Properties.Count > 0) {
                ClearTypeAhead();
                ResetPendingState();
            }
        }

        /// <summary>
        /// Properties whose type is a list are not bound as columns; byte[] is an array and so an
        /// IList, but is accepted explicitly.
        /// </summary>
        internal static bool IsBindableProperty(PropertyDescriptor property) {
            Type type = property.PropertyType;
            return !typeof(IList).IsAssignableFrom(type) || type == typeof(byte[]);
        }

        /// <summary>
        /// Returns the names of browsable, bindable, non-empty-named properties of the bound items
        /// in property order. It returns null when there is no manager, no properties or no
        /// qualifying name, so an empty array is not returned.
        /// </summary>
        internal string[] GetBrowsableColumnNames() {
            CurrencyManager manager = GetCurrencyManager();
            if (manager == null) {
                return null;
            }
            PropertyDescriptorCollection properties = manager.GetItemProperties();
            if (properties == null) {
                return null;
            }
            int count = properties.Count;
            if (count == 0) {
                return null;
            }
            // The rented array is sized for every property; when some are filtered out, a second
            // array of exactly found elements is rented and filled, and the first is handed back
            // through ReturnArray.
            string[] names = ArgumentGuard.RentArray(ArgumentGuard.StringType, count) as string[];
            int found = 0;
            for (int index = 0; index < count; index++) {
                PropertyDescriptor property = properties[index];
                if (property != null && property.IsBrowsable && IsBindableProperty(property) && ArgumentGuard.HasText(property.Name)) {
                    names[found] = property.Name;
                    found++;
                }
            }
            if (found == 0) {
                return null;
            }
            if (found < count) {
                string[] trimmed = ArgumentGuard.RentArray(ArgumentGuard.StringType, found) as string[];
                Array.Copy(names, 0, trimmed, 0, found);
                ArgumentGuard.ReturnArray(names);
                names = trimmed;
            }
            return names;
        }

        /// <summary>
        /// The currency manager, data member and data source are all kept in the Properties store
        /// under ComponentKey entries; a missing or differently typed entry reads as null.
        /// </summary>
        private CurrencyManager GetCurrencyManager() {
            return Properties.GetObject(ComponentKey.CurrencyManager) as CurrencyManager;
        }

        internal string GetDataMember() {
            return Properties.GetObject(ComponentKey.DataMember) as string;
        }

        /// <summary>
        /// Unbound, a new member is only stored and announced. Bound, it rebinds the current source
        /// with the new member through a forced ApplyDataSource, which raises DataMemberChanged
        /// only if the rebind is applied and suppresses DataSourceChanged.
        /// </summary>
        internal void SetDataMember(string value) {
            if (!string.Equals(GetDataMember(), value)) {
                object dataSource = GetDataSource();
                if (dataSource == null) {
                    Properties.SetObject(ComponentKey.DataMember, value);
                    owner.OnDataMemberChanged(EventArgs.Empty);
                    return;
                }
                ApplyDataSource(value, dataSource, false, true, true, false, true);
            }
        }

        internal object GetDataSource() {
            return Properties.GetObject(ComponentKey.DataSource);
        }

        /// <summary>
        /// Clearing the source also clears the member. Setting a non-null source keeps the current
        /// member and suppresses DataMemberChanged, so only clearing can raise it, while
        /// DataSourceChanged is raised when the rebind is applied.
        /// </summary>
        internal void SetDataSource(object value) {
            if (GetDataSource() != value) {
                string dataMember;
                if (value == null) {
                    dataMember = null;
                } else {
                    dataMember = GetDataMember();
                }
                ApplyDataSource(dataMember, value, value != null, false, true, false, true);
            }
        }

        /// <summary>
        /// Binds display column index to field boundIndex of the current source, checking source
        /// kinds in order: a plain list awaiting a sort, a simple tabular source, then the currency
        /// manager's item properties. Each successful path refreshes the owner's metrics.
        /// </summary>
        internal void RebindColumn(int index, int boundIndex) {
            object dataSource = GetDataSource();
            if (dataSource == null) {
                throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ControlNotBoundMsg));
            }
            if (index < 0 || index > columnCollection.ItemCount) {
                throw new ArgumentOutOfRangeException("index");
            }
            IList list = dataSource as IList;
            Array array;
            // With a pending sort the whole item is bound, so 0 is the only accepted field index;
            // arrays use the array overload.
            if (list != null && IsPendingSort()) {
                if (boundIndex != 0) {
                    throw new ArgumentOutOfRangeException("boundIndex");
                }
                array = dataSource as Array;
                if (array != null) {
                    columnCollection.BindColumn(array, index, rowCount, displayOrder, owner.AutoAlignColumns, owner.AutoSizeColumns, true);
                } else {
                    columnCollection.BindColumn(list, index, rowCount, displayOrder, owner.AutoAlignColumns, owner.AutoSizeColumns, true);
                }
                ((ThemedControlBase)owner).UpdateMetrics();
                return;
            }
            ISimpleTabularDataSource tabular = dataSource as ISimpleTabularDataSource;
            if (tabular != null) {
                // boundIndex must lie within the tabular source's columns, 0..Cols-1.
                if (boundIndex < 0 || boundIndex >= tabular.Cols) {
                    throw new ArgumentOutOfRangeException("boundIndex");
                }
                columnCollection.BindColumn(tabular, index, rowCount, displayOrder, boundIndex, owner.AutoAlignColumns, owner.AutoSizeColumns, true);
                ((ThemedControlBase)owner).UpdateMetrics();
                return;
            }
            CurrencyManager manager = GetCurrencyManager();
            // A source that is not itself a list is reached through the manager's List; without a
            // manager there is nothing to bind.
            if (list == null) {
                if (manager == null) {
                    throw new ArgumentOutOfRangeException("boundIndex");
                }
                list = manager.List;
            }
            PropertyDescriptorCollection properties = null;
            if (manager != null) {
                properties = manager.GetItemProperties();
            }
            // Items with no properties are bound as whole values, which again allows only field 0.
            if (properties == null || properties.Count == 0) {
                if (boundIndex != 0) {
                    throw new ArgumentOutOfRangeException("boundIndex");
                }
                Array values = dataSource as Array;
                if (values != null) {
                    columnCollection.BindColumn(values, index, rowCount, displayOrder, owner.AutoAlignColumns, owner.AutoSizeColumns, true);
                } else {
                    columnCollection.BindColumn(list, index, rowCount, displayOrder, owner.AutoAlignColumns, owner.AutoSizeColumns, true);
                }
                ((ThemedControlBase)owner).UpdateMetrics();
                return;
            }
            if (boundIndex < 0 || boundIndex >= properties.Count) {
                throw new ArgumentOutOfRangeException("boundIndex");
            }
            PropertyDescriptor property = properties[boundIndex];
            columnCollection.BindPropertyColumn(list, index, rowCount, displayOrder, property, boundIndex, owner.AutoAlignColumns, owner.AutoSizeColumns, true);
            ((ThemedControlBase)owner).UpdateMetrics();
        }

        /// <summary>
        /// Like RebindColumn but finds the field by property name through the currency manager.
        /// Simple tabular sources have no named fields, so any name fails there with the same
        /// not-found error.
        /// </summary>
        internal void BindColumnByName(int index, string boundName) {
            object dataSource = GetDataSource();
            if (dataSource == null) {
                throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ControlNotBoundMsg));
            }
            if (index < 0 || index > columnCollection.ItemCount) {
                throw new ArgumentOutOfRangeException("index");
            }
            ArgumentGuard.NotNull(boundName, "boundName");
            if (dataSource is ISimpleTabularDataSource) {
                throw new ArgumentOutOfRangeException("boundName", ImageResources.GetString(ResourceKeys.BoundNameNotFoundMsg));
            }
            CurrencyManager manager = GetCurrencyManager();
            if (manager == null) {
                throw new ArgumentOutOfRangeException("boundName", ImageResources.GetString(ResourceKeys.BoundNameNotFoundMsg));
            }
            IList list = dataSource as IList;
            if (list == null) {
                list = manager.List;
            }
            PropertyDescriptorCollection properties = manager.GetItemProperties();
            if (properties == null || properties.Count == 0) {
                throw new ArgumentOutOfRangeException("boundName", ImageResources.GetString(ResourceKeys.BoundNameNotFoundMsg));
            }
            // Find with ignoreCase false matches the name exactly, including case; the property's
            // position is then used as its bound index.
            PropertyDescriptor property = properties.Find(boundName, false);
            if (property == null) {
                throw new ArgumentOutOfRangeException("boundName", ImageResources.GetString(ResourceKeys.BoundNameNotFoundMsg));
            }
            int boundIndex = properties.IndexOf(property);
            columnCollection.BindPropertyColumn(list, index, rowCount, displayOrder, property, boundIndex, owner.AutoAlignColumns, owner.AutoSizeColumns, true);
            ((ThemedControlBase)owner).UpdateMetrics();
        }

        /// <summary>
        /// True only when the manager's list is a DataView whose table has a primary key containing
        /// a column named name, compared ordinally and so case-sensitively; any missing link
        /// returns false.
        /// </summary>
        internal bool HasPrimaryKeyColumn(string name) {
            if (!ArgumentGuard.HasText(name)) {
                return false;
            }
            CurrencyManager manager = GetCurrencyManager();
            if (manager == null) {
                return false;
            }
            DataView view = manager.List as DataView;
            if (view == null) {
                return false;
            }
            DataTable table = view.Table;
            if (table == null) {
                return false;
            }
            DataColumn[] keys = table.PrimaryKey;
            if (keys == null) {
                return false;
            }
            if (keys.Length == 0) {
                return false;
            }
            for (int index = 0; index < keys.Length; index++) {
                if (string.CompareOrdinal(name, keys[index].ColumnName) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires a bound control. It detaches from the source first and records the indexes of
        /// the member and value columns before dropping them. It then clears both binding infos and
        /// the stored member and source, and finally unbinds the columns.
        /// </summary>
        internal void ClearBindings() {
            if (GetDataSource() == null) {
                throw new InvalidOperationException(ImageResources.GetString(ResourceKeys.ControlNotBoundMsg));
            }
            DetachSource(true);
            if (BoundMemberColumn != null) {
                Properties.SetInt(ComponentKey.ActiveColumnIndex, BoundMemberColumn.Index, -1);
                BoundMemberColumn = null;
            }
            BoundMemberInfo = new BindingMemberInfo(null);
            if (BoundColumn != null) {
                Properties.SetInt(ComponentKey.BoundColumnIndex, BoundColumn.Index);
                BoundColumn = null;
            }
            BindingInfo = new BindingMemberInfo(null);
            Properties.Remove(ComponentKey.DataMember);
            Properties.Remove(ComponentKey.DataSource);
            columnCollection.UnbindAll();
        }

        /// <summary>
        /// Retain-layout is bit 0x4000 of Flags.
        /// </summary>
        internal bool GetRetainLayout() {
            return (Flags & 0x4000) != 0;
        }

        /// <summary>
        /// Turning it on is immediate; turning it off in design mode asks for confirmation and
        /// clears the bit only on Yes.
        /// </summary>
        internal void SetRetainLayout(bool value) {
            if (value) {
                Flags |= 0x4000;
                return;
            }
            if (!owner.IsDesignMode() || MessageBox.Show(ImageResources.GetString(ResourceKeys.RetainLayoutMsg4), owner.GetProductTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 0) == DialogResult.Yes) {
                Flags &= ~0x4000;
            }
        }

        /// <summary>
        /// Classifies the source as null, tabular, list source, list source inside a BindingSource,
        /// or plain list, and rejects anything else before any state is touched. The suppress flags
        /// stop the matching changed events; force rebuilds even when nothing changed;
        /// discardLayout ignores retain-layout; prompt allows the design-time question.
        /// </summary>
        internal void ApplyDataSource(string dataMember, object dataSource, bool suppressMemberChanged, bool suppressSourceChanged, bool force, bool discardLayout, bool prompt) {
            IList list = null;
            IListSource listSource = null;
            ISimpleTabularDataSource tabular = null;
            if (dataSource != null) {
                tabular = dataSource as ISimpleTabularDataSource;
                if (tabular == null) {
                    listSource = dataSource as IListSource;
                    if (listSource == null) {
                        // A BindingSource whose DataSource is an IListSource is treated as that
                        // list source, while the BindingSource itself stays the stored source and
                        // the key for the binding context lookup.
                        BindingSource bindingSource = dataSource as BindingSource;
                        if (bindingSource != null) {
                            listSource = bindingSource.DataSource as IListSource;
                        }
                        if (listSource == null) {
                            list = dataSource as IList;
                            if (list == null) {
                                throw new DataSourceNotSuitableException();
                            }
                        }
                    }
                }
            }
            bool applied;
            // Change flags are computed before the core runs, from the stored values, so events
            // reflect old against new member and source.
            bool memberChanged = !suppressMemberChanged && !string.Equals(GetDataMember(), dataMember);
            bool sourceChanged = !suppressSourceChanged && !(GetDataSource() == dataSource);
            try {
                // Bit 0x800 of stateFlags and suspended painting cover only the rebuild; finally
                // clears both even when the core throws.
                stateFlags |= 0x800;
                ((ThemedControlBase)owner).SetPaintSuspended(true);
                applied = ApplyDataSourceCore(dataMember, dataSource, list, listSource, tabular, force, discardLayout, prompt, memberChanged, sourceChanged);
            } finally {
                ((ThemedControlBase)owner).SetPaintSuspended(false);
                stateFlags &= ~0x800;
            }
            // Events follow the metrics update, so handlers see the new columns; when nothing was
            // applied the control is only repainted.
            if (applied) {
                ((ThemedControlBase)owner).UpdateMetrics();
                if (memberChanged) {
                    owner.OnDataMemberChanged(EventArgs.Empty);
                }
                if (sourceChanged) {
                    owner.OnDataSourceChanged(EventArgs.Empty);
                }
                // A current row exists after the rebind, so a current-row change is reported.
                if (anchorIndex != -1) {
                    owner.ReportChange(null, ListRowStateChangedFlags.CurrentRow, false, false);
                }
            } else {
                ((ThemedControlBase)owner).Repaint();
            }
        }

        /// <summary>
        /// Builds the new column collection and gathers count and position inside a try that wraps
        /// any failure in DataSourceBindingException; apart from the no-context branch storing
        /// member and source, no control state changes there. Only afterwards are columns, layout
        /// and row stores swapped. Returns false when nothing needed to change.
        /// </summary>
        private bool ApplyDataSourceCore(string dataMember, object dataSource, IList list, IListSource listSource, ISimpleTabularDataSource tabular, bool force, bool discardLayout, bool prompt, bool memberChanged, bool sourceChanged) {
            CurrencyManager manager = null;
            bool designMode = owner.IsDesignMode();
            bool sameManager = false;
            int count = 0;
            bool retainLayout = false;
            PropertyDescriptorCollection properties = null;
            ListColumnCollection newColumns = null;
            int position = -1;
            ListColumnCollection oldColumns;
            ISpanLayout oldLayout = displayOrder;
            ISpanLayout newLayout = Defaults.IdentityLayout;
            try {
                BindingContext context;
                if (list != null || listSource != null) {
                    context = owner.BindingContext;
                    // Without a binding context the member and source are only stored, no columns
                    // are built, and the result reports whether either changed.
                    if (context == null) {
                        Properties.SetObject(ComponentKey.DataMember, dataMember);
                        Properties.SetObject(ComponentKey.DataSource, dataSource);
                        return memberChanged || sourceChanged;
                    }
                    if (dataMember != null) {
                        // A member the context rejects with ArgumentException is dropped, and the
                        // source is looked up again without one.
                        try {
                            manager = context[dataSource, dataMember] as CurrencyManager;
                        } catch (ArgumentException) {
                            dataMember = null;
                        }
                    }
                    if (manager == null) {
                        manager = context[dataSource, dataMember] as CurrencyManager;
                    }
                    // For list sources the manager's list is preferred; the source's own GetList
                    // is used only when that yields nothing and it reports a list collection.
                    if (listSource != null) {
                        if (manager != null) {
                            list = manager.List;
                        }
                        if (list == null && listSource.ContainsListCollection) {
                            list = listSource.GetList();
                        }
                    }
                }
                // Nothing changed: design mode stops here; at run time the rebind is skipped below
                // only if the row count is also unchanged.
                if (!force && !sourceChanged && !memberChanged && manager == GetCurrencyManager()) {
                    if (designMode) {
                        return false;
                    }
                    sameManager = true;
                }
                // Row counts are taken only at run time; in design mode count stays 0 and columns
                // are built with no rows.
                if (dataSource != null && !designMode) {
                    if (tabular != null) {
                        count = tabular.Rows;
                    } else if (list != null) {
                        count = list.Count;
                    }
                    if (sameManager && count == rowCount) {
                        return false;
                    }
                }
                // Auto-align and auto-size are off while retain-layout is set, so kept columns are
                // not reshaped.
                bool autoAlign = owner.AutoAlignColumns && !GetRetainLayout();
                bool autoSize = owner.AutoSizeColumns && !GetRetainLayout();
                bool allBindable = true;
                // Retain-layout applies unless discarded; in design mode with prompt the user
                // confirms, with No as the default button. With no existing columns an empty
                // collection is made, which also stops the branches below from generating columns.
                if (!discardLayout && GetRetainLayout()) {
                    retainLayout = true;
                    if (prompt) {
                        if (designMode) {
                            retainLayout = MessageBox.Show(ImageResources.GetString(ResourceKeys.RetainLayoutMsg1), owner.GetProductTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2, 0) == DialogResult.Yes;
                        }
                    }
                    if (retainLayout && columnCollection.ItemCount == 0) {
                        newColumns = new ListColumnCollection(owner);
                    }
                }
                Array array;
                if (dataSource == null) {
                    if (newColumns == null) {
                        newColumns = new ListColumnCollection(owner, 0, newLayout, false);
                    }
                } else if (tabular != null) {
                    if (newColumns == null) {
                        newColumns = new ListColumnCollection(owner);
                        newColumns.CreateColumns(tabular, count, newLayout, autoAlign, autoSize, false);
                    }
                } else if (listSource != null) {
                    if (list == null) {
                        if (newColumns == null) {
                            newColumns = new ListColumnCollection(owner);
                        }
                    } else {
                        if (manager != null) {
                            if (!designMode) {
                                // Clamps the manager's position to the last row: Position 5 with 3
                                // rows gives 2, and with no rows gives -1, meaning no current row.
                                position = Math.Min(manager.Position, checked(count - 1));
                            }
                            properties = manager.GetItemProperties();
                        }
                        if (newColumns == null) {
                            newColumns = new ListColumnCollection(owner);
                            if (properties == null || properties.Count == 0) {
                                newColumns.CreateColumns(list, count, newLayout, autoAlign, autoSize, false);
                            } else {
                                newColumns.CreateColumns(list, count, newLayout, properties, autoAlign, autoSize, false, ref allBindable);
                            }
                        }
                    }
                } else if (list != null) {
                    if (manager != null) {
                        if (!designMode) {
                            position = Math.Min(manager.Position, checked(count - 1));
                        }
                        // Item properties are not read for a list awaiting a sort, so its columns
                        // are built from the items themselves.
                        if (!IsPendingSort()) {
                            properties = manager.GetItemProperties();
                        }
                    }
                    if (newColumns == null) {
                        newColumns = new ListColumnCollection(owner);
                        if (properties == null || properties.Count == 0) {
                            array = dataSource as Array;
                            if (array != null) {
                                newColumns.CreateColumns(array, count, newLayout, autoAlign, autoSize, false);
                            } else {
                                newColumns.CreateColumns(list, count, newLayout, autoAlign, autoSize, false);
                            }
                        } else {
                            newColumns.CreateColumns(list, count, newLayout, properties, autoAlign, autoSize, false, ref allBindable);
                        }
                    }
                }
                int existingCount;
                ColumnBinding[] bindings;
                int column;
                // Retaining layout wraps each existing column in a ColumnBinding with its index
                // and builds a collection that maps them onto the freshly created columns and
                // data. The generated collection is then released and the old items are detached
                // from the current collection.
                if (retainLayout) {
                    existingCount = columnCollection.ItemCount;
                    if (existingCount > 0) {
                        bindings = new ColumnBinding[existingCount];
                        for (column = 0; column < existingCount; column++) {
                            bindings[column] = new ColumnBinding(columnCollection.Items[column], column);
                        }
                        oldColumns = new ListColumnCollection(owner, existingCount, bindings, newColumns, count, newLayout);
                        newColumns.Release();
                        newColumns = oldColumns;
                        columnCollection.DetachItems();
                    }
                }
            } catch (Exception ex) {
                throw new DataSourceBindingException(ex);
            }
            // From here the source has been accepted: scrolling is reset and the old source
            // detached before the collections are swapped.
            ResetScrollState();
            DetachSource(true);
            oldColumns = columnCollection;
            // The new collection is attached before it is published in Columns, and the old one
            // is released only after the swap.
            newColumns.Attach();
            columnCollection = newColumns;
            oldColumns.Release();
            // The clamped manager position becomes the anchor; with none, a focused control with
            // rows starts on row 0 at run time.
            anchorIndex = position;
            if (!designMode && position == -1 && count > 0 && owner.Focused) {
                anchorIndex = 0;
            }
            // Design mode drops any stored designer state; type-ahead and pending state are
            // cleared only when entries remain in the store.
            if (Properties.Count > 0) {
                if (designMode) {
                    Properties.Remove(ComponentKey.DesignerState);
                }
                if (Properties.Count > 0) {
                    ClearTypeAhead();
                    ResetPendingState();
                }
            }
            BoundMemberColumn = null;
            BoundColumn = null;
            Properties.SetObject(ComponentKey.DataMember, dataMember);
            Properties.SetObject(ComponentKey.DataSource, dataSource);
            // The old layout is released only after the new identity layout is installed.
            displayOrder = newLayout;
            ((IOffsetProvider)oldLayout).Release();
            selectedIndex = -1;
            // In design mode the row count and the check, filter, selection and row-height stores
            // are left as they were. At run time each is recreated or dropped for count rows, with
            // check states and selection rebuilt only if they already existed.
            if (!designMode) {
                rowCount = count;
                if (checkStates != null) {
                    checkStates.Release();
                    checkStates = new CheckStateStore(count);
                }
                ActiveFilters.Count();
                ActiveFilters = new BitSet(count);
                if (rowHeights != null) {
                    rowHeights.Release();
                    rowHeights = null;
                }
                if (Selection != null) {
                    Selection.Count();
                    Selection = new BitSet(count);
                }
                objectCache = null;
                rowCache = null;
            }
            // Attaching the source and rebinding bound columns happen last, after the stored
            // member, source, columns and row state already reflect the new source.
            if (dataSource != null) {
                AttachSource(dataSource, manager);
                RebindBoundColumns();
            }
            return true;
        }

        /// <summary>
        /// Replaces the column collection with one built from bindings over the current columns,
        /// row count and display order, or with an empty one when count is 0; the previous
        /// collection is released after the swap.
        /// </summary>
        internal void ReplaceColumns(int count, ColumnBinding[] bindings) {
            ListColumnCollection columns;
            if (count == 0) {
                columns = new ListColumnCollection(owner);
            } else {
                columns = new ListColumnCollection(owner, count, bindings, columnCollection, rowCount, displayOrder);
            }
            ListColumnCollection previous = columnCollection;
            columnCollection = columns;
            previous.Release();
        }
    }
}
