/*
 * Produces column metadata for a table, with the special composite table OrderItemsREST built from
 * two describe calls. For that table, OrderItem columns are kept unless they already start with
 * "Order". All Order columns are added with an "Order" prefix and their original name, and an
 * OrderExternalId column is appended. Other tables go through TableColumnMapper. When SortColumns
 * is on, every column is gathered into sortedColumns and written at the end in ColumnNameComparer
 * order; otherwise columns are written as they are produced.
 */
using System;

namespace SalesforceConnector {
    internal class OrderItemsRestReader : SalesforceDataLoader, IOperation {
        public void Execute(IStatementContext context) {
            Initialize(context);
            if (DataUtils.Ar(connectionInfo.wP("SortColumns"), false)) {
                // A non-null list is the switch for sorted output in both Execute and
                // AddDescribedColumns.
                sortedColumns = new ObjectList<IResultRow>();
            }
            string tableName = context.Dx("tableName");
            if (DataUtils.AM(tableName, "OrderItemsREST")) {
                string apiVersion = ConnectionConfigurator.GetSoapUrlSuffix(context);
                // The OrderItem describe URL is derived from ServerUrl with the pattern
                // "/services/.*" and the data path. With API version "50.0", that path is
                // "/services/data/v50.0/sobjects/OrderItem/describe".
                this.requestSettings.FZ("DescribeUrl", DataUtils.Fp(this.requestSettings.RP("ServerUrl"), "/services/.*", "/services/data/v" + apiVersion + "/sobjects/OrderItem/describe"));
                AddDescribedColumns(context, context.FP(new DescribeFieldsOperation(), this.requestSettings), false);
                this.requestSettings.FZ("DescribeUrl", DataUtils.Fp(this.requestSettings.RP("ServerUrl"), "/services/.*", "/services/data/v" + apiVersion + "/sobjects/Order/describe"));
                AddDescribedColumns(context, context.FP(new DescribeFieldsOperation(), this.requestSettings), true);
                // OrderExternalId is written directly even in sorted mode, so it comes before all
                // sorted columns.
                context.Fj("ColumnName", "OrderExternalId");
                context.Fj("CatalogName", connectionInfo.KZ());
                context.Fj("SchemaName", connectionInfo.wS());
                context.Fj("TableName", "OrderItemsREST");
                context.xI();
            } else if (sortedColumns == null) {
                context.FK(new TableColumnMapper(), context.xa());
            } else {
                IResultRow[] columns = context.FP(new TableColumnMapper(), context.xa());
                DataUtils.SZ(sortedColumns, columns);
            }
            if (sortedColumns != null) {
                bool natural = DataUtils.Ar(connectionInfo.wP("SortColumnsNatural"), false);
                // SortColumnsNatural selects plain string comparison in ColumnNameComparer.
                DataUtils.TA(sortedColumns, new ColumnNameComparer(natural));
                ItemEnumerator<IResultRow> enumerator = sortedColumns.A();
                try {
                    while (enumerator.MoveNext()) {
                        IResultRow column = enumerator.Current;
                        DataUtils.hv(column, context.xo(), false);
                        context.xI();
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        public string GetOperationName() {
            string text = null;
            return text;
        }

        /// <summary>
        /// Copies every value of each described column, including repeated values of one attribute,
        /// into the target row and labels it as part of OrderItemsREST. Order columns always pass:
        /// for example, "Status" becomes "OrderStatus" with other:internalName "Status". OrderItem
        /// columns already starting with "Order", such as "OrderId", are dropped.
        /// </summary>
        private void AddDescribedColumns(IStatementContext context, IResultRow[] columns, bool fromOrder) {
            foreach (IResultRow column in columns) {
                IResultRow target = ((sortedColumns == null) ? context.xo() : context.xN());
                string[] attributes = column.xl();
                foreach (string attribute in attributes) {
                    for (int j = 0; j < column.Ra(attribute); j++) {
                        target.NS(attribute, column.Fb(attribute, j));
                    }
                }
                target.FZ("CatalogName", connectionInfo.KZ());
                target.FZ("SchemaName", connectionInfo.wS());
                target.FZ("TableName", "OrderItemsREST");
                string columnName = target.RP("ColumnName");
                bool hasOrderPrefix = columnName.StartsWith("Order");
                bool include;
                if (fromOrder) {
                    if (!hasOrderPrefix) {
                        target.FZ("ColumnName", "Order" + columnName);
                    }
                    target.FZ("isOrderColumn", "true");
                    target.FZ("other:internalName", columnName);
                    include = true;
                } else {
                    include = !hasOrderPrefix;
                }
                if (include) {
                    if (sortedColumns != null) {
                        sortedColumns.Add(target);
                    } else {
                        context.xI();
                    }
                }
                // Applied after every column, whether it was included or not.
                context.xo().RF(null);
            }
        }

        private ObjectList<IResultRow> sortedColumns;
    }
}
