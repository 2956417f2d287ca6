/*
 * Query state: document, binder, row limit, row cache, named parameters, current table,
 * statistics, options and a settable set of tables.
 */
using System.Collections.Generic;

namespace DataProviderSettings {
    internal interface ISessionState {
        IDocumentContext GetDocument();
        ColumnBinder GetBinder();
        int GetMaxRows();
        RowCacheState GetRowCache();
        ColumnValue GetParameter(string name);
        ClientInfo GetTable();
        PlanStatistics GetStatistics();
        ExecutionOptions GetOptions();
        /// <summary>
        /// As a HashSet, the tables are distinct under ClientInfo's equality.
        /// </summary>
        HashSet<ClientInfo> GetTables();
        void SetTables(HashSet<ClientInfo> tables);
    }
}
