/*
 * Runs a parsed UPDATE against the connection in one of three ways, picked by an update mode: 0
 * runs the statement directly, 1 stages rows in a batch session and applies them with one derived
 * UPDATE, and 2 issues one parameterised UPDATE per affected row. ValidateColumns checks
 * assignments and the WHERE clause and stores the mode, which ClassifyUpdateMode works out from
 * connection options, planner support and the WHERE shape. CreatePlan then runs a key query, built
 * by BuildTarget or ExecuteColumnAssignmentQuery, and hands its reader to the bulk or row-by-row
 * writer. The key query's column order is what the templates and WHERE builders depend on:
 * assignment source columns first, then key columns.
 */
using System;
using System.Data;
using System.Data.Common;

using Compression;

namespace Compression
{
    internal class UpdateStatementBuilder : StatementBase
    {
        /// <summary>
        /// Set to true by ClassifyUpdateMode when an assignment takes its value from another column
        /// (an EntityTypeMarker or DistinctSpec value). Once set, CreatePlan takes the
        /// assignment-query path and the keyed-WHERE shortcut is skipped.
        /// </summary>
        private bool hasColumnAssignments;

        /// <summary>
        /// Lazily filled cache of the primary key columns, loaded once by GetPrimaryKeyColumns and
        /// reused by ClassifyUpdateMode and BuildTarget.
        /// </summary>
        private IExpressionList<EntityProperty> primaryKeys;

        public UpdateStatementBuilder()
        {
            // BulkUpdate reads the connection string stored under this property and compares it
            // with "BULK" to decide whether a single staged row still goes through the batch path.
            this.modeProperty = ColumnKind.UpdateMode;
        }

        /// <summary>
        /// Dispatches on updateMode: 0 runs the statement as written, 1 uses the batch writers and
        /// 2 uses the row-by-row writers. The key or assignment reader opened here is always closed
        /// in the finally block, including when a writer throws. Every writer reads the reader to
        /// its end before it returns a result, so closing it afterwards loses no rows.
        /// </summary>
        protected internal override IResultReader CreatePlan()
        {
            IResultReader reader = null;
            // Mode 0 opens no key reader, so the finally block below has nothing to close on this
            // path.
            if (this.updateMode == 0)
            {
                return base.ExecuteDirect();
            }
            try
            {
                // With column-to-column assignments, the reader returns the source column values
                // followed by the key values. The plain key query returns only key values.
                if (this.hasColumnAssignments)
                {
                    reader = this.ExecuteColumnAssignmentQuery();
                    if (this.updateMode == 1)
                    {
                        return this.BulkUpdateWithAssignments(reader);
                    }
                    return this.UpdateAssignmentsRowByRow(reader, null);
                }
                // BuildTarget picks the cheapest form of key query that the WHERE clause allows.
                // See BuildTarget.
                reader = this.ExecuteKeyQuery();
                if (this.updateMode == 1)
                {
                    return this.BulkUpdate(reader);
                }
                return this.UpdateRowByRow(reader, null);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Pairs a parsed key-selecting query with the parameter set it must be run with. The
        /// parameter set may be the statement's own parameters or a subset bound for a subquery.
        /// </summary>
        internal sealed class UpdateTarget
        {
            private QueryOperation target;
            private SchemaContext keys;

            public UpdateTarget(QueryOperation target, SchemaContext keys)
            {
                this.target = target;
                this.keys = keys;
            }

            public QueryOperation GetTarget()
            {
                QueryOperation result = this.target;
                return result;
            }

            public SchemaContext GetKeys()
            {
                SchemaContext result = this.keys;
                return result;
            }
        }

        /// <summary>
        /// Name of the extended column property that marks a non-key column as allowed in the WHERE
        /// clause of a statement that can run directly. Any value that StringUtil.ParseBool reads
        /// as true enables it, and a missing value counts as false.
        /// </summary>
        public static string ValidInWhereFlag = "IsValidInWhere";

        protected internal override void ValidateStatement()
        {
            base.ValidateStatement();
            // Batched execution is refused only when the connection lacks the BatchUpdate feature
            // and the statement really contains an UPDATE.
            if (this.isBatch && !base.Connection.Supports(DriverFeature.BatchUpdate) && this.parsedStatement.GetUpdate() != null)
            {
                throw this.CreateNotSupportedException("UpdateStatement", "UPDATE");
            }
        }

        /// <summary>
        /// Runs the schema-based checks in order: prepare and resolve the table, resolve columns,
        /// validate assigned values, check the WHERE clause, then compute updateMode. Any step can
        /// throw, and that aborts the statement before execution.
        /// </summary>
        protected internal override void ValidateColumns()
        {
            // Offline connections skip every check, and updateMode is not computed on this path
            // either.
            if (base.Connection.IsOffline())
            {
                return;
            }
            // Prepare must run first, because IsUpdatable, ResolveTable and the column lookups
            // below rely on the parsed statement it sets up.
            this.Prepare();
            if (this.IsUpdatable())
            {
                base.Table = this.ResolveTable();
            }
            // Column resolution runs only against a static schema and only when checkColumns is
            // set. Dynamic schemas have no fixed column list to check against.
            if (!base.Connection.GetSchemaInfo().IsDynamic() && this.checkColumns)
            {
                this.ResolveColumns();
            }
            // Without a configured ColumnValidation list, the default is to check only read-only
            // columns. A non-empty list replaces that default entirely.
            string[] validations = base.Connection.GetStringArray(ColumnKind.ColumnValidation, new string[] { "ReadOnly" });
            if (!base.Connection.GetSchemaInfo().IsDynamic() && validations != null && validations.Length > 0)
            {
                this.EnsureColumnCache();
                ValidateColumnValues(base.Connection, this.parsedStatement.GetUpdate(), this.columnCache, validations);
            }
            // This check runs only when RequireWhereClause is on and the statement carries a
            // parameter collection with zero entries. A null parameters collection skips it.
            if (!base.Connection.GetSchemaInfo().IsDynamic() && base.Connection.GetBool(ColumnKind.RequireWhereClause, false) && this.parameters != null && this.parameters.Count() == 0)
            {
                StatementBase.ValidateUpdateColumns(this.parsedStatement.GetUpdate(), this.GetColumns(this.GetEvaluationContext()));
            }
            // When non-key WHERE columns are disallowed, a WHERE that uses one is handed to
            // RejectNonKeyWhere. The mode is computed here only on the branch where such columns
            // are allowed.
            bool allowNonKeyColumns = base.Connection.GetBoolOption("AllowNonKeyColumnInWhereClause", true);
            if (!allowNonKeyColumns)
            {
                this.EnsureColumnCache();
                if (new WhereClauseChecker(this.columnCache, this.ResolveTable(), true).HasNonKeyColumns(this.parsedStatement))
                {
                    this.RejectNonKeyWhere(this.parsedStatement);
                }
            }
            else
            {
                this.updateMode = this.DetermineUpdateMode();
            }
        }

        public override bool IsUpdatable()
        {
            return base.IsUpdatable();
        }

        public override void BindSource(QueryOperation source)
        {
            base.BindSource(source);
        }

        /// <summary>
        /// True only for an UPDATE that names a source table, in the UPDATE ... FROM form.
        /// </summary>
        protected internal override bool HasSourceTable()
        {
            return this.parsedStatement != null && this.parsedStatement.GetUpdate() != null && this.parsedStatement.GetUpdate().GetSource() != null;
        }

        /// <summary>
        /// Returns the source table of UPDATE ... FROM, or null when there is no parsed statement,
        /// no UPDATE or no source. It applies the same null checks as HasSourceTable.
        /// </summary>
        protected internal override UriResolver GetSourceTable()
        {
            if (this.parsedStatement == null || this.parsedStatement.GetUpdate() == null || this.parsedStatement.GetUpdate().GetSource() == null)
            {
                return null;
            }
            SchemaRestrictions source = this.parsedStatement.GetUpdate().GetSource();
            return source.GetTable();
        }

        /// <summary>
        /// Bulk staging is used when the connection's ApiMode is "General", or when the operation
        /// hint contains "BULK_UPDATE". Both comparisons ignore case.
        /// </summary>
        protected internal override bool UsesBulkUpdate()
        {
            return StringUtil.EqualsIgnoreCase("General", base.Connection.GetString(ColumnKind.ApiMode))
                || StringUtil.ContainsIgnoreCase(base.Connection.GetOperationHint(this.parsedStatement.GetOperation()), "BULK_UPDATE");
        }

        /// <summary>
        /// Builds the final statement of the batch path. The target column list is the formatted
        /// assignment columns plus each key column, with the key written as its base name in
        /// brackets, or its name when the base name is empty. The same list is selected from the
        /// temp table that the batch session filled. For example, with assignment list L and key Id
        /// the result reads UPDATE &lt;table&gt; (L, [Id]) (SELECT L, [Id] FROM &lt;temp
        /// table&gt;).
        /// </summary>
        protected internal override string BuildDerivedUpdateSql(IExpressionList<EntityProperty> columns, ColumnInfo[] keyColumns)
        {
            SqlWriter writer = SqlWriter.Create();
            string columnList = writer.FormatColumnList(columns);
            DecimalBuilder builder = new DecimalBuilder(columnList);
            foreach (ColumnInfo column in keyColumns)
            {
                builder.Append(", [").Append(!StringUtil.IsNullOrEmpty(column.GetBaseName()) ? column.GetBaseName() : column.GetName()).Append("]");
            }
            columnList = builder.ToString();
            // The builder is reused for the full statement, so the column list is saved first and
            // the builder is then cleared.
            builder.SetLength(0);
            string table = writer.FormatTable(base.Table);
            builder.Append("UPDATE ").Append(table).Append(" (").Append(columnList).Append(") (SELECT ").Append(columnList).Append(" FROM ").Append(writer.FormatTable(DummyNames.GetTempTable(base.Table))).Append(")");
            return builder.ToString();
        }

        /// <summary>
        /// Returns 0 for direct execution, 1 for bulk staging or 2 for row by row. Any condition
        /// that the direct statement can already handle, or that the staged paths cannot handle,
        /// ends in 0. Only a WHERE clause that fails the keyed check, or an assignment that copies
        /// from a column, goes on to choose between 1 and 2.
        /// </summary>
        protected internal override int ClassifyUpdateMode(EvaluationContext context, IOperation operation)
        {
            if (base.Table == null || StringUtil.IsNullOrEmpty(base.Table.GetName()))
            {
                return 0;
            }
            // With IN rewriting on, the staged paths are used only when the connection lacks the
            // "in" capability and the WHERE clause actually contains an IN comparison. Otherwise
            // the statement runs directly.
            if (base.Connection.GetBool(ColumnKind.RewriteInClause, false))
            {
                if (base.Connection.HasCapability("in") || !this.ContainsInOperator(operation.GetWhere()))
                {
                    return 0;
                }
            }
            // When the planner reports no support for the statement, it falls back to direct
            // execution.
            PlanResult plan = base.Connection.GetPlanner().Analyze(new IStatementOptions(this.parsedStatement, this.commandText, (string)null, (string)null));
            if (plan.GetSupport() == SupportLevel.None)
            {
                return 0;
            }
            UpdateOperation update = this.parsedStatement.GetUpdate();
            if (update != null)
            {
                IExpressionList<EntityProperty> assignments = update.GetColumns();
                if (assignments != null)
                {
                    for (int i = 0; i < assignments.Count(); i++)
                    {
                        ExpressionNode2 value = assignments.Get(i).GetValue();
                        // The scan stops at the first assignment that copies from a column, so a
                        // subquery value after that point is not examined here. A subquery value
                        // found earlier sends the statement to direct execution.
                        if (value is EntityTypeMarker || value is DistinctSpec)
                        {
                            this.hasColumnAssignments = true;
                            break;
                        }
                        if (value is ExpressionItem)
                        {
                            return 0;
                        }
                    }
                }
            }
            // The candidate list holds every column flagged valid-in-WHERE, which lets
            // IsKeyedWhere accept WHERE clauses that add such columns to the keys.
            IExpressionList<EntityProperty> keys = this.GetPrimaryKeyColumns();
            IExpressionList<EntityProperty> whereColumns = new IExpressionList<EntityProperty>();
            foreach (ColumnInfo column in this.GetColumns(context))
            {
                string name = column.GetName();
                if (StringUtil.ParseBool(column.GetExtendedProperty(ValidInWhereFlag), false))
                {
                    whereColumns.Add(new EntityTypeMarker(name, name));
                }
            }
            Direction where = operation.GetWhere();
            // An equality-only, AND-only WHERE over the keys and allowed columns can run as
            // written. Before that, the key-column check must pass, and it throws when the WHERE
            // clause is missing or the table has no key.
            if (!this.hasColumnAssignments && this.IsKeyedWhere(where, keys, whereColumns))
            {
                this.EnsureColumnCache();
                CheckKeyColumnsInWhere(this.parsedStatement.GetUpdate(), this.columnCache);
                return 0;
            }
            if (StringUtil.EqualsIgnoreCase("General", base.Connection.GetString(ColumnKind.ApiMode)))
            {
                return 2;
            }
            // ApiMode is not "General" at this point, so the choice rests only on the BULK_UPDATE
            // operation hint.
            return this.UsesBulkUpdate() ? 1 : 2;
        }

        /// <summary>
        /// Caches the limit from ValueHelper.ReadLimit. Zero means "not yet read", so a limit that
        /// reads as zero is fetched again on every call.
        /// </summary>
        protected internal override int GetRowLimit()
        {
            if (this.rowLimit == 0)
            {
                this.rowLimit = ValueHelper.ReadLimit(base.Connection, 2);
            }
            return this.rowLimit;
        }

        /// <summary>
        /// The ITranslator service works out the key columns from the evaluation context and the
        /// operation. The result is kept for the life of this builder.
        /// </summary>
        protected internal virtual IExpressionList<EntityProperty> GetPrimaryKeyColumns()
        {
            if (this.primaryKeys == null)
            {
                ITranslator translator = (ITranslator)this.services.GetService(typeof(ITranslator));
                this.primaryKeys = translator.GetPrimaryKeys(this.GetEvaluationContext(), this.GetParsedStatement().GetOperation());
            }
            return this.primaryKeys;
        }

        /// <summary>
        /// Despite its name, returns the UPDATE ... SET text for the given assignments with no
        /// WHERE at all. UpdateRowByRow appends its own per-row WHERE clause to it.
        /// </summary>
        protected internal virtual string BuildWhereClause(IExpressionList<EntityProperty> columns)
        {
            UpdateOperation update = this.GetParsedStatement().GetUpdate();
            SqlWriter writer = SqlWriter.Create();
            writer.SetUpdate(update);
            writer.SetColumns(columns);
            // The WHERE clause is cleared on purpose, because each row gets a key-equality WHERE
            // instead of the original one.
            writer.SetWhere((Direction)null);
            return writer.ToSql();
        }

        /// <summary>
        /// Builds SELECT &lt;keys&gt; FROM &lt;tables&gt; WHERE &lt;original where&gt;, which is
        /// the query that finds the rows an UPDATE will touch. The key list must not be empty.
        /// Multi-table UPDATEs select from all listed tables, and others select from the resolved
        /// base table.
        /// </summary>
        protected internal virtual string BuildPrimaryKeyClause(IExpressionList<EntityProperty> keys)
        {
            if (keys.Count() == 0)
            {
                throw new Exception("This update, delete or upsert operation requires a primary key.");
            }
            Direction where = this.GetParsedStatement().GetOperation().GetWhere();
            ExpandExpression select = new ExpandExpression((SqlDialect)null);
            select.SetColumns(keys);
            UpdateOperation update = this.parsedStatement.GetUpdate();
            if (update != null && update.GetTables() != null && update.GetTables().Count() > 0)
            {
                select.SetTables(update.GetTables());
            }
            else
            {
                select.SetTable(base.Table);
            }
            if (where != null)
            {
                select.SetWhere(where);
            }
            SqlWriter writer = SqlWriter.Create();
            writer.Visit((IOperation)select);
            return writer.ToSql();
        }

        /// <summary>
        /// Walks AND/OR trees recursively and reports whether any comparison uses IN. Nodes that
        /// are neither logical nor comparison count as false.
        /// </summary>
        private bool ContainsInOperator(ExpressionNode2 node)
        {
            if (node is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)node;
                if (this.ContainsInOperator(logical.GetLeft()))
                {
                    return true;
                }
                if (this.ContainsInOperator(logical.GetRight()))
                {
                    return true;
                }
            }
            else if (node is ComparisonExpression)
            {
                if (((ComparisonExpression)node).GetOperator() == BinaryOperator.In)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the key query from BuildTarget with the parameter set chosen for it.
        /// </summary>
        private IResultReader ExecuteKeyQuery()
        {
            UpdateTarget target = this.BuildTarget();
            return this.ExecuteQuery(target.GetTarget(), target.GetKeys());
        }

        /// <summary>
        /// Selects, in assignment order, the source column of each assignment that copies from a
        /// column, and then every key column qualified by its table. The row-by-row and bulk
        /// assignment writers split each row at that boundary. The rows are filtered by the
        /// statement's original WHERE through BuildPrimaryKeyClause.
        /// </summary>
        private IResultReader ExecuteColumnAssignmentQuery()
        {
            IExpressionList<EntityProperty> selected = new IExpressionList<EntityProperty>();
            IExpressionList<EntityProperty> columns = this.parsedStatement.GetOperation().GetColumns();
            for (int i = 0; i < columns.Count(); i++)
            {
                ExpressionNode2 value = columns.Get(i).GetValue();
                if (value is EntityTypeMarker)
                {
                    selected.Add((EntityTypeMarker)value);
                }
                else if (value is DistinctSpec)
                {
                    selected.Add((DistinctSpec)value);
                }
            }
            // A key column whose table cannot be found among the UPDATE's tables or their joins
            // stops the statement with a "does not exist" error.
            foreach (ColumnInfo column in this.GetColumns(this.GetEvaluationContext()))
            {
                string name = column.GetName();
                if (column.IsKey())
                {
                    UriResolver table = this.FindColumnTable(column);
                    if (table == null)
                    {
                        throw ResourceFormatter.Create("Update", "The table [{0}] does not exist.", new object[] { column.GetTableName() });
                    }
                    selected.Add(new EntityTypeMarker(table, name, name));
                }
            }
            string sql = this.BuildPrimaryKeyClause(selected);
            return this.ExecuteQuery(QueryOperation.Parse(sql), this.parameters);
        }

        /// <summary>
        /// Searches the UPDATE's table list in order and returns the first match. When no table
        /// list exists it falls back to the base table and its joins.
        /// </summary>
        private UriResolver FindColumnTable(ColumnInfo column)
        {
            IExpressionList<UriResolver> tables = this.parsedStatement.GetUpdate().GetTables();
            if (tables == null || tables.Count() <= 0)
            {
                return this.FindTable(base.Table, column);
            }
            for (int i = 0; i < tables.Count(); i++)
            {
                UriResolver found = this.FindTable(tables.Get(i), column);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search by case-insensitive table name. It checks the table itself, then the
        /// right side of its join, then the next table in the chain, and returns null when nothing
        /// matches.
        /// </summary>
        private UriResolver FindTable(UriResolver table, ColumnInfo column)
        {
            if (table == null)
            {
                return null;
            }
            if (StringUtil.EqualsIgnoreCase(table.GetName(), column.GetTableName()))
            {
                return table;
            }
            UriResolver found;
            ClauseNode join = table.GetJoin();
            if (join != null && join.GetRight() != null)
            {
                found = this.FindTable(join.GetRight(), column);
                if (found != null)
                {
                    return found;
                }
            }
            if (table.GetNext() != null)
            {
                found = this.FindTable(table.GetNext(), column);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses how the key rows are produced. An IN list on a single key becomes a VALUES
        /// derived table. An IN subquery on a single key reuses the subquery. Key equalities joined
        /// by AND/OR become VALUES rows. Anything else falls back to SELECT keys ... WHERE
        /// original.
        /// </summary>
        private UpdateTarget BuildTarget()
        {
            IExpressionList<EntityProperty> keys = this.GetPrimaryKeyColumns();
            Direction where = this.parsedStatement.GetOperation().GetWhere();
            IExpressionList<ExpressionNode2> values;
            if (where != null)
            {
                // Only "column IN (...)" with a plain column on the left is taken here. The
                // shortcut further requires exactly one key, matched case-insensitively by name.
                if (where is ComparisonExpression && ((ComparisonExpression)where).GetLeft() is EntityTypeMarker && ((ComparisonExpression)where).GetOperator() == BinaryOperator.In)
                {
                    ComparisonExpression comparison = (ComparisonExpression)where;
                    EntityTypeMarker column = (EntityTypeMarker)comparison.GetLeft();
                    if (keys.Count() == 1 && StringUtil.EqualsIgnoreCase(column.GetName(), keys.Get(0).GetName()))
                    {
                        string keyName = keys.Get(0).GetName();
                        ExpressionNode2 right = comparison.GetRight();
                        if (right is TypedLiteral)
                        {
                            values = new IExpressionList<ExpressionNode2>();
                            foreach (ExpressionNode2 item in ((TypedLiteral)right).GetItems())
                            {
                                values.Add(item);
                            }
                            return this.BuildValuesTarget(keys, values);
                        }
                        if (right is ExpressionItem)
                        {
                            return this.BuildSubqueryTarget((ExpressionItem)right, keyName);
                        }
                    }
                }
                else if ((where is ComparisonExpression && ((ComparisonExpression)where).GetOperator() == BinaryOperator.Equal) || where is LogicalExpression)
                {
                    // ExtractKeyValues returns null unless every key gets exactly one constant in
                    // each OR branch. For example, keys (A,B) with WHERE A=1 AND B=2 give one row
                    // [1,2], but WHERE A=1 alone gives null.
                    values = ExtractKeyValues(where, keys);
                    if (values != null)
                    {
                        return this.BuildValuesTarget(keys, values);
                    }
                }
            }
            // Fallback taken when the WHERE clause is missing or does not fit any shortcut shape.
            // The original statement parameters are kept because the original WHERE is reused.
            string sql = this.BuildPrimaryKeyClause(keys);
            return new UpdateTarget(QueryOperation.Parse(sql), this.parameters);
        }

        /// <summary>
        /// Turns literal key values into SELECT &lt;keys&gt; FROM (VALUES ...) named
        /// VALUES_DERIVED_TABLE. The derived table keeps the target table's catalog, schema and
        /// alias, so key references resolve as they would against the real table.
        /// </summary>
        private UpdateTarget BuildValuesTarget(IExpressionList<EntityProperty> keys, IExpressionList<ExpressionNode2> values)
        {
            ExpandExpression select = new ExpandExpression((SqlDialect)null);
            IExpressionList<ExpressionNode2> columnRefs = new IExpressionList<ExpressionNode2>();
            using (ExpressionEnumerator<EntityProperty> items = keys.GetItems())
            {
                while (items.MoveNext())
                {
                    columnRefs.Add(new EntityTypeMarker(items.Current.GetName()));
                }
            }
            // Each entry in values is one row, either a single IN item or a TypedLiteral row from
            // ExtractKeyValues. The column names come from the keys in order.
            ValuesTable derived = new ValuesTable("VALUES_DERIVED_TABLE", base.Table.GetAlias(), values, columnRefs);
            UriResolver table = UriResolver.Create(base.Table.GetCatalog(), base.Table.GetSchema(), "VALUES_DERIVED_TABLE")
                .WithAlias(base.Table.GetAlias())
                .WithJoin(null)
                .WithCondition(null)
                .WithHints(null)
                .WithSource(derived)
                .Build();
            select.SetTable(table);
            select.SetColumns(keys);
            SqlWriter writer = SqlWriter.Create();
            writer.Visit((IOperation)select);
            return new UpdateTarget(QueryOperation.Parse(writer.ToSql()), this.parameters);
        }

        /// <summary>
        /// Reuses the IN subquery as the row source and selects the key column through the alias of
        /// the subquery's first column. Only the subquery's own parameters are passed on, not the
        /// whole statement's.
        /// </summary>
        private UpdateTarget BuildSubqueryTarget(ExpressionItem subquery, string keyName)
        {
            SchemaRestrictions query = subquery.GetQuery();
            IExpressionList<EntityProperty> columns = subquery.GetQuery().GetColumns();
            // A subquery with no selected column cannot supply key values, so it is rejected here.
            if (columns == null || columns.Count() == 0)
            {
                throw ResourceFormatter.Create("Core", "There should be at least one column for the IN criteria.", new object[0]);
            }
            ExpandExpression select = new ExpandExpression((SqlDialect)null);
            IExpressionList<EntityProperty> selected = new IExpressionList<EntityProperty>();
            selected.Add(new EntityTypeMarker(columns.Get(0).GetTableAlias(), keyName));
            select.SetColumns(selected);
            // The subquery source is given the base table's name, so the selected key reference
            // resolves against it.
            UriResolver table = UriResolver.ForQuery(query).WithName(base.Table.GetName()).Build();
            select.SetTable(table);
            SchemaContext boundParameters = new SchemaContext();
            IExpressionList<ConstantExpression> queryParameters = query.GetParameters();
            if (queryParameters != null)
            {
                using (ExpressionEnumerator<ConstantExpression> items = queryParameters.GetItems())
                {
                    while (items.MoveNext())
                    {
                        ConstantExpression parameter = items.Current;
                        // Non-parameter constants in the subquery need no binding.
                        if (!parameter.IsParameter())
                        {
                            continue;
                        }
                        StatementParameter bound = UriFormatter.FindParameter(this.parameters, parameter.GetName());
                        // A subquery parameter with no matching statement parameter is an error
                        // unless AllowUserVariables is on. In that case it is skipped and left
                        // unbound.
                        if (bound == null)
                        {
                            if (!this.services.GetBoolOption("AllowUserVariables", false))
                            {
                                throw new CodedException("EvdeFenStatement", ResourceFormatter.Format("Unable to bind the parameter: {0}.", new object[] { parameter.GetName() }));
                            }
                        }
                        else
                        {
                            boundParameters.Add(bound);
                        }
                    }
                }
            }
            return new UpdateTarget(QueryOperation.Parse(SqlWriter.Create().Write(select)), boundParameters);
        }

        /// <summary>
        /// Guard used before running a keyed WHERE directly. It does nothing for null input, for
        /// UPDATE or MERGE with a source, or for other operation kinds. Otherwise it raises error
        /// 405 when the WHERE clause is missing, when the cached table has no key column, or when a
        /// key name fails columns.Contains.
        /// </summary>
        private static void CheckKeyColumnsInWhere(IOperation operation, LookupTable<string, ColumnFilter> columnCache)
        {
            if (operation == null || columnCache == null)
            {
                return;
            }
            bool hasUpdateSource = operation is UpdateOperation && ((UpdateOperation)operation).GetSource() != null;
            bool hasMergeSource = operation is MergeOperation && ((MergeOperation)operation).GetSource() != null;
            if (hasUpdateSource || hasMergeSource)
            {
                return;
            }
            if (!(operation is UpdateOperation) && !(operation is MergeOperation))
            {
                return;
            }
            // The column cache is keyed by the lowercased table name.
            ColumnFilter columns = columnCache.Get(operation.GetTableName().ToLower());
            if (operation.GetWhere() == null)
            {
                throw ErrorFactory.Create(405);
            }
            int keyCount = 0;
            bool allKeysPresent = true;
            for (int i = 0; i < columns.Count(); i++)
            {
                if (columns.IsKey(i))
                {
                    keyCount++;
                    string keyName = columns.GetName(i);
                    if (!columns.Contains(keyName))
                    {
                        allKeysPresent = false;
                        break;
                    }
                }
            }
            if (keyCount == 0 || !allKeysPresent)
            {
                throw ErrorFactory.Create(405);
            }
        }

        /// <summary>
        /// Checks each assigned column against the cached table metadata, using the checks named in
        /// validations. "ReadOnly" rejects read-only columns unless allowreadonlycolumnsinupdate is
        /// set. "Nullable" rejects a NULL literal for a non-nullable column. "NotExists" rejects
        /// unknown columns. UPDATE ... FROM and tables missing from the cache are skipped.
        /// </summary>
        private static void ValidateColumnValues(DriverConnection connection, UpdateOperation update, LookupTable<string, ColumnFilter> columnCache, string[] validations)
        {
            if (update == null || columnCache == null)
            {
                return;
            }
            if (update.GetSource() != null)
            {
                return;
            }
            ColumnFilter columns = columnCache.Get(update.GetTableName().ToLower());
            if (columns == null)
            {
                return;
            }
            // Each check is on only if its exact name appears in the configured list.
            bool checkReadOnly = StringUtil.IndexOf(validations, "ReadOnly") > -1;
            bool checkNullable = StringUtil.IndexOf(validations, "Nullable") > -1;
            bool checkExists = StringUtil.IndexOf(validations, "NotExists") > -1;
            using (ExpressionEnumerator<EntityProperty> items = update.GetColumns().GetItems())
            {
                while (items.MoveNext())
                {
                    EntityProperty column = items.Current;
                    bool exists = columns.Contains(column.GetName());
                    if (checkReadOnly && exists && columns.IsReadOnly(column.GetName()) && !connection.GetBoolOption("allowreadonlycolumnsinupdate", false))
                    {
                        throw ResourceFormatter.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.GetName() });
                    }
                    // A NULL literal is detected by reference identity with ValueSource.GetNull(),
                    // so only that shared null marker triggers this check.
                    if (checkNullable && exists && !columns.IsNullable(column.GetName()) && object.ReferenceEquals(column.GetValue().GetLiteral(), ValueSource.GetNull()))
                    {
                        throw ResourceFormatter.Create("NullableException", "Column [{0}] could not be updated. This column can`t be null.", new object[] { column.GetName() });
                    }
                    if (checkExists && !exists)
                    {
                        throw ResourceFormatter.Create("NotExistsException", "Column [{0}] could not be updated. This column doesn't exist.", new object[] { column.GetName() });
                    }
                }
            }
        }

        /// <summary>
        /// True when every logical node in the tree uses op. Leaves count as true, so a single
        /// comparison passes for any op.
        /// </summary>
        private static bool UsesOnlyOperator(ExpressionNode2 node, LogicalOperator op)
        {
            if (!(node is LogicalExpression))
            {
                return true;
            }
            LogicalExpression logical = (LogicalExpression)node;
            if (logical.GetOperator() != op)
            {
                return false;
            }
            return UsesOnlyOperator(logical.GetLeft(), op) && UsesOnlyOperator(logical.GetRight(), op);
        }

        /// <summary>
        /// True when every comparison in an AND/OR tree uses op. Other leaf kinds are accepted
        /// without checking.
        /// </summary>
        private static bool UsesOnlyComparison(ExpressionNode2 node, BinaryOperator op)
        {
            if (node is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)node;
                if (!(UsesOnlyComparison(logical.GetLeft(), op) && UsesOnlyComparison(logical.GetRight(), op)))
                {
                    return false;
                }
            }
            else if (node is ComparisonExpression)
            {
                if (((ComparisonExpression)node).GetOperator() != op)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects key values into rows, one per OR branch, then rejects the result if any row has
        /// a missing key. For example, keys (A,B) with (A=1 AND B=2) OR (A=3 AND B=4) give rows
        /// [1,2] and [3,4], while (A=1 AND B=2) OR A=3 gives null because the second row is
        /// [3,null].
        /// </summary>
        private static IExpressionList<ExpressionNode2> ExtractKeyValues(Direction where, IExpressionList<EntityProperty> keys)
        {
            IExpressionList<ExpressionNode2> rows = new IExpressionList<ExpressionNode2>();
            if (!CollectKeyValues(where, keys, rows))
            {
                return null;
            }
            bool complete = true;
            using (ExpressionEnumerator<ExpressionNode2> items = rows.GetItems())
            {
                while (items.MoveNext())
                {
                    ExpressionNode2[] values = ((TypedLiteral)items.Current).GetItems();
                    // Rows are always allocated with keys.Count() slots, so in practice the
                    // null-slot scan below decides the outcome.
                    if (values.Length != keys.Count())
                    {
                        complete = false;
                        break;
                    }
                    foreach (ExpressionNode2 value in values)
                    {
                        if (value == null)
                        {
                            complete = false;
                            break;
                        }
                    }
                    if (!complete)
                    {
                        break;
                    }
                }
            }
            return complete ? rows : null;
        }

        /// <summary>
        /// True for an AND node or any comparison. OR nodes are excluded, so an OR can appear only
        /// at the top of the tree with two branches.
        /// </summary>
        private static bool IsAndOrComparison(ExpressionNode2 node)
        {
            return (node is LogicalExpression && ((LogicalExpression)node).GetOperator() == LogicalOperator.And) || node is ComparisonExpression;
        }

        /// <summary>
        /// Fills the last row in rows from the WHERE tree and returns false as soon as the shape
        /// cannot be reduced to key constants. It fails on a non-equality comparison, a
        /// column-to-column or non-constant comparison, a column that is not a key, a key set twice
        /// in one row, or an OR nested below AND or OR.
        /// </summary>
        private static bool CollectKeyValues(Direction where, IExpressionList<EntityProperty> keys, IExpressionList<ExpressionNode2> rows)
        {
            if (where == null || rows == null)
            {
                return false;
            }
            if (where is ComparisonExpression)
            {
                ComparisonExpression comparison = (ComparisonExpression)where;
                if (comparison.GetOperator() != BinaryOperator.Equal)
                {
                    return false;
                }
                EntityProperty column;
                ExpressionNode2 value;
                // Accepts both column = constant and constant = column.
                if (comparison.GetLeft() is EntityTypeMarker && comparison.GetRight() is ConstantExpression)
                {
                    column = (EntityTypeMarker)comparison.GetLeft();
                    value = comparison.GetRight();
                }
                else if (comparison.GetRight() is EntityTypeMarker && comparison.GetLeft() is ConstantExpression)
                {
                    column = (EntityTypeMarker)comparison.GetRight();
                    value = comparison.GetLeft();
                }
                else
                {
                    return false;
                }
                // Key names match case-insensitively, and the key's index gives its slot in the
                // row.
                for (int i = 0; i < keys.Count(); i++)
                {
                    if (StringUtil.EqualsIgnoreCase(keys.Get(i).GetName(), column.GetName()))
                    {
                        // A lone comparison or a top-level AND starts with no row, so the first
                        // row is created here. OR branches create their own rows before recursing.
                        if (rows.Count() == 0)
                        {
                            rows.Add(new TypedLiteral(new ExpressionNode2[keys.Count()]));
                        }
                        ExpressionNode2[] row = ((TypedLiteral)rows.Get(rows.Count() - 1)).GetItems();
                        // A second value for the same key within one row, such as A=1 AND A=2,
                        // cannot become a single VALUES row.
                        if (row[i] != null)
                        {
                            return false;
                        }
                        row[i] = value;
                        return true;
                    }
                }
            }
            else if (where is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)where;
                if (logical.GetOperator() == LogicalOperator.And)
                {
                    ExpressionNode2 left = logical.GetLeft();
                    ExpressionNode2 right = logical.GetRight();
                    if (IsAndOrComparison(left) && IsAndOrComparison(right))
                    {
                        return CollectKeyValues((Direction)left, keys, rows) && CollectKeyValues((Direction)right, keys, rows);
                    }
                    return false;
                }
                // Each side of an OR gets a fresh row. Both sides must collect fully, otherwise
                // the whole extraction fails.
                if (logical.GetOperator() == LogicalOperator.Or)
                {
                    ExpressionNode2 left = logical.GetLeft();
                    bool leftCollected = false;
                    if (IsAndOrComparison(left))
                    {
                        rows.Add(new TypedLiteral(new ExpressionNode2[keys.Count()]));
                        leftCollected = CollectKeyValues((Direction)left, keys, rows);
                    }
                    ExpressionNode2 right = logical.GetRight();
                    bool rightCollected = false;
                    if (IsAndOrComparison(right))
                    {
                        rows.Add(new TypedLiteral(new ExpressionNode2[keys.Count()]));
                        rightCollected = CollectKeyValues((Direction)right, keys, rows);
                    }
                    return leftCollected && rightCollected;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether the WHERE clause can run as written. It must be an AND-only chain of
        /// equalities that covers every key and references no columns besides the keys and the
        /// valid-in-WHERE columns. For example, with key Id and allowed Region, Id=1 AND Region='x'
        /// gives 1+1 == 2 referenced columns and passes, while Id=1 AND Name='a' gives 1+0 != 2 and
        /// fails.
        /// </summary>
        private bool IsKeyedWhere(Direction where, IExpressionList<EntityProperty> keys, IExpressionList<EntityProperty> whereColumns)
        {
            if (!UsesOnlyOperator(where, LogicalOperator.And))
            {
                return false;
            }
            if (!UsesOnlyComparison(where, BinaryOperator.Equal))
            {
                return false;
            }
            // With no known keys, any equality-only AND chain is accepted.
            if (keys.Count() == 0)
            {
                return true;
            }
            RowList<EntityProperty> referenced = ConditionHelper.GetReferencedColumns(where);
            if (referenced == null || referenced.GetCount() == 0)
            {
                return false;
            }
            // Referenced names are lowercased, so the same column written twice or in different
            // case counts once.
            LookupTable<string, EntityProperty> byName = new LookupTable<string, EntityProperty>();
            using (ItemEnumerator<EntityProperty> items = referenced.GetItems())
            {
                while (items.MoveNext())
                {
                    EntityProperty column = items.Current;
                    string name = column.GetName();
                    byName.Set(name.ToLower(), column);
                }
            }
            using (ExpressionEnumerator<EntityProperty> items = keys.GetItems())
            {
                while (items.MoveNext())
                {
                    if (!byName.ContainsKey(items.Current.GetName().ToLower()))
                    {
                        return false;
                    }
                }
            }
            int matched = 0;
            using (ExpressionEnumerator<EntityProperty> items = whereColumns.GetItems())
            {
                while (items.MoveNext())
                {
                    if (byName.ContainsKey(items.Current.GetName().ToLower()))
                    {
                        matched++;
                    }
                }
            }
            // Every key is already known to be referenced, so the equality holds only when each
            // remaining referenced column is an allowed one.
            return keys.Count() + matched == byName.Count();
        }

        /// <summary>
        /// Returns the table columns to stage, in table order: the non-key columns that are
        /// assigned, followed by all key columns. For example, with table (Id key, Name, Age) and
        /// SET Age, Name the result is [Name, Age, Id].
        /// </summary>
        private ColumnInfo[] OrderUpdateColumns(IExpressionList<EntityProperty> columns, ColumnInfo[] tableColumns)
        {
            RowList<ColumnInfo> updated = new RowList<ColumnInfo>();
            RowList<ColumnInfo> keys = new RowList<ColumnInfo>();
            foreach (ColumnInfo column in tableColumns)
            {
                if (column.IsKey())
                {
                    keys.Add(column);
                }
                else if (columns != null)
                {
                    using (ExpressionEnumerator<EntityProperty> items = columns.GetItems())
                    {
                        while (items.MoveNext())
                        {
                            string name = items.Current.GetName();
                            if (StringHelper2.EqualsIgnoreCase(name, column.GetName()))
                            {
                                updated.Add(column);
                                break;
                            }
                        }
                    }
                }
            }
            // Keys go last so that the staged column layout matches the value rows, which put
            // assignment values first and key values after them.
            updated.AddRange(keys);
            return updated.ToArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// Prepares the shared part of every staged row. It adds one value per assignment: a
        /// length-limited placeholder for a parameter literal, the formatted literal for other
        /// literals, or "NULL" when there is none. The schema maps lowercased assignment names to
        /// their positions. Key columns are mapped after them by base name or name, and BulkUpdate
        /// appends their values per row.
        /// </summary>
        private void FillRowTemplate(IExpressionList<EntityProperty> columns, ColumnInfo[] keyColumns, ColumnSchema schema, BatchPartList values)
        {
            int index = 0;
            if (columns != null)
            {
                IDiagnostics formatter = base.Connection.GetFormatter();
                using (ExpressionEnumerator<EntityProperty> items = columns.GetItems())
                {
                    while (items.MoveNext())
                    {
                        EntityProperty column = items.Current;
                        if (column.GetValue() is ExpressionItem)
                        {
                            throw ResourceFormatter.Create("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                        }
                        // A subquery value is rejected just above, so what remains is a literal or
                        // nothing, and nothing is written as SQL NULL.
                        ValueSource literal = column.GetLiteral();
                        if (literal != null)
                        {
                            if (literal.GetKind() == ValueKind.Parameter)
                            {
                                values.Add(ValueHelper.Limit(null, this.GetRowLimit()));
                            }
                            else
                            {
                                values.Add(formatter.FormatLiteral(literal.GetValue()));
                            }
                        }
                        else
                        {
                            values.Add("NULL");
                        }
                        schema.Add(column.GetName().ToLower(), index++);
                    }
                }
            }
            // Key positions continue from the last assignment index. For example, two assignments
            // give key indexes starting at 2.
            if (keyColumns != null)
            {
                foreach (ColumnInfo key in keyColumns)
                {
                    schema.Add(!StringUtil.IsNullOrEmpty(key.GetBaseName()) ? key.GetBaseName() : key.GetName(), index++);
                }
            }
        }

        /// <summary>
        /// Like FillRowTemplate, but the template is pre-sized and set by index. Slots for
        /// assignments that copy from a column, and all key slots, are left empty for
        /// BulkUpdateWithAssignments to fill from each reader row in order. For example, SET A=B,
        /// C=5 with key Id gives [empty, "5", empty].
        /// </summary>
        private void FillAssignmentTemplate(IExpressionList<EntityProperty> columns, ColumnInfo[] keyColumns, ColumnSchema schema, BatchPartList values)
        {
            int index = 0;
            if (columns != null)
            {
                IDiagnostics formatter = base.Connection.GetFormatter();
                for (int i = 0; i < columns.Count(); i++)
                {
                    EntityProperty column = columns.Get(i);
                    // Every assignment gets a schema position, even when its value comes from the
                    // reader.
                    schema.Add(column.GetName().ToLower(), index++);
                    if (!(column.GetValue() is EntityTypeMarker) && !(column.GetValue() is DistinctSpec))
                    {
                        if (column.GetValue() is ExpressionItem)
                        {
                            throw ResourceFormatter.Create("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                        }
                        ValueSource literal = column.GetLiteral();
                        if (literal != null)
                        {
                            if (literal.GetKind() == ValueKind.Parameter)
                            {
                                values.Set(i, ValueHelper.Limit(null, this.GetRowLimit()));
                            }
                            else
                            {
                                values.Set(i, formatter.FormatLiteral(literal.GetValue()));
                            }
                        }
                        else
                        {
                            values.Set(i, "NULL");
                        }
                    }
                }
            }
            // Key columns are mapped by name without lowercasing, starting after the last
            // assignment.
            if (keyColumns != null)
            {
                foreach (ColumnInfo key in keyColumns)
                {
                    schema.Add(key.GetName(), index++);
                }
            }
        }

        /// <summary>
        /// Removes assignments to key columns, matched case-insensitively against each key's base
        /// name, for sources that refuse key updates. It returns null instead of an empty list, and
        /// the callers treat that as an error for plain UPDATE statements.
        /// </summary>
        private IExpressionList<EntityProperty> ExcludeKeyColumns(IExpressionList<EntityProperty> columns, ColumnInfo[] keyColumns)
        {
            if (columns == null)
            {
                return null;
            }
            IExpressionList<EntityProperty> result = new IExpressionList<EntityProperty>();
            using (ExpressionEnumerator<EntityProperty> items = columns.GetItems())
            {
                while (items.MoveNext())
                {
                    EntityProperty column = items.Current;
                    string name = column.GetName();
                    bool isKey = false;
                    foreach (ColumnInfo key in keyColumns)
                    {
                        // Only columns flagged as keys are compared, so a non-key column from the
                        // reader never causes an assignment to be dropped.
                        isKey = key.IsKey() && StringHelper2.EqualsIgnoreCase(name, key.GetBaseName());
                        if (isKey)
                        {
                            break;
                        }
                    }
                    if (!isKey)
                    {
                        result.Add(column);
                    }
                }
            }
            return result.Count() == 0 ? null : result;
        }

        /// <summary>
        /// Stages one batch row per key row, each made from the template plus the formatted key
        /// values, then applies all of them with one derived UPDATE from the temp table. No rows
        /// means zero affected. A single row outside BULK mode is sent through UpdateRowByRow
        /// instead. The session is always flushed and closed, even on error.
        /// </summary>
        private IResultReader BulkUpdate(IResultReader keyReader)
        {
            BatchSession session = base.Connection.CreateBatchSession();
            try
            {
                ColumnInfo[] keyColumns = keyReader.GetColumns();
                IExpressionList<EntityProperty> columns;
                // With ExcludeKeyColumns on, assignments to key columns are dropped first. An
                // UPDATE left with nothing to assign fails here.
                if (!base.Connection.GetBool(ColumnKind.ExcludeKeyColumns, false))
                {
                    columns = this.GetParsedStatement().GetOperation().GetColumns();
                }
                else
                {
                    columns = this.ExcludeKeyColumns(this.GetParsedStatement().GetOperation().GetColumns(), keyColumns);
                    if (this.GetParsedStatement().GetKind() == OperationKind.Update && columns == null)
                    {
                        throw ResourceFormatter.Create("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }
                // The table's full column list is fetched so the staged columns follow table
                // order. See OrderUpdateColumns.
                ColumnInfo[] updateColumns = this.OrderUpdateColumns(columns, base.Connection.GetTableColumns(base.Table.GetCatalog(), base.Table.GetSchema(), base.Table.GetName()));
                session.Begin(base.Table, updateColumns);
                IDiagnostics formatter = base.Connection.GetFormatter();
                ColumnSchema schema = new ColumnSchema();
                BatchPartList template = new BatchPartList();
                this.FillRowTemplate(columns, keyColumns, schema, template);
                RowList<object> lastRow = new RowList<object>();
                int rowCount = 0;
                while (keyReader.Read())
                {
                    lastRow.Clear();
                    BatchResponse row = RowFactory.Create();
                    row.SetUpdate(true);
                    // Each row starts from a copy of the template, so per-row key values never
                    // build up in the shared template.
                    BatchPartList values = (BatchPartList)template.Clone();
                    for (int i = 0; i < keyReader.GetFieldCount(); i++)
                    {
                        object value = keyReader.GetValue(i);
                        lastRow.Add(value);
                        string literal = formatter.FormatLiteral(value);
                        values.Add(literal);
                    }
                    row.SetSchema(schema);
                    row.SetValues(values);
                    session.AddRow(base.Table, row);
                    rowCount++;
                }
                // Zero key rows means nothing matched, and the result reports 0 affected rows
                // without running any UPDATE.
                if (rowCount == 0)
                {
                    return new AffectedRowsResult(base.Connection, null).WithCount(0).Build();
                }
                // Compared without case against the connection setting stored under modeProperty.
                bool bulkMode = StringUtil.EqualsIgnoreCase(base.Connection.GetString(this.modeProperty), "BULK");
                if (rowCount == 1 && !bulkMode)
                {
                    session.Flush(base.Table);
                    // The staged row is flushed first. The loop above ended when Read returned
                    // false, so the row-by-row pass works from lastRow.
                    return this.UpdateRowByRow(keyReader, lastRow);
                }
                // The derived UPDATE reads the rows staged in the session. It is run with no
                // parameter set because every value is already inlined as a literal.
                return this.ExecuteBatch(QueryOperation.Parse(this.BuildDerivedUpdateSql(columns, keyColumns)), (SchemaContext)null);
            }
            finally
            {
                session.Flush(base.Table);
                session.Close();
            }
        }

        /// <summary>
        /// The batch path for assignments that copy from a column. Keys come from the table
        /// metadata rather than the reader. Each reader row fills the empty template slots in
        /// order, first the source column values and then the key values, matching
        /// ExecuteColumnAssignmentQuery's column order. As in BulkUpdate, zero rows returns 0
        /// affected, and a single row goes through UpdateAssignmentsRowByRow.
        /// </summary>
        private IResultReader BulkUpdateWithAssignments(IResultReader reader)
        {
            BatchSession session = base.Connection.CreateBatchSession();
            try
            {
                ColumnInfo[] tableColumns = base.Connection.GetTableColumns(base.Table.GetCatalog(), base.Table.GetSchema(), base.Table.GetName());
                ColumnInfo[] keyColumns = this.GetKeyColumns(tableColumns);
                IExpressionList<EntityProperty> columns;
                if (!base.Connection.GetBool(ColumnKind.ExcludeKeyColumns, false))
                {
                    columns = this.GetParsedStatement().GetOperation().GetColumns();
                }
                else
                {
                    columns = this.ExcludeKeyColumns(this.GetParsedStatement().GetOperation().GetColumns(), keyColumns);
                    if (this.GetParsedStatement().GetKind() == OperationKind.Update && columns == null)
                    {
                        throw ResourceFormatter.Create("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }
                ColumnInfo[] updateColumns = this.OrderUpdateColumns(columns, tableColumns);
                session.Begin(base.Table, updateColumns);
                IDiagnostics formatter = base.Connection.GetFormatter();
                ColumnSchema schema = new ColumnSchema();
                BatchPartList template = new BatchPartList();
                // The template holds one slot per assignment plus one per key, so every reader
                // value has a slot to land in.
                template.SetSize((columns == null ? 0 : columns.Count()) + keyColumns.Length);
                this.FillAssignmentTemplate(columns, keyColumns, schema, template);
                RowList<object> lastRow = new RowList<object>();
                int rowCount = 0;
                while (reader.Read())
                {
                    lastRow.Clear();
                    BatchResponse row = RowFactory.Create();
                    row.SetUpdate(true);
                    BatchPartList values = (BatchPartList)template.Clone();
                    int slot = 0;
                    for (int i = 0; i < reader.GetFieldCount(); i++)
                    {
                        object value = reader.GetValue(i);
                        lastRow.Add(value);
                        string literal = formatter.FormatLiteral(value);
                        // Skips slots that the template already holds, which are literal
                        // assignments. For example, template [empty, "5", empty] with reader row
                        // (b, 7) becomes [b, "5", 7].
                        while (values.Get(slot) != null)
                        {
                            slot++;
                        }
                        values.Set(slot, ValueHelper.Limit(literal, this.GetRowLimit()));
                        slot++;
                    }
                    row.SetSchema(schema);
                    row.SetValues(values);
                    session.AddRow(base.Table, row);
                    rowCount++;
                }
                if (rowCount == 0)
                {
                    return new AffectedRowsResult(base.Connection, null).WithCount(0).Build();
                }
                // Unlike BulkUpdate, a single row here always goes row by row, whatever the BULK
                // setting is.
                if (rowCount == 1)
                {
                    session.Flush(base.Table);
                    return this.UpdateAssignmentsRowByRow(reader, lastRow);
                }
                return this.ExecuteBatch(QueryOperation.Parse(this.BuildDerivedUpdateSql(columns, keyColumns)), (SchemaContext)null);
            }
            finally
            {
                session.Flush(base.Table);
                session.Close();
            }
        }

        /// <summary>
        /// Returns the table columns flagged as keys, in table order.
        /// </summary>
        private ColumnInfo[] GetKeyColumns(ColumnInfo[] columns)
        {
            ColumnFilter keys = new ColumnFilter();
            foreach (ColumnInfo column in columns)
            {
                if (column.IsKey())
                {
                    keys.Add(column);
                }
            }
            return keys.ToArray();
        }

        /// <summary>
        /// Buffers every key row, with firstRow placed first when given, and then runs one UPDATE
        /// per row. Each UPDATE carries the original SET list and a WHERE clause that matches that
        /// row's keys. The records-affected counts are added up into one result. The statement's
        /// own parameters are passed to each row with the same names they had.
        /// </summary>
        private IResultReader UpdateRowByRow(IResultReader keyReader, RowList<object> firstRow)
        {
            ColumnInfo[] keyColumns = keyReader.GetColumns();
            IExpressionList<EntityProperty> columns;
            if (!base.Connection.GetBool(ColumnKind.ExcludeKeyColumns, false))
            {
                columns = this.parsedStatement.GetOperation().GetColumns();
            }
            else
            {
                columns = this.ExcludeKeyColumns(this.GetParsedStatement().GetOperation().GetColumns(), keyColumns);
                if (this.GetParsedStatement().GetKind() == OperationKind.Update && columns == null)
                {
                    throw ResourceFormatter.Create("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            // This is UPDATE ... SET with no WHERE. The per-row key conditions are appended below.
            string updateSql = this.BuildWhereClause(columns);
            int affected = 0;
            SchemaContext baseParameters = this.parameters;
            // All rows are read before any UPDATE runs, so the key reader is finished before
            // statements run against the same connection.
            RowList<object[]> rows = new RowList<object[]>();
            if (firstRow != null && firstRow.GetCount() > 0)
            {
                rows.Add(firstRow.ToArray());
            }
            while (keyReader.Read())
            {
                object[] row = new object[keyColumns.Length];
                for (int i = 0; i < keyColumns.Length; i++)
                {
                    row[i] = keyReader.GetValue(i);
                }
                rows.Add(row);
            }
            for (int r = 0; r < rows.GetCount(); r++)
            {
                DecimalBuilder sql = new DecimalBuilder(updateSql).Append(" WHERE ");
                SchemaContext rowParameters = new SchemaContext();
                // New key parameters are numbered after the existing ones. For example, with two
                // statement parameters the first key becomes "3", written in SQL as @3.
                int parameterIndex = baseParameters.Count() + 1;
                using (ExpressionEnumerator<StatementParameter> items = baseParameters.GetItems())
                {
                    while (items.MoveNext())
                    {
                        rowParameters.Add(items.Current);
                    }
                }
                // Key columns are qualified by the table alias when there is one, and otherwise by
                // the table name, each escaped inside brackets.
                string prefix = "";
                if (!StringUtil.IsNullOrEmpty(base.Table.GetAlias()))
                {
                    prefix = "[" + IdentifierHelper.Escape(base.Table.GetAlias(), "[", "]") + "].";
                }
                else if (!StringUtil.IsNullOrEmpty(base.Table.GetName()))
                {
                    prefix = "[" + IdentifierHelper.Escape(base.Table.GetName(), "[", "]") + "].";
                }
                object[] values = rows.Get(r);
                for (int position = 0; position < keyReader.GetFieldCount(); position++)
                {
                    object value = values[position];
                    if (position > 0)
                    {
                        sql.Append(" AND ");
                    }
                    sql.Append(prefix);
                    sql.Append("[").Append(IdentifierHelper.Escape(!StringUtil.IsNullOrEmpty(keyColumns[position].GetBaseName()) ? keyColumns[position].GetBaseName() : keyColumns[position].GetName(), "[", "]")).Append("]");
                    // A null key cannot match with "=", so it is written as IS NULL and binds no
                    // parameter. For example, keys (Id, Region) with values (7, null) give
                    // [T].[Id]=@3 AND [T].[Region] IS NULL.
                    if (value == null)
                    {
                        sql.Append(" IS NULL");
                    }
                    else
                    {
                        string name = (parameterIndex++).ToString();
                        rowParameters.Add(new StatementParameter(name, keyColumns[position].GetDataType(), value));
                        sql.Append("=").Append("@" + name);
                    }
                }
                IResultReader result = null;
                try
                {
                    // Each row's statement is closed right after its count is read, even when
                    // execution fails.
                    result = this.ExecuteQuery(QueryOperation.Parse(sql.ToString()), rowParameters);
                    affected += result.GetRecordsAffected();
                }
                finally
                {
                    if (result != null)
                    {
                        result.Close();
                    }
                }
            }
            return new AffectedRowsResult(base.Connection, null).WithCount(affected).Build();
        }

        private IResultReader UpdateAssignmentsRowByRow(IResultReader reader, RowList<object> firstRow)
        {
            ColumnInfo[] tableColumns = base.Connection.GetTableColumns(base.Table.GetCatalog(), base.Table.GetSchema(), base.Table.GetName());
            ColumnInfo[] keyColumns = this.GetKeyColumns(tableColumns);
            IExpressionList<EntityProperty> columns;
            if (!base.Connection.GetBool(ColumnKind.ExcludeKeyColumns, false))
            {
                columns = this.parsedStatement.GetOperation().GetColumns();
            }
            else
            {
                columns = this.ExcludeKeyColumns(this.GetParsedStatement().GetOperation().GetColumns(), keyColumns);
                if (this.GetParsedStatement().GetKind() == OperationKind.Update && columns == null)
                {
                    throw ResourceFormatter.Create("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            ColumnFilter allColumns = new ColumnFilter(tableColumns);
            ColumnFilter boundColumns = new ColumnFilter();
            SchemaContext baseParameters = this.parameters;
            // Placeholder numbering starts after the statement's own parameters, so the numbers
            // here match the names bound per row below.
            int parameterIndex = baseParameters.Count() + 1;
            IExpressionList<EntityProperty> assignments = new IExpressionList<EntityProperty>();
            for (int i = 0; columns != null && i < columns.Count(); i++)
            {
                EntityProperty column = columns.Get(i);
                // Literal assignments are kept unchanged. Only column-copy assignments become
                // placeholders and take a position in boundColumns.
                if (column.GetValue() is EntityTypeMarker || column.GetValue() is DistinctSpec)
                {
                    ConstantExpression placeholder = new ConstantExpression("@" + parameterIndex, (ValueSource)null);
                    parameterIndex++;
                    EntityProperty assignment = new EntityTypeMarker(column.GetDialect(), column.GetName(), column.GetTableAlias(), placeholder, column.GetFlags());
                    assignments.Add(assignment);
                    // The target column is looked up by its own name for both arguments. Its
                    // metadata supplies the data type of the bound value.
                    int position = allColumns.IndexOf(column.GetName(), column.GetName());
                    if (position == -1)
                    {
                        throw ResourceFormatter.Create("UpdateStatement", "The column [{0}] does not exist.", new object[] { column.GetName() });
                    }
                    boundColumns.Add(allColumns.Get(position));
                }
                else
                {
                    assignments.Add(column);
                }
            }
            SqlWriter writer = SqlWriter.Create();
            UpdateOperation update = new UpdateOperation((SqlDialect)null);
            update.SetTable(base.Table);
            update.SetColumns(assignments);
            string updateSql = writer.Write(update);
            // Key columns follow the placeholder columns in boundColumns, so the list's positions
            // line up with the reader's columns.
            for (int i = 0; i < keyColumns.Length; i++)
            {
                boundColumns.Add(keyColumns[i]);
            }
            int affected = 0;
            RowList<object[]> rows = new RowList<object[]>();
            if (firstRow != null && firstRow.GetCount() > 0)
            {
                rows.Add(firstRow.ToArray());
            }
            // Rows are buffered before any UPDATE runs, just as in UpdateRowByRow.
            while (reader.Read())
            {
                object[] row = new object[reader.GetColumns().Length];
                for (int i = 0; i < reader.GetColumns().Length; i++)
                {
                    row[i] = reader.GetValue(i);
                }
                rows.Add(row);
            }
            for (int r = 0; r < rows.GetCount(); r++)
            {
                DecimalBuilder sql = new DecimalBuilder(updateSql).Append(" WHERE ");
                SchemaContext rowParameters = new SchemaContext();
                int nextIndex = baseParameters.Count() + 1;
                // The number of placeholders created above. It marks where assignment values end
                // and key values begin in each row.
                int assignmentCount = parameterIndex - baseParameters.Count() - 1;
                using (ExpressionEnumerator<StatementParameter> items = baseParameters.GetItems())
                {
                    while (items.MoveNext())
                    {
                        rowParameters.Add(items.Current);
                    }
                }
                object[] values = rows.Get(r);
                int position = 0;
                // The first assignmentCount values bind to placeholders in order, and nextIndex
                // keeps pace with the numbers given to them.
                for (; position < assignmentCount; position++)
                {
                    object value = values[position];
                    string name = (nextIndex++).ToString();
                    rowParameters.Add(new StatementParameter(name, boundColumns.Get(position).GetDataType(), value));
                }
                // The remaining values are key values. Each one is written as a table-qualified
                // condition, IS NULL for nulls and a new numbered parameter otherwise.
                for (; position < reader.GetFieldCount(); position++)
                {
                    object value = values[position];
                    // The first key condition comes straight after " WHERE ", and each later one
                    // is joined with AND.
                    if (position > assignmentCount)
                    {
                        sql.Append(" AND ");
                    }
                    // Only key conditions whose column metadata carries a table name are qualified
                    // with it.
                    if (!StringUtil.IsNullOrEmpty(boundColumns.Get(position).GetTableName()))
                    {
                        sql.Append("[").Append(IdentifierHelper.Escape(boundColumns.Get(position).GetTableName(), "[", "]")).Append("].");
                    }
                    sql.Append("[").Append(IdentifierHelper.Escape(boundColumns.Get(position).GetName(), "[", "]")).Append("]");
                    if (value == null)
                    {
                        sql.Append(" IS NULL");
                    }
                    else
                    {
                        string name = (nextIndex++).ToString();
                        rowParameters.Add(new StatementParameter(name, boundColumns.Get(position).GetDataType(), value));
                        sql.Append("=").Append("@" + name);
                    }
                }
                IResultReader result = null;
                try
                {
                    result = this.ExecuteQuery(QueryOperation.Parse(sql.ToString()), rowParameters);
                    affected += result.GetRecordsAffected();
                }
                finally
                {
                    if (result != null)
                    {
                        result.Close();
                    }
                }
            }
            return new AffectedRowsResult(base.Connection, null).WithCount(affected).Build();
        }
    }
}
