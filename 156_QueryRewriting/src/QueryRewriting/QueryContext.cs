/*
 * Binds query evaluation to one connection, query node and column list. The constructor builds a
 * comparison evaluator and two value converters from connection commands, and reads the
 * date-string setting. Expressions are compiled either through a function resolver, once a
 * function namespace has been set with SetOption, or through the query node's command. System
 * variables such as CURRENT_TIMESTAMP are evaluated once, on first request, and then cached.
 * Clearing variables first refreshes any IRefresher values.
 */
using System;

namespace QueryRewriting
{
    using System;

    internal class QueryContext : ContextBase
    {
        private ConnectionBase connection;
        private QueryNode queryNode;
        private ColumnInfo2[] columns;
        private ComparisonEvaluator evaluator;
        private ValueConverter3 secondaryConverter;
        private ValueConverter3 primaryConverter;
        private string functionScope;
        private IPriority cursor;

        public QueryContext(ConnectionBase connection, QueryNode queryNode, ColumnInfo2[] columns)
        {
            this.connection = connection;
            this.queryNode = queryNode;
            this.columns = columns;
            // The evaluator's flag is the result of um on the QueryEngineMode setting and
            // "CaseSensitive". The primary converter uses a bulk command and the secondary
            // converter a regular command.
            this.evaluator = new ComparisonEvaluator(connection.CreateBulkCommand(), StringUtil2.um(this.connection.GetSettingString("QueryEngineMode"), "CaseSensitive"));
            this.primaryConverter = new ValueConverter3(connection.CreateBulkCommand());
            this.secondaryConverter = new ValueConverter3(connection.CreateCommand());
            this.useDateTimeStrings = this.connection.GetSettingBool("AcceptDateTimeStringFromSource", false);
        }

        /// <summary>
        /// Only FunctionNamespace is handled and every other key is ignored. The cast throws when
        /// the value is not a string. A null value resets CompileExpression to the query-node path.
        /// </summary>
        public void SetOption(OptionKey key, object value)
        {
            if (key == OptionKey.FunctionNamespace)
            {
                this.functionScope = (string)value;
            }
        }

        /// <summary>
        /// -1 means no cursor has been set with SetCursor.
        /// </summary>
        public int GetCursorPosition()
        {
            if (this.cursor != null)
            {
                return this.cursor.GetPriority();
            }
            return -1;
        }

        /// <summary>
        /// Refresh runs while the values are still in the table, before the base method clears it.
        /// An exception from one refresher is swallowed, so the remaining values are still
        /// refreshed and the table is still cleared.
        /// </summary>
        public override void ClearVariables()
        {
            if (this.variables != null)
            {
                System.Collections.IEnumerator values = this.variables.Values.GetEnumerator();
                while (values.MoveNext())
                {
                    object value = values.Current;
                    if (value is IRefresher)
                    {
                        try
                        {
                            ((IRefresher)value).Refresh();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
            base.ClearVariables();
        }

        public override IConnectionHost GetHost()
        {
            IConnectionHost host = this.connection;
            return host;
        }

        public override IValueConverter2 GetPrimaryTable()
        {
            IValueConverter2 converter = this.primaryConverter;
            return converter;
        }

        public override IValueConverter2 GetSecondaryTable()
        {
            IValueConverter2 converter = this.secondaryConverter;
            return converter;
        }

        /// <summary>
        /// Creates a new default command on every call rather than caching one.
        /// </summary>
        public override IFormatter GetConnectionInfo()
        {
            IFormatter formatter = this.connection.CreateDefaultCommand();
            return formatter;
        }

        /// <summary>
        /// Does a linear scan where the first matching column wins. ColumnInfo3 entries are matched
        /// by display name and all others by J(). Returns null when there is no column list or
        /// nothing matches.
        /// </summary>
        public override ColumnInfo2 FindFunction(Expression2 expression)
        {
            if (this.columns != null)
            {
                string name = expression.t();
                for (int index = 0; index < this.columns.Length; index++)
                {
                    ColumnInfo2 column = this.columns[index];
                    string columnName = null;
                    if (column is ColumnInfo3)
                    {
                        columnName = column.GetDisplayName();
                    }
                    else
                    {
                        columnName = column.J();
                    }
                    if (StringUtil2.uQ(name, columnName))
                    {
                        return column;
                    }
                }
            }
            return null;
        }

        public override IExpression CompileExpression(AliasedColumn column)
        {
            IExpression expression;
            // The resolver path casts GetCommand(null), which throws InvalidCastException when
            // that command is not a FunctionResolver.
            if (this.functionScope != null)
            {
                expression = FunctionResolver.ResolveFunction((FunctionResolver)this.connection.GetCommand(null), this.connection.CreateOutputWriter(), this.queryNode, column, this.functionScope);
            }
            else
            {
                expression = this.connection.GetCommand(this.queryNode).BuildQuery(column, false);
            }
            return expression;
        }

        public override bool AcceptsDateTimeStrings()
        {
            bool accepts = this.useDateTimeStrings;
            return accepts;
        }

        public override PropertyDictionary<string, object> GetSystemVariables()
        {
            this.EnsureSystemVariables();
            PropertyDictionary<string, object> result = this.systemVariables;
            return result;
        }

        public override IValueEvaluator GetQueryFormatter()
        {
            IValueEvaluator result = this.evaluator;
            return result;
        }

        /// <summary>
        /// Runs only while the table is null, so every value is taken once and stays fixed for the
        /// life of the context. If an Invoke throws, the exception is swallowed and the entries
        /// added so far remain. Because the table is then non-null, it is never retried. If
        /// creating the provider context throws, the table stays null, GetSystemVariables returns
        /// null, and the next call tries again.
        /// </summary>
        private void EnsureSystemVariables()
        {
            if (this.systemVariables == null)
            {
                try
                {
                    ProviderContext context = new DefaultProviderContext(this.connection);
                    this.systemVariables = new PropertyDictionary<string, object>();
                    this.systemVariables.W("CURRENT_TIMESTAMP", new DateTimeNowFunction().Invoke(context, null));
                    this.systemVariables.W("CURRENT_DATE", new wGU().Invoke(context, null));
                    // CURDATE uses its own wGU instance and Invoke call, separate from
                    // CURRENT_DATE.
                    this.systemVariables.W("CURDATE", new wGU().Invoke(context, null));
                    this.systemVariables.W("CURRENT_TIME", new wGQ().Invoke(context, null));
                    this.systemVariables.W("SYSDATETIME", new SysDateTimeFunction().Invoke(context, null));
                    this.systemVariables.W("SYSUTCDATETIME", new SysUtcDateTimeFunction().Invoke(context, null));
                    this.systemVariables.W("GETDATE", new wMO().Invoke(context, null));
                    this.systemVariables.W("GETUTCDATE", new wMb().Invoke(context, null));
                }
                catch (System.Exception)
                {
                }
            }
        }

        public void SetCursor(IPriority cursor)
        {
            this.cursor = cursor;
        }
    }
}
