/*
 * SQL Server adapter. For a QueryBlock, RenderCommand first expands all columns and runs the
 * nested SqlServerTreeRewriter, then BuildRowNumberPagingSql emits plain SQL or a ROW_NUMBER
 * paging wrapper. The rewriter swaps CHARINDEX arguments, turns search comparisons into CONTAINS
 * and converts some constants through MapParameterType and ConvertParameterValue, the pair that
 * maps booleans to 1 and 0 and checks dates against MinDateValue and MaxDateValue. The rest
 * supplies bracket quoting, type strings, sp_rename and a MERGE-based bulk update.
 */
namespace QueryEngine {
    using System;
    using System.Data;
    using System.Text;


    internal class SqlServerDialect2 : DataProviderBase
    {
        /// <summary>
        /// One SqlServerDialect shared by every instance and by each subclass that keeps this
        /// GetSqlDialectOptions.
        /// </summary>
        private static SqlDialect2 SQL_OPERATOR = new SqlServerDialect();
        /// <summary>
        /// Bounds ConvertParameterValue checks Date, DateTime and DateTimeOffset parameters
        /// against; only values strictly earlier than MinDateValue or later than MaxDateValue are
        /// out of range, so both bounds are accepted.
        /// </summary>
        public static DateTime MaxDateValue = new DateTime(9999, 12, 31, 23, 59, 59, 0);
        public static DateTime MinDateValue = new DateTime(1753, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Walks a query tree and returns replacement nodes; it keeps the adapter so constants are
        /// converted by the same MapParameterType and ConvertParameterValue as parameters.
        /// </summary>
        internal sealed class SqlServerTreeRewriter : SqlTreeRewriter
        {
            private DataProviderBase dialect;
            public SqlServerTreeRewriter(DataProviderBase dialect)
            {
                this.dialect = dialect;
            }

            /// <summary>
            /// A function whose name passes StringUtil.Ql against charindex has its first two
            /// arguments swapped in the list from GetArguments before a new RoutineReference is
            /// built, so CHARINDEX(x, y) becomes CHARINDEX(y, x); indexes 0 and 1 are read, so at
            /// least two arguments are expected. Anything else is returned unchanged without
            /// calling the base.
            /// </summary>
            protected override ColumnBase Rewrite(ColumnBase expression)
            {
                var translated = expression;

				if (expression is RoutineReference)
                {
                    RoutineReference function = (RoutineReference)expression;
                    String functionName = function.h();

                    // In SQLServer, CHARINDEX function is to search index of substr.
                    // So, position of substr and str argements must be reversed.
                    if (StringUtil.Ql(functionName, "charindex"))
                    {
                        ColumnList<ExpressionBase> args = function.GetArguments();

                        ExpressionBase searchExpr = args.t(0);
                        ExpressionBase sourceExpr = args.t(1);
                        args.J(0, sourceExpr);
                        args.J(1, searchExpr);

                        translated = new RoutineReference(function.h(), function.n(), args);
                    }

                }

                return translated;
            }

            /// <summary>
            /// Only LeafExpression nodes are offered to RewriteComparison; when it returns null or
            /// the same instance, the node goes on to base.Rewrite.
            /// </summary>
            protected override Expression Rewrite(Expression expression)
            {
                Expression translated = null;

                if (expression is LeafExpression)
                {
                    translated = RewriteComparison((LeafExpression)expression);
                }

                if (translated != null && !ReferenceEquals(translated, expression))
                {
                    return translated;
                }

                return base.Rewrite(expression);
            }

            /// <summary>
            /// Acts only on a ColumnRef where bQ() is true and J() is false. X() goes through
            /// ColumnBinder.xk and MapParameterType; only when that result equals
            /// ColumnBinder.xk(11) and X() is 3 is p(false) passed to ConvertParameterValue under
            /// the unmapped type and wrapped in a new ColumnRef with the mapped type code.
            /// Everything else goes to the base method.
            /// </summary>
            protected override ExpressionBase Rewrite(ExpressionBase expression)
            {
                if (expression is ColumnRef)
                {
                    ColumnRef constant = (ColumnRef)expression;

                    if (constant.bQ() && !constant.J())
                    {
                        object convertValue = null;
                        ColumnMeta tuple = constant.be();
                        DbType argsType = this.dialect.MapParameterType(ColumnBinder.xk(tuple.X()));
                        if ((argsType == ColumnBinder.xk(11)) && (tuple.X() == 3))
                        {
                            convertValue = tuple.p(false);
                            convertValue = this.dialect.ConvertParameterValue(convertValue, ColumnBinder.xk(tuple.X()));

                            return new ColumnRef(new ColumnMeta((int)argsType, convertValue, (ConnectionInfo)null));
                        }
                    }
                }

                return base.Rewrite(expression);
            }

            // In SQLServer, CONTAINS predicate must be two type
            // CONTAINS(col, 'cdt or dlo or aut')
            // CONTAINS((col1, col2), 'cdt or dlo or aut')
            // Below codes compensate above contrasting points.
            private RoutineReference RewriteSearch(RoutineReference function)
            {
                if (StringUtil.Ql(function.h(), "search"))
                {
                    if (function.HasExplicitName())
                    {
                        return new RoutineReference("CONTAINS", function.n(), splitArgs(function.GetArguments()), function.GetOptions());
                    }

                    return new RoutineReference("CONTAINS", splitArgs(function.GetArguments()), function.GetOptions());
                }

                return null;
            }

            /**
            * This function splits the argument list into two parts:
            * all arguments except the last one grouped together, and the last argument.
            */
            ColumnList<ExpressionBase> splitArgs(ColumnList<ExpressionBase> expr)
            {
                // Null and lists of two or fewer arguments come back unchanged; three arguments
                // (c1, c2, 'x') become two: an ExpressionList of c1 and c2, then 'x'. The input
                // list is only read, and a new list is returned.
                if (expr != null && expr.C() > 2)
                {
                    int backIndex = expr.C();
                    ExpressionBase[] frontExprs = new ExpressionBase[backIndex - 1];
                    for (int i = 0; i < backIndex - 1; i++)
                    {
                        frontExprs[i] = expr.t(i);
                    }
                    ColumnList<ExpressionBase> splitedExprs = new ColumnList<ExpressionBase>();
                    splitedExprs.Add(new ExpressionList(frontExprs));
                    splitedExprs.Add(expr.t(backIndex - 1));

                    return splitedExprs;
                }

                return expr;
            }

            /// <summary>
            /// Each side that is a RoutineReference goes through RewriteSearch, and a non-search
            /// function comes back null, which is why the branches below take unchanged operands
            /// from comparison.M() and L() rather than the locals. Every branch passes the right
            /// operand first and the left operand fourth, swapping in only rewritten sides. When
            /// the opposite side is a boolean constant the predicate becomes PREDICT TRUE and
            /// negate is set to the inverse of its p(false), which wraps the result in
            /// ConditionWrapper.
            /// </summary>
            private Expression RewriteComparison(LeafExpression comparison)
            {
                ExpressionBase leftExpr = comparison.M();
                ExpressionBase rightExpr = comparison.L();
                bool leftRewritten = false;
                bool rightRewritten = false;
                bool negate = false;
                String predicateString = comparison.u();

                if (leftExpr is RoutineReference)
                {
                    leftExpr = RewriteSearch((RoutineReference)leftExpr);
                    leftRewritten = leftExpr != null;
                    if (leftRewritten && rightExpr is ColumnRef)
                    {
                        ColumnMeta value = rightExpr.be();
                        if (value.n() == ValueKind.Boolean)
                        {
                            predicateString = "PREDICT TRUE";
                            negate = !value.p(false);
                        }
                    }
                }

                if (rightExpr is RoutineReference)
                {
                    rightExpr = RewriteSearch((RoutineReference)rightExpr);
                    rightRewritten = rightExpr != null;
                    if (rightRewritten && leftExpr is ColumnRef)
                    {
                        ColumnMeta value = leftExpr.be();
                        if (value.n() == ValueKind.Boolean)
                        {
                            predicateString = "PREDICT TRUE";
                            negate = !value.p(false);
                        }
                    }
                }

                Expression translated = null;
                if (leftRewritten && rightRewritten)
                {
                    translated = new LeafExpression(rightExpr, comparison.g(), predicateString, leftExpr, comparison.h());
                }
                else if (leftRewritten)
                {
                    translated = new LeafExpression(comparison.L(), comparison.g(), predicateString, leftExpr, comparison.h());
                }
                else if (rightRewritten)
                {
                    translated = new LeafExpression(rightExpr, comparison.g(), predicateString, comparison.M(), comparison.h());
                }

                if (negate && translated != null)
                {
                    return new ConditionWrapper(translated);
                }
                if (negate)
                {
                    return new ConditionWrapper(comparison);
                }
                if (translated != null)
                {
                    return translated;
                }

                return comparison;
            }
        }


        /**
        * <code>GetAutoIncrementSyntax</code> returns the String expression which represents system column to identify record
        *
        * @return String
        **/
        public override String GetAutoIncrementSyntax()
        {
            return " INT IDENTITY(1,1) Primary Key ";
        }

        public override SqlDialect2 GetSqlDialectOptions() {
            return SQL_OPERATOR;
        }

        public override String GetQuotedIdentifier()
        {
            return "date";
        }

        public override String GetIdentifierQuote()
        {
            return "datetime";
        }

        public override String GetConnectionKeyword()
        {
            return "float";
        }

        public override String GetPrimaryKeyPrefix()
        {
            return "bigint";
        }

        /**
         * <code>GetMaxPrecision</code> gives maximum number of Numeric Precision
         *
         * @return int
         */
        protected internal override int GetMaxPrecision()
        {
            return 38;
        }

        public override String GetDefaultDecimalScale()
        {
            return "time";
        }

        public override String GetDefaultSchemaName()
        {
            return "int";
        }

        public override String GetDriverClassName()
        {
            return "tinyint";
        }

        public override String GetDatabaseTypeName()
        {
            return "bit";
        }

        public override String GetCatalogSeparator()
        {
            return "nvarchar(max)";
        }

        /// <summary>
        /// isClob or a size up to 4000 gives nvarchar(size), otherwise nvarchar(max): 4000 gives
        /// nvarchar(4000), 4001 without isClob gives nvarchar(max), and 8000 with isClob gives
        /// nvarchar(8000).
        /// </summary>
        public override String FormatConstant(bool isClob, int size)
        {
            return (isClob || size <= 4000) ? ("nvarchar(" + size + ")") : "nvarchar(max)";
        }

        public override String GetDefaultConnectionName()
        {
            return "System.Data.SqlClient";
        }

        public override bool SupportsIdentityInsert()
        {
            return false;
        }

        public override bool SupportsQuotedNames()
        {
            return true;
        }

        public override bool SupportsNamedParameters()
        {
            return false;
        }

        public override String GetQuoteFormat()
        {
            return "[{0}]";
        }

        protected internal override DataProviderBase ResolveAdapter()
        {
            return new SqlServerDialect2();
        }

        /// <summary>
        /// Boolean parameters are sent as Int32, matching ConvertParameterValue, which turns a
        /// Boolean value into 1 or 0; every other type passes through.
        /// </summary>
        public override DbType MapParameterType(DbType type) {
            switch (type) {
                case DbType.Boolean:
                    return DbType.Int32;
                default:
                    return type;
            }
        }

        /// <summary>
        /// Only Date, DateTime, DateTimeOffset and Boolean can change the value. A DateTime outside
        /// MinDateValue and MaxDateValue becomes null when IsConnected() is true and otherwise
        /// raises what ErrorFactory.q returns; in-range values and non-DateTime objects under a
        /// date type return as given. A Boolean under DbType.Boolean becomes 1 or 0.
        /// </summary>
        public override Object ConvertParameterValue(Object value, DbType type) {
            Object newObj = value;

            switch (type) {
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTimeOffset: {
                        if (value is DateTime) {
                            DateTime dt = (DateTime)value;

                            if ((dt > MaxDateValue) || (dt < MinDateValue)) {
                                if (IsConnected())
                                    return null;
                                else
                                    throw ErrorFactory.q("SqlException", "Value [{0}] does not fall within the expected range,", new object[] { value.ToString() });
                            }
                        } break;
                    }
                case DbType.Boolean:
                    if (value is Boolean) {
                        newObj = ((Boolean)value) ? 1 : 0;
                    } break;
                case DbType.Currency:
                    break;
            }

            return newObj;
        }

        /// <summary>
        /// Names are joined as given with a comma and no space, so (t1, t2) yields sp_rename t1,t2;
        /// any quoting must already be in the arguments.
        /// </summary>
        public override String BuildQualifiedName(String tableName, String newName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("sp_rename ");
            sb.Append(tableName);
            sb.Append(",");
            sb.Append(newName);

            return sb.ToString();
        }

        /// <summary>
        /// For a QueryBlock, all columns are expanded and the rewriter runs on select itself, so
        /// the paging step renders the rewritten tree; other statements skip both steps.
        /// </summary>
        public override String RenderCommand(SqlText select)
        {
            if (select.B() != null && select.B() is QueryBlock)
            {
                QueryOptionsBuilder options = new QueryOptionsBuilder();
                options.J(VisitKind.ExpandAllColumns, true);
                select.W(options.q(), null);

                SqlServerTreeRewriter rewriter = new SqlServerTreeRewriter(this);
                rewriter.ProcessQuery(select);
            }

            return BuildRowNumberPagingSql(select, GetQuoteOptions(), GetSqlDialectOptions());
        }

        /// <summary>
        /// Paging applies only when limit exists and both Y() and C() are positive, and it needs at
        /// least one item in wG(), otherwise ErrorFactory3.q(403) is thrown. With C() = 10 and Y()
        /// = 5 the outer filter keeps RowNum &gt;= 11 AND RowNum &lt; 16, five rows, ordered by
        /// RowNum. Without paging the statement is rendered by MW as it stands.
        /// </summary>
        internal static String BuildRowNumberPagingSql(SqlText select, ReplacementTemplate identifierMetric, SqlDialect2 sqlOperator)
        {
            ColumnSource limit = select.Z();
            FormulaPrinter tokenRenderer = FormulaPrinter.M(sqlOperator);
            tokenRenderer.MM(identifierMetric);

            if (limit != null && limit.Y() > 0 && limit.C() > 0)
            {
                if (limit.wG().C() <= 0)
                {
                    throw ErrorFactory3.q(403);
                }

                int ubound = limit.C();
                int lbound = limit.Y();

                limit.Y(new ColumnRef(ValueKind.Integer, ((lbound + ubound).ToString())
                    ));
                limit.Y(new ColumnRef(ValueKind.Integer, ((lbound).ToString()
                    )));

                string whereCondition = "";
                if (!StringUtil.yv(tokenRenderer.Mv(limit.bx())))
                {
                    whereCondition = " WHERE " + tokenRenderer.Mv(limit.bx());
                }

                string renderedQueryString = "SELECT * FROM (SELECT ROW_NUMBER() OVER (" + RenderOverClause(limit, identifierMetric)
                    + ") AS RowNum, "
                    + tokenRenderer.MD(limit.bF())
                    + " FROM "
                    + limit.bs().q()
                    + (whereCondition) + ") AS RowConstrainedResult WHERE RowNum >= " + (ubound + 1)
                    + " AND RowNum < " + (ubound + lbound + 1) + " ORDER BY RowNum";

                return renderedQueryString;
            }

            return tokenRenderer.MW(select.B());
        }

        /// <summary>
        /// Builds ORDER BY from the wG() items in order, comma-separated, each rendered by the
        /// template's M and followed by " ASC " for Ascending or " DESC " for any other direction;
        /// items a ascending and b descending give ORDER BY &lt;a&gt; ASC ,&lt;b&gt; DESC.
        /// </summary>
        private static String RenderOverClause(ColumnSource limit, ReplacementTemplate im)
        {
            string result = "ORDER BY ";
            for (int i = 0; i < limit.wG().C(); i++)
            {
                result += (i == 0 ? "" : ",") + im.M(limit.wG().t(i).B()) + (limit.wG().t(i).M() == SortDirection.Ascending ? " ASC " : " DESC ");
            }

            return result;
        }

        /// <summary>
        /// Column i goes to the ON condition if i appears in joinKeyIndexes and to UPDATE SET
        /// otherwise, and every column goes to the INSERT list and the B. value list. Columns [id,
        /// name] with indexes [0] give MERGE t AS A USING s AS B ON (A.id=B.id) WHEN MATCHED THEN
        /// UPDATE SET A.name=B.name WHEN NOT MATCHED THEN INSERT (id,name) VALUES (B.id,B.name);
        /// with names shown before FormatIdentifier. When every column is a key, WHEN MATCHED is
        /// left out.
        /// </summary>
        public override String BuildBulkUpdate(String target, String source, TypedList<String> joinKeys, int[] joinKeyIndexes)
        {
            StringBuilder joinCondition = new StringBuilder();
            StringBuilder updateStatementElements = new StringBuilder();
            StringBuilder insertStatementElements = new StringBuilder();
            StringBuilder sourceElements = new StringBuilder();
            for (int i = 0; i < joinKeys.CountItems(); i++)
            {
                String element = joinKeys.GetAt(i);

                bool isJoinKey = false;
                for (int k = 0; k < joinKeyIndexes.Length; k++)
                {
                    if (joinKeyIndexes[k] == i)
                    {
                        isJoinKey = true;
                        if (joinCondition.Length > 0)
                        {
                            joinCondition.Append(" AND ");
                        }
                        joinCondition.Append("A.").Append(FormatIdentifier(element)).Append("=B.").Append(FormatIdentifier(element));
                    }
                }

                if (!isJoinKey)
                {
                    if (updateStatementElements.Length > 0)
                    {
                        updateStatementElements.Append(",");
                    }
                    updateStatementElements.Append("A.").Append(FormatIdentifier(element)).Append("=B.").Append(FormatIdentifier(element));
                }

                if (insertStatementElements.Length > 0)
                {
                    insertStatementElements.Append(",");
                }
                insertStatementElements.Append(FormatIdentifier(element));

                if (sourceElements.Length > 0)
                {
                    sourceElements.Append(",");
                }
                sourceElements.Append("B.").Append(FormatIdentifier(element));
            }

            String[] renderSegments = { "MERGE ", target, " AS A USING ", source, " AS B ON (", joinCondition.ToString(), ")",
                updateStatementElements.Length > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateStatementElements.ToString() : "",
                " WHEN NOT MATCHED THEN INSERT (",insertStatementElements.ToString(),") VALUES ("
                , sourceElements.ToString(),");" };

            return String.Concat(renderSegments);
        }

        public override String GetEscapeSequence()
        {
            return "10.0.0";
        }

        /// <summary>
        /// A ']' inside the name is doubled before the name is wrapped in brackets, so a]b becomes
        /// [a]]b]; names for which StringUtil.yv is true skip the check.
        /// </summary>
        public override String FormatQuotedName(String identifier)
        {
            if(!StringUtil.yv(identifier) && identifier.IndexOf(']') != -1){
                identifier = StringUtil.Fd(identifier, "]", "]]" /* escapes ']' */);
            }
            String un_named = string.Format(GetQuoteFormat(), identifier);
            return un_named;
        }
    }
}
