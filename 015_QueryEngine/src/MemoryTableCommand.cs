/*
 * Batches bulk insert, update, delete and upsert statements by writing each stored row into a
 * memory table for its temp table name. When GetKeys runs, every such table becomes one set-based
 * SQL statement. StoreWith gets a StatementPlan, either cached by command.H() or fixed by
 * WriteRow, and the plan shares one BatchEntry with every plan for the same temp table. BuildRow
 * lays out the row's values, and the table store receives them. GetKeys runs the kinds in the
 * order insert, upsert, update, delete, fills one BatchResult per stored row from the results
 * table and returns their values in store order.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
    internal class MemoryTableCommand : IValueStore, IRowWriter, IPositionSetter
    {
        /// <summary>
        /// Shared by all instances and read from configuration by a constructor that finds it null;
        /// BuildRow uses it when converting parameter values that are not taken raw.
        /// </summary>
        private static string dateFormat = null;

        private ConnectionBase connection;
        /// <summary>
        /// BatchEntry objects keyed by the uppercased temp table name, so every plan for the same
        /// table and kind shares one entry and one memory table.
        /// </summary>
        private AliasMap<string, MemoryTableCommand.BatchEntry> entries;
        /// <summary>
        /// StatementPlan cache keyed by command.H(); emptied by the branch of Clear2 that runs
        /// without a current plan.
        /// </summary>
        private AliasMap<string, MemoryTableCommand.StatementPlan> plans;
        /// <summary>
        /// One BatchResult per stored row across all entries, in store order; GetKeys returns their
        /// values in this order whatever order the kinds run in.
        /// </summary>
        private Off<BatchResult> results;
        /// <summary>
        /// Set by a successful GetKeys; it makes GetKeys return an empty array and makes the next
        /// StoreWith clear the batch first.
        /// </summary>
        private bool executed;
        private CachedTableStore tableStore;
        /// <summary>
        /// Plan fixed by WriteRow. While it is set, StoreWith uses it for every row, and Clear2
        /// keeps entries and plans, emptying only their tables and results.
        /// </summary>
        private MemoryTableCommand.StatementPlan currentPlan;
        private bool explicitNulls;
        private bool dropMemoryTables;
        private bool vectorResults;
        /// <summary>
        /// Bit masks from SetPosition that ApplyNullMode applies to insert and update values; 0
        /// leaves values unchanged.
        /// </summary>
        private int insertNullMode;
        private int updateNullMode;
        private CultureInfo culture;
        /// <summary>
        /// Copy of the results table taken by ExecuteEntries while keepResults is set; the last
        /// entry executed wins, and Clear2 resets it to null.
        /// </summary>
        private Off<IEntry> lastResults;
        /// <summary>
        /// Incremented after every GetKeys attempt, successful or not, and passed as text to each
        /// entry's command through command.W.
        /// </summary>
        private int batchNumber = 1;
        private bool keepResults = true;

        public MemoryTableCommand(ConnectionBase connection)
        {
            if (dateFormat == null)
            {
                dateFormat = ConfigurationLookup.v.o(SettingKey.BatchDateFormat, ColumnSchema.P);
            }
            this.connection = connection;
            entries = new AliasMap<string, MemoryTableCommand.BatchEntry>();
            plans = new AliasMap<string, MemoryTableCommand.StatementPlan>();
            results = new Off<BatchResult>();
            executed = false;
            this.tableStore = this.connection.GetCacheSettings().cb();
            explicitNulls = false;
            dropMemoryTables = false;
            vectorResults = false;
            this.insertNullMode = 0;
            updateNullMode = 0;
            culture = this.connection.Settings.M();
            // Each option sets at most one flag, tested in the order NULL_VALUE,
            // DROP_MEMORY_TABLE, VECTOR_ITEM_FOR_LAST_RESULT; an option matching none of them is
            // ignored.
            string[] options = ConfigurationLookup.v.e(SettingKey.BatchOptions, null);
            if (options != null)
            {
                foreach (string option in options)
                {
                    if (TextUtil.e(option, "NULL_VALUE"))
                    {
                        explicitNulls = true;
                    }
                    else if (TextUtil.e(option, "DROP_MEMORY_TABLE"))
                    {
                        dropMemoryTables = true;
                    }
                    else if (TextUtil.e(option, "VECTOR_ITEM_FOR_LAST_RESULT"))
                    {
                        vectorResults = true;
                    }
                }
            }
        }

        /// <summary>
        /// Does anything only while currentPlan is null, that is after construction or FlushRows,
        /// or after a failed attempt; the plan built here is not put in the plans cache. A failure
        /// in Initialize, such as an unsupported statement type, is rethrown with command.H() in
        /// the message and the original as inner exception.
        /// </summary>
        public void WriteRow(ColumnCheck command)
        {
            if (currentPlan != null)
            {
                return;
            }
            FilterValidator.p(command, connection);
            MemoryTableCommand.StatementPlan plan = new MemoryTableCommand.StatementPlan();
            try
            {
                plan.Initialize(command.U(), entries);
            }
            catch (Exception ex)
            {
                string format = "The query cannot be executed: {0} is not supported.";
                object[] args = new object[1];
                args[0] = command.H();
                throw new Exception(ErrorFactory.y(format, args), ex);
            }
            currentPlan = plan;
            IErrorLogger logger = connection.CreateLogger();
            if (logger != null)
            {
                TextBuilder message = new TextBuilder();
                message.Ys("Inserting data into memory table ");
                message.Ys(plan.GetBatchEntry().tempTable.S());
                message.Ys(".");
                message.Ys(" Query:");
                message.Ys(command.U().vO());
                message.Ys(".");
                connection.LogErrorText(message.ToString(), 4);
            }
        }

        public void SetRowMode(bool enabled)
        {
            keepResults = true;
        }

        /// <summary>
        /// currentPlan is cleared before Clear2 runs, so Clear2 takes the branch that releases
        /// tables and empties plans and entries.
        /// </summary>
        public void FlushRows()
        {
            currentPlan = null;
            this.Clear2();
        }

        /// <summary>
        /// Null until an execution has copied the results table, and null again after Clear2.
        /// </summary>
        public Off<IEntry> GetRowBox()
        {
            return lastResults;
        }

        public void Store(ColumnCheck command)
        {
            StoreWith(command, null);
        }

        /// <summary>
        /// With a WriteRow plan, values are placed by plan position and PrepareTable gets 1 as its
        /// last argument. Otherwise the plan comes from GetPlan, values are placed by memory-table
        /// column index, and PrepareTable gets 0. Each call adds one BatchResult to both its entry
        /// and results: storing insert A, update B, insert A gives results [r1, r2, r3], an insert
        /// entry holding [r1, r3] and an update entry holding [r2].
        /// </summary>
        public void StoreWith(ColumnCheck command, ParameterList parameters)
        {
            // A row stored after execution starts a fresh batch, so results, lastResults and
            // executed are reset first.
            if (executed)
            {
                this.Clear2();
            }
            IErrorLogger logger = connection.CreateLogger();
            MemoryTableCommand.StatementPlan plan = currentPlan;
            TextBuilder message;
            if (plan == null)
            {
                FilterValidator.p(command, connection);
                plan = this.GetPlan(command);
                if (logger != null)
                {
                    message = new TextBuilder();
                    message.Ys("Inserting data into memory table ");
                    message.Ys(plan.GetBatchEntry().tempTable.S());
                    message.Ys(".");
                    message.Ys(" Query:");
                    message.Ys(command.U().vO());
                    message.Ys(".");
                    connection.LogErrorText(message.ToString(), 4);
                }
            }
            MemoryTableCommand.BatchEntry entry = plan.GetBatchEntry();
            // The result holds 0 and no error until ExecuteEntries fills it.
            BatchResult result = new BatchResult(null);
            entry.AddResult(result);
            results.Add(result);
            // Creates the entry's memory table on first use; BuildSql later reads its columns from
            // this table.
            SymbolTable table = entry.GetMemoryTable(this.tableStore);
            NodeList values;
            if (currentPlan != null)
            {
                values = BuildRow(table, plan, parameters, false);
                this.tableStore.PrepareTable(table, plan.GetParameters(), values, 1);
            }
            else
            {
                values = BuildRow(table, plan, parameters, true);
                this.tableStore.PrepareTable(table, plan.GetParameters(), values, 0);
            }
            if (logger != null)
            {
                message = new TextBuilder();
                message.Ys("Inserted data. Parameters:");
                for (int s = 0; s < values.n(); s++)
                {
                    if (s != 0)
                    {
                        message.Ys(",");
                    }
                    // The comparison is by reference, so only the NullMarker.c object itself is
                    // logged as EXPLICIT_NULL.
                    if (values.U(s) == (object)NullMarker.c)
                    {
                        message.Ys("EXPLICIT_NULL");
                    }
                    else if (values.U(s) == null)
                    {
                        message.Ys("[null]");
                    }
                    else
                    {
                        message.Ys(values.U(s));
                    }
                }
                message.Ys(".");
                connection.LogErrorText(message.ToString(), 4);
            }
        }

        /// <summary>
        /// Works in two modes. Without a current plan, each entry's memory table is released when
        /// DROP_MEMORY_TABLE was given; otherwise it is looked up without creation and passed to
        /// ContainsTable. Plans and entries are then emptied even if that loop fails. With a
        /// current plan, entries survive, so the plan's BatchEntry stays the one stored in entries,
        /// and only their results and table rows are cleared. Exceptions from either loop are
        /// swallowed. Both modes end by resetting results, lastResults and executed.
        /// </summary>
        public void Clear2()
        {
            if (currentPlan == null)
            {
                try
                {
                    if (entries != null)
                    {
                        IValueHolder keys = entries.q();
                        while (keys.YK())
                        {
                            string key = (string)keys.Yg();
                            MemoryTableCommand.BatchEntry entry = entries.U(key);
                            if (entry != null)
                            {
                                if (dropMemoryTables)
                                {
                                    entry.ReleaseMemoryTable();
                                }
                                else
                                {
                                    SymbolTable table = this.tableStore.GetOrCreateTable(entry.tempTable, false);
                                    if (table != null)
                                    {
                                        this.tableStore.ContainsTable(table);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    plans.Clear();
                    entries.Clear();
                }
            }
            else
            {
                try
                {
                    if (entries != null)
                    {
                        IValueHolder keys = entries.q();
                        while (keys.YK())
                        {
                            string key = (string)keys.Yg();
                            MemoryTableCommand.BatchEntry entry = entries.U(key);
                            if (entry != null)
                            {
                                entry.GetResults().Clear();
                                if (dropMemoryTables)
                                {
                                    entry.ReleaseMemoryTable();
                                }
                                else
                                {
                                    SymbolTable table = this.tableStore.GetOrCreateTable(entry.tempTable, false);
                                    if (table != null)
                                    {
                                        table.ClearEntries();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            results.Clear();
            lastResults = null;
            executed = false;
        }

        /// <summary>
        /// Returns an empty array if the batch already ran. With the DisableAutoCommitInBatch
        /// option and an active transaction, the transaction is set to not read-only for the run
        /// and back to read-only in finally; a failure while doing so is only logged at level 2. On
        /// failure, CommitTransaction is called and the exception is wrapped in a
        /// ConnectionException labelled Batch.
        /// </summary>
        public int[] GetKeys()
        {
            if (executed)
            {
                return new int[0];
            }
            bool readOnlySet = false;
            try
            {
                if (connection.HasOption("DisableAutoCommitInBatch", true) && IsTransactionActive())
                {
                    readOnlySet = SetTransactionReadOnly(false);
                }
            }
            catch (Exception ex)
            {
                connection.LogErrorText(ex.Message, 2);
            }
            try
            {
                // Kinds run in the order 1 insert, 4 upsert, 2 update, 3 delete, using the numbers
                // StatementPlan.Initialize assigns.
                ExecuteEntries(1);
                ExecuteEntries(4);
                ExecuteEntries(2);
                ExecuteEntries(3);
                // BeginTransaction3 is called only when the read-only flag was changed, and before
                // the counts are gathered.
                if (readOnlySet)
                {
                    connection.BeginTransaction3();
                }
                // Each count is the value ExecuteEntries stored, 1 for success and 0 otherwise, so
                // the counts are flags rather than row totals.
                int count = 0;
                if (results != null)
                {
                    count = results.S();
                }
                int[] counts = new int[count];
                for (int j = 0; j < count; j++)
                {
                    counts[j] = results.PQ(j).GetAffectedRowCount();
                }
                executed = true;
                return counts;
            }
            catch (Exception ex)
            {
                connection.CommitTransaction();
                throw new ConnectionException("Batch", CryptoException.e(ex), ex);
            }
            finally
            {
                // Runs on success and on failure, so each attempt gets a new batch number.
                this.batchNumber++;
                if (readOnlySet)
                {
                    SetTransactionReadOnly(true);
                }
            }
        }

        /// <summary>
        /// An out-of-range index yields 0 rather than an exception; GetError likewise yields null.
        /// </summary>
        public int GetValueAt(int index)
        {
            if (index > -1 && index < results.S())
            {
                return results.PQ(index).GetAffectedRowCount();
            }
            return 0;
        }

        public Exception GetError(int index)
        {
            if (index > -1 && index < results.S())
            {
                return results.PQ(index).GetError();
            }
            return null;
        }

        public int GetSize()
        {
            return results.S();
        }

        /// <summary>
        /// kind 1 sets the insert mode and 2 the update mode; any other kind is ignored, so deletes
        /// and upserts are stored with mode 0.
        /// </summary>
        public void SetPosition(int kind, int mode)
        {
            if (1 == kind)
            {
                this.insertNullMode = mode;
            }
            else if (2 == kind)
            {
                updateNullMode = mode;
            }
        }

        /// <summary>
        /// For each entry of the given kind, builds its SQL and command, then maps rows of the
        /// shared results table onto the entry's BatchResults. An error while building the SQL or
        /// command is logged when verbosity is above 0 and rethrown, which fails the whole GetKeys.
        /// The command.cc() call in finally runs either way.
        /// </summary>
        private void ExecuteEntries(int kind)
        {
            int verbosity = connection.GetVerbosity();
            Off<MemoryTableCommand.BatchEntry> batch = GetEntries(kind);
            for (int i = 0; i < batch.S(); i++)
            {
                MemoryTableCommand.BatchEntry entry = batch.PQ(i);
                CommandBase command = null;
                try
                {
                    try
                    {
                        string sql = entry.BuildSql();
                        command = new yDM().IQ(connection, 1, sql);
                        command.W(this.batchNumber.ToString());
                        command.S(false);
                        command.cX(ParameterList.K);
                    }
                    catch (Exception ex)
                    {
                        if (verbosity > 0)
                        {
                            connection.LogErrorText(CryptoException.e(ex), 0);
                        }
                        throw;
                    }
                    Off<BatchResult> entryResults = entry.GetResults();
                    int resultCount = entryResults.S();
                    SymbolTable resultTable = this.tableStore.GetOrCreateTable(BulkRowsTable.ResultsTableName, false);
                    // Without a results table, every result of this entry is set to 0 and the
                    // method returns at once.
                    if (resultTable == null)
                    {
                        for (int u = 0; u < resultCount; u++)
                        {
                            entryResults.PQ(u).SetAffectedRows(0);
                        }
                        return;
                    }
                    Off<IEntry> rows = resultTable.CopyEntries();
                    if (keepResults)
                    {
                        lastResults = rows;
                    }
                    yDA reader = null;
                    int successIndex = -1;
                    int messageIndex = -1;
                    int statusIndex = -1;
                    int affectedIndex = -1;
                    // With VECTOR_ITEM_FOR_LAST_RESULT, values are read through a yDG reader with
                    // column indices from reader.bE; otherwise each result is read by position
                    // from the copied rows.
                    if (vectorResults)
                    {
                        reader = new yDG(resultTable);
                        successIndex = reader.bE("Success");
                        messageIndex = reader.bE("ErrorMessage");
                        statusIndex = reader.bE("ErrorStatusCode");
                        affectedIndex = reader.bE("AffectedRows");
                    }
                    int rowCount = rows.S();
                    // When an AffectedRows column exists, each reader row covers a run of
                    // consecutive results. With u at 0, a first row giving affected 3 and Success
                    // true sets results 0 to 2 to 1. A second row giving 2 with Success false then
                    // sets results 3 and 4 to 0, with an error built from its status (default
                    // BatchException) when StringHelper.Ev is false for its message. The run never
                    // goes past resultCount.
                    if (affectedIndex > -1)
                    {
                        int u = 0;
                        while (reader.cI())
                        {
                            Exception error = null;
                            int affected = StringHelper.S(reader.bZ(affectedIndex), 0);
                            int success;
                            if (StringHelper.mg(reader.bZ(successIndex), false))
                            {
                                success = 1;
                            }
                            else
                            {
                                success = 0;
                                string status = StringHelper.mH(reader.bZ(statusIndex), "BatchException");
                                string message = reader.bZ(messageIndex);
                                if (!StringHelper.Ev(message))
                                {
                                    error = ErrorFactory.q(status, message, new object[0]);
                                }
                            }
                            int end = u + affected;
                            for (; u < end && u < resultCount; u++)
                            {
                                BatchResult result = entryResults.PQ(u);
                                result.SetAffectedRows(success);
                                result.SetError(error);
                            }
                        }
                    }
                    else
                    {
                        for (int u = 0; u < resultCount; u++)
                        {
                            Exception error = null;
                            BatchResult result = entryResults.PQ(u);
                            int success = 0;
                            string message = null;
                            string status = null;
                            string successText = null;
                            // Results past the last results-table row keep success 0 and no error;
                            // in reader mode the reader moves one row per result.
                            if (u < rowCount)
                            {
                                if (vectorResults)
                                {
                                    reader.cI();
                                    successText = reader.bZ(successIndex);
                                    message = reader.bZ(messageIndex);
                                    status = reader.bZ(statusIndex);
                                }
                                else
                                {
                                    IEntry row = rows.PQ(u);
                                    if (row != null)
                                    {
                                        successText = row.hA("Success");
                                        message = row.hA("ErrorMessage");
                                        status = row.hA("ErrorStatusCode");
                                    }
                                }
                                if (StringHelper.mg(successText, false))
                                {
                                    success = 1;
                                }
                                // A status for which StringHelper.Ev holds is replaced by
                                // BatchException. An error is built only when the message fails
                                // that check, so a failed row without a message records 0 and no
                                // error.
                                status = StringHelper.Ev(status) ? "BatchException" : status;
                                if (!StringHelper.Ev(message))
                                {
                                    error = ErrorFactory.q(status, message, new object[0]);
                                }
                            }
                            result.SetAffectedRows(success);
                            result.SetError(error);
                            if (verbosity > 0 && error != null)
                            {
                                connection.LogErrorText(CryptoException.e(error), 0);
                            }
                        }
                    }
                }
                finally
                {
                    if (command != null)
                    {
                        command.cc();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the order in which entries enumerates its keys; returns an empty list when entries
        /// is null.
        /// </summary>
        private Off<MemoryTableCommand.BatchEntry> GetEntries(int kind)
        {
            Off<MemoryTableCommand.BatchEntry> list = new Off<MemoryTableCommand.BatchEntry>();
            if (entries != null)
            {
                IValueHolder keys = entries.q();
                while (keys.YK())
                {
                    string key = (string)keys.Yg();
                    MemoryTableCommand.BatchEntry entry = entries.U(key);
                    if (entry.kind == kind)
                    {
                        list.Add(entry);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Produces one row laid out for the memory table. With mapColumns true, each plan column
        /// goes to its index in the table, and names the table lacks get new slots from
        /// table.LookupCount() onward. For example, with LookupCount 3, one column known at 1 and
        /// two unknown ones give positions 1, 3, 4 and a row of size 5. With mapColumns false,
        /// positions follow plan order. Parameter markers are replaced by their bound values, and
        /// every value passes through ApplyNullMode for the entry's kind.
        /// </summary>
        private NodeList BuildRow(SymbolTable table, MemoryTableCommand.StatementPlan plan, ParameterList parameters, bool mapColumns)
        {
            IReferenceList<INode> columns = plan.GetParameters();
            Off<object> values = plan.GetValues();
            int nullMode = 0;
            if (1 == plan.GetBatchEntry().kind)
            {
                nullMode = this.insertNullMode;
            }
            else if (2 == plan.GetBatchEntry().kind)
            {
                nullMode = updateNullMode;
            }
            int count = columns.H();
            int[] positions = new int[count];
            int size;
            if (mapColumns)
            {
                size = table.LookupCount();
                for (int t = 0; t < count; t++)
                {
                    positions[t] = table.IndexOf(columns.r(t).C());
                    if (positions[t] < 0)
                    {
                        positions[t] = size++;
                    }
                }
            }
            else
            {
                size = count;
                for (int t = 0; t < count; t++)
                {
                    positions[t] = t;
                }
            }
            NodeList row = new NodeList(size);
            row.S(size);
            for (int t = 0; t < count; t++)
            {
                object value = values.PQ(t);
                if (value is ParameterMarker)
                {
                    string name = ((ParameterMarker)value).M();
                    QueryParameter2 parameter = null;
                    for (int p = 0; p < parameters.H(); p++)
                    {
                        if (StringHelper.q(name, 1, parameters.r(p).e(), 0))
                        {
                            parameter = parameters.r(p);
                            break;
                        }
                    }
                    // A marker with no matching parameter aborts the row with the Unable to bind
                    // message.
                    if (parameter == null)
                    {
                        string format = "Unable to bind the parameter: {0}.";
                        object[] args = new object[1];
                        args[0] = ((ParameterMarker)value).M();
                        throw new Exception(ErrorFactory.y(format, args));
                    }
                    // When parameter.t() is 1 the raw value is kept; any other value goes through
                    // ColumnSchema.e with the shared dateFormat and the connection's culture.
                    if (parameter.t() == 1)
                    {
                        value = parameter.a();
                    }
                    else
                    {
                        value = ColumnSchema.e(parameter.a(), null, dateFormat, culture);
                    }
                }
                row.F(positions[t], ApplyNullMode(value, nullMode));
            }
            return row;
        }

        /// <summary>
        /// Mode bits: for null with NULL_VALUE on, 4 returns null and otherwise the value becomes
        /// NullMarker.c; then 1 turns it into an empty string, overriding the marker. For an empty
        /// string with NULL_VALUE on, 8 returns null; then 2 turns it into null. So with NULL_VALUE
        /// on, mode 5 keeps null and mode 1 gives an empty string; with it off, mode 4 leaves null
        /// unchanged.
        /// </summary>
        private object ApplyNullMode(object value, int mode)
        {
            if (mode > 0)
            {
                if (value == null)
                {
                    if (explicitNulls)
                    {
                        if ((mode & 4) > 0)
                        {
                            return null;
                        }
                        value = NullMarker.c;
                    }
                    if ((mode & 1) > 0)
                    {
                        value = "";
                    }
                }
                else if ("".Equals(value))
                {
                    if (explicitNulls)
                    {
                        if ((mode & 8) > 0)
                        {
                            return null;
                        }
                    }
                    if ((mode & 2) > 0)
                    {
                        value = null;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// A new plan is cached only after Initialize succeeds, so a failing command is tried again
        /// on every call.
        /// </summary>
        private MemoryTableCommand.StatementPlan GetPlan(ColumnCheck command)
        {
            string key = command.H();
            if (plans.ContainsKey(key))
            {
                return plans.U(key);
            }
            MemoryTableCommand.StatementPlan plan = new MemoryTableCommand.StatementPlan();
            plan.Initialize(command.U(), entries);
            plans.j(key, plan);
            return plan;
        }

        /// <summary>
        /// Both helpers get the transaction through connection.BeginTransaction() and return false
        /// when there is none.
        /// </summary>
        private bool IsTransactionActive()
        {
            ITransaction transaction = connection.BeginTransaction();
            if (transaction != null)
            {
                return transaction.IsActive();
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever a transaction object exists; GetKeys uses that to know it must
        /// restore read-only mode.
        /// </summary>
        private bool SetTransactionReadOnly(bool readOnly)
        {
            ITransaction transaction = connection.BeginTransaction();
            if (transaction != null)
            {
                transaction.SetReadOnly(readOnly);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parsed form of one bulk statement: its kind, its target and temp table names, and
        /// parallel column and value lists, in which values at index t belongs to column t.
        /// </summary>
        internal sealed class StatementPlan
        {
            private MemoryTableCommand.BatchEntry entry;
            private IReferenceList<INode> columns;
            private Off<object> values;
            private IQueryClause target;
            private IQueryClause tempTable;
            private int kind;
            private string key;

            public StatementPlan()
            {
            }

            public MemoryTableCommand.BatchEntry GetBatchEntry()
            {
                return entry;
            }

            public IReferenceList<INode> GetParameters()
            {
                return columns;
            }

            public Off<object> GetValues()
            {
                return values;
            }

            /// <summary>
            /// Rejects statements other than the four bulk kinds with Unsupported statement type.
            /// The temp table keeps the target's catalog and schema and appends the kind suffix to
            /// the table name, so Orders becomes Orders@INSERT; a table name for which
            /// StringHelper.Ev holds leaves it null. The entry is then taken from, or added to, the
            /// shared entries map.
            /// </summary>
            public void Initialize(ColumnSpec spec, AliasMap<string, MemoryTableCommand.BatchEntry> entries)
            {
                string suffix;
                if (spec is IBulkInsert)
                {
                    kind = 1;
                    suffix = "@INSERT";
                }
                else if (spec is IBulkUpdate)
                {
                    kind = 2;
                    suffix = "@UPDATE";
                }
                else if (spec is IBulkDelete)
                {
                    kind = 3;
                    suffix = "@DELETE";
                }
                else if (spec is IBulkUpsert)
                {
                    kind = 4;
                    suffix = "@UPSERT";
                }
                else
                {
                    throw new Exception("Unsupported statement type.");
                }
                string catalog = null;
                string schema = null;
                string table = null;
                IQueryClause name = spec.vK();
                if (!StringHelper.Ev(name.t()))
                {
                    catalog = name.t();
                }
                if (!StringHelper.Ev(name.L()))
                {
                    schema = name.L();
                }
                if (!StringHelper.Ev(name.a()))
                {
                    table = name.a() + suffix;
                }
                target = name;
                tempTable = new IQueryClause(catalog, schema, table);
                CollectColumns(spec);
                string entryKey = GetKey();
                if (entries.ContainsKey(entryKey))
                {
                    entry = entries.U(entryKey);
                }
                else
                {
                    entry = new MemoryTableCommand.BatchEntry(target, tempTable, kind);
                    entries.j(entryKey, entry);
                }
            }

            /// <summary>
            /// Formats the key on first use and returns the stored text afterwards.
            /// </summary>
            private string GetKey()
            {
                if (key == null)
                {
                    key = FormatKey(tempTable);
                }
                return key;
            }

            /// <summary>
            /// Value columns come first and condition columns follow, so BuildRow sees them in that
            /// order.
            /// </summary>
            private void CollectColumns(ColumnSpec spec)
            {
                columns = new IReferenceList<INode>();
                values = new Off<object>();
                AddColumns(spec.vv(), columns, values);
                this.AddConditions(spec.vP(), columns, values);
            }

            /// <summary>
            /// Each source node yields exactly one column and one value: node.vT() when node.vO()
            /// holds, otherwise its literal, with a LiteralKind.Null literal stored as null.
            /// </summary>
            private void AddColumns(IReferenceList<INode> source, IReferenceList<INode> targetColumns, Off<object> targetValues)
            {
                int count = source.H();
                for (int m = 0; m < count; m++)
                {
                    INode node = source.r(m);
                    targetColumns.Add(new ColumnExpr(node.C()));
                    if (node.vO())
                    {
                        targetValues.Add(node.vT());
                    }
                    else
                    {
                        ColumnSchema literal = node.B();
                        if (literal.j() == LiteralKind.Null)
                        {
                            targetValues.Add(null);
                        }
                        else
                        {
                            targetValues.Add(literal.S(""));
                        }
                    }
                }
            }

            /// <summary>
            /// A span term adds a column only if one side is a ColumnExpr. The value is the marker
            /// from a side where L() or a() holds, or else the literal from the other side. Pair
            /// terms recurse into both sides, left then right, flattening nested conditions.
            /// </summary>
            private void AddConditions(OrderSpec condition, IReferenceList<INode> targetColumns, Off<object> targetValues)
            {
                if (condition is ISpanTerm)
                {
                    ISpanTerm span = (ISpanTerm)condition;
                    string column = null;
                    ParameterMarker marker = null;
                    ColumnSchema literal = null;
                    if (span.L())
                    {
                        marker = (ParameterMarker)span.G();
                    }
                    else if (span.G() is ColumnExpr)
                    {
                        column = ((ColumnExpr)span.G()).C();
                    }
                    else if (span.G() is ParameterMarker)
                    {
                        literal = ((ParameterMarker)span.G()).vR();
                    }
                    else if (span.G() is IGroupTerm)
                    {
                        literal = ((IGroupTerm)span.G()).vR();
                    }
                    if (span.a())
                    {
                        marker = (ParameterMarker)span.H();
                    }
                    else if (span.H() is ColumnExpr)
                    {
                        column = ((ColumnExpr)span.H()).C();
                    }
                    else if (span.H() is ParameterMarker)
                    {
                        literal = ((ParameterMarker)span.H()).vR();
                    }
                    else if (span.H() is IGroupTerm)
                    {
                        literal = ((IGroupTerm)span.H()).vR();
                    }
                    if (!StringHelper.Ev(column))
                    {
                        targetColumns.Add(new ColumnExpr(column));
                        if (marker != null)
                        {
                            targetValues.Add(marker);
                        }
                        else if (literal.j() == LiteralKind.Null)
                        {
                            targetValues.Add(null);
                        }
                        else
                        {
                            targetValues.Add(literal.S((string)null));
                        }
                    }
                }
                else if (condition is IPairTerm)
                {
                    IPairTerm pair = (IPairTerm)condition;
                    if (pair.n() is OrderSpec)
                    {
                        this.AddConditions((OrderSpec)pair.n(), targetColumns, targetValues);
                    }
                    if (pair.r() is OrderSpec)
                    {
                        this.AddConditions((OrderSpec)pair.r(), targetColumns, targetValues);
                    }
                }
            }

            /// <summary>
            /// Names differing only in case share one key because the bracketed text is uppercased.
            /// </summary>
            private string FormatKey(IQueryClause table)
            {
                string name = table.F('[', ']');
                return name.ToUpper();
            }
        }

        /// <summary>
        /// Groups every row stored for one temp table: its target, its kind, a lazily created
        /// memory table and its BatchResults in store order.
        /// </summary>
        internal sealed class BatchEntry
        {
            public readonly IQueryClause targetTable;
            public readonly IQueryClause tempTable;
            public readonly int kind;
            private SymbolTable memoryTable;
            private Off<BatchResult> results = new Off<BatchResult>();

            public BatchEntry(IQueryClause targetTable, IQueryClause tempTable, int kind)
            {
                this.targetTable = targetTable;
                this.tempTable = tempTable;
                this.kind = kind;
            }

            /// <summary>
            /// Asks the store to create the table on the first call and returns the same instance
            /// afterwards, until ReleaseMemoryTable drops it.
            /// </summary>
            public SymbolTable GetMemoryTable(CachedTableStore store)
            {
                if (memoryTable == null)
                {
                    memoryTable = store.GetOrCreateTable(tempTable, true);
                }
                return memoryTable;
            }

            public void ReleaseMemoryTable()
            {
                if (memoryTable != null)
                {
                    memoryTable.ClearEntries();
                }
                memoryTable = null;
            }

            public void AddResult(BatchResult result)
            {
                this.results.Add(result);
            }

            /// <summary>
            /// Needs GetMemoryTable to have run, since the column list comes from the memory
            /// table's items, each H() text in brackets. The source is the temp table name plus
            /// #Temp, so Orders@INSERT reads from Orders@INSERT#Temp. For kind 1 with columns Id
            /// and Name the text is INSERT INTO target ([Id], [Name]) SELECT [Id], [Name] FROM
            /// source. Other kinds differ in the leading clause, and an unknown kind throws Invalid
            /// query.
            /// </summary>
            public string BuildSql()
            {
                TextBuilder columns = new TextBuilder();
                ColumnDefinition[] items = memoryTable.ToItemArray();
                for (int j = 0; j < items.Length; j++)
                {
                    if (columns.p() > 0)
                    {
                        columns.Ys(", ");
                    }
                    columns.Ys("[").Ys(items[j].H()).Ys("]");
                }
                string target = targetTable.F('[', ']');
                IQueryClause temp = tempTable;
                string source = new IQueryClause(temp.t(), temp.L(), temp.a() + "#Temp").F('[', ']');
                TextBuilder sql;
                string result;
                if (kind == 1)
                {
                    sql = new TextBuilder();
                    sql.Ys("INSERT INTO ").Ys(target).Ys(" (").Ys(columns.ToString()).Ys(") ");
                    sql.Ys("SELECT ").Ys(columns.ToString()).Ys(" FROM ").Ys(source);
                    result = sql.ToString();
                }
                else if (kind == 2)
                {
                    sql = new TextBuilder();
                    sql.Ys("UPDATE ").Ys(target).Ys(" (").Ys(columns.ToString()).Ys(") ");
                    sql.Ys("SELECT ").Ys(columns.ToString()).Ys(" FROM ").Ys(source);
                    result = sql.ToString();
                }
                else if (kind == 3)
                {
                    sql = new TextBuilder();
                    sql.Ys("DELETE FROM ").Ys(target).Ys(" ");
                    sql.Ys("WHERE EXISTS SELECT ").Ys(columns.ToString()).Ys(" FROM ").Ys(source);
                    result = sql.ToString();
                }
                else if (kind == 4)
                {
                    sql = new TextBuilder();
                    sql.Ys("UPSERT INTO ").Ys(target).Ys(" (").Ys(columns.ToString()).Ys(") ");
                    sql.Ys("SELECT ").Ys(columns.ToString()).Ys(" FROM ").Ys(source);
                    result = sql.ToString();
                }
                else
                {
                    string format = "Invalid query [{0}].";
                    object[] args = new object[1];
                    args[0] = target;
                    throw new Exception(ErrorFactory.y(format, args));
                }
                return result;
            }

            public Off<BatchResult> GetResults()
            {
                return this.results;
            }
        }
    }
}
