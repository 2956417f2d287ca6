/*
 * Walks a parsed statement and adapts it to the column types of the table in the current
 * QueryScope. Literal values that are compared with or assigned to columns are re-tagged as
 * timestamp, number, string or decimal, and some are wrapped in fromJson. Table qualifiers are
 * stripped, column names are translated through an optional ColumnMap, and constant columns become
 * uuid() calls. Process clears the column cache at the start of each pass; the first type check
 * then loads the column list from the data source and later checks reuse it. Two behaviour flags
 * are read from connection properties once, in the constructor.
 */
using System;

namespace ellalix
{
    internal sealed class CqlQueryRewriter : SqlVisitor
    {
        private readonly IDataSource dataSource;

        /// <summary>
        /// Optional; when null, column names are never translated.
        /// </summary>
        private readonly ColumnMap columnMap;

        /// <summary>
        /// When true, values for collection-typed columns are wrapped in a fromJson call instead of
        /// being re-tagged.
        /// </summary>
        private bool wrapJsonValues;

        /// <summary>
        /// When false, any constant column in the select list makes Rewrite throw.
        /// </summary>
        private bool allowConstantColumns;
        /// <summary>
        /// Column list for the current QueryScope table, fetched lazily by the first type check and
        /// shared by all of them until Process clears it.
        /// </summary>
        private ColumnInfo[] columns;

        public CqlQueryRewriter(IDataSource dataSource, ColumnMap columnMap)
        {
            this.dataSource = dataSource;
            this.columnMap = columnMap;
            // UseFromJson defaults to true when unset, and any exception while reading or parsing
            // it also leaves wrapping on.
            try
            {
                wrapJsonValues = Utils.ParseBool(this.dataSource.GetProperty(ConnectionProps.UseFromJson), true);
            }
            catch (Exception)
            {
                wrapJsonValues = true;
            }

            try
            {
                var supportEnhancedSql = Utils.ParseBool(this.dataSource.GetProperty(ConnectionProps.SupportEnhancedSql), true);
                var queryPassthrough = Utils.ParseBool(this.dataSource.GetProperty(ConnectionProps.QueryPassthrough), false);
                // Constant columns are refused only when enhanced SQL is off and passthrough is
                // on; for example SupportEnhancedSql=false with QueryPassthrough=true gives false,
                // while every other combination gives true.
                allowConstantColumns = supportEnhancedSql || !queryPassthrough; 
            }
            catch (Exception)
            {
                // A failure reading either property falls back to allowing constant columns.
                allowConstantColumns = true;
            }
        }

        /// <summary>
        /// Entry point for one statement: the column cache is cleared first so a rewriter reused
        /// across statements does not test against the previous table's columns, then the visitor
        /// result is returned as is.
        /// </summary>
        public bool Process(StatementHolder holder) 
        {
            columns = null;
            var result = base.Visit(holder.GetStatement());
            return result;
        }

        /// <summary>
        /// Re-tags the literal operands of a comparison whose left side is a column, choosing the
        /// tagging from the column's type: the timestamp check first, then data type code 6, then
        /// columns with a JSON function property, with only the first match applied. When the right
        /// side is a single value or a list, the condition is returned without passing it to
        /// base.Rewrite; other right sides, and conditions matching no type, fall through to the
        /// base visitor.
        /// </summary>
        protected override SqlCondition Rewrite(SqlCondition condition)
        {
            if (condition is ComparisonCondition)
            {
                var comparison = (ComparisonCondition) condition;
                if (comparison.GetLeft() is SqlColumn)
                {
                    var column = (SqlColumn) comparison.GetLeft();
                    if (this.IsTimestampColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        var right = comparison.GetRight();
                        if (right is SqlValue)
                        {
                            MarkAsTimestamp((SqlValue) comparison.GetRight());
                            return condition;
                        }

                        if (right is SqlExpressionList)
                        {
                            // Only SqlValue items in the list are re-tagged; other items are left
                            // unchanged.
                            foreach (var item in ((SqlExpressionList) right).GetItems())
                            {
                                if (item is SqlValue)
                                {
                                    MarkAsTimestamp((SqlValue) item);
                                }
                            }
                            return condition;
                        }
                    }
                    else if (IsDoubleColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (comparison.GetRight() is SqlValue)
                        {
                            var value = (SqlValue) comparison.GetRight();
                            MarkAsNumber(value);
                            return condition;
                        }

                        if (comparison.GetRight() is SqlExpressionList)
                        {
                            foreach (var item in ((SqlExpressionList) comparison.GetRight()).GetItems())
                            {
                                if (item is SqlValue)
                                {
                                    MarkAsNumber((SqlValue) item);
                                }
                            }
                            return condition;
                        }
                    }
                    else if (HasJsonFunction(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (comparison.GetRight() is SqlValue)
                        {
                            var value = (SqlValue) comparison.GetRight();
                            MarkAsString(value);
                            return condition;
                        }

                        if (comparison.GetRight() is SqlExpressionList)
                        {
                            foreach (var item in ((SqlExpressionList) comparison.GetRight()).GetItems())
                            {
                                if (item is SqlValue)
                                {
                                    MarkAsString((SqlValue) item);
                                }
                            }
                            return condition;
                        }
                    }
                }
            }
            else if (condition is UnaryCondition)
            {
                var unary = (UnaryCondition) condition;
                // IS NOT NULL conditions yield null instead of a rewritten condition; other unary
                // conditions go to the base visitor.
                if (unary.GetOperator() == UnaryOperator.IsNotNull)
                {
                    return null;
                }
            }

            return base.Rewrite(condition);
        }

        /// <summary>
        /// For column references carrying a value expression, re-tags or replaces that value
        /// according to the column type, checked in the order of the branches below
        /// (IsTimestampColumn, IsComputedColumn, HasJsonFunction, IsDecimalColumn, IsVarintColumn,
        /// IsDateTimeColumn, IsCollectionColumn) with only the first match applied. Every reference
        /// then loses its table qualifier and is renamed through the column map; star columns are
        /// kept, constant columns become uuid() calls and functions go to the base visitor.
        /// </summary>
        protected override SqlColumn Rewrite(SqlColumn column)
        {
            if (column is SqlColumnRef)
            {
                if (column.GetExpression() != null)
                {
                    if (this.IsTimestampColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (column.GetExpression() is SqlValue)
                        {
                            var value = (SqlValue) column.GetExpression();
                            MarkAsTimestamp(value);
                        }
                    }
                    else if (IsComputedColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (column.GetExpression() is SqlValue)
                        {
                            // The value is discarded and replaced by a literal made from the
                            // column's identifier parts joined with no separator; the new
                            // reference keeps only the name and this expression, and the early
                            // return skips the qualifier and map steps below.
                            string path = column.GetIdentifier().Join("");
                            SqlLiteral literal = new SqlLiteral(path);
                            SqlExpression expression = ExpressionFactory.Create(literal, (SqlStatement)new SelectStatement((ParseContext)null));
                            column = new SqlColumnRef(column.GetName(), expression);
                            return column;
                        }
                    }
                    else if (HasJsonFunction(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (column.GetExpression() is SqlValue)
                        {
                            var value = (SqlValue) column.GetExpression();
                            // String values are left alone; any other non-null kind is converted
                            // to a string from its formatted text.
                            if (value.GetValueInfo().GetKind() != ValueKind.String)
                            {
                                MarkAsString(value);
                            }
                        }
                    }
                    else if (IsDecimalColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (column.GetExpression() is SqlValue)
                        {
                            var value = (SqlValue) column.GetExpression();
                            ValueInfo info = value.GetValueInfo();
                            // Only a BigNumber value is re-tagged; any other value keeps its
                            // current tagging.
                            if (info.GetValue() is BigNumber)
                            {
                                MarkAsDecimal(value);
                            }
                        }
                    }
                    else if (IsVarintColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (column.GetExpression() is SqlValue)
                        {
                            var value = (SqlValue) column.GetExpression();
                            ValueInfo info = value.GetValueInfo();
                            // As in the decimal branch, only a BigNumber value is re-tagged.
                            if (info.GetValue() is BigNumber)
                            {
                                MarkAsVarint(value);
                            }
                        }
                    }
                    else if (IsDateTimeColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (column.GetExpression() is SqlValue)
                        {
                            var value = (SqlValue) column.GetExpression();
                            // A string value is kept as text; other non-null kinds get the
                            // timestamp tagging.
                            if (value.GetValueInfo().GetKind() != ValueKind.String)
                            {
                                MarkAsTimestamp(value);
                            }
                        }
                    }
                    else if (this.IsCollectionColumn(QueryScope.Current().GetSchema(), QueryScope.Current().GetTable(), column))
                    {
                        if (column.GetExpression() is SqlValue)
                        {
                            // With wrapping on, the reference is replaced by one whose expression
                            // is fromJson(value); with it off, the value is re-tagged the same way
                            // as a timestamp.
                            if (wrapJsonValues)
                            {
                                column = WrapInFromJson(column);
                            }
                            else
                            {
                                MarkAsTimestamp((SqlValue) column.GetExpression());
                            }
                        }
                    }
                }

                // The table qualifier is removed while any value or alias is kept.
                if (column.GetTable() != null)
                {
                    // The cast holds because this block runs only for SqlColumnRef inputs, and
                    // each earlier branch that replaces the column also builds a SqlColumnRef.
                    var reference = (SqlColumnRef) column;
                    // When a reference has both an expression and an alias, the expression is the
                    // one carried into the rebuilt node.
                    column = reference.GetExpression() != null ? new SqlColumnRef(reference.GetName(), reference.GetExpression())
                        : reference.HasAlias() ? new SqlColumnRef(reference.GetName(), reference.GetAlias()) : new SqlColumnRef(reference.GetName());
                }

                // Mapping looks up the name after the qualifier has been removed; with mapped
                // names "b" and "c" for "a", the reference is rebuilt as "b", while an empty
                // mapping keeps "a" but still rebuilds the node.
                if (this.columnMap != null && this.columnMap.GetNames().Contains(column.GetName()))
                {
                    string name = column.GetName();
                    object[] mappedNames = this.columnMap.GetMappedNames(name);
                    string mappedName = name;
                    if (mappedNames.Length > 0)
                    {
                        mappedName = mappedNames[0].ToString();
                    }
                    column = column.GetExpression() != null ? new SqlColumnRef(mappedName, column.GetExpression())
                        : column.HasAlias() ? new SqlColumnRef(mappedName, column.GetAlias()) : new SqlColumnRef(mappedName);
                }
            }
            else
            {
                if (column is SqlStarColumn)
                {
                    return column;
                }

                if (column is SqlConstantColumn)
                {
                    if (allowConstantColumns)
                    {
                        // The constant is replaced by a call to uuid() with no arguments that
                        // keeps the constant's alias.
                        column = new SqlFunction("uuid", column.GetAlias(), new NodeList<SqlExpression>());
                    }
                    else
                    {
                        throw new Exception("Constant columns are only supported when SupportEnahncedSql=true or QueryPassthrough=false");
                    }
                }
                else if (column is SqlFunction)
                {
                    return base.Rewrite(column);
                }
            }

            // Any other non-reference column kind is returned unchanged.
            return column;
        }

        /// <summary>
        /// Rebuilds each table node from just its schema and name, passing null as the first
        /// SqlTable.Create argument; a null table is returned as null.
        /// </summary>
        protected override SqlTable Rewrite(SqlTable table)
        {
            if (table != null)
            {
                string name = table.GetName();
                table = SqlTable.Create((string)null, table.GetSchema(), name).Build();
            }
            return table;
        }

        /// <summary>
        /// Each type check below follows the same pattern: load the cached column list if needed,
        /// find the first column whose name equals the given column's name ignoring case, and test
        /// its type; a name match with another type and no name match at all both give false.
        /// </summary>
        private bool IsTimestampColumn(string schema, string table, SqlColumn column) 
        {
            bool result = false;
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }
            // The accepted type names come from CqlTypes for codes 12 and 15; a match on either
            // name counts.
            string timestampType = CqlTypes.GetName(12);
            string dateType = CqlTypes.GetName(15);

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    if (Utils.EqualsIgnoreCase(timestampType, info.GetTypeName()) || Utils.EqualsIgnoreCase(dateType, info.GetTypeName()))
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        private bool IsDoubleColumn(string schema, string table, SqlColumn column)
        {
            bool result = false;
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    // Matches on the numeric data type code rather than the type name.
                    if (info.GetDataType() == 6)
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        private bool IsDateTimeColumn(string schema, string table, SqlColumn column)
        {
            bool result = false;
            // Seven data type codes are accepted directly, and a column whose type name equals the
            // CqlTypes name for code 14 also counts.
            string timeType = CqlTypes.GetName(14);
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    if (info.GetDataType() == 12 || info.GetDataType() == 11 || info.GetDataType() == 7 || info.GetDataType() == 8
                        || info.GetDataType() == 15 || info.GetDataType() == 14 || info.GetDataType() == 10)
                    {
                        result = true;
                    }
                    else if (Utils.EqualsIgnoreCase(timeType, info.GetTypeName()))
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        private bool IsDecimalColumn(string schema, string table, SqlColumn column)
        {
            bool result = false;
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    // Data type code 5 selects this branch; the caller then re-tags only BigNumber
                    // values.
                    if (info.GetDataType() == 5)
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        private bool IsVarintColumn(string schema, string table, SqlColumn column)
        {
            bool result = false;
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    // Data type code 17 selects this branch.
                    if (info.GetDataType() == 17)
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        private bool IsComputedColumn(string schema, string table, SqlColumn column)
        {
            bool result = false;
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }
            // Unlike IsDecimalColumn, this compares the type name, using the CqlTypes name for
            // code 5.
            string typeName = CqlTypes.GetName(5);

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    if (Utils.EqualsIgnoreCase(typeName, info.GetTypeName()))
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        private bool IsCollectionColumn(string schema, string table, SqlColumn column)
        {
            bool result = false;
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }
            // Five type names count as collection types; the comparison ignores case.
            string type32 = CqlTypes.GetName(32);
            string type34 = CqlTypes.GetName(34);
            string type33 = CqlTypes.GetName(33);
            string type49 = CqlTypes.GetName(49);
            string type48 = CqlTypes.GetName(48);

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    if (Utils.EqualsIgnoreCase(type32, info.GetTypeName()) || Utils.EqualsIgnoreCase(type49, info.GetTypeName())
                        || Utils.EqualsIgnoreCase(type33, info.GetTypeName()) || Utils.EqualsIgnoreCase(type34, info.GetTypeName())
                        || Utils.EqualsIgnoreCase(type48, info.GetTypeName()))
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        private bool HasJsonFunction(string schema, string table, SqlColumn column)
        {
            bool result = false;
            if (columns == null)
            {
                columns = dataSource.GetColumns(null, schema, table);
            }

            foreach (ColumnInfo info in columns)
            {
                if (Utils.EqualsIgnoreCase(info.GetName(), column.GetName()))
                {
                    // Any non-null value for the JsonFunction extended property qualifies,
                    // whatever its content.
                    if (info.GetExtendedProperty(ColumnProps.JsonFunction) != null)
                    {
                        result = true;
                    }
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts any value whose kind is not Number into a Number built from its formatted text,
        /// with a null format argument; a value already tagged Number is left as is.
        /// </summary>
        private static void MarkAsNumber(SqlValue value)
        {
          ValueInfo info = value.GetValueInfo();

          if (info.GetKind() != ValueKind.Number) {
            ValueInfo number = new ValueInfo(ValueKind.Number, info.Format(null));
            value.SetValueInfo(number);
          }
        }

        /// <summary>
        /// Replaces the value info of a non-null value with kind code 9, the same raw value and no
        /// format, so only the tagging changes; null values are left untouched.
        /// </summary>
        private static void MarkAsTimestamp(SqlValue value)
        {
          ValueInfo info = value.GetValueInfo();

          if (info.GetKind() != ValueKind.Null) {
            ValueInfo timestamp = new ValueInfo(9, info.GetValue(), (ValueFormat)null);
            value.SetValueInfo(timestamp);
          }
        }

        /// <summary>
        /// Returns a new reference named like the column whose expression is fromJson(value); a
        /// null value returns the original column object unchanged.
        /// </summary>
        private static SqlColumn WrapInFromJson(SqlColumn column)
        {
          SqlValue value = (SqlValue) column.GetExpression();
          ValueInfo info = value.GetValueInfo();
          SqlColumn result = column;

          if (info.GetKind() != ValueKind.Null) {
            NodeList<SqlExpression> arguments = new NodeList<SqlExpression>();
            arguments.Add(value);
            SqlFunction function = new SqlFunction("fromJson", arguments);
            result = new SqlColumnRef(column.GetName(), (SqlExpression)function);
          }
          return result;
        }

        /// <summary>
        /// Re-tags a non-null value as a String holding its text formatted with an empty format
        /// argument; null values stay as they are.
        /// </summary>
        private static void MarkAsString(SqlValue value)
        {
          ValueInfo info = value.GetValueInfo();

          if (info.GetKind() != ValueKind.Null) {
            ValueInfo text = new ValueInfo(ValueKind.String, info.Format(""));
            value.SetValueInfo(text);
          }
        }

        /// <summary>
        /// Re-tags a non-null value as a Number built from its text formatted with an empty format
        /// argument; MarkAsVarint does the same.
        /// </summary>
        private static void MarkAsDecimal(SqlValue value)
        {
          ValueInfo info = value.GetValueInfo();

          if (info.GetKind() != ValueKind.Null) {
            value.SetValueInfo(new ValueInfo(ValueKind.Number, info.Format("")));
          }
        }

        private static void MarkAsVarint(SqlValue value)
        {
          ValueInfo info = value.GetValueInfo();

          if (info.GetKind() != ValueKind.Null) {
            value.SetValueInfo(new ValueInfo(ValueKind.Number, info.Format("")));
          }
        }
    }
}
