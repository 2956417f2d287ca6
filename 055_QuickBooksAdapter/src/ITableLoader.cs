/*
 * Loads rows into a System.Data DataTable. It is configured with a DbTransaction, a table and
 * columns, exposes its command text, and can be closed.
 */
using System.Data;

namespace QuickBooksAdapter {
    interface ITableLoader {
        void SetTransaction(System.Data.Common.DbTransaction transaction);
        void SetTable(TableMeta table);
        void SetColumns(ColumnInfo[] columns);
        string GetCommandText();
        void Load(DataTable table);
        void Close();
    }
}
