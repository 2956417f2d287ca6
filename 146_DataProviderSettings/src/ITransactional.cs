/*
 * Command that takes a transaction, table and columns, exposes its text, and either fills a
 * DataTable or executes.
 */
using System.Data;
using System.Data.Common;

namespace DataProviderSettings {
    internal interface ITransactional {
        void SetTransaction(DbTransaction transaction);
        void SetTable(ClientInfo dt);
        void SetColumns(ColumnInfo[] columns);
        string GetCommandText();
        void Fill(DataTable table);
        void Execute();
    }
}
