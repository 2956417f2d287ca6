/*
 * Reads the rows of an in-memory result table by position, starting before the first row and
 * moving one row forward per Advance. The row list, the name-to-ordinal map, the key names and the
 * field names are captured in the constructor. A null table leaves them null and the row count at
 * 0. Values come from the current row, and the ArgumentBinder.ecz marker is returned as null by
 * GetStringValue.
 */
using System;

namespace QueryRewriting {
internal sealed class RowSetReader : ResultReaderBase {
    /// <summary>
    ///	リザルトに格納されているデータ。
    /// </summary>
    private ResultList<ResultRow> rows;
    /// <summary>
    ///	Column Label and Index Mapping
    /// </summary>
    private FPS columnMap;
    /// <summary>
    ///	現在の行の位置を示す。
    ///	First Point of the Row is -1.
    /// </summary>
    private int position;
    /// <summary>
    ///	現在の行のデータを示す。
    /// </summary>
    private ResultRow currentRow;
    /// <summary>
    ///	行数。
    /// </summary>
    private int rowCount;
    /// <summary>
    ///	Column Label Array.
    ///	[0]:ColumnName1,[1]:ColumnName2,[2]:ColumnName3...
    /// </summary>
    private string[] fieldNames;
    /// <summary>
    ///	Key Column Label Array.
    /// </summary>
    private string[] keyNames;

    /// <summary>
    ///	Constructor.
    /// </summary>
    public RowSetReader(ResultTable table) : base() {
        // -1 means the first Advance moves to row 0.
        this.position = -1;
        rowCount = 0;

        if (table != null) {
            this.columnMap = table.N();
            rows = table.O();
            rowCount = rows.ra();

            ResultList<string> keys = table.W();
            // keyNames stays null when the table has no key columns.
            if (keys != null && keys.ra() > 0) {
                keyNames = keys.J();
            }

            ColumnInfo2[] columns = table.p();
            int columnCount = columns.Length;
            fieldNames = new string[columnCount];
            for (int index = 0; index < columnCount; index++) {
                fieldNames[index] = columns[index].J();
            }
        }
    }

    /// <summary>
    /// Looks up the exact name first, then its lowercase form; for example, "ID" tries "ID" and
    /// then "id". A name stored in any other casing is not found.
    /// </summary>
    public override int GetOrdinal(string columnName) {
        if (this.columnMap == null) {
            return -1;
        }
        if (this.columnMap.ContainsKey(columnName)) {
            return (int)this.columnMap.S(columnName);
        }
        columnName = columnName.ToLower();
        if (this.columnMap.ContainsKey(columnName)) {
            return (int)this.columnMap.S(columnName);
        }
        return -1;
    }


    public override bool Advance() {
        // For a table with 2 rows, the calls return true, true, then false. The position keeps
        // growing past the end, and currentRow keeps the last row it was given.
        this.position++;
        if (this.position >= rowCount) {
            return false;
        }
        this.currentRow = this.rows.LB(this.position);
        return true;
    }

    public override string[] GetFieldNames() {
        return this.fieldNames;
    }

    public override string[] GetKeyNames() {
        return this.keyNames;
    }


    public override int GetFieldCount() {
        return this.rowCount;
    }


    public override bool IsNull(int columnIndex) {
        string valueAtIndex;
        if (this.currentRow == null) {
            return true;
        }
        valueAtIndex = this.currentRow.Br(columnIndex);
        if (object.ReferenceEquals(ArgumentBinder.ecz, valueAtIndex)) {
            return true;
        }
        if (valueAtIndex == null) {
            return false;
        }
        return true;
    }

    public override string GetStringValue(int columnIndex) {
        string retValue;
        if (this.currentRow == null) {
            return null;
        }
        retValue = this.currentRow.Br(columnIndex);
        if (object.ReferenceEquals(ArgumentBinder.ecz, retValue)) {
            return null;
        }
        return retValue;
    }


    public override int GetBytes(int columnIndex, byte[] buffer, int offset, int length) {
        object valueObj;
        if (this.currentRow != null) {
            if (this.columnMap != null) {
                // With a column map, the raw value is taken through the RowResult chain, which
                // requires currentRow to be a RowResult. Only a StreamAdapter value fills the
                // buffer. The marker, other value types, or no current row give -1.
                valueObj = ((RowResult)this.currentRow).U().E().U(columnIndex);
            }
            else {
                valueObj = this.currentRow.Br(columnIndex);
            }
            if (object.ReferenceEquals(ArgumentBinder.ecz, valueObj)) {
                return -1;
            }
            if (valueObj is StreamAdapter) {
                try {
                    return ((StreamAdapter)valueObj).ReadBlock(buffer, offset, length);
                }
                catch (System.IO.IOException eX) {
                    throw ExceptionConverter.ConvertWithContext(eX, ErrorCode.GeneralError);
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Only the row list and the map are dropped, after which GetOrdinal returns -1. The field
    /// names, key names and current row stay as they were.
    /// </summary>
    public override void Close() {
        this.columnMap = null;
        this.rows = null;
    }
}
}
