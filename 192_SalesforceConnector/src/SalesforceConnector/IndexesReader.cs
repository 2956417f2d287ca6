/*
 * Lists index metadata for the table named in the request, one row per field flagged isindexed.
 * Each index covers a single column, takes its name from QueryMetadata.Ar, and is reported
 * ascending with index type 3.
 */
namespace SalesforceConnector {
    internal class IndexesReader : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            Initialize(context);
            string tableName = context.Dx("tablename");
            FieldDescriptor2[] fields = QueryMetadata.d(connectionInfo, null, null, tableName);
            foreach (FieldDescriptor2 field in fields) {
                if (!DataUtils.Ar(field.Il("isindexed"), false)) {
                    continue;
                }
                string indexName = QueryMetadata.Ar(field);
                serviceContext.Fj("CatalogName", field.O());
                serviceContext.Fj("SchemaName", field.m());
                serviceContext.Fj("TableName", field.y());
                serviceContext.Fj("IndexName", indexName);
                serviceContext.Fj("ColumnName", field.A());
                // When bR() is true, which also sets IsKey, IsUnique is "true"; otherwise it
                // follows the field's isunique flag.
                serviceContext.Fj("IsUnique", field.bR() ? "true" : DataUtils.Ar(field.Il("isunique"), false).ToString());
                serviceContext.Fj("IsKey", field.bR().ToString());
                serviceContext.Fj("IndexType", 3.ToString());
                serviceContext.Fj("IndexSortOrder", "A");
                serviceContext.xI();
            }
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }
    }
}
