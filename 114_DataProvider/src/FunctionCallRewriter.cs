/*
 * Folds parts of a query's criteria into constants. A function call is evaluated locally against
 * an empty row source and replaced by its result when all its arguments are literal and the
 * connection does not list it among its own functions for the current schema. A subquery in the
 * criteria is run at once and replaced by a boolean that tells whether it returned any row.
 * Anything it cannot fold goes to the base QueryRewriter unchanged.
 */
using System.Security.Permissions;
using System.Data.Common;
using System;

namespace DataProvider
{
    internal class FunctionCallRewriter : QueryRewriter
    {
        private readonly MongoConnection connection;
        public FunctionCallRewriter(MongoConnection param) { connection = param; }
        protected override AliasName RewriteExpression(AliasName expression)
        {
            if ((currentPhase == QueryRewriter.RewritePhase.Criteria || currentPhase == QueryRewriter.RewritePhase.SyntexOnly) && expression is ColumnExpression2)
            {
                ColumnExpression2 call = (ColumnExpression2)expression;
                // Without a current node, the function lookup uses a null schema name.
                String schemaName = null; if (currentNode != null) { schemaName = currentNode.GetSchemaName(); }
                bool isSourceFunction = connection.GetFunctions().Contains(schemaName, call.GetName());
                if (AreArgumentsConstant(call.GetArguments()) && !isSourceFunction)
                {
                    ExpressionEvaluator evaluator = null;
                    // If the evaluator cannot be built or cannot evaluate the call, the call stays
                    // in the query. Both failures fall through to the base rewrite instead of
                    // propagating.
                    try { evaluator = ExpressionEvaluator.Create(connection, currentNode, call, null, null, null); }
                    catch (System.Exception ex) { /*ignore*/ }
                    Object result = null;
                    bool evaluated = true;
                    if (evaluator != null)
                    {
                        // The empty result set has no rows or columns and throws on any value
                        // read. A call that depends on row data therefore fails here and stays
                        // unfolded.
                        try { result = evaluator.Evaluate(new EmptyResultSet()); }
                        catch (System.Exception ex) { evaluated = false; }
                        if (evaluated)
                        {
                            IRowStatus resultType = evaluator.GetResultType();
                            int typeCode = resultType.GetTypeCode();
                            // For these three result type codes, the text format comes from the
                            // DateTimeFormat setting, which defaults to the same pattern the other
                            // types use.
                            if (typeCode == 5 || typeCode == 6 || typeCode == 17)
                            {
                                SqlValue value = new SqlValue(typeCode, result, ProviderBootstrap.Settings.GetString(ConfigKey.DateTimeFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
                                return new ConstantValue(value);
                            }
                            else
                            {
                                SqlValue value = new SqlValue(typeCode, result, "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
                                return new ConstantValue(value);
                            }
                        }
                    }
                }
            }
            else if (expression is SubqueryExpression && currentPhase == QueryRewriter.RewritePhase.Criteria)
            {
                SubqueryExpression subquery = (SubqueryExpression)expression;
                SourceNode2 query = subquery.GetQuery();
                if (query != null)
                {
                    SqlDialect2 dialect = SqlDialect2.CreateDefault(); dialect.ApplyTableReference(query);
                    string value = dialect.GetStatement();
                    // A new statement is built from the default dialect's SQL for the subquery and
                    // executed with no arguments. Its rows are not read, only checked for at least
                    // one.
                    StatementBase statement = new CommandFactory().CreateStatement(connection, 1, value);
                    IRecordCursor cursor = statement.Execute(null);
                    // The cursor is closed and the statement released whether or not MoveNext
                    // throws.
                    try
                    {
                        if (cursor.MoveNext()) { return new ConstantValue(ValueKind.Boolean, "true"); }
                        else { return new ConstantValue(ValueKind.Boolean, "false"); }
                    }
                    finally { cursor.Close(); statement.Release(); }
                }
            }
            return base.RewriteExpression(expression);
        }

        /// <summary>
        /// In the criteria phase, a named item wrapping a function call is rebuilt around the
        /// rewritten call with the same table name, name and alias. Everything else goes to the
        /// base rewrite.
        /// </summary>
        protected override ColumnExpression RewriteFromItem(ColumnExpression item)
        {
            if (currentPhase == QueryRewriter.RewritePhase.Criteria && item is NameExpression)
            {
                NameExpression nameExpression = (NameExpression)item;
                AliasName inner = nameExpression.GetExpression();
                if (inner != null && (inner is ColumnExpression2))
                { return new NameExpression(nameExpression.GetTableName(), nameExpression.GetName(), nameExpression.GetAlias(), this.RewriteExpression(inner)); }
            }
            return base.RewriteFromItem(item);
        }

        /// <summary>
        /// Returns true for an empty list, and null entries count as constant. Each nested call
        /// must itself have only constant arguments. For f(1, g('a')) the result is true; for f(1,
        /// g(col)) it is false once the inner list fails.
        /// </summary>
        private static bool AreArgumentsConstant(ExpressionList<AliasName> arguments)
        {
            bool valid = true;
            {
                ExpressionEnumerator<AliasName> items = arguments.Iterate();
                while (items.MoveNext())
                {
                    AliasName item = items.Current;
                    if (item is ColumnExpression2)
                    { 
                        valid = AreArgumentsConstant(((ColumnExpression2)(item)).GetArguments());
                        if (valid) { continue; }
                        else {break;}
                    }
                    else if (!(item == null || item.IsLiteral())) { valid = false; break;}             
                }
            }
            return valid;
        }
        
        /// <summary>
        /// Positioning calls always return false and all counts are zero, so an evaluator sees a
        /// result with nothing in it.
        /// </summary>
        private sealed class EmptyResultSet : IRecordCursor
            {
                public bool MovePrevious()
                {
                    return false;
                }
                public bool MoveNext()
                {
                    return false;
                }
                public bool MoveAbsolute(int position)
                {
                    return false;
                }
                public void Close() { }
                public ColumnInfo[] GetColumns()
                {
                    ColumnInfo[] result = new ColumnInfo[0]; return result;
                }
                public Object GetValue(int column)
                {
                    throw ErrorFactory.Create("PreEvalResultSet", "Feature is not supported.", new Object[0]);
                }
                public Object GetTypedValue(int column, int type)
                {
                    throw ErrorFactory.Create("PreEvalResultSet", "Feature is not supported.", new Object[0]);
                }
                public int GetColumnCount()
                {
                    int count = 0;
                    return count;
                }
                public int GetResultIndex()
                {
                    int resultIndex = 0;
                    return resultIndex;
                }
                public void SetOptions(CursorState options) { }
            }
    }
}
