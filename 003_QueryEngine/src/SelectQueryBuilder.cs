/*
 * Supplies the base stage's cursor by running SQL. A table with a parent is read through SELECT *
 * over the parent, and a SelectQuery or JoinQuery subquery runs through the executor. Any other
 * table gets a SELECT built from the requested columns, the alias and the binding name. When
 * state.IsSorted(table) holds, an ArrayResultSet with columns but no rows is used instead.
 * FetchNext then copies each cursor value into the row as a NullValue.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Reads the rows of a table or subquery through SELECT statements.
    /// </summary>
    internal class SelectQueryBuilder : QueryBuilderBase<ITableStore, IRowSet>
    {
        private IExecutionContext context;
        private IQueryExecutor executor;
        /// <summary>
        /// Set by BeginScan and cleared when FetchNext returns null, so after a scan ends FetchNext
        /// keeps returning null until BeginScan is called again.
        /// </summary>
        private bool scanning = false;

        internal SelectQueryBuilder(ITableStore store, IExecutionContext context, IQueryExecutor executor, bool flag, int maxBufferedRows, int poolSize, int rowLimit, int rowOffset, TableReference2 table, int limit, CursorOptions joinKind)
            : base(store, flag, maxBufferedRows, poolSize, rowLimit, rowOffset, table, limit, joinKind)
        {
            this.context = context;
            this.executor = executor;
        }

        protected override ColumnInfo[] GetColumns(IRowSet cursor, IResultBatch batch)
        {
            ColumnInfo[] columns = cursor.GetColumns();
            return columns;
        }

        protected override void ResetState(IRowSet cursor)
        {
            if (cursor != null)
            {
                cursor.Reset();
            }
        }

        protected override IRowSet CreateCursor(ITableStore store, IExecutionState state, TableReference2 table, bool rewind)
        {
            // A rewind request maps to option value 16, otherwise 0.
            int options = rewind ? 16 : 0;
            IQueryTarget target = null;
            TableReference2 parent = table.GetParent();

            // The parent's text from dialect.WK is appended after SELECT * FROM, and the resulting
            // query's target takes the subquery path below.
            if (parent != null)
            {
                IDialect dialect = IDialect.r();
                SqlBuilder sql = new SqlBuilder("SELECT * FROM ");
                sql.eW(dialect.WK(parent));
                CacheQuery query = CacheQuery.h(sql.ToString());
                target = query.B();
            }
            else
            {
                target = table.GetSubquery();
            }

            // Only SelectQuery or JoinQuery targets go to QuerySubquery; any other target, or
            // none, falls back to QueryTable.
            return target != null && (target is SelectQuery || target is JoinQuery)
                ? QuerySubquery(target, options, state.GetCursor().GetStatus())
                : QueryTable(table, state, options);
        }

        /// <summary>
        /// Builds SELECT list FROM qualified name, then AS [alias] when there is an alias, then the
        /// binding name, and opens it with the table's parameters. Example: GetAlias3 values a and
        /// b on alias x give SELECT a, b FROM [..] AS [x] followed by the binding name.
        /// </summary>
        private IRowSet QueryTable(TableReference2 table, IExecutionState state, int options)
        {
            IResultBatch batch = state.GetCursor();

            if (state.IsSorted(table))
            {
                ColumnInfo[] columns = context.GetRows(table.GetCatalog(), table.GetSchema(), table.GetTableName());
                return CreateEmptyResult(table, columns);
            }

            ResultList<IRowItem> items = batch.GetRowsByName(table.GetAlias());
            SqlBuilder sql = new SqlBuilder();
            sql.eW("SELECT ");

            // No requested items, or any item named *, means every column is selected.
            bool selectAll = items.h() == 0;
            bool hasPseudoColumns = false;

            var enumerator = items.B();
            try
            {
                while (enumerator.MoveNext())
                {
                    IRowItem item = enumerator.Current;
                    selectAll = selectAll || StringUtil.EqualsIgnoreCase(item.GetAlias2(), "*");
                    hasPseudoColumns = hasPseudoColumns || item.IsPseudoColumn();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            bool written = false;
            if (selectAll)
            {
                sql.eW("[*]");
                written = true;
            }

            // After [*], only pseudo columns are listed; without [*], every item is listed,
            // separated by commas.
            if (!selectAll || hasPseudoColumns)
            {
                enumerator = items.B();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IRowItem item = enumerator.Current;
                        if (!selectAll || item.IsPseudoColumn())
                        {
                            if (written)
                            {
                                sql.eW(", ");
                            }

                            sql.eW(item.GetAlias3());
                            written = true;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            sql.eW(" FROM ").eW(table.BuildQualifiedName('[', ']'));

            if (!StringUtil.IsNullOrEmpty(table.GetAlias()))
            {
                sql.eW(" AS [").eW(table.GetAlias()).eW("]");
            }

            string bindingName = state.GetBindingName(table);
            sql.eW(" ").eW(bindingName);

            ResultList<QueryParameter> parameters = state.GetRowsFor(table);
            return context.CreateWriter(new ExpressionContext(CacheQuery.h(sql.ToString()), 1), parameters, options);
        }

        private IRowSet CreateEmptyResult(TableReference2 table, ColumnInfo[] columns)
        {
            IRowSet result = new ArrayResultSet(table, columns);
            return result;
        }

        /// <summary>
        /// Builds one QueryParameter from y(), o() and E() of each column definition of target,
        /// then runs target with them.
        /// </summary>
        protected IRowSet QuerySubquery(IQueryTarget target, int options, ExpressionClassifier classifier)
        {
            ResultList<QueryParameter> parameters = new ResultList<QueryParameter>();

            var columns = target.M().T();
            try
            {
                while (columns.MoveNext())
                {
                    ColumnDefinition2 column = columns.Current;
                    QueryParameter parameter = new QueryParameter(column.y(), column.o(), column.E());
                    parameters.Add(parameter);
                }
            }
            finally
            {
                if (columns != null)
                {
                    ((IDisposable)columns).Dispose();
                }
            }

            return executor.Run(target, parameters, options, classifier);
        }

        protected override void BeginScan(IRowSet cursor)
        {
            cursor.MoveToIndex(QueryCursor.p);
            this.scanning = true;
        }

        /// <summary>
        /// Returns a row only while scanning is set and cursor.IsAtEnd() holds. It then appends one
        /// NullValue per index below GetRowCount() and returns the same row object it was given.
        /// For ArrayResultSet, IsAtEnd is false, so the first call already returns null.
        /// </summary>
        protected override INodeList FetchNext(IRowSet cursor, INodeList row)
        {
            if (!(cursor != null && this.scanning && cursor.IsAtEnd()))
            {
                this.scanning = false;
                return null;
            }

            int count = cursor.GetRowCount();
            for (int index = 0; index < count; index++)
            {
                row.RK(new NullValue(cursor.GetValue(index)));
            }

            return row;
        }

        protected override void ApplyParameters(IRowSet cursor, ICompletable completion)
        {
            cursor.Accept(completion);
        }

        /// <summary>
        /// Result with columns but no rows: GetColumns returns the columns, IsAtEnd is false and
        /// values are null, so the base stage reads nothing from it.
        /// </summary>
        private sealed class ArrayResultSet : IRowSet
        {
            private ColumnInfo[] columns;

            public ArrayResultSet(TableReference2 table, ColumnInfo[] columns)
            {
                this.columns = columns;
            }

            public bool HasRows()
            {
                return false;
            }

            public bool IsAtEnd()
            {
                return false;
            }

            public bool MoveToIndex(int index)
            {
                return false;
            }

            public void Reset()
            {
            }

            public ColumnInfo[] GetColumns()
            {
                return columns;
            }

            public object GetValue(int index)
            {
                return null;
            }

            public object GetValueAt(int row, int column)
            {
                return null;
            }

            /// <summary>
            /// Reports the column array's length as its row count.
            /// </summary>
            public int GetRowCount()
            {
                return columns.Length;
            }

            public int GetColumnCount()
            {
                return 0;
            }

            public void Accept(ICompletable completion)
            {
            }
        }
    }
}
