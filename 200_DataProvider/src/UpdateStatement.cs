/*
 * Runs a SQL UPDATE in one of two ways: it hands the statement to the base command as is, or it
 * first selects the key values of the rows the WHERE clause matches and then updates those rows by
 * key. InitializeParameters binds parameters and checks the SET columns. ResolveInsertKind returns
 * 0, 1 or 2, the same codes BuildResult branches on through InsertMode. ResolveInsertKind also
 * sets hasColumnExpressions, which decides whether the key query also fetches the values of SET
 * expressions that refer to other columns. Path 1 loads the keys into a temporary table and runs a
 * single UPDATE … SELECT against it. Path 2 runs one UPDATE per key row, with a WHERE clause built
 * from that row's key values.
 */
using System;
using System.Data;
namespace DataProvider
{
    /// <summary>
    /// Extends SqlInsertCommand and overrides its build, validation and SQL-generation hooks with
    /// UPDATE-specific logic. It also adds its own key-selection and per-row update steps.
    /// </summary>
    internal class UpdateStatement : SqlInsertCommand
    {
        /// <summary>
        /// Set to true only by ResolveInsertKind, and never reset. It is true when at least one SET
        /// value is a column reference or a function call, so that value can only be known per row.
        /// BuildResult reads it to choose between SelectKeysAndExpressions and SelectKeys.
        /// </summary>
        private bool hasColumnExpressions;

        /// <summary>
        /// Lazily filled cache of the key columns, built by GetKeyColumns. It stays null until the
        /// first call.
        /// </summary>
        private ItemList2<SqlNode> keyColumns;

        /// <summary>
        /// Points the inherited ModeSetting at the update-mode connection option. UpdateByKeysBulk
        /// later reads that setting to decide whether a single key row still goes through the bulk
        /// path.
        /// </summary>
        public UpdateStatement()
        {
            ModeSetting = ConnectionOption.UpdateMode;
        }

        /// <summary>
        /// Builds the result according to InsertMode. A value of 0 runs the statement directly
        /// through the base class. Any other value first selects the key set, then uses the bulk
        /// path when the value is 1 and the per-row path otherwise.
        /// </summary>
        protected internal override ResultSet BuildResult()
        {
            ResultSet result;
            // Mode 0 covers the cases where ResolveInsertKind returned 0. These include a key-only
            // WHERE clause and native updates without an unsupported IN clause, where no key
            // pre-selection is needed.
            if (this.InsertMode == 0)
            {
                result = base.ExecuteWithLogging();
            }
            else
            {
                // The key set lives outside the try block so that the finally block can call RP on
                // it whichever update path runs, and even if that path throws.
                ResultSet keySet = null;
                try
                {
                    // When SET values reference columns or functions, the key query must also
                    // return those values. Otherwise the per-row UPDATE could not bind them, so
                    // the expression variants are used.
                    if (this.hasColumnExpressions)
                    {
                        keySet = this.SelectKeysAndExpressions();
                        if (this.InsertMode == 1)
                        {
                            result = this.UpdateByExpressionsBulk(keySet);
                        }
                        else
                        {
                            result = this.UpdateByExpressions(keySet, null);
                        }
                    }
                    else
                    {
                        keySet = this.SelectKeys();
                        if (this.InsertMode == 1)
                        {
                            result = this.UpdateByKeysBulk(keySet);
                        }
                        else
                        {
                            result = this.UpdateByKeys(keySet, null);
                        }
                    }
                }
                finally
                {
                    // keySet stays null if the select itself threw. The check skips RP in that
                    // case.
                    if (keySet != null)
                    {
                        keySet.RP();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds an UPDATE-specific check on top of the base pass-through validation.
        /// </summary>
        protected internal override void ValidatePassThrough()
        {
            base.ValidatePassThrough();
            // Pass-through of an actual UPDATE node, where AsCase returns non-null, is refused
            // when the database lacks ScriptingOptions.UpdateFlag. The error is raised as a
            // read-only error for UPDATE.
            if (this.AllowPassThrough && !base.Database.HasFlag(ScriptingOptions.UpdateFlag) && Query.AsCase() != null)
            {
                throw CreateReadOnlyError("UpdateStatement", "UPDATE");
            }
        }

        /// <summary>
        /// Prepares the statement before execution. All of its work is skipped when the database
        /// reports pass-through as enabled.
        /// </summary>
        protected internal override void InitializeParameters()
        {
            if (!base.Database.IsPassthroughEnabled())
            {
                BindQueryParameters();
                // When ApplyRewrites returns true, SchemaInfo is rebuilt from the rewritten query.
                // The later checks and the SQL builders all read SchemaInfo.
                if (this.ApplyRewrites())
                {
                    SchemaInfo = ((DataStatement)this).CreateSchema();
                }
                // The three checks below run only when GetSettings().j() is false. This one also
                // requires Enabled.
                if (!base.Database.GetSettings().j() && Enabled)
                {
                    GetQuery();
                }
                // The column checks default to just ReadOnly when the setting is absent.
                // ValidateUpdatedColumns also understands Nullable and NotExists in this list.
                string[] checks = base.Database.GetStringArraySetting(ConnectionOption.UpdateColumnChecks, new string[]
                {
                    "ReadOnly"
                });
                if (!base.Database.GetSettings().j() && checks != null && checks.Length > 0)
                {
                    // GetColumnMap is called before ValidateUpdatedColumns because that method
                    // reads Columns, the per-table map it needs.
                    GetColumnMap();
                    ValidateUpdatedColumns(base.Database, Query.AsCase(), Columns, checks);
                }
                // Column types are validated only when CheckParameterTypes is on and Parameters2
                // exists with E() returning 0.
                if (!base.Database.GetSettings().j() && base.Database.GetBoolSetting(ConnectionOption.CheckParameterTypes, false) && Parameters2 != null && Parameters2.E() == 0)
                {
                    SqlInsertCommand.ValidateColumnTypes(Query.AsCase(), GetColumnMetadata(GetProvider()));
                }
                // With AllowNonKeyColumnInWhereClause turned off, the query is passed through a
                // brJ filter built from the column map and schema. The query is replaced when Ra
                // reports a change. With the option on, which is the default, InsertMode is set
                // instead.
                bool allowNonKeyColumns = base.Database.GetBoolValue("AllowNonKeyColumnInWhereClause", true);
                if (!allowNonKeyColumns)
                {
                    GetColumnMap();
                    brJ keyFilter = new brJ(Columns, ((DataStatement)this).CreateSchema(), true);
                    if (keyFilter.Ra(Query))
                    {
                        base.UpdateQuery(Query);
                    }
                }
                else
                {
                    InsertMode = CreateSchema();
                }
            }
        }

        /// <summary>
        /// Defers entirely to the base class. SqlInsertCommand's rewrite behaviour applies
        /// unchanged.
        /// </summary>
        public override bool ApplyRewrites()
        {
            return base.ApplyRewrites();
        }

        public override void ApplyFields(ParsedStatement statement)
        {
            base.ApplyFields(statement);
        }

        /// <summary>
        /// True only when every link of Query, then AsCase, then GetSource is non-null, that is,
        /// when the UPDATE has a source select.
        /// </summary>
        protected internal override bool HasSourceTable()
        {
            return this.Query != null && this.Query.AsCase() != null && this.Query.AsCase().GetSource() != null;
        }

        /// <summary>
        /// Follows the same null-guarded chain as HasSourceTable and returns GX of the source
        /// select. Returns null when there is no source.
        /// </summary>
        protected internal override QualifiedName GetTableReference()
        {
            if (this.Query != null && this.Query.AsCase() != null && this.Query.AsCase().GetSource() != null)
            {
                SelectStatement source = this.Query.AsCase().GetSource();
                return source.GX();
            }
            return null;
        }

        /// <summary>
        /// The bulk path is chosen when BatchMode matches General, or when the batch types reported
        /// for this query node include BULK_UPDATE. ResolveInsertKind checks General first and
        /// returns 2 for it, so within that method only the BULK_UPDATE test can lead to 1.
        /// </summary>
        protected internal override bool IsBulkInsert()
        {
            return StringUtil.tA("General", base.Database.GetStringSetting(ConnectionOption.BatchMode)) || StringUtil.tm(base.Database.GetBatchTypes(this.Query.GetNode()), "BULK_UPDATE");
        }

        /// <summary>
        /// Produces the final statement of the bulk path, which copies values from the temporary
        /// table back into the target table. The column list is the formatted SET columns followed
        /// by each key in brackets. A key uses its unit name, or its password value when the unit
        /// name is empty.
        /// </summary>
        protected internal override string BuildInsertSelectSql(ItemList2<SqlNode> columns, ConnectionSettings5[] keys)
        {
            IdentifierFormatter formatter = IdentifierFormatter.I();
            string text = formatter.AV(columns);
            SqlBuilder builder = new SqlBuilder(text);
            // Key names are appended in the same order, and with the same name choice, as
            // FillBulkColumns gives them ordinals. This keeps the UPDATE column list aligned with
            // the temporary table's columns.
            foreach (ConnectionSettings5 key in keys)
            {
                builder.NM(", [").NM((!StringUtil.vO(key.GetUnitName())) ? key.GetUnitName() : key.GetPassword()).NM("]");
            }
            text = builder.ToString();
            // The column text was captured by ToString before W(0), because the builder is reused
            // for the full statement and the text is inserted twice.
            builder.W(0);
            string table = formatter.Al(this.SchemaInfo);
            // The shape is UPDATE table (cols) (SELECT cols FROM temp). For example, with one SET
            // column Name and key Id this becomes UPDATE <table> (<Name text>, [Id]) (SELECT <Name
            // text>, [Id] FROM <temp>). The temp name comes from MakeTempColumn on SchemaInfo.
            builder.NM("UPDATE ").NM(table).NM(" (").NM(text).NM(") ").NM("(SELECT ").NM(text).NM(" FROM ").NM(formatter.Al(SqlTypeMapper.MakeTempColumn(this.SchemaInfo))).NM(")");
            return builder.ToString();
        }

        /// <summary>
        /// Chooses the execution mode: 0 runs the UPDATE directly, 1 uses the bulk temporary-table
        /// path, and 2 uses per-row updates. As a side effect it sets hasColumnExpressions.
        /// </summary>
        protected internal override int ResolveInsertKind(ILookupProvider lookup, ColumnSchemaRow row)
        {
            // Without a table name there is nothing to select keys from, so the statement runs as
            // is.
            if (SchemaInfo == null || StringUtil.vO(SchemaInfo.GetName()))
            {
                return 0;
            }
            // Key pre-selection is considered only when native updates are off, or when the WHERE
            // clause contains an IN condition the database does not list as supported. Otherwise
            // the method falls through to return 0.
            if (!base.Database.GetBoolSetting(ConnectionOption.NativeUpdate, false) || (!base.Database.IsInSupportedList("in") && this.ContainsInCondition(row.Gy())))
            {
                // When the result set factory reports PlanKind.None for this query and its
                // options, the key-based paths are abandoned and the direct mode is used.
                ICursorState state = base.Database.GetResultSetFactory().hR(new NamedItem(this.Query, this.Options, null, null));
                if (state.GetState() == PlanKind.None)
                {
                    return 0;
                }
                // Scans the SET list in order. The first column or function value marks the
                // statement as needing expressions and stops the scan. A subquery value met before
                // that forces direct mode.
                UpdateStatement2 update = this.Query.AsCase();
                if (update != null)
                {
                    ItemList2<SqlNode> setColumns = update.GetColumns();
                    if (setColumns != null)
                    {
                        for (int j = 0; j < setColumns.GetCount(); j++)
                        {
                            SqlNode setColumn = setColumns.GetAt(j);
                            Expression value = setColumn.GL();
                            if (value is ColumnExpression || value is FunctionCall)
                            {
                                this.hasColumnExpressions = true;
                                break;
                            }
                            if (value is SourceExpression)
                            {
                                return 0;
                            }
                        }
                    }
                }
                // validColumns collects the metadata columns whose ValidInWhereOption property
                // resolves to true. IsKeyOnlyFilter allows these in the WHERE clause alongside the
                // keys.
                ItemList2<SqlNode> keys = this.GetKeyColumns();
                ItemList2<SqlNode> validColumns = new ItemList2<SqlNode>();
                foreach (ConnectionSettings5 column in this.GetColumnMetadata(lookup))
                {
                    string name = column.GetPassword();
                    if (StringUtil.tX(column.ResolveName(ValidInWhereOption), false))
                    {
                        validColumns.Add(new ColumnExpression(name, name));
                    }
                }
                Predicate where = row.Gy();
                // A WHERE clause that only equates keys, and possibly valid columns, already
                // identifies rows by key. The statement then runs directly after ValidateKeyFilter
                // confirms the filter.
                if (!this.hasColumnExpressions && this.IsKeyOnlyFilter(where, keys, validColumns))
                {
                    this.GetColumnMap();
                    UpdateStatement.ValidateKeyFilter(this.Query.AsCase(), this.Columns);
                    return 0;
                }
                // The order matters here. BatchMode General yields per-row mode 2 before
                // IsBulkInsert is consulted, even though IsBulkInsert would also return true for
                // General.
                if (StringUtil.tA("General", base.Database.GetStringSetting(ConnectionOption.BatchMode)))
                {
                    return 2;
                }
                if (this.IsBulkInsert())
                {
                    return 1;
                }
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// The batch size is computed on first use and cached in BatchSize. A stored 0 means it has
        /// not been computed yet, so a calculator result of 0 would be recomputed on every call.
        /// </summary>
        protected internal override int GetBatchSize()
        {
            if (this.BatchSize == 0)
            {
                this.BatchSize = BatchSizeCalculator.x(base.Database, 2);
            }
            return this.BatchSize;
        }

        /// <summary>
        /// Builds the key column list once per statement from the session's IBlockLoader and the
        /// query node, then reuses it. Both BuildKeySelectCommand and ResolveInsertKind read it.
        /// </summary>
        protected internal virtual ItemList2<SqlNode> GetKeyColumns()
        {
            if (this.keyColumns == null)
            {
                IBlockLoader loader = (IBlockLoader)this.Session.GetValueAs(typeof(IBlockLoader));
                this.keyColumns = loader.BuildSelectList(this.GetProvider(), ((DataStatement)this).GetQuery().GetNode());
            }
            return this.keyColumns;
        }

        /// <summary>
        /// Renders an UPDATE with the given SET columns. The WHERE clause is not built here:
        /// UpdateByKeys appends " WHERE " and the per-row key tests to this text.
        /// </summary>
        protected internal virtual string BuildKeyText(ItemList2<SqlNode> setColumns)
        {
            UpdateStatement2 update = ((DataStatement)this).GetQuery().AsCase();
            IdentifierFormatter formatter = IdentifierFormatter.I();
            formatter.H(update);
            formatter.d(setColumns);
            formatter.U(null);
            return formatter.j();
        }

        /// <summary>
        /// Builds a SELECT of the given columns over the UPDATE's target, keeping the original
        /// WHERE clause. Its rows are what the key-based paths later update one by one or in bulk.
        /// </summary>
        protected internal virtual string BuildKeySelectSql(ItemList2<SqlNode> columns)
        {
            // An empty column list means no keys were found. Without keys the selected rows could
            // not be matched back, so the operation fails here.
            if (columns.GetCount() == 0)
            {
                throw new Exception("This update, delete or upsert operation requires a primary key.");
            }
            Predicate where = ((DataStatement)this).GetQuery().GetNode().Gy();
            DerivedTable select = new DerivedTable(null);
            select.ac(columns);
            UpdateStatement2 update = this.Query.AsCase();
            // A multi-table UPDATE selects from its own table list. A single-table UPDATE selects
            // from SchemaInfo.
            if (update != null && update.GetTables() != null && update.GetTables().GetCount() > 0)
            {
                select.C(update.GetTables());
            }
            else
            {
                select.yu(this.SchemaInfo);
            }
            // With no WHERE clause the select returns every row's keys.
            if (where != null)
            {
                select.af(where);
            }
            IdentifierFormatter formatter = IdentifierFormatter.I();
            formatter.q(select);
            return formatter.j();
        }

        /// <summary>
        /// Walks a predicate tree and returns true as soon as any ComparePredicate uses
        /// ComparisonKind.In. For a BinaryPredicate it searches both sides, left first. Any other
        /// expression type yields false.
        /// </summary>
        private bool ContainsInCondition(Expression expression)
        {
            BinaryPredicate binary = expression as BinaryPredicate;
            if (binary != null)
            {
                if (this.ContainsInCondition(binary.GetLeft()))
                {
                    return true;
                }
                if (this.ContainsInCondition(binary.GetRight()))
                {
                    return true;
                }
            }
            else
            {
                ComparePredicate compare = expression as ComparePredicate;
                if (compare != null && compare.d() == ComparisonKind.In)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches only the key columns, using whichever command BuildKeySelectCommand chose: a
        /// VALUES list, a subquery, or a plain SELECT.
        /// </summary>
        private ResultSet SelectKeys()
        {
            UpdateStatement.CommandInfo command = this.BuildKeySelectCommand();
            return this.ExecuteSql(command.GetCommand(), command.GetParameters());
        }

        /// <summary>
        /// Builds the key query for updates whose SET values reference columns or functions. Each
        /// result row holds those SET values first, in SET order, followed by the key columns.
        /// UpdateByExpressions and UpdateByExpressionsBulk depend on that layout.
        /// </summary>
        private ResultSet SelectKeysAndExpressions()
        {
            ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
            ItemList2<SqlNode> setColumns = this.Query.GetNode().Ga();
            // Only column and function values are selected. Literal and parameter SET values are
            // bound directly by the update statements instead.
            for (int j = 0; j < setColumns.GetCount(); j++)
            {
                Expression value = setColumns.GetAt(j).GL();
                if (value is ColumnExpression)
                {
                    columns.Add((ColumnExpression)value);
                }
                else if (value is FunctionCall)
                {
                    columns.Add((FunctionCall)value);
                }
            }
            // Columns that pass AllowBatch, the same test GetKeyColumnInfos uses for keys, are
            // appended after the expressions. Each one is qualified with the table that
            // FindSourceTable resolves for it.
            foreach (ConnectionSettings5 column in this.GetColumnMetadata(this.GetProvider()))
            {
                string name = column.GetPassword();
                if (column.AllowBatch())
                {
                    QualifiedName table = this.FindSourceTable(column);
                    if (table == null)
                    {
                        // A key column whose owning table cannot be found among the UPDATE's
                        // tables stops the update with an error that names that table.
                        throw ErrorFactory5.d("Update", "The table [{0}] does not exist.", new object[]
                        {
                            column.GetUsername()
                        });
                    }
                    columns.Add(new ColumnExpression(table, name, name));
                }
            }
            // Unlike BuildKeySelectCommand, this path always uses the generic select and binds all
            // of Parameters2.
            string sql = this.BuildKeySelectSql(columns);
            return this.ExecuteSql(ParsedStatement.ParseSingle(sql), this.Parameters2);
        }

        /// <summary>
        /// Returns the first table in the UPDATE's table list that matches the column, searching
        /// each entry with FindTableByName. With no table list, only SchemaInfo is searched.
        /// Returns null when nothing matches.
        /// </summary>
        private QualifiedName FindSourceTable(ConnectionSettings5 column)
        {
            ItemList2<QualifiedName> tables = this.Query.AsCase().GetTables();
            if (tables != null && tables.GetCount() > 0)
            {
                for (int j = 0; j < tables.GetCount(); j++)
                {
                    QualifiedName table = this.FindTableByName(tables.GetAt(j), column);
                    if (table != null)
                    {
                        return table;
                    }
                }
            }
            else
            {
                return this.FindTableByName(this.SchemaInfo, column);
            }
            return null;
        }

        /// <summary>
        /// Depth-first search for the table whose name matches the column's GetUsername value. It
        /// checks the table itself, then the table its condition's g() returns, then its parent.
        /// The first match wins.
        /// </summary>
        private QualifiedName FindTableByName(QualifiedName table, ConnectionSettings5 column)
        {
            if (table == null)
            {
                return null;
            }
            if (StringUtil.tA(table.GetName(), column.GetUsername()))
            {
                return table;
            }
            // The condition branch lets a match be found through tables joined into this one. A
            // null condition, or a null g(), skips this branch.
            Projection condition = table.GetCondition();
            if (condition != null && condition.g() != null)
            {
                QualifiedName found = this.FindTableByName(condition.g(), column);
                if (found != null)
                {
                    return found;
                }
            }
            if (table.GetParent() != null)
            {
                QualifiedName parentFound = this.FindTableByName(table.GetParent(), column);
                if (parentFound != null)
                {
                    return parentFound;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the cheapest way to list the keys of the target rows. A single-key IN list becomes
        /// a VALUES derived table. A single-key IN subquery selects straight from that subquery.
        /// Equalities joined by AND/OR become VALUES rows when every key gets a value. Anything
        /// else falls back to the original WHERE clause.
        /// </summary>
        private UpdateStatement.CommandInfo BuildKeySelectCommand()
        {
            ItemList2<SqlNode> keys = this.GetKeyColumns();
            Predicate where = this.Query.GetNode().Gy();
            // The IN shortcut requires the left side of the comparison to be a plain column.
            if (where != null && where is ComparePredicate && ((ComparePredicate)where).r() is ColumnExpression && ((ComparePredicate)where).d() == ComparisonKind.In)
            {
                ComparePredicate compare = (ComparePredicate)where;
                ColumnExpression column = (ColumnExpression)compare.r();
                // The shortcut applies only when there is exactly one key and the IN column
                // matches it. A composite key, or an IN on another column, drops to the generic
                // select at the end.
                if (keys.GetCount() == 1 && StringUtil.tA(column.q(), keys.GetAt(0).q()))
                {
                    string keyName = keys.GetAt(0).q();
                    Expression values = compare.C();
                    // For example, with key Id and WHERE Id IN (1, 2, 3), each list item becomes
                    // one row of the VALUES table, so the key set is three rows.
                    if (values is ExpressionGroup)
                    {
                        ItemList2<Expression> rows = new ItemList2<Expression>();
                        foreach (Expression item in ((ExpressionGroup)values).q())
                        {
                            rows.Add(item);
                        }
                        return this.BuildValuesSelectCommand(keys, rows);
                    }
                    // An IN list that is neither an expression group nor a subquery falls through
                    // to the generic select.
                    if (values is SourceExpression)
                    {
                        return this.BuildSubquerySelectCommand((SourceExpression)values, keyName);
                    }
                }
            }
            else if ((where is ComparePredicate && ((ComparePredicate)where).d() == ComparisonKind.Equal) || where is BinaryPredicate)
            {
                // ExtractKeyValueRows returns null unless every branch assigns all keys. In that
                // case control continues to the generic select below.
                ItemList2<Expression> keyRows = UpdateStatement.ExtractKeyValueRows(where, keys);
                if (keyRows != null)
                {
                    return this.BuildValuesSelectCommand(keys, keyRows);
                }
            }
            // Generic fallback: select the keys using the UPDATE's own WHERE clause and all of
            // Parameters2.
            string sql = this.BuildKeySelectSql(keys);
            return new UpdateStatement.CommandInfo(ParsedStatement.ParseSingle(sql), this.Parameters2);
        }

        /// <summary>
        /// Wraps literal key rows in a derived table named VALUES_DERIVED_TABLE. The table carries
        /// the target's catalog, schema and alias, and its column names are copied from the keys,
        /// so selecting the keys from it returns exactly the given rows.
        /// </summary>
        private UpdateStatement.CommandInfo BuildValuesSelectCommand(ItemList2<SqlNode> keys, ItemList2<Expression> rows)
        {
            DerivedTable select = new DerivedTable(null);
            ItemList2<Expression> columns = new ItemList2<Expression>();
            ItemListEnumerator<SqlNode> enumerator = keys.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SqlNode key = enumerator.Current;
                    columns.Add(new ColumnExpression(key.q()));
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // rows supplies the data and columns the names. Each row's values must be in the same
            // order as keys, which is how CollectKeyValues and the IN branch fill them.
            AliasedItems values = new AliasedItems("VALUES_DERIVED_TABLE", this.SchemaInfo.GetAlias(), rows, columns);
            QualifiedName table = QualifiedName.BeginWithParts(this.SchemaInfo.GetCatalog(), this.SchemaInfo.GetSchema(), "VALUES_DERIVED_TABLE").U(this.SchemaInfo.GetAlias()).o(null).E(null).H(null).r(values).U();
            select.yu(table);
            select.ac(keys);
            IdentifierFormatter formatter = IdentifierFormatter.I();
            formatter.q(select);
            return new UpdateStatement.CommandInfo(ParsedStatement.ParseSingle(formatter.j()), this.Parameters2);
        }

        /// <summary>
        /// Selects the key column straight from the IN subquery. It then gathers only those
        /// parameters of Parameters2 that the subquery's named values refer to, so the new command
        /// carries no unrelated bindings.
        /// </summary>
        private UpdateStatement.CommandInfo BuildSubquerySelectCommand(SourceExpression source, string keyName)
        {
            SelectStatement query = source.GetSource();
            ItemList2<SqlNode> columns = source.GetSource().Ga();
            // The first column of the subquery is the one projected as the key, so the subquery
            // needs at least one column.
            if (columns == null || columns.GetCount() == 0)
            {
                throw ErrorFactory5.d("Core", "There should be at least one column for the IN criteria.", new object[0]);
            }
            DerivedTable select = new DerivedTable(null);
            ItemList2<SqlNode> selectColumns = new ItemList2<SqlNode>();
            // The single select column is built from the first subquery column's l() value and
            // keyName. It is therefore exposed under the key's name, which the later key-based
            // updates read.
            selectColumns.Add(new ColumnExpression(columns.GetAt(0).l(), keyName));
            select.ac(selectColumns);
            // The subquery is wrapped as a nested query aliased with the target table's name.
            QualifiedName table = QualifiedName.BeginNestedQuery(query).U(this.SchemaInfo.GetName()).tV();
            select.yu(table);
            TypedValueList parameters = new TypedValueList();
            ItemList2<ValueExpression> values = ((ColumnSchemaRow)query).Y();
            if (values != null)
            {
                using (ItemListEnumerator<ValueExpression> enumerator = values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ValueExpression value = enumerator.Current;
                        // Values without a name are not parameters to bind, so they are skipped.
                        if (!value.HasName())
                        {
                            continue;
                        }
                        TypedValue parameter = ConnectionHelper.FindParameterForColumn(this.Parameters2, value.GetName());
                        if (parameter == null)
                        {
                            // An unmatched named value is tolerated only when the session allows
                            // user variables. It is then left unbound, and otherwise binding
                            // fails.
                            if (!this.Session.GetBoolValue("AllowUserVariables", false))
                            {
                                throw new DetailedException("EvdeFenStatement", ErrorFactory5.q("Unable to bind the parameter: {0}.", new object[]
                                {
                                    value.GetName()
                                }));
                            }
                        }
                        else
                        {
                            parameters.Add(parameter);
                        }
                    }
                }
            }
            // Only the matched parameters travel with this command, in the order their values
            // appear in the subquery.
            return new UpdateStatement.CommandInfo(ParsedStatement.ParseSingle(IdentifierFormatter.I().Ak(select)), parameters);
        }

        /// <summary>
        /// Confirms that a key-only WHERE clause refers to the table's key columns. It applies only
        /// to an UpdateStatement2 or ParameterNode without a source; other statements, null input
        /// and source-backed statements pass. Error 405 is raised when the Gy predicate is null,
        /// when no column is read-only, or when a read-only column's name is not found again.
        /// </summary>
        private static void ValidateKeyFilter(ColumnSchemaRow statement, ConnectionProperties<string, ColumnInfoCollection> columnsByTable)
        {
            if (statement == null || columnsByTable == null)
            {
                return;
            }
            bool hasUpdateSource = statement is UpdateStatement2 && ((UpdateStatement2)statement).GetSource() != null;
            bool hasParameterSource = statement is ParameterNode && ((ParameterNode)statement).x() != null;
            if (!hasUpdateSource && !hasParameterSource && (statement is UpdateStatement2 || statement is ParameterNode))
            {
                // Columns are looked up by the lowercased table name from F(), so the map's keys
                // are expected in lower case.
                ColumnInfoCollection columns = columnsByTable.j(statement.F().ToLower());
                if (statement.Gy() != null)
                {
                    // An unknown table is not treated as an error; the check simply ends.
                    if (columns == null)
                    {
                        return;
                    }
                    // Each column that IsReadOnly flags is counted, and its name must pass
                    // columns.q. For example, two such columns that both pass give count 2 and
                    // allFound true, so no error is raised.
                    int count = 0;
                    bool allFound = true;
                    for (int j = 0; j < columns.U(); j++)
                    {
                        if (columns.IsReadOnly(j))
                        {
                            count++;
                            string name = columns.GetColumnName(j);
                            if (!columns.q(name))
                            {
                                allFound = false;
                                break;
                            }
                        }
                    }
                    if (count == 0 || !allFound)
                    {
                        throw ErrorFactory.d(405);
                    }
                }
                else
                {
                    // A statement with no Gy predicate at all is rejected outright with the same
                    // error 405.
                    throw ErrorFactory.d(405);
                }
            }
        }

        /// <summary>
        /// Applies the configured column checks to every SET column of a plain UPDATE. UPDATEs with
        /// a source select, null input and tables missing from the map are not checked.
        /// </summary>
        private static void ValidateUpdatedColumns(ConnectionContext connection, UpdateStatement2 update, ConnectionProperties<string, ColumnInfoCollection> columnsByTable, string[] checks)
        {
            if (update == null || columnsByTable == null)
            {
                return;
            }
            if (update.GetSource() != null)
            {
                return;
            }
            ColumnInfoCollection columns = columnsByTable.j(update.F().ToLower());
            if (columns != null)
            {
                // Each check is enabled when its name appears anywhere in the list. An empty list
                // disables all three.
                bool checkReadOnly = StringUtil.tJ(checks, "ReadOnly") > -1;
                bool checkNullable = StringUtil.tJ(checks, "Nullable") > -1;
                bool checkExists = StringUtil.tJ(checks, "NotExists") > -1;
                foreach (SqlNode column in update.GetColumns())
                {
                    bool exists = columns.q(column.q());
                    // The ReadOnly check rejects auto-increment columns that exist in the table,
                    // unless the connection's allowreadonlycolumnsinupdate value is true.
                    if (checkReadOnly && exists && columns.IsAutoIncrementByName(column.q()) && !connection.GetBoolValue("allowreadonlycolumnsinupdate", false))
                    {
                        throw ErrorFactory5.d("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[]
                        {
                            column.q()
                        });
                    }
                    // The Nullable check rejects assigning the null value to an existing non-key
                    // column.
                    if (checkNullable && exists && !columns.IsKeyByName(column.q()) && column.GL().GM() == SqlValue.GetNullValue())
                    {
                        throw ErrorFactory5.d("NullableException", "Column [{0}] could not be updated. This column can`t be null.", new object[]
                        {
                            column.q()
                        });
                    }
                    // The NotExists check rejects any SET column that is not in the table's column
                    // info.
                    if (checkExists && !exists)
                    {
                        throw ErrorFactory5.d("NotExistsException", "Column [{0}] could not be updated. This column doesn't exist.", new object[]
                        {
                            column.q()
                        });
                    }
                }
            }
        }

        /// <summary>
        /// True when every BinaryPredicate in the tree uses the given operator. Non-binary nodes
        /// count as true. For example, a=1 AND b=2 gives true for And, while a=1 OR b=2 gives
        /// false.
        /// </summary>
        private static bool UsesOnlyOperator(Expression expression, CompareOperator logicalOperator)
        {
            BinaryPredicate binary = expression as BinaryPredicate;
            if (binary != null)
            {
                if (binary.GetOperator() != logicalOperator)
                {
                    return false;
                }
                if (!UpdateStatement.UsesOnlyOperator(binary.GetLeft(), logicalOperator))
                {
                    return false;
                }
                if (!UpdateStatement.UsesOnlyOperator(binary.GetRight(), logicalOperator))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when every ComparePredicate reachable through BinaryPredicate nodes uses the given
        /// comparison kind. Other node types pass. For example, a=1 AND b&gt;2 fails for Equal
        /// because of b&gt;2.
        /// </summary>
        private static bool UsesOnlyComparison(Expression expression, ComparisonKind comparison)
        {
            BinaryPredicate binary = expression as BinaryPredicate;
            if (binary != null)
            {
                if (!UpdateStatement.UsesOnlyComparison(binary.GetLeft(), comparison))
                {
                    return false;
                }
                if (!UpdateStatement.UsesOnlyComparison(binary.GetRight(), comparison))
                {
                    return false;
                }
            }
            else
            {
                ComparePredicate compare = expression as ComparePredicate;
                if (compare != null && compare.d() != comparison)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns an AND/OR tree of key equalities into VALUES rows, one row per OR branch. It
        /// returns null unless every row has a value for every key.
        /// </summary>
        private static ItemList2<Expression> ExtractKeyValueRows(Predicate predicate, ItemList2<SqlNode> keys)
        {
            ItemList2<Expression> rows = new ItemList2<Expression>();
            if (UpdateStatement.CollectKeyValues(predicate, keys, rows))
            {
                // For keys (A, B), the clause A=1 AND B=2 gives one row [1, 2], and (A=1 AND B=2)
                // OR (A=3 AND B=4) gives two rows. A=1 alone leaves [1, null], so null is
                // returned.
                bool complete = true;
                using (ItemListEnumerator<Expression> enumerator = rows.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Expression row = enumerator.Current;
                        // The cast holds because CollectKeyValues adds only ExpressionGroup rows
                        // sized to the key count.
                        Expression[] values = ((ExpressionGroup)row).q();
                        if (values.Length != keys.GetCount())
                        {
                            complete = false;
                            break;
                        }
                        foreach (Expression value in values)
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
                if (complete)
                {
                    return rows;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills rows from the predicate. Each equality on a key writes its value into that key's
        /// slot of the last row, and each OR branch opens a new row. It returns false for null
        /// input, a non-equality comparison, a non-key column, a key assigned twice in one row, or
        /// any other operator or shape.
        /// </summary>
        private static bool CollectKeyValues(Predicate predicate, ItemList2<SqlNode> keys, ItemList2<Expression> rows)
        {
            if (predicate == null || rows == null)
            {
                return false;
            }
            if (predicate is ComparePredicate)
            {
                ComparePredicate compare = (ComparePredicate)predicate;
                // Only equality can pin a key to a single value, so other comparisons end
                // collection.
                if (compare.d() != ComparisonKind.Equal)
                {
                    return false;
                }
                SqlNode column;
                Expression value;
                // Both column = value and value = column are accepted. Two columns, or two values,
                // are rejected.
                if (compare.r() is ColumnExpression && compare.C() is ValueExpression)
                {
                    column = (ColumnExpression)compare.r();
                    value = compare.C();
                }
                else
                {
                    if (!(compare.C() is ColumnExpression) || !(compare.r() is ValueExpression))
                    {
                        return false;
                    }
                    column = (ColumnExpression)compare.C();
                    value = compare.r();
                }
                // The slot index is the key's position in keys, so row values line up with the key
                // order used for the VALUES table.
                for (int j = 0; j < keys.GetCount(); j++)
                {
                    if (StringUtil.tA(keys.GetAt(j).q(), column.q()))
                    {
                        // A lone equality, or an AND tree not under an OR, starts its single row
                        // here.
                        if (rows.GetCount() == 0)
                        {
                            rows.Add(new ExpressionGroup(new Expression[keys.GetCount()]));
                        }
                        Expression[] values = ((ExpressionGroup)rows.GetAt(rows.GetCount() - 1)).q();
                        // A key assigned twice in one row, as in Id=1 AND Id=2, is rejected rather
                        // than overwritten.
                        if (values[j] != null)
                        {
                            return false;
                        }
                        values[j] = value;
                        return true;
                    }
                }
            }
            else if (predicate is BinaryPredicate)
            {
                BinaryPredicate binary = (BinaryPredicate)predicate;
                // Under AND, both sides write into the same current row, and each side must itself
                // be an AND or a comparison. A nested OR therefore fails.
                if (binary.GetOperator() == CompareOperator.And)
                {
                    bool leftValid = false;
                    Expression left = binary.GetLeft();
                    if (left is BinaryPredicate && ((BinaryPredicate)left).GetOperator() == CompareOperator.And)
                    {
                        leftValid = true;
                    }
                    else if (left is ComparePredicate)
                    {
                        leftValid = true;
                    }
                    bool rightValid = false;
                    Expression right = binary.GetRight();
                    if (right is BinaryPredicate && ((BinaryPredicate)right).GetOperator() == CompareOperator.And)
                    {
                        rightValid = true;
                    }
                    else if (right is ComparePredicate)
                    {
                        rightValid = true;
                    }
                    if (leftValid && rightValid)
                    {
                        return UpdateStatement.CollectKeyValues((Predicate)left, keys, rows) && UpdateStatement.CollectKeyValues((Predicate)right, keys, rows);
                    }
                    return false;
                }
                else if (binary.GetOperator() == CompareOperator.Or)
                {
                    // Under OR, each side that is an AND or a comparison gets its own fresh row
                    // before being collected. For example, Id=1 OR Id=2 gives rows [1] and [2]. A
                    // side of any other shape, such as a nested OR, leaves its flag false.
                    Expression left = binary.GetLeft();
                    bool leftCollected = false;
                    if (left is BinaryPredicate && ((BinaryPredicate)left).GetOperator() == CompareOperator.And)
                    {
                        rows.Add(new ExpressionGroup(new Expression[keys.GetCount()]));
                        leftCollected = UpdateStatement.CollectKeyValues((Predicate)left, keys, rows);
                    }
                    else if (left is ComparePredicate)
                    {
                        rows.Add(new ExpressionGroup(new Expression[keys.GetCount()]));
                        leftCollected = UpdateStatement.CollectKeyValues((Predicate)left, keys, rows);
                    }
                    bool rightCollected = false;
                    Expression right = binary.GetRight();
                    if (right is BinaryPredicate && ((BinaryPredicate)right).GetOperator() == CompareOperator.And)
                    {
                        rows.Add(new ExpressionGroup(new Expression[keys.GetCount()]));
                        rightCollected = UpdateStatement.CollectKeyValues((Predicate)right, keys, rows);
                    }
                    else if (right is ComparePredicate)
                    {
                        rows.Add(new ExpressionGroup(new Expression[keys.GetCount()]));
                        rightCollected = UpdateStatement.CollectKeyValues((Predicate)right, keys, rows);
                    }
                    // Both sides must succeed, because a partial row would widen or narrow the set
                    // of updated rows.
                    return leftCollected && rightCollected;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether the WHERE clause already targets rows only through equality on keys,
        /// plus any valid columns. If so, ResolveInsertKind runs the UPDATE directly instead of
        /// pre-selecting keys.
        /// </summary>
        private bool IsKeyOnlyFilter(Predicate predicate, ItemList2<SqlNode> keys, ItemList2<SqlNode> validColumns)
        {
            // Any OR, or any comparison other than equality, means the filter cannot be a plain
            // key lookup.
            if (!UpdateStatement.UsesOnlyOperator(predicate, CompareOperator.And))
            {
                return false;
            }
            if (!UpdateStatement.UsesOnlyComparison(predicate, ComparisonKind.Equal))
            {
                return false;
            }
            // With no keys known, an AND-only equality filter is accepted as it is.
            if (keys.GetCount() == 0)
            {
                return true;
            }
            // A filter that references no columns at all is not a key filter.
            RecordList2<SqlNode> references = ReferenceCollector.Collect(predicate);
            if (references == null || references.Length() == 0)
            {
                return false;
            }
            // References are keyed by lowercased name, so repeated or differently cased references
            // to one column share an entry.
            ConnectionProperties<string, SqlNode> referencedColumns = new ConnectionProperties<string, SqlNode>();
            ItemEnumerator<SqlNode> referenceEnumerator = references.CreateEnumerator();
            try
            {
                while (referenceEnumerator.MoveNext())
                {
                    SqlNode reference = referenceEnumerator.Current;
                    string name = reference.q();
                    referencedColumns.I(name.ToLower(), reference);
                }
            }
            finally
            {
                if (referenceEnumerator != null)
                {
                    ((IDisposable)referenceEnumerator).Dispose();
                }
            }
            // Every key must appear in the filter. A partial key could match several rows.
            using (ItemListEnumerator<SqlNode> enumerator = keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SqlNode key = enumerator.Current;
                    if (!referencedColumns.ContainsKey(key.q().ToLower()))
                    {
                        return false;
                    }
                }
            }
            // Counts valid columns that the filter references. For example, with one key and one
            // referenced valid column the sum is 2, which is then compared with
            // referencedColumns.F().
            int matched = 0;
            using (ItemListEnumerator<SqlNode> enumerator = validColumns.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SqlNode column = enumerator.Current;
                    if (referencedColumns.ContainsKey(column.q().ToLower()))
                    {
                        matched++;
                    }
                }
            }
            // The sum of keys and matched valid columns must equal referencedColumns.F().
            return keys.GetCount() + matched == referencedColumns.F();
        }

        /// <summary>
        /// Chooses the temporary table's columns. Non-key metadata columns whose name matches a SET
        /// column come first, in metadata order, followed by all AllowBatch columns. With null
        /// setColumns, only the keys remain.
        /// </summary>
        private ConnectionSettings5[] SelectResultColumns(ItemList2<SqlNode> setColumns, ConnectionSettings5[] columns)
        {
            RecordList2<ConnectionSettings5> selected = new RecordList2<ConnectionSettings5>();
            RecordList2<ConnectionSettings5> keyList = new RecordList2<ConnectionSettings5>();
            foreach (ConnectionSettings5 column in columns)
            {
                if (column.AllowBatch())
                {
                    keyList.Add(column);
                }
                else if (setColumns != null)
                {
                    using (ItemListEnumerator<SqlNode> enumerator = setColumns.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            string name = enumerator.Current.q();
                            if (StringSlicer.I(name, column.GetPassword()))
                            {
                                selected.Add(column);
                                break;
                            }
                        }
                    }
                }
            }
            // Keys go last, matching FillBulkColumns, which numbers the SET columns before the key
            // columns.
            selected.AddAll(keyList);
            return selected.ToTypedArray(typeof(ConnectionSettings5));
        }

        /// <summary>
        /// Builds the template for the bulk temporary-table rows. Each SET column contributes one
        /// value text and a lowercased name-to-ordinal entry. Key ordinals continue after them,
        /// while the key values themselves are appended per row by UpdateByKeysBulk.
        /// </summary>
        private void FillBulkColumns(ItemList2<SqlNode> setColumns, ConnectionSettings5[] keys, CookieJar ordinals, TypeMappingList values)
        {
            int ordinal = 0;
            if (setColumns != null)
            {
                ValueConverter3 converter = base.Database.GetDiagnostics();
                using (ItemListEnumerator<SqlNode> enumerator = setColumns.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SqlNode column = enumerator.Current;
                        Expression expression = column.GL();
                        // A subquery value cannot be rendered as a single literal for the
                        // temporary table, so it is rejected.
                        if (expression is SourceExpression)
                        {
                            throw ErrorFactory5.d("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                        }
                        SqlValue value = column.n();
                        if (value != null)
                        {
                            // A parameter literal is stored as BatchSizeCalculator.d(null,
                            // GetBatchSize()) instead of a converted value. Other literals go
                            // through the database converter's ToText.
                            if (value.GetKind() == LiteralKind.Parameter)
                            {
                                values.Add(BatchSizeCalculator.d(null, this.GetBatchSize()));
                            }
                            else
                            {
                                values.Add(converter.ToText(value.GetRawValue()));
                            }
                        }
                        else
                        {
                            // A SET column without a literal value is stored as the text NULL.
                            values.Add("NULL");
                        }
                        ordinals.U(column.q().ToLower(), ordinal++);
                    }
                }
            }
            // Key ordinals follow the SET ordinals. Each key is named by its unit name, or by its
            // password value when the unit name is empty, which is the same choice
            // BuildInsertSelectSql makes.
            if (keys != null)
            {
                foreach (ConnectionSettings5 key in keys)
                {
                    ordinals.U((!StringUtil.vO(key.GetUnitName())) ? key.GetUnitName() : key.GetPassword(), ordinal++);
                }
            }
        }

        /// <summary>
        /// Variant of FillBulkColumns for SET lists that contain column or function values. Fixed
        /// values are written at their SET position with values.C. Expression positions are left
        /// empty for UpdateByExpressionsBulk to fill per row from the key set.
        /// </summary>
        private void FillBulkExpressionColumns(ItemList2<SqlNode> setColumns, ConnectionSettings5[] keys, CookieJar ordinals, TypeMappingList values)
        {
            int ordinal = 0;
            if (setColumns != null)
            {
                ValueConverter3 converter = base.Database.GetDiagnostics();
                for (int j = 0; j < setColumns.GetCount(); j++)
                {
                    SqlNode column = setColumns.GetAt(j);
                    // The ordinal is assigned before the value check, so expression columns keep
                    // their SET position in the ordinal map even though their value slot stays
                    // empty.
                    ordinals.U(column.q().ToLower(), ordinal++);
                    if (!(column.GL() is ColumnExpression) && !(column.GL() is FunctionCall))
                    {
                        if (column.GL() is SourceExpression)
                        {
                            throw ErrorFactory5.d("UpdateStatement", "SubQuery is not supported in a Update statement.", new object[0]);
                        }
                        SqlValue value = column.n();
                        if (value != null)
                        {
                            if (value.GetKind() == LiteralKind.Parameter)
                            {
                                // The same parameter and literal handling as in FillBulkColumns,
                                // but written by index j instead of appended.
                                values.C(j, BatchSizeCalculator.d(null, this.GetBatchSize()));
                            }
                            else
                            {
                                values.C(j, converter.ToText(value.GetRawValue()));
                            }
                        }
                        else
                        {
                            values.C(j, "NULL");
                        }
                    }
                }
            }
            // Keys are named by GetPassword alone here, whereas FillBulkColumns prefers the unit
            // name.
            if (keys != null)
            {
                foreach (ConnectionSettings5 key in keys)
                {
                    ordinals.U(key.GetPassword(), ordinal++);
                }
            }
        }

        /// <summary>
        /// Removes SET columns whose name matches the unit name of an AllowBatch key. Callers use
        /// this when ExcludeKeysFromUpdate is on.
        /// </summary>
        private ItemList2<SqlNode> RemoveKeyColumns(ItemList2<SqlNode> setColumns, ConnectionSettings5[] keys)
        {
            if (setColumns == null)
            {
                return null;
            }
            ItemList2<SqlNode> remaining = new ItemList2<SqlNode>();
            using (ItemListEnumerator<SqlNode> enumerator = setColumns.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SqlNode column = enumerator.Current;
                    string name = column.q();
                    bool isKey = false;
                    foreach (ConnectionSettings5 key in keys)
                    {
                        // isKey holds the result for the last key examined, and the loop stops at
                        // the first match.
                        isKey = (key.AllowBatch() && StringSlicer.I(name, key.GetUnitName()));
                        if (isKey)
                        {
                            break;
                        }
                    }
                    if (!isKey)
                    {
                        remaining.Add(column);
                    }
                }
            }
            // Null signals that nothing is left to update. For an Update command the callers turn
            // that into an error.
            return (remaining.GetCount() == 0) ? null : remaining;
        }

        /// <summary>
        /// Bulk path for plain SET values. It fills a temporary table with one row per key row,
        /// then copies the values back with one UPDATE … SELECT. With exactly one row and the mode
        /// not BULK, it falls back to UpdateByKeys. The table is dropped and the table state
        /// cleared on every exit.
        /// </summary>
        private ResultSet UpdateByKeysBulk(ResultSet keySet)
        {
            BulkRowsTableManager tables = base.Database.GetSessionInfo();
            ResultSet result;
            try
            {
                // Rc supplies the key descriptors used both for the ordinals and for the final
                // UPDATE … SELECT column list.
                ConnectionSettings5[] keys = keySet.Rc();
                ItemList2<SqlNode> setColumns;
                // The same ExcludeKeysFromUpdate handling appears in each of the four update
                // methods: either all SET columns are kept, or the key columns are removed, and an
                // Update left with nothing to set fails.
                if (!base.Database.GetBoolSetting(ConnectionOption.ExcludeKeysFromUpdate, false))
                {
                    setColumns = ((DataStatement)this).GetQuery().GetNode().Ga();
                }
                else
                {
                    setColumns = this.RemoveKeyColumns(((DataStatement)this).GetQuery().GetNode().Ga(), keys);
                    if (((DataStatement)this).GetQuery().GetKind() == CommandKind.Update && setColumns == null)
                    {
                        throw ErrorFactory5.d("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }
                // The temporary table's columns come from GetIndexes for the target, narrowed by
                // SelectResultColumns to the SET-matched columns followed by the keys.
                ConnectionSettings5[] columns = this.SelectResultColumns(setColumns, base.Database.GetIndexes(this.SchemaInfo.GetCatalog(), this.SchemaInfo.GetSchema(), this.SchemaInfo.GetName()));
                tables.CreateTable(this.SchemaInfo, columns);
                ValueConverter3 converter = base.Database.GetDiagnostics();
                CookieJar ordinals = new CookieJar();
                TypeMappingList template = new TypeMappingList();
                // The template holds the SET values once. Each row clones it and appends its own
                // key values, so the SET values are not converted again per row.
                this.FillBulkColumns(setColumns, keys, ordinals, template);
                RecordList2<object> lastRow = new RecordList2<object>();
                int rowCount = 0;
                while (keySet.Ri())
                {
                    lastRow.Clear();
                    AttributeCollection2 row = ReaderFactory.Create();
                    row.Ne(true);
                    // Each value from Ve(k) is recorded in lastRow and appended as text after the
                    // SET values. This gives the order the ordinals expect: SET values, then keys.
                    TypeMappingList values = (TypeMappingList)template.Clone();
                    for (int k = 0; k < keySet.Rf(); k++)
                    {
                        object obj = keySet.Ve(k);
                        lastRow.Add(obj);
                        string value = converter.ToText(obj);
                        values.Add(value);
                    }
                    row.ND(ordinals);
                    row.NR(values);
                    tables.InsertRows(this.SchemaInfo, row);
                    rowCount++;
                }
                // No matching rows means nothing to update. A result is built with 0 passed to q.
                if (rowCount == 0)
                {
                    result = new QueryBuilder(base.Database, null).q(0).U();
                }
                else
                {
                    bool bulk = StringUtil.tA(base.Database.GetStringSetting(ModeSetting), "BULK");
                    // A single row under a mode other than BULK is updated by a direct statement.
                    // lastRow already holds that row's values and is passed to UpdateByKeys as
                    // firstRow, so the row is not lost.
                    if (rowCount == 1 && !bulk)
                    {
                        tables.DropTable(this.SchemaInfo);
                        result = this.UpdateByKeys(keySet, lastRow);
                    }
                    else
                    {
                        // Two or more rows, or BULK mode, run the UPDATE … SELECT against the
                        // filled temporary table.
                        result = this.ExecuteAndCollectResults(ParsedStatement.ParseSingle(this.BuildInsertSelectSql(setColumns, keys)), null);
                    }
                }
            }
            finally
            {
                // Runs even when an exception is thrown, so the temporary table is always dropped.
                // On the single-row path DropTable has already run once before this point.
                tables.DropTable(this.SchemaInfo);
                tables.ClearState();
            }
            return result;
        }

        /// <summary>
        /// Bulk path for SET lists with column or function values. The per-row expression values
        /// from the key set fill the template's empty slots. Unlike UpdateByKeysBulk, a single row
        /// always falls back to the per-row update, whatever the mode setting.
        /// </summary>
        private ResultSet UpdateByExpressionsBulk(ResultSet keySet)
        {
            BulkRowsTableManager tables = base.Database.GetSessionInfo();
            ResultSet result;
            try
            {
                ConnectionSettings5[] columns = base.Database.GetIndexes(this.SchemaInfo.GetCatalog(), this.SchemaInfo.GetSchema(), this.SchemaInfo.GetName());
                // Keys come from the table metadata through AllowBatch rather than from the key
                // set. This matches the key columns that SelectKeysAndExpressions appended.
                ConnectionSettings5[] keys = this.GetKeyColumnInfos(columns);
                ItemList2<SqlNode> setColumns;
                if (!base.Database.GetBoolSetting(ConnectionOption.ExcludeKeysFromUpdate, false))
                {
                    setColumns = ((DataStatement)this).GetQuery().GetNode().Ga();
                }
                else
                {
                    setColumns = this.RemoveKeyColumns(((DataStatement)this).GetQuery().GetNode().Ga(), keys);
                    if (((DataStatement)this).GetQuery().GetKind() == CommandKind.Update && setColumns == null)
                    {
                        throw ErrorFactory5.d("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                    }
                }
                ConnectionSettings5[] resultColumns = this.SelectResultColumns(setColumns, columns);
                tables.CreateTable(this.SchemaInfo, resultColumns);
                ValueConverter3 converter = base.Database.GetDiagnostics();
                CookieJar ordinals = new CookieJar();
                TypeMappingList template = new TypeMappingList();
                // The template is given one slot per SET column plus one per key through j.
                // FillBulkExpressionColumns then writes the fixed values at their SET index.
                template.j((setColumns == null ? 0 : setColumns.GetCount()) + keys.Length);
                this.FillBulkExpressionColumns(setColumns, keys, ordinals, template);
                RecordList2<object> lastRow = new RecordList2<object>();
                int rowCount = 0;
                while (keySet.Ri())
                {
                    lastRow.Clear();
                    AttributeCollection2 row = ReaderFactory.Create();
                    row.Ne(true);
                    // Each row starts from a clone of the template, so the gaps filled for one row
                    // do not carry into the next.
                    TypeMappingList values = (TypeMappingList)template.Clone();
                    int slot = 0;
                    for (int k = 0; k < keySet.Rf(); k++)
                    {
                        object obj = keySet.Ve(k);
                        lastRow.Add(obj);
                        string value = converter.ToText(obj);
                        // Each key-set value skips slots where values.q is non-null and takes the
                        // next gap. For example, with SET a = b, c = 5, d = UPPER(e) and key Id,
                        // the template fills slot 1. A row's values [b, UPPER(e), Id] then land in
                        // slots 0, 2 and 3.
                        while (values.q(slot) != null)
                        {
                            slot++;
                        }
                        values.C(slot, BatchSizeCalculator.d(value, this.GetBatchSize()));
                        slot++;
                    }
                    row.ND(ordinals);
                    row.NR(values);
                    tables.InsertRows(this.SchemaInfo, row);
                    rowCount++;
                }
                if (rowCount == 0)
                {
                    result = new QueryBuilder(base.Database, null).q(0).U();
                }
                else if (rowCount == 1)
                {
                    // With one row, lastRow holds it and is passed as firstRow. The temporary
                    // table is dropped first and again in finally.
                    tables.DropTable(this.SchemaInfo);
                    result = this.UpdateByExpressions(keySet, lastRow);
                }
                else
                {
                    result = this.ExecuteAndCollectResults(ParsedStatement.ParseSingle(this.BuildInsertSelectSql(setColumns, keys)), null);
                }
            }
            finally
            {
                tables.DropTable(this.SchemaInfo);
                tables.ClearState();
            }
            return result;
        }

        /// <summary>
        /// Returns the AllowBatch columns of the given metadata in their original order.
        /// UpdateByExpressions relies on this order matching the key columns in the key set.
        /// </summary>
        private ConnectionSettings5[] GetKeyColumnInfos(ConnectionSettings5[] columns)
        {
            ColumnInfoCollection keys = new ColumnInfoCollection();
            for (int j = 0; j < columns.Length; j++)
            {
                ConnectionSettings5 column = columns[j];
                if (column.AllowBatch())
                {
                    keys.r(column);
                }
            }
            return keys.ToArray();
        }

        /// <summary>
        /// Per-row path: one UPDATE … WHERE per key row. firstRow, when given, is updated first,
        /// followed by any further rows keySet yields. It returns a result carrying the sum of RS()
        /// over all the statements.
        /// </summary>
        private ResultSet UpdateByKeys(ResultSet keySet, RecordList2<object> firstRow)
        {
            ConnectionSettings5[] keys = keySet.Rc();
            ItemList2<SqlNode> setColumns;
            if (!base.Database.GetBoolSetting(ConnectionOption.ExcludeKeysFromUpdate, false))
            {
                setColumns = this.Query.GetNode().Ga();
            }
            else
            {
                setColumns = this.RemoveKeyColumns(((DataStatement)this).GetQuery().GetNode().Ga(), keys);
                if (((DataStatement)this).GetQuery().GetKind() == CommandKind.Update && setColumns == null)
                {
                    throw ErrorFactory5.d("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            // The SET text is built once and shared. Only the WHERE clause and the parameters
            // differ between rows.
            string text = this.BuildKeyText(setColumns);
            int affected = 0;
            TypedValueList parameters = this.Parameters2;
            RecordList2<object[]> rows = new RecordList2<object[]>();
            // firstRow carries a row the bulk path already read from keySet, so that row is not
            // lost.
            if (firstRow != null && firstRow.Length() > 0)
            {
                rows.Add(firstRow.ToArray());
            }
            // All rows are buffered before any statement runs, so the key set is fully read first.
            while (keySet.Ri())
            {
                object[] row = new object[keys.Length];
                for (int k = 0; k < keys.Length; k++)
                {
                    row[k] = keySet.Ve(k);
                }
                rows.Add(row);
            }
            for (int j = 0; j < rows.Length(); j++)
            {
                SqlBuilder builder = new SqlBuilder(text).NM(" WHERE ");
                TypedValueList rowParameters = new TypedValueList();
                // Numbering restarts at parameters.E() + 1 for each row, because every row's
                // statement gets a fresh parameter list that starts with copies of the original
                // parameters.
                int index = parameters.E() + 1;
                using (ItemListEnumerator<TypedValue> enumerator = parameters.W())
                {
                    while (enumerator.MoveNext())
                    {
                        rowParameters.Add(enumerator.Current);
                    }
                }
                // Key columns are qualified with the alias when present, otherwise with the table
                // name, and are unqualified when both are empty.
                string prefix = "";
                if (!StringUtil.vO(this.SchemaInfo.GetAlias()))
                {
                    prefix = "[" + SqlQuoter.d(this.SchemaInfo.GetAlias(), "[", "]") + "].";
                }
                else if (!StringUtil.vO(this.SchemaInfo.GetName()))
                {
                    prefix = "[" + SqlQuoter.d(this.SchemaInfo.GetName(), "[", "]") + "].";
                }
                object[] values = rows.GetAt(j);
                for (int k = 0; k < keySet.Rf(); k++)
                {
                    object obj = values[k];
                    if (k > 0)
                    {
                        builder.NM(" AND ");
                    }
                    builder.NM(prefix);
                    // For example, with E() returning 2 and keys Id and Ver, the clause is WHERE
                    // [T].[Id]=@3 AND [T].[Ver]=@4. A name chosen from the unit name or password
                    // is bracket-quoted through SqlQuoter.
                    builder.NM("[").NM(SqlQuoter.d((!StringUtil.vO(keys[k].GetUnitName())) ? keys[k].GetUnitName() : keys[k].GetPassword(), "[", "]")).NM("]");
                    // A null key cannot be matched with =, so IS NULL is used and no parameter is
                    // created for it.
                    if (obj == null)
                    {
                        builder.NM(" IS NULL");
                    }
                    else
                    {
                        string name = (index++).ToString();
                        TypedValue parameter = new TypedValue(name, keys[k].GetPort(), obj);
                        rowParameters.Add(parameter);
                        builder.NM("=").NM("@" + name);
                    }
                }
                string sql = builder.ToString();
                ResultSet result = null;
                try
                {
                    result = this.ExecuteSql(ParsedStatement.ParseSingle(sql), rowParameters);
                    // Each result is released in finally, even when RS or a later statement
                    // throws.
                    affected += result.RS();
                }
                finally
                {
                    if (result != null)
                    {
                        result.RP();
                    }
                }
            }
            return new QueryBuilder(base.Database, null).q(affected).U();
        }

        private ResultSet UpdateByExpressions(ResultSet keySet, RecordList2<object> firstRow)
        {
            ConnectionSettings5[] columns = base.Database.GetIndexes(this.SchemaInfo.GetCatalog(), this.SchemaInfo.GetSchema(), this.SchemaInfo.GetName());
            ConnectionSettings5[] keys = this.GetKeyColumnInfos(columns);
            ItemList2<SqlNode> setColumns;
            if (!base.Database.GetBoolSetting(ConnectionOption.ExcludeKeysFromUpdate, false))
            {
                setColumns = this.Query.GetNode().Ga();
            }
            else
            {
                setColumns = this.RemoveKeyColumns(((DataStatement)this).GetQuery().GetNode().Ga(), keys);
                if (((DataStatement)this).GetQuery().GetKind() == CommandKind.Update && setColumns == null)
                {
                    throw ErrorFactory5.d("UpdateStatement", "Unable to update the key column, the data source does not allow it to be updated.", new object[0]);
                }
            }
            // allColumns is searched by name to find each expression column's metadata.
            // boundColumns lists the bound columns in key-set order: expression columns first,
            // then keys.
            ColumnInfoCollection allColumns = new ColumnInfoCollection(columns);
            ColumnInfoCollection boundColumns = new ColumnInfoCollection();
            TypedValueList parameters = this.Parameters2;
            // Placeholder numbers continue after the existing parameters. The per-row loop
            // restarts from the same base, so the names line up.
            int nextParameter = parameters.E() + 1;
            ItemList2<SqlNode> assignments = new ItemList2<SqlNode>();
            for (int j = 0; setColumns != null && j < setColumns.GetCount(); j++)
            {
                SqlNode column = setColumns.GetAt(j);
                // For example, with E() returning 0, SET a = b, c = 5 becomes SET a = @1, c = 5,
                // and boundColumns starts with a's metadata.
                if (column.GL() is ColumnExpression || column.GL() is FunctionCall)
                {
                    ValueExpression placeholder = new ValueExpression("@" + nextParameter, null);
                    nextParameter++;
                    SqlNode assignment = new ColumnExpression(column.Gk(), column.q(), column.l(), placeholder, column.m());
                    assignments.Add(assignment);
                    // An expression column missing from the table metadata stops the update, since
                    // its type for binding would be unknown.
                    int ordinal = allColumns.FindOrdinal(column.q(), column.q());
                    if (ordinal == -1)
                    {
                        throw ErrorFactory5.d("UpdateStatement", "The column [{0}] does not exist.", new object[]
                        {
                            column.q()
                        });
                    }
                    boundColumns.r(allColumns.I(ordinal));
                }
                else
                {
                    // Literal and parameter assignments are kept as they are and bound from
                    // Parameters2.
                    assignments.Add(column);
                }
            }
            IdentifierFormatter formatter = IdentifierFormatter.I();
            UpdateStatement2 update = new UpdateStatement2(null);
            update.yu(this.SchemaInfo);
            update.SetColumns(assignments);
            string text = formatter.Ak(update);
            // Keys are appended after the expression columns. Index k into boundColumns then
            // matches index k into each key-set row.
            for (int j = 0; j < keys.Length; j++)
            {
                boundColumns.r(keys[j]);
            }
            int affected = 0;
            RecordList2<object[]> rows = new RecordList2<object[]>();
            if (firstRow != null && firstRow.Length() > 0)
            {
                rows.Add(firstRow.ToArray());
            }
            while (keySet.Ri())
            {
                // Rows are sized by the Rc() array of the key set.
                object[] row = new object[keySet.Rc().Length];
                for (int k = 0; k < keySet.Rc().Length; k++)
                {
                    row[k] = keySet.Ve(k);
                }
                rows.Add(row);
            }
            for (int j = 0; j < rows.Length(); j++)
            {
                SqlBuilder builder = new SqlBuilder(text).NM(" WHERE ");
                TypedValueList rowParameters = new TypedValueList();
                int index = parameters.E() + 1;
                // expressionCount is the number of placeholders created above. It is 0 when none
                // were added, in which case every value is a key.
                int expressionCount = nextParameter - parameters.E() - 1;
                using (ItemListEnumerator<TypedValue> enumerator = parameters.W())
                {
                    while (enumerator.MoveNext())
                    {
                        rowParameters.Add(enumerator.Current);
                    }
                }
                object[] values = rows.GetAt(j);
                int k;
                // The first expressionCount values bind the placeholders in order. For example, a
                // row [bValue, 7] binds @1 = bValue.
                for (k = 0; k < expressionCount; k++)
                {
                    object obj = values[k];
                    string name = (index++).ToString();
                    TypedValue parameter = new TypedValue(name, boundColumns.I(k).GetPort(), obj);
                    rowParameters.Add(parameter);
                }
                // The remaining values become key tests. Continuing the example, 7 gives
                // [T].[Id]=@2 when the key's GetUsername is T.
                for (; k < keySet.Rf(); k++)
                {
                    object obj = values[k];
                    // AND is added before every key test except the first, which sits at k ==
                    // expressionCount.
                    if (k > expressionCount)
                    {
                        builder.NM(" AND ");
                    }
                    // Each key is qualified with its own GetUsername value when it is non-empty,
                    // not with the alias as in UpdateByKeys.
                    if (!StringUtil.vO(boundColumns.I(k).GetUsername()))
                    {
                        builder.NM("[").NM(SqlQuoter.d(boundColumns.I(k).GetUsername(), "[", "]")).NM("].");
                    }
                    builder.NM("[").NM(SqlQuoter.d(boundColumns.I(k).GetPassword(), "[", "]")).NM("]");
                    if (obj == null)
                    {
                        builder.NM(" IS NULL");
                    }
                    else
                    {
                        string name = (index++).ToString();
                        TypedValue parameter = new TypedValue(name, boundColumns.I(k).GetPort(), obj);
                        rowParameters.Add(parameter);
                        builder.NM("=").NM("@" + name);
                    }
                }
                string sql = builder.ToString();
                ResultSet result = null;
                try
                {
                    result = this.ExecuteSql(ParsedStatement.ParseSingle(sql), rowParameters);
                    affected += result.RS();
                }
                finally
                {
                    if (result != null)
                    {
                        result.RP();
                    }
                }
            }
            return new QueryBuilder(base.Database, null).q(affected).U();
        }

        /// <summary>
        /// The property name passed to ResolveName in ResolveInsertKind. Columns for which it
        /// resolves to true may appear next to the keys in a key-only WHERE clause.
        /// </summary>
        public static string ValidInWhereOption = "IsValidInWhere";

        /// <summary>
        /// Pairs a parsed key-select statement with the parameters it must run with.
        /// BuildKeySelectCommand's branches return it, and SelectKeys unpacks it.
        /// </summary>
        internal sealed class CommandInfo
        {
            public CommandInfo(ParsedStatement command, TypedValueList parameters)
            {
                this.Command = command;
                this.Parameters = parameters;
            }

            public ParsedStatement GetCommand()
            {
                return this.Command;
            }

            public TypedValueList GetParameters()
            {
                return this.Parameters;
            }

            private ParsedStatement Command;

            private TypedValueList Parameters;
        }
    }
}
