/*
 * Splits a select into several requests, one for each filter value on a mapped column.
 * RecordMapper.ResolveKeys acts only for online connections and select statements. It clears its
 * maps and records each comparison in the WHERE as a parameter using a collecting FilterRewriter.
 * It then calls PrepareMapping, after which FieldMap is read. For the first mapped column of the
 * table that has values, it clones the command once per value and rewrites that column's equality
 * to the single value. FieldMap and ParameterMap are cleared again before it returns, so they hold
 * data only during PrepareMapping and the expansion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QueryEngine
{
    internal abstract class RecordMapper : IKeyResolver
    {
        protected internal IConnectionContext Source;
        protected internal string FieldKey;

        public abstract void PrepareMapping();

        #region INode Members

        public DbCommandRequest[] ResolveKeys(ConnectionBase connection, DbCommandRequest request)
        {
            ColumnCheck command;
            DbCommandRequest[] requests;

            // Offline connections and non-select statements return null and add no requests.
            if (connection.IsOffline())
            {
                return null;
            }

            Source = connection;

            command = request.GetCommand();
            requests = null;

            if (command.GetKind() == ColumnKind.SELECT)
            {
                // FieldMap is looked up with this lower-cased table name.
                this.FieldKey = command.GetTable().GetTableName().ToLower();
                pendingRequests.Clear();
                FieldMap.Clear();
                ParameterMap.Clear();

                // The collecting pass works on a clone, so any change the rewriter makes lands on
                // the copy; the original command is cloned again for each expanded request.
                CollectParameters((ColumnCheck)command.Clone());
                PrepareMapping();
                ExpandRequests(request);

                // An empty expansion returns null instead of an empty array, and the pending list
                // is emptied so the next call starts fresh.
                if (pendingRequests.Size() > 0)
                {
                    requests = (DbCommandRequest[])pendingRequests.ToArray(typeof(DbCommandRequest));
                    pendingRequests.Clear();
                }

                FieldMap.Clear();
                ParameterMap.Clear();
            }

            return requests;
        }

        #endregion

        #region IState Helpers

        private void ExpandRequests(DbCommandRequest request)
        {
            ColumnCheck command = request.GetCommand();
            OrderSpec where;
            string column, strResult;
            ValueList<string> values;
            FilterRewriter rewriter;
            ColumnCheck copy;

            if (!(HasField(this.FieldKey)))
            {
                return;
            }

            where = command.GetSelect().GetWhere();

            if (where == null)
            {
                return;
            }

            // Columns are tried in FieldMap order and the first one with values wins. For example,
            // with the orders key mapped to id and code and a WHERE of code = 'A', id yields
            // nothing and code yields one request filtered on A.
            string[] columns = FieldMap.Get(this.FieldKey);

            for (int u = 0; u < columns.Length; u++)
            {
                column = columns[u];

                values = new ValueList<string>();

                // A positive MaxDepth is passed to value collection and also makes FilterRewriter
                // emit an IN list; otherwise each value becomes an equality.
                if (this.MaxDepth > 0)
                {
                    ConnectionHelper.CollectValues(where, values, column, this.MaxDepth);
                }
                else
                {
                    ConnectionHelper.CollectValues(where, values, column);
                }

                if (values.Size() > 0)
                {
                    ItemEnumerator<string> v = values.Iterate();
                    try
                    {
                        while (v.MoveNext())
                        {
                            strResult = v.Current;

                            try
                            {
                                rewriter = new FilterRewriter(column, strResult, this.MaxDepth);

                                copy = (ColumnCheck)command.Clone();

                                rewriter.Rewrite(copy);

                                // Each value gets its own cloned command, so the requests never
                                // share a rewritten WHERE.
                                pendingRequests.Add(new DbCommandRequest(copy, 1));

                            }
                            catch (Exception e)
                            {
                                // Rewrite errors are reported as a connection error that carries
                                // only the original message.
                                throw new ConnectionException("", StringHelper.GetMessage(e));
                            }
                        }
                    }
                    finally
                    {
                        if (v != null)
                        {
                            v.Dispose();
                        }
                    }

                    return;
                }
            }
        }

        private bool HasField(string key)
        {
            bool bResult = FieldMap.ContainsKey(key);

            return bResult;
        }

        private void CollectParameters(ColumnCheck command)
        {
            FilterRewriter rewriter = new FilterRewriter(this.ParameterMap);
            try
            {
                rewriter.Rewrite(command);
            }
            catch(Exception e)
            {
                throw new ConnectionException("", StringHelper.GetMessage(e));
            }
        }


        #endregion

        protected internal AliasMap<string, string[]> FieldMap = new AliasMap<string, string[]>();
        protected internal AliasMap<string, QueryParameter> ParameterMap = new AliasMap<string, QueryParameter>();

        //
        // -1 Not Expanding..
        //

        protected internal int MaxDepth = -1;

        private ValueList<DbCommandRequest> pendingRequests = new ValueList<DbCommandRequest>();

        protected RecordMapper()
        {
        }
    }

    /// <summary>
    /// The constructor sets one of two modes. With a parameter map, the rewriter records each
    /// column comparison and passes the criteria on to the base rewriter. With a column, a value
    /// text and a depth, it replaces equalities on that column.
    /// </summary>
    internal sealed class FilterRewriter : QueryRewriter
    {
        private string columnName;
        private string values;
        private int depth;
        private AliasMap<string, QueryParameter> parameters;

        public FilterRewriter(AliasMap<string, QueryParameter> parameters)
        {
            this.parameters = parameters;
        }

        public FilterRewriter(string columnName, string values, int depth)
        {
            this.columnName = columnName;
            this.values = values;
            this.depth = depth;
        }

        protected override OrderSpec RewriteCriteria(OrderSpec criteria)
        {
            ISpanTerm span;
            ColumnCategory category;
            ITerm valueTerm;
            string column, value;
            ValueList<string> found;
            OrderSpec rewritten;

            if (criteria is ISpanTerm)
            {
                span = (ISpanTerm)criteria;
                category = span.GetOperator();
                column = null;
                value = null;

                // The column may sit on either side. A column compared with an array yields a
                // value only when exactly one value is collected from it; otherwise the value
                // stays null, but the parameter is still recorded.
                if (span.GetLeft() is ColumnExpr && !(span.GetRight() is IArrayTerm))
                {
                    column = ((ColumnExpr)(span.GetLeft())).GetColumnName();
                    valueTerm = span.GetRight();

                    value = valueTerm.GetConstant().AsString((string)null);
                }
                else if (span.GetRight() is ColumnExpr && !(span.GetLeft() is IArrayTerm))
                {
                    column = ((ColumnExpr)(span.GetRight())).GetColumnName();
                    valueTerm = span.GetLeft();

                    value = valueTerm.GetConstant().AsString((string)null);
                }
                else if (span.GetLeft() is ColumnExpr && span.GetRight() is IArrayTerm)
                {
                    column = ((ColumnExpr)(span.GetLeft())).GetColumnName();

                    found = new ValueList<string>();

                    ConnectionHelper.CollectValues(span, found, column, -1);

                    if (found.Size() == 1)
                    {
                        value = found.Get(0);
                    }
                }

                // In collecting mode each comparison is put under the lower-cased column name, so
                // a later comparison on the same column uses the same key.
                if (parameters != null)
                {
                    //
                    // Expand Where...
                    //

                    if (column != null)
                    {
                        QueryParameter cond = new QueryParameter();
                        cond.SetName(column);
                        cond.SetValue(value);
                        cond.SetOperator(category);

                        parameters.Put(column.ToLower(), cond);
                    }
                }
                else
                {
                    // Only an equality on the target column is replaced; the SELECT text is parsed
                    // just to take its WHERE expression.
                    if (category == ColumnCategory.Equal && StringHelper.EqualsIgnoreCase(column, this.columnName))
                    {
                        if (depth > 0)
                        {
                            // The values text is inserted into the IN list exactly as given.
                            rewritten = ColumnCheck.Parse("select * from t where [" + this.columnName + "] IN (" + this.values + ")").GetSelect().GetWhere();

                            return rewritten;
                        }
                        else
                        {
                            // Single quotes are doubled and a null value becomes empty, so it's
                            // turns into the literal 'it''s'.
                            rewritten = ColumnCheck.Parse("select * from t where [" + this.columnName + "]='" + (this.values ?? "").Replace("'", "''") + "'").GetSelect().GetWhere();

                            return rewritten;
                        }
                    }
                }
            }

            return base.RewriteCriteria(criteria);
        }
    }
}
