/*
 * Rewrites an UPDATE statement into one of three execution paths, chosen by a batch mode: mode 0
 * runs the statement as written, mode 1 stages the affected rows in a temporary table and issues a
 * single UPDATE fed by a SELECT, and mode 2 issues one UPDATE per affected row with a WHERE built
 * from that row's values. PrepareExecution binds parameters, runs the schema checks and sets
 * BatchMode. GetBatchModeFor decides the mode and is the only place that sets
 * hasColumnAssignments, so it must run before CreatePlan reads that flag. CreatePlan then runs a
 * select for the affected rows and hands its reader to the bulk or row-by-row updater. Two
 * variants exist: one keyed on the columns the select returns, and one for assignments whose
 * values are columns of joined tables.
 */
using System;
using System.Collections.Generic;

using dii23L;

using ZK2Z;

namespace QueryRewriting
{
    /// <summary>
    ///  Represents the command to execute the Update statement.
    /// </summary>
    internal class UpdateCommandBuilder : InsertCommand
    {
        /// <summary>
        /// Set to true by GetBatchModeFor when any assignment takes its value from a column (a
        /// ColumnReference or AliasedColumn, as in SET A = S.X). It is private and only ever
        /// assigned true. CreatePlan uses it to choose the joined select and the key-based
        /// updaters.
        /// </summary>
        private bool hasColumnAssignments;
        /// <summary>
        /// Lazily filled by GetSchemaColumns. Once set it is returned as is for the life of the
        /// command, even if the query changes afterwards.
        /// </summary>
        private ExpressionList<Expression2> keyColumns;

        /// <summary>
        ///  The initialization.
        /// </summary>
        public UpdateCommandBuilder()
        {
            // cap names the option that ExecuteBulkUpdate reads: when that option's value matches
            // "BULK", a single staged row still goes through the bulk statement instead of falling
            // back to UpdateRows.
            cap = OptionKey.BulkSupport;
        }

        /// <summary>
        ///  Executes the update command and returns its result.
        /// </summary>
        /// 
        /// <returns>
        ///  The result of the update.
        /// </returns>
        public override IItemCollection CreatePlan()
        {
            IItemCollection reader, result;

            // Mode 0: the statement runs as written through GetQuery, and no affected rows are
            // selected first.
            if (BatchMode == 0)
            {
                result = GetQuery();
            }
            else
            {
                // reader starts as null so the finally block can tell whether a select actually
                // ran before something threw.
                reader = null;
                try
                {
                    // Column-valued assignments need the source column values read together with
                    // the keys. That path uses ExecuteJoinedKeySelect, whose value order (assigned
                    // sources first, then keys) is what ExecuteKeyedBulkUpdate and UpdateRowsByKey
                    // consume.
                    if (hasColumnAssignments == true)
                    {
                        reader = ExecuteJoinedKeySelect();

                        // Mode 1 stages the rows for a bulk update. Any other non-zero mode (2
                        // from GetBatchModeFor) updates row by row.
                        if (BatchMode == 1)
                        {
                            result = ExecuteKeyedBulkUpdate(reader);
                        }
                        else
                        {
                            // A null first row means no row was read ahead of time, so every row
                            // comes from the reader.
                            result = UpdateRowsByKey(reader, null);
                        }
                    }
                    else
                    {
                        reader = ExecuteKeySelect();

                        if (BatchMode == 1)
                        {
                            // Mode 1 with plain assignments: the rows returned by the key select
                            // are staged and applied with one UPDATE statement.
                            result = ExecuteBulkUpdate(reader);
                        }
                        else
                        {
                            // Row by row with plain assignments: each selected row becomes one
                            // UPDATE whose WHERE matches every column the select returned.
                            result = UpdateRows(reader, null);
                        }
                    }
                }
                finally
                {
                    // The reader's items are cleared whether the update succeeded or threw. The
                    // result object is returned untouched.
                    if (reader != null)
                    {
                        reader.ClearItems();
                    }
                }
            }
            return result;
        }

        /// <summary>
        ///  Validates the query and checks whether updating is allowed.
        /// </summary>
        public override void ValidateQuery()
        {
            base.ValidateQuery();

            // The read-only check applies only to pass-through commands that carry an UPDATE
            // statement. SY() returns null for other statement kinds.
            if (isPassThrough && query.SY() != null)
            {
                CheckReadOnly(TraceFlags.Update, "UPDATE");
            }
        }

        /// <summary>
        ///  Validates the expected values and determines the execution approach.
        /// </summary>
        public override void PrepareExecution()
        {
            // When ReadLeadingFlag is true, preparation is skipped entirely and BatchMode keeps
            // whatever value it had.
            if (!dataSource.ReadLeadingFlag())
            {
                // Parameters are bound first because later steps, including BuildKeyCondition and
                // BuildSubqueryCommand, copy or look up entries in boundParameters.
                BindParameters();

                // objectName is refreshed only when the rewrite reports success. Otherwise the
                // earlier target is kept.
                if (TryRewriteQuery())
                {
                    objectName = GetObjectNameValue();
                }

                // Statement info is fetched only when the connection builder's J() is false and
                // closeOnCompletion is set.
                if (!dataSource.GetConnectionStringBuilder().J() && closeOnCompletion)
                {
                    GetStatementInfo();
                }

                // When the WritableList option is absent, the checks default to "ReadOnly" only.
                // CheckWritableColumns recognizes "ReadOnly", "Nullable" and "NotExists".
                string[] checks = dataSource.GetStringArrayOptionOr(OptionKey.WritableList, new string[] { "ReadOnly" });
                if (!dataSource.GetConnectionStringBuilder().J() && checks != null && checks.Length > 0)
                {
                    // GetSchemaCache fills schemaCache, which CheckWritableColumns reads as its
                    // table-to-columns map.
                    GetSchemaCache();
                    CheckWritableColumns(dataSource, query.SY(), schemaCache, checks);
                }

                // AllowNonKeyColumnInWhereClause defaults to true. When it is false, the QPn check
                // runs instead and BatchMode is not assigned in this call.
                bool allowNonKeyColumns = dataSource.GetSettingBool("AllowNonKeyColumnInWhereClause", true);
                if (!allowNonKeyColumns)
                {
                    // schemaCache must be loaded before it is handed to QPn.
                    GetSchemaCache();

                    bool matches = new QPn(schemaCache, GetObjectNameValue(), true).rd(query);

                    if (matches)
                    {
                        O(query);
                    }
                }
                else
                {
                    // This is the only place in this class that assigns BatchMode. CreatePlan
                    // later branches on the value.
                    BatchMode = base.GetBatchMode();
                }
            }
        }

        /// <summary>
        ///  Tries to rewrite the query.
        /// </summary>
        /// 
        /// <returns>
        ///  The result of the base implementation.
        /// </returns>
        public override bool TryRewriteQuery()
        {
            bool rewritten = base.TryRewriteQuery();

            return rewritten;
        }

        /// <summary>
        ///  Applies the options of the specified command text.
        /// </summary>
        /// 
        /// <param name="commandText">
        ///  The command text.
        /// </param>
        public override void ApplyOptions(ICommandText commandText)
        {
            base.ApplyOptions(commandText);
        }

        /// <summary>
        ///  Determines whether the update takes its values from a sub-select.
        /// </summary>
        protected internal override bool IsBatchWrapped()
        {
            // True only for an UPDATE that takes its values from a sub-select. A null query or a
            // non-UPDATE statement gives false.
            bool wrapped = query != null && query.SY() != null && query.SY().GetSourceSelect() != null;

            return wrapped;
        }

        /// <summary>
        ///  Gets the table of the sub-select, if any.
        /// </summary>
        protected internal override SelectQuery GetOwnerTable()
        {
            SelectQuery table;

            // Uses the same null chain as IsBatchWrapped, so it returns a table exactly when
            // IsBatchWrapped is true and null otherwise.
            if (query != null && query.SY() != null && query.SY().GetSourceSelect() != null)
            {
                ColumnSetNode source = query.SY().GetSourceSelect();
                table = source.Tv();
            }
            else
            {
                table = null;
            }

            return table;
        }

        /// <summary>
        ///  Gets the batch size.
        /// </summary>
        protected internal override int GetBatchSize()
        {
            // Zero is treated as "not yet computed". If the option lookup itself yields 0, the
            // lookup is repeated on every call.
            if (CachedBatchSize == 0)
            {
                // The computed value is also passed to QueryValidator2.ApplyNullHandling when null
                // values are staged.
                CachedBatchSize = QueryValidator2.GetNullHandlingFlags(dataSource, 2);
            }

            return CachedBatchSize;
        }

        /// <summary>
        ///  Determines whether the command is a bulk operation.
        /// </summary>
        /// 
        /// <returns>
        ///  true if it's a bulk operation;
        ///  otherwise, false.
        /// </returns>
        protected internal override bool UsesBulkInsert()
        {
            // True when the BulkOperation option matches "General", or when the bulk operation
            // names reported for this statement include "BULK_UPDATE". GetBatchModeFor checks
            // "General" first and maps it to row-by-row mode.
            bool isBulk = StringUtil2.uQ("General", dataSource.GetStringOption(OptionKey.BulkOperation)) ||
                          StringUtil2.uo(dataSource.GetBulkOperationNames(query.c()), "BULK_UPDATE");

            return isBulk;
        }

        /// <summary>
        ///  Builds the SQL that updates the target table from the staged rows.
        /// </summary>
        /// 
        /// <param name="assignments">
        ///  The assigned columns.
        /// </param>
        /// 
        /// <param name="columns">
        ///  The additional columns.
        /// </param>
        /// 
        /// <returns>
        ///  The update SQL text.
        /// </returns>
        protected internal override string BuildInsertSelectSql(ExpressionList<Expression2> assignments, ColumnInfo2[] columns)
        {
            // Produces UPDATE <target> (<cols>) (SELECT <cols> FROM <staged>), where <cols> is the
            // printed assignment list followed by one bracketed name per extra column. For
            // example, assignments printing as "A, B" and one key column ID give "A, B, [ID]".
            Printer printer = Printer.b();
            string columnList = printer.Ct(assignments);
            TextBuilder builder = new TextBuilder(columnList);

            foreach (ColumnInfo2 column in columns)
            {
                // The display name is preferred. J() is used only when the display name is empty,
                // the same rule SetColumnValues uses when it maps column positions.
                builder.Md(", [").Md(!StringUtil2.CZ(column.GetDisplayName()) ? column.GetDisplayName() : column.J()).Md("]");
            }

            // columnList is captured as a string here because the same builder then produces the
            // statement text, and the list is emitted twice.
            columnList = builder.ToString();
            builder.k(0);

            string tableName = printer.Cl(objectName);
            // The rows are read from the name NameNormalizer.Ne derives from objectName, while the
            // UPDATE targets objectName itself.
            builder.Md("UPDATE ").Md(tableName).Md(" (").Md(columnList).Md(") (SELECT ").Md(columnList).Md(" FROM ").Md(printer.Cl(NameNormalizer.Ne(objectName))).Md(")");

            string sql = builder.ToString();
            return sql;
        }

        /// <summary>
        ///  Determines the batch mode to use for the specified statement.
        /// </summary>
        /// 
        /// <param name="source">
        ///  The data source.
        /// </param>
        /// 
        /// <param name="statement">
        ///  The statement.
        /// </param>
        /// 
        /// <returns>
        ///  0 to run the statement directly, 1 for a bulk update, 2 for row by row updates.
        /// </returns>
        protected internal override int GetBatchModeFor(IDataSource source, QueryNode statement)
        {
            // Without a usable target name there are no keys to select by, so the statement runs
            // directly.
            if (objectName == null || StringUtil2.CZ(objectName.GetName()))
            {
                return 0;
            }

            // When RequireInCriteria is set, batching is used only for conditions containing an IN
            // comparison, and never when "in" is a configured name.
            if (dataSource.GetBoolOptionOr(OptionKey.RequireInCriteria, false))
            {
                if (dataSource.IsConfiguredName("in") || !HasInCriteria((Expression)statement.Tf()))
                {
                    return 0;
                }
            }

            // The output writer's key store is asked about the query. When no key info is
            // available, batching cannot locate rows, so the mode is 0.
            IKeyStoreSource keySource = dataSource.CreateOutputWriter().Kw(new ConnectionSource(query, timeout, (string)null, (string)null));
            if (keySource.GetKeyInfo() == ResultKind.None)
            {
                return 0;
            }

            UpdateStatement update = query.SY();
            if (update != null)
            {
                ExpressionList<Expression2> assignments = update.GetAssignments();
                if (assignments != null)
                {
                    // Assignments are scanned in order. The first column-valued one sets
                    // hasColumnAssignments and ends the scan. A sub-query value (ProcedureCall)
                    // found before any column-valued assignment forces direct execution.
                    for (int i = 0; i < assignments.l(); i++)
                    {
                        Expression value = assignments.t(i).TM();

                        if (value is ColumnReference || value is AliasedColumn)
                        {
                            hasColumnAssignments = true;
                            break;
                        }

                        if (value is ProcedureCall)
                        {
                            return 0;
                        }
                    }
                }
            }

            // Reserved keys are columns for which StringUtil2.uD reports true on the text resolved
            // for IsValidInWhereFlag. ContainsAllKeys accepts them in the WHERE clause alongside
            // the real keys.
            ExpressionList<Expression2> keys = GetSchemaColumns();
            ExpressionList<Expression2> reservedKeys = new ExpressionList<Expression2>();
            ColumnInfo2[] columns = GetRowTypes(source);

            foreach (ColumnInfo2 column in columns)
            {
                string name = column.J();

                if (StringUtil2.uD(column.ResolveText(IsValidInWhereFlag), false))
                {
                    reservedKeys.Add(new ColumnReference(name, name));
                }
            }

            PredicateNode condition = statement.Tf();
            // An AND of equalities that names every key, and only keys or reserved columns,
            // already targets rows by key. Such a statement runs directly after CheckUpdatable.
            // This shortcut is not taken when values come from columns.
            if (!hasColumnAssignments && ContainsAllKeys(condition, keys, reservedKeys))
            {
                GetSchemaCache();
                CheckUpdatable((QueryNode)query.SY(), schemaCache);
                return 0;
            }

            // "General" forces row-by-row mode. Without this check, UsesBulkInsert would return
            // true for "General" and choose mode 1.
            if (StringUtil2.uQ("General", dataSource.GetStringOption(OptionKey.BulkOperation)))
            {
                return 2;
            }

            // Mode 1 only when the bulk names include BULK_UPDATE; otherwise 2.
            return UsesBulkInsert() ? 1 : 2;
        }

        /// <summary>
        ///  Gets the key columns of the target table.
        /// </summary>
        /// 
        /// <returns>
        ///  The key columns.
        /// </returns>
        protected internal virtual ExpressionList<Expression2> GetSchemaColumns()
        {
            // The provider is fetched from the session and asked once. Later calls return the
            // cached list even if the binder or query has changed.
            if (keyColumns == null)
            {
                HE keyProvider = (HE)session.sn(typeof(HE));

                keyColumns = keyProvider.na(session, GetBinder(), ((QueryExecutor2)this).GetQuery().c());
            }

            return keyColumns;
        }

        /// <summary>
        ///  Constructs the update text with the specified columns and without a WHERE clause.
        /// </summary>
        /// 
        /// <param name="assignments">
        ///  The assigned columns.
        /// </param>
        /// 
        /// <returns>
        ///  The update text.
        /// </returns>
        protected internal virtual string BuildKeySelect(ExpressionList<Expression2> assignments)
        {
            // Despite its name, this prints an UPDATE of the original statement with the given
            // assignments and a null WHERE. UpdateRows appends " WHERE " plus its own per-row
            // terms, so this text must end without a condition.
            UpdateStatement update = ((QueryExecutor2)this).GetQuery().SY();
            Printer printer = Printer.b();

            printer.l(update);
            printer.I(assignments);
            printer.b(null);

            string sql = printer.V();

            return sql;
        }

        /// <summary>
        ///  Gets the select text for the key columns, filtered by the condition of the command.
        /// </summary>
        /// 
        /// <param name="keys">
        ///  The key columns.
        /// </param>
        /// 
        /// <returns>
        ///  The select text.
        /// </returns>
        protected internal virtual string BuildKeyCondition(ExpressionList<Expression2> keys)
        {
            // Every selecting path needs at least one column. An empty list, for example a table
            // without keys, fails here with a general error.
            if (keys.l() == 0)
            {
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                           "This update, delete or upsert operation requires a primary key.");
            }

            // The WHERE comes from the original statement, so its parameters stay valid, and
            // callers run the result with boundParameters.
            PredicateNode condition = ((QueryExecutor2)this).GetQuery().c().Tf();
            SelectNode select = new SelectNode(null);

            select.ix(keys);

            UpdateStatement update = query.SY();

            // A joined UPDATE reads from its FROM tables, so values of joined columns can be
            // selected. Otherwise the select reads only the target object.
            if (update != null && update.GetFromTables() != null && update.GetFromTables().l() > 0)
            {
                select.k(update.GetFromTables());
            }
            else
            {
                select.iM(objectName);
            }

            // Without a condition the select returns the keys of every row of the source.
            if (condition != null)
            {
                select.iw(condition);
            }

            Printer printer = Printer.b();
            printer.k(select);

            string sql = printer.V();
            return sql;
        }

        /// <summary>
        ///  Check whether it includes IN criteria.
        /// </summary>
        /// 
        /// <param name="expression">
        ///  The predicate.
        /// </param>
        /// 
        /// <returns>
        ///  true if it includes IN criteria;
        ///  otherwise, false.
        /// </returns>
        private bool HasInCriteria(Expression expression)
        {
            // Walks AND/OR trees recursively and reports true as soon as any BinaryExpression leaf
            // uses IN. For example, A = @1 AND B IN (@2, @3) gives true. Other node kinds,
            // including null, give false.
            bool found = false;

            if (expression is LogicalCondition)
            {
                LogicalCondition condition = (LogicalCondition)expression;
                if (HasInCriteria(condition.GetLeft()))
                {
                    found = true;
                }
                else if (HasInCriteria(condition.GetRight()))
                {
                    found = true;
                }
            }
            else if (expression is BinaryExpression)
            {
                BinaryExpression comparison = (BinaryExpression)expression;

                if (comparison.G() == ConditionOperator.In)
                {
                    found = true;
                }
            }

            return found;
        }

        /// <summary>
        ///  Executes the command that selects the rows to update.
        /// </summary>
        /// 
        /// <returns>
        ///  The selected rows.
        /// </returns>
        private IItemCollection ExecuteKeySelect()
        {
            BoundCommand command;

            // BuildKeyCommand chooses between a VALUES derived table, a sub-query select and a
            // plain filtered select. The command and its parameter list stay paired because the
            // sub-query form binds a narrower list than boundParameters.
            command = BuildKeyCommand();

            IItemCollection result = ExecuteStatement(command.GetCommand(), command.GetParameters());

            return result;
        }

        /// <summary>
        ///  Selects the assigned columns and the key columns of the joined tables.
        /// </summary>
        /// 
        /// <returns>
        ///  The selected rows.
        /// </returns>
        private IItemCollection ExecuteJoinedKeySelect()
        {
            ExpressionList<Expression2> selected;
            ExpressionList<Expression2> assignments;
            ColumnInfo2[] columns;

            selected = new ExpressionList<Expression2>();

            // Assignment sources are collected first, in assignment order, so each selected row
            // starts with the SET values. UpdateRowsByKey binds exactly that many leading values
            // to its replaced SET parameters.
            assignments = query.c().Th();

            for (int i = 0; i < assignments.l(); ++i)
            {
                Expression value = assignments.t(i).TM();

                // Only column-valued assignments contribute. Constants are applied from the
                // statement itself later.
                if (value is ColumnReference)
                {
                    selected.Add((ColumnReference)value);
                }
                else if (value is AliasedColumn)
                {
                    selected.Add((AliasedColumn)value);
                }
            }

            // Columns flagged by SS() are appended after the assignment sources, each qualified by
            // the table found for it.
            columns = GetRowTypes(GetBinder());

            for (int i = 0; i < columns.Length; ++i)
            {
                ColumnInfo2 column = columns[i];

                string name = column.J();

                if (column.SS())
                {
                    SelectQuery table = FindTargetTable(column);
                    if (table == null)
                    {
                        // A flagged column whose table (Y()) cannot be found among the FROM tables
                        // or their nested sources stops the update with a general error.
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The table [{0}] does not exist.", column.Y());
                    }
                    selected.Add(new ColumnReference(table, name, name));
                }
            }

            string sql = BuildKeyCondition(selected);

            // The select reuses the original WHERE clause, so it runs with the statement's bound
            // parameters.
            IItemCollection result = ExecuteStatement(ICommandText.J(sql), boundParameters);

            return result;
        }

        /// <summary>
        ///  Gets a table from the target table list by the table of the column.
        /// </summary>
        /// 
        /// <param name="column">
        ///  The column whose table is looked for.
        /// </param>
        /// 
        /// <returns>
        ///  The target table if found; null if otherwise.
        /// </returns>
        private SelectQuery FindTargetTable(ColumnInfo2 column)
        {
            // With a FROM list, each table is searched in order and the first match wins. Without
            // one, only objectName is searched.
            ExpressionList<SelectQuery> tables = query.SY().GetFromTables();
            if (tables != null && tables.l() > 0)
            {
                for (int i = 0; i < tables.l(); ++i)
                {
                    SelectQuery table = FindTable(tables.t(i), column);

                    if (table != null)
                    {
                        return table;
                    }
                }
            }
            else
            {
                return FindTable(objectName, column);
            }

            return null;
        }

        /// <summary>
        ///  Searches the specified table and its joins for the table of the column.
        /// </summary>
        /// 
        /// <param name="table">
        ///  The table to search.
        /// </param>
        /// 
        /// <param name="column">
        ///  The column whose table is looked for.
        /// </param>
        /// 
        /// <returns>
        ///  The table if found; null if otherwise.
        /// </returns>
        private SelectQuery FindTable(SelectQuery table, ColumnInfo2 column)
        {
            SelectQuery found;
            TableSource source;

            if (table == null)
            {
                return null;
            }

            // The match is by name through StringUtil2.uQ against the column's table name Y(). The
            // search is depth first: the table itself, then the source returned by GetWhere().V(),
            // then GetParent().
            if (StringUtil2.uQ(table.GetName(), column.Y()))
            {
                return table;
            }

            source = table.GetWhere();
            if (source != null && source.V() != null)
            {
                found = FindTable(source.V(), column);
                if (found != null)
                {
                    return found;
                }
            }

            if (table.GetParent() != null)
            {
                found = FindTable(table.GetParent(), column);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        ///  Builds the command that selects the rows to update.
        /// </summary>
        /// 
        /// <returns>
        ///  The command with its parameters.
        /// </returns>
        private BoundCommand BuildKeyCommand()
        {
            ExpressionList<Expression2> keys = GetSchemaColumns();
            PredicateNode condition = query.c().Tf();

            if (condition != null)
            {
                // Special case: a single key compared with IN, as in WHERE ID IN (...). Both the
                // key count of exactly one and a name match are required, otherwise the plain
                // select further down is used.
                if (condition is BinaryExpression && ((BinaryExpression)condition).U() is ColumnReference && ((BinaryExpression)condition).G() == ConditionOperator.In)
                {
                    BinaryExpression comparison = (BinaryExpression)condition;
                    ColumnReference column = (ColumnReference)comparison.U();

                    if (keys.l() == 1 && StringUtil2.uQ(column.F(), keys.t(0).F()))
                    {
                        string keyName = keys.t(0).F();
                        Expression values = comparison.N();

                        // For a literal list, each IN value becomes one row of the derived table.
                        // For example, WHERE ID IN (@1, @2) yields two rows.
                        if (values is ArgumentHolder)
                        {
                            ExpressionList<Expression> rows = new ExpressionList<Expression>();

                            foreach (Expression value in ((ArgumentHolder)values).X())
                            {
                                rows.Add(value);
                            }

                            return BuildValuesCommand(keys, rows);
                        }

                        // For a sub-query, the key values are read from the sub-query itself, with
                        // only its own parameters bound.
                        if (values is ProcedureCall)
                        {
                            return BuildSubqueryCommand((ProcedureCall)values, keyName);
                        }
                    }
                }
                else if ((condition is BinaryExpression && ((BinaryExpression)condition).G() == ConditionOperator.Equal) || condition is LogicalCondition)
                {
                    ExpressionList<Expression> rows = CollectKeyValues(condition, keys);

                    if (rows != null)
                    {
                        return BuildValuesCommand(keys, rows);
                    }
                }
            }

            // Fallback: select the key columns from the target filtered by the original condition.
            string sql = BuildKeyCondition(keys);

            return new BoundCommand(ICommandText.J(sql), boundParameters);
        }

        /// <summary>
        ///  Builds a select over a derived table of the given key values.
        /// </summary>
        /// 
        /// <param name="keys">
        ///  The key columns.
        /// </param>
        /// 
        /// <param name="rows">
        ///  The key values, one entry per row.
        /// </param>
        /// 
        /// <returns>
        ///  The command with its parameters.
        /// </returns>
        private BoundCommand BuildValuesCommand(ExpressionList<Expression2> keys, ExpressionList<Expression> rows)
        {
            // Builds a select of the key columns over a derived table holding the given rows. It
            // has one column per key name and carries the target's catalog, schema and alias, so
            // key references resolve as they would on the target.
            SelectNode select = new SelectNode(null);
            ExpressionList<Expression> columnNames = new ExpressionList<Expression>();

            foreach (Expression2 key in keys)
            {
                columnNames.Add(new ColumnReference(key.F()));
            }

            TableSource2 values = new TableSource2("VALUES_DERIVED_TABLE", objectName.GetAlias(), rows, columnNames);
            SelectQuery source = SelectQuery.StartQualified(objectName.GetCatalog(), objectName.GetSchema(), "VALUES_DERIVED_TABLE").N(objectName.GetAlias()).E(null).G(null).H(null).m(values).S();

            select.iM(source);
            select.ix(keys);

            Printer printer = Printer.b();
            printer.k(select);

            // boundParameters is passed because the row values are the original statement's
            // variables.
            return new BoundCommand(ICommandText.J(printer.V()), boundParameters);
        }

        /// <summary>
        ///  Builds a select that takes the key values from the sub-query of an IN criteria.
        /// </summary>
        /// 
        /// <param name="subquery">
        ///  The sub-query.
        /// </param>
        /// 
        /// <param name="keyName">
        ///  The name of the key column.
        /// </param>
        /// 
        /// <returns>
        ///  The command with its parameters.
        /// </returns>
        private BoundCommand BuildSubqueryCommand(ProcedureCall subquery, string keyName)
        {
            // Only the first selected item of the sub-query is used, combined with the key name.
            // Extra selected items are ignored.
            ColumnSetNode inner = subquery.N();
            ExpressionList<Expression2> selected = subquery.N().Th();

            if (selected == null || selected.l() == 0)
            {
                // A sub-query with no selected columns cannot supply key values.
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                           "There should be at least one column for the IN criteria.");
            }

            SelectNode select = new SelectNode(null);
            ExpressionList<Expression2> columns = new ExpressionList<Expression2>();

            columns.Add(new ColumnReference(selected.t(0).t(), keyName));
            select.ix(columns);

            // The sub-query becomes the select's source under the target's name.
            SelectQuery source = SelectQuery.StartNestedQuery(inner).W(objectName.GetName()).W();
            select.iM(source);

            // Only parameters the sub-query references are bound, looked up by name in
            // boundParameters. Unnamed variables are skipped. An unknown name fails unless the
            // session's AllowUserVariables setting (default false) is true.
            BindParameterList parameters = new BindParameterList();
            ExpressionList<VariableExpression> variables = ((QueryNode)inner).D();

            if (variables != null)
            {
                foreach (VariableExpression variable in variables)
                {
                    if (!variable.HasName())
                    {
                        continue;
                    }

                    BindParameter parameter = ColumnMapRewriter.U(boundParameters, variable.GetName());

                    if (parameter != null)
                    {
                        parameters.Add(parameter);
                    }
                    else if (!session.Po("AllowUserVariables", false))
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                                   "Unable to bind the parameter: {0}.",
                                   variable.GetName());
                    }
                }
            }

            return new BoundCommand(ICommandText.J(Printer.b().CU(select)), parameters);
        }

        private static void CheckUpdatable(QueryNode statement, PropertyDictionary<string, ColumnList2> tables)
        {
            // With no statement or no schema map there is nothing to check.
            if (statement == null || tables == null)
            {
                return;
            }

            bool hasSourceSelect = statement is UpdateStatement && ((UpdateStatement)statement).GetSourceSelect() != null;
            bool hasSelectSource = statement is SimpleSelect && ((SimpleSelect)statement).c() != null;

            // Statements whose values come from a sub-select are not checked.
            if (hasSourceSelect || hasSelectSource)
            {
                return;
            }

            if (statement is UpdateStatement || statement is SimpleSelect)
            {
                // Columns are looked up by the lowercased target name, matching how the schema
                // cache is keyed in CheckWritableColumns.
                ColumnList2 columns = tables.Y(statement.W().ToLower());

                // A missing condition is rejected with error 405 before any column is inspected.
                if (statement.Tf() == null)
                {
                    throw ErrorMessages2.CreateException(405);
                }

                int keyCount = 0;
                bool allFound = true;

                // Columns are counted when IsReadOnly(i) reports true. If none are counted, or a
                // counted name is not found by ContainsName, error 405 is thrown.
                for (int i = 0; i < columns.Count(); i++)
                {
                    if (columns.IsReadOnly(i))
                    {
                        keyCount++;
                        string name = columns.GetItemAt(i);

                        if (!columns.ContainsName(name))
                        {
                            allFound = false;
                            break;
                        }
                    }
                }

                if (keyCount == 0 || !allFound)
                {
                    throw ErrorMessages2.CreateException(405);
                }
            }
        }

        private static void CheckWritableColumns(Connection connection, UpdateStatement update, PropertyDictionary<string, ColumnList2> tables, string[] checks)
        {
            ColumnList2 columns;
            bool checkReadOnly, checkNullable;

            // Checks run only for updates without a source select whose target appears in the
            // schema map. Otherwise they are silently skipped.
            if (update == null || tables == null)
            {
                return;
            }

            if (update.GetSourceSelect() == null)
            {
                columns = tables.Y(update.W().ToLower());
                if (columns != null)
                {
                    // uz returns -1 for an absent name, so each check is enabled only when its
                    // name is in the list. For example, {"ReadOnly", "NotExists"} turns on the
                    // first and third checks.
                    checkReadOnly = StringUtil2.uz(checks, "ReadOnly") > -1;
                    checkNullable = StringUtil2.uz(checks, "Nullable") > -1;
                    bool checkExists = StringUtil2.uz(checks, "NotExists") > -1;

                    foreach (Expression2 assignment in update.GetAssignments())
                    {
                        bool exists = columns.ContainsName(assignment.F());

                        // Assigning to a computed column fails unless the connection setting
                        // allowreadonlycolumnsinupdate (default false) is true.
                        if (checkReadOnly && exists && columns.IsComputedByName(assignment.F()) && !connection.GetSettingBool("allowreadonlycolumnsinupdate", false))
                        {
                            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                                       "Column [{0}] could not be updated. This column is read-only.",
                                       assignment.F());
                        }

                        // The null check applies only to existing non-key columns. It throws when
                        // the value is a ColumnAlias, or an AliasedColumn or VariableExpression
                        // with Tw() true, whose Ta() equals SqlValue.F().
                        if (checkNullable && exists && !columns.IsKeyByName(assignment.F()))
                        {
                            Expression value = assignment.TM();

                            if (value is ColumnAlias && assignment.TM().Ta() == SqlValue.F())
                            {
                                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                                           "Column [{0}] could not be updated. This column can`t be null.",
                                           assignment.F());
                            }
                            else if (value is AliasedColumn && assignment.TM().Tw() && assignment.TM().Ta() == SqlValue.F())
                            {
                                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                                           "Column [{0}] could not be updated. This column can`t be null.",
                                           assignment.F());
                            }
                            else if (value is VariableExpression && assignment.TM().Tw() && assignment.TM().Ta() == SqlValue.F())
                            {
                                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                                           "Column [{0}] could not be updated. This column can`t be null.",
                                           assignment.F());
                            }
                        }

                        // With NotExists enabled, an assignment to a column absent from the schema
                        // fails. Assignments earlier in the list have already passed their checks
                        // by then.
                        if (checkExists && !exists)
                        {
                            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                                       "Column [{0}] could not be updated. This column doesn't exist.",
                                       assignment.F());
                        }
                    }
                }
            }
        }

        private static bool IsOnlyOperator(Expression expression, LogicalOperator logicalOperator)
        {
            LogicalCondition condition;
            bool result;

            // True when every LogicalCondition in the tree has the given kind. Non-logical nodes,
            // including null, count as true. For example, A = 1 AND (B = 2 OR C = 3) gives false
            // for AND.
            if (expression is LogicalCondition)
            {
                condition = (LogicalCondition)expression;

                if (condition.GetKind() != logicalOperator)
                {
                    result = false;
                }
                else
                {
                    if (IsOnlyOperator(condition.GetLeft(), logicalOperator) == false || IsOnlyOperator(condition.GetRight(), logicalOperator) == false)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        private static bool UsesOnlyComparison(Expression expression, ConditionOperator comparisonOperator)
        {
            LogicalCondition condition;
            BinaryExpression comparison;

            // Descends only through LogicalCondition nodes. Every BinaryExpression leaf must use
            // the given operator. Nodes of any other kind pass.
            if (expression is LogicalCondition)
            {
                condition = (LogicalCondition)expression;
                if (UsesOnlyComparison(condition.GetLeft(), comparisonOperator) == false || UsesOnlyComparison(condition.GetRight(), comparisonOperator) == false)
                {
                    return false;
                }
            }
            else if (expression is BinaryExpression)
            {
                comparison = (BinaryExpression)expression;

                if (comparison.G() != comparisonOperator)
                {
                    return false;
                }
            }

            return true;
        }

        private static ExpressionList<Expression> CollectKeyValues(PredicateNode condition, ExpressionList<Expression2> keys)
        {
            ExpressionList<Expression> rows;

            // Rows are built by CollectKeyValueRows and accepted only if every row holds exactly
            // one value per key. For keys (A, B), the condition (A = @1 AND B = @2) OR (A = @3 AND
            // B = @4) gives rows [@1, @2] and [@3, @4], while A = @1 alone leaves [@1, null] and
            // returns null.
            if (CollectKeyValueRows(condition, keys, rows = new ExpressionList<Expression>()) == true)
            {
                bool complete;

                complete = true;

                foreach (ArgumentHolder row in rows)
                {
                    Expression[] values = row.X();

                    if (values.Length != keys.l())
                    {
                        complete = false;
                        break;
                    }

                    foreach (Expression value in values)
                    {
                        // A null slot means some key had no value in that OR branch, so the
                        // derived table cannot represent the filter.
                        if (value == null)
                        {
                            complete = false;
                            break;
                        }
                    }

                    if (complete == false)
                    {
                        break;
                    }
                }

                if (complete == true)
                {
                    return rows;
                }
            }

            return null;
        }

        /// <summary>
        ///  Collects the values compared with the key columns, one row per OR branch.
        /// </summary>
        /// 
        /// <param name="condition">
        ///  The conditions.
        /// </param>
        /// 
        /// <param name="keys">
        ///  The key columns.
        /// </param>
        /// 
        /// <param name="rows">
        ///  The collected rows of key values.
        /// </param>
        /// 
        /// <returns>
        ///  true if the condition consists only of key comparisons;
        ///  otherwise, false.
        /// </returns>
        private static bool CollectKeyValueRows(PredicateNode condition, ExpressionList<Expression2> keys, ExpressionList<Expression> rows)
        {
            if (condition != null && rows != null)
            {
                // Accepted shapes: column = variable equalities (either side order) on key
                // columns, combined by AND within a row, with OR starting a new row. Anything else
                // returns false.
                if (condition is BinaryExpression)
                {
                    BinaryExpression comparison = (BinaryExpression)condition;

                    if (comparison.G() != ConditionOperator.Equal)
                    {
                        return false;
                    }

                    Expression2 column;
                    Expression value;
                    // Comparisons with constants, other columns or other expression kinds are
                    // rejected. Only variables can become derived-table values.
                    if (comparison.U() is ColumnReference && comparison.N() is VariableExpression)
                    {
                        column = (Expression2)comparison.U();
                        value = comparison.N();
                    }
                    else if (comparison.N() is ColumnReference && comparison.U() is VariableExpression)
                    {
                        column = (Expression2)comparison.N();
                        value = comparison.U();
                    }
                    else { return false; }

                    // The column is matched to a key by name. The value goes into the current
                    // (last) row at that key's index. A column that is not a key drops out of the
                    // loop and returns false.
                    for (int i = 0; i < keys.l(); ++i)
                    {
                        if (StringUtil2.uQ(keys.t(i).F(), column.F()))
                        {
                            // A condition with no OR reaches its first leaf with no row yet, so a
                            // single row is created on demand.
                            if (rows.l() == 0)
                            {
                                rows.Add(new ArgumentHolder(new Expression[keys.l()]));
                            }

                            Expression[] values = ((ArgumentHolder)rows.t(rows.l() - 1)).X();
                            // The same key appearing twice in one row, as in A = @1 AND A = @2,
                            // cannot be expressed as one row, so it fails.
                            if (values[i] != null)
                                return false;

                            values[i] = value;

                            return true;
                        }
                    }
                }
                else if (condition is LogicalCondition)
                {
                    if (((LogicalCondition)condition).GetKind() == LogicalOperator.BinaryAnd)
                    {
                        bool leftValid = false;
                        Expression left = ((LogicalCondition)condition).GetLeft();

                        // Each side of an AND must be another AND or a single comparison. An OR
                        // nested under an AND would need several rows and is rejected.
                        if (left is LogicalCondition && ((LogicalCondition)left).GetKind() == LogicalOperator.BinaryAnd)
                        {
                            leftValid = true;
                        }
                        else if (left is BinaryExpression)
                        {
                            leftValid = true;
                        }

                        bool rightValid = false;
                        Expression right = ((LogicalCondition)condition).GetRight();

                        if (right is LogicalCondition && ((LogicalCondition)right).GetKind() == LogicalOperator.BinaryAnd)
                        {
                            rightValid = true;
                        }
                        else if (right is BinaryExpression)
                        {
                            rightValid = true;
                        }

                        if (leftValid && rightValid)
                        {
                            return CollectKeyValueRows((PredicateNode)left, keys, rows) && CollectKeyValueRows((PredicateNode)right, keys, rows);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (((LogicalCondition)condition).GetKind() == LogicalOperator.BinaryOr)
                    {
                        bool leftCollected;
                        bool rightCollected;

                        Expression left = ((LogicalCondition)condition).GetLeft();

                        // Each OR branch opens a fresh row before it is collected, so its values
                        // cannot mix with the previous branch. A nested OR as a branch is
                        // rejected.
                        if (left is LogicalCondition && ((LogicalCondition)left).GetKind() == LogicalOperator.BinaryAnd)
                        {
                            rows.Add(new ArgumentHolder(new Expression[keys.l()]));
                            leftCollected = CollectKeyValueRows((PredicateNode)left, keys, rows);
                        }
                        else if (left is BinaryExpression)
                        {
                            rows.Add(new ArgumentHolder(new Expression[keys.l()]));
                            leftCollected = CollectKeyValueRows((PredicateNode)left, keys, rows);
                        }
                        else
                        {
                            leftCollected = false;
                        }

                        Expression right = ((LogicalCondition)condition).GetRight();

                        if (right is LogicalCondition && ((LogicalCondition)right).GetKind() == LogicalOperator.BinaryAnd)
                        {
                            rows.Add(new ArgumentHolder(new Expression[keys.l()]));
                            rightCollected = CollectKeyValueRows((PredicateNode)right, keys, rows);
                        }
                        else if (right is BinaryExpression)
                        {
                            rows.Add(new ArgumentHolder(new Expression[keys.l()]));
                            rightCollected = CollectKeyValueRows((PredicateNode)right, keys, rows);
                        }
                        else
                        {
                            rightCollected = false;
                        }

                        return leftCollected && rightCollected;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///  Checks whether the key criteria are all included in where clauses.
        /// </summary>
        /// 
        /// <param name="where">
        ///  The where clauses.
        /// </param>
        /// 
        /// <param name="keys">
        ///  The key columns.
        /// </param>
        /// 
        /// <param name="reservedKeys">
        ///  The reserved key columns.
        /// </param>
        /// 
        /// <returns>
        ///  true if all key criteria are in the where clauses;
        ///  otherwise, false.
        /// </returns>
        private bool ContainsAllKeys(PredicateNode where, ExpressionList<Expression2> keys, ExpressionList<Expression2> reservedKeys)
        {
            // Only pure AND chains of equalities can pin every key, so any OR or other comparison
            // operator fails at once.
            if (!IsOnlyOperator(where, LogicalOperator.BinaryAnd))
            {
                return false;
            }

            if (!UsesOnlyComparison(where, ConditionOperator.Equal))
            {
                return false;
            }

            // With no keys there is nothing to require, so any such AND chain passes.
            if (keys.l() == 0)
            {
                return true;
            }

            // Allowed names are lowercased keys plus reserved columns. Lookups below lowercase as
            // well, so case differences do not matter.
            PropertyDictionary<string, Expression2> allowed = new PropertyDictionary<string, Expression2>();

            foreach (Expression2 key in keys)
            {
                allowed.W(key.F().ToLower(), key);
            }

            foreach (Expression2 key in reservedKeys)
            {
                allowed.W(key.F().ToLower(), key);
            }

            // The names of the flattened condition nodes are gathered. A condition yielding no
            // nodes fails.
            ResultList<Expression2> nodes = NodeCollector.Flatten(where);

            if (nodes == null || nodes.ra() == 0)
            {
                return false;
            }

            PropertyDictionary<string, Expression2> found = new PropertyDictionary<string, Expression2>();
            foreach (Expression2 node in nodes)
            {
                var name = node.F();
                found.W(name.ToLower(), node);
            }

            // Every key must be compared somewhere, and every compared name must be a key or
            // reserved column. For keys [ID] and reserved [VER], ID = @1 AND VER = @2 passes,
            // while ID = @1 AND NAME = @2 fails.
            foreach (Expression2 key in keys)
            {
                if (!found.ContainsKey(key.F().ToLower()))
                {
                    return false;
                }
            }

            Cursor names = found.G();
            while (names.xi())
            {
                string name = (string)names.xC();

                if (!allowed.ContainsKey(name))
                {
                    return false;
                }
            }

            return true;
        }

        private ColumnInfo2[] OrderColumns(ExpressionList<Expression2> assignments, ColumnInfo2[] columns)
        {
            ResultList<ColumnInfo2> ordered = new ResultList<ColumnInfo2>();
            ResultList<ColumnInfo2> keyList = new ResultList<ColumnInfo2>();

            System.Collections.Generic.HashSet<string> keyNames =
            new System.Collections.Generic.HashSet<string>();
            ExpressionList<Expression2> keys = new ExpressionList<Expression2>();

            // Key names come from the HE provider for updates, or from the ISessionFactory
            // service's CreateSession for upserts. Either may be missing or return null, leaving
            // the list empty.
            if (((QueryExecutor2)this).GetQuery().Y() == ChangeOperation.Update)
            {
                HE keyProvider = (HE)session.sn(typeof(HE));

                if (keyProvider != null)
                {
                    ExpressionList<Expression2> provided = keyProvider.na(session, GetBinder(), ((QueryExecutor2)this).GetQuery().c());

                    if (provided != null)
                    {
                        keys = provided;
                    }
                }
            }
            else if (((QueryExecutor2)this).GetQuery().Y() == ChangeOperation.Upsert)
            {
                ISessionFactory factory = (ISessionFactory)session.sn(typeof(ISessionFactory));

                if (factory != null)
                {
                    ExpressionList<Expression2> provided = factory.CreateSession(session, GetBinder(), ((QueryExecutor2)this).GetQuery().c());

                    if (provided != null)
                    {
                        keys = provided;
                    }
                }
            }

            if (keys.l() > 0)
            {
                foreach (Expression2 key in keys)
                {
                    // Names are normalized with StringUtil2.Cf on both sides, so the comparison
                    // below ignores whatever Cf normalizes.
                    keyNames.Add(StringUtil2.Cf(key.F()));
                }
            }

            foreach (ColumnInfo2 column in columns)
            {
                // With no provided keys, the column's own SS() flag decides. Columns that are
                // neither keys nor assigned are left out of the staged table.
                bool isKey = keyNames.Count == 0 ? column.SS() : keyNames.Contains(StringUtil2.Cf(column.J()));

                if (isKey)
                {
                    keyList.Add(column);
                }
                else if (assignments != null)
                {
                    foreach (Expression2 assignment in assignments)
                    {
                        string name = assignment.F();
                        if (StringHelper.F(name, column.J()))
                        {
                            ordered.Add(column);
                            break;
                        }
                    }
                }
            }

            // Key columns follow the assigned columns. This is the assignment-first order that
            // SetColumnValues, SetKeyColumnValues and BuildInsertSelectSql also use.
            ordered.c(keyList);

            ColumnInfo2[] result = ordered.Y(typeof(ColumnInfo2));

            return result;
        }

        /// <summary>
        ///  Sets the values of the columns.
        /// </summary>
        /// 
        /// <param name="assignments">
        ///  The assigned columns.
        /// </param>
        /// 
        /// <param name="columns">
        ///  The dependent columns.
        /// </param>
        /// 
        /// <param name="columnIndexes">
        ///  The table-column name list.
        /// </param>
        /// 
        /// <param name="values">
        ///  The parameter list.
        /// </param>
        private void SetColumnValues(ExpressionList<Expression2> assignments, ColumnInfo2[] columns, FPS columnIndexes, RowValues values)
        {
            // Builds the template row for ExecuteBulkUpdate. One value per assignment at positions
            // 0..n-1, with assignment names lowercased in the index map, then one index per reader
            // column. For SET A = 1, B = NULL with reader column ID, the indexes are a→0, b→1,
            // ID→2, and each row later appends its ID value.
            int i = 0;

            if (assignments != null)
            {
                ValueConverter2 converter = dataSource.CreateBulkCommand();

                foreach (Expression2 assignment in assignments)
                {
                    Expression value = assignment.TM();
                    // Sub-query values cannot be staged as text, so they fail with NotImplemented.
                    if (value is ProcedureCall)
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotImplemented,
                                   "SubQuery is not supported in a Update statement.");
                    }

                    SqlValue constant = assignment.l();
                    if (constant != null)
                    {
                        // A null constant goes through ApplyNullHandling with the batch size.
                        // Other constants are converted by the bulk converter. A non-constant
                        // value is staged as the text "NULL".
                        if (ValueKind.Null == constant.c())
                        {
                            values.Add(QueryValidator2.ApplyNullHandling(null, GetBatchSize()));
                        }
                        else
                        {
                            values.Add(converter.ToText(constant.k()));
                        }
                    }
                    else
                    {
                        values.Add("NULL");
                    }

                    columnIndexes.b(assignment.F().ToLower(), i++);
                }
            }

            if (columns != null)
            {
                foreach (ColumnInfo2 column in columns)
                {
                    // Reader columns use the display name when present, otherwise J(). This
                    // matches BuildInsertSelectSql and differs from the lowercasing applied to
                    // assignment names.
                    columnIndexes.b(!StringUtil2.CZ(column.GetDisplayName()) ? column.GetDisplayName() : column.J(), i++);
                }
            }
        }

        /// <summary>
        ///  Sets the values of the columns.
        /// </summary>
        /// 
        /// <param name="assignments">
        ///  The assigned columns.
        /// </param>
        /// 
        /// <param name="keyColumnInfos">
        ///  The key columns.
        /// </param>
        /// 
        /// <param name="columnIndexes">
        ///  The table-column name list.
        /// </param>
        /// 
        /// <param name="values">
        ///  The parameter list.
        /// </param>
        private void SetKeyColumnValues(ExpressionList<Expression2> assignments, ColumnInfo2[] keyColumnInfos, FPS columnIndexes, RowValues values)
        {
            // Like SetColumnValues, but values must already be sized, since slots are written by
            // index. Column-valued assignments leave their slot empty for ExecuteKeyedBulkUpdate
            // to fill from each reader row. For SET A = S.X, C = 5 with key ID, the template is
            // [null, "5", null], and a reader row (x, id) fills it to [x, "5", id].
            int i = 0;

            if (assignments != null)
            {
                ValueConverter2 converter = dataSource.CreateBulkCommand();

                for (int index = 0; index < assignments.l(); ++index)
                {
                    Expression2 assignment = assignments.t(index);
                    // Every assignment gets an index, including column-valued ones, so positions
                    // line up with the reader's assignment-first value order.
                    columnIndexes.b(assignment.F().ToLower(), i++);

                    if (!(assignment.TM() is ColumnReference) && !(assignment.TM() is AliasedColumn))
                    {
                        if (assignment.TM() is ProcedureCall)
                        {
                            throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotImplemented,
                                       "SubQuery is not supported in a Update statement.");
                        }
                        SqlValue constant = assignment.l();
                        if (constant != null)
                        {
                            if (ValueKind.Null == constant.c())
                            {
                                values.W(index, QueryValidator2.ApplyNullHandling(null, GetBatchSize()));
                            }
                            else
                            {
                                values.W(index, converter.ToText(constant.k()));
                            }
                        }
                        else
                        {
                            values.W(index, "NULL");
                        }
                    }
                }
            }

            if (keyColumnInfos != null)
            {
                foreach (ColumnInfo2 column in keyColumnInfos)
                {
                    // Key columns are indexed by J() only, unlike SetColumnValues, which prefers
                    // the display name.
                    columnIndexes.b(column.J(), i++);
                }
            }
        }

        private ExpressionList<Expression2> RemoveKeyAssignments(ExpressionList<Expression2> assignments, ColumnInfo2[] columns)
        {
            ExpressionList<Expression2> remaining;
            ExpressionList<Expression2> result;

            // Removes assignments that target columns flagged SS() whose display name matches.
            // Callers compare the count before and after to detect an attempt to change a key.
            if (assignments == null)
            {
                result = null;
            }
            else
            {
                remaining = new ExpressionList<Expression2>();
                foreach (Expression2 assignment in assignments)
                {
                    string name = assignment.F();
                    bool isKey = false;

                    foreach (ColumnInfo2 column in columns)
                        if (column.SS() && StringHelper.F(name, column.GetDisplayName()))
                        {
                            isKey = true;
                            break;
                        }

                    if (!isKey)
                    {
                        remaining.Add(assignment);
                    }
                }

                // An empty remainder is returned as null, not as an empty list. Callers treat null
                // as "every assignment hit a key".
                result = remaining.l() == 0 ? null : remaining;
            }

            return result;
        }

        /// <summary>
        ///  Stages the selected rows and executes the bulk update.
        /// </summary>
        /// <param name="reader">The selected rows.</param>
        /// <returns>The result of the update.</returns>
        private IItemCollection ExecuteBulkUpdate(IItemCollection reader)
        {
            // Flow: create the staged table, fill one staged row per reader row, then run a single
            // UPDATE that reads the staged rows. The finally block drops the staged table and
            // releases the cache on every exit, including exceptions and the early returns.
            BulkRowsManager bulkRows = dataSource.GetTableCache();

            try
            {
                ColumnInfo2[] columns = reader.GetAllItems();
                ExpressionList<Expression2> assignments = ((QueryExecutor2)this).GetQuery().c().Th();

                // Unless CallableRowsChanged is set, an UPDATE that assigns a key column fails,
                // because the staged rows are matched back by key.
                if (!dataSource.GetBoolOptionOr(OptionKey.CallableRowsChanged, false))
                {
                    int count = assignments.l();

                    assignments = RemoveKeyAssignments(assignments, columns);
                    if (((QueryExecutor2)this).GetQuery().Y() == ChangeOperation.Update && (assignments == null || count != assignments.l()))
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotImplemented,
                                   "Unable to update the key column, the data source does not allow it to be updated.");
                    }
                }

                // The staged table holds the assigned non-key columns followed by the key columns
                // of the target, in the order OrderColumns gives.
                ColumnInfo2[] tableColumns = OrderColumns(assignments, dataSource.GetProcedures(objectName.GetCatalog(), objectName.GetSchema(), objectName.GetName()));
                bulkRows.CreateTableWithColumns(objectName, tableColumns);

                ValueConverter2 converter = dataSource.CreateBulkCommand();

                FPS columnIndexes = new FPS();
                RowValues values = new RowValues();

                // Built once. Each reader row works on a clone, so the constants are shared and
                // the template itself is never changed.
                this.SetColumnValues(assignments, columns, columnIndexes, values);

                ResultList<object> lastRow = new ResultList<object>();
                int rowCount = 0;
                // The loop advances while reader.IsReadOnly() returns true, consuming the reader.
                // This is why the single-row fallback must be given lastRow.
                while (reader.IsReadOnly())
                {
                    // lastRow keeps only the most recent row's raw values. When exactly one row
                    // was read, it is that row.
                    lastRow.Clear();

                    ResultRow row = RowFactory.CreateRow();
                    row.BC(true);

                    RowValues rowValues = (RowValues)values.Clone();

                    for (int j = 0; j < reader.GetItemCount(); j++)
                    {
                        object value = reader.GetItemAt(j);
                        lastRow.Add(value);

                        string text = converter.ToText(value);
                        // Row values are appended after the template's assignment values, matching
                        // the indexes from SetColumnValues.
                        rowValues.Add(text);
                    }

                    row.Bi(columnIndexes);
                    row.Bv(rowValues);

                    bulkRows.InsertRows(objectName, row);

                    ++rowCount;
                }

                if (rowCount == 0)
                {
                    // Nothing matched, so the result reports a count of 0 without running the
                    // update.
                    IItemCollection empty = new ResultSetBuilder(dataSource, null).CreateSizedResult(0).GetResult();

                    return empty;
                }

                bool isBulk = StringUtil2.uQ(dataSource.GetStringOption(this.cap), "BULK");

                // A single row, unless the cap option says "BULK", is applied with UpdateRows
                // instead. The staged table is dropped first, and the pre-read row is passed in
                // because the reader is already exhausted.
                if (rowCount == 1 && !isBulk)
                {
                    bulkRows.DropTable(objectName);

                    IItemCollection single = UpdateRows(reader, lastRow);
                    return single;
                }

                // The SELECT list uses the reader's columns, the same columns that were staged
                // after the assignments.
                IItemCollection result = ExecuteNonQuery(ICommandText.J(BuildInsertSelectSql(assignments, columns)), null);
                return result;
            }
            finally
            {
                bulkRows.DropTable(objectName);
                bulkRows.Release();
            }
        }

        /// <summary>
        ///  Stages the selected rows by key and executes the bulk update.
        /// </summary>
        /// <param name="reader">The selected rows.</param>
        /// <returns>The result of the update.</returns>
        private IItemCollection ExecuteKeyedBulkUpdate(IItemCollection reader)
        {
            BulkRowsManager bulkRows = dataSource.GetTableCache();

            try
            {
                // Unlike ExecuteBulkUpdate, columns come from the target table's metadata, not
                // from the reader, and the key columns are those flagged SS().
                ColumnInfo2[] columns = dataSource.GetProcedures(objectName.GetCatalog(), objectName.GetSchema(), objectName.GetName());
                ColumnInfo2[] keyColumnInfos = GetKeyColumns(columns);

                ExpressionList<Expression2> assignments = ((QueryExecutor2)this).GetQuery().c().Th();

                if (!dataSource.GetBoolOptionOr(OptionKey.CallableRowsChanged, false))
                {
                    int count = assignments.l();
                    assignments = RemoveKeyAssignments(assignments, keyColumnInfos);

                    if (((QueryExecutor2)this).GetQuery().Y() == ChangeOperation.Update && (assignments == null || count != assignments.l()))
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotImplemented,
                                   "Unable to update the key column, the data source does not allow it to be updated.");
                    }
                }

                ColumnInfo2[] tableColumns = OrderColumns(assignments, columns);
                bulkRows.CreateTableWithColumns(objectName, tableColumns);

                ValueConverter2 converter = dataSource.CreateBulkCommand();

                FPS columnIndexes = new FPS();
                RowValues values = new RowValues();
                // values is sized to assignments plus keys up front so SetKeyColumnValues can
                // write by index. With no remaining assignments, only the key slots exist.
                values.R((assignments == null ? 0 : assignments.l()) + keyColumnInfos.Length);

                this.SetKeyColumnValues(assignments, keyColumnInfos, columnIndexes, values);

                ResultList<object> lastRow = new ResultList<object>();
                int rowCount = 0;
                while (reader.IsReadOnly())
                {
                    lastRow.Clear();

                    ResultRow row = RowFactory.CreateRow();
                    row.BC(true);

                    RowValues rowValues = (RowValues)values.Clone();

                    int position = 0;
                    for (int j = 0; j < reader.GetItemCount(); j++)
                    {
                        object value = reader.GetItemAt(j);
                        lastRow.Add(value);

                        string text = converter.ToText(value);

                        // Slots already holding constants are skipped. Each reader value goes into
                        // the next empty slot, so reader order must match the remaining slots
                        // (assignment sources, then keys).
                        while (rowValues.U(position) != null)
                        {
                            ++position;
                        }
                        // Every reader value goes through ApplyNullHandling with the batch size
                        // before staging.
                        rowValues.W(position, QueryValidator2.ApplyNullHandling(text, GetBatchSize()));

                        ++position;
                    }

                    row.Bi(columnIndexes);
                    row.Bv(rowValues);

                    bulkRows.InsertRows(objectName, row);

                    ++rowCount;
                }

                if (rowCount == 0)
                {
                    IItemCollection empty = new ResultSetBuilder(dataSource, null).CreateSizedResult(0).GetResult();

                    return empty;
                }
                // Unlike ExecuteBulkUpdate, a single row always falls back to row-by-row here,
                // with no check of the cap option.
                if (rowCount == 1)
                {
                    bulkRows.DropTable(objectName);

                    IItemCollection single = UpdateRowsByKey(reader, lastRow);
                    return single;
                }

                // The extra columns in the statement are the key columns, matching the staged
                // layout.
                IItemCollection result = ExecuteNonQuery(ICommandText.J(BuildInsertSelectSql(assignments, keyColumnInfos)), null);
                return result;
            }
            finally
            {
                bulkRows.DropTable(objectName);
                bulkRows.Release();
            }
        }

        private ColumnInfo2[] GetKeyColumns(ColumnInfo2[] columns)
        {
            ColumnList2 keyList = new ColumnList2();
            // Keeps the SS()-flagged columns in table order. The result may be empty.
            for (int i = 0; i < columns.Length; ++i)
            {
                ColumnInfo2 column = columns[i];

                if (column.SS())
                {
                    keyList.AddItem(column);
                }
            }

            ColumnInfo2[] keys = keyList.ToArray();
            return keys;
        }

        /// <summary>
        /// Row-by-row update keyed on every column the reader returns. All rows are read into
        /// memory first, with the pre-read row of the bulk fallback placed first. Each row then
        /// runs as its own UPDATE.
        /// </summary>
        private IItemCollection UpdateRows(IItemCollection reader, ResultList<object> firstRow)
        {
            ColumnInfo2[] columns = reader.GetAllItems();

            ExpressionList<Expression2> assignments = ((QueryExecutor2)this).GetQuery().c().Th();

            if (!dataSource.GetBoolOptionOr(OptionKey.CallableRowsChanged, false))
            {
                int count = assignments.l();
                assignments = RemoveKeyAssignments(assignments, columns);

                // Same key-assignment rule as the bulk path, but reported as a GeneralError
                // instead of NotImplemented.
                if (((QueryExecutor2)this).GetQuery().Y() == ChangeOperation.Update && (assignments == null || count != assignments.l()))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                               "Unable to update the key column, the data source does not allow it to be updated.");
                }
            }

            string updateSql = BuildKeySelect(assignments);
            int affected = 0;
            BindParameterList parameters = boundParameters;

            ResultList<object[]> rows = new ResultList<object[]>();
            if (firstRow != null && firstRow.ra() > 0)
            {
                rows.Add(firstRow.J());
            }
            while (reader.IsReadOnly())
            {
                object[] row = new object[columns.Length];

                for (int i = 0; i < columns.Length; ++i)
                {
                    row[i] = reader.GetItemAt(i);
                }
                rows.Add(row);
            }

            this.ClearResultInfo();
            System.Exception firstError = null;
            for (int s = 0; s < rows.ra(); ++s)
            {
                TextBuilder sql = new TextBuilder(updateSql).Md(" WHERE ");
                BindParameterList rowParameters = new BindParameterList();

                // Parameter names continue after the statement's own parameters and restart for
                // each row. With 2 bound parameters, a row's first new parameter is named "3".
                int n = parameters.l() + 1;
                foreach (BindParameter parameter in parameters)
                {
                    rowParameters.Add(parameter);
                }

                string prefix = "";
                if (!StringUtil2.CZ(objectName.GetAlias()))
                {
                    prefix = "[" + www.U(objectName.GetAlias(), "[", "]") + "].";
                }
                else if (!StringUtil2.CZ(objectName.GetName()))
                {
                    prefix = "[" + www.U(objectName.GetName(), "[", "]") + "].";
                }

                object[] values = rows.LB(s);
                for (int i = 0; i < reader.GetItemCount(); i++)
                {
                    object value = values[i];

                    if (i > 0)
                    {
                        sql.Md(" AND ");
                    }

                    sql.Md(prefix);
                    sql.Md("[").Md(www.U(!StringUtil2.CZ(columns[i].GetDisplayName()) ? columns[i].GetDisplayName() : columns[i].J(), "[", "]")).Md("]");

                    // A null value becomes IS NULL, because an equality with a null parameter
                    // would not match the row.
                    if (value == null)
                    {
                        sql.Md(" IS NULL");
                    }
                    else
                    {
                        string parameterName = (n++).ToString();
                        BindParameter parameter = new BindParameter(parameterName, columns[i].m(), value);

                        rowParameters.Add(parameter);
                        sql.Md("=").Md("@" + parameterName);
                    }
                }

                string statement = sql.ToString();
                IItemCollection result = null;
                System.Exception rowError = null;
                int rowCount = 0;

                try
                {
                    result = ExecuteStatement(ICommandText.J(statement), rowParameters);

                    rowCount = result.GetItemCapacity();

                    // Negative counts reported by the driver are treated as 0 so they cannot
                    // reduce the total.
                    affected += rowCount < 0 ? 0 : rowCount;
                }
                catch (Exception ex)
                {
                    rowError = ex;
                    if (firstError == null)
                    {
                        firstError = rowError;
                    }
                }
                finally
                {
                    if (result != null)
                    {
                        result.ClearItems();
                    }
                }

                BulkRowsManager bulkRows = dataSource.GetTableCache();
                RowValues rowResult = new RowValues();
                // Each row appends a result record: a success flag as text, an error code (only
                // for LogException), the error message, an empty slot, and the affected count.
                if (rowError == null)
                {
                    rowResult.Add("true");
                    rowResult.Add(null);
                    rowResult.Add(null);
                    rowResult.Add(null);
                    rowResult.Add(StringUtil2.CS(rowCount));
                }
                else
                {
                    rowResult.Add("false");
                    rowResult.Add(rowError is LogException ? ExceptionConverter.GetErrorCodeText((LogException)rowError) : null);
                    rowResult.Add(ExceptionConverter.GetErrorMessage(null, rowError));
                    rowResult.Add(null);
                    rowResult.Add(StringUtil2.CS(rowCount));
                }

                ResultList<ColumnInfo2> resultColumns = bulkRows.GetResultColumns();

                // Result columns beyond the fixed five are filled from the first cached view row,
                // matched by column name, and only when the update touched rows. Otherwise they
                // stay null.
                for (int i = rowResult.p(); i < resultColumns.ra(); i++)
                {
                    string resultValue = null;

                    if (rowCount > 0 && columns != null && columns.Length > 0)
                    {
                        ResultList<ResultRow> cachedRows = dataSource.GetViewCache().O();
                        if (cachedRows != null && cachedRows.ra() > 0)
                        {
                            ResultRow cachedRow = cachedRows.LB(0);

                            for (int j = 0; j < columns.Length; j++)
                            {
                                if (StringUtil2.uQ(columns[j].J(), resultColumns.LB(i).J()))
                                {
                                    resultValue = cachedRow.Br(columns[j].J());
                                    break;
                                }
                            }
                        }
                    }

                    rowResult.Add(resultValue);
                }

                bulkRows.AppendRow(BulkRowsManager.ResultsTableName, rowResult);
            }

            dataSource.GetViewCache().c(true);

            // Rethrown only after every row has run and its result record has been appended, so
            // earlier successful updates are not rolled back here.
            if (firstError != null)
            {
                throw firstError;
            }

            // The summary reports the total affected count over the rows that succeeded.
            IItemCollection summary = new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();

            return summary;
        }

        private IItemCollection UpdateRowsByKey(IItemCollection reader, ResultList<object> firstRow)
        {
            ColumnInfo2[] columns = dataSource.GetProcedures(objectName.GetCatalog(), objectName.GetSchema(), objectName.GetName());
            ColumnInfo2[] keyColumnInfos = GetKeyColumns(columns);

            ExpressionList<Expression2> assignments = ((QueryExecutor2)this).GetQuery().c().Th();

            if (!dataSource.GetBoolOptionOr(OptionKey.CallableRowsChanged, false))
            {
                int count = assignments.l();
                assignments = RemoveKeyAssignments(assignments, keyColumnInfos);

                // Same key-assignment rule as UpdateRows. Here only SS()-flagged table columns
                // count as keys.
                if (((QueryExecutor2)this).GetQuery().Y() == ChangeOperation.Update && (assignments == null || count != assignments.l()))
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                               "Unable to update the key column, the data source does not allow it to be updated.");
                }
            }

            ColumnList2 tableColumns = new ColumnList2(columns);

            ColumnList2 whereColumns = new ColumnList2();
            BindParameterList parameters = boundParameters;
            int n = parameters.l() + 1;

            // Replace the key columns parameters names.
            ExpressionList<Expression2> newAssignments = new ExpressionList<Expression2>();
            // Each column-valued assignment gets the next parameter name, continuing after the
            // statement's own parameters. Its target column is recorded first in whereColumns so
            // its type can be used for binding.
            for (int index = 0; assignments != null && index < assignments.l(); ++index)
            {
                Expression2 assignment = assignments.t(index);
                if (assignment.TM() is ColumnReference || assignment.TM() is AliasedColumn)
                {
                    VariableExpression variable = new VariableExpression("@" + n, null);
                    ++n;
                    Expression2 replaced = new ColumnReference(assignment.TB(), assignment.F(), assignment.t(), variable, assignment.A());
                    newAssignments.Add(replaced);
                    int columnIndex = tableColumns.FindColumnIndex(assignment.F(), assignment.F());
                    // An assignment to a column missing from the table metadata stops the update
                    // before any row runs.
                    if (columnIndex == -1)
                    {
                        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError,
                                   "The column [{0}] does not exist.",
                                   assignment.F());
                    }
                    whereColumns.AddItem(((NamedItemList<ColumnInfo2>)tableColumns).GetItemAt(columnIndex));
                }
                else
                {
                    newAssignments.Add(assignment);
                }
            }

            Printer printer = Printer.b();
            UpdateStatement update = new UpdateStatement(null);
            update.iM(objectName);
            update.SetAssignments(newAssignments);
            string updateSql = printer.CU(update);

            // Key columns follow the assignment targets, mirroring the order of values in each row
            // from ExecuteJoinedKeySelect.
            for (int i = 0; i < keyColumnInfos.Length; i++)
            {
                whereColumns.AddItem(keyColumnInfos[i]);
            }

            int affected = 0;

            ResultList<object[]> rows = new ResultList<object[]>();
            if (firstRow != null && firstRow.ra() > 0)
            {
                rows.Add(firstRow.J());
            }

            while (reader.IsReadOnly())
            {
                // Each row's width is taken from the reader's column count, not from whereColumns.
                object[] row = new object[reader.GetAllItems().Length];
                for (int i = 0; i < reader.GetAllItems().Length; i++)
                {
                    row[i] = reader.GetItemAt(i);
                }

                rows.Add(row);
            }

            for (int s = 0; s < rows.ra(); ++s)
            {
                TextBuilder sql = new TextBuilder(updateSql).Md(" WHERE ");

                BindParameterList rowParameters = new BindParameterList();
                int nextName = parameters.l() + 1; // Start parameter name.
                // This equals the number of replaced assignments, since n advanced once per
                // replacement.
                int keyParameterCount = n - parameters.l() - 1; // Count of key parameter.

                foreach (BindParameter parameter in parameters)
                {
                    rowParameters.Add(parameter);
                }

                object[] values = rows.LB(s);

                int i = 0;
                // The leading values bind the SET parameters in order, typed by the assignment's
                // target column. Their names match the @n variables created above because both
                // counts start at the same number.
                for (; i < keyParameterCount; ++i)
                {
                    object value = values[i];

                    string parameterName = (nextName++).ToString();
                    BindParameter parameter = new BindParameter(parameterName, ((NamedItemList<ColumnInfo2>)whereColumns).GetItemAt(i).m(), value);

                    rowParameters.Add(parameter);
                }

                for (; i < reader.GetItemCount(); i++)
                {
                    object value = values[i];

                    // " AND " is written only before the second and later WHERE terms, since the
                    // first term has index keyParameterCount.
                    if (i > keyParameterCount)
                    {
                        sql.Md(" AND ");
                    }

                    ColumnInfo2 column = ((NamedItemList<ColumnInfo2>)whereColumns).GetItemAt(i);

                    // Key terms are qualified by the column's table name Y() when present,
                    // otherwise written unqualified.
                    if (!StringUtil2.CZ(column.Y()))
                    {
                        sql.Md("[").Md(www.U(column.Y(), "[", "]")).Md("].");
                    }
                    sql.Md("[").Md(www.U(column.J(), "[", "]")).Md("]");

                    if (value == null)
                    {
                        sql.Md(" IS NULL");
                    }
                    else
                    {
                        string parameterName = (nextName++).ToString();
                        BindParameter parameter = new BindParameter(parameterName, column.m(), value);

                        rowParameters.Add(parameter);
                        sql.Md("=").Md("@" + parameterName);
                    }
                }

                string statement = sql.ToString();
                IItemCollection result = null;

                // Unlike UpdateRows, a failing row throws at once and the remaining rows are not
                // run. The finally block still clears the result.
                try
                {
                    result = ExecuteStatement(ICommandText.J(statement), rowParameters);

                    affected += result.GetItemCapacity();
                }
                finally
                {
                    if (result != null)
                    {
                        result.ClearItems();
                    }
                }
            }

            IItemCollection summary = new ResultSetBuilder(dataSource, null).CreateSizedResult(affected).GetResult();
            return summary;
        }

        /// <summary>
        /// Public and mutable. GetBatchModeFor passes its current value to ResolveText to find
        /// reserved key columns.
        /// </summary>
        public static string IsValidInWhereFlag = "IsValidInWhere";

        /// <summary>
        /// Pairs command text with the exact parameter list it must run with. The sub-query form
        /// binds only its own parameters, while the other forms carry boundParameters.
        /// </summary>
        internal sealed class BoundCommand
        {
            private ICommandText command;
            private BindParameterList parameters;

            public BoundCommand(ICommandText command, BindParameterList parameters)
            {
                this.command = command;
                this.parameters = parameters;
            }

            public ICommandText GetCommand()
            {
                ICommandText result = command;
                return result;
            }

            public BindParameterList GetParameters()
            {
                BindParameterList result = parameters;
                return result;
            }
        }
    }
}
