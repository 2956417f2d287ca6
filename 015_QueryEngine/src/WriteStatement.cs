/*
 * Carries out update-style writes against the target table h and serves as the base that the
 * delete and upsert statements override. Initialize resolves the target, validates the SET list
 * and stores a WriteMode from GetInsertMode. Execute then either hands mode 0 to ExecuteSelect, or
 * reads the affected key rows and applies them through a memory table (mode 1) or one statement
 * per row (mode 2). The key rows come directly from a parameter IN-list when possible and
 * otherwise from the key SELECT built by BuildKeyedSql. The result-set map cnq is loaded lazily
 * and shared by Initialize, EnsureSchema and GetInsertMode.
 */
using System;
using System.Collections;

namespace QueryEngine
{
    internal class WriteStatement : TableExportCommand
    {
        /// <summary>
        /// This is an attribute name read from each column definition through vh(). GetInsertMode
        /// treats a non-key column as a filter column when StringHelper.mg on that attribute, with
        /// a default of false, returns true.
        /// </summary>
        public static string IsValidInWhere = "IsValidInWhere";

        /// <summary>
        /// Mode 0 never fetches affected rows. Modes 1 and 2 read the rows first, and any value
        /// other than 0 or 1 also takes the per-row path.
        /// </summary>
        protected internal override IResultSet Execute()
        {
            if (WriteMode == 0)
            {
                return ExecuteSelect();
            }

            IResultSet rows = null;
            try
            {
                rows = GetAffectedRows();

                if (WriteMode == 1)
                {
                    return ExecuteBulk(rows);
                }

                return ExecutePerRow(rows, null);
            }
            finally
            {
                // The rows are closed here even when ExecuteBulk passes them on to ExecutePerRow,
                // because neither of those methods closes them.
                if (rows != null)
                {
                    rows.Close();
                }
            }
        }

        protected internal override void CheckFeatures()
        {
            base.CheckFeatures();
            // Delete and upsert call this base method first, so they are checked against the
            // UPDATE capability for f.rN() as well as against their own capability.
            if (cns && !R.HasCapability(ProviderCapabilityFlags.A) && this.f.rN() != null)
            {
                throw ErrorFactory.q("UpdateStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "UPDATE" });
            }
        }

        protected internal override void Initialize()
        {
            // An offline provider skips resolution and validation altogether, leaving h and
            // WriteMode as they were.
            if (!R.IsOffline())
            {
                j();
                if (EnsureSchema())
                {
                    // h, the target table used by every SQL builder below, is set only when
                    // EnsureSchema succeeds.
                    this.h = ((CommandBase)this).S();
                }
                // Validation of the SET list runs before any mode decision and does nothing when
                // the update reads from a source table.
                ValidateColumns(R, this.f.rN(), cnq);

                // When AllowNonKeyColumnInWhereClause is off (it defaults to on), the condition
                // goes through yhv and possibly L, and WriteMode is not assigned in this method;
                // only the else branch chooses a mode.
                if (!R.HasOption("AllowNonKeyColumnInWhereClause", true))
                {
                    if (cnq == null)
                    {
                        cnq = R.GetResultSetMap(this.f.U());
                    }
                    if (new yhv(cnq, ((CommandBase)this).S(), true).U(this.f))
                    {
                        L(this.f);
                    }
                }
                else
                {
                    WriteMode = GetInsertMode(((CommandBase)this).t(), this.f.U());
                }
            }
        }

        public override bool EnsureSchema()
        {
            // Loads the result-set map only once; Initialize and GetInsertMode reuse the cached
            // cnq.
            if (cnq == null)
            {
                cnq = R.GetResultSetMap(this.f.U());
            }
            return base.EnsureSchema();
        }

        protected internal override bool HasMemoryTable()
        {
            // A source from f.rN().q() makes GetInsertMode return 0 and makes ValidateKeyColumns
            // and ValidateColumns skip their checks.
            return this.f != null && this.f.rN() != null && this.f.rN().q() != null;
        }

        protected internal override IQueryClause GetTableSource()
        {
            if (this.f == null || this.f.rN() == null || this.f.rN().q() == null)
            {
                return null;
            }
            ColumnDef source = this.f.rN().q();
            // Returns null when f, f.rN() or its source is missing; otherwise returns the source's
            // query clause via vK().
            return source.vK();
        }

        protected internal override bool IsBulkInsertAllowed()
        {
            // Bulk mode requires that StringHelper.mF finds BULK_UPDATE in the provider's bulk
            // keywords for this statement, and that StringHelper.mK does not match the Locale
            // setting to "General".
            return StringHelper.mF(R.GetBulkKeywords(this.f.U()), "BULK_UPDATE") && !StringHelper.mK("General", R.q(SettingKey.Locale));
        }

        /// <summary>
        /// Builds one statement that applies the memory table to the target. The column list is the
        /// SET list from writer.k, followed by each row (key) column as ", [name]". That list
        /// serves both as the target list and as the SELECT list over the memory table named by
        /// TableNameHelper.j(h). For example, SET Name with key Id gives UPDATE &lt;table&gt;
        /// (&lt;Name list&gt;, [Id]) (SELECT &lt;same list&gt; FROM &lt;memory table&gt;).
        /// </summary>
        protected internal override string BuildInsertSelectSql(IReferenceList<INode> columns, ColumnDefinition[] extraColumns)
        {
            ErrorFormatter2 writer = ErrorFormatter2.B();
            string columnList = writer.k(columns);
            TextBuilder sql = new TextBuilder(columnList);
            foreach (ColumnDefinition column in extraColumns)
            {
                sql.Ys(", [").Ys(column.H()).Ys("]");
            }
            columnList = sql.ToString();
            // The builder is reused through d(0) for the full statement once the column list has
            // been captured in columnList.
            sql.d(0);
            string table = writer.Qo(this.h);
            sql.Ys("UPDATE ").Ys(table).Ys(" (").Ys(columnList).Ys(") (SELECT ").Ys(columnList).Ys(" FROM ").Ys(writer.Qo(TableNameHelper.j(this.h))).Ys(")");

            string result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Chooses 0, 1 or 2 for Execute. Each early check returns 0: StringHelper.Ev on the table
        /// name, a memory-table source, the FilteredQueryResultsetExtraction setting, or a record
        /// kind of None. After that, a condition made only of ANDed equalities over all key columns
        /// plus filter columns returns 0 once the keys are validated; failing that, the result is 1
        /// when bulk is allowed and every SET term supports it, and 2 otherwise.
        /// </summary>
        protected internal override int GetInsertMode(IQueryResolver resolver, ColumnSpec spec)
        {
            if (StringHelper.Ev(this.h.a()))
            {
                return 0;
            }
            if (HasMemoryTable())
            {
                /* Executes it in one request. */
                return 0;
            }
            if (R.GetBoolSetting(SettingKey.FilteredQueryResultsetExtraction, false))
            {
                return 0;
            }

            IRecordInfo info = R.GetSchemaOptions().cY(new DbCommandRequest(this.f, cno, (string)null, (string)null));
            if (Mode.None == info.GetRecordKind())
            {
                return 0;
            }

            IReferenceList<INode> keyColumns = new IReferenceList<INode>();
            IReferenceList<INode> filterColumns = new IReferenceList<INode>();
            ColumnDefinition[] columns = LoadColumns(resolver);
            // Key columns go to keyColumns and flagged non-key columns go to filterColumns. Any
            // other column named in the condition makes IsKeyEqualityCondition return false.
            foreach (ColumnDefinition column in columns)
            {
                string name = column.H();
                bool validInWhere = StringHelper.mg(column.vh(IsValidInWhere), false);
                if (column.ce())
                {
                    keyColumns.Add(new ColumnExpr(name, name));
                }
                else if (validInWhere)
                {
                    filterColumns.Add(new ColumnExpr(name, name));
                }
            }

            OrderSpec condition = spec.vP();
            if (IsKeyEqualityCondition(condition, keyColumns, filterColumns))
            {
                // ValidateKeyColumns can still throw error 405 here, for example when
                // IsKeyEqualityCondition accepted the condition only because keyColumns was empty
                // and the cnq entry for the target also marks no key column.
                if (cnq == null)
                {
                    cnq = R.GetResultSetMap(this.f.U());
                }
                ValidateKeyColumns(this.f.rN(), cnq);
                return 0;
            }

            // AllConditionsSupportBulk inspects the vv() node list, which ExcludeColumns and
            // ExecuteBulk treat as the SET columns, not the WHERE condition.
            if (this.IsBulkInsertAllowed() && AllConditionsSupportBulk(spec))
            {
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// The text serves as a prefix: ExecutePerRow appends " WHERE " and one equality per row
        /// column. The delete and upsert statements override this method.
        /// </summary>
        protected internal virtual string BuildRowSql(IReferenceList<INode> columns)
        {
            IBulkUpdate update = cu().rN();
            ErrorFormatter2 writer = ErrorFormatter2.B();
            writer.t(update);
            writer.H(columns);
            writer.L(null);

            string sql = writer.x();
            return sql;
        }

        /// <summary>
        /// Selects the key columns from h with the statement's own condition applied, so the result
        /// lists the keys of the rows the write would reach. Without a condition, the keys of every
        /// row are selected. Throws when the target has no key column.
        /// </summary>
        protected internal virtual string BuildKeyedSql(IReferenceList<INode> keyColumns)
        {
            if (keyColumns.H() == 0)
            {
                throw new Exception("This update, delete or upsert operation requires a primary key.");
            }

            OrderSpec condition = cu().U().vP();

            IReferenceGroup select = new IReferenceGroup((IConnectionHelper)null);
            select.vD(keyColumns);
            select.vw(this.h);
            if (condition != null)
            {
                select.vI(condition);
            }

            ErrorFormatter2 writer = ErrorFormatter2.B();
            writer.d(select);

            string sql = writer.x();
            return sql;
        }

        /// <summary>
        /// Returns true for a null spec, a null list or an empty list. A single node whose vT() is
        /// null, or whose vY() returns false, makes the result false.
        /// </summary>
        private bool AllConditionsSupportBulk(ColumnSpec spec)
        {
            if (spec != null)
            {
                IReferenceList<INode> nodes = spec.vv();
                if (nodes != null)
                {
                    using (IReferenceEnumerator<INode> nodeEnumerator = nodes.S())
                    {
                        while (nodeEnumerator.MoveNext())
                        {
                            ITerm term = nodeEnumerator.Current.vT();
                            if (term == null || !term.vY())
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Prefers rows built locally from an IN-list of parameters, which runs no statement;
        /// otherwise it runs the key SELECT with the statement's parameters X.
        /// </summary>
        private IResultSet GetAffectedRows()
        {
            IResultSet result = CreateRowsFromKeyList(this.f.U());
            return (result != null) ? result : ExecuteStatement(CreateKeySelectCommand(), this.X);
        }

        private IResultSet CreateRowsFromKeyList(ColumnSpec spec)
        {
            ColumnSet keys = new ColumnSet();
            foreach (ColumnDefinition column in LoadColumns(((CommandBase)this).t()))
            {
                if (column.ce())
                {
                    keys.y(column);
                }
            }

            CachedResultSet result = null;
            Off<IEntry> rows = new Off<IEntry>();
            OrderSpec condition = spec.vP();
            // Only handles "keycol IN (...)" where the table has exactly one key column. Every
            // list item must be a ParameterMarker; otherwise the keys are queried instead.
            if (condition != null
                && condition is ISpanTerm
                && ((ISpanTerm)condition).G() is ColumnExpr
                && ((ISpanTerm)condition).r() == ColumnCategory.In)
            {
                ISpanTerm span = (ISpanTerm)condition;
                ColumnExpr column = (ColumnExpr)span.G();
                // A table with zero or several key columns never gets past this check, so its rows
                // always come from the key SELECT.
                if (keys.k() == 1 && column.C().Equals(keys.S(0).H()))
                {
                    ITerm values = span.H();
                    if (values is IArrayTerm)
                    {
                        foreach (ITerm value in ((IArrayTerm)values).C())
                        {
                            if (!(value is ParameterMarker))
                            {
                                // A single non-marker item discards any rows already collected, so
                                // the method returns null and the key SELECT runs instead.
                                rows.Clear();
                                break;
                            }
                            ParameterMarker marker = (ParameterMarker)value;
                            IEntry row = ConfigurationFactory.CreateSession();
                            row.sh(column.C(), marker.a());
                            rows.Add(row);
                        }
                    }
                }
            }

            // The cached result exposes one column named after the key over a placeholder source
            // named "Dummy", so callers read it the same way as the key SELECT's result.
            if (rows.S() > 0)
            {
                ColumnDefinition key = keys.W(0);
                ColumnInfo2 info = ColumnInfo2.l(-1, null, null, keys.W(0).H(), keys.W(0).H(), key);
                ColumnSpec source = new IReferenceGroup((IConnectionHelper)null);
                source.vw(new IQueryClause("Dummy"));
                IReferenceList<INode> selectList = new IReferenceList<INode>();
                ColumnExpr keyColumn = new ColumnExpr(key.H());
                ColumnDesc description = new ColumnDesc(info);
                description.T = key.H();
                keyColumn.M(description);
                selectList.Add(keyColumn);
                source.vD(selectList);
                result = new CachedResultSet(source, (IProviderContext)R, (CommandBase)null);
                result.SetCachedRows(rows);
                result.Initialize();
            }
            return result;
        }

        /// <summary>
        /// Collects the key columns and wraps the text from the virtual BuildKeyedSql, so each
        /// subclass decides the query; with no key columns, the base builder throws.
        /// </summary>
        private ColumnCheck CreateKeySelectCommand()
        {
            IReferenceList<INode> keyColumns = new IReferenceList<INode>();
            foreach (ColumnDefinition column in LoadColumns(((CommandBase)this).t()))
            {
                string name = column.H();
                if (column.ce())
                {
                    keyColumns.Add(new ColumnExpr(name, name));
                }
            }
            string sql = BuildKeyedSql(keyColumns);
            return ColumnCheck.n(sql);
        }

        /// <summary>
        /// Checks only an update or delete that has no source table. It throws error 405 when the
        /// statement has no condition, when the target's cnq entry marks no key column, or when a
        /// key column fails columns.x, stopping at the first such key.
        /// </summary>
        private static void ValidateKeyColumns(ColumnSpec spec, AliasMap<string, ColumnSet> tables)
        {
            if (spec == null || tables == null)
            {
                return;
            }
            bool hasUpdateSource = spec is IBulkUpdate && ((IBulkUpdate)spec).q() != null;
            bool hasDeleteSource = spec is IBulkDelete && ((IBulkDelete)spec).M() != null;
            if (hasUpdateSource || hasDeleteSource)
            {
                return;
            }
            if (!(spec is IBulkUpdate) && !(spec is IBulkDelete))
            {
                return;
            }

            ColumnSet columns = tables.U(spec.vT().ToLower());
            if (spec.vP() == null)
            {
                throw ExceptionTranslator.k(405);
            }

            int keyCount = 0;
            bool allKeysPresent = true;
            for (int i = 0; i < columns.k(); i++)
            {
                if (columns.Wd(i))
                {
                    keyCount++;
                    string name = columns.H(i);
                    if (!columns.x(name))
                    {
                        allKeysPresent = false;
                        break;
                    }
                }
            }
            if (keyCount == 0 || !allKeysPresent)
            {
                throw ExceptionTranslator.k(405);
            }
        }

        /// <summary>
        /// Passes each SET node to CommandBase.S together with the target's column set. It does
        /// nothing for a null update or map, for an update with a source, or for a target missing
        /// from the map.
        /// </summary>
        private static void ValidateColumns(ConnectionBase connection, IBulkUpdate update, AliasMap<string, ColumnSet> tables)
        {
            if (update == null || tables == null)
            {
                return;
            }
            if (update.q() != null)
            {
                return;
            }

            ColumnSet columns = tables.U(update.vT().ToLower());
            if (columns != null)
            {
                using (IReferenceEnumerator<INode> nodeEnumerator = update.vv().S())
                {
                    while (nodeEnumerator.MoveNext())
                    {
                        CommandBase.S(connection, nodeEnumerator.Current, columns);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the pair nodes of the tree and fails on the first operator other than op; any
        /// non-pair term, including null, passes. For example, "a=1 AND (b=2 OR c=3)" fails when op
        /// is And.
        /// </summary>
        private static bool AllOperatorsAre(ITerm term, FilterOperator2 op)
        {
            if (term is IPairTerm)
            {
                IPairTerm pair = (IPairTerm)term;
                if (pair.H() != op)
                {
                    return false;
                }
                if (!AllOperatorsAre(pair.n(), op) || !AllOperatorsAre(pair.r(), op))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Recurses through pairs and checks the category of every span leaf; a term that is
        /// neither a pair nor a span, including null, passes. With kind Equal, a single leaf of
        /// category In makes the whole tree fail.
        /// </summary>
        private static bool AllComparisonsAre(ITerm term, ColumnCategory kind)
        {
            if (term is IPairTerm)
            {
                IPairTerm pair = (IPairTerm)term;
                if (!AllComparisonsAre(pair.n(), kind) || !AllComparisonsAre(pair.r(), kind))
                {
                    return false;
                }
            }
            else if (term is ISpanTerm)
            {
                ISpanTerm span = (ISpanTerm)term;
                if (span.r() != kind)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the condition is ANDed equalities that name every key column and otherwise
        /// only filter columns. With no key columns, it accepts any ANDed-equality condition
        /// without looking at column names.
        /// </summary>
        private bool IsKeyEqualityCondition(OrderSpec condition, IReferenceList<INode> keyColumns, IReferenceList<INode> filterColumns)
        {
            if (!AllOperatorsAre(condition, FilterOperator2.And))
            {
                return false;
            }
            if (!AllComparisonsAre(condition, ColumnCategory.Equal))
            {
                return false;
            }
            if (keyColumns.H() == 0)
            {
                return true;
            }
            Off<INode> conditionColumns = ColumnCollector.CollectColumns(condition);
            if (conditionColumns == null || conditionColumns.S() == 0)
            {
                return false;
            }
            // Names are lowercased, so matching against key and filter columns ignores case.
            AliasMap<string, INode> byName = new AliasMap<string, INode>();
            using (ItemEnumerator<INode> columnEnumerator = conditionColumns.d())
            {
                while (columnEnumerator.MoveNext())
                {
                    INode column = columnEnumerator.Current;
                    string name = column.C();
                    byName.j(name.ToLower(), column);
                }
            }
            using (IReferenceEnumerator<INode> keyEnumerator = keyColumns.S())
            {
                while (keyEnumerator.MoveNext())
                {
                    if (!byName.ContainsKey(keyEnumerator.Current.C().ToLower()))
                    {
                        return false;
                    }
                }
            }
            int filterCount = 0;
            using (IReferenceEnumerator<INode> filterEnumerator = filterColumns.S())
            {
                while (filterEnumerator.MoveNext())
                {
                    if (byName.ContainsKey(filterEnumerator.Current.C().ToLower()))
                    {
                        filterCount++;
                    }
                }
            }

            // Every name collected must be a key or filter column. With keys {Id} and filters
            // {Region}, "Id=@1 AND Region=@2" gives 1 + 1 = 2 and passes, while "Id=@1 AND
            // Name=@2" gives 1 + 0 against 2 and fails.
            return keyColumns.H() + filterCount == byName.j();
        }

        /// <summary>
        /// Keeps, in table order, every key column plus each other column whose name matches a
        /// selected node by TextUtil.e; when selected is null, only the key columns remain.
        /// ExecuteBulk uses the result as the memory table's layout.
        /// </summary>
        private ColumnDefinition[] FilterColumns(IReferenceList<INode> selected, ColumnDefinition[] columns)
        {
            Off<ColumnDefinition> result = new Off<ColumnDefinition>();
            foreach (ColumnDefinition column in columns)
            {
                if (column.ce())
                {
                    result.Add(column);
                    continue;
                }
                if (selected != null)
                {
                    using (IReferenceEnumerator<INode> nodeEnumerator = selected.S())
                    {
                        while (nodeEnumerator.MoveNext())
                        {
                            string name = nodeEnumerator.Current.C();
                            if (TextUtil.e(name, column.H()))
                            {
                                result.Add(column);
                                break;
                            }
                        }
                    }
                }
            }
            return result.a(typeof(ColumnDefinition));
        }

        /// <summary>
        /// Assigns consecutive positions. SET columns come first, under lowercased names, each
        /// adding its formatted fixed value, or the literal NULL when the node has no schema. The
        /// row columns follow under their own names. For example, SET Name with row column Id gives
        /// Name→0 and Id→1, with one fixed value.
        /// </summary>
        private void MapColumns(IReferenceList<INode> setColumns, ColumnDefinition[] columns, ConnectionParams columnIndexes, NodeList fixedValues)
        {
            int index = 0;
            if (setColumns != null)
            {
                ValueFormatter formatter = R.GetSecondaryCommand();
                using (IReferenceEnumerator<INode> nodeEnumerator = setColumns.S())
                {
                    while (nodeEnumerator.MoveNext())
                    {
                        INode node = nodeEnumerator.Current;
                        ColumnSchema schema = node.B();
                        string value = schema == null ? "NULL" : formatter.z(schema.S());
                        columnIndexes.S(node.C().ToLower(), index++);
                        fixedValues.Add(value);
                    }
                }
            }
            if (columns != null)
            {
                foreach (ColumnDefinition column in columns)
                {
                    columnIndexes.S(column.H(), index++);
                }
            }
        }

        /// <summary>
        /// Drops SET nodes whose name matches a row column by TextUtil.e, so each column gets a
        /// single position in MapColumns. Returns null when the input is null or nothing is left;
        /// for example, SET Id, Name with row column Id leaves only Name.
        /// </summary>
        private IReferenceList<INode> ExcludeColumns(IReferenceList<INode> setColumns, ColumnDefinition[] columns)
        {
            if (setColumns == null)
            {
                return null;
            }

            IReferenceList<INode> result = new IReferenceList<INode>();
            using (IReferenceEnumerator<INode> nodeEnumerator = setColumns.S())
            {
                while (nodeEnumerator.MoveNext())
                {
                    INode node = nodeEnumerator.Current;
                    string name = node.C();
                    bool found = false;
                    foreach (ColumnDefinition column in columns)
                    {
                        found = TextUtil.e(name, column.H());
                        if (found)
                        {
                            break;
                        }
                    }
                    if (found)
                    {
                        continue;
                    }
                    result.Add(node);
                }
            }
            return (result.H() == 0 ? null : result);
        }

        /// <summary>
        /// Copies the affected rows into a memory table for h, then acts on the count. Zero rows
        /// give a zero count. One row is replayed through ExecutePerRow after dropping the table.
        /// More rows run the statement from BuildInsertSelectSql after SetTransactionLock with
        /// p("DROP_MEMORY_TABLE"). The finally block drops and resets the memory table on every
        /// path, including after an exception.
        /// </summary>
        private IResultSet ExecuteBulk(IResultSet rows)
        {
            BulkRowsTable table = R.GetQueryBuilder();
            IResultSet result;
            try
            {
                ColumnDefinition[] columns = rows.GetColumns();
                IReferenceList<INode> setColumns = ExcludeColumns(cu().U().vv(), columns);
                ColumnDefinition[] tableColumns = FilterColumns(setColumns, R.GetLayouts(this.h.t(), this.h.L(), this.h.a()));
                table.CreateTable(this.h, tableColumns);
                ValueFormatter formatter = R.GetSecondaryCommand();

                ConnectionParams columnIndexes = new ConnectionParams();
                NodeList fixedValues = new NodeList();
                this.MapColumns(setColumns, columns, columnIndexes, fixedValues);

                Off<object> lastValues = new Off<object>();
                int rowCount = 0;
                // Nothing inside the loop moves the cursor; each pass reads the current row after
                // rows.IsClosed() returns true, the same loop form ExecutePerRow uses.
                while (rows.IsClosed())
                {
                    lastValues.Clear();

                    IEntry entry = ConfigurationFactory.CreateSession();
                    entry.hl(true);

                    // Each row starts from a copy of the fixed SET values, so the row values
                    // appended after them fall at the positions MapColumns gave the row columns.
                    NodeList rowValues = (NodeList)fixedValues.Clone();
                    for (int i = 0; i < rows.GetRowCount(); i++)
                    {
                        object value = rows.GetValueAt(i);
                        // lastValues keeps the raw values of the latest row, so that a single row
                        // can be replayed by ExecutePerRow after the cursor has already passed it.
                        lastValues.Add(value);
                        string formatted = formatter.z(value);
                        rowValues.Add(formatted);
                    }

                    entry.hT(columnIndexes);
                    entry.hO((ArrayList)rowValues);
                    table.InsertRows(this.h, entry);

                    rowCount++;
                }

                if (rowCount == 0)
                {
                    result = new CountCursor(0);
                }
                else if (rowCount == 1)
                {
                    table.DropTable(this.h);
                    result = ExecutePerRow(rows, lastValues);
                }
                else
                {
                    string sql = BuildInsertSelectSql(setColumns, columns);
                    SetTransactionLock(p("DROP_MEMORY_TABLE"));
                    result = ExecuteStatement(ColumnCheck.n(sql), null);
                }
            }
            finally
            {
                table.DropTable(this.h);
                table.Reset();
            }

            return result;
        }

        /// <summary>
        /// Reads every remaining row into memory first, with firstValues as an extra leading row.
        /// It then runs the BuildRowSql text plus a WHERE clause for each row and sums the
        /// GetFieldCount of each result into the returned CountCursor.
        /// </summary>
        private IResultSet ExecutePerRow(IResultSet rows, Off<object> firstValues)
        {
            ColumnDefinition[] columns = rows.GetColumns();
            IReferenceList<INode> setColumns = ExcludeColumns(cu().U().vv(), columns);
            string baseSql = BuildRowSql(setColumns);
            int affected = 0;
            ParameterList baseParameters = this.X;
            Off<object[]> allRows = new Off<object[]>();

            if (firstValues != null && firstValues.S() > 0)
            {
                allRows.Add(firstValues.p());
            }
            while (rows.IsClosed())
            {
                object[] values = new object[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    values[i] = rows.GetValueAt(i);
                }
                allRows.Add(values);
            }

            for (int rowIndex = 0; rowIndex < allRows.S(); rowIndex++)
            {
                TextBuilder sql = new TextBuilder(baseSql).Ys(" WHERE ");
                ParameterList parameters = new ParameterList();
                // Each row gets a fresh copy of the base parameters, and new parameters are
                // numbered after them, restarting for every row. For example, with two base
                // parameters, the row Id=5, Code=null yields "[Id]=@3 AND [Code] IS NULL" and adds
                // one parameter named 3.
                int nextParameter = baseParameters.H() + 1;
                using (IReferenceEnumerator<QueryParameter2> parameterEnumerator = baseParameters.S())
                {
                    while (parameterEnumerator.MoveNext())
                    {
                        parameters.Add(parameterEnumerator.Current);
                    }
                }

                object[] values = allRows.PQ(rowIndex);
                for (int i = 0; i < rows.GetRowCount(); i++)
                {
                    object value = values[i];
                    if (i > 0)
                    {
                        sql.Ys(" AND ");
                    }
                    sql.Ys("[").Ys(columns[i].H()).Ys("]");
                    // A null value is written as IS NULL because, in SQL, an equality against NULL
                    // never matches.
                    if (value == null)
                    {
                        sql.Ys(" IS NULL");
                    }
                    else
                    {
                        int number = nextParameter++;
                        string parameterName = number.ToString();
                        QueryParameter2 parameter = new QueryParameter2(parameterName, columns[i].G(), value);
                        parameters.Add(parameter);
                        sql.Ys("=").Ys("@" + parameterName);
                    }
                }

                IResultSet result = null;
                try
                {
                    result = ExecuteStatement(ColumnCheck.n(sql.ToString()), parameters);
                    affected += result.GetFieldCount();
                }
                finally
                {
                    // Each per-row result is closed even when execution throws; the count read
                    // before closing is kept.
                    if (result != null)
                    {
                        result.Close();
                    }
                }
            }

            return new CountCursor(affected);
        }
    }
}
