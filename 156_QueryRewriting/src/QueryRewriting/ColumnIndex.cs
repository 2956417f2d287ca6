/*
 * Declares metadata holders: ColumnIndex pairs a name-keyed ColumnMap with a list of TableRecord2
 * entries and seeds both in its constructor, while TableRecord2 and ColumnInfo only carry fields.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    class ColumnIndex
    {
		private ColumnMap<string, int> tableIndexes = new ColumnMap<string, int>();
		private ItemList<TableRecord2> tables = new ItemList<TableRecord2>();
       
        public ColumnIndex()
            : base()
        {
            // tables.U() is read before the Add, so the value stored under "" is taken before the
            // nameless record is appended.
            tableIndexes.W("", tables.U());
            tables.Add(new TableRecord2(null));
        }
    }

    internal sealed class TableRecord2
    {
        private String name = null;
		private ColumnMap<String, int> columnIndexes = new ColumnMap<String, int>();
		private ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();

        public TableRecord2(String fName)
        {
            name = fName;

        }
    }

    internal sealed class ColumnInfo
    {
        public int ordinal = 0;
        public String defaultValue = null;
        public String label = null;
    }
}
