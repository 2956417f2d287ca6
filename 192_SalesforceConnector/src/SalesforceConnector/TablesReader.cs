/*
 * Lists the connection's objects as tables. A global describe calls AddTableRow for each object.
 * That method drops non-queryable objects unless ExposeNonqueryable is set, keeps the API name as
 * "internal", may rename the table to its label or strip "__c", and buffers the row. Execute then
 * writes the buffered rows, adds descriptions when IncludeMetadataDescription covers tables, and
 * appends OrderItemsRest when EnableOrderAPI is on.
 */
using System;

namespace SalesforceConnector {
    internal class TablesReader : SalesforceDataLoader, IOperation, IBulkResultListener {
        public void Execute(IStatementContext context) {
            if (!QueryMetadata.AN(context)) {
                return;
            }
            ConnectionHandle connection = (ConnectionHandle)context.DZ("connection");
            // An empty setting keeps the default of hiding non-queryable objects.
            if (!DataUtils.sg(connection.wP("ExposeNonqueryable"))) {
                exposeNonQueryable = DataUtils.Ar(connection.wP("ExposeNonqueryable"), false);
            }
            Initialize(context);
            base.requestSettings.FZ("connectionobject", this.connectionObjectName);
            ResultRows.Clear();
            ((ExecutionHost)context).wS(new DescribeGlobalOperation(), base.requestSettings, this);
            bool includeDescriptions = DataUtils.AM(base.requestSettings.RP("IncludeMetadataDescription"), "Tables") || DataUtils.AM(base.requestSettings.RP("IncludeMetadataDescription"), "TablesAndColumns");
            MetadataObjectLoader descriptionLoader = null;
            // "Tables" and "TablesAndColumns" both load descriptions. The loader is given the
            // internal names gathered by the describe, so it must run after it.
            if (includeDescriptions) {
                descriptionLoader = new MetadataObjectLoader(this.internalTableNames);
                ((ExecutionHost)context).FK(descriptionLoader, base.requestSettings);
            }
            ItemEnumerator<IResultRow> enumerator = tableRows.A();
            try {
                while (enumerator.MoveNext()) {
                    IResultRow row = enumerator.Current;
                    string[] attributes = row.xl();
                    foreach (string attribute in attributes) {
                        serviceContext.Fj(attribute, row.RP(attribute));
                    }
                    if (descriptionLoader != null) {
                        // Descriptions are looked up by API name, since the table name may have
                        // been replaced by a label or a stripped name.
                        serviceContext.Fj("Description", descriptionLoader.GetObjectDescription(row.RP("internal")));
                    }
                    serviceContext.xI();
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // Without EnableOrderAPI the OrderItemsRest table is not listed.
            if (!connection.ES("EnableOrderAPI", false)) {
                return;
            }
            serviceContext.xo().RF(null);
            serviceContext.Fj("TableName", "OrderItemsRest");
            serviceContext.Fj("BaseCatalogName", connection.KZ());
            serviceContext.Fj("BaseSchemaName", connection.wS());
            serviceContext.Fj("TableType", "TABLE");
            serviceContext.Fj("SupportGetDeleted", "false");
            serviceContext.xI();
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        public void AddTableRow(IResultRow row) {
            // Rows whose queryable value is not "true" in any letter case are dropped unless
            // non-queryable objects are exposed.
            if (!exposeNonQueryable && !row.RP("queryable").ToLower().Equals("true")) {
                return;
            }
            row.FZ("internal", row.RP("tablename"));
            internalTableNames.Add(row.RP("tablename"));
            if (useDisplayNames) {
                // The label is checked against usedTableNames through MakeUniqueName, and the
                // lowercase result is recorded for later rows.
                string label = SalesforceDataLoader.MakeUniqueName(usedTableNames, row.RP("label"));
                row.FZ("tablename", label);
                usedTableNames.Add(label.ToLower());
            } else if (stripCustomSuffix) {
                string tableName = row.RP("tablename");
                if (tableName.EndsWith("__c")) {
                    // For "Invoice__c" (10 characters), StringHelper.J gets bounds 0 and 7. The
                    // result goes to MakeUniqueNameWithSuffix together with the full name.
                    string strippedName = SalesforceDataLoader.MakeUniqueNameWithSuffix(usedTableNames, StringHelper.J(tableName, 0, tableName.Length - 3), tableName);
                    row.FZ("tablename", strippedName);
                    usedTableNames.Add(strippedName.ToLower());
                } else {
                    // Names without the suffix are still recorded, so later stripped names are
                    // checked against them.
                    usedTableNames.Add(tableName.ToLower());
                }
            }
            row.FZ("BaseCatalogName", connectionInfo.KZ());
            row.FZ("BaseSchemaName", connectionInfo.wS());
            row.FZ("TableType", "TABLE");
            // Bulk support needs a queryable object with at least one keyPrefix value.
            row.FZ("other:supportsBulk", DataUtils.sx(DataUtils.Ar(row.RP("queryable"), false) && row.Ra("keyPrefix") > 0));
            tableRows.Add(row);
        }

        private bool exposeNonQueryable = false;
        /// <summary>
        /// Lowercase table names assigned so far, shared by label renaming and suffix stripping.
        /// </summary>
        private readonly ObjectList<string> usedTableNames = new ObjectList<string>();
        private readonly ObjectList<IResultRow> tableRows = new ObjectList<IResultRow>();
        /// <summary>
        /// API names of every kept object, in describe order, handed to the description loader.
        /// </summary>
        private readonly ObjectList<string> internalTableNames = new ObjectList<string>();
    }
}
