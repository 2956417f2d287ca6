/*
 * Lists foreign-key metadata for polymorphic reference fields, one row per referenced table.
 * Execute handles either the single object named in the request or every table the connection
 * reports. WriteForeignKeys reads each table's fields and expands the comma-separated referenceto
 * list.
 */
using System;

namespace SalesforceConnector {
    internal class ForeignKeysReader : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            Initialize(context);
            string objectName = context.Dx("objectName");
            // A named object limits output to that table, and no table listing is fetched.
            if (!DataUtils.sg(objectName)) {
                WriteForeignKeys(context, objectName);
                return;
            }
            try {
                ObjectMetadata[] tables = connectionInfo.jN(null, null, null);
                foreach (ObjectMetadata table in tables) {
                    WriteForeignKeys(context, table.V());
                }
            } catch (Exception) {
                // Any error while listing tables or writing their keys becomes one SOAP fault with
                // a fixed message.
                throw new SoapFaultException("", "Failed to retrieve tables!");
            }
        }

        private void WriteForeignKeys(IStatementContext context, string tableName) {
            FieldTable fields = QueryMetadata.n(context, tableName);
            FieldDescriptor2[] columns = fields.p();
            foreach (FieldDescriptor2 field in columns) {
                // Fields not flagged IsPolymorphic produce no rows.
                if (!DataUtils.Ar(field.Il("IsPolymorphic"), false)) {
                    continue;
                }
                string[] referencedTables = DataUtils.Sc(field.Il("referenceto"), ",");
                string catalog = field.O();
                string schema = field.m();
                string columnName = field.A();
                if (referencedTables.Length <= 0) {
                    continue;
                }
                // For example, a field whose referenceto is "Account,Contact" yields two rows,
                // each pointing at the referenced table's Id column.
                foreach (string referencedTable in referencedTables) {
                    context.Fj("TableName", tableName);
                    context.Fj("ColumnName", columnName);
                    context.Fj("PrimaryKeyName", DataTypeNames.p(catalog, schema, referencedTable, "Id"));
                    context.Fj("ForeignKeyName", DataTypeNames.t(field, catalog, schema, referencedTable, "Id"));
                    context.Fj("ReferencedColumnName", "Id");
                    context.Fj("ReferencedTableName", referencedTable);
                    context.Fj("SalesforceType", field.Il("sf_type"));
                    context.Fj("RelationshipName", field.Il("relationshipName"));
                    context.xI();
                }
            }
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }
    }
}
