/*
 * Queues statements together with their parameter sets and then runs them one at a time, recording
 * a row count, an error and a status row for each. AddOperationWithResult can rewrite a
 * statement's metadata first, so that null or empty values are converted or dropped according to
 * the input or keyed flag bitmask. ExecuteBatches picks a lazily created executor for each
 * statement based on which metadata it carries. It passes the shared options to that executor and
 * fills affectedRows and errors by position. It appends any returned rows to results and pushes
 * one status row into the connection's ParameterGroups.w group. Result columns come from the first
 * queued statement's key columns and stay fixed until ResetResults. The expected order is SetFlag
 * and SetOptionValue, then AddOperation calls, then ExecuteBatches, then the getters.
 */
using System;

using System.Collections.Generic;



namespace NetSuiteConnector

{

    class BatchExecutor : BatchExecutorBase, IBatchBuilder, IBatchResults, IBatchOptions

    {

        /// <summary>
        /// Source of executors, returned rows (Do().p()), parameter groups, column metadata and
        /// logging.
        /// </summary>
        private DataConnection connection;



        /// <summary>
        /// Parallel to parameterSets: entry i of one belongs with entry i of the other, and
        /// ClearOperations empties both together.
        /// </summary>
        private ItemList<SqlParser> operations;



        private ItemList<ParameterCache> parameterSets;



        /// <summary>
        /// Reallocated by each ExecuteBatches call with one slot per queued operation; null before
        /// the first run, which GetAffectedRows allows for.
        /// </summary>
        private int[] affectedRows;



        /// <summary>
        /// Same length and indexing as affectedRows; a null entry means that operation recorded no
        /// error.
        /// </summary>
        private ConnectorException2[] errors;



        /// <summary>
        /// Bitmask used by NormalizeValue for input metadata (set with SetFlag(1, ...)); 0 disables
        /// normalisation.
        /// </summary>
        private int inputValueFlags;



        /// <summary>
        /// Bitmask for keyed metadata (set with SetFlag(2, ...)); when it is above 0 it is checked
        /// before the input flags.
        /// </summary>
        private int keyedValueFlags;



        /// <summary>
        /// Key columns of the first operation's table; their values are appended to every status
        /// row.
        /// </summary>
        private ColumnDefinition2[] resultColumns;



        /// <summary>
        /// Stops InitializeResultColumns from running again on later ExecuteBatches calls until
        /// ResetResults clears it.
        /// </summary>
        private bool resultColumnsReady;



        /// <summary>
        /// Stays null until some operation affects rows while tracking is on.
        /// </summary>
        private ItemList<SearchRow> results;



        /// <summary>
        /// Created on first SetOptionValue with lower-cased names, and handed to every executor
        /// through mx.
        /// </summary>
        private LookupTable<string, string> options;



        private bool trackResults = true;



        /// <summary>
        /// Sentinel compared by reference; NormalizeValue returns it to signal that an item is to
        /// be dropped from the copied metadata.
        /// </summary>
        private static object RemoveMarker = new object();

        public BatchExecutor(DataConnection connection)

        {

            this.connection = connection;

            this.inputValueFlags = 0;

            this.keyedValueFlags = 0;

            this.operations = new ItemList<SqlParser>();

            this.parameterSets = new ItemList<ParameterCache>();

        }



        /// <summary>
        /// Flag 1 selects the input bitmask and flag 2 the keyed bitmask; any other flag number is
        /// ignored.
        /// </summary>
        public void SetFlag(int flag, int value)

        {

            if (1 == flag)

            {

                this.inputValueFlags = value;

            }

            else

            {

                if (2 == flag)

                {

                    this.keyedValueFlags = value;

                }

            }

        }



        /// <summary>
        /// Passes null parameters, so parameterSets records null for this operation.
        /// </summary>
        public void AddOperation(ExecutionContext context, SqlParser statement)

        {

            AddOperationWithResult(context, statement, null);

        }



        /// <summary>
        /// Keyed metadata (KK) wins over input metadata (l) when both are present and their flags
        /// are set. If neither applies, the statement is queued unchanged. The metadata is copied
        /// only when the first value actually changes, so statements needing no change keep their
        /// own metadata.
        /// </summary>
        public void AddOperationWithResult(ExecutionContext context, SqlParser statement, ParameterCache parameters)

        {

            StatementMetadata metadata = null;

            if (this.keyedValueFlags > 0 && statement.KK() != null)

            {

                metadata = statement.KK();

            }

            else

            {

                if (this.inputValueFlags > 0 && statement.l() != null)

                {

                    metadata = statement.l();

                }

            }

            if (metadata != null)

            {

                StatementMetadata copy = null;

                int removed = 0;

                // Items are read from the original list; removals happen only on the copy, which
                // is why later writes use the shifted index i - removed.
                ExpressionList<Formula> items = metadata.tt();

                for (int i = 0; i < items.H(); i++)

                {

                    Formula item = items.C(i);

                    ParameterDescriptor parameter;

                    object value;

                    // When tE() is true, the value comes from the parameter descriptor that
                    // TypeMapper.A resolves; items with no descriptor are left alone.
                    if (item.tE())

                    {

                        parameter = TypeMapper.A(parameters, (ReferenceValue)item.tP());

                        if (parameter == null)

                        {

                            continue;

                        }

                        value = parameter.C();

                    }

                    else

                    {

                        parameter = null;

                        // Column references and items without a default value source have nothing
                        // to normalise, so they are skipped.
                        if (item.tP() is ColumnReference)

                        {

                            continue;

                        }

                        DefaultValueSource source = item.tP().tn();

                        if (source == null)

                        {

                            continue;

                        }

                        if (source.J() == ValueKind.Null)

                        {

                            value = null;

                        }

                        else

                        {

                            value = source.x();

                        }

                    }

                    // Values are normalised with the flags of the kind of metadata chosen.
                    object normalized = this.NormalizeValue(value, metadata == statement.KK() ? this.keyedValueFlags : this.inputValueFlags);

                    // The reference comparison means a value NormalizeValue leaves untouched
                    // (including null with no null bits set) causes no copy.
                    if (normalized == value)

                    {

                        continue;

                    }

                    if (copy == null)

                    {

                        copy = BatchExecutor.CopyMetadata(metadata);

                    }

                    // Removal takes the item out of both the copy's reference list N() and its
                    // formula list, then counts it so later indexes shift.
                    if (normalized == BatchExecutor.RemoveMarker)

                    {

                        copy.N().Remove((ReferenceValue)item.tP());

                        copy.tt().Remove(item);

                        removed++;

                    }

                    else

                    {

                        // For parameter-bound items the new value is written back into the
                        // descriptor, before parameters.tc() is taken at the end of this method.
                        if (item.tE())

                        {

                            parameter.J(normalized);

                        }

                        else

                        {

                            // Only null and "" get a replacement reference (DefaultValueSource.y()
                            // or d()); any other normalised value leaves the item as it was.
                            DefaultValueSource replacement;

                            if (normalized == null)

                            {

                                replacement = DefaultValueSource.y();

                            }

                            else

                            {

                                if (!"".Equals(normalized))

                                {

                                    continue;

                                }

                                replacement = DefaultValueSource.d();

                            }

                            // Example: items 0, 1 and 2 where item 0 was removed give removed = 1,
                            // so item 2 is replaced at index 1 of the copy.
                            copy.tt().y(i - removed, new ColumnReference(item.A(), item.y(), (SearchFilter)new ReferenceValue(replacement)));

                        }

                    }

                }

                if (copy != null)

                {

                    // The statement is rebuilt around the edited copy, keeping its J() and C()
                    // parts.
                    statement = new SqlParser(statement.J(), copy, statement.C());

                }

            }

            this.operations.Add(statement);

            // What gets queued is the result of parameters.tc(), or null when no parameters were
            // given.
            this.parameterSets.Add(parameters == null ? null : (ParameterCache)parameters.tc());

        }



        public void ClearOperations()

        {

            this.operations.Clear();

            this.parameterSets.Clear();

        }



        /// <summary>
        /// Returns the per-operation affected-row array, which is also kept for GetAffectedRows.
        /// Executors are created at most once per call for each kind and reused for later
        /// operations of that kind.
        /// </summary>
        public int[] ExecuteBatches()

        {

            int count = this.operations.cc();

            this.affectedRows = new int[count];

            this.errors = new ConnectorException2[count];

            if (!this.resultColumnsReady)

            {

                // Result columns are derived from operation 0 only, so every status row in the
                // batch uses that table's key columns.
                this.InitializeResultColumns(this.operations.qP(0));

            }

            QueryStatement inputExecutor = null;

            QueryStatement keyExecutor = null;

            QueryStatement metadataExecutor = null;

            QueryStatement procedureExecutor = null;

            for (int i = 0; i < count; i++)

            {

                bool isInput = false;

                SqlParser statement = this.operations.qP(i);

                ParameterCache parameters = this.parameterSets.qP(i);

                QueryStatement executor;

                // Dispatch order is l(), then KK(), then M(), then Kp(). A statement with none of
                // these gets no executor: its count stays 0, its error stays null and no status
                // row is written.
                if (statement.l() != null)

                {

                    if (inputExecutor == null)

                    {

                        inputExecutor = new BaseOperationExecutor();

                        inputExecutor.s(1);

                        inputExecutor.A(this.connection);

                    }

                    executor = inputExecutor;

                    isInput = true;

                }

                else

                {

                    if (statement.KK() != null)

                    {

                        if (keyExecutor == null)

                        {

                            keyExecutor = new KeyOperationExecutor();

                            keyExecutor.A(this.connection);

                        }

                        executor = keyExecutor;

                    }

                    else

                    {

                        if (statement.M() != null)

                        {

                            if (metadataExecutor == null)

                            {

                                metadataExecutor = new MetadataOperationExecutor();

                                metadataExecutor.A(this.connection);

                            }

                            executor = metadataExecutor;

                        }

                        else

                        {

                            if (statement.Kp() != null)

                            {

                                if (procedureExecutor == null)

                                {

                                    procedureExecutor = new ProcedureOperationExecutor();

                                    procedureExecutor.A(this.connection);

                                }

                                executor = procedureExecutor;

                            }

                            else

                            {

                                executor = null;

                            }

                        }

                    }

                }

                RawResultSet resultSet = null;

                if (executor != null)

                {

                    // Every executor gets s(1), the shared options and the statement before gg()
                    // is called and cF runs.
                    executor.s(1);

                    executor.mx(this.options);

                    executor.cP(statement);

                    executor.gg();

                    try

                    {

                        try

                        {

                            resultSet = executor.cF(parameters);

                            this.affectedRows[i] = resultSet.GetRowsAffected();

                            // An input statement that affects zero rows is recorded as an error,
                            // but the batch carries on.
                            if (isInput && this.affectedRows[i] == 0)

                            {

                                this.errors[i] = new ConnectorException2("SimulationDbBatch", "The affectedRows for Input statement is zero.");

                            }

                        }

                        catch (ConnectorException2 ex)

                        {

                            this.affectedRows[i] = 0;

                            this.errors[i] = ex;

                        }

                        ItemList<SearchRow> rows = null;

                        // Returned rows are fetched from the connection only when the operation
                        // affected at least one row.
                        if (this.affectedRows[i] > 0)

                        {

                            rows = this.connection.Do().p();

                            if (this.trackResults)

                            {

                                if (rows != null)

                                {

                                    if (this.results == null)

                                    {

                                        this.results = new ItemList<SearchRow>();

                                    }

                                    this.results.d(rows);

                                }

                            }

                        }

                        ParameterGroups groups = this.connection.DU();

                        ElementCollection values = new ElementCollection();

                        // Status row layout is success flag, error code from r(), error message,
                        // null, then the affected-row count; on failure the count is "0".
                        if (this.errors[i] == null)

                        {

                            values.Add("true");

                            values.Add(null);

                            values.Add(null);

                            values.Add(null);

                            values.Add(StringUtil.OS(this.affectedRows[i]));

                        }

                        else

                        {

                            values.Add("false");

                            values.Add(this.errors[i].r());

                            values.Add(StringUtil.kl(this.errors[i]));

                            values.Add(null);

                            values.Add("0");

                        }

                        if (this.resultColumns != null && this.resultColumns.Length > 0)

                        {

                            // The row is padded with nulls up to the group's column count and then
                            // gets the key values of the first returned row. For example, 5 status
                            // values against 7 columns add 2 nulls before the key columns.
                            int columnCount = groups.l((ColumnDefinition2[])null).Length;

                            while (values.M() < columnCount)

                            {

                                values.Add(null);

                            }

                            if (rows != null && rows.cc() > 0)

                            {

                                SearchRow row = rows.qP(0);

                                for (int k = 0; k < this.resultColumns.Length; k++)

                                {

                                    values.Add(row.Fa(this.resultColumns[k].M()));

                                }

                            }

                        }

                        groups.A(ParameterGroups.w, values);

                    }

                    finally

                    {

                        // Close failures are swallowed so they cannot replace the operation's
                        // outcome or an exception already in flight.
                        if (resultSet != null)

                        {

                            try

                            {

                                resultSet.CloseReader();

                            }

                            catch (Exception)

                            {

                            }

                        }

                    }

                }

            }

            // At verbosity 2 or above, one summary per table is logged for each of the four
            // operation kinds.
            if (this.connection.GetVerbosity() >= 2)

            {

                this.LogBatchSummary(OperationKind.Insert);

                this.LogBatchSummary(OperationKind.Update);

                this.LogBatchSummary(OperationKind.Delete);

                this.LogBatchSummary(OperationKind.Upsert);

            }

            return this.affectedRows;

        }



        /// <summary>
        /// Groups operations of the given kind by lower-cased table name and logs each group once.
        /// Each failure in a group is logged separately at level 1. The handled flags stop an
        /// operation being counted twice and skip operations of other kinds straight away. Example:
        /// insert on Orders, update on Items, insert on orders gives, for Insert, one line for
        /// [Orders] with Operations: 2.
        /// </summary>
        private void LogBatchSummary(OperationKind kind)

        {

            bool[] handled = new bool[this.operations.cc()];

            string operationName = "UNKNOWN";

            switch (kind)

            {

                case OperationKind.Insert:

                    operationName = "INSERT";

                    break;

                case OperationKind.Update:

                    operationName = "UPDATE";

                    break;

                case OperationKind.Delete:

                    operationName = "DELETE";

                    break;

                case OperationKind.Upsert:

                    operationName = "UPSERT";

                    break;

            }

            for (int i = 0; i < this.operations.cc(); i++)

            {

                if (!handled[i])

                {

                    SqlParser statement = this.operations.qP(i);

                    if (statement.C() != kind)

                    {

                        handled[i] = true;

                    }

                    else

                    {

                        string text;

                        if (statement.K().tg() != null)

                        {

                            text = statement.K().tg().w();

                        }

                        else

                        {

                            // Statements without a table share the "unknown table" group.
                            text = "UNKNOWN TABLE";

                        }

                        string text2 = text.ToLower();

                        int num = 0;

                        int num2 = 0;

                        int num3 = 0;

                        for (int j = i; j < this.operations.cc(); j++)

                        {

                            if (!handled[j])

                            {

                                SqlParser other = this.operations.qP(j);

                                string text3;

                                if (other.K().tg() != null)

                                {

                                    text3 = other.K().tg().w().ToLower();

                                }

                                else

                                {

                                    text3 = "unknown table";

                                }

                                if (text2.Equals(text3))

                                {

                                    handled[j] = true;

                                    num++;

                                    num2 += this.affectedRows[j];

                                    if (this.errors[j] != null)

                                    {

                                        this.connection.GetRequestContext().c(1, LogCategory.i, "Executing batch failed. Error: " + StringUtil.kl(this.errors[j]), new object[0]);

                                        num3++;

                                    }

                                }

                            }

                        }

                        this.connection.kD(2, LogCategory.i, StringFormatter.O("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[]

                        {

                            operationName,

                            text,

                            num,

                            num2,

                            num3

                        }), new object[0]);

                    }

                }

            }

        }



        /// <summary>
        /// Returns 0 before any run and for an index at or beyond the operation count of the last
        /// run.
        /// </summary>
        public int GetAffectedRows(int index)

        {

            int result;

            if (this.affectedRows != null)

            {

                if (index < this.affectedRows.Length)

                {

                    result = this.affectedRows[index];

                    return result;

                }

            }

            result = 0;

            return result;

        }



        /// <summary>
        /// Returns null before any run, for an index beyond the last run, or for an operation that
        /// succeeded.
        /// </summary>
        public Exception GetError(int index)

        {

            Exception result;

            if (this.errors != null)

            {

                if (index < this.errors.Length)

                {

                    result = this.errors[index];

                    return result;

                }

            }

            result = null;

            return result;

        }



        public int GetOperationCount()

        {

            int result;

            if (this.operations != null)

            {

                result = this.operations.cc();

            }

            else

            {

                result = 0;

            }

            return result;

        }



        /// <summary>
        /// Names are stored lower-cased, so callers that differ only in case reach the same option.
        /// </summary>
        public void SetOptionValue(string name, string value)

        {

            if (this.options == null)

            {

                this.options = new LookupTable<string, string>();

            }

            string text = name.ToLower();

            this.options.J(text, value);

        }



        /// <summary>
        /// Only RowMetadataView and ParentResource are rebuilt. Any other type is returned as
        /// itself, so the edits in AddOperationWithResult then apply to that same instance. The
        /// formula items go into a new list, so removing from the copy leaves the original list
        /// intact. Its references, tg() and tv() are carried over.
        /// </summary>
        private static StatementMetadata CopyMetadata(StatementMetadata metadata)

        {

            StatementMetadata copy;

            if (metadata is RowMetadataView)

            {

                copy = new RowMetadataView(metadata.J());

            }

            else

            {

                if (metadata is ParentResource)

                {

                    copy = new ParentResource(metadata.J());

                }

                else

                {

                    return metadata;

                }

            }

            int num = metadata.tt().H();

            ExpressionList<Formula> items = new ExpressionList<Formula>();

            for (int i = 0; i < num; i++)

            {

                items.Add(metadata.tt().C(i));

            }

            ExpressionList<ReferenceValue> references = copy.N();

            num = metadata.N().H();

            for (int j = 0; j < num; j++)

            {

                references.Add(metadata.N().C(j));

            }

            copy.gL(items);

            copy.gj(metadata.tg());

            copy.ga(metadata.tv());

            return copy;

        }



        /// <summary>
        /// Does nothing unless flags is above 0. Bit 4 drops a null and otherwise bit 1 turns it
        /// into ""; bit 8 drops "" and otherwise bit 2 turns it into null. Removal is checked
        /// first: with flags 5, null becomes RemoveMarker, not "". With flags 3, "" becomes null.
        /// All other values come back unchanged.
        /// </summary>
        private object NormalizeValue(object value, int flags)

        {

            if (flags > 0)

            {

                if (value == null)

                {

                    if ((flags & 4) > 0)

                    {

                        return BatchExecutor.RemoveMarker;

                    }

                    if ((flags & 1) > 0)

                    {

                        value = "";

                    }

                }

                else

                {

                    if ("".Equals(value))

                    {

                        if ((flags & 8) > 0)

                        {

                            return BatchExecutor.RemoveMarker;

                        }

                        if ((flags & 2) > 0)

                        {

                            value = null;

                        }

                    }

                }

            }

            return value;

        }



        /// <summary>
        /// Intentionally empty; rows added are not tracked here.
        /// </summary>
        public void OnRowAdded(SqlParser statement)

        {

        }



        /// <summary>
        /// Clears only the queued operations; results and result columns survive until
        /// ResetResults.
        /// </summary>
        public void Reset()

        {

            this.ClearOperations();

        }



        public void SetTrackResults(bool value)

        {

            this.trackResults = value;

        }



        /// <summary>
        /// Also clears resultColumnsReady, so the next ExecuteBatches recomputes columns from its
        /// first operation.
        /// </summary>
        public void ResetResults()

        {

            this.results = null;

            this.resultColumns = null;

            this.resultColumnsReady = false;

        }



        public ItemList<SearchRow> GetResults()

        {

            return this.results;

        }



        /// <summary>
        /// Removes any existing ParameterGroups.w entry before calling G with the new key columns,
        /// so the status rows written later follow this column set.
        /// </summary>
        private void InitializeResultColumns(SqlParser statement)

        {

            this.resultColumns = BatchExecutor.GetKeyColumns(statement, this.connection).u();

            ParameterGroups groups = this.connection.DU();

            if (groups.i(ParameterGroups.w))

            {

                groups.b(ParameterGroups.w);

            }

            groups.G(this.resultColumns);

            this.resultColumnsReady = true;

        }



        /// <summary>
        /// Returns an empty collection when the statement has no table (K().tg() is null).
        /// Otherwise it reads the table's columns through the connection and keeps those for which
        /// dk() is true.
        /// </summary>
        private static ColumnCollection GetKeyColumns(SqlParser statement, DataConnection connection)

        {

            ColumnDescriptor table = statement.K().tg();

            ColumnCollection keyColumns = new ColumnCollection();

            if (table == null)

            {

                return keyColumns;

            }

            ColumnCollection columns = connection.K(table.d(), table.s(), table.O());

            for (int i = 0; i < columns.C(); i++)

            {

                ColumnDefinition2 column = columns.O(i);

                if (column.dk())

                {

                    keyColumns.jD(column);

                }

            }

            return keyColumns;

        }

    }

}
