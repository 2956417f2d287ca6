/*
 * Expands a select query into several single-value queries when its filter gives values for a
 * table's key columns. ProcessRequest clears the shared maps and the pending list, applies entity
 * definitions, and lets the subclass fill ColumnMap through InitializeMappings. ExpandKeyFilters
 * then queues one QueryContext per filter value. The maps and list are instance state, cleared
 * before and after each call, so one instance handles one request at a time.
 */
using System;

namespace App.Records {

    internal abstract class OperationBase : ServiceBase {
        protected internal ConnectionBase CurrentConnection;
        protected internal ParameterMap<string, string[]> ColumnMap = new ParameterMap<string, string[]>();
        protected internal ParameterMap<string, ColumnParameter> EntityMap = new ParameterMap<string, ColumnParameter>();

        protected internal string CurrentOperation;
        protected internal int RowLimit = -1;

        /// <summary>
        /// Filled by ExpandKeyFilters and emptied once ProcessRequest has copied it into the result
        /// array.
        /// </summary>
        private ItemList<QueryContext> pendingQueries = new ItemList<QueryContext>();

        /// <summary>
        /// Returns null when Vx() is true, when the query is not a Select, or when no expansion is
        /// produced; otherwise it returns the expanded queries.
        /// </summary>
        public QueryContext[] ProcessRequest(ConnectionSettings connection, QueryContext context) {
            QueryDefinition query;
            QueryContext[] result;

            if (connection.Vx()) {
                return null;
            }
            CurrentConnection = connection;
            query = context.Xa();
            result = null;
            if (query.F() == ExpansionKind.Select) {
                // CurrentOperation is lower-cased, so ColumnMap keys must be lower case to match.
                CurrentOperation = query.U().U().ToLower();
                pendingQueries.Clear();
                ColumnMap.Clear();
                EntityMap.Clear();

                ApplyEntityDefinitions(query.jw());
                // InitializeMappings must come after the Clear calls and before ExpandKeyFilters,
                // which reads ColumnMap.
                InitializeMappings();
                ExpandKeyFilters(context);

                if (pendingQueries.jc() > 0) {
                    result = pendingQueries.i(typeof(QueryContext));
                    pendingQueries.Clear();
                }

                ColumnMap.Clear();
                EntityMap.Clear();
            }
            return result;
        }

        public abstract void InitializeMappings();

        /// <summary>
        /// Key columns are tried in the order the subclass listed them; only the first column that
        /// yields values drives expansion.
        /// </summary>
        private void ExpandKeyFilters(QueryContext context) {
            QueryDefinition query = context.Xa();
            FilterNode filter;
            string key;
            ItemList<string> values;
            RowBuilder builder;
            QueryDefinition expanded;

            if (HasColumnMapping(CurrentOperation)) {
                filter = query.H().Xu();
                if (filter != null) {
                    string[] keys = ColumnMap.J(CurrentOperation);
                    for (int index = 0; index < keys.Length; index++) {
                        key = keys[index];
                        values = new ItemList<string>();

                        // A positive RowLimit selects QueryHelper.s with the limit. The default of
                        // -1 selects QueryHelper.A, which requires the filter to be a
                        // FilterExpression.
                        if (RowLimit > 0) {
                            QueryHelper.s(filter, values, key, RowLimit);
                        } else {
                            QueryHelper.A((FilterExpression)filter, values, key);
                        }
                        if (values.jc() > 0) {
                            foreach (string value in values) {
                                try {
                                    builder = new RowBuilder(key, value, RowLimit);
                                    // Each value gets its own copy from Uc(), and RowBuilder
                                    // applies the key and value to that copy rather than to the
                                    // original query.
                                    expanded = query.Uc();
                                    builder.OR(expanded);
                                    pendingQueries.Add(new QueryContext(expanded, 1));
                                } catch (System.Exception ex) {
                                    throw new MailChimpException("", PropertyChecker.ma(ex));
                                }
                            }
                            // Example: for listmembers, if values a and b are found for ListId,
                            // two queries are queued and Id and UniqueEmailId are never examined.
                            break;
                        }
                    }
                }
            }
        }

        private bool HasColumnMapping(string operation) {
            bool found = ColumnMap.ContainsKey(operation);
            return found;
        }

        private void ApplyEntityDefinitions(QueryDefinition query) {
            RowBuilder builder = new RowBuilder(this.EntityMap);

            try {
                builder.OR(query);
            } catch (System.Exception ex) {
                throw new MailChimpException("", PropertyChecker.ma(ex));
            }
        }
    }
}
