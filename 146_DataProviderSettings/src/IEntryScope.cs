/*
 * Scope returned when a request is validated: a state, the request, items, issues grouped by error
 * code, and a map.
 */
namespace DataProviderSettings {
    internal interface IEntryScope {
        DataSourceKind GetState();
        CommandRequest GetContext();
        RowList<object> GetItems();
        ColumnMap<ErrorCode, RowList<object>> GetIssues();
        ColumnMap<object, object> GetMap();
    }
}
