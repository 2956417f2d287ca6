/*
 * Receives table additions and removals, columns set per table, and a completion call.
 */
namespace DataProviderSettings {
    internal interface IEventHandler {
        void AddTable(TableInfo table);
        void SetColumnsByRestriction(ClientInfo dt, ColumnInfo[] columns);
        void Complete();
        void RemoveTable(ClientInfo dt);
    }
}
