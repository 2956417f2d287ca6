/*
 * Defines a forward-only row reader and one implementation that reads rows from an IList of string
 * lists. Column lookup uses an ordinal map with a lower-case fallback. MoveNext advances a
 * position and loads the current row, and the value getters read from that row.
 */
using System;
using System.Data;
using System.Collections.Generic;
namespace QueryRewriting
{
    abstract class RecordReaderBase
    {
        public abstract bool MoveNext();
        public abstract string[] GetColumnNames();
        public abstract string[] GetTableNames();
        public abstract int GetOrdinal(string p0);
        public abstract int GetRowCount();
        public abstract bool IsNull(int p0);
        public abstract string GetString(int p0);
        public abstract int GetBytes(int p0, byte[] p1, int p2, int p3);
        /// <summary>
        /// Lowers the name with ToLower before lookup, so with ListRecordReader only entries stored
        /// under lower-case keys are found.
        /// </summary>
        public virtual int GetOrdinal(NamedReference reference) { int ordinal = GetOrdinal(reference.GetName().ToLower()); return ordinal; }
        public abstract void ClearRecords();
    }
    sealed class ListRecordReader<TList> : RecordReaderBase where TList : System.Collections.IList
    {
        private TList items; private ColumnEncodings ordinals; private int position; private IStringList currentRow; private int rowCount; private string[] columnNames;
        public override int GetOrdinal(string name)
        {
            int ordinal;
            // Tries the exact key first, then its lower-case form; 'Name' can find a 'name' entry.
            // Returns -1 when there is no map or neither key exists.
            if (ordinals == null) { ordinal = -1; }
            else if (ordinals.ContainsKey(name)) { ordinal = (int)ordinals.GetValue(name); }
            else
            {
                name = name.ToLower(); if (ordinals.ContainsKey(name)) { ordinal = (int)ordinals.GetValue(name); } else { ordinal = -1; }
            }
            return ordinal;
        }
        public override bool MoveNext()
        {
            position++; bool moved; if (!(position >= rowCount)) { currentRow = GetRow(position); moved = true; } else { moved = false; } return moved;
        }
        public override string[] GetColumnNames() { string[] names = columnNames; return names; }
        public override string[] GetTableNames() { string[] names = null; return names; }
        public override int GetRowCount() { int count = rowCount; return count; }
        public override bool IsNull(int index) { string value; bool result = true; if (currentRow != null) { value = currentRow.Get(index); if (value == null) { result = false; } } return result; }
        /// <summary>
        /// EmptyMarker.Value is matched by reference, and that marker comes back as null.
        /// </summary>
        public override string GetString(int index) { string value, result; if (currentRow == null) { result = null; } else { value = currentRow.Get(index); if (EmptyMarker.Value == (object)value) { result = null; } else { result = value; } } return result; }
        /// <summary>
        /// Byte access is not offered; every call throws a NotSupported error.
        /// </summary>
        public override int GetBytes(int index, byte[] buffer, int offset, int length) { throw CacheErrorFactory.Create(ErrorCode.NotSupported, "Not Implemented.", new object[0]); }
        /// <summary>
        /// Because of the 'as' cast, an item that is not an IStringList becomes a null row instead
        /// of throwing.
        /// </summary>
        private IStringList GetRow(int index) { IStringList row = items[index] as IStringList; return row; }
        public override void ClearRecords() { items = default(TList); }
    }
}
