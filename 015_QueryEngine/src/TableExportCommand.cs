/*
 * Runs an insert-style command in one of three ways chosen by WriteMode: 0 executes the statement
 * directly, 1 stages multi-row VALUES in an in-memory table and copies them with one INSERT ...
 * SELECT, and any other value sends each row as its own parameterized INSERT. Initialize sets
 * WriteMode through GetInsertMode, so it must run before Execute or the constructor's 0 stays in
 * force. The memory-table and row-by-row paths both match the listed columns against definitions
 * that LoadColumns loads once per instance into CachedColumns. TrackBatch turns an execution
 * result into a CountCursor, carrying either a plain count or collected rows that are also
 * recorded on the batch request.
 */
namespace QueryEngine
{
    using System;

    internal class TableExportCommand : CommandBase
    {
        /// <summary>
        /// Selects the Execute path; Initialize sets it from GetInsertMode only when no memory
        /// table is present.
        /// </summary>
        protected internal int WriteMode;

        /// <summary>
        /// Filled by LoadColumns on first use and never cleared, so every later call on this
        /// instance gets the same array.
        /// </summary>
        protected internal ColumnDefinition[] CachedColumns;

        public TableExportCommand()
        {
            WriteMode = 0;
        }

        public override void RegisterTable()
        {
            // When HasMemoryTable holds and H is set, a table of the source's name already present
            // in the query builder is dropped before base registration runs.
            if (HasMemoryTable())
            {
                if (H)
                {
                    BulkRowsTable rows = R.GetQueryBuilder();
                    IQueryClause table = GetTableSource();
                    if (table != null)
                    {
                        if (rows.TableExists(table))
                        {
                            rows.DropTable(table);
                        }
                    }
                }
            }

            base.RegisterTable();
        }

        /// <summary>
        /// Mode 0 runs the statement as it stands, 1 goes through the memory table, and any other
        /// value, such as 2, inserts row by row.
        /// </summary>
        protected internal override IResultSet Execute()
        {
            IResultSet result;
            if (WriteMode == 0)
            {
                result = ExecuteSelect();
            }
            else if (WriteMode == 1)
            {
                result = InsertThroughMemoryTable();
            }
            else
            {
                result = InsertRowByRow();
            }

            return result;
        }

        protected internal IResultSet ExecuteSelect()
        {
            // A readonly data source rejects this command unless offline; the check comes before
            // any transaction is opened.
            if (R.HasOption(@"readonly", false) && !R.IsOffline())
            {
                throw ErrorFactory.q(@"ExecuteException", @"The read-only data source supports only SELECT queries.", new object[0]);
            }

            ITransaction transaction = q();
            IResultSet results;
            // A prepared cnr is executed as it stands; otherwise base.S() is stored in h before a
            // new request is built from it.
            if (cnr != null)
            {
                results = transaction.CreateCommandWith(cnr, X, cnn);
            }
            else
            {
                h = base.S();
                DbCommandRequest request = new DbCommandRequest(f, cno, null, d());
                results = transaction.CreateCommandWith(request, X, cnn);
            }

            try
            {
                // If the cache refresh throws, the already open results are closed, errors from
                // closing are ignored, and the original exception is rethrown, so no open result
                // is left unreturned.
                RefreshCache();
                return results;
            }
            catch (Exception)
            {
                if (results != null)
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                throw;
            }
        }

        protected internal override void Teardown()
        {
            if (HasMemoryTable())
            {
                // Passes the result of p("DROP_MEMORY_TABLE") to SetTransactionLock before base
                // teardown runs.
                SetTransactionLock(p(@"DROP_MEMORY_TABLE"));
            }

            base.Teardown();
        }

        protected internal override void Initialize()
        {
            // Nothing is prepared while offline, so WriteMode keeps its existing value.
            if (!R.IsOffline())
            {
                j();
                if (EnsureSchema())
                {
                    h = base.S();
                }

                // With a memory table present the mode is not recomputed here.
                if (!HasMemoryTable())
                {
                    WriteMode = GetInsertMode(base.t(), f.U());
                }
            }
        }

        protected internal override void CheckFeatures()
        {
            base.CheckFeatures();
            // INSERT capability is required only when cns is set and f.o() is non-null; then, when
            // online, a memory table also requires IsBulkInsertAllowed.
            if (cns && !R.HasCapability(ProviderCapabilityFlags.Insert) && f.o() != null)
            {
                throw ErrorFactory.q(@"InsertStatement", @"The provider does not allow the ""{0}"" operation.",
                    new object[]
                    {
                        @"INSERT"
                    });
            }

            if (!R.IsOffline())
            {
                if (HasMemoryTable() && !IsBulkInsertAllowed())
                {
                    throw ErrorFactory.q(@"", ErrorFactory.y(@"Batch operations are not supported.", new object[0]), new object[0]);
                }
            }
        }

        protected internal override IResultSet TrackBatch(IResultSet results)
        {
            results = base.TrackBatch(results);
            // A one-slot array lets CollectRows hand back the affected count alongside the rows it
            // returns.
            int[] affected = new int[1];
            IResultSet result;
            // With SimpleBatchCount on, only the GetFieldCount value is kept; results are closed
            // in finally, and here a Close error does propagate, unlike in the branch below.
            if (ConfigurationLookup.v.j(SettingKey.SimpleBatchCount, false))
            {
                try
                {
                    affected[0] = results.GetFieldCount();
                }
                finally
                {
                    results.Close();
                }

                result = new CountCursor(affected[0]);
            }
            else
            {
                BatchRequest batch = R.GetAttributes();
                // The batchid value is turned into a string when present and stays null otherwise.
                object batchIdValue = i(@"batchid");
                string batchId = null;
                if (batchIdValue != null)
                {
                    batchId = batchIdValue.ToString();
                }

                Off<IEntry> rows;
                try
                {
                    // Results are closed whether or not collecting threw, and Close errors are
                    // swallowed so they cannot replace an exception thrown by CollectRows.
                    rows = CollectRows(results, affected);
                }
                finally
                {
                    try
                    {
                        results.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                // The collected rows and count go both to the batch request and into the returned
                // CountCursor; rows may be null when nothing was read.
                batch.y(h, batchId, rows, affected[0]);
                result = new CountCursor(rows, affected[0]);
            }

            return result;
        }

        public override bool EnsureSchema()
        {
            // L(f) runs only when online and the ylt check passes; base.EnsureSchema runs in every
            // case and supplies the return value.
            bool skip = R.IsOffline() || !new ylt(R).U(f);
            if (!skip)
            {
                L(f);
            }

            bool result = base.EnsureSchema();
            return result;
        }

        protected internal virtual bool HasMemoryTable()
        {
            // True only when f, f.o() and f.o().a() are all non-null; GetTableSource applies the
            // same guards before reaching vK().
            bool hasMemoryTable = f != null && f.o() != null && f.o().a() != null;
            return hasMemoryTable;
        }

        protected internal virtual IQueryClause GetTableSource()
        {
            if (f == null || f.o() == null || f.o().a() == null)
            {
                return null;
            }

            ColumnDef source = f.o().a();
            return source.vK();
        }

        protected internal virtual bool IsBulkInsertAllowed()
        {
            // Both tests must pass: StringHelper.mF must accept the provider's bulk keywords with
            // BULK_INSERT, and the BulkInsertMode setting must not match General under
            // StringHelper.mK.
            bool result = StringHelper.mF(R.GetBulkKeywords(f.U()), @"BULK_INSERT") && !StringHelper.mK(@"General", R.q(SettingKey.BulkInsertMode));
            return result;
        }

        protected internal virtual string BuildInsertSelectSql(IReferenceList<INode> columns, ColumnDefinition[] definitions)
        {
            ErrorFormatter2 builder = ErrorFormatter2.B();
            // The same column list text is used on both sides, so target and source columns line
            // up: for Id and Name the statement reads INSERT INTO target (list) SELECT list FROM
            // source, with the target from h and the source from TableNameHelper.j(h).
            string columnList = builder.k(columns);
            TextBuilder sql = new TextBuilder();
            sql.Ys(@"INSERT INTO ").Ys(builder.Qo(h)).Ys(@" (").Ys(columnList).Ys(@") ").Ys(@"SELECT ").Ys(columnList).Ys(@" FROM " +
                        builder.Qo(TableNameHelper.j(h)));
            string text = sql.ToString();
            return text;
        }

        /// <summary>
        /// Only a multi-row IBulkInsert leaves mode 0: three VALUES rows give 1 when
        /// IsBulkInsertAllowed is true and 2 otherwise, while a single row or any other statement
        /// kind gives 0.
        /// </summary>
        protected internal virtual int GetInsertMode(IQueryResolver resolver, ColumnSpec spec)
        {
            int mode;
            if (spec is IBulkInsert)
            {
                IBulkInsert insert = (IBulkInsert)spec;
                IReferenceList<ITerm[]> valueRows = insert.e();
                if (valueRows.H() > 1)
                {
                    if (IsBulkInsertAllowed())
                    {
                        mode = 1;
                    }
                    else
                    {
                        mode = 2;
                    }
                }
                else
                {
                    mode = 0;
                }
            }
            else
            {
                mode = 0;
            }

            return mode;
        }

        protected internal ColumnDefinition[] LoadColumns(IQueryResolver resolver)
        {
            // Fetched once from the resolver using h.t(), h.L() and h.a(); afterwards the cached
            // array is returned whatever resolver is passed.
            if (CachedColumns == null)
            {
                CachedColumns = resolver.IZ(h.t(), h.L(), h.a());
            }

            return CachedColumns;
        }

        protected internal IResultSet ExecuteStatement(ColumnCheck statement, ParameterList parameters)
        {
            ColumnSpec spec = statement.U();
            // The statement is rebuilt from its own U() through ErrorFormatter2 and passed to
            // ColumnCheck.i with R before it is executed with the given parameters.
            statement = ColumnCheck.n(ErrorFormatter2.B().Qv(spec));
            ColumnCheck.i(statement, R);
            ITransaction transaction = q();
            DbCommandRequest request = new DbCommandRequest(statement, cw(), null, null);
            IResultSet results = transaction.CreateCommandWith(request, parameters, cN());
            return results;
        }

        protected internal void SetTransactionLock(bool dropped)
        {
            BulkRowsTable rows = R.GetQueryBuilder();
            // An existing results table is emptied; a missing one is created only when dropped is
            // false, so a true flag with no table does nothing.
            if (rows.TableExists(BulkRowsTable.ResultsTableName))
            {
                rows.ClearRows(BulkRowsTable.ResultsTableName);
            }
            else
            {
                if (!dropped)
                {
                    rows.CreateResultsTable();
                }
            }
        }

        private IResultSet InsertThroughMemoryTable()
        {
            IBulkInsert insert = f.o();
            IQueryClause table = h;
            IReferenceList<INode> columns = insert.vv();
            BulkRowsTable rows = R.GetQueryBuilder();
            ValueFormatter formatter = R.GetPrimaryCommand();
            IResultSet result;
            try
            {
                // The memory table is created with only the definitions that match the listed
                // columns.
                rows.CreateTable(table, MatchColumns(insert.vv(), LoadColumns(base.t())));
                // positions maps each lowercased column name to its place in the list, so columns
                // Id and Name give id→0 and name→1; the same map is attached to every staged row.
                ConnectionParams positions = new ConnectionParams();
                int position = 0;
                IReferenceEnumerator<INode> enumerator = columns.S();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        INode column = enumerator.Current;
                        positions.S(column.C().ToLower(), position++);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                IReferenceList<ITerm[]> valueRows = insert.e();
                int rowIndex = 0;
                while (rowIndex < valueRows.H())
                {
                    ITerm[] values = valueRows.r(rowIndex);
                    NodeList formatted = new NodeList();
                    int valueIndex = 0;
                    while (valueIndex < values.Length)
                    {
                        // Every value, literal or parameter marker, is formatted and kept, so each
                        // row stays aligned with the positions.
                        string text = formatter.z(values[valueIndex].vR().S());
                        formatted.Add(text);

                        valueIndex++;
                    }

                    // Each staged entry carries the shared positions and that row's formatted
                    // values, in list order.
                    IEntry entry = ConfigurationFactory.CreateSession();
                    entry.hl(true);
                    entry.hT(positions);
                    entry.hO(formatted);
                    rows.InsertRows(table, entry);
                    rowIndex++;
                }

                // After all rows are staged, a single INSERT ... SELECT moves them to the real
                // target, with the results table reset first through SetTransactionLock.
                string sql = BuildInsertSelectSql(columns, null);
                SetTransactionLock(p(@"DROP_MEMORY_TABLE"));
                result = ExecuteStatement(ColumnCheck.n(sql), null);
            }
            finally
            {
                // The memory table is dropped and the builder reset even when staging or the final
                // insert fails.
                rows.DropTable(table);
                rows.Reset();
            }

            return result;
        }

        private IResultSet InsertRowByRow()
        {
            IBulkInsert insert = f.o();
            IReferenceList<INode> columns = insert.vv();
            // definitions is indexed alongside columns below, so it relies on each listed column
            // matching exactly one available definition, in list order.
            ColumnDefinition[] definitions = MatchColumns(columns, LoadColumns(base.t()));
            IReferenceList<ITerm[]> valueRows = insert.e();
            TextBuilder sql = new TextBuilder();
            ErrorFormatter2 builder = ErrorFormatter2.B();
            // The SQL text is built once for all rows: columns Id and Name give INSERT INTO target
            // (list) VALUES (@Id, @Name), with the target taken from h.S().
            sql.Ys(@"INSERT INTO ").Ys(h.S()).Ys(@" (").Ys(builder.k(columns)).Ys(@") VALUES (");
            int index = 0;
            while (index < columns.H())
            {
                if (index != 0)
                {
                    sql.Ys(@", ");
                }

                sql.Ys(@"@" + columns.r(index).C());
                index++;
            }

            sql.Ys(@")");
            int affected = 0;
            index = 0;
            while (index < valueRows.H())
            {
                // Each row gets a fresh parameter list in which value i is named after column i
                // and typed from definitions[i]; each statement result is closed once its count
                // has been added.
                ITerm[] values = valueRows.r(index);
                ParameterList parameters = new ParameterList();
                int valueIndex = 0;
                while (valueIndex < values.Length)
                {
                    object value = values[valueIndex].vR().S();
                    parameters.Add(new QueryParameter2(columns.r(valueIndex).C(), definitions[valueIndex].G(), value));
                    valueIndex++;
                }

                IResultSet statementResult = null;
                try
                {
                    statementResult = ExecuteStatement(ColumnCheck.n(sql.ToString()), parameters);
                    affected += statementResult.GetFieldCount();
                }
                finally
                {
                    if (statementResult != null)
                    {
                        statementResult.Close();
                    }
                }

                index++;
            }

            // Holds the GetFieldCount total across all rows, which is 0 when there are no VALUES
            // rows.
            IResultSet result = new CountCursor(affected);
            return result;
        }

        /// <summary>
        /// For each listed column, every available definition whose H() matches under
        /// StringHelper.mK is added, so an unmatched column adds nothing and a column with several
        /// matches adds each one; listing Name then Id against Id, Name, Age adds Name, then Id.
        /// </summary>
        private ColumnDefinition[] MatchColumns(IReferenceList<INode> columns, ColumnDefinition[] available)
        {
            ColumnSet matches = new ColumnSet();
            IReferenceEnumerator<INode> enumerator = columns.S();
            try
            {
                while (enumerator.MoveNext())
                {
                    INode column = enumerator.Current;
                    ColumnDefinition[] candidates = available;
                    int index = 0;
                    while (index < candidates.Length)
                    {
                        ColumnDefinition candidate = candidates[index];
                        if (StringHelper.mK(column.C(), candidate.H()))
                        {
                            matches.y(candidate);
                        }

                        index++;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            ColumnDefinition[] result = matches.o();
            return result;
        }

        private Off<IEntry> CollectRows(IResultSet results, int[] affected)
        {
            // count stays -1 unless a row carries @isnonquery; then that row's affectedrows value
            // is used, and the last such row wins.
            int count = -1;
            Off<IEntry> rows = null;
            Off<IEntry> source = ReadRows(results);
            if (source != null)
            {
                ItemEnumerator<IEntry> enumerator = source.d();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IEntry row = enumerator.Current;
                        if (rows == null)
                        {
                            rows = new Off<IEntry>();
                        }

                        if (row.hA(@"@isnonquery") != null)
                        {
                            count = StringHelper.S(row.hA(@"affectedrows"), 1);
                        }

                        rows.Add(row);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            else
            {
                rows = null;
            }

            // Without a non-query row, the count is the number of collected rows, or GetFieldCount
            // of results when none were read; three plain rows give 3.
            if (count == -1)
            {
                count = rows == null ? results.GetFieldCount() : rows.S();
            }

            affected[0] = count;
            return rows;
        }

        private Off<IEntry> ReadRows(IResultSet results)
        {
            Off<IEntry> rows;
            // Cached and count results hand over rows they already hold; any other result is read
            // to its end here.
            if (results is CachedResultSet)
            {
                rows = ((CachedResultSet)results).GetCachedRows();
            }
            else if (results is CountCursor)
            {
                rows = ((CountCursor)results).S();
            }
            else
            {
                rows = null;
                while (results.IsClosed())
                {
                    if (rows == null)
                    {
                        rows = new Off<IEntry>();
                    }

                    IEntry row = ConfigurationFactory.CreateSession();
                    // Each column value is stored as text under the StringHelper.MF form of its
                    // name, and a null value stays null; rows stays null when the result yields no
                    // rows.
                    ColumnDefinition[] columns = results.GetColumns();
                    int index = 0;
                    while (index < columns.Length)
                    {
                        ColumnDefinition column = columns[index];
                        object value = results.GetValueAt(column.e());
                        string name = column.H();
                        string text = null;
                        if (value != null)
                        {
                            text = value.ToString();
                        }

                        row.sh(StringHelper.MF(name), text);
                        index++;
                    }

                    rows.Add(row);
                }
            }

            return rows;
        }

        private void RefreshCache()
        {
            // Removes the cache entry keyed by StringHelper.EY(h.a()) only when a cache holder
            // exists; any failure is logged through LogErrorText and not rethrown, so the
            // command's result is still returned.
            try
            {
                CacheConnectionHolder holder = R.GetCacheSettings().S(false);
                if (holder != null)
                {
                    holder.RemoveParameter(StringHelper.EY(h.a()));
                }
            }
            catch (Exception ex)
            {
                ConnectionBase connection = R;
                string message = MessageFormatter.y(@"Cache failed: {0}",
                new object[]
                {
                    StringHelper.Cd(ex)
                });
                connection.LogErrorText(message, 4);
            }
        }
    }
}
