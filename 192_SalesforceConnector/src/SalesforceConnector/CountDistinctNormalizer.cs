/*
 * Rewrites COUNT aggregates in a SELECT into forms the Salesforce layer can run, using field
 * metadata to decide whether a table's Id column may be counted. TryNormalize resolves the main
 * table and bails out when IsHiddenField reports true or no COUNT form is present. Otherwise it
 * records the root table and display-name mode and hands the select to KI. RewriteExpression reads
 * the fields TryNormalize sets, so its results depend on TryNormalize having run on the same
 * instance.
 */
using System;

namespace SalesforceConnector {
    internal class CountDistinctNormalizer : ExpressionRewriter {
        private readonly ConnectionHandle connection = null;
        /// <summary>
        /// rootTable, mainTable and useDisplayNames are per-query state written by TryNormalize and
        /// read by RewriteExpression and CanCountById.
        /// </summary>
        private EventEntity rootTable = null;
        private EventEntity mainTable = null;
        private bool useDisplayNames = false;

        public CountDistinctNormalizer(ConnectionSettings settings) {
            this.connection = (ConnectionHandle)settings;
        }

        /// <summary>
        /// Any function expression is examined here, not only COUNT. Each rewrite builds a new
        /// FunctionExpression that keeps the function's n() and X() values, except the DISTINCT
        /// case, which renames it COUNT_DISTINCT.
        /// </summary>
        protected override ColumnEntry RewriteExpression(ColumnEntry expression) {
            if (expression is FunctionExpression) {
                FunctionExpression function = (FunctionExpression)expression;
                BatchList<Expression> arguments = function.C();
                // With no arguments, an Id field on the main table is added only when its Id
                // column is aggregatable. Here a failed metadata lookup defaults to false, leaving
                // the call without arguments.
                if (arguments.L() == 0) {
                    if (CanCountById(this.mainTable, false)) {
                        arguments.Add(new AllDayEventField(this.mainTable, "Id"));
                    }
                    return new FunctionExpression(function.n(), ((ColumnEntry)function).X(), arguments);
                }
                if (arguments.L() == 1) {
                    Expression argument = arguments.O(0);
                    // A column reference or constant argument is dropped and replaced by the main
                    // table's Id. In this case a failed metadata lookup defaults to true, so the
                    // Id is added.
                    if (argument is ColumnRefExpression || argument is ConstantExpression) {
                        arguments.Clear();
                        if (CanCountById(this.mainTable, true)) {
                            arguments.Add(new AllDayEventField(this.mainTable, "Id"));
                        }
                        return new FunctionExpression(function.n(), ((ColumnEntry)function).X(), arguments);
                    }
                    // For a field argument, the field's own table is resolved against rootTable.
                    // The argument is removed only when that table's Id is not aggregatable and
                    // the argument names exactly its Id column (compared with AM); otherwise it is
                    // kept.
                    if (argument is AllDayEventField) {
                        EventEntity table = QueryHelpers.ResolveTable((ColumnEntry)argument, rootTable);
                        if (!CanCountById(table, true)) {
                            FieldTable fields = QueryMetadata.z((ConnectionSettings)this.connection, table.L());
                            string idColumn = SalesforceDataLoader.FindIdColumnNameInTable(useDisplayNames, fields);
                            if (DataUtils.AM(idColumn, ((AllDayEventField)argument).n())) {
                                arguments.Clear();
                            }
                        }
                        return new FunctionExpression(function.n(), ((ColumnEntry)function).X(), arguments);
                    }
                    // COUNT(DISTINCT x) becomes COUNT_DISTINCT(x), reusing the DISTINCT call's
                    // argument list.
                    if (argument is FunctionExpression && DataUtils.AM(((FunctionExpression)argument).n(), "DISTINCT")) {
                        BatchList<Expression> distinctArguments = ((FunctionExpression)argument).C();
                        return new FunctionExpression("COUNT_DISTINCT", ((ColumnEntry)function).X(), distinctArguments);
                    }
                }
            }
            return expression;
        }

        public override bool TryNormalize(OrderSource query) {
            // Only SELECTs are considered, and only when KU() on the select's table is false.
            if (query.G() == OperationKind.Select && !query.d().hh().KU()) {
                this.mainTable = ResolveMainTable(query.d());
                // A true IsHiddenField result for the main table ends normalization, reporting no
                // change.
                if (QueryHelpers.IsHiddenField(this.connection, this.mainTable.L(), useDisplayNames)) {
                    return false;
                }
                BatchList<ColumnEntry> columns = query.d().hM();
                bool hasCount = false;
                // The scan stops at the first COUNT form. The enumerator is disposed even if
                // IsCountAggregate throws.
                BatchEnumerator<ColumnEntry> enumerator = columns.k();
                try {
                    while (enumerator.MoveNext()) {
                        ColumnEntry column = enumerator.Current;
                        if (IsCountAggregate(column)) {
                            hasCount = true;
                            break;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                // rootTable and useDisplayNames are refreshed only when a COUNT was found, just
                // before KI, since the rewrite and CanCountById consult them.
                if (hasCount) {
                    rootTable = query.d().hh();
                    useDisplayNames = SalesforceDataLoader.UsesDisplayNamesOrStripSuffix(connection);
                    return KI(query.d());
                }
            }
            return false;
        }

        /// <summary>
        /// Recognizes the COUNT shapes this class handles. COUNT() and COUNT(x) for any single x
        /// qualify, while COUNT(DISTINCT ...) qualifies only when DISTINCT wraps exactly one field.
        /// For example, COUNT(DISTINCT a, b) and COUNT(a, b) both return false.
        /// </summary>
        private bool IsCountAggregate(ColumnEntry column) {
            if (column is FunctionExpression && DataUtils.AM(column.n(), "COUNT")) {
                FunctionExpression function = (FunctionExpression)column;
                int count = function.C().L();
                if (count == 1) {
                    Expression argument = function.C().O(0);
                    if (argument is FunctionExpression && DataUtils.AM(((FunctionExpression)argument).n(), "DISTINCT")) {
                        FunctionExpression distinct = (FunctionExpression)argument;
                        BatchList<Expression> distinctArguments = distinct.C();
                        return distinctArguments.L() == 1 && distinctArguments.O(0) is AllDayEventField;
                    }
                    return true;
                } else {
                    return count == 0;
                }
            } else {
                return false;
            }
        }

        private EventEntity ResolveMainTable(ObjectReference reference) {
            EventEntity table = reference.hh();
            EventEntity root = QueryHelpers.GetRootTable(table);
            return root;
        }

        /// <summary>
        /// Finds the table's Id column under the current display-name mode and asks
        /// IsAggregatableWithDefault about that field. defaultValue is handed to that call and is
        /// also returned if any step throws, such as a failed metadata lookup.
        /// </summary>
        private bool CanCountById(EventEntity table, bool defaultValue) {
            try {
                FieldTable fields = QueryMetadata.z((ConnectionSettings)this.connection, table.L());
                string idColumn = SalesforceDataLoader.FindIdColumnNameInTable(useDisplayNames, fields);
                FieldDescriptor2 field = fields.p(idColumn);
                return SalesforceDataLoader.IsAggregatableWithDefault(field, defaultValue);
            } catch (Exception) {
                return defaultValue;
            }
        }
    }
}
