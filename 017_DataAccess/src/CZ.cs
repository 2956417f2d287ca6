/*
 * Builds and reuses parameterized INSERT, UPDATE, DELETE and SELECT commands for cached rows, and
 * copies a source table into a cache table in time windows. It also provides a base for scalar
 * functions, with ABS, ACOS and ASCII implementations. SchemaColumns reads per-column metadata
 * from a row using 1-based column numbers. CacheCommandBuilder builds each statement's SQL and its
 * ordered column list once, from the first row it is given, and later calls only refill the shared
 * values list from the new row. TableReplicator reads its options in the constructor. Its
 * Replicate method then picks a start time, may count deleted rows, and calls ReplicateRange
 * window by window until a window is left open-ended or a range returns -1.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataAccess
{
    /// <summary>
    /// Abstract element type for ItemPool; the protected constructor allows only derived types to
    /// create instances.
    /// </summary>
    internal abstract class PoolItem
    {
        protected PoolItem()
        {
        }
    }

    /// <summary>
    /// Static holder around one shared list of pooled items.
    /// </summary>
    internal sealed class ItemPool
    {
        /// <summary>
        /// Returns pool.b(0) when pool.q() is above zero, and null otherwise, so callers must
        /// handle a null result.
        /// </summary>
        public static PoolItem TakeFromPool()
        {
            PoolItem item;
            bool hasItems = pool.q() > 0;
            if (hasItems)
            {
                item = pool.b(0);
            }
            else
            {
                item = null;
            }

            return item;
        }

        /// <summary>
        /// Created empty when the type initializes and shared by every caller; within this class,
        /// TakeFromPool only reads it.
        /// </summary>
        private static ItemList<PoolItem> pool = new ItemList<PoolItem>();
    }

    /// <summary>
    /// Builds one command per statement kind and then reuses it. The SQL text and parameter column
    /// order for a kind are fixed by the first row passed to its Get method, and later rows reuse
    /// them unchanged until DisposeCommands.
    /// </summary>
    internal sealed class CacheCommandBuilder
    {
        /// <summary>
        /// commandFactory comes from connection.V() once, so every command and every piece of SQL
        /// in this builder comes from the same factory. requiresRequery is a one-element array so
        /// that BuildUpdateSql can set the flag through its parameter.
        /// </summary>
        public CacheCommandBuilder(CacheConnection connection)
        {
            this.connection = connection;
            this.commandFactory = connection.V();
            values = new ItemList<ParamValue>();
            requiresRequery = new bool[1];
        }

        /// <summary>
        /// Disposes each command that has been built, then nulls all four, so the next Get call for
        /// each kind rebuilds its SQL and column list from the row it receives. The SQL strings are
        /// not cleared; a rebuild overwrites them.
        /// </summary>
        public void DisposeCommands()
        {
            bool isNull = this.insertCommand == null;
            if (!isNull)
            {
                this.insertCommand.Dispose();
            }

            isNull = updateCommand == null;
            if (!isNull)
            {
                updateCommand.Dispose();
            }

            isNull = deleteCommand == null;
            if (!isNull)
            {
                deleteCommand.Dispose();
            }

            isNull = selectCommand == null;
            if (!isNull)
            {
                selectCommand.Dispose();
            }

            this.insertCommand = null;
            updateCommand = null;
            deleteCommand = null;
            selectCommand = null;
        }

        /// <summary>
        /// Reflects the last BuildUpdateSql run. It is true when that run found no non-key,
        /// non-expression column and wrote a keyed SELECT instead of an UPDATE. It is false before
        /// any update has been built.
        /// </summary>
        public bool RequiresRequery()
        {
            bool result = requiresRequery[0];
            return result;
        }

        /// <summary>
        /// Refills values with one (DbType, value) entry per column number in columns, in that
        /// order. A string value longer than the schema ColumnSize is checked only when
        /// commandFactory.qV().PM() is true. It is then cut to ColumnSize if connection.A().K() is
        /// true, and otherwise passed at full length with a "may be truncated" warning.
        /// </summary>
        private void SetParameters(CacheRow row, ItemList<int> columns)
        {
            // values is one list shared by all four commands, so after each call it holds only the
            // most recently requested row's parameters.
            values.Clear();
            for (int index = 0; index < columns.q(); index++)
            {
                int column = columns.b(index);
                DbType type = SchemaColumns.GetDbType(row, column);
                object value = SchemaColumns.GetValue(row, column);
                // Non-string types, null values, and the case where PM() is false all skip the
                // size handling; an Int32 column, for example, goes straight to the Add below.
                bool skip = type != DbType.String || value == null || !this.commandFactory.qV().PM();
                if (!skip)
                {
                    int size = SchemaColumns.GetColumnSize(row, column);
                    // Worked case: ColumnSize 10 with value "Hello, world!" (13 characters) goes
                    // on to the truncation branch, while a value of 10 characters or fewer is kept
                    // unchanged.
                    skip = value.ToString().Length <= size;
                    if (!skip)
                    {
                        skip = !connection.A().K();
                        if (!skip)
                        {
                            string name = SchemaColumns.GetColumnName(row, column);
                            // truncatedColumns is keyed by column name, so the "will be truncated"
                            // warning is logged only for the first oversized value of each column
                            // in this builder. Later values for that column are still cut, but
                            // without a warning.
                            skip = truncatedColumns.ContainsKey(name);
                            if (!skip)
                            {
                                CacheConnection warnConnection = connection;
                                object[] message = new object[5];
                                message[0] = "Warning: The size of data for the column '";
                                message[1] = name;
                                message[2] = "' with size '";
                                message[3] = value.ToString().Length;
                                message[4] = "' is too large for this column and will be truncated.'";
                                warnConnection.rF(string.Concat(message), 3);
                                truncatedColumns.I(name, value.ToString().Length);
                            }

                            // Runs whether or not the warning was logged; the example above
                            // becomes "Hello, wor".
                            value = value.ToString().Substring(0, size);
                        }
                        else
                        {
                            // Here the value is left whole and the warning is repeated for every
                            // oversized value, because nothing is recorded in truncatedColumns.
                            CacheConnection warnConnection = connection;
                            object[] message = new object[5];
                            message[0] = "Warning: The size of data for the column '";
                            message[1] = SchemaColumns.GetColumnName(row, column);
                            message[2] = "' with size '";
                            message[3] = value.ToString().Length;
                            message[4] = "' is too large for this column and may be truncated.'";
                            warnConnection.rF(string.Concat(message), 3);
                        }
                    }
                }

                // Runs for every column, including skipped ones, so values always lines up
                // one-to-one with the column list passed in.
                values.Add(new ParamValue(type, value));
            }
        }

        /// <summary>
        /// Each of these SQL accessors returns null until the matching Get method has built its
        /// text.
        /// </summary>
        public string GetInsertSql()
        {
            string result = insertSql;
            return result;
        }

        public string GetUpdateSql()
        {
            string result = updateSql;
            return result;
        }

        public string GetDeleteSql()
        {
            string result = deleteSql;
            return result;
        }

        public string GetSelectSql()
        {
            string result = selectSql;
            return result;
        }

        /// <summary>
        /// On the first call, builds the insert SQL and column list from this row and creates the
        /// command with commandFactory.A(insertSql, true). Every call then clears the command's
        /// Parameters and refills values from the row, so the command's own Parameters collection
        /// is left empty here and the row's values are available through GetValues.
        /// </summary>
        public DbCommand GetInsertCommand(CacheRow row)
        {
            DbCommand command;
            bool exists = !(this.insertCommand == null);
            if (!exists)
            {
                // A fresh list is required because BuildInsertSql appends to it, and its separator
                // logic depends on the list starting empty.
                this.insertColumns = new ItemList<int>();
                insertSql = BuildInsertSql(row, this.insertColumns);
                this.insertCommand = this.commandFactory.A(insertSql, true);
            }

            this.insertCommand.Parameters.Clear();
            SetParameters(row, this.insertColumns);
            command = this.insertCommand;
            return command;
        }

        /// <summary>
        /// Works like GetInsertCommand. BuildUpdateSql also resets and may set requiresRequery. If
        /// BuildUpdateSql throws for lack of key columns, updateCommand stays null and the next
        /// call tries the build again.
        /// </summary>
        public DbCommand GetUpdateCommand(CacheRow row)
        {
            DbCommand command;
            bool exists = !(updateCommand == null);
            if (!exists)
            {
                updateColumns = new ItemList<int>();
                updateSql = BuildUpdateSql(row, updateColumns, requiresRequery);
                updateCommand = this.commandFactory.A(updateSql, true);
            }

            updateCommand.Parameters.Clear();
            SetParameters(row, updateColumns);
            command = updateCommand;
            return command;
        }

        /// <summary>
        /// Works like GetInsertCommand. BuildDeleteSql throws when it selects no column for the
        /// WHERE clause, leaving deleteCommand null.
        /// </summary>
        public DbCommand GetDeleteCommand(CacheRow row)
        {
            DbCommand command;
            bool exists = !(deleteCommand == null);
            if (!exists)
            {
                deleteColumns = new ItemList<int>();
                deleteSql = BuildDeleteSql(row, deleteColumns);
                deleteCommand = this.commandFactory.A(deleteSql, true);
            }

            deleteCommand.Parameters.Clear();
            SetParameters(row, deleteColumns);
            command = deleteCommand;
            return command;
        }

        /// <summary>
        /// Returns null when the row has no key column. In that case selectCommand stays null, so
        /// each later call rebuilds the column list and SQL and returns null again.
        /// </summary>
        public DbCommand GetSelectCommand(CacheRow row)
        {
            DbCommand command;
            bool exists = !(selectCommand == null);
            if (!exists)
            {
                selectColumns = new ItemList<int>();
                selectSql = BuildSelectSql(row, selectColumns);
                // The variable is reused here to mean "no SQL was built"; a command is created
                // only when BuildSelectSql returned text.
                exists = selectSql == null;
                if (!exists)
                {
                    selectCommand = this.commandFactory.A(selectSql, true);
                }
            }

            // Guards the no-key case, so SetParameters does not run and values keeps whatever the
            // previous command left in it.
            exists = selectCommand == null;
            if (!exists)
            {
                selectCommand.Parameters.Clear();
                SetParameters(row, selectColumns);
            }

            command = selectCommand;
            return command;
        }

        /// <summary>
        /// Returns the builder's own list, which the next Get method call will clear and refill.
        /// </summary>
        public ItemList<ParamValue> GetValues()
        {
            ItemList<ParamValue> result = values;
            return result;
        }

        /// <summary>
        /// Adds every key column number (1-based) to columns and writes SELECT * FROM, the table,
        /// and a WHERE clause with one equality per key, joined by AND. Parameters are numbered 1,
        /// 2, ... in key order. Example: keys in columns 1 and 3 give columns [1, 3] and
        /// placeholders &lt;prefix&gt;p1 and &lt;prefix&gt;p2. It returns null when there is no
        /// key.
        /// </summary>
        private string BuildSelectSql(CacheRow row, ItemList<int> columns)
        {
            int count = SchemaColumns.GetColumnCount(row);
            for (int column = 1; column <= count; column++)
            {
                bool isKey = SchemaColumns.IsKeyColumn(connection, row, column);
                if (isKey)
                {
                    columns.Add(column);
                }
            }

            bool hasKeys = columns.q() > 0;
            string sql;
            if (!hasKeys)
            {
                sql = null;
            }
            else
            {
                ColumnListBuilder builder = new ColumnListBuilder();
                string prefix = this.commandFactory.qx();
                // The table name comes from connection.x(); every column and table name passes
                // through commandFactory.h before it is written.
                builder.CJ("SELECT * FROM ").CJ(this.commandFactory.h(connection.x())).CJ(" WHERE ");
                int parameterIndex = 1;
                for (int index = 0; index < columns.q(); index++)
                {
                    if (index > 0)
                    {
                        builder.CJ(" AND ");
                    }

                    int column = columns.b(index);
                    string name = SchemaColumns.GetColumnName(row, column);
                    builder.CJ(this.commandFactory.h(name)).CJ("=").CJ(string.Concat(prefix, "p", parameterIndex++));
                }

                sql = builder.ToString();
            }

            return sql;
        }

        /// <summary>
        /// SET covers the non-expression, non-key columns, and WHERE covers the non-expression key
        /// columns. Placeholder numbers run on from SET into WHERE, and columns receives SET
        /// columns first, then keys, which matches the numbering. Example: Id (key), Name, Qty
        /// (expression), Price gives SET Name = &lt;prefix&gt;p1, Price = &lt;prefix&gt;p2 WHERE Id
        /// = &lt;prefix&gt;p3, with columns [2, 4, 1].
        /// </summary>
        private string BuildUpdateSql(CacheRow row, ItemList<int> columns, bool[] requery)
        {
            ColumnListBuilder builder = new ColumnListBuilder();
            // Cleared before building so that a flag from an earlier build does not carry over.
            requery[0] = false;
            string prefix = this.commandFactory.qx();
            int parameterIndex = 1;
            builder.CJ("UPDATE ").CJ(this.commandFactory.h(connection.x())).CJ(" SET ");
            bool first = true;
            ItemList<int> keys = new ItemList<int>();
            int count = SchemaColumns.GetColumnCount(row);
            for (int column = 1; column <= count; column++)
            {
                // The expression test comes before the key test, so an expression column is left
                // out of both SET and WHERE, even if it is a key.
                if (SchemaColumns.IsExpression(row, column))
                {
                    continue;
                }

                bool isKey = SchemaColumns.IsKeyColumn(connection, row, column);
                if (isKey)
                {
                    keys.Add(column);
                    continue;
                }

                if (!first)
                {
                    builder.CJ(", ");
                }

                ColumnListBuilder setBuilder = builder.CJ(this.commandFactory.h(SchemaColumns.GetColumnName(row, column)));
                object[] parts = new object[4];
                parts[0] = " = ";
                parts[1] = prefix;
                parts[2] = "p";
                parts[3] = parameterIndex++;
                setBuilder.CJ(string.Concat(parts));
                columns.Add(column);
                first = false;
            }

            // The key check runs after the SET loop; on failure a QueryException is thrown, and
            // columns may already hold SET entries.
            bool hasKeys = keys.q() > 0;
            if (!hasKeys)
            {
                throw LocalizedExceptions.b("QueryException", "Primary keys are required to update cached rows.", new object[0]);
            }

            // first is still true when no column went into SET. After builder.p(0), "SELECT *
            // FROM" and the table name are written, so the statement becomes a keyed SELECT and
            // requiresRequery reports this to callers.
            if (first)
            {
                requery[0] = true;
                builder.p(0);
                builder.CJ("SELECT * FROM ");
                builder.CJ(this.commandFactory.h(connection.x()));
            }

            // Reset so that the WHERE clause separators start fresh, while parameterIndex keeps
            // counting from where SET stopped.
            first = true;
            builder.CJ(" WHERE ");
            for (int index = 0; index < keys.q(); index++)
            {
                if (!first)
                {
                    builder.CJ(" AND ");
                }

                int key = keys.b(index);
                ColumnListBuilder whereBuilder = builder.CJ(this.commandFactory.h(SchemaColumns.GetColumnName(row, key)));
                object[] parts = new object[4];
                parts[0] = " = ";
                parts[1] = prefix;
                parts[2] = "p";
                parts[3] = parameterIndex++;
                whereBuilder.CJ(string.Concat(parts));
                columns.Add(key);
                first = false;
            }

            string sql = builder.ToString();
            return sql;
        }

        /// <summary>
        /// Both the column list and the VALUES list skip expression columns. Each placeholder is
        /// named by its 1-based schema column number, not by its position. Example: A, B
        /// (expression), C gives "(A, C) VALUES (&lt;prefix&gt;p1, &lt;prefix&gt;p3)" with columns
        /// [1, 3].
        /// </summary>
        private string BuildInsertSql(CacheRow row, ItemList<int> columns)
        {
            int count = SchemaColumns.GetColumnCount(row);
            ColumnListBuilder builder = new ColumnListBuilder();
            string prefix = this.commandFactory.qx();
            builder.CJ("INSERT INTO ").CJ(this.commandFactory.h(connection.x())).CJ(" (");
            bool first = true;
            for (int column = 1; column <= count; column++)
            {
                if (SchemaColumns.IsExpression(row, column))
                {
                    continue;
                }

                if (!first)
                {
                    builder.CJ(", ");
                }

                builder.CJ(this.commandFactory.h(SchemaColumns.GetColumnName(row, column)));
                first = false;
            }

            builder.CJ(") VALUES (");
            for (int column = 1; column <= count; column++)
            {
                if (SchemaColumns.IsExpression(row, column))
                {
                    continue;
                }

                // The separator decision uses the length of columns, which is empty until the
                // first placeholder is added, so only the first placeholder has no leading comma.
                if (columns.q() > 0)
                {
                    builder.CJ(", ");
                }

                builder.CJ(string.Concat(prefix, "p", column));
                columns.Add(column);
            }

            builder.CJ(")");
            string sql = builder.ToString();
            return sql;
        }

        /// <summary>
        /// WHERE matches only key columns, unless the connection's ayw sink chain is fully present,
        /// in which case it matches every column. Placeholders use the schema column number.
        /// Example: a key in column 2 alone gives "... WHERE &lt;name&gt; = &lt;prefix&gt;p2" with
        /// columns [2].
        /// </summary>
        private string BuildDeleteSql(CacheRow row, ItemList<int> columns)
        {
            int count = SchemaColumns.GetColumnCount(row);
            ColumnListBuilder builder = new ColumnListBuilder();
            string prefix = this.commandFactory.qx();
            builder.CJ("DELETE FROM ").CJ(this.commandFactory.h(connection.x())).CJ(" WHERE ");
            bool first = true;
            CacheRowSink sink = connection.ayw;
            // The && chain stops at the first null, so BO() and II() are called only on non-null
            // objects.
            bool useAllColumns = sink != null && sink.BO() != null && sink.BO().II() != null;
            for (int column = 1; column <= count; column++)
            {
                bool isKey = SchemaColumns.IsKeyColumn(connection, row, column);
                bool skip = !isKey && !useAllColumns;
                if (!skip)
                {
                    if (!first)
                    {
                        builder.CJ(" AND ");
                    }

                    builder.CJ(this.commandFactory.h(SchemaColumns.GetColumnName(row, column))).CJ(" = ").CJ(string.Concat(prefix, "p", column));
                    columns.Add(column);
                    first = false;
                }
            }

            // first is still true when no column matched, for example when there is no key and
            // useAllColumns is false, or when the schema is empty.
            if (first)
            {
                throw LocalizedExceptions.b("QueryException", "Primary keys are required to update cached rows.", new object[0]);
            }

            string sql = builder.ToString();
            return sql;
        }

        /// <summary>
        /// SQL text for each statement kind, set on the first build and kept after DisposeCommands
        /// until the next build.
        /// </summary>
        private string insertSql;

        private string updateSql;

        private string deleteSql;

        private string selectSql;

        /// <summary>
        /// Each command is null until its first Get call and becomes null again after
        /// DisposeCommands.
        /// </summary>
        private DbCommand insertCommand;

        private DbCommand updateCommand;

        private DbCommand deleteCommand;

        private DbCommand selectCommand;

        /// <summary>
        /// 1-based schema column numbers in parameter order for each command, filled by the
        /// matching Build method.
        /// </summary>
        private ItemList<int> insertColumns;

        private ItemList<int> updateColumns;

        private ItemList<int> deleteColumns;

        private ItemList<int> selectColumns;

        /// <summary>
        /// Parameter values for the most recent Get call, in the order of that command's column
        /// list.
        /// </summary>
        private ItemList<ParamValue> values;

        private CacheConnection connection;

        private global::CommandFactory commandFactory;

        /// <summary>
        /// One-element array so that BuildUpdateSql can write the flag back through its parameter;
        /// read by RequiresRequery.
        /// </summary>
        private bool[] requiresRequery;

        /// <summary>
        /// Maps a column name to the length of the first value that triggered its truncation
        /// warning; only key presence is checked.
        /// </summary>
        private KeyedMap<string, int> truncatedColumns = new KeyedMap<string, int>();
    }

    /// <summary>
    /// Each accessor takes a 1-based column number and decrements it to index row.Bk().Rows, so
    /// column 0 or a number above GetColumnCount gives an index out of range. The casts on the
    /// named fields throw if a field holds DBNull or a different type.
    /// </summary>
    internal sealed class SchemaColumns
    {
        public static bool IsExpression(CacheRow row, int column)
        {
            column--;
            DataRow schemaRow = row.Bk().Rows[column];
            // Reads the "IsExpression" field of the column's DataRow; BuildInsertSql and
            // BuildUpdateSql skip columns for which it is true.
            bool result = (bool)schemaRow["IsExpression"];
            return result;
        }

        public static object GetValue(CacheRow row, int column)
        {
            column--;
            // Passes the 0-based index to row.Pk rather than reading the DataRow.
            object result = row.Pk(column);
            return result;
        }

        public static string GetColumnName(CacheRow row, int column)
        {
            column--;
            DataRow schemaRow = row.Bk().Rows[column];
            string result = (string)schemaRow["ColumnName"];
            return result;
        }

        public static int GetColumnCount(CacheRow row)
        {
            // The number of rows in row.Bk().Rows, so valid column numbers run from 1 to this
            // count.
            int result = row.Bk().Rows.Count;
            return result;
        }

        public static bool IsKeyColumn(CacheConnection connection, CacheRow row, int column)
        {
            column--;
            DataRow schemaRow = row.Bk().Rows[column];
            // Reads the "IsKey" field of the column's DataRow.
            bool result = (bool)schemaRow["IsKey"];
            return result;
        }

        public static DbType GetDbType(CacheRow row, int column)
        {
            column--;
            DataRow schemaRow = row.Bk().Rows[column];
            Type type = (Type)schemaRow["DataType"];
            // The CLR Type from "DataType" is passed to CommandFactory.c to get the DbType that
            // SetParameters stores.
            DbType result = CommandFactory.c(type);
            return result;
        }

        public static int GetColumnSize(CacheRow row, int column)
        {
            column--;
            DataRow schemaRow = row.Bk().Rows[column];
            // SetParameters compares a string value's length against this "ColumnSize" value.
            int result = (int)schemaRow["ColumnSize"];
            return result;
        }
    }

    /// <summary>
    /// Copies rows from the source table tableName into the cache table cacheTableName by issuing
    /// CACHE statements through ExecuteQuery, windowed over timeColumn. timeColumn holds "*" when
    /// none of the configured candidate columns exists in the source table.
    /// </summary>
    internal class TableReplicator
    {
        protected internal ProviderConnection cacheHost;
        protected internal CacheConnection connection;
        protected internal string timeColumn;
        protected internal string tableName;
        protected internal string cacheTableName;
        protected internal string minFunction;
        protected internal ColumnListBuilder selectList;
        protected internal ParsedQuery sourceQuery;
        protected internal bool supportsDeleted = false;
        protected internal bool useDeletedBuffer = true;
        protected internal int replicateInterval = 0;
        protected internal bool requiresSchemaOnly = false;
        protected internal bool useSnapshot = false;
        protected internal bool forceFullRefresh = false;
        protected internal bool skipDeletedCheck = false;
        /// <summary>
        /// Holds names from the ReplicationSkipGetDeleted option; GetDeletedCount compares them
        /// against tableName.
        /// </summary>
        internal ItemList<string> skippedColumns = new ItemList<string>();
        /// <summary>
        /// Filled by Replicate with the key column names of the source table, and used by
        /// ValidateSelectList.
        /// </summary>
        internal ItemList<string> keyColumns = new ItemList<string>();

        /// <summary>
        /// The time column is looked up before candidates is null-checked; FindTimeColumn returns
        /// "*" for null candidates, so the lookup cannot fail first. The exception is then raised
        /// when the ReplicationTimeCheckColumn option is blank.
        /// </summary>
        internal TableReplicator(ProviderConnection host, ParsedQuery query)
        {
            this.cacheHost = host;
            sourceQuery = query;
            this.connection = this.cacheHost.XM();
            this.connection.ayq = this.cacheHost;
            // The source table name comes from query.Ir().X when X is present; the cache table
            // name always comes from query.Ir().awt.
            tableName = query.Ir().X == null ? query.Ir().awt : query.Ir().X.aws.p;
            cacheTableName = query.Ir().awt;
            string[] candidates = SplitColumns(OperationRegistry.DefaultOptions.W("ReplicationTimeCheckColumn"));
            timeColumn = FindTimeColumn(this.cacheHost.pT(tableName), candidates);
            useDeletedBuffer = OperationRegistry.DefaultOptions.W("ReplicationGetDeletedBuffer", true);
            bool flag = !(candidates == null);
            if (!flag)
            {
                throw LocalizedExceptions.b("ReplicationException", "Replication is not currently supported for this data source.", new object[0]);
            }

            flag = !((CacheRequest)sourceQuery.Ir()).M;
            if (!flag)
            {
                requiresSchemaOnly = true;
            }

            flag = !sourceQuery.Ir().h;
            if (!flag)
            {
                useSnapshot = true;
            }

            flag = !sourceQuery.Ir().l;
            if (!flag)
            {
                forceFullRefresh = true;
            }

            flag = !sourceQuery.Ir().n;
            if (!flag)
            {
                skipDeletedCheck = true;
            }

            supportsDeleted = OperationRegistry.DefaultOptions.W("ReplicationSupportDeleted", false);
            // The skip list is read only when ReplicationSupportDeleted is on and the query did
            // not set skipDeletedCheck.
            flag = !supportsDeleted || skipDeletedCheck;
            if (!flag)
            {
                string skipList = OperationRegistry.DefaultOptions.W("ReplicationSkipGetDeleted");
                flag = StringHelper2.wU(skipList);
                if (!flag)
                {
                    // The option is split on commas, and each entry is stored as written.
                    string[] skipped = StringHelper2.GV(skipList, ',');
                    foreach (string name in skipped)
                    {
                        skippedColumns.Add(name);
                    }
                }
            }

            minFunction = OperationRegistry.DefaultOptions.g("ReplicationMinFunction", null);
            // A value of zero or below makes NextWindowEnd return null, so Replicate then issues a
            // single range with no upper bound.
            replicateInterval = StringHelper2.A(this.cacheHost.b("ReplicateInterval"), 180);
            selectList = new ColumnListBuilder();
            // With no X on the request the select list is "*"; otherwise X.U writes it into
            // selectList.
            flag = !(query.Ir().X == null);
            if (!flag)
            {
                selectList.CJ("*");
            }
            else
            {
                query.Ir().X.U(selectList, ColumnOptions.G);
            }
        }

        /// <summary>
        /// Creates a new executor for each call, bound to cacheHost with batch size 1 and session
        /// id 0. Each call in this class passes null parameters.
        /// </summary>
        private ResultSet ExecuteQuery(ItemList<ParameterValue> parameters, ParsedQuery query)
        {
            CacheCommandExecutor executor = new CacheCommandExecutor();
            executor.Executor = new CommandBuilder();
            executor.Context = this.cacheHost;
            executor.Executor.q(this.cacheHost);
            executor.SetParametersConvertingDates(parameters);
            executor.BatchSize = 1;
            executor.SessionId = 0;
            ResultSet result = executor.ExecuteCommand(query);
            return result;
        }

        /// <summary>
        /// Replicate uses this result to decide whether to alter the schema, look up the cache's
        /// max time, and count deleted rows.
        /// </summary>
        public bool CacheTableExists()
        {
            bool result = this.connection.f(cacheTableName);
            return result;
        }

        /// <summary>
        /// Counts timeColumn values in the cache table, which becomes COUNT(*) when timeColumn is
        /// "*". A failure is logged at level 0 and the method returns whatever count held, 0 if no
        /// row was read. The timing line is logged afterwards at level 1.
        /// </summary>
        public int CountRows()
        {
            System.Data.IDataReader reader = null;
            int count = 0;
            ColumnListBuilder log = new ColumnListBuilder();
            long started = Clock.N();
            try
            {
                // connection.e() runs before the query and connection.o() runs in finally; an
                // exception from o() is swallowed so that the reader still gets closed.
                this.connection.e();
                QueryNameResolver resolver = this.connection.V().qV();
                string sql = resolver.Pt(ParsedQuery.x("SELECT COUNT(" + timeColumn + ") AS Count FROM [" + cacheTableName + "]", true));
                log.CJ("Executed cache query: " + sql);
                reader = this.connection.L(sql, CommandBehavior.Default, null, 3);
                // Each row overwrites count, and a DBNull Count leaves the previous value, so an
                // empty result returns 0.
                while (reader.Read())
                {
                    int ordinal = reader.GetOrdinal("Count");
                    bool isNull = reader.IsDBNull(ordinal);
                    if (!isNull)
                    {
                        object value = reader.GetValue(ordinal);
                        count = Convert.ToInt32(value);
                    }
                }
            }
            catch (Exception ex)
            {
                log.CJ("Error: " + StringHelper2.Iv(ex));
                this.cacheHost.HD(log.ToString(), 0);
            }
            finally
            {
                try
                {
                    this.connection.o();
                }
                catch (Exception)
                {
                }

                bool noReader = reader == null;
                if (!noReader)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            long finished = Clock.N();
            log.CJ(" Success: ");
            log.CJ("(").CJ(finished - started).CJ(" ms)");
            this.cacheHost.HD(log.ToString(), 1);
            int result = count;
            return result;
        }

        /// <summary>
        /// Returns null when timeColumn is the "*" marker. Otherwise it reads MAX(timeColumn) from
        /// the cache table and converts it through StringHelper2.wF and DateValue.h. A query or
        /// conversion error is logged and the method returns null, which makes Replicate try the
        /// next start source.
        /// </summary>
        public DateValue GetMaxReplicationTime()
        {
            bool hasColumn = !StringHelper.g(timeColumn, "*");
            DateValue result;
            if (!hasColumn)
            {
                result = null;
            }
            else
            {
                System.Data.IDataReader reader = null;
                DateValue max = null;
                ColumnListBuilder log = new ColumnListBuilder();
                long started = Clock.N();
                try
                {
                    this.connection.e();
                    QueryNameResolver resolver = this.connection.V().qV();
                    string sql = resolver.Pt(ParsedQuery.x(string.Concat(new string[]
                    {
                        "SELECT MAX(",
                        timeColumn,
                        ") AS Max FROM [",
                        cacheTableName,
                        "]"
                    }), true));
                    log.CJ("Executed cache query: " + sql);
                    reader = this.connection.L(sql, CommandBehavior.Default, null, 3);
                    while (reader.Read())
                    {
                        int ordinal = reader.GetOrdinal("Max");
                        bool isNull = reader.IsDBNull(ordinal);
                        if (!isNull)
                        {
                            object value = reader.GetValue(ordinal);
                            max = DateValue.h(StringHelper2.wF(value));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.CJ("Error: " + StringHelper2.Iv(ex));
                    this.cacheHost.HD(log.ToString(), 0);
                }
                finally
                {
                    try
                    {
                        this.connection.o();
                    }
                    catch (Exception)
                    {
                    }

                    bool noReader = reader == null;
                    if (!noReader)
                    {
                        try
                        {
                            reader.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                long finished = Clock.N();
                log.CJ(" Success: ");
                log.CJ("(").CJ(finished - started).CJ(" ms)");
                this.cacheHost.HD(log.ToString(), 1);
                result = max;
            }

            return result;
        }

        /// <summary>
        /// Runs minFunction(timeColumn) on the source table, not the cache, and takes the first row
        /// whose single column is a DateTime. Any exception is swallowed and the method returns
        /// null. Replicate calls it only when minFunction is not blank.
        /// </summary>
        public DateValue GetMinReplicationTime()
        {
            bool hasColumn = !StringHelper.g(timeColumn, "*");
            DateValue result = null;
            if (hasColumn)
            {
                ParsedQuery query = ParsedQuery.f(string.Concat(new string[]
                {
                    "SELECT ",
                    minFunction,
                    "(",
                    timeColumn,
                    ") AS Min FROM [",
                    tableName,
                    "]"
                }));
                try
                {
                    ResultSet rows = this.ExecuteQuery(null, query);
                    while (rows.BP())
                    {
                        bool isDate = rows.BX() == 1 && rows.Pk(0).GetType() == typeof(DateTime);
                        if (isDate)
                        {
                            result = new DateValue((DateTime)rows.Pk(0));
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 without running a query when tableName is in the skip list, when since is
        /// null, or when CountRows finds no rows in the cache. Otherwise it issues CACHE ...
        /// GETDELETED over rows with timeColumn at or after the adjusted start, and returns the row
        /// count.
        /// </summary>
        public int GetDeletedCount(DateValue since)
        {
            bool skipped = skippedColumns.q() > 0 && skippedColumns.Contains(tableName);
            if (skipped || since == null || CountRows() <= 0)
            {
                return 0;
            }

            DateValue start = new DateValue(since.kI());
            DateValue earliest = DateValue.V();
            earliest.q(-28);
            // If start.r(earliest) is negative, start is replaced by earliest, the value
            // DateValue.V() takes after q(-28). Only a start that is not replaced gets the extra
            // q(-1) applied when useDeletedBuffer is on.
            bool withinLimit = start.r(earliest) >= 0;
            if (!withinLimit)
            {
                start = earliest;
            }
            else
            {
                if (useDeletedBuffer)
                {
                    start.q(-1);
                }
            }

            ParsedQuery query = ParsedQuery.f(string.Concat(new string[]
            {
                "CACHE [",
                cacheTableName,
                "] GETDELETED FROM [",
                tableName,
                "] WHERE ",
                timeColumn,
                " >= '",
                start.ToString(),
                "'"
            }));
            ResultSet result = null;
            try
            {
                result = this.ExecuteQuery(null, query);
            }
            catch (Exception ex)
            {
                // When ReplicateIgnoreDeletedErrors is true, the error is logged as a warning and
                // result stays null, so the method returns 0.
                bool ignoreErrors = StringHelper2.Z(this.cacheHost.b("ReplicateIgnoreDeletedErrors"), false);
                if (!ignoreErrors)
                {
                    throw ex;
                }

                this.cacheHost.HD("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", 1);
            }

            int deleted = 0;
            // Any result other than a RowCountResult also counts as 0 deleted rows.
            bool isCount = result is RowCountResult;
            if (isCount)
            {
                deleted = (result as RowCountResult).BF();
            }

            return deleted;
        }

        /// <summary>
        /// Builds "CACHE [cache] SELECT &lt;list&gt; FROM [source]" with an optional WHERE clause.
        /// Example with both bounds and an exclusive start: "... WHERE &lt;timeColumn&gt; &gt;
        /// '&lt;start&gt;' AND &lt;timeColumn&gt; &lt;= '&lt;end&gt;'". It returns -1 when the
        /// executor does not return a RowCountResult, which ends Replicate's loop.
        /// </summary>
        public int ReplicateRange(DateValue start, DateValue end, bool inclusiveStart)
        {
            int rows = -1;
            string sql = "CACHE [" + cacheTableName + "]";
            // selectList is concatenated as an object, so its ToString supplies the column text.
            sql = string.Concat(new object[]
            {
                sql,
                " SELECT ",
                selectList
            });
            sql = sql + " FROM [" + tableName + "]";
            // With both bounds null no WHERE clause is written, and the whole source table is
            // cached.
            bool noRange = start == null && end == null;
            if (!noRange)
            {
                sql += " WHERE ";
                if (start != null)
                {
                    if (inclusiveStart)
                    {
                        sql = string.Concat(new string[]
                        {
                            sql,
                            timeColumn,
                            " >= '",
                            start.ToString(),
                            "'"
                        });
                    }
                    else
                    {
                        sql = string.Concat(new string[]
                        {
                            sql,
                            timeColumn,
                            " > '",
                            start.ToString(),
                            "'"
                        });
                    }
                }

                if (start != null && end != null)
                {
                    sql += " AND ";
                }

                if (end != null)
                {
                    sql = string.Concat(new string[]
                    {
                        sql,
                        timeColumn,
                        " <= '",
                        end.ToString(),
                        "'"
                    });
                }
            }

            ParsedQuery query = ParsedQuery.f(sql);
            ResultSet result = this.ExecuteQuery(null, query);
            bool isCount = result is RowCountResult;
            if (isCount)
            {
                rows = (result as RowCountResult).BF();
            }

            return rows;
        }

        /// <summary>
        /// Issues "CACHE [cache] ALTER SCHEMA SCHEMA ONLY SELECT &lt;list&gt; FROM [source]" and
        /// discards the result. Replicate calls it only when the cache table exists and the request
        /// asked for a schema-only change.
        /// </summary>
        private void AlterSchema()
        {
            string sql = "CACHE [" + cacheTableName + "]";
            sql += " ALTER SCHEMA";
            sql += " SCHEMA ONLY";
            sql = string.Concat(new object[]
            {
                sql,
                " SELECT ",
                selectList
            });
            sql = sql + " FROM [" + tableName + "]";
            ParsedQuery query = ParsedQuery.f(sql);
            this.ExecuteQuery(null, query);
        }

        /// <summary>
        /// Steps in order: optional schema alteration, scan of the source columns, select list
        /// validation, choice of start and end, optional deleted count, then the windowed copy
        /// loop. It returns and hands to cacheHost.pd a RowCountResult with the total number of
        /// rows copied.
        /// </summary>
        public ResultSet Replicate()
        {
            this.cacheHost.HD(string.Concat(new object[]
            {
                "Executing query: [",
                sourceQuery.r(),
                "]."
            }), 2);
            DateValue start = null;
            DateValue end = null;
            long started = Clock.N();
            bool exists = this.CacheTableExists();
            int deleted = 0;
            bool inclusiveStart = false;
            // Runs before anything else, so the schema change happens even if validation below
            // throws.
            bool skipAlter = !exists || !requiresSchemaOnly;
            if (!skipAlter)
            {
                AlterSchema();
            }

            // keyColumns is appended to on every call, while hasTimeColumn is found with
            // StringHelper.g on each column's "columnname" value.
            ItemList<ColumnDefinition> columns = this.cacheHost.pT(tableName);
            bool hasTimeColumn = false;
            using (ItemEnumerator<ColumnDefinition> enumerator = columns.d())
            {
                while (enumerator.MoveNext())
                {
                    ColumnDefinition column = enumerator.Current;
                    string name = column.CB("columnname");
                    bool isKey = StringHelper2.Z(column.CB("isKey"), false);
                    if (StringHelper.g(name, timeColumn))
                    {
                        hasTimeColumn = true;
                    }

                    if (isKey)
                    {
                        keyColumns.Add(name);
                    }
                }
            }

            bool noTimeColumn = StringHelper.g(timeColumn, "*");
            if (!noTimeColumn)
            {
                // Validation runs before any CACHE SELECT, so a select list missing the time
                // column or a key stops replication there.
                this.ValidateSelectList(hasTimeColumn);
                if (hasTimeColumn)
                {
                    if (exists)
                    {
                        start = this.GetMaxReplicationTime();
                    }

                    // Start sources in priority order: the cache's max time, then the
                    // ReplicateStartDate option, then minFunction on the source. A start date that
                    // cannot be parsed throws a ReplicationException.
                    if (start == null)
                    {
                        string startDate = this.cacheHost.b("ReplicateStartDate");
                        bool noStartDate = StringHelper2.wU(startDate);
                        if (!noStartDate)
                        {
                            try
                            {
                                start = DateValue.h(startDate);
                            }
                            catch (Exception)
                            {
                                throw LocalizedExceptions.b("ReplicationException", "Failed to parse ReplicateStartDate.", new object[0]);
                            }
                        }
                    }

                    bool skipMin = !(start == null) || StringHelper2.wU(minFunction);
                    if (!skipMin)
                    {
                        start = this.GetMinReplicationTime();
                        // Only a start taken from the source minimum uses >=, so the earliest row
                        // itself is copied; ReplicateRange uses > for starts from the cache max or
                        // from the option.
                        inclusiveStart = true;
                    }

                    // end stays null when the interval is zero or below, when start is null, or
                    // when the first window would reach DateValue.V(); in each case the loop runs
                    // one open-ended range.
                    end = this.NextWindowEnd(replicateInterval, start);
                    // The deleted count is taken only when deleted support is on, the request did
                    // not skip it, and the cache table already exists.
                    bool skipDeleted = !(supportsDeleted && !skipDeletedCheck && exists);
                    if (!skipDeleted)
                    {
                        deleted = this.GetDeletedCount(start);
                    }
                }
            }

            int rows = 0;
            int total = 0;
            for (; ; )
            {
                rows = this.ReplicateRange(start, end, inclusiveStart);
                // Only the first range can be inclusive; every later window starts strictly after
                // its start.
                if (inclusiveStart)
                {
                    inclusiveStart = false;
                }

                if (rows <= -1)
                {
                    break;
                }

                total += rows;
                if (end == null)
                {
                    break;
                }

                // A window that copies no rows keeps its start and only extends its end, so the
                // next range spans both windows. A window that copies rows moves start to its old
                // end. Example: the range (S, E1] with 0 rows is followed by (S, E2], and if that
                // copies rows the next range is (E2, E3].
                if (rows == 0)
                {
                    end = this.NextWindowEnd(replicateInterval, end);
                }
                else
                {
                    start = new DateValue(end.kI());
                    end = this.NextWindowEnd(replicateInterval, start);
                }
            }

            // The log line reports the deleted count found earlier and the total across all
            // windows.
            ResultSet result = new RowCountResult(total);
            this.cacheHost.pd(result);
            long finished = Clock.N();
            ColumnListBuilder log = new ColumnListBuilder();
            log.CJ(string.Concat(new object[]
            {
                "Executed query: [",
                sourceQuery.r(),
                "]."
            }));
            log.CJ(" Success: ");
            log.CJ(string.Concat(new object[]
            {
                deleted,
                " rows deleted ",
                total,
                " rows inserted/updated "
            }));
            log.CJ("(").CJ(finished - started).CJ(" ms)");
            this.cacheHost.HD(log.ToString(), 1);
            return result;
        }

        /// <summary>
        /// Returns from.q(interval) applied to a new DateValue, unless the interval is zero or
        /// below, from is null, or the result compared by r against DateValue.V() is not negative.
        /// In those cases it returns null, which tells Replicate to make its last range open-ended.
        /// </summary>
        private DateValue NextWindowEnd(int interval, DateValue from)
        {
            bool valid = interval > 0 && from != null;
            DateValue result;
            if (!valid)
            {
                result = null;
            }
            else
            {
                DateValue next = new DateValue(from.kI());
                next.q(interval);
                valid = next.r(DateValue.V()) >= 0;
                if (!valid)
                {
                    result = next;
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Blank input, judged by StringHelper2.wU, gives null, which the constructor treats as
        /// unsupported. Text without a comma becomes a one-element array unchanged, and anything
        /// else goes to StringHelper2.q(value, true, ',').
        /// </summary>
        private string[] SplitColumns(string value)
        {
            bool hasValue = !StringHelper2.wU(value);
            string[] result;
            if (!hasValue)
            {
                result = null;
            }
            else
            {
                bool single = !value.Contains(",");
                if (!single)
                {
                    result = StringHelper2.q(value, true, ',');
                }
                else
                {
                    string[] one = new string[1];
                    one[0] = value;
                    result = one;
                }
            }

            return result;
        }

        /// <summary>
        /// Candidates are tried in order, and the first one that matches a column's "ColumnName"
        /// with case-sensitive string.Equals wins. "*" is returned when candidates is null or none
        /// matches.
        /// </summary>
        private string FindTimeColumn(ItemList<ColumnDefinition> columns, string[] candidates)
        {
            string found = "*";
            bool noCandidates = candidates == null;
            if (!noCandidates)
            {
                foreach (string candidate in candidates)
                {
                    using (ItemEnumerator<ColumnDefinition> enumerator = columns.d())
                    {
                        while (enumerator.MoveNext())
                        {
                            ColumnDefinition column = enumerator.Current;
                            if (candidate.Equals(column.CB("ColumnName")))
                            {
                                found = candidate;
                                break;
                            }
                        }
                    }

                    if (!found.Equals("*"))
                    {
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Compares in lower case. A "*" list always passes. Otherwise the list must contain
        /// "[timecolumn]" in brackets when the table has that column, and must contain each key
        /// name as a plain substring. Example: the key Id is satisfied by any list containing "id",
        /// such as "[orderid]".
        /// </summary>
        private void ValidateSelectList(bool hasTimeColumn)
        {
            string selected = selectList.ToString().ToLower();
            bool valid = selected.Equals("*") || (!hasTimeColumn || selected.Contains(string.Concat("[", timeColumn.ToLower(), "]")));
            if (!valid)
            {
                throw new ConversionException("ReplicationException", string.Concat(new string[]
                {
                    "You must SELECT the '",
                    timeColumn,
                    "' column, which is used to check last modified time"
                }));
            }

            bool selectsAll = selected.Equals("*");
            if (!selectsAll)
            {
                using (ItemEnumerator<string> enumerator = keyColumns.d())
                {
                    while (enumerator.MoveNext())
                    {
                        string key = enumerator.Current;
                        if (!selected.Contains(key.ToLower()))
                        {
                            throw new ConversionException("ReplicationException", string.Concat(new string[]
                            {
                                "You must SELECT the primary key '",
                                key,
                                "' to replicate this table."
                            }));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// CombineAndEvaluate places first's entries before second's in one array and passes it to
    /// Evaluate. first may be null or empty; second must be non-null because its Length is read.
    /// </summary>
    internal abstract class ScalarFunction
    {
        public string CombineAndEvaluate(string[] first, string[] second)
        {
            ItemList<string> arguments = new ItemList<string>();
            bool hasFirst = first != null && first.Length > 0;
            if (hasFirst)
            {
                foreach (string argument in first)
                {
                    arguments.Add(argument);
                }
            }

            bool hasSecond = second.Length > 0;
            if (hasSecond)
            {
                foreach (string argument in second)
                {
                    arguments.Add(argument);
                }
            }

            string[] combined = arguments.q(typeof(string));
            string result = Evaluate(combined);
            return result;
        }

        public abstract string Evaluate(string[] arguments);

        internal static char[] separators;
    }

    /// <summary>
    /// Implements ABS over a single numeric string argument; GetDescription returns a fixed
    /// rsb:info block describing the signature, input and output.
    /// </summary>
    internal class AbsFunction : ScalarFunction, IFunctionInfo
    {
        public string GetDescription()
        {
            string description = "<rsb:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.scriptlib.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
            return description;
        }

        /// <summary>
        /// Exactly one argument is required. ArgumentParser.QE parses it into number[0], and on
        /// failure ArgumentParser.Qu is called with "ABS" and the raw text. The result is formatted
        /// by the double's culture-sensitive ToString, so "-2.5" gives "2.5" under an
        /// invariant-style culture.
        /// </summary>
        public override string Evaluate(string[] arguments)
        {
            bool wrongCount = arguments.Length != 1;
            if (wrongCount)
            {
                throw LocalizedExceptions.b("ABS", "You must set one parameter.", new object[0]);
            }

            double[] number = new double[1];
            bool parsed = ArgumentParser.QE(arguments[0], number);
            if (!parsed)
            {
                ArgumentParser.Qu("ABS", arguments[0]);
            }

            string result = string.Concat(Math.Abs(number[0]));
            return result;
        }
    }

    /// <summary>
    /// Implements ACOS over a single numeric string argument, with a fixed rsb:info description
    /// like ABS.
    /// </summary>
    internal class AcosFunction : ScalarFunction, IFunctionInfo
    {
        public string GetDescription()
        {
            string description = "<rsb:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.scriptlib.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return description;
        }

        public override string Evaluate(string[] arguments)
        {
            bool wrongCount = arguments.Length != 1;
            if (wrongCount)
            {
                throw LocalizedExceptions.b("ACOS", "You must set one parameter.", new object[0]);
            }

            double[] number = new double[1];
            bool parsed = ArgumentParser.QE(arguments[0], number);
            if (!parsed)
            {
                ArgumentParser.Qn("ACOS", arguments[0]);
            }

            // The accepted range is -1 to 1 inclusive; anything outside returns null instead of
            // throwing. Example: 1 gives "0", and 0.5 gives about 1.047 (pi/3).
            bool inRange = !(-1d > number[0]) && !(number[0] > 1d);
            string result;
            if (!inRange)
            {
                result = null;
            }
            else
            {
                result = string.Concat(Math.Acos(number[0]));
            }

            return result;
        }
    }

    /// <summary>
    /// Implements ASCII, returning the code of the first character; GetDescription returns its
    /// fixed rsb:info block.
    /// </summary>
    internal class AsciiFunction : ScalarFunction, IFunctionInfo
    {
        public string GetDescription()
        {
            string description = "<rsb:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.scriptlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></rsb:info>";
            return description;
        }

        /// <summary>
        /// No arguments, or a null or empty first argument, gives "0", and any arguments after the
        /// first are ignored. The char is cast to int, so the result is its UTF-16 code unit: "A"
        /// gives "65" and "é" gives "233".
        /// </summary>
        public override string Evaluate(string[] arguments)
        {
            bool hasValue = arguments.Length > 0 && !string.IsNullOrEmpty(arguments[0]);
            string result;
            if (!hasValue)
            {
                result = string.Concat(0);
            }
            else
            {
                char first = arguments[0][0];
                result = string.Concat((int)first);
            }

            return result;
        }
    }
}
