/*
 * Wraps a request node and its item collection as a ResultReaderBase. Column names are read once
 * in the constructor, and the other lookups go to the items. Close clears the items and then
 * releases the node, so the reader owns both once built.
 */
using System;


namespace QueryRewriting {
internal sealed class CursorReader : ResultReaderBase {

    /// <summary>
    /// Statement node
    /// </summary>
    private IDisposableNode node;
    private IItemCollection items;
    private string[] fieldNames;
    private int fieldCount;


    /// <summary>
    /// Passes -1 as the field count, so GetFieldCount raises NotImplemented for readers made this
    /// way.
    /// </summary>
    public CursorReader(IDisposableNode node, IItemCollection items) : this(node, items, -1) {
    }


    public CursorReader(IDisposableNode node, IItemCollection items, int fieldCount) : base() {
        this.node = node;
        this.items = items;
        this.fieldCount = fieldCount;

        {
            ColumnInfo2[] columns = null;
            int columnCount = 0;
            // A null column list or any failure while reading it leaves the reader with zero field
            // names instead of failing construction.
            try {
                columns = this.items.GetAllItems();
                columnCount = columns.Length;
            }
            catch (System.Exception) {
            }

            this.fieldNames = new string[columnCount];
            for (int index = 0; index < columnCount; index++) {
                this.fieldNames[index] = columns[index].J();
            }
        }
    }

    public override int GetOrdinal(string columnName) {
        if (this.items == null) {
            return -1;
        }
        try {
            // The columns are read again on every call rather than taken from fieldNames. Names
            // are compared with StringHelper.F, the first match wins, and any failure gives -1.
            ColumnInfo2[] columns = this.items.GetAllItems();
            int columnCount = (columns == null) ? 0 : columns.Length;
            for (int index = 0; index < columnCount; index++) {
                if (StringHelper.F(columnName, columns[index].J())) {
                    return index;
                }
            }
        }
        catch (System.Exception) {
        }
        return -1;
    }


    public override bool Advance() {
        if (this.items == null) {
            return false;
        }
        try {
            return this.items.IsReadOnly();
        }
        catch (System.Exception) {
            return false;
        }
    }

    public override string[] GetFieldNames() {
        return this.fieldNames;
    }

    public override string[] GetKeyNames() {
        return null;
    }


    public override int GetFieldCount() {
        if (fieldCount == -1) {
            throw MessageFormatter2.N("NotImplemented", "This feature is not yet implemented.", new object[0]);
        }
        return fieldCount;
    }


    public override bool IsNull(int columnIndex) {
        if (this.items != null) {
            try {
                this.items.GetItemAt(columnIndex);
                return true;
            }
            catch (System.Exception x) {
                throw ExceptionConverter.ConvertWithContext(x, ErrorCode.GeneralError);
            }
        }
        return false;
    }

    public override string GetStringValue(int columnIndex) {
        // A negative index returns null without touching the items. Other failures are converted
        // and rethrown.
        if (columnIndex < 0) {
            return null;
        }
        else if (this.items != null) {
            try {
                return (string)this.items.GetItemPair(columnIndex, 16);
            }
            catch (System.Exception x) {
                throw ExceptionConverter.ConvertWithContext(x, ErrorCode.GeneralError);
            }
        }
        return null;
    }


    public override int GetBytes(int columnIndex, byte[] buf, int offset, int length) {
        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "Not Implemented.", new object[0]);
    }

    public override void Close() {
        System.Exception e = null;

        // Each cleanup step has its own try, so a failure clearing the items still lets the node
        // be released. Exceptions are caught here and not rethrown.
        try {
            this.items.ClearItems();
        }
        catch (System.Exception x) {
            e = x;
        }

        try {
            this.node.ReleaseNode();
        }
        catch (System.Exception x) {
            e = x;
        }

    }

}
}
