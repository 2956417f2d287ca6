/*
 * Translates a parsed statement into a REST resource path, a query string and a set of values for
 * a request body. ParseStatement branches on the statement's type. Selects get an orderBy and a
 * query string, and inserts and updates split their values. Updates and deletes parse their
 * criteria, and every accepted type ends in BuildResourcePath. Clauses on path-parameter columns
 * collect in filters and fill the href; other values go to deferredFilters. SetTableMetadata and
 * SetTable must be called before ParseStatement.
 */
using System;

namespace App.Keyed
{
    internal class QueryBuilder
    {
        /// <summary>
        /// A column with the value to send, used both for path parameters and for body values.
        /// </summary>
        public sealed class FilterClause
        {
            public ColumnInfo Column = null;
            public string Value = "";

            public FilterClause()
            { }
        }

        /// <summary>
        /// COLUMN marks an operand that names a column. ParseCriteria needs exactly one side of a
        /// comparison to be COLUMN; NONE is the starting kind of every OperandInfo.
        /// </summary>
        internal enum OperandKind
        {
            STRING = 0,
            INTEGER = 1,
            BOOLEAN = 2,
            COLUMN = 4,
            NULL = 6,
            NONE = 7
        }

        public void SetTableMetadata(ColumnSet schema)
        {
            tableMetadata = schema;
        }

        public void SetTable(ColumnInfo2 props)
        {
            table = props;
        }

        public string GetResourcePath()
        {
            return resourcePath;
        }

        public string GetQueryString()
        {
            return queryString;
        }

        public ParameterList<FilterClause> GetFilters()
        {
            return filters;
        }

        public ParameterList<FilterClause> GetDeferredFilters()
        {
            return deferredFilters;
        }

        public bool IsPathConsumed()
        {
            return pathConsumed;
        }

        // loads up the command
        public void ParseStatement(Statement query)
        {
            if (query is StatementSource)
            {
                // orderBy is computed before the query string because BuildQueryString appends it.
                orderBy = GetOrderBy((StatementSource)query);
                queryString = BuildQueryString((CursorSelectStatement)query);
                resourcePath = BuildResourcePath(query.Y(), cnW.SELECT);
            }
            else if (query is DmlBuilder)
            {
                // Values are split before BuildResourcePath runs, so path-parameter values are
                // already in filters when the path is built.
                deferredFilters = ParseValues(query.Uf());
                resourcePath = BuildResourcePath(query.Y(), cnW.INSERT);
            }
            else if (query is cno)
            {
                // The criteria are parsed into a dictionary that is then discarded. Only
                // path-parameter conditions, which land in filters, have an effect, since this
                // request has no query string.
                ParseCriteria(query.Ux(), new ConnectionDictionary());
                deferredFilters = ParseValues(query.Uf());
                resourcePath = BuildResourcePath(query.Y(), cnW.UPDATE);
            }
            else if (query is caZ)
            {
                ParseCriteria(query.Ux(), new ConnectionDictionary());
                resourcePath = BuildResourcePath(query.Y(), cnW.DELETE);
            }
            else
            {

                // Any other statement type is rejected.
                throw ErrorMessages.CreateException("500", "Invalid statement type.");
            }


        }


        private ParameterList<FilterClause> ParseValues(
            ExpressionList<Expression> exprs)
        {
            ParameterList<FilterClause> rvWhere = new ParameterList<FilterClause>();

            ExpressionEnumerator<Expression> valuesEnumerator = exprs.W();

            try
            {
                while (valuesEnumerator.MoveNext())
                {
                    Expression op = valuesEnumerator.Current;
                    // The cast expects each value expression to give an IdentifierExpression; any
                    // other expression type makes it throw.
                    QueryBuilder.OperandInfo param = ParseLiteral((IdentifierExpression)(op.UB()));
                    // Values for which StringSplitter.lt is true are dropped here, so they reach
                    // neither the path nor the body.
                    if (!StringSplitter.lt(param.Name))
                    {
                        FilterClause valuesParam = new FilterClause();
                        valuesParam.Column = tableMetadata.p(op.b());
                        // Column type code 5 values are passed through DateFormatter and rewritten
                        // with DateTimeFormat before being stored.
                        if (valuesParam.Column.m() == 5)
                        {
                            dateFormatter = DateFormatter.W(param.Name);
                            param.Name = dateFormatter.A(OperationBase.DateTimeFormat);
                        }

                        valuesParam.Value = param.Name;
                        // A value on a column annotated as a path parameter goes to filters for
                        // the URL. Every other value is returned for the request body.
                        if (StringSplitter.R(valuesParam.Column.u(OperationBase.PathParameterAnnotation), false) && !filters.Contains(valuesParam))
                        {
                            filters.Add(valuesParam);
                        }
                        else
                        {
                            rvWhere.Add(valuesParam);
                        }
                    }
                }
            }
            finally { if (valuesEnumerator != null) ((IDisposable)valuesEnumerator).Dispose(); }
            return rvWhere;
        }

        /// <summary>
        /// Conditions collected by ParseCriteria are written first, then limit, then orderBy. Each
        /// piece's joiner depends on whether output.W() is 0: conditions take "q=" or ";", while
        /// limit and orderBy take a bare name or a leading "&amp;".
        /// </summary>
        private string BuildQueryString(CursorSelectStatement query)
        {
            TextBuilder output = new TextBuilder();
            ConnectionDictionary criteria = new ConnectionDictionary();

            if (query.Ux() != null)
            {
                ParseCriteria(query.Ux(), criteria);
            }

            KeyCursor cursor = criteria.T();
            while (cursor.dG())
            {
                output.eL(output.W() == 0 ? "q=" + criteria.X(cursor.dy()) : ";" + criteria.X(cursor.dy()));
            }

            int limit = query.T();
            // The limit is added only when it is greater than zero.
            if (limit > 0)
            {
                output.eL(output.W() == 0 ? "limit=" + limit : "&limit=" + limit);
            }

            if (!StringSplitter.lt(orderBy))
            {
                output.eL(output.W() == 0 ? "orderBy=" + orderBy : "&orderBy=" + orderBy);
            }

            return output.ToString();
        }

        /// <summary>
        /// Builds "name:direction" pairs joined by commas, such as "a:asc,b:desc", with asc chosen
        /// when item.g() is 0. Sort items that are not columns are skipped.
        /// </summary>
        private string GetOrderBy(StatementSource query)
        {
            string sort = "";

            ExpressionEnumerator<IndexDefinition> orderEnumerator = query.MP().W();

            try
            {
                while (orderEnumerator.MoveNext())
                {
                    IndexDefinition item = orderEnumerator.Current;
                    if (item.u() is ColumnAssignment)
                    {
                        ColumnAssignment columnExpr = (ColumnAssignment)item.u();
                        ColumnInfo token = null;
                        try
                        {
                            // A lookup failure is ignored, so a column the metadata cannot resolve
                            // is simply left out of the sort.
                            token = tableMetadata.p(columnExpr.b());
                        }
                        catch (ConnectorException)
                        {
                        }

                        if (token != null)
                        {
                            string name = token.j();
                            string direction = item.g() == 0 ? "asc" : "desc";
                            sort += sort.Length == 0 ? name + ":" + direction : "," + name + ":" + direction;
                        }
                    }
                }
            }
            finally { if (orderEnumerator != null) ((IDisposable)orderEnumerator).Dispose(); }
            return sort;
        }

        /// <summary>
        /// Walks the criteria tree, keeping comparisons that can be sent to the service. Each kept
        /// comparison on a path-parameter column becomes a filters clause. Any other kept
        /// comparison becomes a "name operator value" entry in the values dictionary, keyed by the
        /// column's name.
        /// </summary>
        private void ParseCriteria(ExecutionResult criteria, ConnectionDictionary values)
        {
            if (criteria is FilterLogical)
            {
                FilterLogical logical = (FilterLogical)criteria;
                // Logical nodes other than AND are ignored together with everything under them, so
                // that condition is not sent at all.
                if (logical.n() == LogicalOperator.AND)
                {
                    ParseCriteria(logical.R(), values);
                    ParseCriteria(logical.q(), values);
                }
            }
            else if (criteria is FilterComparison)
            {
                FilterComparison comparison = (FilterComparison)criteria;
                CompareOperator op = comparison.R();
                // Comparisons with an operator outside the supported set are dropped.
                if (!IsSupportedOperator(op))
                {
                    return;
                }

                OperandInfo left = new OperandInfo();
                OperandInfo right = new OperandInfo();

                if (comparison.O() is ColumnAssignment)
                {
                    left = GetColumnOperand((ColumnAssignment)comparison.O());
                }
                else if (comparison.O() is IdentifierExpression)
                {
                    left = ParseLiteral((IdentifierExpression)comparison.O());
                }

                if (comparison.b() is ColumnAssignment)
                {
                    right = GetColumnOperand((ColumnAssignment)comparison.b());
                }
                else if (comparison.b() is IdentifierExpression)
                {
                    right = ParseLiteral((IdentifierExpression)comparison.b());
                }

                OperandInfo column = null;
                OperandInfo literal = null;
                // Exactly one side must be a column: column-to-column and literal-to-literal
                // comparisons are dropped.
                if (left.Kind == OperandKind.COLUMN)
                {
                    if (right.Kind == OperandKind.COLUMN)
                    {
                        return;
                    }
                    column = left;
                    literal = right;
                }
                else
                {
                    if (right.Kind != OperandKind.COLUMN)
                    {
                        return;
                    }
                    column = right;
                    literal = left;
                }

                // The condition is dropped when StringSplitter.lt is true for the literal's text.
                if (StringSplitter.lt(literal.Name))
                {
                    return;
                }

                // Columns that are not found or not annotated queryable are left out of the
                // request.
                if (column.Column == null || !StringSplitter.R(column.Column.u(OperationBase.QueryableAnnotation), false))
                {
                    return;
                }

                if (StringSplitter.R(column.Column.u(OperationBase.PathParameterAnnotation), false))
                {
                    FilterClause clause = new FilterClause();
                    clause.Value = literal.Name;
                    clause.Column = column.Column;
                    filters.Add(clause);
                }
                else
                {
                    // When the literal was on the left, as in 5 < Revenue, the operator is
                    // mirrored so the condition reads Revenue > 5.
                    op = AdjustOperator(left, op);
                    string name = column.Name;
                    string symbol = GetOperatorSymbol(op);
                    string value = literal.Name;
                    int dataType = column.Column.m();

                    // Values on columns with type code 6 or 5 are rewritten with DateTimeFormat.
                    if (dataType == 6 || dataType == 5)
                    {
                        dateFormatter = DateFormatter.W(value);
                        value = dateFormatter.A(OperationBase.DateTimeFormat);
                    }

                    string existing = (string)values.h(name, StringSplitter.lM(name + symbol + value));
                    // For type codes other than 6 and 5, a non-null result from values.h gets "
                    // and " plus the new operator and value appended, and is stored back under the
                    // same name.
                    if (existing != null)
                    {
                        if (dataType != 6 && dataType != 5)
                        {
                            existing += StringSplitter.lM(" and " + symbol + value);
                        }
                        values.h(name, existing);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the table's href annotation and fills it from filters in order. The first
        /// clause whose column's AU() is true is appended as a trailing path segment. Every other
        /// clause replaces its "{name}" placeholder. Values are percent-encoded with
        /// Uri.EscapeDataString, and a null value becomes an empty string.
        /// </summary>
        private String BuildResourcePath(String tableName, cnW statementKind)
        {
            resourcePath = table.R(OperationBase.HrefAnnotation);

            using (ItemEnumerator<FilterClause> e = filters.g())
            {
                while (e.MoveNext())
                {
                    FilterClause param = e.Current;
                    if (!pathConsumed && param.Column.AU())
                    {
                        resourcePath = resourcePath + "/" + Uri.EscapeDataString(param.Value ?? "");
                        // Only one trailing segment is ever appended. SelectOperation reads this
                        // flag to decide where the rows sit in the reply.
                        pathConsumed = true;
                    }
                    else
                    {
                        resourcePath = resourcePath.Replace("{" + param.Column.j() + "}", Uri.EscapeDataString(param.Value ?? ""));
                    }
                }
            }

            // Any placeholder left after substitution makes the method throw a "Column {0} is
            // required" error built from the names still in braces.
            if (resourcePath.IndexOf("{") != -1 && resourcePath.IndexOf("}") != -1)
            {
                TextBuilder missingParams = new TextBuilder();
                while (resourcePath.IndexOf("{") != -1)
                {
                    String parameter = TextComparer.Y(resourcePath, resourcePath.IndexOf('{') + 1, resourcePath.IndexOf('}'));
                    missingParams.eL((missingParams.W() == 0) ? "'" + parameter + "'" : ",'" + parameter + "'");
                    resourcePath = resourcePath.Replace("{" + parameter + "}", "");
                }
                throw ErrorMessages.CreateException("500", "Column {0} is required", missingParams.ToString());
            }
            return resourcePath;
        }


        private CompareOperator AdjustOperator(
            OperandInfo a,
            CompareOperator c
            )
        {


            // Mirroring is needed only when the left operand is not the column.
            if (a.Kind == OperandKind.COLUMN)
            {
                return c;
            }

            if (c == CompareOperator.GREATERTHAN)
            {
                return CompareOperator.LESSTHAN;
            }

            if (c == CompareOperator.LESSTHAN)
            {
                return CompareOperator.GREATERTHAN;
            }

            if (c == CompareOperator.GREATERTHANOREQUALTO)
            {
                return CompareOperator.LESSTHANOREQUALTO;
            }

            if (c == CompareOperator.LESSTHANOREQUALTO)
            {
                return CompareOperator.GREATERTHANOREQUALTO;
            }

            // Equality, inequality and CONTAINS read the same either way round, so they are
            // returned unchanged.
            return c;

        }


        /// <summary>
        /// Only these seven operators are translated; ParseCriteria drops a comparison that uses
        /// any other.
        /// </summary>
        private bool IsSupportedOperator(CompareOperator op)
        {
            return (op == CompareOperator.GREATERTHAN ||
                op == CompareOperator.LESSTHAN ||
                op == CompareOperator.GREATERTHANOREQUALTO ||
                op == CompareOperator.LESSTHANOREQUALTO ||
                op == CompareOperator.EQUALTO ||
                op == CompareOperator.NOTEQUALTO ||
                op == CompareOperator.CONTAINS);
        }

        private OperandInfo GetColumnOperand(ColumnAssignment columnExpr)
        {
            OperandInfo param = new OperandInfo();
            // Kind is COLUMN even when the column is not found. Column then stays null, and
            // ParseCriteria drops the comparison at its null check.
            param.Kind = OperandKind.COLUMN;
            ColumnInfo token = FindColumn(columnExpr.b());

            if (token != null)
            {
                param.Column = token;
                // The name sent is the column's "other:internalcolumnname" value; when
                // StringSplitter.lt is true for that value, token.j() is used instead.
                String col = token.u("other:internalcolumnname");

                if (StringSplitter.lt(col))
                {
                    col = token.j();
                }

                param.Name = col;
            }
            return param;
        }

        private QueryBuilder.OperandInfo ParseLiteral(
            IdentifierExpression constExpr
        )
        {
            QueryBuilder.OperandInfo param = new QueryBuilder.OperandInfo();
            TypedLiteral constantExpression = constExpr.Ua();
             


            // is the value a string.
            if (constantExpression.A() == LiteralType.STRING)
            {
                param.Kind = QueryBuilder.OperandKind.STRING;
            }
            else if (constantExpression.A() == LiteralType.INT)
            {
                param.Kind = QueryBuilder.OperandKind.INTEGER;
            }
            else if (constantExpression.A() == LiteralType.BOOLEAN)
            {
                param.Kind = QueryBuilder.OperandKind.BOOLEAN;
            }

            // Kind follows the literal type, and any type not listed keeps the starting NONE kind.
            param.Name = constantExpression.R(null);


            // A NONE literal becomes NULL with a null Name, overriding the value read just above.
            if (constantExpression.A() == LiteralType.NONE)
            {
                param.Kind = QueryBuilder.OperandKind.NULL;
                param.Name = null;
            }

            return param;
        }

        private String GetOperatorSymbol(CompareOperator linkExpr)
        {
            if (CompareOperator.EQUALTO == linkExpr)
            {
                return "=";
            }

            if (CompareOperator.GREATERTHANOREQUALTO == linkExpr)
            {
                return ">=";
            }

            if (CompareOperator.GREATERTHAN == linkExpr)
            {
                return ">";
            }

            if (CompareOperator.LESSTHANOREQUALTO == linkExpr)
            {
                return "<=";
            }

            if (CompareOperator.LESSTHAN == linkExpr)
            {
                return "<";
            }

            if (CompareOperator.NOTEQUALTO == linkExpr)
            {
                return "!=";
            }

            if (CompareOperator.CONTAINS == linkExpr)
            {
                // CONTAINS maps to " LIKE " with its spaces, so it stands apart from the column
                // name and the value.
                return " LIKE ";
            }
            // Unreachable from ParseCriteria, which checks IsSupportedOperator first.
            return null;
        }

        private ColumnInfo FindColumn(String name)
        {
            ColumnInfo token = null;

      
            // Returns null when there is no metadata or when tableMetadata.W() is true.
            if (tableMetadata != null && !tableMetadata.W())
            {
                token = tableMetadata.p(name);
 
            }
  
            return token;

        }


        private DateFormatter dateFormatter = new DateFormatter();
        private string orderBy = "";
        private ColumnSet tableMetadata = null;

        private string queryString = "";
        /// <summary>
        /// filters collect path-parameter clauses from both criteria and values. BuildResourcePath
        /// and SelectOperation.HandleResponse read them, while deferredFilters hold the values for
        /// the request body.
        /// </summary>
        private ParameterList<FilterClause> filters = new ParameterList<FilterClause>();
        private ParameterList<FilterClause> deferredFilters = new ParameterList<FilterClause>();

        private ColumnInfo2 table = null;
        private string resourcePath = "";
        private bool pathConsumed = false;

        /// <summary>
        /// One side of a comparison: Name holds the column name or the literal text, and Column is
        /// set only for a resolved column.
        /// </summary>
        internal sealed class OperandInfo
        {
            public String Name = "";
            public OperandKind Kind = OperandKind.NONE;
            public ColumnInfo Column = null;
        }
    }
}
