/*
 * Configures a row writer with a connection, schema, column names and types, nesting counts, the
 * current field and storage, then finishes the rows and can raise a failure.
 */
namespace BigQueryConnector
{
    internal interface IListWriter : IJsonHandler
    {
        /// <summary>
        /// The row count can be read and set, apart from the limit given to SetRowLimit.
        /// </summary>
        int GetRowCount();
        void SetRowCount(int rowCount);
        void SetRowLimit(int limit);
        void SetConnection(ConnectionContext connection);
        void SetSchema(ConnectionProperties schema);
        void SetChildCounts(int[] counts);
        void SetRepeatCounts(int[] counts);
        void SetRepeatedFlags(bool[] flags);
        void SetColumnNames(string[] names);
        void SetColumnTypes(int[] types);
        bool IsAtTopLevel();
        void FinishRows();
        void ThrowIfFailed();
        void SetCurrentField(SchemaField2 field);
        void SetStorage(PageBuffer storage);
    }
}
